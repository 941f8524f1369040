/*
 * Each time the object is enabled, caches its required ScrollRect once and scrolls it to the top
 * (1 is top).
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollbarInitialize : MonoBehaviour
{
	private ScrollRect m_ScrollRect;

	private void OnEnable()
	{
		if (m_ScrollRect == null)
		{
			m_ScrollRect = GetComponent<ScrollRect>();
		}

		m_ScrollRect.verticalNormalizedPosition = 1.0f;
	}
}
