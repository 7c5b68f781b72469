/*
 * Acts as the base for dashboard tabs. Init shows the tab, links gamepad navigation between the
 * tab toggles and the calendar, moves focus to the toggles, and marks this tab's toggle as on and
 * no longer selectable. Close hides the tab and makes the toggle selectable again.
 */
using Dramevio.Common.GamepadNavigation;
using Dramevio.Common.Dashboard;
using Dramevio.Common.Requests.Dashboard;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool.UI
{
    public class DashboardTab : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private PadNavigatable _toggleNav;
        [SerializeField] protected DashboardRoot _dashboard;
        [SerializeField] private PadNavigatable _calendar;
        [SerializeField] private PadNavigatable _togglesGroup;
        [SerializeField] private PadNavigatable _togglesNavigation;
        
        protected const float _SLIDER_VISUALISE_MIN_VALUE = 0.05f;

        /// <summary>
        /// Subclasses call this first. The toggle group gets the toggles navigation in the first
        /// slot and null in the other three. The calendar keeps its Up, Left and Right targets and
        /// takes the toggles navigation in the second slot.
        /// </summary>
        public virtual void Init(UserDashboardDataResponse data)
        {
            gameObject.SetActive(true);

            _togglesGroup.SetupNavigation(_togglesNavigation, null, null, null);
            _calendar.SetupNavigation(_calendar.Up, _togglesNavigation, _calendar.Left, _calendar.Right);

            _toggleNav.IsInteractable = false;
            _toggle.isOn = true;

            _togglesNavigation.Navigate();
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
            _toggleNav.IsInteractable = true;
        }

        /// <summary>
        /// Empty hooks that subclasses may override; the base implementation does nothing.
        /// </summary>
        public virtual void PrepareToWaitResponse()
        {
            
        }

        public virtual void ReportTabChange(bool fromTab)
        {
            
        }
    }
}
