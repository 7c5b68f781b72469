/*
 * Runs a scratch-off mini-game: each round a picture of one undone object is painted, covered by a
 * blot, and the child scratches until the picture is cleared, after which the word is shown and
 * spoken. Words are chosen from UnDoneObjects using _selectionPolicy. Every cleared picture
 * records full success with a score of 100, so the lesson completes once every word has been
 * scratched. The base intro phrase is suppressed in PlayIntroPhrase and played inside
 * MainCoroutine instead, after a one-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Utils.Select;
using DorneRen;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonScratchGame : LessonMiniGame
    {
        [Header("ScratchGame")]
        [SerializeField] private SelectUtils.Policy _selectionPolicy = SelectUtils.Policy.Random;
        private MolbertController _controller;

        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "game_scratch";
                    case LessonContentType.Phrases:
                        return "game_scratch_cm";
                    default:
                        throw new System.NotImplementedException("int mode not implemented");
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            var prefab = Resources.Load<GameObject>("MiniGames/molbert_root");
            var root = Instantiate(prefab);
            // The controller is looked up on the root object itself, not in its children.
            _controller = root.GetComponent<MolbertController>();

            Camera cam = root.GetComponentInChildren<Camera>(true);
            cam.tag = "MainCamera";
            // Layer mask for the "mini_game" layer, e.g. index 8 gives 256, so the camera renders
            // only this scene.
            var loacLayer = 1 << LayerMask.NameToLayer("mini_game");
            cam.cullingMask = loacLayer;
            _controller.gameObject.SetActive(true);
            _controller.Show();
            _controller.HideBlot();
        }
        
        /// <summary>
        /// Returns at once so the base intro is not played automatically; MainCoroutine calls the
        /// base version itself.
        /// </summary>
        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return new WaitForSeconds(1);
            yield return base.PlayIntroPhrase();
            var isFirst = true;
            while(!IsComplete())
            {
                // Selection yields a WordID, which is then matched in _instantiatedObjects so the
                // picture uses the instantiated object.
                string objId = SelectUtils.Select(UnDoneObjects.ToList(), _selectionPolicy).WordID;
                var obj = _instantiatedObjects.Find(item => item.WordID == objId);

                // The first round paints directly; later rounds wash the previous picture, wait a
                // frame, switch to the washing mask, wait for washing, then switch back to the
                // drawing mask.
                if(isFirst)
                {
                    _controller.SetDrawingMask();
                    _controller.SetPicture(obj);
                    _controller.Paint();
                    isFirst = false;
                }
                else
                {
                    _controller.WashAndPaint();
                    yield return new WaitForEndOfFrame();
                    _controller.SetWashingMask();
                    yield return _controller.WaitWashing();
                    _controller.SetDrawingMask();
                    _controller.SetPicture(obj);
                }

                yield return _controller.WaitDrawing();

                _controller.CreateBlot();
                _controller.ShowBlot();
                // Scratching is enabled only between showing the blot and the picture being
                // cleared.
                _controller.ScratchingEnabled = true;

                yield return _controller.WaitPictureCleared();
                
                _controller.ScratchingEnabled = false;

                yield return _controller.BlotFade();

                SetSuccessOnWord(obj.WordID, true);
                SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
                // A fixed score of 100 is passed through the cutoffs so the attempt gets an ASR
                // result alias consistent with the lesson's difficulty.
                var asrRes = ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);
                _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));

                yield return FoxController.Instance.ShowSpeechBalloon(obj.Title, null);
                _controller.Shake();
                yield return new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE);

                StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, _controller.ParticlePivot, MaxPointsPerWord));
                yield return new WaitForSeconds(0.4f);

                yield return FoxController.Instance.HideSpeechBalloon();
                
                // After the last word the picture is washed and the finished flag set, without
                // waiting for washing to complete.
                if(!UnDoneObjects.Any())
                {
                    _controller.WashAndPaint();
                    yield return new WaitForEndOfFrame();
                    _controller.SetWashingMask();
                    _controller.SetLevelFinishedFlag();
                }
            }
        }

        protected override void LocalClear()
        {
            base.LocalClear();

            Destroy(_controller.gameObject);
        }
    }
}
