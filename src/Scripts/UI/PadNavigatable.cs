using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.Common.GamepadNavigation
{
    public class PadNavigatable : MonoBehaviour, IMoveHandler
    {
        private readonly Dictionary<MoveDirection, PadNavigatable> _neighbours = new Dictionary<MoveDirection, PadNavigatable>();

        public bool IsInteractable { get; set; } = true;

        public PadNavigatable Up { get { return this[MoveDirection.Up]; } }
        public PadNavigatable Left { get { return this[MoveDirection.Left]; } }
        public PadNavigatable Right { get { return this[MoveDirection.Right]; } }

        public PadNavigatable this[MoveDirection direction]
        {
            get
            {
                PadNavigatable neighbour;
                _neighbours.TryGetValue(direction, out neighbour);
                return neighbour;
            }
        }

        public void SetupNavigation(PadNavigatable up, PadNavigatable down, PadNavigatable left, PadNavigatable right, PadNavigationGroup group = null)
        {
            _neighbours[MoveDirection.Up] = up;
            _neighbours[MoveDirection.Down] = down;
            _neighbours[MoveDirection.Left] = left;
            _neighbours[MoveDirection.Right] = right;
        }

        public virtual void Navigate()
        {
            if (IsInteractable && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void OnMove(AxisEventData eventData)
        {
            PadNavigatable next = this[eventData.moveDir];
            if (next != null)
                next.Navigate();
        }
    }
}
