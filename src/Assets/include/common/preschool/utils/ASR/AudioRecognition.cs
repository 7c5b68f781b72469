using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorneRen;
using UnityEngine;

namespace Dramevio.PreSchool.ASR
{
    /// <summary>Records one phrase from the microphone (until the voice stops, or at most MaxSeconds), sends it to the
    /// speech server of the manager's qasarHost and reports its score (0-100) and the recording's URL there.</summary>
    public class AudioRecognition
    {
        public enum AudioRecognitionState
        {
            IDLE,
            RECORDING,
            PROCESSING
        }

        public class Score
        {
            public float total;
        }

        private const int MaxSeconds = 5;
        private const int Frequency = 16000;
        private const float VoiceLevel = 0.05f;
        private const float PauseAfterVoice = 0.7f;
        private const float ServerTimeout = 10f;

        public event Action<Score, string> RecognitionSuccess;
        public event Action RecognitionFatalError;
        public event Action RecognitionRetryError;
        public event Action RecognitionMicAccessError;

        protected readonly AudioRecognitionManager _manager;
        private readonly string _phrase;
        private Coroutine _routine;
        private QasarSocketHandler _socket;
        private bool _stopRequested;

        public AudioRecognition(AudioRecognitionManager manager, string phrase)
        {
            _manager = manager;
            _phrase = phrase;
        }

        public AudioRecognitionState State { get; private set; }

        /// <summary>Length of the last recording in milliseconds.</summary>
        public int RecordingTime { get; private set; }

        public AudioClip LastRecordedClip { get; private set; }

        /// <summary>Current input level (0-1) while recording.</summary>
        public float Level { get; private set; }

        /// <summary>Share of the longest recording used so far (0-1).</summary>
        public float Elapsed { get; private set; }

        public bool StartRecording()
        {
            Cancel();
            if (Microphone.devices.Length == 0)
                return false;
            var clip = Microphone.Start(null, false, MaxSeconds, Frequency);
            if (clip == null)
                return false;
            _stopRequested = false;
            _routine = _manager.StartCoroutine(Recognize(clip));
            return true;
        }

        public void StopAndSend()
        {
            _stopRequested = true;
        }

        public void Cancel()
        {
            if (_routine != null)
                _manager.StopCoroutine(_routine);
            _routine = null;
            if (State == AudioRecognitionState.RECORDING)
                Microphone.End(null);
            if (_socket != null)
                _socket.Close();
            _socket = null;
            SetState(AudioRecognitionState.IDLE);
        }

        /// <summary>Ends the recognition with a given score, without the server (debug skip).</summary>
        public void Skip(float score)
        {
            Cancel();
            if (RecognitionSuccess != null)
                RecognitionSuccess(new Score { total = score }, null);
        }

        protected void RaiseMicAccessError()
        {
            if (RecognitionMicAccessError != null)
                RecognitionMicAccessError();
        }

        protected virtual void SetState(AudioRecognitionState state)
        {
            State = state;
        }

        private IEnumerator Recognize(AudioClip clip)
        {
            SetState(AudioRecognitionState.RECORDING);
            var samples = new float[clip.samples];
            int recorded = 0;
            float lastVoice = -1f;
            while (!_stopRequested && Microphone.IsRecording(null))
            {
                int position = Microphone.GetPosition(null);
                clip.GetData(samples, 0);
                Level = 0f;
                for (int i = recorded; i < position; i++)
                    Level = Mathf.Max(Level, Mathf.Abs(samples[i]));
                recorded = position;
                float seconds = (float)recorded / Frequency;
                if (Level > VoiceLevel)
                    lastVoice = seconds;
                else if (lastVoice >= 0f && seconds - lastVoice > PauseAfterVoice)
                    break;
                Elapsed = seconds / MaxSeconds;
                yield return null;
            }
            recorded = Microphone.IsRecording(null) ? Microphone.GetPosition(null) : clip.samples;
            clip.GetData(samples, 0);
            Microphone.End(null);
            Level = 0f;
            if (recorded == 0)
            {
                SetState(AudioRecognitionState.IDLE);
                if (RecognitionRetryError != null)
                    RecognitionRetryError();
                yield break;
            }
            var voice = samples.Take(recorded).ToArray();
            RecordingTime = recorded * 1000 / Frequency;
            LastRecordedClip = AudioClip.Create("recording", voice.Length, 1, Frequency, false);
            LastRecordedClip.SetData(voice, 0);

            SetState(AudioRecognitionState.PROCESSING);
            List<QasarResult> results = null;
            bool failed = string.IsNullOrEmpty(_manager.QasarHost);
            if (!failed)
            {
                _socket = new QasarSocketHandler(_manager.QasarHost, _phrase);
                _socket.AudioProcessed += r => results = r;
                _socket.StateChanged += s => failed |= s == QasarSocketHandler.State.Failed || s == QasarSocketHandler.State.Closed && results == null;
                _socket.SendAudio(ToWav(voice));
                float waited = 0f;
                while (results == null && !failed && waited < ServerTimeout)
                {
                    waited += Time.unscaledDeltaTime;
                    yield return null;
                }
                _socket.Close();
                _socket = null;
            }
            _routine = null;
            SetState(AudioRecognitionState.IDLE);
            if (results == null || results.Count == 0)
            {
                Debug.LogError("Speech recognition failed: no answer from " + _manager.QasarHost);
                if (RecognitionFatalError != null)
                    RecognitionFatalError();
            }
            else if (RecognitionSuccess != null)
                RecognitionSuccess(new Score { total = results.Average(r => r.score) }, results[0].url);
        }

        private static byte[] ToWav(float[] samples)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples.Length * 2);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(Frequency);
                writer.Write(Frequency * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(samples.Length * 2);
                foreach (var sample in samples)
                    writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
                return stream.ToArray();
            }
        }
    }
}
