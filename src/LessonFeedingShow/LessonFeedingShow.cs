/*
 * Runs a feeding lesson in which the fox names a food and the child must feed the panda that food.
 * Each round picks a random target among at most three unfinished objects and pads the choice to
 * three with other lesson objects. It then waits for the controller to report an eaten food, and
 * SolveObject scores the choice by comparing word IDs.
 */
using Dramevio.Utils.Select;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonFeedingShow : LessonMiniGame
    {
        private const string MINIGAME_PREFAB_PATH = "MiniGames/feeding_lesson_root";
        /// <summary>
        /// Points for a success, indexed by the attempts already made: a success on the first try
        /// (Attepts 0) gives 10, on the second 8, on the third 3.
        /// </summary>
        private static readonly int[] HowManyPointsForSuccessFromNthAttempt = new int[] { 10, 8, 3 };

        [Header("LessonFeedingShow")]
        [SerializeField] private SoundPlayer.AudioType _audioType = SoundPlayer.AudioType.DOWNLOADED_OBJECT_FOX_PHRASE;
        [SerializeField] private LessonFeedingController _controller;

        public override string IntMode { get { return "panda_click"; } }

        protected override void PrepareObjects()
        {
            base.PrepareObjects();

            if (_controller != null)
            {
                _controller.gameObject.SetActive(true);
            }
        }

        protected override IEnumerator MainCoroutine()
        {
            yield return _controller.StartFeeding();

            while (!IsComplete())
            {
                List<InteractiveObject> objs = UnDoneObjects.ToList();

                if (objs.Count > 3)
                {
                    objs.RemoveRange(3, objs.Count - 3);
                }

                // The target is drawn before padding, so it is always an unfinished object.
                var selectedObj = objs.Select<InteractiveObject>(SelectUtils.Policy.Random);

                // Padding takes the first lesson objects not yet in the list, which may be
                // finished ones, and stops early when none are left.
                while (objs.Count < 3)
                {
                    var obj = _objects.FirstOrDefault((interactiveObject) => !objs.Contains(interactiveObject));
                    if (obj != null)
                        objs.Add(obj);
                    else
                        break;
                }

                yield return new WaitFoxSay("WhereIs");
                yield return FoxController.Instance.ShowSpeechBalloon(selectedObj.Title);
                yield return new WaitForAudio(selectedObj.WordSound, _audioType);

                // The target goes to the controller so that the panda's reaction reflects whether
                // the right food was eaten.
                yield return _controller.WaitForEat(objs, selectedObj);
                yield return SolveObject(_controller.LastEatedFood, selectedObj);
            }

            _controller.StopWaitingEmotion();

            _controller.PandaController.SayFarewell();
        }

        public IEnumerator SolveObject(PickedFood lastEatedFood, InteractiveObject selectedObject)
        {
            yield return FoxController.Instance.HideSpeechBalloon();

            var eatedObj = default(InteractiveObject);

            // All lesson objects are searched, not only unfinished ones, because a padded
            // distractor may already be done.
            foreach (var item in _objects)
            {
                if (item.GameObject.GetComponent<PickedFood>().FoodType == lastEatedFood.FoodType)
                {
                    eatedObj = item;
                    break;
                }
            }

            if (eatedObj == null)
            {
                yield break;
            }

            bool success = eatedObj.WordID == selectedObject.WordID;
            // Points are taken before Attepts is incremented; for example, a success with Attepts
            // == 1 scores 8, and any miss scores 0.
            int points = success ? HowManyPointsForSuccessFromNthAttempt[(int)selectedObject.Attepts] : 0;
            int stars = PointsToStars(points, 1, MaxPointsPerWord);

            // OR-ing keeps a word successful once any attempt has succeeded.
            SetSuccessOnWord(selectedObject.WordID, GetSuccessOnWord(selectedObject.WordID) | success);

            selectedObject.Attepts += 1;
            // BestPoints and BestStars are set to this attempt's values, not compared with earlier
            // ones.
            selectedObject.BestPoints = points;
            selectedObject.BestStars = stars;

            // аналитика
            DorneRen.ASRResult asrRes = DorneRen.ASRResultUtils.GetASRResult(success == true ? 100 : 0, CutoffScores, ASRDifficulty);
            // Analytics records the choice as a fake ASR score of 100 or 0, with no recording time
            // and an empty URL.
            _attemptData.Add(new AttemptData(selectedObject.WordID, selectedObject.ASRGrammar, success == true ? 100 : 0, asrRes, 0, success, string.Empty));

            if (success)
            {
                LessonSoundHelper.PlayObjectSuccessSound(selectedObject);
                StartCoroutine(LessonVisualUtils.CreateResultAnimation(stars, new Vector3(0f, 3f, 0f), points));

                yield return new WaitForSeconds(0.4f);
                WaitFoxSay successAudio = WaitFoxSay.CreateStateDependent("Success"); // Награда - если успех
                float delay = 0.3f;

                // The done behaviour starts after a 0.3 s delay and runs alongside the fox's
                // success phrase, which is the only thing awaited.
                StartCoroutine(ApplyDoneObjectBhv(selectedObject, delay, success, false));
                yield return successAudio;
            }
            else
            {
                // If this miss has left the target done, its done behaviour is awaited with a
                // success flag of true before the fail sound; then the fox names the food that was
                // actually eaten.
                if (selectedObject.IsDone)
                {
                    float delay = 0.3f;
                    yield return ApplyDoneObjectBhv(selectedObject, delay, true, false);
                }

                yield return LessonSoundHelper.WaitObjectFailSound();

                WaitForAudio failAudio = new WaitForAudio(eatedObj.WordSound, _audioType);

                yield return FoxController.Instance.ShowSpeechBalloon(eatedObj.Title);
                yield return failAudio;
                yield return FoxController.Instance.HideSpeechBalloon();
            }
        }

        protected override void ResetLessonStateAndElements()
        {
            base.ResetLessonStateAndElements();

            if (_controller != null)
            {
                _controller.gameObject.SetActive(false);
            }
        }
    }
}
