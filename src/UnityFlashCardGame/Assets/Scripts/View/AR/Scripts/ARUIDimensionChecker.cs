/*
 * Logs Screen.orientation each time Unity reports a size change of this RectTransform.
 */
using UnityEngine;
namespace Dramevio.PreSchool.AR
{
    public class ARUIDimensionChecker : MonoBehaviour
    {
        private void OnRectTransformDimensionsChange()
        {
            Debug.Log("Device orientation = " + Screen.orientation);
        }
    }
}
