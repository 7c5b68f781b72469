/*
 * Drives the single fox character: it loads the fox model, plays voice clips with lip sync and
 * animator flags, and shows or hides speech and repeat balloons beside it. The fox is in one of
 * two modes: placed in the world scene, or moved into a zoom view with a zoom camera and a FoxZone
 * panel on the scene canvas. MoveToZoom and MoveToScene switch between the modes and swap the
 * balloon style, the transform and the animator flag together. Phrases come from
 * FoxPhrasesDictionary by set name, and every spoken line ends in SayClip, which learns that
 * playback ended through the app's voice channel.
 */
namespace Dramevio.PreSchool
{
    using System;
    using System.Collections;
    using CrazyMinnow.SALSA;
    using global::Preschool.Utils.EndlessEnumerator;
    using Dramevio.Core;
    using Dramevio.Utils.Random;
    using UnityEngine;

    /// <summary>
    /// Awake and Start also run in the editor; there Awake only records the instance and returns
    /// before any fox setup.
    /// </summary>
    [ExecuteInEditMode]
    public class FoxController : MonoBehaviour
    {
        public enum FoxZoneSize
        {
            Small,
            Large
        }

        /// <summary>
        /// Look used for world-space speech balloons; the zoom styles choose Left or Right
        /// themselves.
        /// </summary>
        [SerializeField]
        private UBubble.Styles _worldSpaceBaloonStyle;
        /// <summary>
        /// Chooses the FoxZone scale that ActivateFoxZone applies.
        /// </summary>
        [SerializeField]
        private FoxZoneSize _foxZoneSize;
        /// <summary>
        /// Anchor for world-space speech balloons.
        /// </summary>
        [SerializeField]
        private GameObject _baloonPivot;

        private FoxZoomCamera _foxZoomCamera;
        private FoxZone _foxZone;
        /// <summary>
        /// Style saved by MoveToZoom so that MoveToScene can restore it.
        /// </summary>
        private SpeechBalloon.Style _worldBaloonStyle;
        private UBubble _speechBalloon;
        private RepeatBubble _repeatBalloon;
        private Animator _animator;

        /// <summary>
        /// Animator bool names. The zoom flag mirrors IsFoxInZoom, and the talk flag is raised only
        /// in zoom while a clip plays.
        /// </summary>
        private const string STATE_IN_ZOOM = "zoom";
        private const string TALK_IN_ZOOM = "zoom_talk";
        private Salsa3D _salsa;

        /// <summary>
        /// Created on the first SayClipWithRandomAnimation call and reused after that.
        /// </summary>
        private RandomWithoutRepetitions _random;
        /// <summary>
        /// True when the balloon style is one of the four zoom styles; only Awake, MoveToZoom and
        /// MoveToScene change it.
        /// </summary>
        public bool IsFoxInZoom { get; private set; }
        public GameObject Fox => _foxObj;

        [SerializeField]
        private GameObject _foxObj;

        [SerializeField]
        Animator _foxClothes;

        public SpeechBalloon.Style BaloonStyle => _baloonStyle;
        /// <summary>
        /// A balloon counts as shown while the reference is held; hiding or destroying it clears
        /// the reference.
        /// </summary>
        public bool SpeechBalloonIsShown => _speechBalloon != null;

        public UBubble SpeechBubble => _speechBalloon;

        public bool RepeatBalloonActive => _repeatBalloon != null;

        /// <summary>
        /// Drives where balloons are placed and, in Awake, whether the fox starts in zoom.
        /// </summary>
        [SerializeField]
        private SpeechBalloon.Style _baloonStyle = SpeechBalloon.Style.WorldSpaceRight;

        public FoxZoneSize CurFoxZoneSize
        {
            get { return _foxZoneSize; }
            set { _foxZoneSize = value; }
        }

        public FoxZone FoxZone => _foxZone;

        /// <summary>
        /// Every Awake sets this, in edit mode too, so the last instance to wake wins.
        /// </summary>
        private static FoxController s_instance = null;
        public static FoxController Instance => s_instance;

