/*
 * Opens and closes the news dialog. Opening records the time, shows the NewsMng object, and starts
 * both a home banner refresh that does not set the news and a fresh NewsMng load. Closing logs how
 * long the dialog was open, hides the detail panels and the dialog, and sends the "don't view
 * today" request when that box is checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsDlgManager : MonoBehaviour
{
	///////////////////////////////////////////////////////
	/// Variable

	public NewsMng 					m_NewsDlg;						//ニュース　ダイアログ　	NewsObject
	public HomeBannerMng 			m_HomeBanner;					//ホームバナー　			HomeBannerObject
	public Button					m_DontViewTodayButton;			//本日は見ない　ボタン
	/// <summary>
	/// Static, so the checkbox state outlives this dialog instance.
	/// </summary>
	public static bool				DontViewTodayFlag;				//本日は見ない　フラグ
	public static bool				AutoNewsOpen = true;			//オートニュースを開いたか。この変数は、初回のみ立っているフラグ。
	public GameObject				m_DontViewTodayCheck;			//本日は見ない　チェック

	public Image m_Image;

	private float m_timeCheck = 0;

	//////////////////////////////////////////////////////////////////////	
	/// Start
	private void Start()
	{
		Init();
	}

	//---------------------------------------------------------------------
	/// <summary>初期化</summary>
	public void Init()
	{
		m_NewsDlg.gameObject.SetActive(false);

		if(m_Image != null)
		{
			m_Image.enabled = false;
		}
	}
	
	public void SetData(ServerData.BannerData data, Sprite img)
	{
		m_NewsDlg.gameObject.SetActive(true);
		
		if(m_Image != null)
		{
			m_Image.enabled = true;
		}
	}

	//---------------------------------------------------------------------
	/// <summary>ダイアログ表示</summary>
	public void DlgOpen()
	{
		SetOpenTime();
		
		m_NewsDlg.gameObject.SetActive(true);							//ダイアログ　表示
		// Passing false stops HomeBannerLoad from calling NewsSet, since m_NewsDlg.SetData below
		// runs its own load.
		m_HomeBanner.SetData(false);									//ホームバナー　データ　セット
		
		m_NewsDlg.SetData();											//ニュース　データ　セット
		if(m_Image != null)
		{
			m_Image.enabled = true;
		}
		
	}

	public void SetOpenTime()
	{
		m_timeCheck = Time.realtimeSinceStartup;
	}

	//---------------------------------------------------------------------
	/// <summary>ダイアログ非表示</summary>
	public void DlgClose()
	{
		
		// Seconds since SetOpenTime; if SetOpenTime was never called the stamp is 0 and this gives
		// the time since startup.
		EventLog.Log("CloseNewsDialog", new System.Collections.Generic.Dictionary<string,object> { { "OpenTime", Time.realtimeSinceStartup - m_timeCheck } });
		
		m_NewsDlg.m_NewsDetail.SetActive(false);						//バナーニュース詳細　非表示
		m_NewsDlg.m_TextBannerDetail.SetActive(false);
		m_NewsDlg.m_TextDetail.SetActive(false);
		m_NewsDlg.gameObject.SetActive(false);							//ダイアログ　非表示

		if(m_Image != null)
		{
			m_Image.enabled = false;
		}

		// The request is sent on close, not when the box is ticked, so unticking before closing
		// sends nothing.
		if(DontViewTodayFlag){											//本日は見ないフラグが立っている場合、
			StartCoroutine(SetAutoNewsStop());							//オートニュース停止
		}
	}
	
	public System.Collections.IEnumerator SetAutoNewsStop()
	{
		System.Collections.IEnumerator e = ServerData.SetAutoNewsStop();	//オートニュース停止
		yield return e;
	}
	
	public void DontViewTodayCheck()
	{
		// Each press flips the flag and shows or hides the check mark to match.
		DontViewTodayFlag = !DontViewTodayFlag;
		m_DontViewTodayCheck.SetActive (DontViewTodayFlag);
	}
}
