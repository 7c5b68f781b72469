/*
 * Runs a shooting mini-game: the fox names a target word and the child shoots one of the cards. A
 * hit on the matching card marks the word done and picks a new random target; a miss replays the
 * clicked card's word and keeps the same target. _round counts hits and _lastAttemptResult holds 1
 * after a hit and -1 after a miss, both passed to StartCardsIdle. Handles of started coroutines
 * are kept so they can be stopped at the end of a round or in LocalClear.
 */
using System.Collections;
using Dramevio.Utils.Select;
using DorneRen;
using UnityEngine;
using System.Linq;

namespace Dramevio.PreSchool
{
    public class LessonShootingGame : LessonMiniGame
    {
        #region Private fields

        private ShootingGameController _controller;
        /// <summary>
        /// Handles of running coroutines; each is stopped and nulled through StopAndClearCoroutine.
        /// </summary>
        private Coroutine _gunBallIdleCoroutine;
        private Coroutine _gunShotCoroutine;
        private Coroutine _centerGunCoroutine;
        private Coroutine _missclickCoroutine;

        /// <summary>
        /// Number of correct shots so far, starting at 0.
        /// </summary>
        private int _round;
        /// <summary>
        /// 0 before any attempt, 1 after a hit, -1 after a miss.
        /// </summary>
        private int _lastAttemptResult;
        #endregion

        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "game_shooting";
                    case LessonContentType.Phrases:
                        return "game_shooting_cm";
                    default:
                        throw new System.NotImplementedException("int mode not implemented");
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            // Reset on every preparation so a replayed lesson starts from the first round.
            _round = 0;
            _lastAttemptResult = 0;

            var prefab = Resources.Load<GameObject>("MiniGames/shooting_game_root");
            var root = Instantiate(prefab);
            _controller = root.GetComponentInChildren<ShootingGameController>();
            // Cards are bound to the instantiated objects before the controller is activated.
            _controller.AssignCards(_instantiatedObjects);
            _controller.gameObject.SetActive(true);
            
            Camera cam = root.GetComponentInChildren<Camera>(true);
            cam.tag = "MainCamera";
            // Bit mask of the "mini_game" layer, shared by camera culling and EasyTouch 3D
            // picking.
            var loacLayer = 1 << LayerMask.NameToLayer("mini_game");
            cam.cullingMask = loacLayer;

            _eCam = new ECamera(cam, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = loacLayer;
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return _controller.DoIntroAnimation();
            _controller.ShowGun();

            var unDoneCollection = UnDoneObjects.ToList();
            // The first target is chosen before the loop; later targets are chosen only after a
            // hit.
            var selectedObject = SelectUtils.Select(unDoneCollection, SelectUtils.Policy.Random);

            while (!IsComplete())
            {
                yield return new WaitFoxSay("WhereIs");
                yield return FoxController.Instance.ShowSpeechBalloon(selectedObject.Title);
                // The word audio is started, not awaited, so the cards begin idling while it
                // plays.
                StartCoroutine(new WaitForAudio(selectedObject.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE));

                _controller.StartCardsIdle(_round, _lastAttemptResult);
                _gunBallIdleCoroutine = StartCoroutine(_controller.StartGunBallIdle());
                // A miss-click watcher runs alongside the click wait and is stopped as soon as a
                // card is clicked.
                _missclickCoroutine = StartCoroutine(_controller.WaitMissclick());

                yield return _controller.WaitClick();

                StopAndClearCoroutine(ref _missclickCoroutine);
                _controller.StopGunBallIdle();
                StopAndClearCoroutine(ref _gunBallIdleCoroutine);
                _controller.StopCardsIdle();
                yield return FoxController.Instance.HideSpeechBalloon();

                var card = _controller.LastClickedCard;
                var obj = _controller.LastClickedObject;

                // Cards are matched to the target by WordID.
                if (obj.WordID == selectedObject.WordID)
                {
                    SetSuccessOnWord(obj.WordID, true);
                    SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
                    // A fixed score of 100 goes through the cutoffs to give this attempt a result
                    // alias.
                    var asrRes = ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);
                    _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));

                    // The shot plays alongside the win sequence; its handle lets LocalClear stop
                    // it.
                    _gunShotCoroutine = StartCoroutine(_controller.DoGunShot(true));
                    yield return _controller.WaitWin1(card);
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, card.WinParticlePosition, MaxPointsPerWord));
                    FoxController.Instance.SayStateDependentPhrase("Success");
                    yield return _controller.WaitWin2(card);

                    yield return new WaitForSeconds(0.4f);
                    _centerGunCoroutine = StartCoroutine(_controller.CenterGun());
                    yield return _controller.WaitCardsMoveFront();

                    _round++;
                    _lastAttemptResult = 1;
                    // A new target is picked only while undone words remain; otherwise IsComplete
                    // ends the loop.
                    if (UnDoneObjects.Any())
                    {
                        unDoneCollection = UnDoneObjects.ToList();
                        selectedObject = SelectUtils.Select(unDoneCollection, SelectUtils.Policy.Random);
                    }
                }
                else
                {
                    _gunShotCoroutine = StartCoroutine(_controller.DoGunShot(false));
                    yield return _controller.WaitFail(card);

                    yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);
                    yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);
                    yield return FoxController.Instance.HideSpeechBalloon();
                    yield return WaitFoxSay.CreateStateDependent("Fail");
                    yield return _controller.WaitCardsMoveBack();
                    _centerGunCoroutine = StartCoroutine(_controller.CenterGun());

                    // The target is left unchanged, so the same word is asked again in the next
                    // round.
                    _lastAttemptResult = -1;
                }

                // Runs after both hit and miss to reset per-round controller state.
                _controller.CleanupRound();
            }
        }

        protected override void LocalClear()
        {
            // Running coroutines are stopped before the base and controller are cleared.
            StopAndClearCoroutine(ref _gunBallIdleCoroutine);
            StopAndClearCoroutine(ref _gunShotCoroutine);
            StopAndClearCoroutine(ref _centerGunCoroutine);
            StopAndClearCoroutine(ref _missclickCoroutine);

            base.LocalClear();
            _controller.LocalClear();
            Destroy(_controller.gameObject);
        }

        /// <summary>
        /// Takes the handle by reference so the field itself is nulled; a null handle is ignored,
        /// so repeated calls are harmless.
        /// </summary>
        private void StopAndClearCoroutine(ref Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
    }

}