        /// <summary>
        /// Local transform for scene mode. Awake overwrites these with the current transform only
        /// when the fox starts outside zoom; otherwise they keep zero position, zero rotation and
        /// unit scale.
        /// </summary>
        private Vector3 _scenePos = Vector3.zero;
        private Vector3 _sceneRotation = Vector3.zero;
        private Vector3 _sceneScale = Vector3.one;
        /// <summary>
        /// Local transform applied when entering zoom.
        /// </summary>
        private Vector3 _zoomPos = new Vector3(100, 0, 0);
        private Vector3 _zoomRotation = Vector3.zero;
        private Vector3 _zoomScale = new Vector3(0.7f, 0.7f, 0.7f);
        /// <summary>
        /// FoxZone scale for FoxZoneSize.Small; Large uses unit scale.
        /// </summary>
        private Vector3 _scaleSmallSize = new Vector3(0.7f, 0.7f, 1);

        void Awake()
        {
            s_instance = this;

            if (!Application.isPlaying)
            {
                return;
            }

            // A fox assigned in the inspector is used as is. Otherwise the Resources prefab
            // Fox/fox is spawned under this object with its local transform reset.
            if (_foxObj == null)
            {
                _foxObj = Instantiate(Resources.Load("Fox/fox")) as GameObject;
                _foxObj.transform.parent = transform;
                _foxObj.transform.localEulerAngles = Vector3.zero;
                _foxObj.transform.localPosition = Vector3.zero;
                _foxObj.transform.localScale = Vector3.one;
            }

            // Both components must be on the fox root, because the lip sync and animator calls
            // below rely on them.
            _salsa = _foxObj.GetComponent<Salsa3D>();
            _animator = _foxObj.GetComponent<Animator>();

            IsFoxInZoom = _baloonStyle == SpeechBalloon.Style.ZoomLeft || _baloonStyle == SpeechBalloon.Style.ZoomRight ||
                       _baloonStyle == SpeechBalloon.Style.ZoomLeftTop || _baloonStyle == SpeechBalloon.Style.ZoomRightTop;

            // Only a scene start captures the current transform, so MoveToScene later puts the fox
            // back where it was placed.
            if (!IsFoxInZoom)
            {
                _scenePos = transform.localPosition;
                _sceneRotation = transform.localEulerAngles;
                _sceneScale = transform.localScale;
            }

            _animator.SetBool(STATE_IN_ZOOM, IsFoxInZoom);
        }

        private void Start()
        {
            // In edit mode Awake returns before it sets IsFoxInZoom, so this stays false and
            // nothing runs. In play mode a fox that starts in zoom shows its FoxZone at once.
            if (IsFoxInZoom)
            {
                FindFoxZone();
                ActivateFoxZone();
            }
        }

        public void StartMainMenuAnimations()
        {
            var nextPhrase = FoxPhrasesDictionary.Instance["Greetings"].GetNext();
            SayPhrase(nextPhrase, null);
        }

        /// <summary>
        /// Looks up the set by name and speaks its next phrase, but only while layer 0 is in the
        /// idle state, so taps during any other animation are ignored.
        /// </summary>
        public void DoTouchReaction(string phrase)
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
            {
                var set = FoxPhrasesDictionary.Instance[phrase];
                SayPhrase(set.GetNext(), null);
            }
        }

        /// <summary>
        /// Hands the clip to Salsa3D for lip sync and plays the same clip on the voice channel.
        /// When playback ends, OnClipEnded clears the zoom talk flag first, and only then does the
        /// caller's action run.
        /// </summary>
        public void SayClip(AudioClip clip, Action action = null)
        {
            _salsa.SetAudioClip(clip);
            _salsa.Play();

            if (IsFoxInZoom)
            {
                _animator.SetBool(TALK_IN_ZOOM, true);
            }

            App.Instance.AudioManager.VoiceChannel.Play(clip, false, () =>
            {
                OnClipEnded();
                action?.Invoke();
            });
        }

        /// <summary>
        /// Fires one of six idle_phrase triggers before speaking. The generator is built once with
        /// the arguments 0, 6 and 1, and the switch maps the values 0 to 5 to the triggers in
        /// order; for example, 2 gives idle_phrase_02b.
        /// </summary>
        public void SayClipWithRandomAnimation(AudioClip clip, Action action = null)
        {
            var animation = string.Empty;
            if (_random == null)
            {
                _random = new RandomWithoutRepetitions(0, 6, 1);
            }

            int rand = _random.Next();
            Debug.Log(rand);

            switch (rand)
            {
                case 0:
                    animation = "idle_phrase_01";
                    break;
                case 1:
                    animation = "idle_phrase_02a";
                    break;
                case 2:
                    animation = "idle_phrase_02b";
                    break;
                case 3:
                    animation = "idle_phrase_03";
                    break;
                case 4:
                    animation = "idle_phrase_04";
                    break;
                case 5:
                    animation = "idle_phrase_05";
                    break;
            }

            _animator.SetTrigger(animation);
            SayClip(clip, action);
        }

