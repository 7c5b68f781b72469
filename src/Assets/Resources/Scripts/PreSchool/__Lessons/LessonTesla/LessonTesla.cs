/*
 * Runs a mini-game where lesson objects are shown one at a time on a machine and the player says
 * each word into a microphone. PrepareObjects builds the laboratory scene and its camera.
 * MainCoroutine steps through _gameElements round by round. SolveObjectBigMicNoBaloon records and
 * scores the player, then plays the recording back through a dedicated audio channel before
 * StandartObjectFinished shows the result. Execute creates that channel and Finish removes it. A
 * round advances only after successful recognition; a failure replays the word and keeps the same
 * card.
 */
using Preschool.Utils.EndlessEnumerator;
using DorneRen;
using Dramevio.Core;
using Dramevio.Core.Audio;
using Dramevio.PreSchool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
    public class LessonTesla : LessonMiniGame
    {
        private TeslaController _controller;
        private Mic _mic;
        private AudioClip _envirnmentSound;
        /// <summary>
        /// Set from the recognizer after every recording attempt; true when the microphone
        /// recording failed.
        /// </summary>
        public bool MicRecordCanceled { get; private set; }

        /// <summary>
        /// Filtered copy of the latest recording, kept across rounds. If a recognition returns no
        /// clip, the previous clip stays here and is played back again.
        /// </summary>
        private AudioClip _lastRecordedAudioClip;

        private const string AUDIO_CHANNEL_PEACH = "tesla_peach_channel";
        private const string PEACH_MIXER_PATH = "Sounds/mixers/tesla_peach_mixer";
        /// <summary>
        /// Reads from _controller, so it only works after PrepareObjects has created it.
        /// </summary>
        public Tappable TutorialObject
        {
            get { return _controller.DisplayObject; }
        }

        public override string IntMode
        {
            get
            {
                // Only Words and Phrases are supported; reading this for any other content type
                // throws NotImplementedException.
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "game_tesla";
                    case LessonContentType.Phrases:
                        return "game_tesla_cm";
                    default:
                        throw new NotImplementedException("int mode not implemented");
                }
            }
        }

        private List<InteractiveObject> _gameElements;

        public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onFinish, bool wasCompleteBefore)
        {
            // The channel is set up before base.Execute so it exists when playback later calls
            // GetCustomChannel; Finish removes it by the same name.
            AudioChannel peachChannel = App.Instance.AudioManager.CreateCustomChannel(AUDIO_CHANNEL_PEACH, 1f, true);
            var mixer = Resources.Load<UnityEngine.Audio.AudioMixer>(PEACH_MIXER_PATH);
            peachChannel.SetMixer(mixer, "Master");


            base.Execute(interactiveObjects, lessonScoringParams, onFinish, wasCompleteBefore);
        }



        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            var envPrefab = Resources.Load<GameObject>("MiniGames/tesla_laboratory_root");
            var envInstance = Instantiate(envPrefab);
            _controller = envInstance.GetComponentInChildren<TeslaController>();
            // Same list reference as _instantiatedObjects, so the round index in MainCoroutine
            // addresses objects in their instantiated order.
            _gameElements = _instantiatedObjects;
            _controller.AssignGameElements(_gameElements);
            var cam = envInstance.GetComponentInChildren<Camera>(true);
            // Tagging it MainCamera makes Camera.main return this camera, which is the camera the
            // tutorial steps use to position the tap hint.
            cam.tag = "MainCamera";
            // Both rendering and EasyTouch picking are restricted to the mini_game layer, so only
            // objects on that layer are drawn by this camera and can be touched.
            var layerMask = 1 << LayerMask.NameToLayer("mini_game");
            cam.cullingMask = layerMask;
            _eCam = new ECamera(cam, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = layerMask;
            _controller.gameObject.SetActive(true);
        }

        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override IEnumerator MainCoroutine()
        {
            // Waits one frame before the machine intro.
            yield return null;
            yield return _controller.WaitForMachineAppear();
            yield return _controller.WaitForCharacterStartupAppearence();
            var roundNum = 0;
            bool showNextImage = true;
            InteractiveObject lastObject = null;
            while (!IsComplete())
            {
                // Each pass waits until the controller reports Ready before showing a card or
                // accepting input.
                while (!_controller.Ready)
                {
                    yield return true;
                }

                if (showNextImage)
                {
                    _controller.ShowNextCardOnScreen();
                    // The first round plays the intro phrase, if one is set, instead of waiting
                    // for a reload.
                    if (roundNum != 0)
                    {
                        yield return _controller.WaitReload();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(_introPhrase))
                        {
                            yield return new WaitFoxSay(_introPhrase);
                        }
                    }
                    lastObject = _gameElements[roundNum];
                    yield return new WaitForSeconds(0.4f);
                    yield return new WaitForAudio(lastObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
                    // The tutorial is started only on the first round and runs alongside this loop
                    // instead of blocking it.
                    if (roundNum == 0 && _tutorial != null)
                    {
                        StartCoroutine(LessonTutorialHelper.TryExecuteTutorial(_tutorial));
                        _controller.TutorialActive = true;
                    }
                }
                // The balloon is shown on every pass, including retries after a failed attempt or
                // an interaction other than the mic.
                yield return FoxController.Instance.ShowSpeechBalloon(lastObject.Title, lastObject.WordSound);
                var clickWaiter = _controller.WaitUserInteraction();
                yield return clickWaiter;
                // Cleared after any interaction and set again only on success, so failures and
                // non-mic interactions repeat the same card without calling ShowNextCardOnScreen.
                showNextImage = false;
                if (_controller.MicClicked)
                {
                    var clickedObject = clickWaiter.Current;
                    // Scores the controller's last clicked object; _lastRecognitionSuccess is
                    // written inside this call.
                    yield return SolveObject(_controller.LastClickedObject);
                    if (_lastRecognitionSuccess)
                    {
                        yield return _controller.WaitPlaySuccess();
                        // roundNum moves to the next element only here, after a successful
                        // recognition and the success animation.
                        roundNum++;
                        showNextImage = true;
                    }
                    else
                    {
                        // On failure the current word's sound is replayed and the same card stays
                        // up.
                        yield return new WaitForAudio(_gameElements[roundNum].WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
                    }
                }
                yield return true;
            }
        }

        bool _lastRecognitionSuccess;
        /// <summary>
        /// Always takes the big-mic flow, with no speech balloon.
        /// </summary>
        public IEnumerator SolveObject(InteractiveObject obj)
        {
            yield return SolveObjectBigMicNoBaloon(obj);
        }

        private IEnumerator PlayPlayerPhrase()
        {
            if (_lastRecordedAudioClip != null)
            {
                bool ready = false;
                var samplesData = new float[_lastRecordedAudioClip.samples];
                _lastRecordedAudioClip.GetData(samplesData, 0);
                // Finds the first and last samples whose absolute amplitude reaches 0.2, so the
                // repeat animation covers only the audible part. Example: at 16000 Hz, a first
                // loud sample at 8000 and a last at 24000 give a start of 0.5 s and a length of
                // 1.0 s. If no sample reaches 0.2, startInd stays 0 and endInd stays the array
                // length, so the whole clip is animated.
                int startInd = 0;
                int endInd = samplesData.Length;
                for (int i = 0; i < samplesData.Length; i++)
                {
                    if (Mathf.Abs(samplesData[i]) >= 0.2f)
                    {
                        startInd = i;
                        break;
                    }
                }
                // The backward search stops at startInd, so a found endInd is never before
                // startInd.
                for (int i = samplesData.Length - 1; i >= startInd; i--)
                {
                    if (Mathf.Abs(samplesData[i]) >= 0.2f)
                    {
                        endInd = i;
                        break;
                    }
                }
                var startTime = (float)startInd / ((float)_lastRecordedAudioClip.frequency);
                var endTime = (float)endInd / ((float)_lastRecordedAudioClip.frequency);
                _controller.AnimatePhraseRepeat(startTime, endTime - startTime);

                // The loop below waits for the channel's completion callback, so the method
                // returns only after playback ends.
                App.Instance.AudioManager.GetCustomChannel(AUDIO_CHANNEL_PEACH).Play(_lastRecordedAudioClip, false,
                    () => ready = true 
                );
                while (!ready)
                {
                    yield return true;
                }
            }
            else
            {
                Debug.LogWarning("Last recorded clip is null");
            }
        }

        private IEnumerator SolveObjectBigMicNoBaloon(InteractiveObject obj)
        {
            // A fresh Mic widget is created for each attempt and placed over the controller's
            // placeholder. It is destroyed on both paths below, and LocalClear destroys any that
            // is left.
            _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
            _mic.GetComponent<MicPositioner>().Target = _controller.MicPlaceholder;
            var recognition = new WaitAudioRecognition(_mic, obj.ASRGrammar, true);
            yield return recognition;
            yield return FoxController.Instance.HideSpeechBalloon();
            MicRecordCanceled = recognition.MicrophoneRecordError;
            // A recording error skips scoring and playback and counts as a failed recognition, so
            // MainCoroutine replays the word.
            if (recognition.MicrophoneRecordError)
            {
                Destroy(_mic.gameObject);
                _lastRecognitionSuccess = false;
            }
            else
            { 
                var clip = recognition.LastRecordedAudioClip;
                if (clip != null)
                {
                    var samples = new float[clip.samples];
                    clip.GetData(samples, 0);
                    // The recording is filtered and cut, then rebuilt as a new one-channel clip at
                    // the original frequency for playback through the peach channel.
                    samples = LowPassFilter.ApplySimpleLowPassAndCut(samples);
                    _lastRecordedAudioClip = AudioClip.Create("peach_talk", samples.Length, 1, clip.frequency, false);
                    _lastRecordedAudioClip.SetData(samples, 0);
                }
                var time = recognition.RecordingTime;
                bool success;
                int points, stars;
                // success, points and stars come from ApplyRecognitionResultToObject. They then
                // feed playback, the result display and SetScoreOnWord, in that order.
                ApplyRecognitionResultToObject(obj, recognition.Current, time, out success, out points, out stars, recognition.RecognizedFileURL);
                _lastRecognitionSuccess = success;
                Destroy(_mic.gameObject);

                yield return PlayPlayerPhrase();

                yield return StandartObjectFinished(obj, points, stars);

                SetScoreOnWord(obj.WordID, stars, points);
            }
        }
        
       

        private IEnumerator StandartObjectFinished(InteractiveObject obj, int points, int stars)
        {
            // Success is re-read from the word's stored state rather than taken from the
            // recognizer result.
            bool success = GetSuccessOnWord(obj.WordID);
            var phrase = success ? "Success" : "Fail";
            var delay = 0f;
            var state = success ? ParticleEffectStates.Success : ParticleEffectStates.Fail;
            // The two success branches differ only in the wait: one second when there is no
            // animator, otherwise the length of the win animation.
            if (success)
            {
                if (obj.AnimatorComponent == null)
                {
                    LessonSoundHelper.PlayObjectSuccessSound(obj);
                    // The result animation is placed at the centre of the controller's last
                    // clicked object, not necessarily at obj.
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _controller.LastClickedObject.EffectController.TotalBounds.center, points, 0, true));
                    obj.EffectController.SetEffectStateWithDelay(state, delay);
                    yield return new WaitForSeconds(1f);
                    obj.InvokeAfterAction();
                    // The done behaviour is started without waiting, so the method returns right
                    // after the fox phrase is triggered.
                    StartCoroutine(ApplyDoneObjectBhv(obj, delay, success, true));
                    FoxController.Instance.SayStateDependentPhrase(phrase, null);
                }
                else
                {
                    LessonSoundHelper.PlayObjectSuccessSound(obj);
                    var animTime = obj.GetWinAnimationTime();
                    obj.PlayWinAnimation();
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, _controller.LastClickedObject.EffectController.TotalBounds.center, points, 0, true));
                    obj.EffectController.SetEffectStateWithDelay(state, delay);
                    yield return new WaitForSeconds(animTime);
                    obj.InvokeAfterAction();
                    StartCoroutine(ApplyDoneObjectBhv(obj, delay, success, true));
                    FoxController.Instance.SayStateDependentPhrase(phrase, null);
                }
            }
            else
            {
                // On failure the done behaviour is awaited with a 0.4 second delay, and only then
                // is the fox's fail phrase awaited.
                obj.EffectController.SetEffectStateWithDelay(state, delay);
                var foxSay = WaitFoxSay.CreateStateDependent(phrase);
                obj.InvokeAfterAction();
                _controller.PlayFailAnimation();
                LessonSoundHelper.PlayObjectFailSound();
                yield return ApplyDoneObjectBhv(obj, 0.4f, success, true);                
                yield return foxSay;   

            }
        }


        public override void Finish()
        {
            // Removes the channel created in Execute before the base finish runs.
            App.Instance.AudioManager.RemoveCustomChannel(AUDIO_CHANNEL_PEACH);

            if (_envirnmentSound)
            {
                App.Instance.SoundPlayer.StopSound(_envirnmentSound);
            }
            base.Finish();
        }

        protected override void LocalClear()
        {
            base.LocalClear();
            Destroy(_controller.gameObject);
            // Destroys a mic widget left over from the last attempt, if there is one.
            if (_mic != null)
            {
                Destroy(_mic.gameObject);
            }
        }
    }
}
