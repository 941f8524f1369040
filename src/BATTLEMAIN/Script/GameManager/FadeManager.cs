/*
 * Screen fade through one UI image, reached by static calls on the single registered instance.
 * FadeIn and FadeOut set IsFading to true at once and start a coroutine. The coroutine changes
 * alpha by the given step each frame and clears the flag when done. Callers poll IsFading to wait
 * for the end.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

namespace Battle.Script.GameManager
{
	public class FadeManager : MonoBehaviour
	{
		//Singleton
		private static FadeManager s_Instance = null;

		[SerializeField] private Image _FadeImg;

		private bool m_IsFading;

		public static bool IsFading
		{
			get
			{
				// Every static member goes through s_Instance, so a FadeManager must be awake
				// before any of them is called.
				return s_Instance.m_IsFading;
			}
		}

		public static void IsDisplay(bool Is)
		{
			s_Instance._FadeImg.enabled = Is;
		}

		public static void FadeIn(float speed)
		{
			// The flag is set before the coroutine starts, so a caller polling IsFading right
			// after this call already sees true.
			s_Instance.m_IsFading = true;
			s_Instance.StartCoroutine(s_Instance.FadeInProcess(speed));
		}

		public static void FadeOut(float speed)
		{
			s_Instance.m_IsFading = true;
			s_Instance.StartCoroutine(s_Instance.FadeOutProcess(speed));
		}

		/// <summary>
		/// Always starts from alpha 0 and shows the image. For example, a speed of 0.05 reaches 1
		/// after about 20 frames. Alpha is then clamped to exactly 1, and the code waits one more
		/// frame before clearing the flag.
		/// </summary>
		private IEnumerator FadeInProcess(float speed)
		{
			Color col = _FadeImg.color;
			col.a = 0f;
			_FadeImg.color = col;
			IsDisplay(true);

			while(col.a < 1f)
			{
				col.a += speed;
				_FadeImg.color = col;
				yield return null;
			}
			col.a = 1f;
			_FadeImg.color = col;
			yield return null;

			m_IsFading = false;
		}

		/// <summary>
		/// Starts from the current alpha, not from 1. At the end it clamps alpha to 0, waits one
		/// frame, clears the flag and hides the image.
		/// </summary>
		private IEnumerator FadeOutProcess(float speed)
		{
			Color col = _FadeImg.color;

			while(col.a > 0f)
			{
				col.a -= speed;
				_FadeImg.color = col;
				yield return null;
			}

			col.a = 0f;
			_FadeImg.color = col;
			yield return null;

			m_IsFading = false;
			IsDisplay(false);
		}

		private void Awake()
		{
			// The first instance becomes the singleton; a later one removes only its own
			// component.
			if (s_Instance == null)
			{
				s_Instance = this;
			}
			else { Destroy(this); }
		}

		void OnDestroy()
		{
			if (s_Instance == this) { s_Instance = null; }
		}
	}
}
