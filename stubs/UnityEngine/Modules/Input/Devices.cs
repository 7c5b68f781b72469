// Part of the Unity stand-in, not of Unity: the devices the host drives (keys, mouse, touches, microphone).
// Key and button presses last one frame: Down (and held) in the frame after the press, Up in the next; the core's
// Host.Frame calls EndFrame() at the end of every frame.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Devices
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _releaseAtEndOfFrame = new HashSet<KeyCode>();
		private static readonly List<Touch> _touches = new List<Touch>();
		private static string _microphoneWav;
		private static string _typed = "";
		private static string _guiButton;

		// The WAV file the stand-in Microphone hears (null: silence). Setting it (even to the same file) makes a
		// running recording hear that file from the current moment.
		public static string MicrophoneWav
		{
			get { return _microphoneWav; }
			set
			{
				_microphoneWav = value;
				MicrophoneWavVersion++;
			}
		}

		internal static int MicrophoneWavVersion { get; private set; }

		// Screen pixels, origin bottom-left, as Input.mousePosition.
		public static Vector3 MousePosition { get; set; }

		public static IReadOnlyList<Touch> Touches { get { return _touches; } }

		// Down and held in the next frame, Up in the frame after.
		public static void PressKey(KeyCode key)
		{
			_down.Add(key);
			_held.Add(key);
			_releaseAtEndOfFrame.Add(key);
		}

		// Held from the next frame until ReleaseKey.
		public static void HoldKey(KeyCode key)
		{
			if (_held.Add(key))
				_down.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			if (_held.Remove(key))
				_up.Add(key);
			_releaseAtEndOfFrame.Remove(key);
		}

		// A one-frame click of a mouse button (0 left, 1 right, 2 middle) at a screen position.
		public static void Click(Vector2 screenPosition, int button = 0)
		{
			MousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f);
			PressKey(KeyCode.Mouse0 + button);
		}

		// Text typed on the on-screen keyboard (shown while typing): Input.inputString and the focused GUI text field
		// get it in the next frame.
		public static void Type(string text)
		{
			_typed += text;
			KeyboardShown = true;
		}

		// A press of the immediate-mode GUI button with this label: GUI.Button returns true for it in the next GUI pass.
		public static void PressGuiButton(string label) { _guiButton = label; }

		public static bool KeyboardShown { get; set; }

		// A one-finger tap: phase Began in the next frame, Ended in the frame after.
		public static void Tap(Vector2 screenPosition)
		{
			var touch = new Touch();
			touch.fingerId = _touches.Count;
			touch.position = screenPosition;
			touch.rawPosition = screenPosition;
			touch.tapCount = 1;
			touch.phase = TouchPhase.Began;
			_touches.Add(touch);
		}

		// Called by the core's Host.Frame at the end of each frame.
		public static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_typed = "";
			_guiButton = null;
			foreach (KeyCode key in _releaseAtEndOfFrame)
			{
				_held.Remove(key);
				_up.Add(key);
			}
			_releaseAtEndOfFrame.Clear();
			for (int i = _touches.Count - 1; i >= 0; i--)
			{
				Touch touch = _touches[i];
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					_touches.RemoveAt(i);
					continue;
				}
				touch.phase = TouchPhase.Ended;
				touch.deltaPosition = Vector2.zero;
				_touches[i] = touch;
			}
		}

		// Clears every device state (for tests).
		public static void Reset()
		{
			_held.Clear();
			_down.Clear();
			_up.Clear();
			_releaseAtEndOfFrame.Clear();
			_touches.Clear();
			_microphoneWav = null;
			MicrophoneWavVersion++;
			_typed = "";
			_guiButton = null;
			KeyboardShown = false;
			MousePosition = Vector3.zero;
		}

		internal static bool IsHeld(KeyCode key) { return _held.Contains(key); }
		internal static bool IsDown(KeyCode key) { return _down.Contains(key); }
		internal static bool IsUp(KeyCode key) { return _up.Contains(key); }
		internal static bool AnyHeld { get { return _held.Count > 0; } }
		internal static bool AnyDown { get { return _down.Count > 0; } }
		internal static string Typed { get { return _typed; } }
		internal static IEnumerable<KeyCode> Down { get { return _down; } }

		// True once for the pressed GUI button's label.
		internal static bool TakeGuiButton(string label)
		{
			if (label == null || label != _guiButton) return false;
			_guiButton = null;
			return true;
		}
	}
}
