/*
 * Runs a dance mini-game in two modes, chosen by whether AR is supported. PrepareObjects builds
 * the scene objects and the dance controller prefab; MainCoroutine records every word as a full
 * success up front, then hands control to the controller's game coroutine. In AR mode the dance
 * waits behind two flags: the base class's _isARReady, then _isDanceStarting, which only
 * OnGroundTap sets once the animal is placed on a detected plane. LocalClear undoes whichever mode
 * was set up and destroys the controller.
 */
using System.Collections;
using Dramevio.Common.Resources;
using Dramevio.Core;
using DorneRen;
using UnityEngine;
using Vuforia;
using Object = UnityEngine.Object;

namespace Dramevio.PreSchool.AR
{
    public class LessonARDance : LessonARMiniGame
    {
        private const string _AR_CONTROLLER_PATH = "AR/AR_DanceController";

        private GameObject _danceControllerGO;
        private DancingAnimalController _danceController;
        private DancingAnimal _animal;

        private IEnumerator _maintRoutine;
        private IEnumerator _danceRoutine;
        private bool _isDanceStarting;

        [SerializeField] private GameObject _floorParticlesGO;
        private GameObject _particlesGO;
        private ParticlesSpawner _particlesSpawner;
        private BezierCurveMove _bonusIcon;
        private const string _PARTICLES_PATH = "MiniGames/dancing_animal_particles";
        private const string _CONTROLLER_PATH = "MiniGames/dancing_animal_root";


        /// <summary>
        /// Words and Phrases share one interaction mode; any other content type throws.
        /// </summary>
        public override string IntMode
        {
            get
            {
                switch (_lessonContentType)
                {
                    case LessonContentType.Words:
                        return "ar_dance_int_mode";
                    case LessonContentType.Phrases:
                        return "ar_dance_int_mode";
                    default:
                        throw new System.NotImplementedException("Int mode not implemented");
                }
            }
        }

        /// <summary>
        /// The animal is looked up only once and reused, then becomes the lesson's first unique
        /// object. In AR mode setup runs on the shared CoroutinesManager and finishes later, after
        /// InitAR; otherwise the screen-space particles and bonus icon are placed on the scene
        /// canvas before the controller is made.
        /// </summary>
        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            if (_animal == null)
            {
                _animal = InteractiveObjectsList.Instance.gameObject.GetComponent<DancingAnimal>();
            }

            UnDoneUniqueObjects[0].GameObject = _animal.gameObject;

