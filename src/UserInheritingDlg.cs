/*
 * Collects a user ID and an inheriting code, enabling the inherit button only while both are
 * non-empty. On click, it asks the server for the stored ID and code, compares each with the typed
 * value as ulong, and shows an error for the first mismatch. When both match,
 * TitleMain.InheritingUser runs with the typed strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// ユーザー引継ぎダイアログ
/// </summary>
public class UserInheritingDlg : MonoBehaviour {

	public TitleMain	m_titleMain;
	public Button		m_inheritingBtn;		// 引継ぎボタン
	public InputField	m_userIdField;			// ID入力フィールド
	public InputField	m_inheritingCodeField;	// 引継ぎコードフィールド
	public GameObject	m_ErrorDlg;				// エラー表示ダイアログ
	public Text			m_ErrorDlgText;			// エラー内容表示テキスト
    /// <summary>
    /// Mirrors of the two input fields, updated by the field callbacks and used for the server
    /// check and the inherit call.
    /// </summary>
    string m_userId;
    string m_inheritingCode;

	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	}

	/// <summary>
	/// 引継ぎダイアログを開いたときに初期化する
	/// </summary>
	public void OpenInheritingDlg() {
		m_userId = string.Empty;
		m_inheritingCode = string.Empty;
		m_userIdField.text = string.Empty;
		m_inheritingCodeField.text = string.Empty;
		m_inheritingBtn.interactable = false;
	}

	/// <summary>
	/// User ID入力処理
	/// </summary>
	public void InputUserId() {
		m_userId = m_userIdField.text;
		// Both values must be non-empty; they are not checked to be numeric until the server
		// comparison.
		m_inheritingBtn.interactable = m_userId != string.Empty && m_inheritingCode != string.Empty;
	}

	/// <summary>
	/// 引継ぎコード入力処理
	/// </summary>
	public void InputInheritingCode() {
		m_inheritingCode = m_inheritingCodeField.text;
		m_inheritingBtn.interactable = m_userId != string.Empty && m_inheritingCode != string.Empty;
    }

	/// <summary>
	/// 引継きボタン押下処理
	/// </summary>
	public void ClickInheritingBtn() {
        if (m_userId != string.Empty && m_inheritingCode != string.Empty) {
            StartCoroutine(UserID_InheritingCodeCheck());
        }
    }

	/// <summary>
	/// 引き継ぎ実行処理
	/// </summary>
	private IEnumerator InheritingUser() {
		yield return m_titleMain.InheritingUser(m_userId, m_inheritingCode);
		// Re-enabled after the inherit coroutine returns, which on failure lets the user try
		// again.
		m_inheritingBtn.interactable = true;
	}

	/// <summary>
    /// IDと引継ぎコードの照合処理
    /// </summary>
	private IEnumerator UserID_InheritingCodeCheck() {
        ulong a_UserId = 0;
        ulong a_InheritingCode = 0;
        ulong a_InputUserId, a_InputInheritingCode;

        // If the error dialog manager reports a return, the check stops without any message of its
        // own.
        IEnumerator async = ServerData.UserID_InheritingCodeCheck(m_userId, m_inheritingCode);
        yield return async;
        if (ErrorDialogManager.IsReturn()){
            yield break;
        }

        JSONNode node = (JSONNode)async.Current;
        // With a null or empty response, both stored values stay 0 for the comparison below.
        if (node != null && node.Count > 0) {
            a_UserId = node["player_id"].AsULong;
            a_InheritingCode = node["inheriting_code"].AsULong;
        }

		// The user ID is checked before the code, so only one error is shown at a time; for
		// example, typing "123" when the server sent player_id 124 gives the user-ID error.
		if(!ulong.TryParse(m_userId, out a_InputUserId) || a_UserId != a_InputUserId) {
			m_ErrorDlgText.text = "ユーザーIDが間違っています。\n\n正しいユーザーIDを入力してください。";
			m_ErrorDlg.SetActive(true);
		}else if(!ulong.TryParse(m_inheritingCode, out a_InputInheritingCode) || a_InheritingCode != a_InputInheritingCode) {
			m_ErrorDlgText.text = "引継ぎコードが間違っています。\n\n正しい引継ぎコードを入力してください。";
			m_ErrorDlg.SetActive(true);
		}else {
			// Disabled while inheriting runs, which prevents a second submission.
			m_inheritingBtn.interactable = false;
			StartCoroutine(InheritingUser());
		}

	}

	/// <summary>
	/// エラー表示ダイアログを閉じる
	/// </summary>
	public void ErrorDlgClose() {
		m_ErrorDlg.SetActive(false);
    }
}
