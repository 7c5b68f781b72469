/*
 * Makes a character clickable. When no window is open and the pointer is not over UI, a physics
 * raycast from the main camera checks that this object was hit. The configured phrase is then
 * passed to the fox controller's touch reaction.
 */
using Dramevio.Core;
using Dramevio.PreSchool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterTouchReaction : MonoBehaviour
{
    [SerializeField]
    private string Phrase = string.Empty;

    public void OnMouseDown()
    {
        // Clicks are ignored entirely while any window is on the window stack.
        if (App.Instance.WindowManager.LastWindowInStack == null)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem != null)
            {
                var pointerEventData = new PointerEventData(eventSystem)
                {
                    position = Input.mousePosition
                };

                List<RaycastResult> results = new List<RaycastResult>();
                eventSystem.RaycastAll(pointerEventData, results);

                // Any UI hit under the pointer means the click belongs to the interface, so the
                // character does not react.
                if (results.Count > 0)
                {
                    return;
                }
            }

            Vector3 mousePos = Input.mousePosition;
            var ray = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hit;
            Physics.Raycast(ray, out hit, float.MaxValue);

            if (hit.collider && hit.collider.gameObject == gameObject)
            {
                if (!string.IsNullOrEmpty(Phrase))
                {
                    FoxController.Instance.DoTouchReaction(Phrase);
                }
                else
                {
                    Debug.LogError("Fox touch reaction not assigned: " + gameObject.name);
                }
            }
        }
    }
}