            if (AppSettings.Instance.AR.Supported)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PrepareARObjects());
            }
            else
            {
                var particlesPrefab = Resources.Load<GameObject>(_PARTICLES_PATH);
                _particlesGO = Instantiate(particlesPrefab);
                _particlesGO.transform.SetParent(Scene.Instance.Canvas.transform, false);

                _particlesSpawner = _particlesGO.GetComponentInChildren<ParticlesSpawner>();
                _bonusIcon = _particlesGO.GetComponentInChildren<BezierCurveMove>();

                InitDanceController();
            }
        }

        /// <summary>
        /// Particle systems under the animal's animator are removed for AR. The animal is shrunk to
        /// half size and hidden until a ground tap places it.
        /// </summary>
        private IEnumerator PrepareARObjects()
        {
            var animalParticleSystems = _animal.AnimalAnimator.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in animalParticleSystems)
            {
                Destroy(particleSystem.gameObject);
            }

            _animal.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            _animal.gameObject.SetActive(false);

            yield return InitAR();
            InitDanceController();
        }

        private void InitDanceController()
        {
            // The AR and non-AR controllers are different prefabs, so the path must match the mode
            // used in MainCoroutine.
            var path = !AppSettings.Instance.AR.Supported ? _CONTROLLER_PATH : _AR_CONTROLLER_PATH;
            var danceControllerPrefab = Resources.Load<GameObject>(path);
            _danceControllerGO = Instantiate(danceControllerPrefab);
            _danceController = _danceControllerGO.GetComponentInChildren<DancingAnimalController>();
        }

        protected override IEnumerator MainCoroutine()
        {
            var success = true;
            if (AppSettings.Instance.AR.Supported)
            {
                FoxController.Instance.gameObject.SetActive(false);
                // _danceController is only created after InitAR finishes in PrepareARObjects, so
                // waiting for AR to be ready also waits for the controller.
                while (!_isARReady)
                {
                    yield return new WaitForEndOfFrame();
                }
                onGroundTap = OnGroundTap;
                // AR mode has no spawner or bonus icon, so the controller gets only the animal.
                _danceController.Init(null, null, _animal);
            }
            else
            {
                _animal.gameObject.SetActive(true);
                _danceController.Init(_particlesSpawner, _bonusIcon, _animal);
                _floorParticlesGO.SetActive(true);
            }
            
            var unDoneObj = UnDoneUniqueObjects[0];
            unDoneObj.Success = true;
            // OR-ing with the earlier value keeps a word already marked successful from being
            // reset.
            SetSuccessOnWord(unDoneObj.WordID, GetSuccessOnWord(unDoneObj.WordID) | success);
            unDoneObj.Attepts += 1;
            StartCoroutine(ApplyDoneObjectBhv(unDoneObj, 0, addNotSuccessAttempt: true));

            // Add attempt data for each word
            for (int i = 0; i < _objects.Length; i++)
            {
                SetSuccessOnWord(_objects[i].WordID, true);
                _objects[i].BestStars = 1;
                _objects[i].BestPoints = MaxPointsPerWord;

                // Each word is logged as a perfect score of 100 with one star and full points,
                // whatever happens in the dance.
                ASRResult result = ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
                _attemptData.Add(new AttemptData(_objects[i].WordID, _objects[i].ASRGrammar, 100, result, 0, true,
                    string.Empty));
            }

            // The chosen routine is yielded, so MainCoroutine lasts as long as the game it runs.
            _maintRoutine = !AppSettings.Instance.AR.Supported ? _danceController.PlayGame() : ARMainCoroutine();
            yield return _maintRoutine;
        }

        private IEnumerator ARMainCoroutine()
        {
            // Holds the AR dance back until the first ground tap has placed the animal.
            while (!_isDanceStarting)
            {
                yield return new WaitForEndOfFrame();
            }

            // Kept in a field so LocalClear can stop the dance and its music if the lesson is
            // cleared mid-dance.
            _danceRoutine = _danceController.PlayARGame();
            yield return _danceRoutine;
        }

        protected override void LocalClear()
        {
            base.LocalClear();

            // The animal is reactivated and restarted so the next run starts from a clean state in
            // either mode.
            _animal.gameObject.SetActive(true);
            _animal.Restart();

            if (AppSettings.Instance.AR.Supported)
            {
                // OnGroundTap parents the animal to the plane anchor, so it is detached before the
                // plane finder's parent object is destroyed, in case the anchor belongs to that
                // hierarchy.
                _animal.transform.SetParent(null);
                Destroy(_planeFinder.transform.parent.gameObject);
                DeInitAR(false);
                // Resetting the flag makes the next AR run wait for a new tap again.
                _isDanceStarting = false;
                if (_danceRoutine != null)
                {
                    UnitySingleton<App>.Instance.AudioManager.MusicChannel.Stop();
                    StopCoroutine(_danceRoutine);
                    _danceRoutine = null;
                }
            }
            else
            {
                Destroy(_bonusIcon.gameObject);
                Destroy(_particlesGO);
            }

            Destroy(_danceController.gameObject);
        }

        /// <summary>
        /// Can be called for every tap, not just the first: each tap moves the animal to the new
        /// hit point and turns it toward the camera.
        /// </summary>
        private void OnGroundTap(HitTestResult result)
        {
            if (_animal == null)
            {
                Debug.Log("OnGroundTap -> Animal == null");
                _animal = InteractiveObjectsList.Instance.gameObject.GetComponent<DancingAnimal>();
            }
            if (_animal == null)
            {
                Debug.Log("Can't find animal at InteractiveObjectsList");
                return;
            }

            // The animal sits at the anchor's origin, so positioning the anchor at the hit below
            // carries the animal with it.
            _animal.transform.SetParent(_planeAnchor.transform);
            _animal.transform.localPosition = Vector3.zero;
            _animal.gameObject.SetActive(true);

            _contentPositioning.PositionContentAtPlaneAnchor(result);

            var toCameraRotation = VuforiaManager.Instance.ARCameraTransform.position - _animal.transform.position;
            // Zeroing y keeps only the horizontal direction, so the animal turns in yaw without
            // tilting; with the camera at (0, 1.5, 2) and the animal at the origin it faces
            // straight along +z.
            toCameraRotation.y = 0;
            var rot = Quaternion.LookRotation(toCameraRotation);

            _animal.transform.rotation = rot;

            // Only the first tap hides the plane indicator and releases ARMainCoroutine.
            if (!_isDanceStarting)
            {
                _planeFinder.PlaneIndicator.SetActive(false);
                _isDanceStarting = true;
            }
        }
    }
}
