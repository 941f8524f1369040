// Stand-in for UnityEngine.Input: mouse buttons, keys (by Unity's key names: "space", "return", "left ctrl" ...), axes and
// the mouse position, as the host sets them. A press or release set between frames is the "Down" / "Up" of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// what is held, and the frame in which it went down / up
		static readonly HashSet<string> s_held = new HashSet<string>();
		static readonly Dictionary<string, int> s_downFrame = new Dictionary<string, int>();
		static readonly Dictionary<string, int> s_upFrame = new Dictionary<string, int>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButton(int button) { return s_held.Contains(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return InFrame(s_downFrame, MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return InFrame(s_upFrame, MouseKey(button)); }

		public static bool GetKey(string name) { return s_held.Contains(name); }
		public static bool GetKeyDown(string name) { return InFrame(s_downFrame, name); }
		public static bool GetKeyUp(string name) { return InFrame(s_upFrame, name); }

		public static bool anyKey { get { return s_held.Count > 0; } }
		// a key or mouse button went down in this frame
		public static bool anyKeyDown
		{
			get
			{
				foreach (int frame in s_downFrame.Values)
					if (frame == Time.frameCount) return true;
				return false;
			}
		}

		// "Mouse X", "Mouse ScrollWheel" ...: 0 unless the host moves it
		public static float GetAxis(string axisName)
		{
			float v;
			return s_axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// the host presses or releases mouse button 0, 1 or 2
		public static void SetMouseButton(int button, bool pressed) { SetKey(MouseKey(button), pressed); }

		// the host presses or releases a key
		public static void SetKey(string name, bool pressed)
		{
			if (pressed == s_held.Contains(name)) return;
			if (pressed) { s_held.Add(name); s_downFrame[name] = Time.frameCount + 1; }
			else { s_held.Remove(name); s_upFrame[name] = Time.frameCount + 1; }
		}

		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		// lets go of every key and button and sets the axes to 0 (the player loop calls it when a new run starts)
		public static void ResetInputAxes()
		{
			s_held.Clear();
			s_downFrame.Clear();
			s_upFrame.Clear();
			s_axes.Clear();
		}

		// Unity's key names for the mouse buttons
		static string MouseKey(int button) { return "mouse " + button; }

		static bool InFrame(Dictionary<string, int> frames, string name)
		{
			int frame;
			return frames.TryGetValue(name, out frame) && frame == Time.frameCount;
		}
	}
}
