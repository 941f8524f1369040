// Stand-in for UnityEngine.Cursor: the mouse cursor's image, kept as set (there is no pointer to draw it on).
namespace UnityEngine
{
	public enum CursorMode { Auto = 0, ForceSoftware = 1 }

	public static class Cursor
	{
		// the image and hot spot set last; null for the system cursor
		public static Texture2D texture { get; private set; }
		public static Vector2 hotspot { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
		}
	}
}
