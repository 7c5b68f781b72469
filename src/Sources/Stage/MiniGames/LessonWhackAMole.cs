/*
 * A whack-a-mole mini game that rewards each lesson word without speech input. PrepareObjects
 * loads the game root and makes its camera the main camera, limited to the mini_game layer. It
 * also registers that camera with EasyTouch, so only that layer can be picked. MainCoroutine
 * repeats rounds until the lesson is complete. Each round starts HolesSequence, waits for a
 * successful tap, stops the sequence, and then reveals, scores and voices one random unfinished
 * word. LocalClear destroys the game root's controller and stops the hole sequence if one is
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Dramevio.Core;
using Dramevio.Utils.Collection;

using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    using ASRResult = DorneRen.ASRResult;

    public class LessonWhackAMole : LessonMiniGame
    {
        /// <summary>
        /// The analytics mode string depends on the content type; any type other than words or
        /// phrases throws.
        /// </summary>
        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "whack_a_mole";
                    case LessonContentType.Phrases:
                        return "whack_a_mole_cm";
                    default:
                        throw new ArgumentException();
                }
            }
        }

        private WhackAMoleController _controller;
        private Coroutine _sequenceCoroutine;
        /// <summary>
        /// Random.Range(0, 100) returns 0 to 99, so with -1 the comparison against this value is
        /// never true and no star is shown.
        /// </summary>
        private const int StartChance = -1;

        private const float WaitTabletTurnAfterStar = 3.5f;
        private const float OpenCoverShowSmileDelay = 0.1f;
        private const float HideSmileCloseCoverDelay = 0.02f;
        private bool _starPlayed;

        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            var resource = Resources.Load<GameObject>("MiniGames/whack_a_mole_root");
            var insGo = Instantiate(resource);

            _controller = insGo.GetComponentInChildren<WhackAMoleController>();

            var camera = insGo.GetComponentInChildren<Camera>(true);
            camera.tag = "MainCamera";
            // Turns the layer index into a bit mask, so the camera renders and EasyTouch picks
            // only mini_game objects.
            int layer = 1 << LayerMask.NameToLayer("mini_game");
            camera.cullingMask = layer;
            _eCam = new ECamera(camera, false);
            EasyTouch.instance.touchCameras.Add(_eCam);
            EasyTouch.instance.pickableLayers3D = layer;
            EasyTouch.instance.pickableLayers2D = layer;

            insGo.SetActive(true);
        }

        protected override IEnumerator MainCoroutine()
        {
            SetIdleParticles();
            yield return new WaitForSeconds(2.5f);

            if (!string.IsNullOrEmpty(_introPhrase))
            {
                yield return new WaitFoxSay(_introPhrase);
            }

            while (!IsComplete())
            {
                _sequenceCoroutine = StartCoroutine(HolesSequence());

                // Holes keep opening and closing in the started coroutine while this waits for the
                // controller to report a successful tap.
                yield return _controller.WaitForSuccess();

                _controller.TapElement(_controller.LastClickedElement);
                _controller.Push();

                // Stops the hole sequence so no cover opens while the reward plays, and turns off
                // all particles until the next round's sequence sets them again.
                StopCoroutine(_sequenceCoroutine);
                TurnOffParticles();

                // Star branch: shows the big star, then sets _starPlayed so HolesSequence offers
                // no more stars.
                if (_controller.LastClickedWasStar)
                {
                    _controller.SetStarAnimatorState(true);
                    _controller.EnableBigStar(true);
                    _controller.ShowPicture();
                    yield return new WaitForSeconds(0.8f);
                    _controller.ResetElements();
                    yield return new WaitForSeconds(WaitTabletTurnAfterStar);
                    _controller.HidePicture();
                    _controller.SetStarAnimatorState(false);
                    yield return new WaitForSeconds(1f);
                    _starPlayed = true;
                }
                else
                {
                    // Picks a random unfinished word, then finds the instantiated object with that
                    // WordID to show its picture.
                    var objID = UnDoneObjects.SelectRandom().WordID;
                    var obj = _instantiatedObjects.Find(item => item.WordID == objID);

                    _controller.SetPicture(obj.GameObject.transform);
                    
                    _controller.ShowPicture();
                    yield return new WaitForSeconds(0.8f);
                    _controller.ResetElements();
                    yield return new WaitForSeconds(0.8f);

                    // Success is recorded before the reward plays, so the UnDoneObjects check
                    // below already leaves this word out. The last word therefore gets the shorter
                    // 1-second pause.
                    SetSuccessOnWord(obj.WordID, true);
                    SetScoreOnWord(obj.WordID, 1, MaxPointsPerWord);
                    var asrRes = DorneRen.ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
                    _attemptData.Add(new AttemptData(obj.WordID, obj.ASRGrammar, 100, asrRes, 0, true));

                    yield return FoxController.Instance.ShowSpeechBalloon(obj.Title);
                    var audioWaiter = new WaitForAudio(obj.WordSound, SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE, false);
                    yield return audioWaiter;
                    _controller.PlayRewardSound();
                    StartCoroutine(LessonVisualUtils.CreateResultAnimation(obj.BestStars, _controller.ParticlesPosition, MaxPointsPerWord));
                    yield return new WaitForSeconds(0.4f);

                    yield return FoxController.Instance.HideSpeechBalloon();

                    yield return new WaitForSeconds(0.4f);

                    _controller.HidePicture();

                    if(!UnDoneObjects.Any())
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(2f);
                    }

                    _controller.HidePicture(obj.GameObject.transform);
                }
            }
        }

        public IEnumerator HolesSequence()
        {
            // Remembers the last hole so the same hole never opens twice in a row.
            int? lastId = null;
            while (true)
            {
                var showStar = false;
                if (!_starPlayed)
                {
                    // Draws a star only while none has played and the roll passes StartChance.
                    showStar = UnityEngine.Random.Range(0, 100) <= StartChance;
                }
                    
                var elementsCount = _controller.ElementsCount;
                int id;

                do
                {
                    id = UnityEngine.Random.Range(0, elementsCount);
                } while (lastId != null && id == lastId);

                lastId = id;

                var smilesCount = _controller.SmilesCount;

                // A smile index of -1 asks the controller for the star instead of a smile.
                var smileId = showStar ? -1 : UnityEngine.Random.Range(0, smilesCount);

                SetAttentionParticles();
                // One hole cycle is: open the cover, wait 0.1 s, show the smile, keep it 1.2 to
                // 2.8 s, hide it, wait 0.02 s, close the cover, wait 0.3 s, disable the smile,
                // then pause 0.8 to 2.5 s.
                _controller.OpneCover(id, smileId);
                yield return new WaitForSeconds(OpenCoverShowSmileDelay);
                _controller.ShowSmile(id);

                yield return new WaitForSeconds(UnityEngine.Random.Range(1.2f, 2.8f));

                SetIdleParticles();
                
                _controller.HideSmile(id);
                yield return new WaitForSeconds(HideSmileCloseCoverDelay);
                _controller.CloseCover(id);
                
                yield return new WaitForSeconds(0.3f);
                
                _controller.DisableSmile(id);

                yield return new WaitForSeconds(UnityEngine.Random.Range(0.8f, 2.5f));
            }
        }

        protected override void LocalClear()
        {
            base.LocalClear();

            Destroy(_controller.gameObject);

            if (_sequenceCoroutine != null)
            {
                StopCoroutine(_sequenceCoroutine);
            }
        }

        /// <summary>
        /// The particle helpers switch the controller's idle and attention emitters together, so at
        /// most one of them is on.
        /// </summary>
        private void SetIdleParticles()
        {
            _controller.EmitIdleParticles(true);
            _controller.EmitAttentionParticles(false);
        }

        private void SetAttentionParticles()
        {
            _controller.EmitIdleParticles(false);
            _controller.EmitAttentionParticles(true);
        }

        private void TurnOffParticles()
        {
            _controller.EmitIdleParticles(false);
            _controller.EmitAttentionParticles(false);
        }
    }
}
