// Stand-in for UnityEngine.CanvasGroup: the alpha of a UI object and its children, kept from 0 to 1.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}
