/*
 * Drives a download progress panel with a 0-to-1 slider, two digit images for the percentage, a
 * hundreds image shown only at completion, and a character picture the player can cycle with arrow
 * buttons. LoadVerInit resets the display and LoadVerSet raises a target value. The LoadVerUpdate
 * coroutine then moves the slider toward that target by 0.01 per frame and stops once it reaches
 * 1. m_isAnimation blocks new character changes while a slide animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DownloadObjManager : MonoBehaviour
{
	public Image m_downloadChar;

	public Slider m_downloadSlider;

	private int m_charIndex;

	public Sprite[] m_downloadCharSprite;

	public Image m_downloadPar100;

	public Image m_downloadPar10;

	public Image m_downloadPar1;

	public Sprite[] m_downloadNum;


	private bool m_isAnimation;

	/// <summary>
	/// Target the slider may catch up to. LoadVerUpdate only advances while the slider is below it.
	/// </summary>
	private float m_LoadingValue;

	public void LoadVerInit()
	{
		m_LoadingValue = 0f;
		m_downloadSlider.value = 0f;
		m_downloadPar10.sprite = m_downloadNum[0];
		m_downloadPar1.sprite = m_downloadNum[0];
		m_downloadPar100.gameObject.SetActive(false);
	}

	public void AddDownloadSliderValue(float value)
	{
		m_downloadSlider.value += value;
		// Worked example for a value of 0.47: 47 % 100 = 47 and 47 / 10 = 4.7 gives a tens digit
		// of 4, and 47 % 10 gives a ones digit of 7. m_downloadNum must therefore hold a sprite
		// for each digit 0 to 9.
		m_downloadPar10.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f % 100f) / 10f)];
		m_downloadPar1.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f) % 10f)];
	}

	public void SetDownloadSliderValue(float value)
	{
		m_downloadSlider.value = value;
		m_downloadPar10.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f % 100f) / 10f)];
		m_downloadPar1.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f) % 10f)];
	}

	public void LoadVerSet(float loadingValue)
	{
		m_LoadingValue = loadingValue;
	}

	public bool IsComplete
	{
		get
		{
			return m_downloadSlider.value >= 1f;
		}
	}

	public bool IsUpToDate
	{
		get
		{
			return m_downloadSlider.value >= m_LoadingValue;
		}
	}

	public void AnimInit()
	{
		Animator component = GetComponent<Animator>();
		if (component != null)
		{
			m_charIndex = RandManager.RandVal(m_downloadCharSprite.Length);
			m_downloadChar.sprite = m_downloadCharSprite[m_charIndex];
			component.SetTrigger("Default");
		}
		m_isAnimation = false;
	}

	public IEnumerator LoadVerUpdate()
	{
		while (true)
		{
			if (IsUpToDate)
			{
				yield return null;
				continue;
			}
			// Fixed step per frame, so going from 0 to 1 takes at least 100 frames however fast
			// the downloads finish.
			m_downloadSlider.value += 0.01f;
			m_downloadPar10.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f % 100f) / 10f)];
			m_downloadPar1.sprite = m_downloadNum[(int)((m_downloadSlider.value * 100f) % 10f)];
			if (IsComplete)
			{
				// At 1.0 both digit formulas give 0, so the hundreds image is switched on to read
				// as 100.
				m_downloadPar100.gameObject.SetActive(true);
				m_downloadPar10.sprite = m_downloadNum[0];
				m_downloadPar1.sprite = m_downloadNum[0];
				break;
			}
			yield return null;
		}
	}

	private IEnumerator ChangeDownloadChar()
	{
		// Re-entry guard, so only one slide sequence runs at a time.
		if (m_isAnimation)
		{
			yield break;
		}
		m_isAnimation = true;
		yield return null;
		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			AnimatorStateInfo stateInfo;
			while (true)
			{
				stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				// Waits for the idle state, triggers SlideOut and waits until that state is
				// entered and one full play has passed (normalizedTime over 1). It then swaps the
				// sprite while the picture is out and plays SlideIn the same way.
				if (stateInfo.IsName("Idole"))
				{
					break;
				}
				yield return null;
			}
			anim.SetTrigger("SlideOut");
			while (true)
			{
				stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				if (stateInfo.IsName("SlideOut"))
				{
					break;
				}
				yield return null;
			}
			while (true)
			{
				stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				if (!(stateInfo.normalizedTime <= 1f))
				{
					break;
				}
				yield return null;
			}
			// m_charIndex was already moved by the click handler; the new sprite is applied only
			// here, mid-animation.
			m_downloadChar.sprite = m_downloadCharSprite[m_charIndex];
			anim.SetTrigger("SlideIn");
			while (true)
			{
				stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				if (stateInfo.IsName("SlideIn"))
				{
					break;
				}
				yield return null;
			}
			while (true)
			{
				stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				if (!(stateInfo.normalizedTime <= 1f))
				{
					break;
				}
				yield return null;
			}
		}
		m_isAnimation = false;
	}

	public void ClickLeftAllow()
	{
		if (!m_isAnimation)
		{
			// Wraps around: index 0 goes to the last sprite, and the right arrow wraps the last
			// sprite back to 0.
			m_charIndex--;
			if (m_charIndex < 0)
			{
				m_charIndex = m_downloadCharSprite.Length - 1;
			}
			StartCoroutine(ChangeDownloadChar());
		}
	}

	public void ClickRightAllow()
	{
		if (!m_isAnimation)
		{
			m_charIndex++;
			if (m_charIndex >= m_downloadCharSprite.Length)
			{
				m_charIndex = 0;
			}
			StartCoroutine(ChangeDownloadChar());
		}
	}

	/// <summary>
	/// Clears every sprite reference held by the arrays and images, including this object's own
	/// Image, so none of them stay referenced through this component.
	/// </summary>
	public void ReleaseResource()
	{
		for (int i = 0; i < m_downloadCharSprite.Length; i++)
		{
			m_downloadCharSprite[i] = null;
		}
		for (int j = 0; j < m_downloadNum.Length; j++)
		{
			m_downloadNum[j] = null;
		}
		GetComponent<Image>().sprite = null;
		m_downloadPar100.sprite = null;
		m_downloadPar10.sprite = null;
		m_downloadPar1.sprite = null;
		m_downloadChar.sprite = null;
	}
}
