/*
 * Contract for a recognition UI that holds microphone volume, progress and state, and raises
 * start, skip and stop-and-send gestures.
 */
using System;
using UnityEngine;

namespace Dramevio.PreSchool.ASR
{
    public interface IAudioRecognitionUI
    {
        event Action StartGesture;
        event Action<float> SkipGesture;

        float MicVolume { get; set; }

        float Progress { get; set; }

        AudioRecognition.AudioRecognitionState state { get; set; }

        event Action StopAndSendGesture;
    }
}
