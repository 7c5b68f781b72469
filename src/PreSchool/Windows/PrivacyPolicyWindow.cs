/*
 * Resets the content container's anchored position to the origin every frame until the window's
 * show animation finishes; after that the position is no longer reset.
 */
using UnityEngine;

namespace Dramevio.PreSchool.UI
{
    public class PrivacyPolicyWindow : AnimatedWindow
    {
        [SerializeField]
        private RectTransform _contentContainer;

        private bool _needCorrectPosition = true;

        public override void OnShowFinishHandler()
        {
            base.OnShowFinishHandler();
            _needCorrectPosition = false;
        }

        private void Update()
        {
            if (_needCorrectPosition)
            {
                _contentContainer.anchoredPosition = new Vector2(0, 0);
            }
        }
    }
}
