// Stand-in for UnityEngine.Input (Unity engine): keys, mouse and touches as the host sets them through
// UnityEngine.StandIn.Devices.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return StandIn.Devices.MousePosition; } }
		public static bool mousePresent { get { return true; } }
		public static bool touchSupported { get { return false; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool anyKey { get { return StandIn.Devices.AnyHeld; } }
		public static bool anyKeyDown { get { return StandIn.Devices.AnyDown; } }
		public static string inputString { get { return StandIn.Devices.Typed; } }

		public static int touchCount { get { return StandIn.Devices.Touches.Count; } }

		public static Touch[] touches { get { return System.Linq.Enumerable.ToArray(StandIn.Devices.Touches); } }

		public static Touch GetTouch(int index)
		{
			return StandIn.Devices.Touches[index];
		}

		public static bool GetKey(KeyCode key) { return StandIn.Devices.IsHeld(key); }
		public static bool GetKeyDown(KeyCode key) { return StandIn.Devices.IsDown(key); }
		public static bool GetKeyUp(KeyCode key) { return StandIn.Devices.IsUp(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
	}
}
