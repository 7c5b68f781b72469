using System.Collections;
using DorneRen;
using UnityEngine;

namespace Dramevio.PreSchool.ASR
{
    /// <summary>An AudioRecognition driven by a microphone widget: its gestures start, stop or skip the recording
    /// (until a result comes), and it shows the state, the input level and the time used.</summary>
    public class AudioRecognitionWithUI : AudioRecognition
    {
        private readonly IAudioRecognitionUI _ui;

        public AudioRecognitionWithUI(AudioRecognitionManager manager, string phrase, IAudioRecognitionUI ui) : base(manager, phrase)
        {
            _ui = ui;
            _ui.StartGesture += OnStartGesture;
            _ui.StopAndSendGesture += StopAndSend;
            _ui.SkipGesture += Skip;
            RecognitionSuccess += (score, url) => Detach();
        }

        protected override void SetState(AudioRecognitionState state)
        {
            base.SetState(state);
            if (!IsShown())
                return;
            _ui.state = state;
            if (state == AudioRecognitionState.RECORDING)
                _manager.StartCoroutine(ShowLevel());
        }

        private void OnStartGesture()
        {
            if (!StartRecording())
                RaiseMicAccessError();
        }

        private IEnumerator ShowLevel()
        {
            while (State == AudioRecognitionState.RECORDING && IsShown())
            {
                _ui.MicVolume = Level;
                _ui.Progress = Elapsed;
                yield return null;
            }
        }

        private bool IsShown()
        {
            return _ui is Object widget ? widget != null : _ui != null;
        }

        private void Detach()
        {
            _ui.StartGesture -= OnStartGesture;
            _ui.StopAndSendGesture -= StopAndSend;
            _ui.SkipGesture -= Skip;
        }
    }
}
