// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): the on-screen keyboard of a phone; here it keeps its text;
// it is shown (active) while the host types (Devices.Type) until the game hides it.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

		public string text { get; set; } = "";
		public bool active { get { return StandIn.Devices.KeyboardShown; } set { StandIn.Devices.KeyboardShown = value; } }
		public bool done { get { return status == Status.Done; } }
		public bool wasCanceled { get { return status == Status.Canceled; } }
		public Status status { get; set; } = Status.LostFocus;
		public static bool isSupported { get { return false; } }
		public static bool visible { get { return false; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			var keyboard = new TouchScreenKeyboard();
			keyboard.text = text ?? "";
			return keyboard;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return Open(text, keyboardType, true);
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return Open(text, TouchScreenKeyboardType.Default, true);
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5,
		NamePhonePad = 6, EmailAddress = 7, Social = 9, Search = 10
	}
}
