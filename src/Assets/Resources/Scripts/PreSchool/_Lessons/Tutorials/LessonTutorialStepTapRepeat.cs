/*
 * Runs a tap-and-repeat tutorial that watches the owner lesson's flow instead of driving it. After
 * the start phrase and a tap hint, it waits for the lesson to register a click, then waits until
 * the lesson marks an object done. The two hooks add phrases before speech recognition and before
 * the reward.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Dramevio.PreSchool
{
    public class LessonTutorialStepTapRepeat : LessonTutorialStep<LessonTapRepeat>
    {
        [SerializeField]
        [PhoxPhraseSelector]
        public string _startTutorialPhraseString;

        [SerializeField]
        [PhoxPhraseSelector]
        private string _beforSpeachRecognitionPhraseString;

        [SerializeField]
        [PhoxPhraseSelector]
        private string _beforeRewardPhraseString;

        [SerializeField]
        [PhoxPhraseSelector]
        private string _finishedTutorialPhraseString;

        private bool _foxWasInScene;

        public override IEnumerator ExecuteTutorial()
        {
            _obj = _owner.FindLessonObject(_tutorialObject);
            yield return WaitForPhraseWithBaloon(_startTutorialPhraseString);

            CreateTapHint();

            ObjectEffectController.Blink(new List<ObjectEffectController> { _obj.EffectController}, 3, null, 0.8f, 0.3f);
            _obj.EffectController.SetEffectState(Dramevio.PreSchool.ParticleEffectStates.Unknown);

            // Polls once per frame until the owner's current click waiter exists and holds a
            // clicked object; only then is the hint removed.
            while(_owner.CurrentClickWaiter == null || _owner.CurrentClickWaiter.Current == null)
            {
                yield return true;
            }

            DestroyTapHint();

            

            // The step finishes only once at least one object is done, so it stays active through
            // recognition and reward.
            while(_owner.DoneObjects.Count() == 0)
            {
                yield return true;
            }
            
            _finished = true;
        }

        public override IEnumerator BeforeExecuteObject()
        {
            yield return WaitForPhraseWithBaloon(_beforSpeachRecognitionPhraseString);
        }

        public override IEnumerator BeforeObjectReward()
        {
            yield return WaitForPhraseWithBaloon(_beforeRewardPhraseString);
        }
    }
}
