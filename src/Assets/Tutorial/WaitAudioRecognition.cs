/*
 * Runs one speech attempt for a given phrase as a coroutine step. Construction immediately builds
 * an AudioRecognitionWithUI, wires its four events to private handlers and, when auto start is
 * set, begins recording. MoveNext keeps the wait alive until a handler marks it complete or Cancel
 * is called. After that, Current gives the total score, RecognizedFileURL the returned file
 * location and LastRecordedAudioClip the recorded clip. A static reference to the most recently
 * started instance lets ClearCurrentRecognition tear it down from anywhere.
 */
using System;
using System.Text;
using Dramevio.PreSchool.UI;
using UnityEngine;
using Dramevio.Common.Localization;
using Dramevio.Core;
using Dramevio.PreSchool.ASR;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// wait for user to say a word and return rank
    /// </summary>
    public class WaitAudioRecognition : BaseInstruction
    {
        #region Member variables

        /// <summary>
        /// Set by every Execute, so it points to the most recently started recognition; only the
        /// success handler and ClearCurrentRecognition set it back to null.
        /// </summary>
        private static WaitAudioRecognition _activeRecognition;

        private readonly Transform _interactiveObject;

        private readonly string _phrase;

        private Mic _ui;
        /// <summary>
        /// True when this instance created its own Mic widget; Clear destroys the widget only in
        /// that case, leaving a caller-supplied Mic alive.
        /// </summary>
        private readonly bool _displayOwnUi;

        // whether should start listening at construct time
        private readonly bool _autoStart;

        private AudioRecognitionWithUI _audioRecognizer;

        private bool _complete;
        private float _score;
        private AudioClip _lastRecordedAudioClip;

        private bool _cancelled;

        // URL file on remote server
        private string _recognizedFileURL;

        #endregion

        #region  Constructors

        /// <param name="interactiveObject">Interactive object</param>
        /// <param name="phrase">Phrase that user is must say</param>
        /// <param name="autoStart">Start listening after move next, or start manually</param>
        public WaitAudioRecognition(Transform interactiveObject, string phrase, bool autoStart)
		{
		    _interactiveObject = interactiveObject;
		    _displayOwnUi = true;

			_phrase = phrase;
			_autoStart = autoStart;

			Execute();
		}

        /// <param name="ui">Microphone UI</param>
        /// <param name="phrase">Phrase that user is must say</param>
        /// <param name="autoStart">Start listening after move next, or start manually</param>
        public WaitAudioRecognition(Mic ui, string phrase, bool autoStart)
		{
		    _ui = ui;
		    // A null Mic means this instance builds and owns one in Execute, the same as the
		    // Transform constructor does.
		    _displayOwnUi = _ui == null;

			_phrase = phrase;
			_autoStart = autoStart;

			Execute();
		}

        public bool MicrophoneRecordError { get; private set; }

        #endregion

        #region  Member methods

        public AudioClip LastRecordedAudioClip
        {
            get { return _lastRecordedAudioClip; }
        }

        /// <summary>Get recording time</summary>
        public int RecordingTime { get; private set; }

        public bool Cancelled
        {
            get { return _cancelled; }
        }

        private void Execute()
		{
            _activeRecognition = this;

		    if (_displayOwnUi)
		    {
		        _ui = LocalUIObjects.Instance.CreateWidget<Mic>();
		        // With the Mic constructor and a null Mic no interactive object was given, so the
		        // positioner's target is null.
		        _ui.GetComponent<MicPositioner>().Target = _interactiveObject;
		    }

			_audioRecognizer = new AudioRecognitionWithUI(App.Instance.AudioRecognitionManager, _phrase, _ui);
			_audioRecognizer.RecognitionSuccess	   += _audioRecognizer_RecognitionSuccess;
			_audioRecognizer.RecognitionFatalError += _audioRecognizer_RecognitionFatalError;
			_audioRecognizer.RecognitionRetryError += _audioRecognizer_RecognitionRetryError;
			_audioRecognizer.RecognitionMicAccessError += _audioRecognizer_RecognitionMicRecordError;

			// If recording can't start, the microphone error path runs at once, so the wait ends
			// and the app navigates to the main menu.
			if (_autoStart)
				if (!_audioRecognizer.StartRecording())
				    _audioRecognizer_RecognitionMicRecordError();
		}

		private void _audioRecognizer_RecognitionFatalError()
		{
			// A network-level failure does not end the wait: the dialog's retry button hides the
			// window and starts a new recording with the same recognizer and handlers.
			Dialog.ShowMessageDialog (
                LocalizationManager.GetString("talkingPetsUI", "network_error"),
                LocalizationManager.GetString("talkingPetsUI", "check_connection_message"),
                Dialog.WindowStyle.Red,
				Dialog.ButtonType.Retry,
				delegate
				{
                    App.Instance.WindowManager.HideWindow();
                    if (!_audioRecognizer.StartRecording())
                        _audioRecognizer_RecognitionMicRecordError();
                }
			);
		}

		/// <summary>
		/// Ends the wait without a score: Current keeps its last value, which is 0 unless an
		/// earlier success set it.
		/// </summary>
		private void _audioRecognizer_RecognitionRetryError()
		{
			MicrophoneRecordError = true;
			_complete = true;
		}

		private void _audioRecognizer_RecognitionMicRecordError()
		{
			_audioRecognizer_RecognitionRetryError ();
			NavigationService.Navigate("MainMenuScene", "not_exist_microphone");
		}

		private void _audioRecognizer_RecognitionSuccess(AudioRecognition.Score score, string recognizedFileURL)
		{
			_recognizedFileURL = recognizedFileURL;
			_score = score.total;

            // Every result is read from the recognizer before Clear and the nulling below.
            RecordingTime = _audioRecognizer != null? _audioRecognizer.RecordingTime : 0;
            
            if (_audioRecognizer == null)
		    {
                RecordingTime = 0;
		        _lastRecordedAudioClip = null;
		    }
			else
		    {
                RecordingTime = _audioRecognizer.RecordingTime;
                _lastRecordedAudioClip = _audioRecognizer.LastRecordedClip;
            }

            // Clear must run before the field is nulled, since it unsubscribes only while the
            // field is non-null.
            Clear();
			_audioRecognizer = null;
		    _complete = true;
            _activeRecognition = null;

		}

		private void Clear()
		{
            if(_audioRecognizer != null)
            {
                _audioRecognizer.RecognitionSuccess -= _audioRecognizer_RecognitionSuccess;
                _audioRecognizer.RecognitionFatalError -= _audioRecognizer_RecognitionFatalError;
                _audioRecognizer.RecognitionRetryError -= _audioRecognizer_RecognitionRetryError;
                _audioRecognizer.RecognitionMicAccessError -= _audioRecognizer_RecognitionMicRecordError;
            }
            
			if (_displayOwnUi)
				UnityEngine.Object.Destroy (_ui.gameObject);
		}

        public override bool MoveNext()
        {
            // Cancel only sets a flag; it ends the wait on the next call but does not stop
            // recording or remove the UI.
            return (!_complete && !_cancelled);
        }

        public override void Reset()
        {
			// Only the completion flag is cleared; score, URL, clip and the cancel flag keep their
			// values.
			_complete = false;
		}

		public void Cancel()
		{
			_cancelled = true;
		}

        public float Current
		{
            get { return _score; }
        }

		public string RecognizedFileURL
		{
			get { return _recognizedFileURL; }
		}

        /// <summary>
        /// Clears the current recognition
        /// </summary>
        public static void ClearCurrentRecognition()
        {
            // Cancels the recognizer only if it is still live (it is null after a success), then
            // unsubscribes, destroys an owned Mic and forgets the instance.
            if (_activeRecognition != null)
            {
                if (_activeRecognition._audioRecognizer != null)
                    _activeRecognition._audioRecognizer.Cancel();
                _activeRecognition.Clear();
                _activeRecognition = null;
            }
        }
        
        #endregion
    }
}
