/*
 * Animates one target card in a shooting game by sampling animation clips by hand rather than
 * playing them. ApplyObject places a copy of an object on the card, and StartIdle loops the idle
 * clip. MoveOutFront or MoveOutBack then run that same clip forward to its end or back to its
 * start, beginning from the idle position. WaitWin1 waits briefly for a ball hit, plays the win
 * clip and flies the win container to a target; WaitWin2 plays a second clip on that container,
 * and WaitFail plays the fail clip.
 */
using System.Collections;
using Dramevio.PreSchool.Model;
using UnityEngine;

namespace Dramevio.PreSchool {
    public class ShootingGameCard : MonoBehaviour {
        [SerializeField] Transform _dummy;
        [SerializeField] AnimationClip _idleAnimation;
        [SerializeField] AnimationClip _winAnimation1;
        [SerializeField] AnimationClip _winAnimation2;
        [SerializeField] AnimationClip _failAnimation;
        [SerializeField] Tappable _tappable;
        [SerializeField] BoxCollider _collider;
        [SerializeField] GameObject _winContainer;

        Coroutine _idleCoroutine;

        float _currentIdleAnimTime;
        float _idleSpeedCoeff;
        float _moveoutFrontSpeedCoeff;
        float _moveoutBackSpeedCoeff;

        /// <summary>
        /// Scale applied to the card in Awake and to the win container after it is detached.
        /// </summary>
        private readonly Vector3 CARD_SCALE = new Vector3(1.3f, 1.3f, 1);

        public void Awake() {
            gameObject.transform.localScale = CARD_SCALE;
        }
        public Tappable Tappable {
            get { return _tappable; }
        }

        /// <summary>
        /// World position of the collider center, used as the spawn point for hit and fail
        /// particles.
        /// </summary>
        Vector3 HitParticlePosition {
            get { return this.transform.TransformPoint(_collider.center); }
        }

        public Vector3 WinParticlePosition {
            get { return _winContainer.transform.position; }
        }

        /// <summary>
        /// Set by WaitWin1 and cleared either by its 0.5 s timeout or by a trigger hit from an
        /// object named shootball.
        /// </summary>
        bool _waitForBallHit;

        /// <summary>
        /// The copy is parented to the dummy with a zeroed local transform, then the idle clip's
        /// first frame is applied to pose the card.
        /// </summary>
        public void ApplyObject(InteractiveObject obj, int slot) {
            Transform objGo = Instantiate(obj.GameObject.transform);
            objGo.parent = _dummy;
            objGo.localPosition = Vector3.zero;
            objGo.localRotation = Quaternion.identity;
            objGo.localScale = Vector3.one;
            objGo.gameObject.SetActive(true);

            _idleAnimation.SampleAnimation(gameObject, 0f);
        }

        /// <summary>
        /// Stores the speed factors for the idle loop and the later move-out coroutines, and keeps
        /// the coroutine handle so StopIdle can end it.
        /// </summary>
        public void StartIdle(float delay, float idleSpeedCoeff, float moveoutFrontSpeedCoeff, float moveoutBackSpeedCoeff) {
            _idleSpeedCoeff = idleSpeedCoeff;
            _moveoutFrontSpeedCoeff = moveoutFrontSpeedCoeff;
            _moveoutBackSpeedCoeff = moveoutBackSpeedCoeff;
            _idleCoroutine = StartCoroutine(cor_StartIdle(delay));
        }

        IEnumerator cor_StartIdle(float delay) {
            // Time starts negative and is clamped to 0 when sampled, so the card holds its first
            // frame for the delay divided by the speed factor. A delay of 0.5 with factor 2 starts
            // moving after 0.25 s, and past the clip length the time wraps to 0.
            _currentIdleAnimTime = -delay;

            while (true) {
                yield return new WaitForEndOfFrame();
                _currentIdleAnimTime += (Time.deltaTime * _idleSpeedCoeff);
                if (_currentIdleAnimTime > _idleAnimation.length) {
                    _currentIdleAnimTime = 0f;
                }
                var animTime = Mathf.Max(0f, _currentIdleAnimTime);
                _idleAnimation.SampleAnimation(gameObject, animTime);
            }
        }

        public bool CanBeHit() {
            return _collider.enabled;
        }

        /// <summary>
        /// Needs StartIdle to have run first. It leaves _currentIdleAnimTime where the idle loop
        /// stopped, and the move-out coroutines continue from that value.
        /// </summary>
        public void StopIdle() {
            StopCoroutine(_idleCoroutine);
        }

