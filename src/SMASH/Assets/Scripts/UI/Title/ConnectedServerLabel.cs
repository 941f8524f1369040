/*
 * Shows the connected server's name on a label that slides from its scene position to anchored
 * position zero, then slides back when the title screen ends; on the live server the object
 * destroys itself instead.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ConnectedServerLabel : MonoBehaviour
{
	/// <summary>
	/// サーバー表示トランス
	/// </summary>
	[SerializeField]
	RectTransform m_labelTrans;
	/// <summary>
	/// サーバー表示ラベル
	/// </summary>
	[SerializeField]
	Text m_label;

	Vector2 m_origin;

	private IEnumerator m_animation;

	private float m_animTime = .5f;

	private IEnumerator   Start()
	{
		// If we're on the live server, destroy the game object
		if (ServerData.ServerCall.IsLiveServer)
		{
			Destroy( gameObject );
			yield break;
		}

		m_label.text = ServerData.ServerCall.ServerName;
		m_origin = m_labelTrans.anchoredPosition;

		m_animation = Animate(m_origin, Vector2.zero);

		TitleMain.OnTitleScreenEnd += Close;

		yield return m_animation;
	}

	void    Close()
	{
		StartCoroutine(AnimateClose());
	}

	IEnumerator     AnimateClose()
	{
		// Waits for any slide-in still running, because Animate clears m_animation only when it
		// finishes, so the two slides never move the label at once.
		while (m_animation != null)
		{
			yield return null;
		}

		yield return Animate(Vector2.zero, m_origin);
	}

	IEnumerator     Animate(Vector2 origin, Vector2 target)
	{
		float timer = 0.0f;

		while (timer < m_animTime)
		{
			timer += Time.deltaTime;
			m_labelTrans.anchoredPosition = Vector2.Lerp(origin, target, timer / m_animTime);
			yield return null;
		}

		m_labelTrans.anchoredPosition = target;
		m_animation = null;
		yield break;
	}
}
