/*
 * Provides one shared confirmation dialog with two panels, a main confirm panel and a check panel,
 * driven through static methods that act on the single instance registered in Start. The text-only
 * openers reset the IsCancel and IsComplete flags; the caller then polls those flags and calls the
 * matching Close method. The callback openers store actions instead, which the button handlers run
 * before clearing them and hiding both panels. If no instance exists, the callback openers run the
 * cancel or check callback at once, so callers never wait on a dialog that cannot appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirmationDlg : MonoBehaviour {
	/// <summary>
	/// The first instance to run Start is kept and later ones do not replace it. Before that, every
	/// static method returns without showing anything.
	/// </summary>
	public static PurchaseConfirmationDlg s_instance = null;

	// 確認ダイアログ
	public Text m_confirmationText;
	public Text m_confirmationCheckText;
	/// <summary>
	/// Set by the button handlers and cleared by Init, the openers and the Close methods, so a
	/// caller polling them sees only a click made since the last open.
	/// </summary>
	public static bool IsCancel = false;
	public static bool IsComplete = false;

	private System.Action m_confirmCallback = null;
	private System.Action m_cancelCallback = null;

	public GameObject m_dlgObj;
	public GameObject m_checkDlgObj;

	void Start () {
		if (s_instance == null) {
			s_instance = this;
		}
	}

	void Update () {
		
	}

	public static void Init() {
		if (s_instance != null) {
			s_instance.m_dlgObj.SetActive (false);
			s_instance.m_checkDlgObj.SetActive (false);
			IsCancel = false;
			IsComplete = false;
		}
	}

	public static void OpenConfirmationDlg(string text) {
		if (s_instance != null) {
			s_instance.m_confirmationText.text = text;
			s_instance.m_dlgObj.SetActive (true);
			IsCancel = false;
			IsComplete = false;
		}
	}

	public static void OpenConfirmationDlg (string message, System.Action confirmCallback, System.Action cancelCallback = null)
	{
		// With no dialog to show, the request counts as cancelled: cancelCallback runs and
		// confirmCallback never does.
		if (s_instance == null)
		{
			if( cancelCallback != null) cancelCallback();
			return;
		}

		s_instance.m_confirmCallback = confirmCallback;
		s_instance.m_cancelCallback = cancelCallback;
		s_instance.m_confirmationText.text = message;
		s_instance.m_dlgObj.SetActive (true);
	}

	public static void CloseConfirmationDlg() {
		if (s_instance != null) {
			s_instance.m_dlgObj.SetActive (false);
			IsCancel = false;
			IsComplete = false;
		}
	}

	public static void OpenConfirmationCheckDlg(string text) {
		if (s_instance != null) {
			s_instance.m_confirmationCheckText.text = text;
			s_instance.m_checkDlgObj.SetActive (true);
			IsCancel = false;
			IsComplete = false;
		}
	}

	/// <summary>
	/// The callback goes into the cancel slot, so the cancel button runs it. The complete button
	/// still closes the dialog, but runs nothing unless a confirm callback is also stored.
	/// </summary>
	public static void OpenConfirmationCheckDlg (string message, System.Action callback)
	{
		if (s_instance == null)
		{
			if( callback != null) callback();
			return;
		}

		s_instance.m_cancelCallback = callback;
		s_instance.m_confirmationCheckText.text = message;
		s_instance.m_checkDlgObj.SetActive (true);
	}

	public static void CloseConfirmationCheckDlg() {
		if (s_instance != null) {
			s_instance.m_checkDlgObj.SetActive (false);
			IsCancel = false;
			IsComplete = false;
		}
	}

	/// <summary>
	/// 確認ダイアログ、キャンセルボタンクリック.
	/// </summary>
	public void ClickCancelBtn()
	{
		IsCancel = true;
		IsComplete = false;
		// The click closes the dialog only when a callback is stored. After a text-only open, the
		// flags stay set and the panel stays up until the caller closes it.
		if (m_confirmCallback != null || m_cancelCallback != null)
		{
			if (m_cancelCallback != null) m_cancelCallback();
			Close();
		}
	}

	/// <summary>
	/// 確認ダイアログ、決定ボタンクリック.
	/// </summary>
	public void ClickCompleteBtn()
	{
		IsComplete = true;
		IsCancel = false;
		if (m_confirmCallback != null || m_cancelCallback != null)
		{
			if (m_confirmCallback != null) m_confirmCallback();
			Close();
		}
	}

	/// <summary>
	/// Clears both callbacks so the next open cannot fire stale actions, then hides whichever
	/// panels are active.
	/// </summary>
	private void Close()
	{
		m_confirmCallback = null;
		m_cancelCallback = null;

		if (m_dlgObj.activeSelf) {
			m_dlgObj.SetActive (false);
		}
		
		if (m_checkDlgObj.activeSelf) {
			m_checkDlgObj.SetActive (false);
		}
	}
}
