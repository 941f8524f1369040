/*
 * Builds the player's competition record panel. Start calls Init. Init loads the home unit's
 * standing image, clears old record rows and starts GetInterpersonalRecord. That coroutine fetches
 * versus data from the server, turns the point total into a rank title and icon, and passes the
 * result to SetData. SetData creates one row from the m_InterpersonalRecord prefab.
 * MilitaryHistoryBtnClick hides this panel and shows the military history panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CompetitionRecord : BaseMain
{

	public CollectionData m_collectionData;
	public CollectionMain m_collectionMain;

	public GameObject m_MilitaryHistory;

	[SerializeField]
	public StandCharacter m_standCharMng;
	
	/// <summary>
	/// Indexed by the emblem number that GetInterpersonalRecord computes, which runs from 1 to 16,
	/// so entry 0 is never shown.
	/// </summary>
	public List<string> EM_EMBLEM_LIST = new List<string>(){{ "null" },
															{ "新兵" },
															{ "二等兵" },
															{ "一等兵" },
															{ "上等兵" },
															{ "伍長" },
															{ "軍曹" },
															{ "曹長" },
															{ "少尉" },
															{ "中尉" },
															{ "大尉" },
															{ "少佐" },
															{ "中佐" },
															{ "大佐" },
															{ "少将" },
															{ "中将" },
															{ "大将" },
															{ "特佐" }};

	public GameObject m_InterpersonalRecord;
	public GameObject m_InterpersonalRecordParent;
	
	public class InterpersonalRecord
	{
		public Sprite EmblemIcon;
		public string Emblem;
		public uint Rank;
		public uint WinPoint;
		public uint AttackCount;
		public uint WinCount;
		public uint WinConsecutive;
	}
	
	// Use this for initialization
	void Start ()
	{
		// 初期化
		Init();
		OpenCompetitionRecordMenu();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// The coroutines start only while the object is active in the hierarchy, since Unity cannot
	/// run coroutines on an inactive object. The loading overlay is closed at the end of
	/// GetInterpersonalRecord.
	/// </summary>
	public void Init(){
		LoadWaitDlgManager.LoadStart(true);
		if(gameObject.activeInHierarchy)
        {
            GlobalData.UserData user = GlobalData.GetUserData();
            GlobalData.UnitData unit = GlobalData.GetUserHomeUnit();
            if(unit != null)
            {
                StartCoroutine( m_standCharMng.StartLoadData(unit.stand_img, 0, GlobalData.GetCostumeStandImageName(unit.equip_pcostume_id)) );
            }
            
			ClearRecordData();
			StartCoroutine(GetInterpersonalRecord());
		}
	}
	
	public System.Collections.IEnumerator GetInterpersonalRecord(){
		
		GlobalData.UserData UserData = GlobalData.GetUserData();
		
		InterpersonalRecord InterpersonalRecordData = new InterpersonalRecord();

		var dlg = ServerData.GetVsData();
		yield return dlg;
		
		// Stops here when an error dialog reports a return, so no row is built.
		if(ErrorDialogManager.IsReturn()) yield break;
		
		if( dlg.Current is ServerData.VsData)
		{
			ServerData.VsData vs = (ServerData.VsData)dlg.Current;
			int Emblem = 0;
			// Point bands map to an emblem number. For example, 4500 points is below 5000 and so
			// gives 7, which selects "曹長" and emblem sprite 7. Any total of 22000 or more gives
			// 16.
			if(vs.vs_point < 500){
				Emblem = 1;
			}else if(vs.vs_point < 1000){
				Emblem = 2;
			}else if(vs.vs_point < 1500){
				Emblem = 3;
			}else if(vs.vs_point < 2000){
				Emblem = 4;
			}else if(vs.vs_point < 3000){
				Emblem = 5;
			}else if(vs.vs_point < 4000){
				Emblem = 6;
			}else if(vs.vs_point < 5000){
				Emblem = 7;
			}else if(vs.vs_point < 6500){
				Emblem = 8;
			}else if(vs.vs_point < 8000){
				Emblem = 9;
			}else if(vs.vs_point < 10000){
				Emblem = 10;
			}else if(vs.vs_point < 12000){
				Emblem = 11;
			}else if(vs.vs_point < 14000){
				Emblem = 12;
			}else if(vs.vs_point < 16500){
				Emblem = 13;
			}else if(vs.vs_point < 19000){
				Emblem = 14;
			}else if(vs.vs_point < 22000){
				Emblem = 15;
			}else{
				Emblem = 16;
			}
			InterpersonalRecordData.EmblemIcon = m_collectionData.GetEmblemSprite((uint)Emblem);
			InterpersonalRecordData.Emblem = EM_EMBLEM_LIST[Emblem];
			InterpersonalRecordData.Rank = vs.vs_lanking;
			InterpersonalRecordData.WinPoint = vs.vs_point;
			// The battle count is wins plus losses.
			InterpersonalRecordData.AttackCount = vs.win_count + vs.lose_count;
			InterpersonalRecordData.WinCount = vs.win_count;
			InterpersonalRecordData.WinConsecutive = vs.winning_count;
			
			SetData(InterpersonalRecordData);
			
			LoadWaitDlgManager.LoadEnd();
		}else yield break;
	}

	public void ClearRecordData(){
		// Destroy takes effect at the end of the frame, so childCount stays the same during this
		// loop and every old row is removed.
		for(int i = 0; i < m_InterpersonalRecordParent.transform.childCount; i++)
		{
			Destroy(m_InterpersonalRecordParent.transform.GetChild(i).gameObject);
		}
	}
	
	public void SetData(InterpersonalRecord RecordData){
		GameObject instance = GameObject.Instantiate( m_InterpersonalRecord ) as GameObject;
		instance.FindGameObject("EmblemIcon").GetComponent<UnityEngine.UI.Image>().sprite = RecordData.EmblemIcon;
		instance.FindGameObject("Emblem").GetComponent<UnityEngine.UI.Text>().text = RecordData.Emblem;
		// A rank of 0 is shown as "ランク外" (outside the ranking) instead of "0位".
		if(RecordData.Rank > 0){
			instance.FindGameObject("Rank").GetComponent<UnityEngine.UI.Text>().text = RecordData.Rank.ToString() + "位";
		}else{
			instance.FindGameObject("Rank").GetComponent<UnityEngine.UI.Text>().text = "ランク外";
		}
		instance.FindGameObject("WinPoint").GetComponent<UnityEngine.UI.Text>().text = RecordData.WinPoint.ToString() + "pt";
		if(RecordData.AttackCount != 0){
			// The win rate is rounded to the nearest percent by adding 0.5 before truncating: 7
			// wins in 9 battles gives 77.78, then 78.28, then 78%. With no battles, the else
			// branch shows 0% and avoids dividing by zero.
			instance.FindGameObject("WinRate").GetComponent<UnityEngine.UI.Text>().text = RecordData.AttackCount.ToString() + "戦 " + RecordData.WinCount.ToString() + "勝 (" + ((int)(((float)RecordData.WinCount / (float)RecordData.AttackCount * 100) + 0.5f)).ToString() + "%)";
		}else{
			instance.FindGameObject("WinRate").GetComponent<UnityEngine.UI.Text>().text = RecordData.AttackCount.ToString() + "戦 " + RecordData.WinCount.ToString() + "勝 (" + 0.ToString() + "%)";
		}
		instance.FindGameObject("WinConsecutive").GetComponent<UnityEngine.UI.Text>().text = RecordData.WinConsecutive.ToString() + "連勝中";
		instance.SetParent( m_InterpersonalRecordParent, false );
	}
	
	public void OpenCompetitionRecordMenu(){}
	
	public void CloseCompetitionRecordMenu(){}


	public void MilitaryHistoryBtnClick()
	{
		this.gameObject.SetActive(false);
		m_MilitaryHistory.SetActive(true);
	}
}
