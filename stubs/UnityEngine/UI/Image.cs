// Stand-in for UnityEngine.UI.Image: shows a sprite; keeps the sprite, the fill amount and its size settings.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// The part of the image shown when it is filled, from 0 to 1.
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		// The size the sprite has in pixels (0 without a sprite).
		public float preferredWidth { get { return m_Sprite != null ? m_Sprite.rect.width : 0f; } }
		public float preferredHeight { get { return m_Sprite != null ? m_Sprite.rect.height : 0f; } }

		// Makes the object as large as the sprite's pixels.
		public void SetNativeSize()
		{
			if (m_Sprite == null) return;
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}
	}
}
