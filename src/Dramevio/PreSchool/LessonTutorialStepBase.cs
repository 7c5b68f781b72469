using System.Collections;
using Dramevio.PreSchool;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// Abstract class for all tutorial template classes. See LessonTutorial for description.
    /// </summary>
    public abstract class LessonTutorialStepBase : MonoBehaviour
    {
        /// <summary>
        /// Take required objects from childs in hierarchy. Should be called from owner script, onece.
        /// </summary>
        public abstract void RegisterObjects();

        /// <summary>
        /// Can be executed.
        /// </summary>
        public abstract bool IsValid();

        /// <summary>
        /// Implement some action on scene before the game starts - hiding objects etc.
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerator PrepareTutorial();

        /// <summary>
        /// Implement actual tutorial process
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerator ExecuteTutorial();

        /// <summary>
        /// Executes when current tutorial object is about to check on SRT
        /// </summary>
        public abstract IEnumerator BeforeExecuteObject();

        /// <summary>
        /// Executes when current tutorial object is about to check on SRT and is successful
        /// </summary>
        public abstract IEnumerator BeforeObjectReward();

        /// <summary>
        /// last action of tutorial
        /// </summary>
        public abstract void FinishTutorial();

        /// <summary>
        /// Same as FinishTutorial, but can execute without actually finishing tutorial - e.g. hide tutorial elements, but allow to continue drag and drop lesson where only one object from group is needed
        /// </summary>
        public abstract void ClearTutorialElements();

        /// <summary>
        /// Allows to redirect tutorial to another object. e.g. currentTargetObject is not shown, so logically move to another one. 
        /// Use TryMoveToNextStep user script function from owner lesson to move tutorial to next tutorial step and change target object.
        /// </summary>
        /// <param name="targetObject"></param>
        public abstract void SetTargetObject(GameObject targetObject);

        /// <summary>
        /// Calls on Register tutorial method. Change owner Lesson.
        /// </summary>
        /// <param name="lesson"></param>
        public abstract void SetOwner(BaseLesson lesson);
    }
}
