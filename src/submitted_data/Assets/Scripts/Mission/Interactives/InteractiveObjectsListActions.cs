/*
 * Runs inspector-configured UnityEvents at three stage moments (before the stage, after the intro,
 * on reset), each filtered by the current interaction mode. Each public method walks its list,
 * turns the mode string into a single flag and invokes an action's event only if that flag is
 * among the action's selected flags.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Dramevio.PreSchool
{
    public class InteractiveObjectsListActions : MonoBehaviour
    {
        /// <summary>
        /// Values are single bits, so one action can select several modes at once; NONE is zero and
        /// never matches any selection.
        /// </summary>
        [Flags]
        public enum IntModeType
        {
            NONE = 0,
            TAP_LISTEN = 2,
            TAP_REPEAT = 4,
            SHOW_ME = 8,
            DIALOG = 16,
        }

        [Serializable]
        public class Action
        {
            [EnumFlags]
            public IntModeType selectedIntModes;

            public UnityEvent actionEvent;
        }

        [SerializeField]
        private Action[] OnBeforeStageActions;

        [SerializeField]
        private Action[] OnAfterIntroActions;

        [SerializeField]
        private Action[] OnStageResetActions;

        public void ExecuteBeforeStageAction(string currentIntMode)
        {
            foreach(var action in OnBeforeStageActions)
            {
                ExecuteAction(currentIntMode, action);
            }
        }

        public void ExecuteAfterIntroAction(string currentIntMode)
        {
            foreach (var action in OnAfterIntroActions)
            {
                ExecuteAction(currentIntMode, action);
            }
        }

        public void ExecuteStageResetAction(string currentIntMode)
        {
            foreach (var action in OnStageResetActions)
            {
                ExecuteAction(currentIntMode, action);
            }
        }

        /// <summary>
        /// The mode string is parsed again for each action, so an unknown string logs one error per
        /// action and no event runs.
        /// </summary>
        private void ExecuteAction(string currentIntMode, Action action)
        {
            var intModeEnum = GetIntModeEnumType(currentIntMode);

            if(ExecuteActionOnIntMode(action, intModeEnum))
            {
                action.actionEvent.Invoke();
            }
        }

        private bool ExecuteActionOnIntMode(Action action, IntModeType currentIntMode)
        {
            // Example: TAP_LISTEN|DIALOG is 18; with DIALOG (16) current, 18 & 16 = 16, which is
            // nonzero, so the event runs, while SHOW_ME (8) gives 0.
            return (action.selectedIntModes & currentIntMode) != 0;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive; each recognised name maps to one flag and any
        /// other name yields NONE.
        /// </summary>
        private IntModeType GetIntModeEnumType(string intModeName)
        {
            var result = IntModeType.NONE;
            if(intModeName == "word_tap_listen" 
                || intModeName == "pre_cm_sentence_listen" 
                || intModeName == "word_drag_listen")
                result = IntModeType.TAP_LISTEN;
            else if (intModeName == "word_object_click" 
                || intModeName == "pre_cm_sentence_repeat" 
                || intModeName == "word_drag_repeat")
                result = IntModeType.TAP_REPEAT;
            else if (intModeName == "word_listen_click" 
                || intModeName == "pre_cm_listen_click")
                result = IntModeType.SHOW_ME;
            else if (intModeName == "pre_cm_object_repeat_A"
                || intModeName == "pre_cm_object_repeat_B"
                || intModeName == "pre_cm_object_repeat_AB")
                result = IntModeType.DIALOG;
            else
                Debug.LogError($"Cant find int mode {intModeName}");
            return result;
        }
    }
}