        /// <summary>
        /// Advances the shared clip time from where idle stopped until it passes the end, clamping
        /// the sampled time to the clip.
        /// </summary>
        public IEnumerator MoveOutFront() {
            while (_currentIdleAnimTime <= _idleAnimation.length) {
                yield return new WaitForEndOfFrame();
                _currentIdleAnimTime += (Time.deltaTime * _moveoutFrontSpeedCoeff);
                _idleAnimation.SampleAnimation(gameObject, Mathf.Clamp(_currentIdleAnimTime, 0, _idleAnimation.length));
            }
        }

        /// <summary>
        /// Runs the shared clip time backwards until it drops below 0, returning the card to the
        /// clip's first frame.
        /// </summary>
        public IEnumerator MoveOutBack() {
            while (_currentIdleAnimTime >= 0f) {
                yield return new WaitForEndOfFrame();
                _currentIdleAnimTime -= (Time.deltaTime * _moveoutBackSpeedCoeff);
                _idleAnimation.SampleAnimation(gameObject, Mathf.Clamp(_currentIdleAnimTime, 0, _idleAnimation.length));
            }
        }

        public IEnumerator WaitWin1(Transform target, AnimationCurve moveCurve, AnimationCurve rotateCurve) {
            _waitForBallHit = true;
            float waitHitTime = 0f;
            while (_waitForBallHit && waitHitTime < 0.5f) {
                waitHitTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // reset
            _waitForBallHit = false;

            App.Instance.ParticlesManager.SpawnParticles("shooting_game_win", HitParticlePosition);
            float winAnimTime = 0f;
            while (winAnimTime < _winAnimation1.length) {
                winAnimTime += Time.deltaTime;
                _winAnimation1.SampleAnimation(gameObject, Mathf.Clamp(winAnimTime, 0f, _winAnimation1.length));
                yield return new WaitForEndOfFrame();
            }

            // The win container is moved to the card's parent while keeping its world position, so
            // it can move independently of the card.
            _winContainer.transform.SetParent(gameObject.transform.parent, true);
            _winContainer.gameObject.transform.localScale = CARD_SCALE;
            yield return WaitMove(_winContainer.gameObject, target, moveCurve, rotateCurve);
        }

        public IEnumerator WaitWin2(float winShowCardDelay) {
            yield return new WaitForSeconds(winShowCardDelay);

            float winAnimTime = 0f;
            while (winAnimTime < _winAnimation2.length) {
                winAnimTime += Time.deltaTime;
                _winAnimation2.SampleAnimation(_winContainer.gameObject, Mathf.Clamp(winAnimTime, 0f, _winAnimation2.length));
                yield return new WaitForEndOfFrame();
            }
        }


        public IEnumerator WaitFail() {
            yield return new WaitForSeconds(0.2f);
            App.Instance.ParticlesManager.SpawnParticles("shooting_game_fail", HitParticlePosition);
            float failAnimTime = 0f;
            while (failAnimTime < _failAnimation.length) {
                failAnimTime += Time.deltaTime;
                _failAnimation.SampleAnimation(gameObject, Mathf.Clamp(failAnimTime, 0, _failAnimation.length));
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Runs until both curves' last key times have passed. Each frame lerps from the current
        /// pose toward the target by the curve value, so each step is relative to where the object
        /// already is, and a value of 1 snaps it onto the target.
        /// </summary>
        IEnumerator WaitMove(GameObject obg, Transform target, AnimationCurve moveCurve, AnimationCurve rotateCurve) {
            float moveTime = moveCurve.keys[moveCurve.length - 1].time;
            float rotationTime = rotateCurve.keys[rotateCurve.length - 1].time;
            float timePassed = 0f;
            while (timePassed < moveTime || timePassed < rotationTime) {
                float moveParam = moveCurve.Evaluate(timePassed);
                obg.transform.position = Vector3.Lerp(obg.transform.position, target.position, moveParam);
                float rotateParam = rotateCurve.Evaluate(timePassed);
                obg.transform.rotation = Quaternion.Lerp(obg.transform.rotation, target.rotation, rotateParam);
                timePassed += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Only a trigger from an object named shootball ends the WaitWin1 wait, and only while
        /// that wait is active.
        /// </summary>
        void OnTriggerEnter(Collider col) {
            if (_waitForBallHit && col.gameObject.name == "shootball") {
                _waitForBallHit = false;
            }
        }
    }
}
