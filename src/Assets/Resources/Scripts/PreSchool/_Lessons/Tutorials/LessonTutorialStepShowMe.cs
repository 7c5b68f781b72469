/*
 * Runs the show-me tutorial: the fox says a start phrase, the owner lesson solves the tutorial
 * object, and the fox says a closing phrase. A tap hint appears before the object is checked and
 * is removed before its reward.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonTutorialStepShowMe : LessonTutorialStep<LessonShowMe>
    {

        [SerializeField]
        [PhoxPhraseSelector]
        private string _startTutorialPhraseString;

        [SerializeField]
        [PhoxPhraseSelector]
        private string _finishedTutorialPhraseString;

        public override IEnumerator ExecuteTutorial()
        {
            _obj = _owner.FindLessonObject(_tutorialObject);
            yield return WaitForPhraseWithBaloon(_startTutorialPhraseString);


            // Passing a one-element array limits the choice to the tutorial object.
            yield return _owner.SolveObject(_obj, new InteractiveObject[] { _obj });
            yield return WaitForPhraseWithBaloon(_finishedTutorialPhraseString);
            _finished = true;
        }

        public override IEnumerator BeforeExecuteObject()
        {
            CreateTapHint();
            yield break;
        }

        public override IEnumerator BeforeObjectReward()
        {
            DestroyTapHint();
            yield break;
        }
    }
}
