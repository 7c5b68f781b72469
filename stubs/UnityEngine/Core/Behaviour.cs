// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled, with OnEnable/OnDisable.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!m_Destroyed && m_GameObject != null)
					Lifecycle.SyncComponent(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_EnableCalled && !m_Destroyed; } }
	}
}
