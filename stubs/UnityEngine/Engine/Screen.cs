// Stand-in for UnityEngine.Screen: the size of the (imagined) screen. SetResolution changes it, as the host may.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		// 0 when the screen's density is not known, as Unity answers; a host may give one
		public static float dpi { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
