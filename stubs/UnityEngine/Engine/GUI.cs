// Stand-in for Unity's immediate-mode GUI (GUILayout, GUIStyle, GUIStyleState, TextAnchor), used by debug scenes from OnGUI.
// Nothing is drawn: GUILayout records what each frame's OnGUI shows, a host "clicks" a button by its label and types into the
// text field.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
	}

	public static class GUILayout
	{
		static readonly List<string> s_drawn = new List<string>();
		static int s_drawnFrame = -1;
		static readonly List<KeyValuePair<string, int>> s_clicks = new List<KeyValuePair<string, int>>();	// label, frame of the click
		static string s_typed;

		// what OnGUI showed in this frame: "Label: text", "Button: text", "TextField: text", "BeginHorizontal", "EndHorizontal"
		public static IList<string> drawn { get { return s_drawnFrame == Time.frameCount ? s_drawn.AsReadOnly() : new List<string>().AsReadOnly(); } }

		// the player types this text into the text field: the next TextField drawn answers it
		public static void Type(string text) { s_typed = text; }

		// the player clicks the button with this label: the Button drawn with it in the next frame answers true
		public static void Click(string label) { s_clicks.Add(new KeyValuePair<string, int>(label, Time.frameCount)); }

		public static void Label(string text, GUIStyle style) { Record("Label: " + text); }

		public static bool Button(string text, GUIStyle style)
		{
			Record("Button: " + text);
			int click = s_clicks.FindIndex(c => c.Key == text);
			if (click >= 0) s_clicks.RemoveAt(click);
			return click >= 0;
		}

		// the text as the player left it, or as the player typed it
		public static string TextField(string text, GUIStyle style)
		{
			if (s_typed != null) { text = s_typed; s_typed = null; }
			Record("TextField: " + text);
			return text;
		}

		public static void BeginHorizontal(GUIStyle style) { Record("BeginHorizontal"); }
		public static void EndHorizontal() { Record("EndHorizontal"); }

		static void Record(string entry)
		{
			if (s_drawnFrame != Time.frameCount)
			{
				s_drawn.Clear();
				s_drawnFrame = Time.frameCount;
				// a click on no button drawn in the frame after it is lost
				s_clicks.RemoveAll(c => c.Value < Time.frameCount - 1);
			}
			s_drawn.Add(entry);
		}
	}
}
