/*
 * Runs the penguin word round. ShowPenguins picks a preset by word count and seats one cloned kid
 * penguin on each of its pivots. For each word, ShowWord puts the word on a card and SayWord has
 * the mom penguin speak it, and ShowResult plays green, yellow or red animations from the speech
 * result. Most steps are coroutines that set an animator trigger and wait for its exit state. An
 * animation event calls PlayPenguinJump, which uses _wordNum to choose the jumping penguin, and
 * WaitWinAnimation advances _wordNum. So ShowPenguins must run before the first jump.
 */
using System;
using System.Collections;
using Dramevio.Common.Resources;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class PenguinsController : MonoBehaviour
    {
        public enum ASR_RESULT_COLOR
        {
            GREEN,
            YELLOW,
            RED
        };

        /// <summary>
        /// Template that is cloned once for each pivot of the chosen preset; the clones are
        /// parented under the pivots.
        /// </summary>
        [SerializeField] private KidPenguin _baseKidPenguin;
        [SerializeField] private Animator _animator;
        [SerializeField] private SpriteRenderer _cardParent;
        [SerializeField] private Tappable _cardTappable;
        [SerializeField] private float _showCardTime;
        [SerializeField] private MomPenguin _momPenguin;
        [SerializeField] private AnimationEventHelper _kidPenguinAnimationEventHelper;
        [SerializeField] private RuntimeAnimatorController outroController;

        /// <summary>
        /// Each preset pairs a penguin count with a parent transform whose children are the pivots,
        /// one per penguin, in jump order.
        /// </summary>
        [SerializeField]
        private PenguinsPositionPreset[] _positionPresets;

        [SerializeField]
        private SpriteRenderer _fadeBackground;

        [SerializeField]
        private ParticlePlayground.PlaygroundParticlesC _boxParticles;


        private KidPenguin[] _kidPenguins;
        private InteractiveObject _currentObject;
        /// <summary>
        /// Index of the next penguin to jump; it is also the index of the pivot child whose
        /// BezierCurveMove carries that penguin.
        /// </summary>
        private int _wordNum;
        private PenguinsPositionPreset _activePositionPreset;
        /// <summary>
        /// Penguin whose jump is in progress; OnKidJumpFinish reparents it once its curve move
        /// ends.
        /// </summary>
        private KidPenguin _currentKidPenguine;

        private const string GREEN_SHOT_SFX = "sfx/penguins_greenshoot";
        private const string RED_SHOT_SFX = "sfx/penguins_redshoot";
        private const string YELLOW_SHOT_SFX = "sfx/penguins_yellowshoot";

        [Serializable]
        private struct PenguinsPositionPreset
        {
            public int _penguinsCount;
            public Transform _presetParent;
        }

        public float ShowCardTime
        {
            get { return _showCardTime; }
        }
        
        public Transform MomSpeechBaloonPivot
        {
            get { return _momPenguin.SpeechBaloonPivot; }
        }

        void Awake()
        {
            // Each animation event from the kid penguin rig starts the next penguin's jump.
            _kidPenguinAnimationEventHelper.AnimationEvent += PlayPenguinJump;
        }

        public void ShowPenguins(int penguinsCount)
        {
            // Array.Find on a struct array returns a default struct when nothing matches, so a
            // zero count below means no preset was found. A preset declared with count 0 therefore
            // cannot be chosen.
            var currentPresetParent = Array.Find(_positionPresets, (item => item._penguinsCount == penguinsCount));
            if (currentPresetParent._penguinsCount != 0)
            {
                _activePositionPreset = currentPresetParent;
                for (var i = 0; i < currentPresetParent._presetParent.transform.childCount; i++)
                {
                    var targetPivot = currentPresetParent._presetParent.transform.GetChild(i);
                    var newPenguin = Instantiate(_baseKidPenguin);
                    newPenguin.Init(i);
                    newPenguin.gameObject.SetActive(true);
                    // The parent is set first, so the zero local position below places the penguin
                    // exactly on its pivot.
                    newPenguin.transform.parent = targetPivot;
                    newPenguin.transform.localPosition = Vector3.zero;
                    // Landing in the box makes the penguin raise this event, which emits the box
                    // particles.
                    newPenguin.FallInBoxEvent += EmitBoxParticles;
                }
                _kidPenguins =currentPresetParent._presetParent.GetComponentsInChildren<KidPenguin>();
                currentPresetParent._presetParent.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("cannot find position preset for " + penguinsCount + " words");
            }
        }

        internal void OnMicShow()
        {
            _momPenguin.SetIdle();
        }

        public IEnumerator PlayIntro()
        {
            yield return _animator.SetTriggerAndWait("intro", "intro_exit");
        }

        public void DisplayFade()
        {
            _fadeBackground.gameObject.SetActive(true);
        }

        public void HideFade()
        {
            _fadeBackground.gameObject.SetActive(false);
        }

        public void ShowWord(InteractiveObject wordObject)
        {
            // Only one word object is shown at a time; the previous one is hidden before the new
            // one is placed.
            if (_currentObject != null)
            {
                _currentObject.GameObject.SetActive(false);
            }

            wordObject.GameObject.SetActive(true);
            wordObject.GameObject.transform.parent = _cardParent.transform;
            wordObject.GameObject.transform.localPosition = Vector3.zero;
            var objectRenderers = wordObject.GameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var objectRenderer in objectRenderers)
            {
                // Every sprite of the word gets one order above the card, so the picture draws
                // over the card. Sprites inside the word then share a single order.
                objectRenderer.sortingOrder = _cardParent.sortingOrder + 1;
            }
            _currentObject = wordObject;
        }

        public IEnumerator SayWord(string wordSound)
        {
            var clip = ResourceManager.Instance.GetResourceValue<AudioClip>(wordSound);

            _momPenguin.SayPhrase(clip);
            // Waits the full clip length so the next step starts after the mom penguin finishes
            // speaking.
            yield return new WaitForSeconds(clip.length);
        }

        public IEnumerator WaitObjectClick()
        {
            yield return new WaitForTappableClick(new[]
            {
                _cardTappable
            }, true);
            // The mic animation starts only after the card has been tapped.
            _animator.SetTrigger("tap_mic");
        }

        public IEnumerator ShowResult(DorneRen.ASRResult result)
        {
            // EXCELLENT and GOOD both play green and FAIR plays yellow. POOR plays its sound
            // before the mic animation, skips the mom's look and makes her sad after the shot.
            switch (result)
            {
                case DorneRen.ASRResult.EXCELLENT:
                    yield return _animator.SetTriggerAndWait("mic_green", "mic_color_exit");
                    App.Instance.SoundPlayer.PlaySound(GREEN_SHOT_SFX);
                    _momPenguin.PlayLook();
                    // The dad_idle layer is silenced for the shot animation and restored after the
                    // switch, so idle motion does not blend over the shot.
                    _animator.SetLayerWeight(_animator.GetLayerIndex("dad_idle"), 0f);
                    yield return _animator.SetTriggerAndWait("shoot_green", "shoot_exit");
                    break;

                case DorneRen.ASRResult.GOOD:
                    yield return _animator.SetTriggerAndWait("mic_green", "mic_color_exit");
                    App.Instance.SoundPlayer.PlaySound(GREEN_SHOT_SFX);
                    _momPenguin.PlayLook();
                    _animator.SetLayerWeight(_animator.GetLayerIndex("dad_idle"), 0f);
                    yield return _animator.SetTriggerAndWait("shoot_green", "shoot_exit");
                    break;

                case DorneRen.ASRResult.FAIR:
                    yield return _animator.SetTriggerAndWait("mic_yellow", "mic_color_exit");
                    App.Instance.SoundPlayer.PlaySound(YELLOW_SHOT_SFX);
                    _momPenguin.PlayLook();
                    _animator.SetLayerWeight(_animator.GetLayerIndex("dad_idle"), 0f);
                    yield return _animator.SetTriggerAndWait("shoot_yellow", "shoot_exit");
                    break;

                case DorneRen.ASRResult.POOR:
                    App.Instance.SoundPlayer.PlaySound(RED_SHOT_SFX);
                    yield return _animator.SetTriggerAndWait("mic_red", "mic_color_exit");
                    _animator.SetLayerWeight(_animator.GetLayerIndex("dad_idle"), 0f);
                    yield return _animator.SetTriggerAndWait("shoot_red", "shoot_exit");
                    _momPenguin.SetSad();
                    break;
            }
            // Runs for every result, including values the switch does not list, so the idle layer
            // always ends at full weight.
            _animator.SetLayerWeight(_animator.GetLayerIndex("dad_idle"), 1f);
        }

        public void PlayOutro()
        {
            // The outro plays by replacing the whole animator controller, not by setting a
            // trigger.
            _animator.runtimeAnimatorController = outroController;
        }

        public void PlayPenguinJump()
        {
            // Extra animation events after the last penguin has jumped do nothing.
            if (_wordNum < _kidPenguins.Length)
            {
                // The pivot at _wordNum holds both the curve mover and, as its child, the penguin
                // that will ride it.
                var curveMove = _activePositionPreset._presetParent.GetChild(_wordNum).GetComponent<BezierCurveMove>();
                _currentKidPenguine = curveMove.GetComponentInChildren<KidPenguin>();
                _currentKidPenguine.Jump();
                StartCoroutine(curveMove.StartMove(_currentKidPenguine.transform, OnKidJumpFinish));
            }
        }

        private void OnKidJumpFinish()
        {
            // Moving the landed penguin under the controller detaches it from its pivot, so that
            // pivot's curve no longer holds it.
            _currentKidPenguine.transform.parent = transform;
        }

        public IEnumerator WaitWinAnimation(DorneRen.ASRResult result, bool lastWord)
        {
            if (lastWord)
            {
                _momPenguin.SetWin();
            }
            // The mom's reaction follows the same colour split as ShowResult: EXCELLENT and GOOD
            // are green and every other result is yellow.
            if (result == DorneRen.ASRResult.EXCELLENT || result == DorneRen.ASRResult.GOOD)
            {
                _momPenguin.PlayHappyGreen();
            }
            else
            {
                _momPenguin.PlayHappyYellow();
            }

            // Advancing here makes the next animation event jump the next penguin.
            _wordNum++;

            yield return true;
        }

        private void EmitBoxParticles()
        {
            _boxParticles.Emit(true);
        }
    }
}
