/*
 * Opens the news dialog straight to one banner's detail when a home banner is clicked. The banner
 * id is parsed as an integer from the given Text's contents and is also sent to the event log.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeBannerButtonMng : MonoBehaviour
{
	public NewsDlgManager m_NewsDlgMng;

	private void Start()
	{

	}

	private void Update()
	{

	}

	public void HomeBannerClick(Text BannerNewsid)
	{
		const string eventName = "OpenNewsDialogSpecific";
		var eventParams = new System.Collections.Generic.Dictionary<string, object>
		{
			{ "BannerId", System.Int32.Parse(BannerNewsid.text) },
		};
		EventLog.Log(eventName, eventParams);

		// As in OpenNewsDlg, the hide-today button is shown only for an automatic opening, and the
		// flag is then cleared.
		m_NewsDlgMng.m_DontViewTodayButton.gameObject.SetActive(GlobalData.AutoNewsOpen);
		GlobalData.AutoNewsOpen = false;

		m_NewsDlgMng.m_NewsDlg.gameObject.FindGameObject("TextTitleList1", false).SetActive(false);
		m_NewsDlgMng.m_NewsDlg.gameObject.FindGameObject("TextTitleList2", false).SetActive(true);
		m_NewsDlgMng.m_NewsDlg.gameObject.SetActive(true);
		m_NewsDlgMng.SetOpenTime();
		m_NewsDlgMng.m_NewsDlg.BannerChange(System.Int32.Parse(BannerNewsid.text));
		m_NewsDlgMng.m_NewsDlg.NewsDetailClick();
	}


}
