/*
 * Scrolls the assigned ScrollRect to the top on Start and on each enable; Start also deactivates
 * this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectInitPosition : MonoBehaviour
{
	public ScrollRect m_Scroll;

	private void Start()
	{
		if (m_Scroll != null)
		{
			m_Scroll.verticalNormalizedPosition = 1.0f;
		}
		this.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if (m_Scroll != null)
		{
			m_Scroll.verticalNormalizedPosition = 1.0f;
		}
	}
}
