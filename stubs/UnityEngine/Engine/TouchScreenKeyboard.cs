// Stand-in for UnityEngine.TouchScreenKeyboard: the on-screen keyboard. Open shows one; the player's text comes from the
// host (its `type TEXT` command calls Submit on TouchScreenKeyboard.current), which closes it as the Done key does.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, NintendoNetworkAccount = 8, Social = 9, Search = 10,
	}

	public class TouchScreenKeyboard
	{
		public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

		static TouchScreenKeyboard s_current;

		public static bool isSupported { get { return true; } }

		// the keyboard on screen now, waiting for text; null when none is open
		public static TouchScreenKeyboard current { get { return s_current; } }

		public string text { get; set; }
		public TouchScreenKeyboardType type { get; private set; }
		public Status status { get; private set; }
		public bool active { get { return status == Status.Visible; } }
		// the player has finished with the keyboard
		public bool done { get { return status == Status.Done || status == Status.Canceled; } }

		TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
		{
			this.text = text ?? "";
			this.type = type;
			status = Status.Visible;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			// one keyboard at a time: a new one takes the place of the open one
			if (s_current != null) s_current.status = Status.LostFocus;
			s_current = new TouchScreenKeyboard(text, keyboardType);
			return s_current;
		}

		// the player types this text and presses Done
		public void Submit(string typed)
		{
			text = typed ?? "";
			status = Status.Done;
			if (s_current == this) s_current = null;
		}
	}
}
