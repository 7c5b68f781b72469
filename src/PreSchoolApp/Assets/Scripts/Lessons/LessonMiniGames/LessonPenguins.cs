/*
 * Runs a speaking mini-game where penguins present words one at a time and the child must say each
 * word into the microphone. PrepareObjects builds the scene from a prefab, limits its camera and
 * EasyTouch picking to the "mini_game" layer, and routes a "mom_penguin" audio channel through a
 * mixer. MainCoroutine then walks _instantiatedObjects in order, running SolveObject for the same
 * word again while _lastAsrResult stays POOR. SolveObjectZoomer shares _zoomer and _speechBalloon
 * with LocalClear, which destroys whichever of them still exists, along with the controller and
 * the sounds it started.
 */
using Preschool.Zoomer;
using DorneRen;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

#pragma warning disable 0649
namespace Dramevio.PreSchool
{
    public class LessonPenguins : LessonMiniGame
    {
        /// <summary>
        /// Created lazily on the first attempt for a word. It survives into the next attempt only
        /// when a failed attempt without an animator ends early because a valid tutorial exists;
        /// every other finished attempt destroys it and sets the field to null.
        /// </summary>
        private global::Preschool.Zoomer.Zoomer _zoomer;
        private PenguinsController _controller;
        /// <summary>
        /// Reset to POOR before each word so the retry loop in MainCoroutine runs at least once; a
        /// microphone error leaves it POOR, which forces another click.
        /// </summary>
        private ASRResult _lastAsrResult = ASRResult.POOR;
        private const string PENGUINE_MIXER_PATH = "Sounds/mixers/penguine_mixer";
        private UBubble _speechBalloon;
        private const string BACKGROUND_SFX = "sfx/penguins_background";
        private const string INTRO_SFX = "sfx/penguins_intro";
        private const string OUTRO_SFX = "sfx/penguins_final";
        private AudioClip _envirnmentSound;
        private AudioClip _introSound;
        public override string IntMode
        {
            // Maps the lesson content type to its mode string; any other content type throws.
            get
            {
                switch(_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "pinguins_speak";
                    case LessonContentType.Phrases:
                        return "pinguins_speak_cm";
                    default:
                        throw new System.ArgumentException();
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            var prefab = Resources.Load<GameObject>("MiniGames/penguins_root");
            var root = Instantiate(prefab);

            // The controller may be inactive in the prefab, so it is switched on explicitly after
            // lookup.
            _controller = root.GetComponentInChildren<PenguinsController>();
            _controller.gameObject.SetActive(true);

            Camera cam = root.GetComponentInChildren<Camera>(true);
            cam.tag = "MainCamera";
            // Converts the layer index to a bit mask, e.g. layer 8 gives 256; both rendering and
            // 3D touch picking are restricted to that one layer.
            var loacLayer = 1 << LayerMask.NameToLayer("mini_game");
            cam.cullingMask = loacLayer;

            // The wrapped camera is added to EasyTouch's touch cameras so clicks on the penguins
            // are detected through this scene camera.
            _eCam = new ECamera(cam, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = loacLayer;

            // Prepare Audio Channels
            var momPenguinAudioChannel = App.Instance.AudioManager.CreateCustomChannel("mom_penguin", 1.0f, true);
            // The mixer is attached to the channel's "Master" group; LocalClear removes the
            // channel by the same name.
            AudioMixer mixer = Resources.Load<AudioMixer>(PENGUINE_MIXER_PATH);
            momPenguinAudioChannel.SetMixer(mixer, "Master");
        }

        protected override IEnumerator MainCoroutine()
        {
            // Index into _instantiatedObjects; it advances only after a non-POOR result, so words
            // are presented in instantiation order.
            var wordNum = 0;
            // The returned clip is kept so LocalClear can stop the intro if the lesson is cleared
            // early.
            _introSound = App.Instance.SoundPlayer.PlaySound(INTRO_SFX);
            yield return _controller.PlayIntro();
            // Background sound loops until LocalClear stops it.
            _envirnmentSound = App.Instance.SoundPlayer.PlaySound(BACKGROUND_SFX, loop: true);
            _controller.ShowPenguins(_objects.Length);

            while(!IsComplete())
            {
                _controller.ShowWord(_instantiatedObjects[wordNum]);
                _lastAsrResult = ASRResult.POOR;
                // Each pass waits for a click, fades the display, shows the mic, runs one
                // recognition attempt and shows its result.
                while(_lastAsrResult == ASRResult.POOR)
                {
                    yield return _controller.WaitObjectClick();

                    _controller.DisplayFade();
                    _controller.OnMicShow();
                    yield return SolveObject(_instantiatedObjects[wordNum]);
                    yield return _controller.ShowResult(_lastAsrResult);
                }

                // IsComplete is passed so the win animation can differ for the last word.
                yield return _controller.WaitWinAnimation(_lastAsrResult, IsComplete());
                wordNum++;
            }

            _controller.PlayOutro();

            bool outroSoundFinished = false;
            // The callback only flips a local flag; the loop below yields every frame until the
            // outro sound ends, so the coroutine does not finish early.
            App.Instance.SoundPlayer.PlaySound(OUTRO_SFX, false, callback: () => {
                outroSoundFinished = true;
            });

            while(!outroSoundFinished)
                yield return true;
        }
       
        public IEnumerator SolveObject(InteractiveObject obj)
        {
            yield return SolveObjectZoomer(obj);
        }

        private IEnumerator SolveObjectZoomer(InteractiveObject obj)
        {
            if (_zoomer == null)
                _zoomer = CreateZoomer(obj);

            // A new balloon is made on every attempt, anchored at the mother penguin, showing the
            // title while the word sound plays, then hidden and destroyed.
            _speechBalloon = LocalUIObjects.Instance.CreateWidget<UBubble>();
            yield return _speechBalloon.Show(_controller.MomSpeechBaloonPivot, obj.Title, true, UBubble.Styles.TopCenter);
            yield return _controller.SayWord(obj.WordSound);
            yield return _speechBalloon.HideAndDestroy();

            var recognitionWaiter = new WaitAudioRecognition(_zoomer.ShowMic(), obj.ASRGrammar, true);
            yield return recognitionWaiter;

            // Hide fade if error + default behaviour
            _controller.HideFade();
            // On a recording error the zoomer is discarded and the attempt ends without scoring;
            // the fade was already hidden above.
            if (recognitionWaiter.MicrophoneRecordError)
            {
                Destroy(_zoomer.gameObject);
                _zoomer = null;
                yield break;
            }

            _zoomer.ShowNothing();
            int time = recognitionWaiter.RecordingTime;
            bool success;
            int points;
            int stars;
            // Fills success, points and stars from the recognition result. The next line reads the
            // alias from the last entry of _attemptData, which is expected to be this attempt's.
            ApplyRecognitionResultToObject(obj, recognitionWaiter.Current, time, out success, out points, out stars, recognitionWaiter.RecognizedFileURL);
            _lastAsrResult = _attemptData[_attemptData.Count -1].ResultAlias;

            SetSuccessOnWord(obj.WordID, success);
            SetScoreOnWord(obj.WordID, stars, points);

            // Objects with an animator get a win animation in the zoomer and awaited reward
            // effects; objects without one get effects started without waiting.
            bool hasAnimation = obj.AnimatorComponent != null;
            if (hasAnimation)
            {
                if (success)
                {
                    _zoomer.SetContentAnimationTrigger("win");
                    LessonSoundHelper.PlayObjectSuccessSound(obj);
                    // Gives the "win" trigger two seconds to play before the zoomer is destroyed.
                    yield return new WaitForSeconds(2f);
                }
                Destroy(_zoomer.gameObject);
                _zoomer = null;
                yield return LessonTutorialHelper.TryBeforeTutorialObjectReward(_tutorial);
                if (obj.IsDone)
                {
                    // Done object: accept or deny effect after 0.2 s, result animation at the
                    // bounds center, the object's after-action, then the done behaviour awaited
                    // with a 0.6 s delay.
                    float ObjectDoneAnimationDelay = 0.2f;

                    ParticleEffectStates state = success ? ParticleEffectStates.Accept : ParticleEffectStates.Deny;
                    obj.EffectController.SetEffectStateWithDelay(state, ObjectDoneAnimationDelay);
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.TotalBounds.center, points, 0));

                    obj.InvokeAfterAction();

                    if (!success)
                        LessonSoundHelper.PlayObjectFailSound();


                    yield return ApplyDoneObjectBhv(obj, 0.6f, success, true);
                }
                else
                {
                    // Runs whenever the object is not yet done, whatever success was.
                    LessonSoundHelper.PlayObjectFailSound();
                    LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
                    yield return new WaitForSeconds(1f);
                }
            }
            else
            {
                // Keeps the zoomer alive and skips all feedback so the tutorial can handle the
                // failure.
                if (!success && LessonTutorialHelper.TutorialExistsAndValid(_tutorial))
                    yield break;


                Destroy(_zoomer.gameObject);
                _zoomer = null;

                if (success)
                    LessonSoundHelper.PlayObjectSuccessSound(obj);


                if (obj.IsDone)
                {
                    float ObjectDoneAnimationDelay = 0.0f;
                    ParticleEffectStates state = success ? ParticleEffectStates.Accept : ParticleEffectStates.Deny;
                    obj.EffectController.SetEffectStateWithDelay(state, ObjectDoneAnimationDelay);

                    if (!success)
                        LessonSoundHelper.PlayObjectFailSound();


                    // Uses the particle pivot rather than the bounds center; the done behaviour is
                    // started, not awaited, so this coroutine returns while it runs.
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, obj.EffectController.ParticlesPivotPoint, points, 0));
                    Debug.Log(obj.GameObject);
                    Debug.Log(obj.GameObject.transform.position);
                    float SolveAnimationDelay = 1.0f;
                    StartCoroutine(ApplyDoneObjectBhv(obj, SolveAnimationDelay, success, true));
                }
                else
                {
                    LessonSoundHelper.PlayObjectFailSound();
                    LessonVisualUtils.SpawnParticlesAtBoundsCenter(obj, "pickup_frown2");
                }
            }
        }
        