        /// <summary>
        /// Loads the clip from Resources by the phrase's SoundName. When the phrase names an
        /// animation and the clip was found, that bool is raised on the fox animator and on the
        /// clothes animator if one is assigned. StopAnimation lowers it after the clip's length, so
        /// a 3.2 second clip keeps it up for 3.2 seconds.
        /// </summary>
        public void SayPhrase(FoxPhrasesDictionary.Phrase phrase, Action action)
        {
            var clip = Resources.Load<AudioClip>(phrase.SoundName);

            if (!string.IsNullOrEmpty(phrase.AnimationName) && clip != null)
            {
                _animator.SetBool(phrase.AnimationName, true);
                if (_foxClothes)
                {
                    _foxClothes.SetBool(phrase.AnimationName, true);
                }

                StartCoroutine(StopAnimation(phrase.AnimationName, clip.length));
            }

            SayClip(clip, action);
        }

        /// <summary>
        /// Builds two keys from the base name; for example, Success becomes Success_InScene and
        /// Success_InZoom. Both keys are looked up, so a missing one logs an error even when it is
        /// not the one spoken. The next phrase comes from the set that matches the current mode.
        /// </summary>
        public void SayStateDependentPhrase(string pharseSet, Action action = null)
        {
            var phraseSetInScene = FoxPhrasesDictionary.Instance[pharseSet + FoxPhrasesDictionary.StateInScenePostfix];
            var phraseSetInZoom = FoxPhrasesDictionary.Instance[pharseSet + FoxPhrasesDictionary.StateInZoomPostfix];
            SayPhrase(IsFoxInZoom ? phraseSetInZoom.GetNext() : phraseSetInScene.GetNext(), action);
        }

        /// <summary>
        /// Coroutine that creates one UBubble and waits for its Show. World-space styles anchor it
        /// to _baloonPivot with the serialized look. Each zoom style first finds and activates the
        /// FoxZone, then anchors to the matching pivot on it, using Right for the two right styles
        /// and Left for the two left ones. A second call while a balloon is shown only logs an
        /// error.
        /// </summary>
        public IEnumerator ShowSpeechBalloon(string objectName, string wordToSay = null)
        {
            if (SpeechBalloonIsShown == false)
            {
                _speechBalloon = LocalUIObjects.Instance.CreateWidget<UBubble>();

                switch (_baloonStyle)
                {
                    case SpeechBalloon.Style.WorldSpaceLeft:
                    case SpeechBalloon.Style.WorldSpaceRight:
                        yield return _speechBalloon.Show(_baloonPivot.transform, objectName, true, _worldSpaceBaloonStyle);
                        break;
                    case SpeechBalloon.Style.ZoomRight:
                        FindFoxZone();
                        ActivateFoxZone();
                        yield return _speechBalloon.Show(_foxZone.BaloonPivotRight, objectName, false, UBubble.Styles.Right);
                        break;
                    case SpeechBalloon.Style.ZoomLeft:
                        FindFoxZone();
                        ActivateFoxZone();
                        yield return _speechBalloon.Show(_foxZone.BaloonPivotLeft, objectName, false, UBubble.Styles.Left);
                        break;
                    case SpeechBalloon.Style.ZoomLeftTop:
                        FindFoxZone();
                        ActivateFoxZone();
                        yield return _speechBalloon.Show(_foxZone.BaloonPivotLeftTop, objectName, false, UBubble.Styles.Left);
                        break;
                    case SpeechBalloon.Style.ZoomRightTop:
                        FindFoxZone();
                        ActivateFoxZone();
                        yield return _speechBalloon.Show(_foxZone.BaloonPivotRightTop, objectName, false, UBubble.Styles.Right);
                        break;
                }
            }
            else
            {
                Debug.LogError("Cant ShowSpeechBalloon. SpeechBalloon already exists in scene");
            }
        }

        /// <summary>
        /// Waits for the bubble to hide and destroy itself before dropping the reference, so
        /// SpeechBalloonIsShown stays true until that finishes.
        /// </summary>
        public IEnumerator HideSpeechBalloon()
        {
            if (SpeechBalloonIsShown)
            {
                yield return _speechBalloon.HideAndDestroy();
                _speechBalloon = null;
            }
            else
            {
                Debug.LogError("Cant HideSpeechBalloon. No SpeechBalloon");
            }
        }

