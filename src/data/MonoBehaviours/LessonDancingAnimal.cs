/*
 * Runs the dancing-animal mini-game, which auto-completes the lesson and then plays a dance
 * sequence. PrepareObjects creates a particle overlay under the scene canvas and a game root
 * holding the DancingAnimalController. It also binds the DancingAnimal found on the
 * interactive-objects list to the first unique object. MainCoroutine marks every word as passed
 * with full points and a recorded score of 100, then yields to the controller's game. LocalClear
 * restarts the animal and destroys what PrepareObjects created.
 */
using Dramevio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// NOTE: Now this is only for mini game mode!
    /// </summary>
	public class LessonDancingAnimal : LessonMiniGame
	{
	    private DancingAnimalController _controller;
	    private ParticlesSpawner _particlesSpawner;
	    private BezierCurveMove _bonusIcon;
	    private GameObject _particlesGO;
	    private DancingAnimal _animal;
	    private const string MINIGAME_PARTICLES_PREFAB_PATH = "MiniGames/dancing_animal_particles";
	    private const string MINIGAME_ROOT_PREFAB_PATH = "MiniGames/dancing_animal_root";
        #region Inherited

	    public override bool ShowTablet
	    {
	        get { return false; }
	    }

        public override bool WinOnCancel { get
            {
                return true;
            } }


        /// <summary>
        /// Only Words and Phrases content have an int mode; any other content type throws when this
        /// is read.
        /// </summary>
        public override string IntMode {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                    case LessonContentType.Phrases:
                        return "dance_int_mode";
                    default:
                        throw new NotImplementedException("int mode not implemented");
                }
            }
        }

        protected override IEnumerator PlayIntroPhrase()
        {
            yield break;
        }

        protected override void PrepareObjects() {
            base.PrepareObjects();
            var prefab = Resources.Load<GameObject>(MINIGAME_PARTICLES_PREFAB_PATH);
            _particlesGO = UnityEngine.Object.Instantiate(prefab);
            // The false argument keeps the overlay's local layout relative to the canvas instead
            // of its world position.
            _particlesGO.transform.SetParent(Scene.Instance.Canvas.transform, false);
            _particlesSpawner = _particlesGO.GetComponentInChildren<ParticlesSpawner>();
            _bonusIcon = _particlesGO.GetComponentInChildren<BezierCurveMove>();

            prefab = Resources.Load<GameObject>(MINIGAME_ROOT_PREFAB_PATH);
            var rootGO = UnityEngine.Object.Instantiate(prefab);
            _controller = rootGO.GetComponentInChildren<DancingAnimalController>();

            _animal = InteractiveObjectsList.Instance.gameObject.GetComponent<DancingAnimal>();
            // Needs at least one unique object, and that first entry is then played by the dancing
            // animal.
            UnDoneUniqueObjects[0].GameObject = _animal.gameObject;
        }

        protected override IEnumerator MainCoroutine()
        {
            // Because this is always true, the first object's word is always set to success
            // whatever it held before.
            bool isFirstGame = true;
            
            var objectToPlay = UnDoneUniqueObjects[0];
            _animal.gameObject.SetActive(true);
            objectToPlay.Success = true;
            SetSuccessOnWord(objectToPlay.WordID, GetSuccessOnWord(objectToPlay.WordID) || isFirstGame);
            objectToPlay.Attepts++;

            StartCoroutine(ApplyDoneObjectBhv(objectToPlay,0.0f, true, true));

            _controller.Init(_particlesSpawner, _bonusIcon, _animal);

            // Every object gets one best star, MaxPointsPerWord and a synthetic attempt with score
            // 100 and success true, with no speech input taken.
            for (int i = 0; i < _objects.Length; i++)
            {
                SetSuccessOnWord(_objects[i].WordID, true);
                _objects[i].BestStars = 1;
                _objects[i].BestPoints = MaxPointsPerWord;

                var finalReskt = DorneRen.ASRResultUtils.GetASRResult(100, CutoffScores, ASRDifficulty);

                _attemptData.Add(new AttemptData(_objects[i].WordID, _objects[i].ASRGrammar, 100, finalReskt, 0, true));
            }

            // The mini-game ends when the controller's PlayGame coroutine finishes.
            yield return _controller.PlayGame();
        }

        protected override void LocalClear()
        {
            base.LocalClear();

            _animal.Restart();
            // This destroys the object holding the controller and the bonus icon, and then the
            // particle overlay that contained the icon.
            UnityEngine.Object.Destroy(_controller.gameObject);
            UnityEngine.Object.Destroy(_bonusIcon.gameObject);
            UnityEngine.Object.Destroy(_particlesGO);
        }

        #endregion
    }
}
