/*
 * Runs the pre-registration check. PreRegistrationCheckProc waits for any running wait screen and
 * asks the server. When the server returns a non-empty value, it opens the dialog and at once
 * requests the reward; otherwise it records that no dialog is needed. PreRegist exposes the
 * resulting state to other code.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class PreRegistrationDlgMng : SceneDataBase
{
	public enum PREREGIST
	{
		CHECKING = 0,
		OPEN     = 1,
		CLOSE	 = 2,	//今回の表示はしない
		NOT_REQUIRED = 3,	//表示する必要がない
	}

	public Button m_allReceiveBtn;
	public GameObject m_PreRegistrationDlg;
	[SerializeField]
	private GameObject m_NewPlayerBonusMng;


	private PREREGIST m_PreRegist;
	public PREREGIST PreRegist{get{ return this.m_PreRegist;}}

	void Start()
	{
		m_PreRegistrationDlg.SetActive( false );
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void Init()
	{

	}

	public void PreRegistrationCheck()
	{
		StartCoroutine( PreRegistrationCheckProc() );
	}

	public void ClickAllReceiveBtn()
	{
		StartCoroutine( AllReceiveDlgWait() );
	}

	public void NewPlayerBonusCheck()
	{
		GlobalData.UserData userData = GlobalData.GetUserData();
		if(userData.tutorial_step != 0 )
		{
			return;
		}

		// Runs only during tutorial step 0, only when NewPlayerBonusCheckedDate is not today, and
		// only while GlobalData.dDate is below 14.
		if( GlobalData.NewPlayerBonusCheckedDate != DateTime.Today && GlobalData.dDate < 14 )
		{
			StartCoroutine( m_NewPlayerBonusMng.GetComponent<NewPlayerBonusMng>().NewPlayerBonusCheck14( GlobalData.dDate ) );
		}
	}

	public IEnumerator AllReceiveDlgWait()
	{
		LoadWaitDlgManager.LoadStart( true, 0.5f );
		IEnumerator resData = ServerData.SendPreRegistrationReward();
		yield return resData;
		// On a server error the coroutine stops through LoadStop and skips LoadEnd.
		if( ErrorDialogManager.IsReturn() )
		{
			LoadStop();
			yield break;
		}
		LoadWaitDlgManager.LoadEnd();
	}


	public IEnumerator PreRegistrationCheckProc()
	{
		// Waits for any running wait screen before starting its own.
		while( LoadWaitDlgManager.IsLoad() )
		{
			yield return null;
		}
		LoadWaitDlgManager.LoadStart( true, 0.5f );
		IEnumerator async = ServerData.PreRegistrationCheck();
		yield return async;
		if( ErrorDialogManager.IsReturn() )
		{
			LoadStop();
			yield break;
		}

		JSONNode PreRegistrationTimeNode = (JSONNode)async.Current;
		string PreRegistrationTime = (string)PreRegistrationTimeNode;

		// A literal "null" string counts as absent, just like null or empty.
		if(PreRegistrationTime == "null" ||
		   PreRegistrationTime == null ||
		   PreRegistrationTime == string.Empty ||
		   string.IsNullOrEmpty(PreRegistrationTime) )
		{
			m_PreRegist = PREREGIST.NOT_REQUIRED;
			m_PreRegistrationDlg.SetActive( false );
		}
		else
		{
			m_PreRegist = PREREGIST.OPEN;
			m_PreRegistrationDlg.SetActive( true );

			// The reward request starts in its own coroutine with its own wait screen while this
			// one continues.
			ClickAllReceiveBtn();
		}
		LoadWaitDlgManager.LoadEnd();
		yield return null;
	}

	public void PreRegistWindowEnd()
	{
		m_PreRegist = PREREGIST.CLOSE;
		m_PreRegistrationDlg.SetActive( false );
	}

	public bool IsOpenNewPlayerBonusDlg()
	{
		bool bRet = false;
		bRet = MenuMain.m_isNewPlayerBonus;
		return bRet;
	}

}
