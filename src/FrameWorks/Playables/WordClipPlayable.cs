/*
 * The same behaviour type holds each clip's settings and also runs as the track mixer. In play
 * mode the mixer finds the input with the highest weight on each frame. It then asks the app's
 * SoundPlayer to play that input's clip, either by name or by asset reference. The mixer keeps
 * _previousInput and _prevClipName between frames, so a clip starts once when it becomes the
 * winner rather than on every frame.
 */
using UnityEngine;
using UnityEngine.Playables;
using System;
using Dramevio.PreSchool;

[Serializable]
public class PlayAudioClipBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Chooses whether clipName or clipAsset supplies the sound; the other field is ignored.
    /// </summary>
    public enum ClipSearchType
    {
        FindClipByName,

        ClipAsset
    }

    [SerializeField]
    private PlayAudioClipBehaviour.ClipSearchType clipSearchType;

    [SerializeField]
    public string clipName;

    [SerializeField]
    private AudioClip clipAsset;

    /// <summary>
    /// Only the mixer instance reads and writes these, and they last as long as the graph.
    /// </summary>
    PlayAudioClipBehaviour _previousInput;
    string _prevClipName = string.Empty;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);
        // Outside play mode nothing is played, so scrubbing the timeline in the editor stays
        // silent.
        if (Application.isPlaying)
        {
            var inputCount = playable.GetInputCount();
            // Starting at zero means an input with weight 0 can never win. Because the comparison
            // is strict, a tie keeps the earlier index: weights 0, 0.5, 0.5 pick input 1.
            float winnerWeight = 0;
            PlayAudioClipBehaviour impactfulInput = null;
            for (int i = 0; i < inputCount; i++)
            {
                float inputWeight = playable.GetInputWeight(i);
                // The cast relies on every input being a clip of this behaviour type.
                var playableInput = (ScriptPlayable<PlayAudioClipBehaviour>)playable.GetInput(i);
                var inputBehaviour = playableInput.GetBehaviour();

                if (inputWeight > winnerWeight)
                {
                    winnerWeight = inputWeight;
                    impactfulInput = inputBehaviour;
                }
            }

            if (impactfulInput != null)
            {
                switch (impactfulInput.clipSearchType)
                {
                    case ClipSearchType.FindClipByName:
                        // Both checks must pass, so two back-to-back clips that both name the same
                        // sound play it only once.
                        if (_previousInput != impactfulInput && _prevClipName != impactfulInput.clipName &&
                            !String.IsNullOrEmpty(impactfulInput.clipName))
                        {
                            UnitySingleton<App>.Instance.SoundPlayer.PlaySound(impactfulInput.clipName, false, null);
                            _prevClipName = impactfulInput.clipName;
                            _previousInput = impactfulInput;
                        }
                        break;
                    case ClipSearchType.ClipAsset:
                        if (_previousInput != impactfulInput && impactfulInput.clipAsset != null &&
                            _prevClipName != impactfulInput.clipAsset.name)
                        {
                            UnitySingleton<App>.Instance.SoundPlayer.PlaySound(impactfulInput.clipAsset, false, null);
                            _prevClipName = impactfulInput.clipAsset.name;
                            _previousInput = impactfulInput;
                        }
                        break;
                }
            }
        }
    }

}
