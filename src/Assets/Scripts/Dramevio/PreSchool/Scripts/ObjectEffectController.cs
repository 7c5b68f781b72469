/*
 * Drives the visual feedback of one scene object. It collects the child materials and sprite
 * meshes that use the listed shaders into one effect-target group, then animates shader properties
 * on that group (tint, blink, outline, saturation) through coroutines. A dictionary built in Awake
 * holds one particle-effect state object per ParticleEffectStates key. SetEffectState leaves the
 * current state and enters the new one, and tap events from a Tappable on the same object go to
 * whichever state is active. The done-object sequences mark the controller busy, and
 * WaitForActivityEnd callbacks fire when that flag is cleared; static helpers apply blinks or
 * state changes across many controllers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anima2D;
using System.Linq;

namespace Dramevio.PreSchool
{
    public class ObjectEffectController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the done-object sequences wait for the accept particle to play before going on,
        /// unless they are called with isInstant.
        /// </summary>
        private const float ACCEPT_PARTICLE_PLAY_TIME = 1.5f;
        private const float DELAY_BEFORE_ACCEPT_PARTICLE_HIDE = 0;
        private const float DELAY_BEFORE_POOF = 0;
        private const float DELAY_BEFORE_SCALE_DOWN = 0.1f;

        /// <summary>
        /// Seconds the hide sequence takes to shrink the object to 1% of its scale.
        /// </summary>
        private const float SCALE_TIME = 0.2f;

        /// <summary>
        /// Range, in seconds, of the random extra delay that SetEffectStateWithRandomDelay adds
        /// between successive objects.
        /// </summary>
        public const float MIN_STATE_CHANGE_DELAY = 0.02f;
        public const float MAX_STATE_CHANGE_DELAY = 0.04f;

        /// <summary>
        /// Defaults for Blink: the full period in seconds, and the peak grey value written into
        /// _AddColor.
        /// </summary>
        private const float DEFAULT_BLINK_DURATION = 0.8f;
        private const float DEFAULT_MAX_BLINK_VALUE = 0.3f;

        /// <summary>
        /// Optional point where state particles and the sparkle spawn; when it is unset, the
        /// object's own position is used.
        /// </summary>
        [SerializeField, HideInInspector]
        private Transform _particlesPivot;

        [SerializeField, HideInInspector]
        private bool _useCustomBounds = false;

        /// <summary>
        /// TotalBounds returns this instead of renderer bounds when _useCustomBounds is set.
        /// </summary>
        [SerializeField, HideInInspector]
        public Bounds _customBounds;

        /// <summary>
        /// Passed to every particle state so that they spawn through the UI-position variant of the
        /// particle manager.
        /// </summary>
        [SerializeField]
        public bool _isUiElement = false;

        /// <summary>
        /// Only materials whose shader name appears here become effect targets; materials with any
        /// other shader are left untouched by every effect.
        /// </summary>
        private List<string> _correctShaders = new List<string>
        {
            "Dramevio/Object",
            "Dramevio/BottleWater",
            "Dramevio/LetterObject",
            "Dramevio/Sprite",
            "Dramevio/SpriteBehindGlass",
            "Dramevio/TransparentObject",
            "Dramevio/Transparent Cutout Object"
        };

        #region Cached fields
        /// <summary>
        /// Null until ReCalculateCachedBounds runs; Awake fills it, and it is not refreshed when
        /// children move or change.
        /// </summary>
        private Bounds? _cachedBounds = null;
        private IEffectTargets _effectTargets;
        /// <summary>
        /// Handle of the running saturation coroutine, so a new Saturate or Desaturate can stop it
        /// before starting; cleared when the coroutine finishes.
        /// </summary>
        private Coroutine _corSaturate = null;
        /// <summary>
        /// Scale that ResetObject restores. It is taken in Awake and again at the start of the hide
        /// shrink, so a hidden object returns to the scale it had just before shrinking.
        /// </summary>
        private Vector3 _originalScale;
        private bool _isBusy = false;
        /// <summary>
        /// Callbacks queued by WaitForActivityEnd while busy; ApplyBusy(false) invokes and clears
        /// them.
        /// </summary>
        private Action _onObjectActivityEnd;
        public bool IsBusy { get { return _isBusy; } }
        public Vector3 ParticlesPivotPoint { get { return _particlesPivot != null ? _particlesPivot.position : transform.position; } }
        public Bounds TotalBounds
        {
            get
            {
                // Custom bounds take priority and skip the renderer scan entirely.
                if (_useCustomBounds)
                    return _customBounds;

                if (_cachedBounds == null)
                    ReCalculateCachedBounds();

                return _cachedBounds.Value;
            }
        }
        #endregion

        private Tappable _currentTappable = null;
        /// <summary>
        /// If the object has no Tappable, the lookup is repeated on each access and the tap
        /// handlers are never hooked up.
        /// </summary>
        private Tappable CurrentTappable
        {
            get
            {
                if (_currentTappable == null)
                    _currentTappable = GetComponent<Tappable>();
                return _currentTappable;
            }
        }

        /// <summary>
        /// One state object per ParticleEffectStates key. Every key used by SetEffectState and the
        /// tap handlers must be present, because the indexer throws on a missing key.
        /// </summary>
        private readonly Dictionary<ParticleEffectStates, ParticleEffectStateBase> _states = new Dictionary<ParticleEffectStates, ParticleEffectStateBase>();
        /// <summary>
        /// SetEffectState compares against this key, so entering the state that is already active
        /// does nothing.
        /// </summary>
        private ParticleEffectStates _activeState;

        #region unity methods

        /// <summary>
        /// The order matters: effect targets must exist before HideBlink writes to them, and the
        /// states must be filled before any state change or tap.
        /// </summary>
        void Awake()
        {
            CreateEffectTargets();
            _originalScale = transform.localScale;
            HideBlink();
            CreateStateParticles();
            ReCalculateCachedBounds();
        }

        /// <summary>
        /// Subscribes on enable and unsubscribes on disable, so a deactivated object, such as one
        /// hidden by the done sequence, stops reacting to taps.
        /// </summary>
        void OnEnable()
        {
            if (CurrentTappable != null)
            {
                CurrentTappable.OnSubmitAction += OnSubmitActionHandler;
                CurrentTappable.OnSelectAction += OnSelectActionHandler;
                CurrentTappable.OnDeselectAction += OnDeselectActionHandler;
            }
        }

        void OnDisable()
        {
            if (CurrentTappable != null)
            {
                CurrentTappable.OnSubmitAction -= OnSubmitActionHandler;
                CurrentTappable.OnSelectAction -= OnSelectActionHandler;
                CurrentTappable.OnDeselectAction -= OnDeselectActionHandler;
            }
        }

        /// <summary>
        /// Disposing each state destroys the particle object it spawned, which would otherwise
        /// outlive this controller.
        /// </summary>
        void OnDestroy()
        {
            foreach (var particleEffectStateBase in _states.Values)
            {
                particleEffectStateBase.Dispose();
            }
            _states.Clear();
        }
        #endregion

        /// <summary>
        /// Find shaders on renderers in object's children, and collect them.
        /// </summary>
        private void CreateEffectTargets()
        {
            // Renderers on inactive children are skipped here, while the sprite meshes below are
            // collected with includeInactive set to true.
            var renderers = gameObject.GetComponentsInChildren<Renderer>();

            var materials = new List<Material>();
            foreach (var rend in renderers)
            {
                // Reading rend.materials gives this renderer its own material instances, so later
                // property changes affect only this object and not the shared assets.
                foreach (var material in rend.materials)
                {
                    if (_correctShaders.Contains(material.shader.name))
                        materials.Add(material);
                }
            }

            var meshes = gameObject.GetComponentsInChildren<SpriteMeshInstance>(true).ToList();
            var spriteMeshesEffectTargets = new EffectTargetSpriteMeshes(meshes);
            var materialEffectTargets = new EffectTargetMaterials(materials);
            // The two groups are wrapped together so every Set call reaches materials and sprite
            // meshes alike.
            _effectTargets = new EffectTargetsGroup(spriteMeshesEffectTargets, materialEffectTargets);
        }

        private void CreateStateParticles()
        {
            // The None state has an empty particle name, so CreateParticle never spawns for it,
            // and its enter and exit do nothing.
            _states.Add(ParticleEffectStates.None, new ParticleEffectStateBase(string.Empty, _isUiElement));
            // The pivot's helper, if there is one, tells the unknown-state particle which arrow
            // tail to show.
            var particlesHelper = _particlesPivot == null ? null : _particlesPivot.GetComponent<ParticlesPivotHelper>();
            _states.Add(ParticleEffectStates.Unknown, new ParticleEffectStateUnknown("state_unknown", _isUiElement, particlesHelper));
            _states.Add(ParticleEffectStates.Accept, new ParticleEffectStateAccapt("state_accept", _isUiElement));
            // Reject reuses the generic tappable state; Accept has its own subclass, which
            // switches between the full and simple show animations.
            _states.Add(ParticleEffectStates.Reject, new ParticleEffectStateTapable("state_reject", _isUiElement));
        }

        /// <summary>
        /// Starts from this object's own renderer, then grows the box to enclose every renderer in
        /// the hierarchy. GetComponentsInChildren also returns the object's own renderer, so that
        /// renderer is enclosed twice, which leaves the box unchanged. With no renderers at all,
        /// the result is a zero-size box at the world origin.
        /// </summary>
        public void ReCalculateCachedBounds()
        {
            Bounds? objBounds = null;

            //Object Renderer
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
                objBounds = renderer.bounds;

            foreach (var childRenderer in transform.GetComponentsInChildren<Renderer>())
            {
                if (objBounds.HasValue)
                {
                    // Bounds is a struct, so it is copied out of the nullable, grown, and written
                    // back.
                    var bounds = objBounds.Value;
                    bounds.Encapsulate(childRenderer.bounds);
                    objBounds = bounds;
                }
                else
                    objBounds = childRenderer.bounds;
            }

            if (objBounds == null)
                objBounds = new Bounds();

            _cachedBounds = objBounds;
        }

        #region blink mechanics
        /// <summary>
        /// Runs one brighten-then-fade cycle on _AddColor; with the defaults, the value rises to
        /// 0.3 over about 0.4 s and falls back over about 0.4 s.
        /// </summary>
        public void Blink(float period = DEFAULT_BLINK_DURATION, float maxBlinkValue = DEFAULT_MAX_BLINK_VALUE, Action onFinish = null)
        {
            StartCoroutine(cor_Blink(period, maxBlinkValue, onFinish));
        }

        public void ShowSparkle()
        {
            App.Instance.ParticlesManager.SpawnParticles("sparkle", ParticlesPivotPoint, Vector3.zero);
        }
        #endregion

        #region tint mechanics
        public void TintObjectColor(Color destColor, float speed = 5f, Action onFinish = null)
        {
            StartCoroutine(cor_Tint(destColor, speed, onFinish));
        }

        /// <summary>
        /// Moves each channel toward the target at speed units per second, starting from the first
        /// target's _Color. Example: red from 0 to 1 at speed 5 with 0.02 s frames gains 0.1 per
        /// frame, so it takes about ten frames. Once a channel is within 0.01 of the target, or has
        /// passed it, the channel snaps to the target value.
        /// </summary>
        private IEnumerator cor_Tint(Color destColor, float speed, Action onFinish = null)
        {
            Color curColor = _effectTargets.GetColorOfFirts("_Color");

            // The direction of each channel is fixed once, so a channel that overshoots is caught
            // by the checks below and snapped rather than reversed.
            float dirR = curColor.r < destColor.r ? 1 : -1;
            float dirG = curColor.g < destColor.g ? 1 : -1;
            float dirB = curColor.b < destColor.b ? 1 : -1;
            float dirA = curColor.a < destColor.a ? 1 : -1;

            while (Mathf.Abs(destColor.r - curColor.r) > 0.01f || Mathf.Abs(destColor.g - curColor.g) > 0.01f || Mathf.Abs(destColor.b - curColor.b) > 0.01f || Mathf.Abs(destColor.a - curColor.a) > 0.01f)
            {
                // The sign product stays above 0.01 only while the channel is still short of the
                // target by more than that amount.
                if (dirR * (destColor.r - curColor.r) > 0.01)
                    curColor.r += dirR * speed * Time.deltaTime;
                else
                    curColor.r = destColor.r;

                if (dirG * (destColor.g - curColor.g) > 0.01)
                    curColor.g += dirG * speed * Time.deltaTime;
                else
                    curColor.g = destColor.g;

                if (dirB * (destColor.b - curColor.b) > 0.01)
                    curColor.b += dirB * speed * Time.deltaTime;
                else
                    curColor.b = destColor.b;

                if (dirA * (destColor.a - curColor.a) > 0.01)
                    curColor.a += dirA * speed * Time.deltaTime;
                else
                    curColor.a = destColor.a;

                _effectTargets.SetColor("_Color", curColor);
                yield return new WaitForEndOfFrame();
            }

            if (onFinish != null)
                onFinish();
        }
        #endregion

        #region highlight & outline mechanics

        /// <summary>
        /// The outline is an on/off value, 1 or 0, written to every effect target.
        /// </summary>
        public void EnableHighlight()
        {
            _effectTargets.SetFloat("_Outline", 1f);
        }

        public void DisableHighlight()
        {
            _effectTargets.SetFloat("_Outline", 0f);
        }

        #endregion

        #region saturation

        /// <summary>
        /// Stops any running saturation coroutine first, so only the latest call drives
        /// _Saturation; the stopped call's onFinish is never invoked.
        /// </summary>
        public void Saturate(float duration = 1f, Action onFinish = null)
        {
            if (_corSaturate != null)
                StopCoroutine(_corSaturate);
            _corSaturate = StartCoroutine(cor_Saturate(1, duration, onFinish));
        }

        public void Desaturate(float duration = 1f, Action onFinish = null)
        {
            if (_corSaturate != null)
                StopCoroutine(_corSaturate);
            _corSaturate = StartCoroutine(cor_Saturate(0, duration, onFinish));
        }

        /// <summary>
        /// With zero duration, the coroutine skips its loop and sets the value before
        /// StartCoroutine returns, because a coroutine runs synchronously up to its first yield.
        /// </summary>
        public void SaturateImmediately()
        {
            Saturate(0);
        }

        public void DesaturateImmediately()
        {
            Desaturate(0);
        }

        #endregion

        #region some coroutines

        /// <summary>
        /// Interpolates from the first target's current _Saturation to the target over duration
        /// seconds. Example: going from 0 to 1 over 1 s, the value after 0.25 s is 0.25. The final
        /// assignment covers a zero duration, where the loop never runs.
        /// </summary>
        private IEnumerator cor_Saturate(float saturationTo, float duration, Action onFinish)
        {
            var saturStart = _effectTargets.GetFloatOfFirts("_Saturation");
            float passed = 0; //second
            while (passed < duration)
            {
                passed += Time.deltaTime;

                float saturNow = Mathf.Lerp(saturStart, saturationTo, passed / duration);
                _effectTargets.SetFloat("_Saturation", saturNow);

                yield return new WaitForEndOfFrame();
            }

            _effectTargets.SetFloat("_Saturation", saturationTo);

            _corSaturate = null;

            if (onFinish != null)
                onFinish();
        }

        /// <summary>
        /// Raises _AddColor evenly by maxBlinkValue per half period, then lowers it at the same
        /// rate. Example with the defaults: halfPeriod is 0.4, so a 0.02 s frame adds 0.3 × 0.02 /
        /// 0.4 = 0.015. The rise can end slightly above maxBlinkValue, and the fall stops at 0.01
        /// or below, so HideBlink zeroes the value at the end.
        /// </summary>
        private IEnumerator cor_Blink(float period, float maxBlinkValue, Action onFinish = null)
        {
            float halfPeriod = period / 2;

            //Speed up
            float currAddColor = 0;
            while (currAddColor < maxBlinkValue)
            {
                currAddColor += maxBlinkValue * Time.deltaTime / halfPeriod;
                _effectTargets.SetColor("_AddColor", new Color(currAddColor, currAddColor, currAddColor, 0));

                yield return new WaitForEndOfFrame();
            }

            //Slow down
            while (currAddColor > 0.01f)
            {
                currAddColor -= maxBlinkValue * Time.deltaTime / halfPeriod;
                _effectTargets.SetColor("_AddColor", new Color(currAddColor, currAddColor, currAddColor, 0));

                yield return new WaitForEndOfFrame();
            }

            HideBlink();

            if (onFinish != null)
                onFinish();
        }

        /// <summary>
        /// Awake calls this so every target starts with _AddColor at zero.
        /// </summary>
        private void HideBlink()
        {
            _effectTargets.SetColor("_AddColor", new Color(0, 0, 0, 0));
        }
        #endregion

        #region static methods

        /// <summary>
        /// Applies the grouped blink to every active controller in the scene.
        /// </summary>
        public static void BlinkAll(ushort timesN, Action onFinish = null, float periodForEachBlink = DEFAULT_BLINK_DURATION, float maxBlinkValue = DEFAULT_MAX_BLINK_VALUE)
        {
            Blink(FindObjectsOfType<ObjectEffectController>(), timesN, onFinish, periodForEachBlink, maxBlinkValue);
        }

        /// <summary>
        /// Blinks all objects together timesN times in a row. Each round hands the continuation
        /// only to the first object, so the next round starts when that object's blink finishes.
        /// Example: with timesN 2 there are two rounds, and the third call finds timesN at 0 and
        /// calls onFinish. With timesN 0, onFinish is called at once without any blink.
        /// </summary>
        public static void Blink(IEnumerable<ObjectEffectController> objects, ushort timesN, Action onFinish = null, float periodForEachBlink = DEFAULT_BLINK_DURATION, float maxBlinkValue = DEFAULT_MAX_BLINK_VALUE)
        {
            Action onBlinkFinish = null;
            // The lambda refers to itself through the captured variable, which is why the variable
            // is declared before it is assigned.
            onBlinkFinish = () =>
            {
                if (timesN == 0)
                {
                    if (onFinish != null)
                        onFinish();

                    return;
                }

                timesN--;
                // Only the first object gets the continuation, because the local is set to null
                // after the first iteration.
                var onBlinkFinished = onBlinkFinish;
                foreach (var obj in objects)
                {
                    obj.Blink(periodForEachBlink, maxBlinkValue, onBlinkFinished);
                    onBlinkFinished = null;
                }

                // The local is still non-null only if objects was empty; nothing would then call
                // back, so onFinish is called directly. The sequence is enumerated again on every
                // round.
                if (onBlinkFinished != null && onFinish != null)
                    onFinish();
            };

            onBlinkFinish();
        }

        /// <summary>
        /// Staggers the changes: the first object changes at once, and each later one waits 0.02 to
        /// 0.04 s longer than the one before, so the tenth waits between 0.18 and 0.36 s.
        /// </summary>
        public static void SetEffectStateWithRandomDelay(IEnumerable<ObjectEffectController> objects, ParticleEffectStates state)
        {
            float currDelay = 0;
            foreach (var obj in objects)
            {
                obj.SetEffectStateWithDelay(state, currDelay);
                currDelay += UnityEngine.Random.Range(MIN_STATE_CHANGE_DELAY, MAX_STATE_CHANGE_DELAY);
            }
        }

        public static void SetEffectState(IEnumerable<ObjectEffectController> objects, ParticleEffectStates state)
        {
            foreach (var obj in objects)
                obj.SetEffectState(state);
        }

        #endregion

        #region instance methods
        public void SetEffectStateWithDelay(ParticleEffectStates state, float delay)
        {
            StartCoroutine(cor_SetEffectStateWithDelay(state, delay));
        }

        /// <summary>
        /// The accept sound plays at the moment of each delayed change, once per object.
        /// </summary>
        private IEnumerator cor_SetEffectStateWithDelay(ParticleEffectStates state, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (state == ParticleEffectStates.Accept)
                App.Instance.SoundPlayer.PlaySound("sfx/object_v_icon_appears");
            SetEffectState(state);
        }

        /// <summary>
        /// Requires Awake to have filled _states. The old state exits before the new one enters, so
        /// the previous particle gets its hide trigger before the next appears.
        /// </summary>
        public void SetEffectState(ParticleEffectStates state)
        {
            if (state == _activeState)
                return;

            _states[_activeState].ExitState();
            _activeState = state;
            _states[_activeState].EnterState(ParticlesPivotPoint);
        }

        /// <summary>
        /// Tap events go to whatever state is active at that moment; states that do not override
        /// these hooks ignore them.
        /// </summary>
        private void OnSubmitActionHandler(Tappable tappable, Gesture gesture)
        {
            _states[_activeState].OnSubmit();
        }

        private void OnSelectActionHandler(Tappable tappable, Gesture gesture)
        {
            _states[_activeState].OnSelect();
        }

        private void OnDeselectActionHandler(Tappable tappable, Gesture gesture)
        {
            _states[_activeState].OnDeselect();
        }



        /// <summary>
        /// Marks the controller busy until the coroutine finishes, so WaitForActivityEnd callers
        /// are held until the object is gone.
        /// </summary>
        public void HideDoneObject(float delay = 0f)
        {
            ApplyBusy(true);
            StartCoroutine(cor_HideDoneObject(delay));
        }

        /// <summary>
        /// Waits the given delay and, unless isInstant, the accept particle's play time. It then
        /// clears the state, plays one of two hide sounds, spawns the conceal particle at the
        /// bounds centre, and shrinks the object to 1% over 0.2 s before deactivating it. When
        /// started directly as a coroutine it does not set busy, but it still clears busy at the
        /// end.
        /// </summary>
        public IEnumerator cor_HideDoneObject(float delay = 0f, bool isInstant = false)
        {
            yield return new WaitForSeconds(delay);
            if (!isInstant)
                yield return new WaitForSeconds(ACCEPT_PARTICLE_PLAY_TIME);

            yield return new WaitForSeconds(DELAY_BEFORE_ACCEPT_PARTICLE_HIDE);
            SetEffectState(ParticleEffectStates.None);

            yield return new WaitForSeconds(DELAY_BEFORE_POOF);
            // The int overload of Random.Range excludes the upper bound, so the suffix is 1 or 2.
            App.Instance.SoundPlayer.PlaySound("sfx/object_hide_" + UnityEngine.Random.Range(1, 3));
            PlayParticleAtBoundsCenter("conceal_01");

            float timePassed = 0;
            _originalScale = transform.localScale;
            yield return new WaitForSeconds(DELAY_BEFORE_SCALE_DOWN);
            // The ratio never reaches 1 inside the loop, so on the last frame the object is
            // slightly above 1% scale; it is deactivated right after.
            while (timePassed < SCALE_TIME)
            {
                var part = timePassed / SCALE_TIME;
                transform.localScale = Vector3.Lerp(_originalScale, Vector3.one * 0.01f, part);
                timePassed += Time.deltaTime;

                yield return null;
            }

            gameObject.SetActive(false);

            ApplyBusy(false);
        }

        public void DesaturateDoneObject(float delay = 0f)
        {
            ApplyBusy(true);
            StartCoroutine(cor_DesaturateDoneObject(delay));
        }

        /// <summary>
        /// The object stays visible and fades to grey over 0.3 s, the value of
        /// DEFAULT_MAX_BLINK_VALUE, which is used here as a duration.
        /// </summary>
        public IEnumerator cor_DesaturateDoneObject(float delay, bool isInstant = false)
        {
            yield return new WaitForSeconds(delay);
            if (!isInstant)
                yield return new WaitForSeconds(ACCEPT_PARTICLE_PLAY_TIME);

            var time = DEFAULT_MAX_BLINK_VALUE;
            Desaturate(time);
            yield return new WaitForSeconds(time);

            ApplyBusy(false);
        }

        /// <summary>
        /// Reverse of the desaturate sequence; it never touches the busy flag.
        /// </summary>
        public IEnumerator cor_SaturateDoneObject(float delay, bool isInstant = false)
        {
            yield return new WaitForSeconds(delay);
            if (!isInstant)
                yield return new WaitForSeconds(ACCEPT_PARTICLE_PLAY_TIME);

            var time = DEFAULT_MAX_BLINK_VALUE;
            Saturate(time);
            yield return new WaitForSeconds(time);
        }       

        /// <summary>
        /// Undoes the done sequences. It reactivates the object, restores the saved scale, returns
        /// to the None state, and resets each state, so Accept plays its full show next time. It
        /// then restores full saturation at once, releases busy and fires any queued callbacks.
        /// </summary>
        public void ResetObject()
        {
            gameObject.SetActive(true);
            transform.localScale = _originalScale;
            SetEffectState(ParticleEffectStates.None);
            foreach (var stateParticle in _states.Values)
            {
                stateParticle.Reset();
            }

            SaturateImmediately();
            
            ApplyBusy(false);
        }

        public void PlayParticleAtBoundsCenterWithDelay(string particleName, float delay)
        {
            StartCoroutine(cor_PlayParticleAtBoundsCenterWithDelay(particleName, delay));
        }

        public IEnumerator cor_PlayParticleAtBoundsCenterWithDelay(string particleName, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayParticleAtBoundsCenter(particleName);
        }

        /// <summary>
        /// Uses TotalBounds, so the position comes from the bounds cached in Awake or from the
        /// custom bounds, not necessarily from the current layout.
        /// </summary>
        public void PlayParticleAtBoundsCenter(string particlename)
        {
            App.Instance.ParticlesManager.SpawnParticles(particlename, TotalBounds.center, Vector3.zero);
        }

        /// <summary>
        /// Callbacks are detached before they are invoked, so each fires once. _isBusy stays true
        /// while they run, so a callback that calls WaitForActivityEnd is queued for the next
        /// release instead of firing at once.
        /// </summary>
        private void ApplyBusy(bool flag)
        {
            if (flag)
                _isBusy = true;
            else
            {
                var onActivityEnd = _onObjectActivityEnd;
                _onObjectActivityEnd = null;
                if (onActivityEnd != null)
                    onActivityEnd();
                _isBusy = false;
            }
        }

        /// <summary>
        /// When the controller is idle, the callback runs immediately; otherwise it waits for the
        /// next ApplyBusy(false).
        /// </summary>
        public void WaitForActivityEnd(Action onFinished)
        {
            if (!_isBusy)
            {
                if(onFinished != null)
                    onFinished();
                return;
            }
            _onObjectActivityEnd += onFinished;
        }
        #endregion

        #region editor debug
        /// <summary>
        /// Skips drawing when the scene camera does not render this object's layer. In edit mode
        /// the bounds are rebuilt on each draw so the box follows edits; in play mode the cached
        /// bounds are shown.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            if ((Camera.current.cullingMask & (1 << gameObject.layer)) == 0)
                return;

            if (_useCustomBounds == false && Application.isPlaying == false)
                ReCalculateCachedBounds();

            var bounds = TotalBounds;

            Gizmos.DrawWireCube(bounds.center, TotalBounds.size);

            // The icon marks the fallback pivot, the object's own position, used when no particles
            // pivot is assigned.
            if (_particlesPivot == null)
                Gizmos.DrawIcon(transform.position, "particlesPivot");
        }
        #endregion
    }
}
