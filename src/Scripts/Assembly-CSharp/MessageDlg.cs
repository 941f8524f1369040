/*
 * Singleton popup for short messages. The first instance whose Start runs becomes s_instance and
 * hides both panels, and every static method does nothing while s_instance is null. SetMessage and
 * CloseMEssage show and hide the main panel by hand. The ViewMessage coroutines show text, wait
 * for the panel's animation to play through, hide it, and ViewMessage then calls onClosed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageDlg : MonoBehaviour
{
	public GameObject m_messageDlg;

	public Text m_message;

	public GameObject m_messageDebugDlg;

	public Text m_messageDebug;

	public static MessageDlg s_instance = null;

	private void Start()
	{
		// Later instances leave s_instance unchanged and do not hide their own panels.
		if (MessageDlg.s_instance == null)
		{
			MessageDlg.s_instance = this;
			MessageDlg.s_instance.m_messageDlg.SetActive(false);
			// The debug panel is optional here.
			if (MessageDlg.s_instance.m_messageDebugDlg != null)
			{
				MessageDlg.s_instance.m_messageDebugDlg.SetActive(false);
			}
		}
	}

	private void Update()
	{
	}

	public static void SetMessage(string message)
	{
		if (MessageDlg.s_instance == null)
		{
			return;
		}
		MessageDlg.s_instance.m_messageDlg.SetActive(true);
		MessageDlg.s_instance.m_message.text = message;
	}

	public static void CloseMEssage()
	{
		if (MessageDlg.s_instance == null)
		{
			return;
		}
		MessageDlg.s_instance.m_messageDlg.SetActive(false);
	}

	public static IEnumerator ViewMessage(string message, System.Action onClosed = null)
	{
		if (MessageDlg.s_instance == null)
		{
			yield break;
		}
		if (MessageDlg.s_instance.m_messageDlg == null)
		{
			yield break;
		}
		MessageDlg.s_instance.m_messageDlg.SetActive(true);
		MessageDlg.s_instance.m_message.text = message;
		Animator anim = MessageDlg.s_instance.m_messageDlg.GetComponent<Animator>();
		if (anim != null)
		{
			// Waits until the layer 0 state's normalizedTime reaches 1, which means one full
			// play-through. Without an Animator the panel is shown and hidden in the same frame.
			while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
		}
		MessageDlg.s_instance.m_messageDlg.SetActive(false);
		if (onClosed != null)
		{
			// Runs after the panel is hidden and before the final frame yield.
			onClosed();
		}
		yield return null;
		yield break;
	}

	public static IEnumerator ViewMessageDebug(string message)
	{
		if (MessageDlg.s_instance == null)
		{
			yield break;
		}
		MessageDlg.s_instance.m_messageDebugDlg.SetActive(true);
		MessageDlg.s_instance.m_messageDebug.text = message;
		Animator anim = MessageDlg.s_instance.m_messageDebugDlg.GetComponent<Animator>();
		// Same wait as ViewMessage, but on the debug panel's Animator.
		if (anim != null)
		{
			while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
		}
		MessageDlg.s_instance.m_messageDebugDlg.SetActive(false);
		yield return null;
		yield break;
	}
}
