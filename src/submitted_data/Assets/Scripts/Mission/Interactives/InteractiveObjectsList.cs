using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The lesson's interactive objects on the scene; runs the per-IntMode actions of its InteractiveObjectsListActions.</summary>
    public class InteractiveObjectsList : MonoBehaviour
    {
        public static InteractiveObjectsList Instance { get; private set; }

        public List<InteractiveObject> Elements = new List<InteractiveObject>();

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void DoBeforeStageActionsIfAvailable(string intMode)
        {
            var actions = GetComponent<InteractiveObjectsListActions>();
            if (actions != null)
                actions.ExecuteBeforeStageAction(intMode);
        }

        public void DoAfterIntroActionsIfAvailable(string intMode)
        {
            var actions = GetComponent<InteractiveObjectsListActions>();
            if (actions != null)
                actions.ExecuteAfterIntroAction(intMode);
        }

        public void DoOnStageResetActionsIfAvailable(string intMode)
        {
            var actions = GetComponent<InteractiveObjectsListActions>();
            if (actions != null)
                actions.ExecuteStageResetAction(intMode);
        }
    }
}