        /// <summary>
        /// Always anchors to a FoxZone pivot, even for world-space styles, and puts the bubble on
        /// the side opposite the speech balloon. Left styles use the left pivot with the Right
        /// style; right styles use the right pivot with the Left style.
        /// </summary>
        public IEnumerator ShowRepeatBaloon(UnityEngine.Events.UnityAction pressRepeatCallback)
        {
            FindFoxZone();
            _repeatBalloon = LocalUIObjects.Instance.CreateWidget<RepeatBubble>();

            var bubblePositionStyle = RepeatBubble.Style.Right;

            switch (_baloonStyle)
            {
                case SpeechBalloon.Style.WorldSpaceLeft:
                case SpeechBalloon.Style.ZoomLeft:
                case SpeechBalloon.Style.ZoomLeftTop:
                    bubblePositionStyle = RepeatBubble.Style.Right;
                    yield return _repeatBalloon.Show(_foxZone.BaloonPivotLeft, bubblePositionStyle, pressRepeatCallback, _foxZone.rectTransform(), true);
                    break;

                case SpeechBalloon.Style.WorldSpaceRight:
                case SpeechBalloon.Style.ZoomRight:
                case SpeechBalloon.Style.ZoomRightTop:
                    bubblePositionStyle = RepeatBubble.Style.Left;
                    yield return _repeatBalloon.Show(_foxZone.BaloonPivotRight, bubblePositionStyle, pressRepeatCallback, _foxZone.rectTransform(), true);
                    break;
            }
        }

        public IEnumerator HideRepeatBaloon()
        {
            if (RepeatBalloonActive)
            {
                yield return _repeatBalloon.HideAndDestroy();
                _repeatBalloon = null;
            }
            else
            {
                Debug.LogError("Cant Hide RepeatBaloon. No RepeatBaloon");
            }
        }

        /// <summary>
        /// Destroys the widgets at once, with no hide step, and clears both references.
        /// </summary>
        public void DestroySpeechBaloons()
        {
            if (SpeechBalloonIsShown)
            {
                Destroy(_speechBalloon.gameObject);
                _speechBalloon = null;
            }

            if (RepeatBalloonActive)
            {
                Destroy(_repeatBalloon.gameObject);
                _repeatBalloon = null;
            }
        }

        /// <summary>
        /// Entering zoom saves the world style, adopts the new one and sets the animator flag. It
        /// then moves the fox to the zoom transform and turns on the zoom camera and FoxZone, which
        /// ActivateFoxZone styles and scales. Balloons are cleared only when a speech balloon
        /// exists; DestroySpeechBaloons then removes any repeat balloon as well.
        /// </summary>
        public void MoveToZoom(SpeechBalloon.Style newBaloonStyle)
        {
            if (!IsFoxInZoom)
            {
                if (SpeechBalloonIsShown)
                {
                    DestroySpeechBaloons();
                }

                IsFoxInZoom = true;
                _worldBaloonStyle = _baloonStyle;
                _baloonStyle = newBaloonStyle;
                _animator.SetBool(STATE_IN_ZOOM, IsFoxInZoom);

                transform.localPosition = _zoomPos;
                transform.localEulerAngles = _zoomRotation;
                transform.localScale = _zoomScale;

                FindFoxZoomCamera();
                FindFoxZone();
                _foxZoomCamera.gameObject.SetActive(true);
                _foxZone.gameObject.SetActive(true);
                ActivateFoxZone();
            }
            else
            {
                Debug.LogError("Cant MoveToZoom. Already in zoom");
            }
        }

        /// <summary>
        /// Reverses MoveToZoom: it restores the saved world style and the scene transform, and
        /// turns off the zoom camera and FoxZone.
        /// </summary>
        public void MoveToScene()
        {
            if (IsFoxInZoom)
            {
                if (SpeechBalloonIsShown)
                {
                    DestroySpeechBaloons();
                }

                IsFoxInZoom = false;
                _baloonStyle = _worldBaloonStyle;
                _animator.SetBool(STATE_IN_ZOOM, IsFoxInZoom);

                transform.localPosition = _scenePos;
                transform.localEulerAngles = _sceneRotation;
                transform.localScale = _sceneScale;

                FindFoxZoomCamera();
                FindFoxZone();
                _foxZoomCamera.gameObject.SetActive(false);
                _foxZone.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("Cant MoveToScene. Already in scene");
            }
        }

