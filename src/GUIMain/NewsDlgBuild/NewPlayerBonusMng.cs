/*
 * Runs the daily new-player bonus. While the day counter is under 14, NewPlayerBonusCheck14 asks
 * the server for the last receipt. If that receipt was on an earlier calendar day, it opens the
 * bonus dialog, plays the Spine stamp and character animations and sends the claim for the next
 * day. Otherwise, and again when the dialog is closed, it records today as checked and may open
 * the news dialog. The news dialog opens automatically only when GlobalData.AutoNewsOpen is set
 * and tutorial_step is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using SimpleJSON;

public class NewPlayerBonusMng : SceneDataBase
{
	[SerializeField]
	private HomeData m_homeData;

	[SerializeField]
	private GameObject m_menu;
	[SerializeField]
	private GameObject m_NewPlayerBonusDlg;

	[SerializeField]
	private SkeletonAnimation m_yamato_login;
	[SerializeField]
	private SkeletonAnimation m_Sinrogubo;

	[SerializeField]
	private NewsDlgManager m_NewsDlgMng;

	private SkeletonAnimation _Yamato;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void Init()
	{

	}

	public void CloseNewPlayerBonusCanvas()
	{
		MenuMain.m_isNewPlayerBonus = false;
		m_NewPlayerBonusDlg.SetActive(false);
		GlobalData.NewPlayerBonusCheckedDate = System.DateTime.Today;
		GlobalData.UserData userData = GlobalData.GetUserData();

		if (GlobalData.AutoNewsOpen && userData.tutorial_step == 0)
		{
			OpenNewsDlg();
		}
	}

	public IEnumerator SendNewPlayerBonus(int dDate)
	{
		IEnumerator async = ServerData.SendNewPlayerBonus(dDate);
		yield return async;
		if (ErrorDialogManager.IsReturn())
		{
			LoadStop();
			yield break;
		}
	}

	public IEnumerator NewPlayerBonusCheck14(int dDate)
	{
		if (dDate < 14)
		{
			Coroutine CheckCoroutine = StartCoroutine(NewPlayerBonusCheckDoubleGet(dDate));
			yield return CheckCoroutine;
		}
		else
		{
			GlobalData.NewPlayerBonusCheckedDate = System.DateTime.Today;
			GlobalData.UserData userData = GlobalData.GetUserData();
			if (GlobalData.AutoNewsOpen && userData.tutorial_step == 0)
			{
				OpenNewsDlg();
			}
		}
	}

	public IEnumerator NewPlayerBonusCheckDoubleGet(int ddDate)
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		IEnumerator async = ServerData.NewPlayerBonusCheckDoubleGet();
		yield return async;

		if (ErrorDialogManager.IsReturn())
		{
			LoadStop();
			yield break;
		}
		LoadWaitDlgManager.LoadEnd();
		JSONNode node = (JSONNode)async.Current;

		// Both values come from the response, not from the ddDate argument. An empty, missing or
		// literal "null" receive time ends the coroutine without marking the day checked or
		// opening news.
		string ReceiveTimeStr = (string)node["ReceiveTime"];
		int dDate = node["dDate"].AsInt;
		if (ReceiveTimeStr == "null" || ReceiveTimeStr == null || ReceiveTimeStr == string.Empty || string.IsNullOrEmpty(ReceiveTimeStr))
		{
			yield break;
		}
		else
		{
			System.DateTime ReceiveTime = System.DateTime.ParseExact(ReceiveTimeStr, "yyyy-MM-dd HH:mm:ss", null);
			// Counts whole calendar days between the local date and the receive date: a receipt
			// yesterday gives 1 and shows the dialog, one earlier today gives 0.
			int SameDate = (int)(System.DateTime.Now.Date - ReceiveTime.Date).TotalDays;
			if (SameDate > 0 && dDate < 14)
			{
				MenuMain.m_isNewPlayerBonus = true;
				m_NewPlayerBonusDlg.SetActive(true);
				_Yamato = m_yamato_login.GetComponent<SkeletonAnimation>();

				// Animation names are built from the next day number padded to two digits, so
				// dDate 2 plays in03 and later get03.
				m_Sinrogubo.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "in" + (dDate + 1).ToString("D2"), false);

				_Yamato.state.SetAnimation(0, "in_face08", false);
				
				yield return new WaitForSeconds(1f);
				_Yamato.state.SetAnimation(0, "roop_face01", true);
				yield return new WaitForSeconds(1f);
				m_Sinrogubo.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "get" + (dDate + 1).ToString("D2"), false);

				yield return new WaitForSeconds(1f);
				// After a skin switch, resetting slots to the setup pose makes the new skin's
				// attachments take effect.
				_Yamato.skeleton.SetSkin("face03");
				_Yamato.skeleton.SetSlotsToSetupPose();
				
				_Yamato.state.SetAnimation(0, "roop_face03", true);

				StartCoroutine(SendNewPlayerBonus(dDate + 1));

			}
			else
			{
				GlobalData.dDate = dDate;
				GlobalData.NewPlayerBonusCheckedDate = System.DateTime.Today;
				GlobalData.UserData userData = GlobalData.GetUserData();
				if (GlobalData.AutoNewsOpen && userData.tutorial_step == 0)
				{
					OpenNewsDlg();
				}

			}
		}
	}
	public void OpenNewsDlg()
	{
		m_NewsDlgMng.DlgOpen();
		// 自動モードから開始されたときだけダイアログ一番下のボタンにテキストを
		m_NewsDlgMng.m_DontViewTodayButton.gameObject.SetActive(GlobalData.AutoNewsOpen);
		// Clearing the flag makes any later opening count as manual.
		GlobalData.AutoNewsOpen = false;
	}



}
