using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Yes sets the jump state through m_Btn. Both answers then close the dialog itself.
/// </summary>
public class ADVJumpDlg : MonoBehaviour {
	public ADVBtn	m_Btn;

	// Yesボタンの機能
	public void ClickYesBtn()
	{
		// スキップを実行
		m_Btn.ClickJumpBtn();		

		// 各消去
		gameObject.SetActive (false);
	}

	// Noボタンの機能
	public void ClickNoBtn()
	{
		// 各消去
		gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
