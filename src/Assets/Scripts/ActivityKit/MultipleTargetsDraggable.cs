/*
 * Lets a dragged item finish in any zone listed in the array, not just in a single apply zone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// Draggable which can drag to multiple zones
    /// </summary>
    public class MultipleTargetsDraggable : AlwaysTopDraggable
    {
        public GameObject[] multipleDragApplyZones;

        public override void OnEndDrag(PointerEventData eventData)
        {
            var zone = GetFirstApplyZone();
            var isDragableItem = System.Array.Exists(multipleDragApplyZones, item => item == zone);

            if (isDragableItem)
            {
                // Set before the base call so its end-drag handling uses this zone; a zone that
                // isn't listed leaves DragApplyZone unchanged.
                DragApplyZone = zone;
            }
            base.OnEndDrag(eventData);
        }
    }
}
