/*
 * Runs a tap-and-repeat lesson. The child taps an unfinished object, hears its word, and speaks
 * into a microphone, and the speech recognition result is applied to that object. MainCoroutine
 * loops until the lesson reports completion. Each pass waits for a click through
 * _currentClickWaiter and then hands the clicked object to one of four solving coroutines, chosen
 * by the serialized _asrMode. An optional tutorial coroutine runs alongside it and restricts taps
 * to the tutorial object while _tutorialActive is set. Per-attempt widgets are kept in fields so
 * that ResetLessonStateAndElements can destroy whatever is still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Localization;
using Preschool.Utils.EndlessEnumerator;
using Preschool.Zoomer;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonTapRepeat : BaseLesson
    {
        /// <summary>
        /// Chooses which SolveObject variant handles every tapped object; a value outside the four
        /// AsrMode members makes SolveObject only call InvokeBeforeAction.
        /// </summary>
        [SerializeField]
        [Header("Repeat Options")]
        AsrMode _asrMode;

        /// <summary>
        /// Phrase key spoken, with a balloon when localized, before recording; only the Zoomer mode
        /// uses it, and only while the tutorial is active.
        /// </summary>
        [SerializeField]
        [PhoxPhraseSelector]
        string _beforSpeachRecognitionPhraseString;

        /// <summary>
        /// Key looked up in FoxPhrasesDictionary when the tutorial starts; null or empty skips the
        /// intro phrase entirely.
        /// </summary>
        [SerializeField]
        string _startTutorialPhraseString;

        /// <summary>
        /// Created lazily by SolveObjectZoomer and reused across retries. Every path that destroys
        /// it also sets it to null, so the null check recreates it for the next attempt.
        /// </summary>
        global::Preschool.Zoomer.Zoomer _zoomer;
        UBubble _bubble;
        Mic _mic;
        WaitCameraZoomOnObject _cameraWaiter;
        InteractiveObject _currentObject;
        /// <summary>
        /// Latest recognition attempt; MainCoroutine and SolveObjectZoomer read its Cancelled flag
        /// to decide whether to retry, and CancelAudioRecord cancels it.
        /// </summary>
        WaitAudioRecognition _recognitionWaiter;
        /// <summary>
        /// Replaced on every MainCoroutine pass; ExecuteTutorial polls it through
        /// CurrentClickWaiter to notice the tutorial tap.
        /// </summary>
        WaitForObjectClick _currentClickWaiter;

        /// <summary>
        /// True when the fox was not in zoom at Execute time; only then is the fox moved back to
        /// the scene after zoomer mode and on reset.
        /// </summary>
        bool foxInSceneOnStartup;

        /// <summary>
        /// Copies the last waiter's MicrophoneRecordError, not its Cancelled flag; reset to false
        /// in ResetLessonStateAndElements.
        /// </summary>
        public bool MicRecordCanceled { get; private set; }

        public WaitForObjectClick CurrentClickWaiter
        {
            get { return _currentClickWaiter; } 
        }

        /// <summary>
        /// Only Words and Phrases content types have a mode string; any other type throws
        /// ArgumentException on read.
        /// </summary>
        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "word_object_click";
                    case LessonContentType.Phrases:
                        return "pre_cm_sentence_repeat";
                    default:
                        throw new ArgumentException();
                }
            }
        }

        public override void Execute(InteractiveObject[] interactiveObjects, LessonParams lessonScoringParams, Action<LessonResult> onComplete, bool wasCompleteBefore)
        {
            base.Execute(interactiveObjects, lessonScoringParams, onComplete, wasCompleteBefore);

            // Captured after base.Execute, so the flag reflects the fox position at lesson start,
            // before any zoomer attempt moves it into zoom.
            foxInSceneOnStartup = !FoxController.Instance.IsFoxInZoom;
        }

        protected override IEnumerator MainCoroutine()
        {
            // Array.Find yields null when no object has that WordID; the one-element collection
            // below is built from whatever it returns.
            var tutorialObject = Array.Find(_objects, item => item.WordID == _tutorialObjectWordId);
            var tutorialObjectsCollection = new[] { tutorialObject };

            if (_tutorialNeeded)
            {
                if (!string.IsNullOrEmpty(_startTutorialPhraseString))
                {
                    var phraseSet = FoxPhrasesDictionary.Instance[_startTutorialPhraseString];

                    FoxPhrasesDictionary.Phrase phrase = phraseSet.GetNext();

                    // The balloon is only shown for phrases with a localization key, but
                    // WaitFoxSay plays the spoken phrase either way.
                    bool showBaloon = !string.IsNullOrEmpty(phrase.LocalizationKey);

                    if (showBaloon)
                    {
                        string phraseText = LocalizationManager.GetString("talkingPets", phrase.LocalizationKey);
                        yield return FoxController.Instance.ShowSpeechBalloon(phraseText, null);
                    }

                    yield return new WaitFoxSay(_startTutorialPhraseString);

                    // Hides the balloon only if it is still visible, so the hide is skipped when
                    // the balloon was never shown or already closed.
                    if (showBaloon && FoxController.Instance.SpeechBalloonIsShown)
                    {
                        yield return FoxController.Instance.HideSpeechBalloon();
                    }
                }

                // Not yielded: the tutorial runs in parallel and toggles _tutorialActive, which
                // the loop below re-reads at the start of every pass.
                StartCoroutine(ExecuteTutorial(tutorialObject));
            }

            LessonVisualUtils.StartAnimationGroup(_animationGroup, _objects);

            // Each pass handles one tap: highlight, wait for click, solve (with retries), then
            // restart the idle animations.
            while (!IsComplete())
            {
                // During the tutorial only the tutorial object blinks and has its state applied;
                // afterwards all undone objects blink.
                if (_tutorialActive)
                {
                    ObjectEffectController.Blink(new List<ObjectEffectController>{ tutorialObject.EffectController }, 3, null, 0.8f, 0.3f);
                    yield return ApplyObjectStates(tutorialObjectsCollection);
                }
                else
                {
                    BlinkOnUndoneObjects();
                    yield return ApplyObjectStates(_objects);
                }

                // Clickable set is every undone object normally, or just the tutorial object while
                // the tutorial is active.
                _currentClickWaiter = new WaitForObjectClick(!_tutorialActive ? UnDoneObjects : tutorialObjectsCollection, true);

                // The idle hint timer covers only the wait for a tap and is cancelled as soon as
                // the click arrives.
                StartIdleHintTimer();
                yield return _currentClickWaiter;
                StopAndCancelIdleHint();

                _currentObject = _currentClickWaiter.Current;

                // All objects are reset to the none state and the animation group stops while one
                // object is being solved.
                SetAllObjectToNoneState();
                LessonVisualUtils.StopAnimationGroup(_animationGroup);

                // Retries the same object as long as the latest recognition ended cancelled, for
                // example through the repeat balloon's cancel callback.
                do
                {
                    yield return SolveObject(_currentObject);
                }
                while (_recognitionWaiter.Cancelled);

                LessonVisualUtils.StartAnimationGroup(_animationGroup, _objects);
            }
        }

        /// <summary>
        /// InvokeBeforeAction runs on every attempt, including retries from MainCoroutine, before
        /// the mode-specific coroutine takes over.
        /// </summary>
        public IEnumerator SolveObject(InteractiveObject obj)
        {
            obj.InvokeBeforeAction();

            switch(_asrMode)
            {
                case AsrMode.BigMicNoBallon:
                    yield return SolveObjectBigMicNoBaloon(obj);
                    break;

                case AsrMode.MicInBaloon:
                    yield return SolveObjectMicInBaloon(obj);
                    break;

                case AsrMode.Zoomer:
                    yield return SolveObjectZoomer(obj);
                    break;

                case AsrMode.IsomerticZoomer:
                    yield return SolveObjectIsometricZoomer(obj);
                    break;
            }
        }

        /// <summary>
        /// Collects the effect controllers of objects not yet done and blinks them with the same
        /// parameters as the tutorial blink.
        /// </summary>
        void BlinkOnUndoneObjects()
        {
            var effectControllers = new List<ObjectEffectController>();

            foreach (var item in _objects)
            {
                if (!item.IsDone)
                    effectControllers.Add(item.EffectController);
            }

            ObjectEffectController.Blink(effectControllers, 3, null, 0.8f, 0.3f);
        }

        /// <summary>
        /// The bubble is shown over the object, the word sound plays, and then recording uses the
        /// bubble's mic. On a microphone error the bubble closes without any scoring. Otherwise the
        /// result is applied, the bubble closes, and StandartObjectFinished plays the outcome.
        /// </summary>
        IEnumerator SolveObjectMicInBaloon(InteractiveObject obj)
        {
            _bubble = LocalUIObjects.Instance.CreateWidget<UBubble>();
            yield return _bubble.Show(obj);
            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

            _recognitionWaiter = new WaitAudioRecognition(_bubble.ShowMic(false), obj.ASRGrammar, true);
            yield return _recognitionWaiter;
            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            if (_recognitionWaiter.MicrophoneRecordError)
            {
                yield return _bubble.HideAndDestroy();
            }
            else
            {
                int time = _recognitionWaiter.RecordingTime;
                bool success;
                int points;
                int stars;

                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);

                yield return _bubble.HideAndDestroy();

                // StandartObjectFinished reads the outcome back through GetSuccessOnWord and the
                // object's BestStars/BestPoints rather than from this attempt's values.
                yield return StandartObjectFinished(obj);
            }
        }

        /// <summary>
        /// Same flow as the balloon mode, but with a standalone mic widget pinned to the object by
        /// MicPositioner at three-quarter scale; the mic is destroyed before the outcome plays.
        /// </summary>
        IEnumerator SolveObjectBigMicNoBaloon(InteractiveObject obj)
        {
            _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
            _mic.GetComponent<MicPositioner>().Target = obj.GameObject.transform;
            _mic.SetLocalScale(new Vector3(0.75f, 0.75f, 0.75f));

            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

            _recognitionWaiter = new WaitAudioRecognition(_mic, obj.ASRGrammar, true);
            yield return _recognitionWaiter;
            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            if (_recognitionWaiter.MicrophoneRecordError)
            {
                Destroy(_mic.gameObject);
            }
            else
            {
                int time = _recognitionWaiter.RecordingTime;
                bool success;
                int points;
                int stars;

                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);

                Destroy(_mic.gameObject);

                yield return StandartObjectFinished(obj);
            }
        }

        /// <summary>
        /// Shows the object in a zoomer with the fox in zoom and speaks the word. It then records
        /// in a loop that repeats while the user cancels. The outcome branches on mic error, on
        /// whether the object has an animator, and on success.
        /// </summary>
        IEnumerator SolveObjectZoomer(InteractiveObject obj)
        {
            if (_zoomer == null)
            {
                _zoomer = CreateZoomer(obj);
            }

            // MoveToZoom is not yielded; the speech balloon calls below follow immediately.
            if (!FoxController.Instance.IsFoxInZoom)
            {
                FoxController.Instance.MoveToZoom(SpeechBalloon.Style.ZoomLeft);
            }

            if (_tutorialActive)
            {
                yield return WaitForPhraseWithBaloon(_beforSpeachRecognitionPhraseString);
            }

            yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, obj.WordSound);
            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

            yield return FoxController.Instance.HideSpeechBalloon();

            do
            {
                // When the previous waiter ended cancelled, the word is replayed with the mic
                // hidden before the repeat balloon and a fresh recording start again.
                if (_recognitionWaiter != null && _recognitionWaiter.Cancelled)
                {
                    yield return FoxController.Instance.HideRepeatBaloon();
                    yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, obj.WordSound);
                    _zoomer.HideMic();

                    yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

                    yield return FoxController.Instance.HideSpeechBalloon();

                    _zoomer.ShowMic();

                }

                // CancelAudioRecord is the repeat balloon's callback; triggering it cancels the
                // waiter created below and sends the loop round again.
                yield return FoxController.Instance.ShowRepeatBaloon(CancelAudioRecord);
                _recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(), obj.ASRGrammar, true);
                yield return _recognitionWaiter;

            } while (_recognitionWaiter.Cancelled);

            // The fox returns to the scene only if it started there and is still in zoom.
            if (foxInSceneOnStartup && FoxController.Instance.IsFoxInZoom)
            {
                FoxController.Instance.MoveToScene();
            }

            if (FoxController.Instance.SpeechBalloonIsShown)
            {
                yield return FoxController.Instance.HideSpeechBalloon();
            }

            if (_recognitionWaiter.Cancelled)
            {
                yield break;
            }

            yield return FoxController.Instance.HideRepeatBaloon();

            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            // A mic error destroys the zoomer without scoring; the nulled field makes the next
            // attempt build a fresh one.
            if (_recognitionWaiter.MicrophoneRecordError)
            {
                Destroy(_zoomer.gameObject);
                _zoomer = null;
            }
            else
            {
                _zoomer.ShowNothing();

                int time = _recognitionWaiter.RecordingTime;
                bool success;
                int points;
                int stars;

                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);

                // With an animator, success plays the zoomer content's "win" trigger and waits 2
                // seconds before the zoomer is destroyed. A done object then gets effects delayed
                // by 0.2 seconds and an awaited ApplyDoneObjectBhv of 0.6.
                bool hasAnimation = obj.AnimatorComponent != null;

                if (hasAnimation)
                {
                    if (success)
                    {
                        _zoomer.SetContentAnimationTrigger("win");
                        LessonSoundHelper.PlayObjectSuccessSound(obj);
                        yield return new WaitForSeconds(2);
                    }

                    Destroy(_zoomer.gameObject);
                    _zoomer = null;

                    yield return LessonTutorialHelper.TryBeforeTutorialObjectReward(_tutorial);

                    string phrase = success ? "Success" : "Fail";
                    FoxController.Instance.SayStateDependentPhrase(phrase, null);

                    if (obj.IsDone)
                    {
                        float delay = 0.2f;
                        obj.EffectController.SetEffectStateWithDelay(success ? ParticleEffectStates.Success : ParticleEffectStates.Fail, delay);

                        StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points));

                        obj.InvokeAfterAction();

                        if (!success)
                        {
                            LessonSoundHelper.PlayObjectFailSound();
                        }
                        yield return ApplyDoneObjectBhv(obj, 0.6f, success);
                    }
                    else
                    {
                        LessonSoundHelper.PlayObjectFailSound();
                        LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
                        yield return new WaitForSeconds(1);
                    }
                }
                else
                {
                    // Without an animator, a failed attempt while a valid tutorial exists returns
                    // here and keeps the zoomer alive, so the next zoomer attempt reuses it
                    // instead of recreating it.
                    if (!success && LessonTutorialHelper.TutorialExistsAndValid(_tutorial))
                        yield break;

                    Destroy(_zoomer.gameObject);
                    _zoomer = null;

                    yield return LessonTutorialHelper.TryBeforeTutorialObjectReward(_tutorial);

                    string phrase = success ? "Success" : "Fail";

                    // Success waits 0.4 seconds after the success sound so the fox phrase does not
                    // start on top of it.
                    if (success)
                    {
                        LessonSoundHelper.PlayObjectSuccessSound(obj);
                        yield return new WaitForSeconds(0.4f);
                    }

                    FoxController.Instance.SayStateDependentPhrase(phrase, null);

                    if (obj.IsDone)
                    {
                        obj.EffectController.SetEffectStateWithDelay(success ? ParticleEffectStates.Success : ParticleEffectStates.Fail, 0f);
                        if (!success)
                        {
                            LessonSoundHelper.PlayObjectFailSound();
                        }

                        StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points));

                        // Unlike the animated branch, ApplyDoneObjectBhv is started without
                        // waiting, with a 1 second argument.
                        StartCoroutine(ApplyDoneObjectBhv(obj, 1f, success));
                    }
                    else
                    {
                        LessonSoundHelper.PlayObjectFailSound();
                        LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
                        yield return new WaitForSeconds(1);
                    }
                }

                // Final 0.4 second pause on every non-error path that did not return early.
                yield return new WaitForSeconds(0.4f);
            }
        }

        /// <summary>
        /// Builds the zoomer from the object's GameObject. Letters keep the zoomer's title, the
        /// other listed word types clear it, and unlisted types only log. The content animator is
        /// enabled for all types.
        /// </summary>
        global::Preschool.Zoomer.Zoomer CreateZoomer(InteractiveObject obj)
        {
            global::Preschool.Zoomer.Zoomer zoomer = global::Preschool.Zoomer.Zoomer.CreateInstance();
            SetZoomerContents(zoomer, obj.GameObject);

            switch (obj.WordType)
            {
                case WordType.Letter:
                    break;
                case WordType.Noun:
                case WordType.Number:
                case WordType.Verb:
                case WordType.Adjective:
                case WordType.Phrase:
                case WordType.Preposition:
                    zoomer.SetTitle(string.Empty);
                    break;
                default:
                    Debug.Log("New WordType, check here");
                    break;
            }

            zoomer.SetContentAnimatorActive(true);

            return zoomer;
        }

        /// <summary>
        /// Billboard components are stripped from a clone before handing it over, and the original
        /// object is left untouched. DestroyImmediate is needed because Destroy is deferred to the
        /// end of the frame, so the billboards would still exist during SetContents. The temporary
        /// clone is destroyed after SetContents returns.
        /// </summary>
        void SetZoomerContents(global::Preschool.Zoomer.Zoomer zoomer, GameObject contents)
        {
            Billboard[] spriteBillboards = contents.GetComponentsInChildren<Billboard>();

            if (spriteBillboards.Length > 0)
            {
                GameObject contentsClone = Instantiate<GameObject>(contents);
                Billboard[] spriteBillboardsClones = contentsClone.GetComponentsInChildren<Billboard>();

                foreach (Billboard spriteBillboard in spriteBillboardsClones)
                {
                    DestroyImmediate(spriteBillboard);
                }

                zoomer.SetContents(contentsClone, true);

                Destroy(contentsClone);
            }
            else
            {
                zoomer.SetContents(contents, true);
            }
        }

        /// <summary>
        /// The camera zooms onto the object, the fox balloon shows the title with no sound, and the
        /// word plays. The mic then appears inside the fox speech bubble. The mic is removed and
        /// the balloon hidden whatever the result, and the camera restore is started on both the
        /// error and the success path.
        /// </summary>
        IEnumerator SolveObjectIsometricZoomer(InteractiveObject obj)
        {
            _cameraWaiter = new WaitCameraZoomOnObject(obj, Camera.main);
            yield return _cameraWaiter;
            yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, null);
            yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);

            var mic = FoxController.Instance.SpeechBubble.ShowMic(false);

            _recognitionWaiter = new WaitAudioRecognition(mic, obj.ASRGrammar, true);
            yield return _recognitionWaiter;
            MicRecordCanceled = _recognitionWaiter.MicrophoneRecordError;

            FoxController.Instance.SpeechBubble.DestroyMic();

            if (FoxController.Instance.SpeechBalloonIsShown)
            {
                yield return FoxController.Instance.HideSpeechBalloon();
            }

            if (_recognitionWaiter.MicrophoneRecordError)
            {
                // The restore runs as a separate coroutine, and only 0.4 seconds are waited here,
                // so it may still be moving when this returns.
                StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                int time = _recognitionWaiter.RecordingTime;
                bool success;
                int points;
                int stars;

                ApplyRecognitionResultToObject(obj, _recognitionWaiter.Current, time, out success, out points, out stars, _recognitionWaiter.RecognizedFileURL);
                obj.InvokeAfterAction();
                StartCoroutine(_cameraWaiter.RestoreCameraPosition());
                yield return StandartObjectFinished(obj);
            }
        }

        /// <summary>
        /// Destroys each leftover widget and nulls its field so that later attempts recreate it.
        /// The camera is reset immediately rather than animated, and the fox returns to the scene
        /// if it started there.
        /// </summary>
        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            MicRecordCanceled = false;

            if (_zoomer != null)
            {
                _zoomer.ShowNothing();
                Destroy(_zoomer.gameObject);
                _zoomer = null;
            }

            if (_bubble != null)
            {
                _bubble.DestroyMic();
                Destroy(_bubble.gameObject);
                _bubble = null;
            }

            if (_mic != null)
            {
                Destroy(_mic.gameObject);
                _mic = null;
            }

            if (_cameraWaiter != null)
            {
                _cameraWaiter.ResetCameraImmediately();
                _cameraWaiter = null;
            }

            if (foxInSceneOnStartup && FoxController.Instance.IsFoxInZoom)
            {
                FoxController.Instance.MoveToScene();
            }
        }

        /// <summary>
        /// The outcome comes from GetSuccessOnWord and the object's best stars and points. A done
        /// success waits 1 second, or the win animation length when the object has an animator,
        /// before the after-action, done behaviour and fox phrase. A done failure awaits
        /// ApplyDoneObjectBhv of 0.4. A not-done object gets fail sound, frown particles and a 1
        /// second wait.
        /// </summary>
        IEnumerator StandartObjectFinished(InteractiveObject obj)
        {
            bool success = GetSuccessOnWord(obj.WordID);

            int stars = obj.BestStars;
            int points = obj.BestPoints;

            string phrase = success ? "Success" : "Fail";

            if (obj.IsDone)
            {
                float delay = 0.0f;

                if (success)
                {
                    if (obj.AnimatorComponent == null)
                    {
                        LessonSoundHelper.PlayObjectSuccessSound(obj);
                        StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points));

                        obj.EffectController.SetEffectStateWithDelay(ParticleEffectStates.Success, delay);

                        yield return new WaitForSeconds(1.0f);
                        obj.InvokeAfterAction();

                        StartCoroutine(ApplyDoneObjectBhv(obj, delay, success));

                        FoxController.Instance.SayStateDependentPhrase(phrase, null);
                    }
                    else
                    {
                        LessonSoundHelper.PlayObjectSuccessSound(obj);

                        float animTime = obj.GetWinAnimationTime();
                        obj.PlayWinAnimation();

                        StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points));

                        obj.EffectController.SetEffectStateWithDelay(ParticleEffectStates.Success, delay);

                        yield return new WaitForSeconds(animTime);
                        obj.InvokeAfterAction();

                        StartCoroutine(ApplyDoneObjectBhv(obj, delay, success));

                        FoxController.Instance.SayStateDependentPhrase(phrase, null);
                    }
                }
                else
                {
                    obj.EffectController.SetEffectStateWithDelay(ParticleEffectStates.Fail, delay);
                    // The fox phrase waiter is created before the done behaviour and is only
                    // yielded after it finishes.
                    var foxSay = WaitFoxSay.CreateStateDependent(phrase);

                    obj.InvokeAfterAction();
                    LessonSoundHelper.PlayObjectFailSound();

                    yield return ApplyDoneObjectBhv(obj, 0.4f, success);
                    yield return foxSay;
                }
            }
            else
            {
                var foxSay = WaitFoxSay.CreateStateDependent(phrase);

                LessonSoundHelper.PlayObjectFailSound();
                LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
                yield return new WaitTime(1.0f);

                yield return foxSay;
            }
        }

        /// <summary>
        /// Sets _tutorialActive, hints and blinks the tutorial object, and then polls once per
        /// frame. The tap hint is removed once the click waiter reports a clicked object. The flag
        /// is cleared only after at least one object counts as done, so failed tutorial attempts
        /// keep the tutorial running.
        /// </summary>
        IEnumerator ExecuteTutorial(InteractiveObject obj)
        {
            _tutorialActive = true;

            CreateTapHint(obj);
            ObjectEffectController.Blink(new List<ObjectEffectController>{ obj.EffectController }, 3, null, 0.8f, 0.3f);
            obj.EffectController.SetEffectState(ParticleEffectStates.Unknown);

            // CurrentClickWaiter is null until MainCoroutine creates its first waiter, so both
            // checks are needed.
            while (CurrentClickWaiter == null || CurrentClickWaiter.Current == null)
            {
                yield return true;
            }

            DestroyTapHint();

            while (DoneObjects.Count() == 0)
            {
                yield return true;
            }

            _tutorialActive = false;
        }

        /// <summary>
        /// Clears the shared current recognition before cancelling this waiter; the Cancelled flag
        /// then drives the retry loops in SolveObjectZoomer and MainCoroutine.
        /// </summary>
        void CancelAudioRecord()
        {
            WaitAudioRecognition.ClearCurrentRecognition();
            _recognitionWaiter.Cancel();
        }

        /// <summary>
        /// Same flow as the tutorial intro in MainCoroutine. It shows a localized balloon only if
        /// the phrase has a key, always speaks the phrase, and hides the balloon if it is still up;
        /// a null or empty key does nothing.
        /// </summary>
        protected IEnumerator WaitForPhraseWithBaloon(string phrase)
        {
            if (!string.IsNullOrEmpty(phrase))
            {
                var phraseSet = FoxPhrasesDictionary.Instance[phrase];
                var wrkPhrase = phraseSet.GetNext();

                bool showBaloon = !string.IsNullOrEmpty(wrkPhrase.LocalizationKey);

                if (showBaloon)
                {
                    string phraseText = LocalizationManager.GetString("talkingPets", wrkPhrase.LocalizationKey);
                    yield return FoxController.Instance.ShowSpeechBalloon(phraseText, null);
                }

                yield return new WaitFoxSay(phrase);

                if (showBaloon && FoxController.Instance.SpeechBalloonIsShown)
                {
                    yield return FoxController.Instance.HideSpeechBalloon();
                }
            }
        }

        /// <summary>
        /// Outside the tutorial, the idle hint adds a tap hint on the first undone object; during
        /// the tutorial the tutorial's own tap hint is left as is.
        /// </summary>
        protected override void ShowIdleHint()
        {
            base.ShowIdleHint();

            if (!_tutorialActive)
            {
                var undone = UnDoneObjects;
                if (undone != null)
                {
                    CreateTapHint(undone.First());
                }
            }
        }

        /// <summary>
        /// Destroys the tap hint only if one exists, since the idle hint may have created none.
        /// </summary>
        protected override void HideIdleHint()
        {
            base.HideIdleHint();

            if (_hint != null)
            {
                DestroyTapHint();
            }
        }

        /// <summary>
        /// The first member is pinned to 0, so the serialized values 0 to 3 map in declaration
        /// order to big mic, balloon mic, zoomer and isometric zoomer.
        /// </summary>
        public enum AsrMode
        {
            BigMicNoBallon = 0,
            MicInBaloon,
            Zoomer,
            IsomerticZoomer,
        }
    }
}
