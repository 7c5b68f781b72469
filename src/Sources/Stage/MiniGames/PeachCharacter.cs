/*
 * Moves an egg-and-peach character through a fixed series of stages, one stage per round. The
 * constructor picks the series from the round count, 4 to 10. Each AnimateToNextState call takes
 * the next entry and plays a pitch sound. It fires an egg hit only when the egg stage changes,
 * plays the peach's show animation once, and then sets the peach state. The tap, say and stop-say
 * helpers send to whichever animator is visible.
 */
using Dramevio.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dramevio.PreSchool
{
    using Dramevio.Utils.Collection;
    using System;

    public class PeachCharacter
    {
        /// <summary>
        /// DEFAULT is -1 and STATE1 to STATE10 are 0 to 9, so the greater-or-equal test below uses
        /// this order.
        /// </summary>
        private enum PeachState
        {
            DEFAULT = -1,
            STATE1,
            STATE2,
            STATE3,
            STATE4,
            STATE5,
            STATE6,
            STATE7,
            STATE8,
            STATE9,
            STATE10
        }

        #region Private Data Members

        private const string PITCH_FIRST = "sfx/tesla_pitch_1";
        private const string PITCH_SECOND = "sfx/tesla_pitch_2";
        private const string PITCH_OTHER = "sfx/tesla_pitch_other";

        private Animator _eggAnimator;
        private Animator _peachAnimator;
        private bool _peachAlive = false;
        private PeachState[] _roundStates;

        /// <summary>
        /// Each series has as many entries as its key. All start with STATE1 and end with STATE8 to
        /// STATE10, and longer games add middle stages. A round count outside 4 to 10 throws in the
        /// constructor.
        /// </summary>
        private readonly Dictionary<int, PeachState[]> _peachStatesForRounds = new Dictionary<int, PeachState[]>()
        {
            {4, new PeachState[] {PeachState.STATE1, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {5, new PeachState[] {PeachState.STATE1, PeachState.STATE4, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {6, new PeachState[] {PeachState.STATE1, PeachState.STATE4, PeachState.STATE5, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {7, new PeachState[] {PeachState.STATE1, PeachState.STATE3, PeachState.STATE4, PeachState.STATE5, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {8, new PeachState[] {PeachState.STATE1, PeachState.STATE4, PeachState.STATE5, PeachState.STATE6, PeachState.STATE7, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {9, new PeachState[] {PeachState.STATE1, PeachState.STATE3, PeachState.STATE4, PeachState.STATE5, PeachState.STATE6, PeachState.STATE7, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
            {10, new PeachState[] {PeachState.STATE1, PeachState.STATE2, PeachState.STATE3, PeachState.STATE4, PeachState.STATE5, PeachState.STATE6, PeachState.STATE7, PeachState.STATE8, PeachState.STATE9, PeachState.STATE10 } },
        };

        /// <summary>
        /// Starts at -1 so the first call moves to entry 0. More calls than rounds run past the end
        /// of the series.
        /// </summary>
        private int _currentStateNum = -1;
        private int eggStateNum = -1;

        #endregion Private Data Members

        public PeachCharacter(Animator eggAnimator, Animator peachAnimator, int roundsCount)
        {
            _eggAnimator = eggAnimator;
            _peachAnimator = peachAnimator;

            _roundStates = _peachStatesForRounds[roundsCount];
        }

        public IEnumerator AnimateToNextState()
        {
            _currentStateNum++;

            var peachState = _roundStates[_currentStateNum];

            bool peachShouldBeAlive = false;
            // The peach object becomes visible from STATE2 on, but its show animation starts only
            // at STATE3, where peachShouldBeAlive is first set.
            if (peachState >= PeachState.STATE2)
            {
                _peachAnimator.gameObject.SetActive(true);
            }

            bool animatePeach = false;
            int peachStateNum = -1;
            int newEggStateNum = 0;
            var sound = PITCH_FIRST;

            // The egg stage rises 0 to 4 and stays at 4 from STATE5 on. The peach state is 0 for
            // STATE4 and STATE5, then 1 to 5 for STATE6 to STATE10. The sound is the first pitch
            // up to STATE3, the second at STATE4 and the other pitch after that.
            switch (peachState)
            {
                case PeachState.STATE1:
                    newEggStateNum = 0;
                    sound = PITCH_FIRST;
                    break;
                case PeachState.STATE2:
                    newEggStateNum = 1;
                    sound = PITCH_FIRST;
                    break;
                case PeachState.STATE3:
                    newEggStateNum = 2;
                    sound = PITCH_FIRST;
                    peachShouldBeAlive = true;
                    break;
                case PeachState.STATE4:
                    newEggStateNum = 3;
                    sound = PITCH_SECOND;
                    peachShouldBeAlive = true;
                    peachStateNum = 0;
                    animatePeach = true;
                    break;
                case PeachState.STATE5:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 0;
                    animatePeach = true;
                    break;
                case PeachState.STATE6:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 1;
                    animatePeach = true;
                    break;
                case PeachState.STATE7:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 2;
                    animatePeach = true;
                    break;
                case PeachState.STATE8:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 3;
                    animatePeach = true;
                    break;
                case PeachState.STATE9:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 4;
                    animatePeach = true;
                    break;
                case PeachState.STATE10:
                    newEggStateNum = 4;
                    sound = PITCH_OTHER;
                    peachShouldBeAlive = true;
                    peachStateNum = 5;
                    animatePeach = true;
                    break;
            }

            UnitySingleton<App>.Instance.SoundPlayer.PlaySound(sound, false, null);

            // Fires a hit only on a change of egg stage. With 4 rounds: STATE1 sets egg 0. STATE8
            // hits to egg 4, shows the peach and sets state 3. STATE9 and STATE10 set states 4 and
            // 5 with no hit.
            if (newEggStateNum != eggStateNum)
            {
                AnimateEggHit(newEggStateNum);
                eggStateNum = newEggStateNum;
            }

            // Waits for the show animation to reach its exit before setting the state, and
            // _peachAlive keeps it from playing again.
            if (peachShouldBeAlive && !_peachAlive)
            {
                yield return SetPeachAlive();
            }

            if (animatePeach)
            {
                AnimatePeachChange(peachStateNum);
            }
        }

        public void PlayCharacterTapped()
        {
            _peachAnimator.SetTrigger("tap");
            _eggAnimator.SetTrigger("tap");
        }

        /// <summary>
        /// Once STATE2 or later has made the peach visible, the say flag goes to the peach; until
        /// then it goes to the egg.
        /// </summary>
        public void PlayPeachSayAnimation()
        {
            if (_peachAnimator.gameObject.activeSelf)
            {
                _peachAnimator.SetBool("say", true);
            }
            else
            {
                _eggAnimator.SetBool("say", true);
            }
        }

        public void StopPeachSayAnimation()
        {
            if (_peachAnimator.gameObject.activeSelf)
            {
                _peachAnimator.SetBool("say", false);
            }
            else
            {
                _eggAnimator.SetBool("say", false);
            }
        }

        private void AnimatePeachChange(int nextState)
        {
            _peachAnimator.SetInteger("state", nextState);
        }

        private void AnimateEggHit(int stateNum)
        {
            _eggAnimator.SetTrigger("hit");
            _eggAnimator.SetInteger("hit_state", stateNum);
        }

        private IEnumerator SetPeachAlive()
        {
            yield return _peachAnimator.SetTriggerAndWait("show", "show_exit");
            _peachAlive = true;
        }
    }
}
