using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>Holds the lesson's inventory tools as its children.</summary>
    public class InventoryToolsContainer : MonoBehaviour
    {
        public InventoryTool[] Objects
        {
            get { return GetComponentsInChildren<InventoryTool>(true); }
        }
    }
}
