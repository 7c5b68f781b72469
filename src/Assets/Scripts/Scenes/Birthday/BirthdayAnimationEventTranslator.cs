using System;
using UnityEngine;

namespace Dramevio.PreSchool.Birthday
{
    /// <summary>
    /// Turns calls to three parameterless public methods into optional Action callbacks. Each
    /// method invokes its matching field only when it is non-null, so unassigned callbacks are
    /// silently skipped, and other code can assign or replace the fields at any time.
    /// </summary>
    public class BirthdayAnimationEventTranslator : MonoBehaviour
    {
        public void BoxFlyEndAnimationEvent() 
        {
            if (onBoxFlyEnd != null)
            {
                onBoxFlyEnd();
            }
        }
        public void OutroEndAnimationEvent()
        {
            if (onOutroEnd != null)
            {
                onOutroEnd();
            }
        }

        public void LastPieceOutAnimationEvent()
        {
            if (onLastPieceOut != null)
            {
                onLastPieceOut();
            }
        }

        public Action onBoxFlyEnd;
        public Action onOutroEnd;
        public Action onLastPieceOut;
    }
}
