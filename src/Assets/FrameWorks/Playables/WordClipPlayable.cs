/*
 * Defines a Timeline clip type and its track, both built on PlayAudioClipBehaviour. Each clip
 * turns its serialized template into a playable. The track's mixer is another instance of the same
 * behaviour, with one input per clip, and its ProcessFrame decides which clip sounds.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class AudioClipPlayable : PlayableAsset, ITimelineClipAsset
{
    public PlayAudioClipBehaviour template = new PlayAudioClipBehaviour();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {

        // Unity copies the template into the new playable, so the fields set in the inspector act
        // as the clip's settings.
        var playable = ScriptPlayable<PlayAudioClipBehaviour>.Create(graph, template);
        return playable;
    }
}

[TrackClipType(typeof(AudioClipPlayable))]
[TrackColor(1f, 0.5586207f, 0f)]
public class PlayAudioClipTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<PlayAudioClipBehaviour>.Create(graph, inputCount);
    }
}
