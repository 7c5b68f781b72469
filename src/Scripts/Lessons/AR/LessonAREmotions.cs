/*
 * Runs an emotions mini-game in which tapping a button makes the character act out an emotion,
 * with the matching voice clip and subtitles. PrepareObjects sets up one of two modes: without AR
 * the character is placed at once on a prepared background; with AR it stays hidden until a tap on
 * a detected plane places it, and only then do the buttons appear and get wired to
 * LessonUI_OnButtonClick. MainCoroutine records all words as successful, then never finishes by
 * itself; the real interaction runs in EmotionRoutine on the shared CoroutinesManager, one emotion
 * at a time. LocalClear reverses the setup and unhooks the button handler.
 */
using System;
using System.Collections;
using Dramevio.Common;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using DorneRen;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace Dramevio.PreSchool.AR
{
    public class LessonAREmotions : LessonARMiniGame
    {
        /// <summary>
        /// Scales: 1.3 for the AR character and 2.5 for the on-screen fallback.
        /// </summary>
        private const float _AR_FOX_SCALE = 1.3f;
        private const float _ALTERNATIVE_FOX_SCALE = 2.5f;
        private const string _GREETING_SOUND_PATH = "Sounds/fox_phrases/AV4290_C102";
        private const string _SUBTITLES_PATH = "MiniGames/cartoon_subtitles";

        private FoxAREmotions _fox;
        private LessonAREmotionsBackground _alternativeBackground;

        private IEnumerator _emotionRoutine;
        private GameObject _subtitlesGO;
        private Text _subtitlesText;
        private UICanvasIndent _indentPanel;

        private bool _isFoxPlaced;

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
                        return "ar_emotions_Intmode";
                    case LessonContentType.Phrases:
                        return "ar_emotions_Intmode";
                    default:
                        throw new System.NotImplementedException("Int mode not implemented");
                }
            }
        }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            // Both the character and the fallback background are looked up once and then reused.
            if (_fox == null)
            {
                _fox = InteractiveObjectsList.Instance.gameObject.GetComponent<FoxAREmotions>();
            }

            if (_alternativeBackground == null)
            {
                _alternativeBackground = FindObjectOfType<LessonAREmotionsBackground>();
            }

            UnDoneUniqueObjects[0].GameObject = _fox.gameObject;

            if (AppSettings.Instance.AR.Supported)
            {
                UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(PrepareARObjects());
            }
            else
            {
                // Fallback mode: the background's own camera is turned on and the character is
                // placed straight away, with no tap needed.
                _alternativeBackground.GetComponentInChildren<Camera>().enabled = true;
                _fox.transform.SetParent(_alternativeBackground.foxParent, false);
                _fox.transform.localPosition = Vector3.zero;

                // Only the horizontal direction to the main camera is used, so the character turns
                // without tilting.
                var toCameraRotation = Camera.main.transform.position - _fox.transform.position;
                toCameraRotation.y = 0;
                var rot = Quaternion.LookRotation(toCameraRotation);

                _fox.transform.rotation = rot;
                _fox.transform.localScale = new Vector3(_ALTERNATIVE_FOX_SCALE, _ALTERNATIVE_FOX_SCALE,
                    _ALTERNATIVE_FOX_SCALE);
                _fox.gameObject.SetActive(true);
                _fox.emotionsUI.gameObject.SetActive(true);

                // The buttons go into the indent panel with a zero size delta.
                AddToUI(_fox.emotionsUI.transform, Vector2.zero);
                _fox.emotionsUI.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

                _fox.emotionsUI.onButtonClick += LessonUI_OnButtonClick;

                AudioClip wordSound = Resources.Load<AudioClip>(_GREETING_SOUND_PATH);
                App.Instance.AudioManager.VoiceChannel.Play(wordSound);
                // Marking the character placed here means a later ground tap won't subscribe the
                // handler a second time.
                _isFoxPlaced = true;
            }


            // Subtitles are built in both modes, since EmotionRoutine needs them either way.
            InitSubtitles();
        }

        /// <summary>
        /// The subtitles panel goes on the scene canvas itself, not the indent panel, with size (0,
        /// 135) and anchored at zero, and stays hidden until an emotion plays.
        /// </summary>
        private void InitSubtitles()
        {
            var subtitlesPrefab = Resources.Load<GameObject>(_SUBTITLES_PATH);
            _subtitlesGO = Instantiate(subtitlesPrefab);
            _subtitlesText = _subtitlesGO.GetComponentInChildren<Text>();

            AddToUI(_subtitlesGO.transform, new Vector2(0, 135), false);
            _subtitlesGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            _subtitlesGO.SetActive(false);
        }

        /// <summary>
        /// The indent panel is fetched lazily the first time. After re-parenting, local position,
        /// rotation and scale are reset, so the child's earlier world pose doesn't carry over.
        /// </summary>
        private void AddToUI(Transform child, Vector2 sizeDelta, bool toIndent = true)
        {
            if (_indentPanel == null)
            {
                _indentPanel = LocalUIObjects.Instance.GetComponentInChildren<UICanvasIndent>();
            }

            child.SetParent(!toIndent ? Scene.Instance.Canvas.transform : _indentPanel.IndentPanel.transform);
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            child.localScale = Vector3.one;
            child.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }

        /// <summary>
        /// In AR mode the buttons, background and character are all hidden. The buttons are moved
        /// into the UI only after InitAR, but stay inactive until the first ground tap.
        /// </summary>
        private IEnumerator PrepareARObjects()
        {
            _fox.emotionsUI.gameObject.SetActive(false);
            _alternativeBackground.gameObject.SetActive(false);
            _fox.gameObject.SetActive(false);
            _fox.transform.localScale = new Vector3(_AR_FOX_SCALE, _AR_FOX_SCALE, _AR_FOX_SCALE);

            yield return InitAR();

            AddToUI(_fox.emotionsUI.transform, Vector2.zero);
        }

        protected override IEnumerator MainCoroutine()
        {
            var success = true;

            // Attempts are recorded before any AR waiting, so every word already counts as a
            // perfect result with one star, full points and a score of 100.
            var unDoneObj = UnDoneUniqueObjects[0];
            unDoneObj.Success = true;
            SetSuccessOnWord(unDoneObj.WordID, GetSuccessOnWord(unDoneObj.WordID) | success);
            unDoneObj.Attepts += 1;
            StartCoroutine(ApplyDoneObjectBhv(unDoneObj, 0, addNotSuccessAttempt: true));

            // Add attempt data for each word
            for (int i = 0; i < _objects.Length; i++)
            {
                SetSuccessOnWord(_objects[i].WordID, true);
                _objects[i].BestStars = 1;
                _objects[i].BestPoints = MaxPointsPerWord;

                ASRResult result = ASRResultUtils.GetASRResult(100f, CutoffScores, ASRDifficulty);
                _attemptData.Add(new AttemptData(_objects[i].WordID, _objects[i].ASRGrammar, 100, result, 0, true,
                    string.Empty));
            }

            if (AppSettings.Instance.AR.Supported)
            {
                FoxController.Instance.gameObject.SetActive(false);
                // Taps are only accepted once a plane is detected.
                yield return WaitForPlane();
            }


            // This loop keeps MainCoroutine running forever.
            while (true)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator WaitForPlane()
        {
            while (!_isPlaneDetected)
            {
                yield return new WaitForEndOfFrame();
            }

            // Assigning the handler only now stops taps from arriving before a plane exists.
            onGroundTap = OnGroundTap;
        }

        protected override void LocalClear()
        {
            base.LocalClear();

            _fox.gameObject.SetActive(true);

            if (AppSettings.Instance.AR.Supported)
            {
                // The character is detached before the plane finder's parent object is destroyed,
                // and the placed flag is cleared so the next AR run subscribes the button handler
                // again on its first tap.
                _fox.transform.SetParent(null);
                Destroy(_planeFinder.transform.parent.gameObject);
                DeInitAR(false);
                _isFoxPlaced = false;
            }

            if (_fox.emotionsUI.onButtonClick != null)
            {
                _fox.emotionsUI.onButtonClick -= LessonUI_OnButtonClick;
            }
        }

        /// <summary>
        /// Every tap moves the character to the new hit point and turns it to face the AR camera;
        /// only the first tap shows the buttons, subscribes the click handler and hides the plane
        /// indicator.
        /// </summary>
        private void OnGroundTap(HitTestResult result)
        {
            if (_fox == null)
            {
                _fox = InteractiveObjectsList.Instance.gameObject.GetComponent<FoxAREmotions>();
                if (_fox == null)
                {
                    Debug.Log("Can't find fox at InteractiveObjectsList");
                    return;
                }
            }

            _fox.transform.SetParent(_planeAnchor.transform);
            _fox.transform.localPosition = Vector3.zero;
            _fox.gameObject.SetActive(true);

            _contentPositioning.PositionContentAtPlaneAnchor(result);

            var toCameraRotation = VuforiaManager.Instance.ARCameraTransform.position - _fox.transform.position;
            toCameraRotation.y = 0;
            var rot = Quaternion.LookRotation(toCameraRotation);

            _fox.transform.rotation = rot;

            if (!_isFoxPlaced)
            {
                _fox.emotionsUI.gameObject.SetActive(true);
                _fox.emotionsUI.onButtonClick += LessonUI_OnButtonClick;
                _planeFinder.PlaneIndicator.SetActive(false);
                _isFoxPlaced = true;
            }

            // The character is unparented but keeps its world pose. Its local scale is then set
            // back to 1.3, whatever scale it took on from the anchor.
            _fox.transform.SetParent(null, true);
            _fox.transform.localScale = new Vector3(_AR_FOX_SCALE, _AR_FOX_SCALE, _AR_FOX_SCALE);
        }

        /// <summary>
        /// A new tap stops any emotion still playing before starting the new one, so only one
        /// EmotionRoutine runs at a time.
        /// </summary>
        private void LessonUI_OnButtonClick(string wordId)
        {
            if (_emotionRoutine != null)
            {
                UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_emotionRoutine);
            }

            InteractiveObject obj = InteractiveObjectsList.Instance.Elements.Find(item => item.WordID == wordId);
            _emotionRoutine = EmotionRoutine(obj);
            UnitySingleton<CoroutinesManager>.Instance.StartCoroutine(_emotionRoutine);
        }

        /// <summary>
        /// The buttons are hidden for the whole routine. The object's Subtitles value is used as
        /// the animator trigger name.
        /// </summary>
        private IEnumerator EmotionRoutine(InteractiveObject obj)
        {
            _fox.emotionsUI.buttonsParent.SetActive(false);
            _fox.animator.SetTrigger(obj.Subtitles);
            // One frame is waited so the trigger can start its transition; the code then waits for
            // the transition to end and reads the length of the new state.
            yield return new WaitForEndOfFrame();
            while (_fox.animator.IsInTransition(0))
            {
                yield return new WaitForEndOfFrame();
            }

            float animationLength = _fox.animator.GetCurrentAnimatorStateInfo(0).length;
            AudioClip clip = UnitySingleton<ResourceManager>.Instance.GetResourceValue<AudioClip>(obj.WordSound);
            FoxController.Instance.SayClipWithRandomAnimation(clip);

            // Subtitles last as long as the clip, and the rest of the animation is waited out
            // afterwards; with a 5 s animation and a 3 s clip, subtitles show for 3 s, then 2 s
            // pass before the buttons return.
            float waitTime = animationLength - clip.length;

            _subtitlesGO.SetActive(true);
            yield return StartCoroutine(VideoPlaybackController.ShowSubtitles(_subtitlesText, obj.Title, clip.length));
            _subtitlesGO.SetActive(false);

            yield return new WaitForSeconds(waitTime);
            _fox.emotionsUI.buttonsParent.SetActive(true);
            // Clearing the field means the next click has nothing to stop.
            _emotionRoutine = null;
        }
    }
}
