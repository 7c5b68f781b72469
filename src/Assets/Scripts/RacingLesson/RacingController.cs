/*
 * Runs a three-car race lesson in which two computer cars earn fixed points each round and the
 * middle car earns a passed-in score. After each round the cars are re-ranked and their animators
 * are sent jump triggers that encode jump height and how many places each car moved.
 * RacingMovableEnvironment moves the road, ramps and question box ahead of the cars. A lesson
 * calls StartRace, then alternates the GoToQuestion and Jump coroutines, and ends with GoToFinish.
 * Place and NewPlace on each Car carry rank from one round to the next.
 */
using static Dramevio.Core.AppSettings;
using DorneRen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    public class RacingController : MonoBehaviour
    {
        [Header("Animators triggers")]
        [SerializeField] private string _startRaceTrigger = "go";
        [SerializeField] private string _showTutorialTrigger = "tutor_show";
        [SerializeField] private Animator _tutorialAnimator;
        [SerializeField] private float _jumpDurationBeforeResetProps;
        [SerializeField] private float _jumpDurationAfterResetProps;
        [SerializeField] private float _delayBeforeFinalNitro = 3f;

        [SerializeField] private RacingMovableEnvironment _movableRoad;
        /// <summary>
        /// Index 0 gets _scoreTopCar, index 1 gets the score passed to Jump plus the player
        /// material and trigger waits, and index 2 gets _scoreBotCar; code addresses these indices
        /// directly, so the list needs at least three cars.
        /// </summary>
        [SerializeField] private List<Car> _cars;
        [SerializeField] private int _scoreTopCar = 70;
        [SerializeField] private int _scoreBotCar = 40;
        private int[] _scoresTopCar;
        private int[] _scoresBotCar;
        /// <summary>
        /// Filled as height, optional "plus_"/"minus_" prefix, then the number of places moved.
        /// </summary>
        private const string JUMP_TRIGGER = "jump_{0}_{1}{2}";

        public void InitBots(int wordsCount)
        {
            _scoresTopCar = GetScoresForCar(wordsCount, _scoreTopCar);
            _scoresBotCar = GetScoresForCar(wordsCount, _scoreBotCar);
        }

        public void ShowPlayerCar()
        {
            _cars[1].Animator.SetTrigger("show");
        }

        public void ShowAICars()
        {
            _cars[0].Animator.SetTrigger("show");
            _cars[0].Animator.SetTrigger("chois_finish");
            _cars[1].Animator.SetTrigger("chois_finish");
            _cars[2].Animator.SetTrigger("show");
            _cars[2].Animator.SetTrigger("chois_finish");
        }

        /// <summary>
        /// Builds one entry per word: a random value near pointPerWord, capped at the full total,
        /// with the last entry set to that total.
        /// </summary>
        private int[] GetScoresForCar(int wordsCount, int pointPerWord)
        {
            var scores = new int[wordsCount];
            for (int i = 0; i < scores.Length; i++)
            {
                // Integer Random.Range excludes its upper bound, so for pointPerWord 70 each entry
                // falls in 50..89, and the cap of 70 * wordsCount only matters when wordsCount is
                // 1.
                scores[i] = Mathf.Min(UnityEngine.Random.Range(pointPerWord - 20, pointPerWord + 20),
                    pointPerWord * wordsCount);
            }
            // With wordsCount 3 and 70 points the last entry is 210; a wordsCount of zero makes
            // this index -1 and throws IndexOutOfRangeException.
            scores[scores.Length - 1] = pointPerWord * wordsCount;
            return scores;
        }

        public void SetPlayersCarMaterial(Material newRacerMat, Material newCarMat)
        {
            _cars[1].RacerRenderer.material = newRacerMat;
            foreach(var x in _cars[1].CarRenderers)
            {
                x.material = newCarMat;
            }
        }

        public void StartRace()
        {
            foreach (var x in _cars)
            {
                x.Animator.SetTrigger(_startRaceTrigger);
            }
            _tutorialAnimator.SetTrigger(_showTutorialTrigger);
        }

        public IEnumerator GoToQuestion(InteractiveObject newxWordSprite)
        {
            int[] places = new int[_cars.Count];
            for (int i = 0; i < _cars.Count; i++)
            {
                // Place counts up from the lowest score, so 2 - Place turns it into distance from
                // the leader: the leader (Place 2) gets 0 and the last car gets 2.
                places[i] = 2 - _cars[i].Place;
            }   
            _movableRoad.SetNextQuest(places, newxWordSprite);
            // Suspends until the middle car's TriggerTransmitter reports "test_trigger"; the quest
            // box is hidden and the cars are stopped only after that.
            yield return new WaitForTriggerEnter(_cars[1].Animator.gameObject.GetComponent<TriggerTransmitter>(), "test_trigger");
            _movableRoad.HideQuestBox();
            foreach (var x in _cars)
            {
                x.Animator.SetTrigger("stop");
            } 
        }

        [Serializable]
        public class Car
        {
            public Animator Animator;
            public SkinnedMeshRenderer RacerRenderer;
            public List<SkinnedMeshRenderer> CarRenderers;
            [NonSerialized]
            public int NewPlace;
            [NonSerialized]
            public int Score;
            [NonSerialized]
            public int LastScore;
            /// <summary>
            /// Rank as an index into cars sorted by ascending score; it starts at 1 so every car
            /// begins in the middle slot before the first Jump.
            /// </summary>
            [NonSerialized]
            public int Place = 1;
        }

        public IEnumerator GoToFinish()
        {
            _movableRoad.SetFinalPiece();
            yield return new WaitForSeconds(_delayBeforeFinalNitro);
            foreach (var x in _cars)
            {
                x.Animator.SetTrigger("final_nitro");
            }
            yield return new WaitForTriggerEnter(_cars[1].Animator.gameObject.GetComponent<TriggerTransmitter>(), "finish_trigger");
            foreach (var x in _cars)
            {
                x.Animator.SetTrigger("final_stop");
            }
        }

        public IEnumerator Jump(int score, int[] cutoffScore, ASRDifficulty difficulty)
        {
            // Both computer cars add their fixed per-round points, whatever the middle car scored.
            _cars[0].Score += _scoreTopCar;
            _cars[0].LastScore = _scoreTopCar;
            _cars[1].Score += score;
            _cars[1].LastScore = score;
            _cars[2].Score += _scoreBotCar;
            _cars[2].LastScore = _scoreBotCar;

            SortCars();
            print("Car top place: " + _cars[0].NewPlace + "\n" +
                   "Car mid place: " + _cars[1].NewPlace + "\n" +
                   "Car bot place: " + _cars[2].NewPlace);
            foreach(var x in _cars)
            {
                // Example: a car moving from Place 1 to NewPlace 2 with an EXCELLENT result gets
                // "jump_hight_plus_1", and an unchanged middle result gives "jump_mid_0".
                int relativeDelta = x.NewPlace - x.Place;
                string direction = "";
                if (relativeDelta < 0)
                    direction = "minus_";
                else if (relativeDelta > 0)
                    direction = "plus_";
                else
                    direction = string.Empty;
                var trigger = string.Format(JUMP_TRIGGER, GetJumpHeight(x.LastScore, cutoffScore, difficulty),
                    direction, Mathf.Abs(relativeDelta));
                x.Animator.SetTrigger(trigger);
                print($"Car{{{_cars.IndexOf(x)}}} : " + trigger);
            }
            // Places are committed only after every trigger is built, because the deltas above
            // need the previous Place.
            foreach (var x in _cars)
            {
                x.Place = x.NewPlace;
            }
            yield return new WaitForSeconds(_jumpDurationBeforeResetProps);
            _movableRoad.ResetProps();
            yield return new WaitForSeconds(_jumpDurationAfterResetProps);
        }

        private string GetJumpHeight(int score, int[] cutoffScore, ASRDifficulty difficulty)
        {
            ASRResult r = ASRResultUtils.GetASRResult(score, cutoffScore, difficulty);
            string height = "mid";
            // Results other than POOR and EXCELLENT fall through to the "mid" default.
            switch (r)
            {
                case ASRResult.POOR:
                    height = "low";
                    break;
                case ASRResult.EXCELLENT:
                    height = "hight";
                    break;
            }
            return height;
        }

        private void SortCars()
        {
            var sortedCars = new List<Car>(_cars);
            // Sorts ascending by total Score with equal scores comparing as 0; List.Sort is not
            // stable, so tied cars can come out in either order.
            sortedCars.Sort((a, b) => { return a.Score <= b.Score ? (a.Score >= b.Score ? 0 : -1) : 1; });
            foreach (var x in _cars)
            {
                x.NewPlace = sortedCars.IndexOf(x);
            }
            // Cars next to each other in _cars with equal scores both get the higher of their two
            // indices, e.g. scores 70, 70, 40 give NewPlace 2, 2, 0; only neighbors in _cars order
            // are compared.
            for (int i = 0; i < _cars.Count - 1; i++)
            {
                if (_cars[i].Score == _cars[i + 1].Score)
                {
                    if (_cars[i].NewPlace > _cars[i + 1].NewPlace)
                    {
                        _cars[i + 1].NewPlace = _cars[i].NewPlace;
                    }
                    else
                    {
                        _cars[i].NewPlace = _cars[i + 1].NewPlace;
                    }
                }
            }
        }
    }
}
