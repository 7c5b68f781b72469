/*
 * Runs the match-pairs tutorial step as a coroutine: after the base step, it finds the tutorial
 * object, shows a tap hint and blinks the object, then waits for a click on it before resetting
 * all objects and removing the hint.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.PreSchool;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonMatchPairsTutorialStep : LessonTutorialStep<LessonMatchPairs>
    {
        public override IEnumerator ExecuteTutorial()
        {
            yield return base.ExecuteTutorial();
            
            _obj = _owner.FindLessonObject(_tutorialObject);
            CreateTapHint();

            var objectsList = new List<ObjectEffectController> {_obj.EffectController};
            ObjectEffectController.Blink(objectsList, 3, null, 0.8f, 0.3f);
            _obj.EffectController.SetEffectState(ParticleEffectStates.Unknown);
            
            yield return new WaitForObjectClick(new List<InteractiveObject>() { _obj }, true);
            
            _owner.SetAllObjectToNoneState();
            DestroyTapHint();

            // Set only after the click and cleanup, so the step counts as finished once the whole
            // sequence is done.
            _finished = true;
        }
    }
}