        private global::Preschool.Zoomer.Zoomer CreateZoomer(InteractiveObject obj)
        {
            // Title is cleared for every listed word type except Letter; an unknown type is only
            // logged and keeps the default title.
            var zoomer = global::Preschool.Zoomer.Zoomer.CreateInstance();

            SetZoomerContents(zoomer, obj.GameObject);

            switch(obj.WordType)
            {
                case WordType.Letter:
                    break;
                case WordType.Noun:
                case WordType.Number:
                case WordType.Phrase:
                case WordType.Verb:
                case WordType.Adjective:
                case WordType.Preposition:
                    zoomer.SetTitle(string.Empty);
                    break;
                default:
                    Debug.Log("New WordType, check here");
                    break;
            }
            
            // Enables the content animator so the "win" trigger set in SolveObjectZoomer can play.
            zoomer.SetContentAnimatorActive(true);

            return zoomer;
        }

        private void SetZoomerContents(global::Preschool.Zoomer.Zoomer zoomer, GameObject contents)
        {
            // Objects with Billboard components are cloned and stripped first, so the zoomer
            // contents carry no billboards; objects without them are passed directly.
            Billboard[] billboards = contents.GetComponentsInChildren<Billboard>();
            if(billboards.Length > 0)
            {
                var clone = Instantiate(contents);
                var cloneBillboards = clone.GetComponentsInChildren<Billboard>();
                foreach(var billboard in cloneBillboards)
                    DestroyImmediate(billboard);
                zoomer.SetContents(clone);
                // The temporary clone is destroyed after it has been handed to SetContents.
                Destroy(clone);
            }
            else
                zoomer.SetContents(contents);
        }

        protected override void LocalClear()
        {
            base.LocalClear();
            // Stops both clips started in MainCoroutine and removes the channel created in
            // PrepareObjects.
            App.Instance.SoundPlayer.StopSound(_envirnmentSound);
            App.Instance.SoundPlayer.StopSound(_introSound);
            App.Instance.AudioManager.RemoveCustomChannel("mom_penguin");
            Destroy(_controller.gameObject);
            // The balloon and zoomer may still exist if the lesson is cleared mid-attempt.
            if(_speechBalloon != null)
                Destroy(_speechBalloon.gameObject);
            if(_zoomer != null)
                Destroy(_zoomer.gameObject);
        }
    }
}
#pragma warning restore 0649
