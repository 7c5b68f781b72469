using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    /// <summary>A blurred picture of the screen laid under a window; a tap closes it when allowed.</summary>
    public class BluredBackground : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private RawImage _image;

        private bool _canClose;

        /// <summary>Takes the picture of the screen (no renderer here: a blank texture of the screen's size).</summary>
        public void MakeScreenshot(bool blur = true)
        {
            _image.texture = new Texture2D(Screen.width, Screen.height);
        }

        public void Show(bool canClose)
        {
            _canClose = canClose;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_canClose)
                Hide();
        }
    }
}
