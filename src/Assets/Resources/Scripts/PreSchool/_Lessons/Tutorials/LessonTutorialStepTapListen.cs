/*
 * Runs a tap-and-listen tutorial that leads the player to tap one blinking object and then lets
 * the owner lesson solve it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LessonTutorialStepTapListen : LessonTutorialStep<LessonTapListen>
    {
        [SerializeField]
        [PhoxPhraseSelector]
        private string _startTutorialPhraseString;

        [SerializeField]
        [PhoxPhraseSelector]
        private string _finishedTutorialPhraseString;

        public override IEnumerator ExecuteTutorial()
        {
            yield return base.ExecuteTutorial();
            _obj = _owner.FindLessonObject(_tutorialObject);
            yield return WaitForPhraseWithBaloon(_startTutorialPhraseString);

            // The tap hint is placed from _obj's bounds, so it can only be created after _obj has
            // been found.
            CreateTapHint();

            ObjectEffectController.Blink(new List<ObjectEffectController> { _obj.EffectController }, 3, null, 0.8f, 0.3f);
            _obj.EffectController.SetEffectState(Dramevio.PreSchool.ParticleEffectStates.Unknown);

            var t = new List<InteractiveObject>();
            t.Add(_obj);
            // Only the tutorial object is in the list, so taps on other objects do not end the
            // wait.
            var clickWaiter = new WaitForObjectClick( t, true );
            yield return clickWaiter;
            var clickedObject = clickWaiter.Current;

            // Effect states are reset and the finger is removed before solving, so neither the
            // blink nor the hint stays visible while the object is solved.
            _owner.SetAllObjectToNoneState();
            DestroyTapHint();
            

            yield return _owner.SolveObject(clickedObject);
            yield return WaitForPhraseWithBaloon(_finishedTutorialPhraseString);
            _finished = true;
        }
    }
}
