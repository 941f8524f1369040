/*
 * Drives the gacha result panel, which has two modes. SetData shows the units just pulled,
 * flagging new ones. SetKeepData shows the units held in a keep slot, together with the credit
 * cost to exchange them. Both modes reuse the same child icons under m_iconParent, hiding all of
 * them first and then enabling one per entry. ClickKeepEnterBtn runs SendKeepChange, which checks
 * unit capacity and money, confirms through m_gachaDlgMng, and sends the exchange. It then updates
 * GachaMng's page state and button interactivity before returning through GachaMain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GachaResultMng : MonoBehaviour
{
	public GachaData m_gachaData;
	public GachaMain m_gachaMain;
	public GachaMng m_gachaMng;
	public GachaDlgMng m_gachaDlgMng;

	public GameObject m_iconParent;
	public GameObject m_keepObj;

	/// <summary>
	/// Set only by SetKeepData and sent with the exchange request, so SetKeepData must run before
	/// the keep button is confirmed.
	/// </summary>
	private uint	m_keepGachaId;
	public int m_keepChangeCredit;
	

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Init()
	{
		for(int i = 0;i < m_iconParent.transform.childCount;i++)
		{
			m_iconParent.transform.GetChild(i).GetComponent<UnitIcon>().Init();
			m_iconParent.transform.GetChild(i).gameObject.SetActive(false);
		}

		m_keepObj.SetActive(false);
	}

	public void SetData()
	{
		m_keepObj.SetActive(false);
		// Icons left on from an earlier call are hidden first, so fewer results than icons leaves
		// the extras off.
		for(int i = 0;i < m_iconParent.transform.childCount;i++)
		{
			m_iconParent.transform.GetChild(i).gameObject.SetActive(false);
		}

		if(m_gachaData.m_gachaUnitData != null)
		{
			// Entry i goes to child i, so m_iconParent needs at least as many children as there
			// are result entries.
			for(int i = 0;i < m_gachaData.m_gachaUnitData.Length;i++)
			{
				uint unit_id = m_gachaData.m_gachaUnitData[i].unit_data.card_id;
				uint rare = m_gachaData.m_gachaUnitData[i].unit_data.rare;
				bool is_new = false;

				if (m_gachaData.m_gachaNewGetData != null)
				{
					for (int j = 0; j < m_gachaData.m_gachaNewGetData.Length; j++)
					{
						// A unit counts as new only when both id and rarity match an entry in the
						// new-get list; the same card at another rarity is not flagged.
						if (m_gachaData.m_gachaNewGetData[j].id == unit_id
							&& m_gachaData.m_gachaNewGetData[j].rare == rare)
						{
							is_new = true;
							break;
						}
					}
				}

				m_iconParent.transform.GetChild(i).GetComponent<UnitIcon>().SetData(m_gachaData.m_gachaUnitData[i].unit_data, UnitIcon.INFO_TYPE.NORMAL, true, is_new, false);
				
				m_iconParent.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}

	public void SetKeepData(int keepCredit,uint gachaId)
	{
		m_keepGachaId = gachaId;

		m_keepChangeCredit = keepCredit;
		
		m_keepObj.SetActive(true);

		for(int i = 0;i < m_iconParent.transform.childCount;i++)
		{
			m_iconParent.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		if(m_gachaData.m_gachaKeepUnitData != null)
		{
			for(int i = 0;i < m_gachaData.m_gachaKeepUnitData.Length;i++)
			{
				m_iconParent.transform.GetChild(i).GetComponent<UnitIcon>().SetKeepUnitData(m_gachaData.m_gachaKeepUnitData[i]);
				

				m_iconParent.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
	
	public void ClickKeepBtn()
	{
		m_gachaMain.ClickReturnBtn();
	}

	public void ClickKeepEnterBtn()
	{
		StartCoroutine(SendKeepChange());
	}

	public IEnumerator SendKeepChange()
	{
		// Needs room for 10 more units: with a max of 100 and 91 held, 91 + 10 = 101 > 100, so the
		// exchange is refused.
		if(GlobalData.GetUserUnitMax() < (GlobalData.GetUserUnitCount() + 10))
		{
			ConfirmationDlg.OpenConfirmationCheckDlg("ユニット所持枠が足りません。");

			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}

			ConfirmationDlg.CloseConfirmationCheckDlg();
		}
		else if(m_keepChangeCredit > GlobalData.GetUserData().money)
		{
			ConfirmationDlg.OpenConfirmationDlg("有償萌えコインが不足しています。\n購入しますか？");
		
			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}

			if(ConfirmationDlg.IsComplete)
			{
				ConfirmationDlg.CloseConfirmationDlg();

				LoadWaitDlgManager.LoadStart(true, 0.5f);
				// After the purchase is accepted, the shop does not open until any server access
				// in progress has finished.
				while(ServerData.ServerAccess)
				{
					yield return null;
				}
				LoadWaitDlgManager.LoadEnd();

				EventLog.Log("OpenMoeCoinShop", new Dictionary<string, object>
				{
					{ "From", "GachaResult" },
				});

				IAPButtonManager.OpenPurchaseDlg();
			}
			else
			{
				ConfirmationDlg.CloseConfirmationDlg();
			}
		}
		else
		{
			m_gachaDlgMng.OpenKeepDlg((uint)m_keepChangeCredit);
	
			// Waits one frame so the dialog manager can enter its wait state before IsDlgCtlWait
			// is polled.
			yield return null;
		
			while(m_gachaDlgMng.IsDlgCtlWait)
			{
				yield return null;
			}

			// Leaving the dialog without confirming ends the coroutine with nothing sent and the
			// panel still shown.
			if(!m_gachaDlgMng.IsGacha)
			{
				yield break;
			}
			
			m_gachaDlgMng.CloseDlg();

			LoadWaitDlgManager.LoadStart(true, 0.5f);
			
			yield return m_gachaData.SendKeepChangeData((uint)m_keepChangeCredit,m_keepGachaId);
			
			LoadWaitDlgManager.LoadEnd();
			
			// Marks the current gacha page as completed with no keep pending, matching the local
			// data to the exchange just sent.
			m_gachaMng.m_gachaData.m_gachaDataGroup.gacha_data[m_gachaMng.m_pageIndex].complete = 1;
			m_gachaMng.m_gachaData.m_gachaDataGroup.gacha_data[m_gachaMng.m_pageIndex].keep = 0;
			m_gachaMng.m_keepGachaBtn.interactable = false;
			m_gachaMng.m_keepCheckBtn.interactable = false;
			m_gachaMng.m_keepResetBtn.interactable = true;
			
			
			m_gachaMain.ClickReturnBtn();
		}


		yield break;
	}
}
