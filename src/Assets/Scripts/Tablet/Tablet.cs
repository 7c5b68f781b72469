/*
 * Animates the lesson tablet, which slides in and out through Animator triggers. Progress arrives
 * as particles that fly into a hole and turn into balls in a container. SpawnParticles adds
 * progress and emits one particle per percent of max progress. Each particle event is queued by
 * OnParticleDied and run in Update, where it adds a ball, lights the hole and feeds the panel's
 * shake and vertical bounce. Once the last flying particle lands, the bounce and shake switch to
 * playing falloff curves. ShowLevelComplete centres the tablet, removes balls as the sequence
 * params dictate, and waits for the animation-ended callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;
using ParticlePlayground;
using Dramevio.Core;

namespace Dramevio.PreSchool
{
    public class Tablet : MonoBehaviour
    {
        /// <summary>
        /// Local Y the tablet is moved to by InitForStage, before any show trigger.
        /// </summary>
        private const float HiddenPosY = 1000;

        [SerializeField] private BallsContainer _ballsContainer;
        [SerializeField] private RectTransform _movieParent;
        [SerializeField] private PlaygroundParticlesC _particle;
        [SerializeField] private GameObject _spawnParticle;
        [SerializeField] private Transform _panel;
        [SerializeField] private Animator _holeAnimator;

        /// <summary>
        /// Seconds between successive balls appearing in AddBallsSimulationCorr.
        /// </summary>
        [SerializeField] private float _delayBeforeNextBall = 0.1f;

        [SerializeField] private GameObject _starProgressIndicatorRoot;
        [SerializeField] private GameObject _starProgressIndicator;
        

        [Header("Blend Animation Options")]
        [SerializeField] private float _ballBlendMaxValue = 1f;
        [SerializeField] private float _ballBlendWeight = 0.2f;
        [SerializeField] private float _ballBlendFallOff = 5f;
        [SerializeField] private Animator _holeLightAnimator;
                        
        [Header("Balls in flask animation")]
        [SerializeField] private AnimationCurve _scaleCurve;
        [SerializeField] private AnimationCurve _moveCurve;
        /// <summary>
        /// Hole-light blend. Each landed ball adds _ballBlendWeight, up to _ballBlendMaxValue, and
        /// Update subtracts _ballBlendFallOff per second while the blend is positive.
        /// </summary>
        private float _currentBlend;

        [Header("Tablet Y Move Options")]
        [SerializeField] private bool _yMoveEnabled = true;
        [SerializeField] private float _maxCalmDownOffset = 24;
        [SerializeField] private float _ballCalmDownWeight = 0.2f;
        [SerializeField] private float _calmDownFallOff = 5f;
        [SerializeField] private AnimationCurve _tabletCalmDownFallOff;
        /// <summary>
        /// Vertical bounce state. While balls fly, the blend (0..1) grows by _ballCalmDownWeight
        /// per ball and picks a point on _tabletCalmDownFallOff; once all have landed, the time and
        /// amplitude fields take over.
        /// </summary>
        private float _currentCalmDownBlend;
        private float _currentCalmDownTime;
        private float _calmDownMaxAmplitude;

        [Header("Tablet Shake Options")]
        [SerializeField] private bool _shakeEnabled = true;
        [SerializeField] private float _minShakePerBall = 1f;
        [SerializeField] private float _maxShakePerBall = 4f;
        [SerializeField] private float _maxShakeOffset = 25f;
        [SerializeField] private float _shakeNormalizationPower = 1f;
        [SerializeField] private AnimationCurve _tabletShakeFallOff;
        /// <summary>
        /// Horizontal shake offset, pushed by a random signed amount per ball and clamped to
        /// ±_maxShakeOffset. After the last ball it becomes _shakeMaxAmplitude for the falloff
        /// curve.
        /// </summary>
        private float _shakeBlendFactor;
        private float _currentShakeTime;
        private float _shakeMaxAmplitude;

        [Header("Star Sequence")]
        [SerializeField] private GameObject _starUi;
        [SerializeField] private GameObject _pokemonUi;
        [SerializeField] private Animator _starUiAnimator;
        [SerializeField] private Animator _pokemonUiAnimator;  
        [SerializeField] private TabletStarSequeanceParams _starSequeanceParams;
        [SerializeField] private TabletStarSequeanceParams _pokemonSequeanceParams;
        [SerializeField] private Animator _bulbAnimator;
        /// <summary>
        /// Set by the OnAnimationEnded callback and polled each frame by ShowStarSequence.
        /// </summary>
        private bool _starAnimationFinished;

        /// <summary>
        /// Work from particle events is queued here, then run and cleared at the start of the next
        /// Update.
        /// </summary>
        private readonly List<Action> _delayedActions = new List<Action>();

        /// <summary>
        /// True when no spawned particle is still counted as flying, including before any spawn.
        /// </summary>
        private bool AllBallsIn { get { return _ballsFlyingCount <= 0; } }
        /// <summary>
        /// Makes the hole's action trigger and the first-ball sound fire once per SpawnParticles
        /// call.
        /// </summary>
        private bool _firstBallIn;

        private float _currentProgress;
        private float _maxProgress;

        private int _ballsFlyingCount;
        /// <summary>
        /// Set by DestroyParticles so that events from killed particles are ignored until the next
        /// SpawnParticles.
        /// </summary>
        private bool _particlesWereForceKilled;

        private Animator _tabletAnimator;

        private Coroutine _ballsParticlesRutine;

        public void Awake()
        {
            // Each event raised on the particle system's first event slot is handled as one
            // particle arriving.
            var trigger = PlaygroundC.GetEvent(0, _particle);
            trigger.particleEvent += OnParticleDied;

            _tabletAnimator = GetComponent<Animator>();
        }

        public void DropDown()
        {
            _tabletAnimator.SetTrigger("show");
        }

        public void MoveUp()
        {
            // Clearing a pending show trigger keeps it from firing again after the hide.
            _tabletAnimator.ResetTrigger("show");
            _tabletAnimator.SetTrigger("hide");
        }

        public void InitForStage(float maxProgress = 0, bool restart = false)
        {
            transform.localPosition = new Vector3(0, HiddenPosY, 0);

            if (restart)
                _tabletAnimator.SetTrigger("hide");

            // _maxProgress is the divisor for every later percentage and threshold check.
            _maxProgress = maxProgress;
            _currentProgress = 0;

            _starProgressIndicatorRoot.SetActive(true);
            // The star indicator stays hidden until SpawnParticles pushes progress past the pass
            // threshold.
            _starProgressIndicator.SetActive(false);

            _ballsContainer.SetBalls(0);
        }
        
        public IEnumerator ShowLevelComplete(bool wasCompleteBefore, bool forceSuccess = false)
        {
            LocalUIObjects.Instance.BluredBackground.Show(false);

            _starProgressIndicatorRoot.SetActive(false);

            // Success comes from the progress threshold, or is forced by the caller.
            var isSuccess = IsProgressOverPassesThreshold() ? true : forceSuccess;
            // A lesson not completed before gets the star UI; a repeat gets the pokemon UI.
            yield return ShowStarSequence(isSuccess, !wasCompleteBefore);
        }

        public bool IsProgressOverPassesThreshold()
        {
            // The 0.001 tolerance lets a ratio that falls just short through float rounding still
            // pass. For example, against a threshold of 0.7, 13.99/20 = 0.6995 passes.
            return _currentProgress / _maxProgress >= LessonResult.PASSED_THRESHOLD - 0.001f;
        }

        IEnumerator ShowStarSequence(bool isSuccess, bool firstTime)
        {
            // Hardware back stays blocked until the tablet has hidden again at the end.
            App.Instance.WindowManager.SetHardwareBackBlocked(true);

            _starUi.SetActive(firstTime);
            _pokemonUi.SetActive(!firstTime);

            TabletStarSequeanceParams param = !firstTime ? _pokemonSequeanceParams : _starSequeanceParams;
            Animator anim = !firstTime ? _pokemonUiAnimator : _starUiAnimator;

            App.Instance.SoundPlayer.PlaySound("sfx/tablet_slide_out");

            _tabletAnimator.SetTrigger("center");
            // Waits for the centre animation before any balls start disappearing.
            yield return new WaitForSeconds(0.6f);
            
            _ballsParticlesRutine = StartCoroutine(StarSequenceBallsController(param));

            // Callbacks are assigned before the win/fail trigger so the animation can reach them
            // through the params object.
            param.OnAnimationEnded = StarSequenceAnimationEnded;
            param.OnShowStarsCounter = ShowStarsCounter;
            param.OnStartRedGlow = ShowRedGlow;

            anim.SetTrigger(isSuccess ? "win" : "fail");


            App.Instance.SoundPlayer.PlaySound("sfx/tablet_crayon_makes_star");

            _starAnimationFinished = false;
            // Waits frame by frame until StarSequenceAnimationEnded sets the flag; if that
            // callback never runs, the sequence never ends.
            while (!_starAnimationFinished)
            {
                yield return null;
            }

            // The ball coroutine loops forever, so it is stopped here once the animation ends.
            if (_ballsParticlesRutine != null)
            {
                StopCoroutine(_ballsParticlesRutine);
                _ballsParticlesRutine = null;
            }

            App.Instance.SoundPlayer.PlaySound("sfx/tablet_slide_in");
            _tabletAnimator.SetTrigger("hide");

            yield return new WaitForSeconds(0.33f);

            _starUi.SetActive(false);
            _pokemonUi.SetActive(false);

            App.Instance.WindowManager.SetHardwareBackBlocked(false);
        }

        private void StarSequenceAnimationEnded()
        {
            _starAnimationFinished = true;
        }

        private void ShowRedGlow()
        {
            _bulbAnimator.SetTrigger("blink");
        }

        private void ShowStarsCounter()
        {
        }

        IEnumerator StarSequenceBallsController(TabletStarSequeanceParams sParams)
        {
            float ballsTotal = _ballsContainer.VisibleBalls;

            float ballsNow = ballsTotal; 

            // Runs until ShowStarSequence stops it, re-reading ShowBallsNow every frame.
            while (true)
            {
                float perCent = sParams.ShowBallsNow * 0.01f;
                

                // The target count is round(total × ShowBallsNow / 100). For example, 40 balls at
                // ShowBallsNow 25 keeps 10 and removes 30 at once. Balls are only removed; nothing
                // is re-added if the percentage later rises.
                float ballsToRemove = ballsNow - Mathf.RoundToInt(ballsTotal * perCent);

                if (ballsToRemove > 0)
                {
                    var removedBalls = _ballsContainer.RemoveBalls(Mathf.RoundToInt(ballsToRemove));

                    foreach (var ball in removedBalls)
                    {
                        StartCoroutine(RemoveBallAndSpawnParticle(ball));
                    }

                    ballsNow -= ballsToRemove;
                }

                yield return null;
            }

        }

        public void AddBallsSimulation(int balls)
        {
            StartCoroutine(AddBallsSimulationCorr(balls));
        }

        public IEnumerator AddBallsSimulationCorr(int balls)
        {
            // AddBalls returns the transforms it makes visible. Each one animates in its own
            // coroutine, staggered by _delayBeforeNextBall.
            var addedBalls = _ballsContainer.AddBalls(balls);

            foreach (var ball in addedBalls)
            {
                StartCoroutine(ShowBallAndSpawnParticle(ball));
                yield return new WaitForSeconds(_delayBeforeNextBall);
            }
        }

        IEnumerator ShowBallAndSpawnParticle(Transform ball)
        {
            GameObject newParticle = Instantiate(_spawnParticle);
            newParticle.transform.position = ball.position;
            newParticle.SetActive(true);

            ball.gameObject.SetActive(true);

            // Each curve's duration is its last key time. The loop runs until both durations have
            // passed, holding the shorter curve at its final value.
            float scaleTime = _scaleCurve[_scaleCurve.length - 1].time;
            float moveTime = _moveCurve[_moveCurve.length - 1].time;

            var nativePos = ball.localPosition;

            float timer = 0f;

            while (timer <= scaleTime || timer <= moveTime)
            {
                var scaleValue = _scaleCurve.Evaluate(Mathf.Min(scaleTime, timer));
                var moveValue = _moveCurve.Evaluate(Mathf.Min(moveTime, timer));

                ball.localScale = Vector3.one * scaleValue;
                // The move curve gives an x offset from the ball's resting local position, which
                // is restored exactly after the loop.
                ball.localPosition = nativePos + new Vector3(moveValue, 0, 0);

                timer +=  Time.deltaTime;
                yield return null;
            }

            ball.localScale = Vector3.one;
            ball.localPosition = nativePos;

            yield return new WaitForSeconds(3f); //через 3 секунды уничтожаем вспышку
            Destroy(newParticle);
        }

        IEnumerator RemoveBallAndSpawnParticle(Transform ball)
        {
            GameObject newParticle = Instantiate(_spawnParticle);
            newParticle.transform.position = ball.position;
            newParticle.SetActive(true);

            // The ball is hidden at once; only the flash outlives it.
            ball.gameObject.SetActive(false);

            yield return new WaitForSeconds(3f); //через 3 секунды уничтожаем вспышку
            Destroy(newParticle);
        }

        public void ForceSetProgress(int progress)
        {
            _currentProgress = progress;

            // Ball count is the percent of max progress, truncated: 15 of 20 gives 75 balls.
            int balls = (int)((_currentProgress / _maxProgress) * 100);
            _ballsContainer.SetBalls(balls);
        }

        public void HideAllBalls()
        {
            _ballsContainer.SetBalls(0);
        }

        public void OnParticleDied(PlaygroundEventParticle particle)
        {
            if (_particlesWereForceKilled) return;

            // Queued for Update rather than run inside the event callback.
            _delayedActions.Add
            (
                () =>
                {
                    if (!_firstBallIn)
                    {
                        // Resetting finish stops a pending finish from the previous batch from
                        // overriding action.
                        _holeAnimator.ResetTrigger("finish");
                        _holeAnimator.SetTrigger("action");
                        _firstBallIn = true;

                        App.Instance.SoundPlayer.PlaySound("sfx/tablet_points_added_to_progress_bar"); //звук первого шарика, влетевшего в колбу
                    }

                    // Each landing raises the bounce blend by _ballCalmDownWeight, capped at 1,
                    // and raises the hole-light blend up to its maximum.
                    _currentCalmDownBlend = Mathf.Clamp01(_currentCalmDownBlend + _ballCalmDownWeight);

                    _currentBlend = Mathf.Clamp(_currentBlend + _ballBlendWeight, 0f, _ballBlendMaxValue);
                    _ballsFlyingCount--;

                    if (_shakeEnabled)
                    {
                        // Random.Range(0, 2) on ints returns 0 or 1, giving a shake direction of
                        // -1 or +1 with even odds.
                        var mult = UnityEngine.Random.Range(0, 2) <= 0 ? -1 : 1;
                        _shakeBlendFactor += UnityEngine.Random.Range(_minShakePerBall, _maxShakePerBall) * mult;
                        _shakeBlendFactor = Mathf.Clamp(_shakeBlendFactor, -_maxShakeOffset, _maxShakeOffset);
                    }

                    // On the last landing, the bounce amplitude is frozen from the current blend's
                    // point on the curve. Both falloffs then start at the curve's last key time,
                    // and the blends are zeroed.
                    if (AllBallsIn)
                    {
                        var lastTime = _tabletCalmDownFallOff[_tabletCalmDownFallOff.length - 1].time;
                        _currentCalmDownTime = lastTime;
                        var lastKey = _tabletCalmDownFallOff.Evaluate(lastTime * _currentCalmDownBlend) * _maxCalmDownOffset;
                        _currentCalmDownBlend = 0;
                        _calmDownMaxAmplitude = lastKey;

                        _currentShakeTime = lastTime;
                        _shakeMaxAmplitude = _shakeBlendFactor;
                        _shakeBlendFactor = 0f;

                        _holeAnimator.ResetTrigger("action");
                        _holeAnimator.SetTrigger("finish");
                    }
                    // Each landed particle adds one ball, so a batch of N particles yields N
                    // balls.
                    AddBallsSimulation(1);
                }
            );
        }

        public void SpawnParticles(Vector2 postion, float progress, bool localPos = false)
        {
            // When localPos is false the point is applied as a local position; when it is true, it
            // becomes a world position at the canvas's z.
            if (!localPos)
            {
                _particle.transform.localPosition = postion;
            }
            else
            {
                var canvasZ = Scene.Instance.Canvas.transform.position.z;
                _particle.transform.position = new Vector3(postion.x, postion.y, canvasZ);
            }

            // Progress accumulates across calls, and the star indicator turns on the first time
            // the total reaches the pass threshold.
            _currentProgress += progress;

            if (IsProgressOverPassesThreshold() && !_starProgressIndicator.activeSelf)
            {
                _starProgressIndicator.SetActive(true);
            } 
            
            // Each percent of max progress becomes one particle and one expected ball: progress 5
            // of max 20 gives 25. The assignment replaces any count still flying from an earlier
            // call.
            var percent = (int)((progress / _maxProgress) * 100);
            _ballsFlyingCount = percent;
            _particle.particleCount = percent;
            _particle.gameObject.SetActive(true);
            _particle.Emit(true);

            _firstBallIn = false;
            _particlesWereForceKilled = false;
        }

        public void Update()
        {
            // Queued landings run first, so this frame's movement uses the updated blends.
            if (_delayedActions.Count > 0)
            {
                foreach (var action in _delayedActions)
                {
                    action.Invoke();
                }

                _delayedActions.Clear();
            }

            if (_currentBlend > 0)
            {
                _currentBlend -= Time.deltaTime * _ballBlendFallOff;

                if (_holeLightAnimator)
                    _holeLightAnimator.SetFloat("Blend", _currentBlend);
            }


            if (_yMoveEnabled)
            {
                // While balls fly, the vertical offset follows the curve at a point scaled by the
                // decaying blend. For example, with a last key time of 2 and a blend of 0.5, the
                // curve is evaluated at 1.
                if (!AllBallsIn)
                {
                    if (_currentCalmDownBlend > 0)
                    {
                        _currentCalmDownBlend -= _calmDownFallOff * Time.deltaTime;
                        var _currentProgress = _tabletCalmDownFallOff[_tabletCalmDownFallOff.length - 1].time;
                        var offset = _tabletCalmDownFallOff.Evaluate(_currentProgress * _currentCalmDownBlend) * _maxCalmDownOffset;
                        _panel.localPosition = new Vector3(_panel.localPosition.x, offset, 0);
                    }
                }
                else
                {
                    // After all balls land, the curve plays forward in time, scaled by the frozen
                    // amplitude, and stops once past its last key.
                    var lastTime = _tabletCalmDownFallOff[_tabletCalmDownFallOff.length - 1].time;
                    if (_currentCalmDownTime <= lastTime)
                    {
                        var offset = _tabletCalmDownFallOff.Evaluate(_currentCalmDownTime) * _calmDownMaxAmplitude;
                        _panel.localPosition = new Vector3(_panel.localPosition.x, offset, 0);
                        _currentCalmDownTime += Time.deltaTime;
                    }
                }
            }

            // Shake drives only x and the bounce drives only y, each keeping the other axis.
            if (_shakeEnabled)
            {
                if (!AllBallsIn)
                {
                    // While balls fly, the offset eases toward zero by _shakeNormalizationPower ×
                    // deltaTime each frame.
                    _shakeBlendFactor = Mathf.Lerp(_shakeBlendFactor, 0f, _shakeNormalizationPower * Time.deltaTime);
                    _panel.localPosition = new Vector3(_shakeBlendFactor, _panel.localPosition.y, 0);
                }
                else
                {
                    var lastTime = _tabletShakeFallOff[_tabletShakeFallOff.length - 1].time;
                    if (_currentShakeTime <= lastTime)
                    {
                        var offset = _tabletShakeFallOff.Evaluate(_currentShakeTime) * _shakeMaxAmplitude;
                        _panel.localPosition = new Vector3(offset, _panel.localPosition.y, 0);
                        _currentShakeTime += Time.deltaTime;
                    }
                }
            }
        }

        public void DestroyParticles()
        {
            // Kills each particle index, clears queued landings and ends the hole animation. The
            // flag then drops particle events until SpawnParticles runs again.
            for (int i = 0; i < _particle.particleCount; i++)
            {
                _particle.Kill(i);
            }

            _delayedActions.Clear();
            _particlesWereForceKilled = true;
            _holeAnimator.ResetTrigger("action");
            _holeAnimator.SetTrigger("finish");
        }
    }
}