        /// <summary>
        /// Lowers the bool that SayPhrase raised once the delay has passed. If the same animation
        /// is raised again in the meantime, the earlier coroutine still lowers it on its own
        /// schedule.
        /// </summary>
        private IEnumerator StopAnimation(string AnimationName, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            _animator.SetBool(AnimationName, false);
            if (_foxClothes)
            {
                _foxClothes.SetBool(AnimationName, false);
            }
        }

        private void OnClipEnded()
        {
            if (IsFoxInZoom)
            {
                _animator.SetBool(TALK_IN_ZOOM, false);
            }
        }

        /// <summary>
        /// Shows the FoxZone and sets its side from the balloon style; the top variants map to the
        /// plain left and right fox styles, and world-space styles hide the zone again. The scale
        /// then follows CurFoxZoneSize; for example, Small gives 0.7 by 0.7 by 1. FindFoxZone must
        /// have found a zone before this runs.
        /// </summary>
        private void ActivateFoxZone()
        {
            _foxZone.gameObject.SetActive(true);

            switch (_baloonStyle)
            {
                case SpeechBalloon.Style.ZoomRight:
                    _foxZone.gameObject.SetActive(true);
                    _foxZone.SetStyle(FoxZone.FoxStyle.ZoomRight);
                    break;
                case SpeechBalloon.Style.ZoomLeft:
                    _foxZone.gameObject.SetActive(true);
                    _foxZone.SetStyle(FoxZone.FoxStyle.ZoomLeft);
                    break;
                case SpeechBalloon.Style.ZoomRightTop:
                    _foxZone.gameObject.SetActive(true);
                    _foxZone.SetStyle(FoxZone.FoxStyle.ZoomRight);
                    break;
                case SpeechBalloon.Style.ZoomLeftTop:
                    _foxZone.gameObject.SetActive(true);
                    _foxZone.SetStyle(FoxZone.FoxStyle.ZoomLeft);
                    break;
                case SpeechBalloon.Style.WorldSpaceLeft:
                case SpeechBalloon.Style.WorldSpaceRight:
                    _foxZone.gameObject.SetActive(false);
                    break;
            }

            switch (_foxZoneSize)
            {
                case FoxZoneSize.Small:
                    _foxZone.transform.localScale = _scaleSmallSize;
                    break;
                case FoxZoneSize.Large:
                    _foxZone.transform.localScale = Vector3.one;
                    break;
            }
        }

        /// <summary>
        /// Stops the voice channel when the fox is destroyed; this is skipped when no App or audio
        /// manager exists.
        /// </summary>
        private void OnDestroy()
        {
            if (App.Exists && App.Instance.AudioManager != null)
            {
                App.Instance.AudioManager.VoiceChannel.Stop();
            }
        }

        /// <summary>
        /// Searches the scene canvas, inactive children included, and caches the first FoxZone so
        /// later calls reuse it. When none is found it only logs a message and leaves the field
        /// null.
        /// </summary>
        private void FindFoxZone()
        {
            if (_foxZone == null)
            {
                var zones = Scene.Instance.Canvas.gameObject.GetComponentsInChildren<FoxZone>(true);
                if (zones.Length > 0)
                {
                    _foxZone = zones[0];
                }
                else
                {
                    Debug.Log("FoxZone not founded");
                }
            }
        }

        /// <summary>
        /// Searches under the first LocalUIObjects found instead of the scene canvas, and stays
        /// silent when nothing is found.
        /// </summary>
        private void FindFoxZoneEditor()
        {
            if (_foxZone == null)
            {
                var localUiObjects = FindObjectOfType<LocalUIObjects>();
                if (localUiObjects)
                {
                    var zones = localUiObjects.GetComponentsInChildren<FoxZone>(true);
                    if (zones.Length > 0)
                    {
                        _foxZone = zones[0];
                    }
                }
            }
        }

        /// <summary>
        /// Searches this object's own children, inactive ones included, and caches the first
        /// FoxZoomCamera.
        /// </summary>
        private void FindFoxZoomCamera()
        {
            if (_foxZoomCamera == null)
            {
                var cams = gameObject.GetComponentsInChildren<FoxZoomCamera>(true);

                if (cams.Length > 0)
                {
                    _foxZoomCamera = cams[0];
                }
                else
                {
                    Debug.Log("FoxZoomCamera not founded");
                }
            }
        }
    }
}
