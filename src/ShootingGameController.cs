/*
 * Runs the rounds of a card shooting game. Copies of a template card are spawned, one per assigned
 * object, and idle at staggered start times, while a loop shows the gun's ball whenever any card
 * can be hit. A tap on a card is mapped back to its object, the gun turns toward that card and
 * fires with a win or fail trigger, and the cards move out before CleanupRound destroys them. The
 * _cards map from card to object is the shared state: StartCardsIdle fills it, the wait and idle
 * methods read it, and CleanupRound empties it. Taps that miss every card reach a separate
 * tappable and get particles and a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class ShootingGameController : MonoBehaviour
    {
        [SerializeField] GameObject _cardIntro;
        [SerializeField] GameObject _card;
        [SerializeField] Animator _gun;
        [SerializeField] Transform _winPos;
        [SerializeField] Tappable _missClickTappable;
        /// <summary>
        /// One delay range per round; rounds past the last entry reuse it, so the list needs at
        /// least one entry.
        /// </summary>
        [SerializeField] List<MinMaxPair> _cardsDelayPerRound;
        [SerializeField, Space(15)] AnimationCurve _winMoveCardCurve;
        [SerializeField] AnimationCurve _winRotateCardCurve;
        [SerializeField] float _winShowCardDelay;
        [Space(15), SerializeField] float _moveoutFrontSpeedCoeff = 7f;
        [SerializeField] float _moveoutBackSpeedCoeff = 7f;
        /// <summary>
        /// Bounds for _idleSpeed, which moves by _attemptsSpeedMultiplier per attempt on each
        /// StartCardsIdle call.
        /// </summary>
        [Space(15), SerializeField] float _attemptsSpeedMultiplier_min = 0.25f;
        [SerializeField] float _attemptsSpeedMultiplier_max = 2f;
        [SerializeField] float _attemptsSpeedMultiplier = 0.1f;

        /// <summary>
        /// Set by the miss tappable's callback and polled once per frame by WaitMissclick.
        /// </summary>
        private bool _doMissclick;
        /// <summary>
        /// Shared by both move-out waits, so WaitCardsMoveFront and WaitCardsMoveBack must not run
        /// at the same time.
        /// </summary>
        private int _movingCardsCount;
        /// <summary>
        /// Records whether show_ball was the last trigger fired, so StartGunBallIdle fires triggers
        /// only on a change.
        /// </summary>
        private bool _gunReadyToShot;
        private bool _gunBallIdle;
        private readonly Dictionary<ShootingGameCard, InteractiveObject> _cards = new Dictionary<ShootingGameCard, InteractiveObject>();
        private List<InteractiveObject> _objects = new List<InteractiveObject>();
        /// <summary>
        /// Kept across rounds, so each StartCardsIdle builds on the speed from the previous call.
        /// </summary>
        private float _idleSpeed = 1f;
        /// <summary>
        /// Turn duration; the lerp factor of elapsed time times 10 reaches 1 exactly at this value.
        /// </summary>
        private const float GUN_ROTATE_TIME = 0.1f;

        private Quaternion _gunStartRotation = Quaternion.identity;
        private AudioClip _cardsIdleSound;

        public ShootingGameCard LastClickedCard { get; private set; }
        public InteractiveObject LastClickedObject { get; private set; }

        /// <summary>
        /// Hides the template card, records the gun's rest rotation for CenterGun and subscribes to
        /// miss taps.
        /// </summary>
        public void Start()
        {
            _card.SetActive(false);
            _gunStartRotation = _gun.transform.rotation;
            _missClickTappable.OnSubmitAction += OnMissclick;
        }

        private void OnMissclick(Tappable tapped, Gesture gesture) => _doMissclick = true;

        /// <summary>
        /// Never finishes on its own and runs until its coroutine is stopped. Taps during the
        /// particle and sound reaction set the flag, but the flag is cleared after the sound, so
        /// those taps get no second reaction.
        /// </summary>
        public IEnumerator WaitMissclick()
        {
            // Drops any miss tap made before waiting began.
            _doMissclick = false;
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (_doMissclick)
                {
                    UnitySingleton<App>.Instance.ParticlesManager
                        .SpawnParticles("shooting_game_miss", Vector3.zero, Vector3.zero);

                    yield return new WaitForAudio(
                        "sfx/incorrect_action",
                        SoundPlayer.AudioType.RESOURCES_SOUND, playFoxAnimation: false
                    );

                    _doMissclick = false;
                }
            }
        }

        /// <summary>
        /// Stores the caller's list itself, so the shuffle in StartCardsIdle reorders that list in
        /// place.
        /// </summary>
        public void AssignCards(List<InteractiveObject> objects) => _objects = objects;

        public IEnumerator DoIntroAnimation()
        {
            _cardIntro.SetActive(true);
            UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/shooting_game_intro");
            yield return _cardIntro.GetComponent<Animator>().SetTriggerAndWait("play", "playing");
            _cardIntro.SetActive(false);
        }

        public void ShowGun() => _gun.SetTrigger("show");

        /// <summary>
        /// Each frame it ORs CanBeHit over every live card. show_ball fires when a card first
        /// becomes hittable and hide_ball when none is left, rather than on every frame; one card
        /// hittable for 30 frames fires show_ball once.
        /// </summary>
        public IEnumerator StartGunBallIdle()
        {
            _gunBallIdle = true;
            while (_gunBallIdle)
            {
                bool cardCanBeHit = false;

                foreach (var card in _cards.Keys)
                {
                    if (card != null)
                    {
                        cardCanBeHit |= card.CanBeHit();
                    }
                }

                if (!_gunReadyToShot && cardCanBeHit)
                {
                    _gunReadyToShot = true;
                    if (_gun != null)
                    {
                        _gun.SetTrigger("show_ball");
                    }
                }
                else if (_gunReadyToShot && !cardCanBeHit)
                {
                    _gunReadyToShot = false;
                    if (_gun != null)
                    {
                        _gun.SetTrigger("hide_ball");
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Ends the loop at its next check without firing hide_ball; resetting the flag makes the
        /// next StartGunBallIdle fire show_ball again once a card is hittable.
        /// </summary>
        public void StopGunBallIdle()
        {
            _gunReadyToShot = false;
            _gunBallIdle = false;
        }

        /// <summary>
        /// Adjusts idle speed by the last attempt, shuffles the objects, starts the looping
        /// ambience and spawns one card per object with growing start times. With speed 1,
        /// lastAttempt 3 and multiplier 0.1, the speed becomes 1.3; from a previous 1.9 it clamps
        /// to 2.
        /// </summary>
        public void StartCardsIdle(int round, int lastAttempt)
        {
            // The round index is clamped: with three entries, round 5 uses entry 2.
            var pairs = _cardsDelayPerRound[Math.Min(round, _cardsDelayPerRound.Count - 1)];
            var startTime = 0f;
            _idleSpeed = Mathf.Clamp(_idleSpeed + lastAttempt * _attemptsSpeedMultiplier, _attemptsSpeedMultiplier_min, _attemptsSpeedMultiplier_max);

            Shuffle(_objects);
            _cardsIdleSound = UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/shooting_game_env", loop: true);

            for (var i = 0; i < _objects.Count; i++)
            {
                var parent = _card.transform.parent;
                // Each copy goes under the template's parent at its local origin, and the template
                // is hidden again after the loop.
                var go = Instantiate(_card);
                var card = go.GetComponent<ShootingGameCard>();

                go.transform.parent = parent;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;

                card.ApplyObject(_objects[i], i);
                go.SetActive(true);

                // Every card is a fresh copy, so keys never repeat; a second call without
                // CleanupRound adds to the cards already there.
                _cards.Add(card, _objects[i]);
                card.StartIdle(startTime, _idleSpeed, _moveoutFrontSpeedCoeff, _moveoutBackSpeedCoeff);

                // The first card starts at 0 and each next one a random delay later; with range
                // 0.5 to 1, the third card starts between 1 and 2.
                startTime += UnityEngine.Random.Range(pairs.min, pairs.max);
            }

            _card.SetActive(false);
        }

        /// <summary>
        /// Fisher–Yates shuffle: each pass swaps position n with a random index from 0 to n, and a
        /// list of zero or one item is left unchanged.
        /// </summary>
        private void Shuffle(List<InteractiveObject> list)
        {
            System.Random rng = new System.Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        public void StopCardsIdle()
        {
            foreach (var card in _cards.Keys)
            {
                card.StopIdle();
            }
        }

        /// <summary>
        /// Waits for a tap on any card's Tappable, then resolves the tapped card and its object
        /// through _cards; DoGunShot and the win and fail steps use LastClickedCard.
        /// </summary>
        public IEnumerator WaitClick()
        {
            var tappables = _cards.Keys.Select(card => card.Tappable);
            var waiter = new WaitForTappableClick(tappables);

            yield return waiter;

            var tp = waiter.Current;
            LastClickedCard = tp.GetComponent<ShootingGameCard>();
            LastClickedObject = _cards[LastClickedCard];
        }

        /// <summary>
        /// Stops the card ambience, plays the hit or miss sound, turns the gun toward
        /// LastClickedCard over GUN_ROTATE_TIME, then fires shot_win or shot_fail.
        /// </summary>
        public IEnumerator DoGunShot(bool isHit)
        {
            if (_cardsIdleSound)
            {
                UnitySingleton<App>.Instance.SoundPlayer.StopSound(_cardsIdleSound);
            }

            if (isHit)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/shooting_game_shoot_success");
            }
            else
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/shooting_game_shoot_fail");
            }

            // we should save current rotation.y angle of gun for next shot
            var tempGo = new GameObject();

            tempGo.transform.SetParent(_gun.gameObject.transform.parent);
            tempGo.transform.SetPositionAndRotation(
                _gun.gameObject.transform.position, 
                _gun.gameObject.transform.rotation
            );

            // LookAt on a temporary copy of the gun pose gives the target rotation without turning
            // the gun itself; the copy is destroyed once the rotation is read.
            tempGo.transform.LookAt(LastClickedCard.gameObject.transform);

            var targetRot = tempGo.transform.rotation;
            Destroy(tempGo);

            var gunRotatetimePassed = 0f;

            while (gunRotatetimePassed < GUN_ROTATE_TIME)
            {
                yield return new WaitForEndOfFrame();

                // Lerps from the current rotation each frame, so the turn eases out; the gun keeps
                // its own x angle and only y and z follow the target.
                var newRot = Quaternion.Lerp(_gun.transform.rotation, targetRot, gunRotatetimePassed * 10);

                _gun.transform.rotation = Quaternion.Euler(
                    _gun.transform.rotation.eulerAngles.x,
                    newRot.eulerAngles.y,
                    newRot.eulerAngles.z
                );

                gunRotatetimePassed += Time.deltaTime;
            }

            // Snaps to the exact target after the loop, since frame timing rarely lands on
            // GUN_ROTATE_TIME.
            _gun.transform.rotation = Quaternion.Euler(
                _gun.transform.rotation.eulerAngles.x,
                targetRot.eulerAngles.y,
                targetRot.eulerAngles.z
            );

            if (isHit)
            {
                _gun.SetTrigger("shot_win");
            }
            else
            {
                _gun.SetTrigger("shot_fail");
            }
        }

        /// <summary>
        /// Turns the gun back to its recorded rest rotation with the same easing, timed here by
        /// deltaTime times timeScale, and ends on the full rest rotation, x included.
        /// </summary>
        public IEnumerator CenterGun()
        {
            var gunRotatetimePassed = 0f;

            while (gunRotatetimePassed < GUN_ROTATE_TIME)
            {
                yield return null;

                var newRot = Quaternion.Lerp(_gun.transform.rotation, _gunStartRotation, gunRotatetimePassed * 10);

                _gun.transform.rotation = Quaternion.Euler(
                    _gun.transform.rotation.eulerAngles.x,
                    newRot.eulerAngles.y,
                    newRot.eulerAngles.z
                );

                gunRotatetimePassed += Time.deltaTime * Time.timeScale;
            }

            _gun.transform.rotation = _gunStartRotation;
        }

        /// <summary>
        /// Starts one move per card and waits until every one has finished; with no cards the
        /// counter starts at 0 and it returns at once.
        /// </summary>
        public IEnumerator WaitCardsMoveFront()
        {
            _movingCardsCount = _cards.Count;

            foreach (var card in _cards.Keys)
            {
                StartCoroutine(MoveCardFront(card));
            }

            while (_movingCardsCount > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Decrements the shared counter only after the card's own move has finished.
        /// </summary>
        private IEnumerator MoveCardFront(ShootingGameCard card)
        {
            yield return StartCoroutine(card.MoveOutFront());
            _movingCardsCount--;
        }

        public IEnumerator WaitCardsMoveBack()
        {
            _movingCardsCount = _cards.Count;

            foreach (var card in _cards.Keys)
            {
                StartCoroutine(MoveCardBack(card));
            }

            while (_movingCardsCount > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator MoveCardBack(ShootingGameCard card)
        {
            yield return StartCoroutine(card.MoveOutBack());
            _movingCardsCount--;
        }

        public IEnumerator WaitWin1(ShootingGameCard card)
        {
            yield return card.WaitWin1(_winPos, _winMoveCardCurve, _winRotateCardCurve);
        }

        public IEnumerator WaitWin2(ShootingGameCard card)
        {
            yield return card.WaitWin2(_winShowCardDelay);
        }

        public IEnumerator WaitFail(ShootingGameCard card)
        {
            yield return card.WaitFail();
        }

        /// <summary>
        /// Resets the gun and stops every coroutine run through this component, the move helpers
        /// included. It then stops and destroys each card and empties _cards for the next round;
        /// _idleSpeed is kept.
        /// </summary>
        public void CleanupRound()
        {
            _gun.SetTrigger("reload_ball");
            ShowGun();

            StopAllCoroutines();

            foreach (var card in _cards.Keys)
            {
                card.StopAllCoroutines();
                Destroy(card.gameObject);
            }

            _cards.Clear();
        }

        /// <summary>
        /// Stops coroutines and the ambience, but leaves the cards in place and _cards filled.
        /// </summary>
        public void LocalClear()
        {
            StopAllCoroutines();

            foreach (var card in _cards.Keys)
            {
                card.StopAllCoroutines();
            }

            if (_cardsIdleSound)
            {
                UnitySingleton<App>.Instance.SoundPlayer.StopSound(_cardsIdleSound);
            }
        }

        /// <summary>
        /// Per-round range passed to Random.Range for the delay between card start times.
        /// </summary>
        [Serializable]
        private struct MinMaxPair
        {
            public float min;
            public float max;
        }
    }
}
