/*
 * Runs a multistep lesson tutorial by forwarding each tutorial call to the step at the current
 * index of an ordered array. Awake looks for a lesson on the same object, gives it to every step,
 * registers this tutorial with it, and then selects the first step. Calls reach the current step
 * only while that step exists, reports valid, and the tutorial is not finished. TryMoveToNextStep
 * clears the current step and advances the index.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonTutorial : LessonTutorialBase
    {
        [SerializeField]
        private LessonTutorialStepBase[] _listSteps;

        private BaseLesson _owner;

        private LessonTutorialStepBase _currentStep;

        private int _currentStepNum = 0;

        private bool _finished = false;

        virtual public void Awake()
        {
            _owner = gameObject.GetComponent<BaseLesson>();
            if (_owner != null)
            {
                SetOwner(_owner);
            }
            // Needs at least one step, because an empty array throws here.
            _currentStep = _listSteps[_currentStepNum];
        }

        public override void RegisterObjects()
        {
            for (int i = 0; i < _listSteps.Length; ++i)
            {
                _listSteps[i].RegisterObjects();
            }
        }

        public override bool IsValid()
        {
            // Guards all forwarding, so a step that reports invalid silences the tutorial without
            // advancing it.
            return _currentStep != null && _currentStep.IsValid() && !_finished;
        }

        public override IEnumerator PrepareTutorial()
        {
            if (IsValid())
            {
                yield return _currentStep.PrepareTutorial();
            }
        }

        public override IEnumerator ExecuteTutorial()
        {
            if (IsValid())
            {
                yield return _currentStep.ExecuteTutorial();
            }
        }

        public override IEnumerator BeforeExecuteObject()
        {
            if (IsValid())
            {
                yield return _currentStep.BeforeExecuteObject();
            }
        }

        public override IEnumerator BeforeObjectReward()
        {
            if (IsValid())
            {
                yield return _currentStep.BeforeObjectReward();
            }
        }

        public override void FinishTutorial()
        {
            if (IsValid())
            {
                _currentStep.FinishTutorial();
            }
            // Set even when the current step was invalid, so later guarded calls do nothing.
            _finished = true;
        }

        public override void ClearTutorialElements()
        {
            if (IsValid())
            {
                _currentStep.ClearTutorialElements();
            }
        }

        public override void TryMoveToNextStep()
        {
            if (_currentStep != null)
            {
                // Runs before the index moves, so the outgoing step clears its own elements.
                ClearTutorialElements();
                ++_currentStepNum;
                _currentStep = null;
                // With three steps, advancing from index 2 gives 3, so _currentStep stays null and
                // the tutorial finishes.
                if (_currentStepNum >= _listSteps.Length)
                {
                    _finished = true;
                }
                else
                {
                    _currentStep = _listSteps[_currentStepNum];
                }
            }
        }

        public override void TryMoveToNextStep(GameObject targetObject)
        {
            TryMoveToNextStep();
            // Applied after advancing, so the target goes to the new step and is ignored once
            // finished.
            SetTargetObject(targetObject);
        }


		public override void SetTargetObject(GameObject targetObject)
		{
            if (!_finished && _currentStep != null)
            {
                _currentStep.SetTargetObject(targetObject);
            }
		}

        public override void SetOwner(BaseLesson lesson)
        {
            for (int i = 0; i < _listSteps.Length; ++i)
            {
                _listSteps[i].SetOwner(lesson);
            }
            lesson.RegisterTutorial(this);
        }
    }
}
