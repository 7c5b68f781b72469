/*
 * Blocking disables the current EventSystem and remembers it. Unblocking re-enables the remembered
 * one only if no EventSystem is current. Both directions also set hardware-back blocking, and
 * repeated values do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputBlocker
{
	private bool _isBlocked;
	private EventSystem _blockedEventSystem;

	public bool IsBlocked
	{
		get { return _isBlocked; }
		set
		{
			if (_isBlocked == value)
			{
				return;
			}

			if (value)
			{
				_blockedEventSystem = EventSystem.current;
				EventSystem.current.enabled = false;
			}
			else if (EventSystem.current == null)
			{
				_blockedEventSystem.enabled = true;
			}

            UnitySingleton<App>.Instance.WindowManager.SetHardwareBackBlocked(value);
			_isBlocked = value;
		}
	}
}
