/*
 * A wheel-of-fortune mini game that rewards each lesson word when the child taps the wheel button.
 * PrepareObjects loads the wheel, puts the lesson objects in slots from 0 up, fills the free slots
 * up to 4 with placeholders, and sets up the camera for touch. Each loop pass waits for a button
 * tap and runs the star or the object sequence. After that it releases the button and destroys the
 * copied big picture. The object sequence spins to a chosen unfinished object, scores it and has
 * the fox say it. LocalClear tears the wheel down and resets the star state.
 */
using System;
using System.Collections;
using System.Linq;
using Dramevio.Utils.Select;

using UnityEngine;

namespace Dramevio.PreSchool
{
    using ASRResult = DorneRen.ASRResult;

    public class LessonWheelOfFortune : LessonMiniGame
    {
        /// <summary>
        /// The analytics mode string depends on the content type; any other type throws.
        /// </summary>
        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "wheel_of_fortune";
                    case LessonContentType.Phrases:
                        return "wheel_of_fortune_cm";
                    default:
                        throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// With -1, the check Random.Range(0, 100) &lt; -1 is never true, so StarSequence does not
        /// run.
        /// </summary>
        private const int StarChancePerCent = -1;

        [SerializeField, Header("WheelOfFortune")]
        private SelectUtils.Policy _selectionPolicy = SelectUtils.Policy.Random;

        private WheelOfFortuneController _wheel;
        private UBubble _bubble;
        private GameObject _bigPicture;
        private bool _starOwned;

        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            var resource = Resources.Load<GameObject>("MiniGames/wheele_of_fortune_root");
            var insGo = Instantiate(resource);

            _wheel = insGo.GetComponent<WheelOfFortuneController>();

            _eCam = new ECamera(_wheel.Camera, false);
            EasyTouch.instance.touchCameras.Add(_eCam);

            int i = 0;
            foreach (var obj in _instantiatedObjects)
            {
                _wheel.AddElementToSlot(obj, i);
                ++i;
            }

            // Free slots below 5 show placeholders; for example, 3 objects fill slots 0 to 2, and
            // slots 3 and 4 get placeholders.
            for (int j = i; j < 5; j ++)
            {
                _wheel.ShowPlaceholder(j);
            }

            var camera = _wheel.Camera;
            camera.tag = "MainCamera";
            int layer = 1 << LayerMask.NameToLayer("mini_game");
            camera.cullingMask = layer;
            EasyTouch.instance.pickableLayers3D = layer;

            _wheel.Show();
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return new WaitForSeconds(2);

            if (!string.IsNullOrEmpty(_introPhrase))
            {
                yield return new WaitFoxSay(_introPhrase);
            }

            while (!IsComplete())
            {
                yield return new WaitForTappableClick(new Tappable[] { _wheel.Button});
                _wheel.PlayTapSound();

                // _starOwned allows the star at most once until LocalClear resets it.
                var starSequence = !_starOwned && UnityEngine.Random.Range(0, 100) < StarChancePerCent;
                if (starSequence)
                {
                    yield return StarSequence();
                }
                else
                {
                    yield return ObjectSequence();
                }

                _wheel.Unpress();
                Destroy(_bigPicture);
                _bigPicture = null;
            }
        }

        private IEnumerator ObjectSequence()
        {
            // Chooses among unfinished objects by the inspector policy, Random by default, and
            // then finds the instantiated object with that WordID.
            var objWordId = SelectUtils.Select(UnDoneObjects.ToList(), _selectionPolicy).WordID;
            var obj = _instantiatedObjects.Find(item => item.WordID == objWordId);

            var wObj = obj;

            // The big picture is a copy of the object's own GameObject. The main loop destroys it
            // after the sequence, so the original stays on the wheel.
            _bigPicture = Instantiate(wObj.GameObject);
            _wheel.SetBigPicture(_bigPicture, wObj.GameObject.transform.localScale);

            yield return _wheel.Rotate(wObj);

            _wheel.PlayObjectAppear();

            yield return new WaitForSeconds(0.7f);

            // The sector of the object just won shows a placeholder from now on.
            _wheel.ShowPlaceholder(wObj.SectorId);

            // Scoring happens before the word is spoken, so IsComplete can be true as soon as this
            // sequence ends.
            SetSuccessOnWord(obj.WordID, true);
            SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
            var asrRes = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
            _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));

            yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);
            var audioWaiter = new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
            yield return audioWaiter;

            StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, _wheel.BigPictureCenter.position, MaxPointsPerWord));
            yield return new WaitForSeconds(0.4f);

            yield return wObj.EffectController.cor_HideDoneObject(0f);

            yield return FoxController.Instance.HideSpeechBalloon();
        }

        private IEnumerator StarSequence()
        {
            _starOwned = true;

            _wheel.SetStarAnimationFlag(true);
            _bigPicture = Instantiate(_wheel.Star);
            _bigPicture.gameObject.SetActive(true);
            _wheel.SetBigPicture(_bigPicture, _wheel.Star.transform.localScale);

            // The star spins to slot 5, the one past the five object slots.
            yield return _wheel.Rotate(5);

            _wheel.PlayStarAppear();
            _wheel.PlayObjectAppear();

            yield return new WaitForSeconds(0.5f);

            _wheel.Star.SetActive(false);

            _wheel.ShowPlaceholder(5);

            yield return _wheel.WaitStarAnimation();

            _wheel.SetStarAnimationFlag(false);
        }

        protected override void LocalClear()
        {
            base.LocalClear();
            // Destroy is deferred until the end of the frame, so _wheel.Star can still be reached
            // on the lines below.
            Destroy(_bigPicture);
            Destroy(_wheel.gameObject);

            _bigPicture = null;
            _starOwned = false;
            _wheel.Star.SetActive(true);
        }
    }
}
