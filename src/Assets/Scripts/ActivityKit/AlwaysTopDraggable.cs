using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    /// <summary>A Draggable drawn above its siblings once picked up.</summary>
    public class AlwaysTopDraggable : Draggable
    {
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (UserInteractionEnabled)
                transform.SetAsLastSibling();
        }
    }
}
