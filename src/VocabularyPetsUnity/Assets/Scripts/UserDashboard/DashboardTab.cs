/*
 * Base for dashboard tabs. Init shows the tab and turns its toggle on, Close hides it, and
 * subclasses override the empty PrepareToWaitResponse to show a waiting state.
 */
using Dramevio.Common.Requests.Dashboard;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.Common.Dashboard
{
	public class DashboardTab : MonoBehaviour
	{
		[SerializeField]
		private Toggle _toggle;
		[SerializeField]
		protected DashboardRoot _dashboard;

		protected const float _SLIDER_VISUALISE_MIN_VALUE = 0.05f;

        public virtual void Init(UserDashboardDataResponse data)
		{
			gameObject.SetActive(true);

			_toggle.isOn = true;

		}

		public virtual void Close()
		{
			gameObject.SetActive(false);
		}

		public virtual void PrepareToWaitResponse()
		{
		}
	}
}
