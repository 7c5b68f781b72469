using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// Use tutorial like this:
    /// 1. Place tutorial script on tutorial object. Tutorial lesson can be multistep, thus you can use LessonTutorialMultistep script to define step-by-step instructions.
    /// 2. To use simple one-step template use LessonTutorial script.
    /// 3. When tutorial is completed - call FinishTutorial() to destroy tutorial object and allow continue lesson without tutorial.
    /// 4. Optional: When lesson objects (targets) start to be shown on screen, call TryMoveToNextStep(objectToShow). It allows tutorial to execute lesson
    /// not with same target, but with another. Be sure that object you are changing is in 'Undone' mode by analyzing Lesson.GetUndoneObjects()
    /// </summary>
    public abstract class LessonTutorialBase : LessonTutorialStepBase
    {
        /// <summary>
        /// go to next step, update target object
        /// </summary>
        public abstract void TryMoveToNextStep(UnityEngine.GameObject targetObject);

        /// <summary>
        /// go to next step
        /// </summary>
        public abstract void TryMoveToNextStep();
    }
}
