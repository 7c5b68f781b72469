using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.Common.GamepadNavigation
{
    public class PadNavigatable : MonoBehaviour
    {
        public bool IsInteractable { get; set; } = true;

        public virtual void Navigate()
        {
            if (IsInteractable && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
