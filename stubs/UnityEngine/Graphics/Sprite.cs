// Stand-in for UnityEngine.Sprite: a rectangle of a texture (pivot and pixels per unit only matter for drawing), made by Sprite.Create or held by the scene as a placeholder.
namespace UnityEngine
{
	public class Sprite : Object
	{
		readonly Texture2D m_Texture;
		readonly Rect m_Rect;

		// A placeholder for missing art: a blank sprite over a blank texture.
		public Sprite() : this(new Texture2D(), new Rect()) { }

		Sprite(Texture2D texture, Rect rect)
		{
			m_Texture = texture;
			m_Rect = rect;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite(texture, rect);
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
	}
}
