// Stand-in for UnityEngine.Event and UnityEngine.EventType (Unity engine): the immediate-mode GUI event; the stand-in
// runs one GUI pass a frame: a KeyDown event for a key the host pressed (Devices), else Repaint.
using System.Linq;

namespace UnityEngine
{
	public sealed class Event
	{
		private static readonly Event _current = new Event();

		public static Event current { get { return _current; } }

		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }

		public void Use() { type = EventType.Used; }

		internal static void BeginPass()
		{
			KeyCode key = StandIn.Devices.Down.FirstOrDefault(k => k < KeyCode.Mouse0);
			_current.type = key != KeyCode.None ? EventType.KeyDown : EventType.Repaint;
			_current.keyCode = key;
			StandIn.Host.GuiTexts.Clear();
		}
	}

	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12,
		ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21
	}
}
