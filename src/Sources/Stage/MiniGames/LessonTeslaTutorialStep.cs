/*
 * A tutorial step for LessonTesla. It finds the tutorial object, shows a tap hint and sets the
 * object's particle effect to Unknown. It then waits for a tap on the owner's tutorial object,
 * removes the hint and sets _finished. Before an object runs, it plays one chosen phrase in a
 * speech balloon.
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

    public class LessonTeslaTutorialStep : LessonTutorialStep<LessonTesla>
    {
        [SerializeField, PhoxPhraseSelector]
        public string _startTutorialPhraseString;

        [SerializeField, PhoxPhraseSelector]
        private string _beforSpeachRecognitionPhraseString;

        [SerializeField, PhoxPhraseSelector]
        private string _beforeRewardPhraseString;

        [SerializeField, PhoxPhraseSelector]
        private string _finishedTutorialPhraseString;

        public override IEnumerator ExecuteTutorial()
        {
            _obj = _owner.FindLessonObject(_tutorialObject);
            CreateTapHint();
            _obj.EffectController.SetEffectState(ParticleEffectStates.Unknown);

            // Only the owner's TutorialObject counts as a tap target; taps elsewhere keep the step
            // waiting.
            var clickWaiter = new WaitForTappableClick(new Tappable[] { _owner.TutorialObject });

            yield return clickWaiter;
            DestroyTapHint();
            _finished = true;
        }

        public override IEnumerator BeforeExecuteObject()
        {
            yield return WaitForPhraseWithBaloon(_beforSpeachRecognitionPhraseString);
        }
    }
}
