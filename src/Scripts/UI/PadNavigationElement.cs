using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Dramevio.Common.GamepadNavigation
{
    public class PadNavigationElement : PadNavigatable, IMoveHandler
    {
        private readonly Dictionary<MoveDirection, PadNavigationElement> _neighbours = new Dictionary<MoveDirection, PadNavigationElement>();

        public PadNavigationElement this[MoveDirection direction]
        {
            get
            {
                PadNavigationElement element;
                _neighbours.TryGetValue(direction, out element);
                return element;
            }
        }

        public void SetupNavigation(PadNavigationElement up, PadNavigationElement down, PadNavigationElement left, PadNavigationElement right, PadNavigationGroup group = null)
        {
            _neighbours[MoveDirection.Up] = up;
            _neighbours[MoveDirection.Down] = down;
            _neighbours[MoveDirection.Left] = left;
            _neighbours[MoveDirection.Right] = right;
        }

        public void OnMove(AxisEventData eventData)
        {
            PadNavigationElement next = this[eventData.moveDir];
            if (next != null)
                next.Navigate();
        }
    }
}
