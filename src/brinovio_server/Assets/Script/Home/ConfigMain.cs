/*
 * Sets up the config screen when it starts: a fixed version text, the terms-of-use scroll view
 * moved to its top, and the inquiry dialog initialized; its help button hands off to HomeMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigMain : MonoBehaviour
{
	// Homeのスクリプト
	public HomeMain m_home_main;
	public InquiryDlg m_inquiryDlg;

	// 利用規約を表示するテキスト
	[SerializeField]
	private Text	m_tosText = null;
	// 利用規約を表示するスクロールバー
	[SerializeField]
	private ScrollRect	m_tosScrollRect = null;
	// バージョン表示
	[SerializeField]
	private Text	m_versionLabel = null;

	/// <summary>
	/// 画面起動時に呼ばれます
	/// </summary>
	private void Start()
	{
		m_versionLabel.text = "1.0.3r1109960";

		// 表示位置を先頭に戻しておく
		m_tosScrollRect.verticalNormalizedPosition = 1.0f;

		m_inquiryDlg.Init();
	}

	/// <summary>
	/// ヘルプ画面へ
	/// </summary>
	public void ClickHelpBtn()
	{
		m_home_main.OpenHelpScene();
	}
}
