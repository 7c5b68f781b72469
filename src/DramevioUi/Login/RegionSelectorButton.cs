/*
 * A region option used by RegionSelectorWindow. It holds the region it stands for and shows a
 * selected or unselected look through SetActive. Clicks are forwarded to the onRegionButtonClick
 * callback, which the window assigns while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI {
    using System;

    using AppSettings = Core.AppSettings;
    public class RegionSelectorButton : MonoBehaviour {
        public Action<RegionSelectorButton> onRegionButtonClick;

        [SerializeField] private AppSettings.Regions _region;
        [SerializeField] private Image _background;
        [SerializeField] private Image _checkmark;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _disableColor;

        public AppSettings.Regions Region => _region;

        public void SetActive(bool value) {
            _background.color = value ? _activeColor : _disableColor;
            _checkmark.enabled = value;
        }

        /// <summary>
        /// Does nothing when no callback is set, as after the window's OnDisable clears it. The
        /// button passed in is forwarded, not necessarily this one.
        /// </summary>
        public void HandleButtonClick(RegionSelectorButton button) {
            onRegionButtonClick?.Invoke(button);
        }
    }
}
