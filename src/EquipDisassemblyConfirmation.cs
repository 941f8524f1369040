using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Holds one pair of callbacks at a time; each Show replaces the previous pair.
/// </summary>
public class EquipDisassemblyConfirmation : MonoBehaviour
{
	[SerializeField]
	private GameObject m_mainWindow;

	[SerializeField]
	private Text m_messageText;

	[SerializeField]
	private Text m_subText;

	private Action m_confirmCallback;

	private Action m_cancelCallback;

	/// <summary>
	/// The public display for the modal.
	/// </summary>
	/// <param name="message">The message to display in the modal.</param>
	/// <param name="subMessage">The sub message to display in the modal.</param>
	/// <param name="confirmCallback">The callback for the OnConfirm button.</param>
	/// <param name="cancelCallback">The callback for the OnCancel button.</param>
	public void Show(string message, string subMessage, Action confirmCallback, Action cancelCallback = null)
	{
		this.m_confirmCallback = confirmCallback;
		this.m_cancelCallback = cancelCallback;
		this.m_messageText.text = message;
		this.m_subText.text = subMessage;

		this.OpenWindow();
	}

	/// <summary>
	/// Displays the confirmation modal.
	/// </summary>
	private void OpenWindow()
	{
		this.m_mainWindow.SetActive(true);
	}

	/// <summary>
	/// Closes the modal and clears the callbacks.
	/// </summary>
	private void CloseWindow()
	{
		this.m_mainWindow.SetActive(false);
		this.m_confirmCallback = null;
		this.m_cancelCallback = null;
	}

	/// <summary>
	/// Event handler for the OnConfirm button.
	/// </summary>
	public void OnConfirm()
	{
		// The callback runs before CloseWindow, which then clears both callbacks and hides the
		// window, so callbacks passed to Show from inside this callback are also cleared.
		if (this.m_confirmCallback != null)
		{
			this.m_confirmCallback();
		}
		this.CloseWindow();
	}

	/// <summary>
	/// Event handler for the OnCancel button.
	/// </summary>
	public void OnCancel()
	{
		// The cancel callback is optional; when it is null, cancelling only closes the window.
		if (this.m_cancelCallback != null)
		{
			this.m_cancelCallback();
		}
		this.CloseWindow();
	}
}
