/*
 * On ExtraWide screens, insets the assigned panel once when the component is enabled, keeping its
 * UI away from the screen edges.
 */
using UnityEngine;
using Dramevio.Core;

namespace Dramevio.PreSchool.UI
{
    /// <summary>
    /// Класс, который нужно повесить на все фуллскрин тачскрин канвасы, чтобы на экранах с соотношением сторон 18:5 кнопки не уходили в дырку
    /// </summary>
    public class UICanvasIndent : MonoBehaviour
    {
        [SerializeField]
        RectTransform indentPanel;

        public RectTransform IndentPanel {
            get { return indentPanel; }
        }

        private int _bottomIndentValue = 35;
        private int _sideIndentValue = 100;
        /// <summary>
        /// Set after the first inset so that later OnEnable calls don't shrink the panel again.
        /// </summary>
        private bool _indentApplied;

        private void OnEnable()
        {
            if (AppSettings.Instance.ScreenAspect == AppSettings.ScreenAspects.ExtraWide)
            {
                if (indentPanel != null && !_indentApplied)
                {
                    // With offsets starting at zero, the panel ends with offsetMin (100, 35) and
                    // offsetMax (-100, 0): 100 units off each side and 35 off the bottom, with the
                    // top unchanged.
                    Vector2 offsetMin = indentPanel.offsetMin;
                    offsetMin.x += _sideIndentValue;
                    offsetMin.y += _bottomIndentValue;
                    indentPanel.offsetMin = offsetMin;
                    Vector2 offsetMax = indentPanel.offsetMax;
                    offsetMax.x -= _sideIndentValue;
                    indentPanel.offsetMax = offsetMax;
                    _indentApplied = true;
                }
            }
        }
    }
}
