using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestStartMng : MonoBehaviour
{
	public GameObject		m_titleObj;
	public QuestMain		m_questMain;
	public QuestData		m_questData;
	public GameObject		m_formationMng;
	public GameObject		m_unitSelectMng;
	public GameObject		m_exChangeObj;
	public Button			m_questStartBtn;
	public Button			m_strategyTicketYesBtn;
	public Button			m_strategyCoinYesBtn;
	public Button			m_friendBtn;
	public Button			m_resetBtn;
	public Text				m_exampleText;
	private ServerData.QuestMapData		m_mapData;
	private GlobalData.FriendData[]		m_friendData;

	public FormationSlotGroup	m_formationSlotGroup;
	public const string			CHANGE_SLOT_SEL_STRING = "変更したいユニットを選択してください。";
	public const string			CHANGE_FRIEND_SLOT_SEL_STRING = "戦友ユニットに変更したいユニットを選択してください。";

	public Button			m_strategyBtn;
	public Image			m_strategyTicketImage;
	public DisplayNumbers2D	m_starategyTicketNum;
	public GameObject		m_useStrategyTicketConfirmationDlg;
	public Image			m_useStrategyTicketConfirmationIcon;
	public Text				m_useStrategyTicketConfirmationPrevNum;
	public Text				m_useStrategyTicketConfirmationNextNum;
	public GameObject		m_strategyCoinDlg;
	public Text				m_strategyCoinTotalPrev;
	public Text				m_strategyCoinTotalNext;
	public Text				m_strategyCoinPrev;
	public Text				m_strategyCoinNext;
	public Text				m_strategyFreeCoinPrev;
	public Text				m_strategyFreeCoinNext;

	private bool							m_isChancelChangeUnit;
	private const string					SORT_KEY_NAME	= "SortStateQuest";
	private const string					ORDER_KEY_NAME	= "isAscendingOrderQuest";
	private const string					FILTER_KEY_NAME	= "FilterStateQuest";
	private const int						STRATEGY_GOIN	= 3;
	private const int						SELECT_MEMBER_NONE	= 268435455;
	private const int						BATTLE_TICKET_ITEM_ID	= 68;
	private int								m_selectMember = SELECT_MEMBER_NONE;

	void Start ()
	{
		m_friendData = new GlobalData.FriendData[5];
		CheckMember();
	}
	
	void Update ()
	{
		if (m_formationSlotGroup.m_isSlotSelected) {
			m_formationSlotGroup.m_isSlotSelected = false;

			if (m_questMain.IsFriendSlotSel()) {
				ResetSelFriend();

				m_questMain.ClickFriendSlot();
				m_friendBtn.interactable = true;
				m_resetBtn.interactable = true;
			}
			else {
				List<GlobalData.UnitData>			unitData = GlobalData.GetUnitListData();
				List<GlobalData.UserFormationData>	formationData = null;

				formationData = GlobalData.GetUserFormationData();
				MemberChange(m_formationSlotGroup.m_memberIndex);
			}
		}
		if (m_formationSlotGroup.IsChangeTeam) {
			m_formationSlotGroup.IsChangeTeam = false;

			if ((-1 != m_formationSlotGroup.SelSlotNo) && (false == m_isChancelChangeUnit)) {
				if (null != m_friendData[m_formationSlotGroup.SelSlotNo].unit) {
					ResetSelFriend();
				}
			}
			m_isChancelChangeUnit = false;
			CheckMember();
		}
		
		PlayerControlWait();
	}

	void OnDestroy()
	{
		PlayerPrefs.SetInt(SORT_KEY_NAME, (int)UnitListSortFilterDlgManager.SortState);
		PlayerPrefs.Save();
		PlayerPrefs.SetInt(ORDER_KEY_NAME, UnitListSortFilterDlgManager.s_isAscendingOrder ? 1 : 0);
		PlayerPrefs.Save();
		UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
	}

	public void Init()
	{
		if (PlayerPrefs.HasKey(ORDER_KEY_NAME) == false) {
			UnitListSortFilterDlgManager.s_isAscendingOrder = false;
			PlayerPrefs.SetInt(ORDER_KEY_NAME, 0);
			PlayerPrefs.Save();
		}
		else {
			UnitListSortFilterDlgManager.s_isAscendingOrder = (PlayerPrefs.GetInt(ORDER_KEY_NAME) == 1);
		}

		ResetSelFriend();
		m_formationSlotGroup.Init(false, false);
		ChangeUnderExample(false);
		m_selectMember = SELECT_MEMBER_NONE;
		
		if (PlayerPrefs.HasKey(SORT_KEY_NAME) == false) {
			UnitListSortFilterDlgManager.SortState = UnitListSortFirterDlg.SORT_STATE.NEW;
			PlayerPrefs.SetInt(SORT_KEY_NAME, (int)UnitListSortFilterDlgManager.SortState);
			PlayerPrefs.Save();
		}
		else {
			UnitListSortFilterDlgManager.SortState = (UnitListSortFirterDlg.SORT_STATE)PlayerPrefs.GetInt(SORT_KEY_NAME);
		}

		if (false == UnitListSortFilterDlgManager.IsSaveFilter(FILTER_KEY_NAME)) {
			UnitListSortFilterDlgManager.FilterState = null;
			UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
		}
		else {
			UnitListSortFilterDlgManager.LoadFilter(FILTER_KEY_NAME);
		}

		m_isChancelChangeUnit = false;
		m_useStrategyTicketConfirmationDlg.SetActive(false);
		m_strategyCoinDlg.SetActive(false);
	}

	public void ResetSelFriend()
	{
		if (EventLog.CurrentBattle != null) {
			EventLog.CurrentBattle.CancelFriend();
		}

		InitSelFriendObj();
		for (int i = 0; i < m_friendData.Length; i++) {
			m_friendData[i].unit = null;
		}
		m_formationSlotGroup.ResetSlots();
		ChangeUnderExample(false);
		m_questMain.CancelFriendSelMode();
	}

	public void ClickCloseUnitSelBtn()
	{
		m_isChancelChangeUnit = true;

		UnitIconGroupManager.CloseUnitIconGroup();
		m_titleObj.SetActive(true);
		m_unitSelectMng.SetActive(false);
		m_formationMng.SetActive(true);
		m_selectMember = SELECT_MEMBER_NONE;
		m_formationSlotGroup.UpdateData();
		
		PlayerControlWait();
	}

	public void SetData(ServerData.QuestMapData mapData)
	{
		m_mapData = mapData;
		m_formationSlotGroup.Init(false, false);
		m_formationSlotGroup.SetData(false);

		uint ticketNum = GlobalData.GetItemCount(BATTLE_TICKET_ITEM_ID);
		m_starategyTicketNum.EnterNumbers(ticketNum, true);
		m_strategyTicketImage.sprite = GlobalData.GetItemIconSprite(BATTLE_TICKET_ITEM_ID, false);
		m_strategyTicketImage.color = Color.white;
		m_strategyBtn.enabled = true;
	}

	public void SelectFriendStart()
	{
		StartCoroutine(m_questMain.SelectFriendStart());
	}

	public void SelectFriend(GlobalData.FriendData data)
	{
		if (EventLog.CurrentBattle != null) {
			EventLog.CurrentBattle.SetFriend(data.user_id, m_formationSlotGroup.SelSlotNo + 1);
		}

		m_friendData[m_formationSlotGroup.SelSlotNo] = data;
		m_formationSlotGroup.GetUnitSlot((byte)m_formationSlotGroup.SelSlotNo).SetData(data.unit, true, true);
		m_formationSlotGroup.m_formationScore.SetScore(m_formationSlotGroup.SelSlotNo, data.unit);
	}

	public void CloseFriend()
	{
		InitSelFriendObj();
		m_resetBtn.interactable = true;
	}

	public int GetSelFriendNum()
	{
		int		num = 0;

		for (int i = 0; i < m_friendData.Length; i++) {
			if (m_friendData[i].unit != null) {
				num++;
			}
		}

		return num;
	}

	public void SetFormationSlotPlus(bool on)
	{
		for (int i = 0; i < 5; i++) {
			m_formationSlotGroup.GetUnitSlot((byte)i).OnPlusImage(on);
		}
	}

	public void ChangeUnderExample(bool isFriend)
	{
		m_exampleText.text = (isFriend ? CHANGE_FRIEND_SLOT_SEL_STRING : CHANGE_SLOT_SEL_STRING);
	}

	// QuestStart.
	public void QuestStart(bool useStrategyTicket)
	{
//		パーティ編成情報の更新処理
		StartCoroutine(ServerData.SendFormationData());
		
		StartCoroutine(QuestStartSub(useStrategyTicket, false));
	}

	public void QuestStartUseCoin()
	{
//		パーティ編成情報の更新処理
		StartCoroutine(ServerData.SendFormationData());
		
		StartCoroutine(QuestStartSub(false, true));
	}

	public void CheckStrategyTicket()
	{
		uint ticketNum = GlobalData.GetItemCount(BATTLE_TICKET_ITEM_ID);
		
		// マップ完全達成チェック
		bool isEndCompMap = true;
		if (m_mapData.ex_clear0 == 0 || m_mapData.ex_clear1 == 0 || m_mapData.ex_clear2 == 0) {
			isEndCompMap = false;
		}
		
		// チケット・萌えコインチェック
		var isEnoughTicketOrCoin = false;
		var	userData = GlobalData.GetUserData();
		if ( ticketNum > 0 || userData.money + userData.money_bonus > STRATEGY_GOIN ) isEnoughTicketOrCoin = true;
		
		if (isEndCompMap == false) {
			StartCoroutine(MessageDlg.ViewMessage("完全達成しているマップのみ\n使用可能です"));
			return;
		}
		if (isEnoughTicketOrCoin == false) {
			StartCoroutine(MessageDlg.ViewMessage("戦(略)チケットと萌えコインが不足しているため\n戦闘を省略できません"));
			return;
		}

		ticketNum = GlobalData.GetItemCount(BATTLE_TICKET_ITEM_ID);
		if (ticketNum > 0) {
			m_useStrategyTicketConfirmationIcon.sprite = GlobalData.GetItemIconSprite(BATTLE_TICKET_ITEM_ID, false);
			m_useStrategyTicketConfirmationIcon.color = Color.white;
			m_useStrategyTicketConfirmationDlg.SetActive(true);
			m_useStrategyTicketConfirmationPrevNum.text = ticketNum.ToString();
			m_useStrategyTicketConfirmationNextNum.text = (ticketNum - 1).ToString();
		}
		else {
			m_strategyCoinDlg.SetActive(true);
			uint totalMoney = userData.money + userData.money_bonus;
			int sumMoneyBonus = (int)userData.money_bonus - STRATEGY_GOIN;
			m_strategyCoinTotalPrev.text = totalMoney.ToString();
			m_strategyCoinTotalNext.text = (totalMoney-STRATEGY_GOIN).ToString();
			m_strategyCoinPrev.text = userData.money.ToString();
			m_strategyCoinNext.text = (sumMoneyBonus >= 0) ? userData.money.ToString() : "<color=#FFFF00FF>" +(userData.money+ sumMoneyBonus).ToString()+"</color>";
			m_strategyFreeCoinPrev.text = userData.money_bonus.ToString();
			if( userData.money_bonus == 0 )
			{
				m_strategyFreeCoinNext.text = (sumMoneyBonus >= 0) ? sumMoneyBonus.ToString() : 0.ToString();
			}
			else
			{
				m_strategyFreeCoinNext.text = (sumMoneyBonus >= 0) ? "<color=#FFFF00FF>"+ sumMoneyBonus.ToString()+"</color>" : "<color=#FFFF00FF>"+0.ToString()+"</color>";
			}
		}
	}

	// QuestStart.
	public IEnumerator QuestStartSub(bool useStrategyTicket,bool useCoin)
	{
		m_questStartBtn.interactable  = false;
		m_strategyTicketYesBtn.interactable = false;
		m_strategyCoinYesBtn.interactable = false;

		if (SceneManager.IsCreateInstance()) {
		
			AudioMain.StopBGM();
		
			// 冒頭イベント再生のために、ここでイベントデータの存在等を確認する（ここまでにマップデータが終了している）
			if (m_mapData.clear_count == 0 && m_mapData.scenario != null && m_mapData.scenario != string.Empty && m_mapData.scenario_timing == 0) {
				ScriptManager.ScriptJump(ScriptManager.SCROPT_NO.MAIN, m_mapData.scenario, false, false);

				// ADVが立ち上がるまで待つ
				while (SceneManager.IsScene(SceneManager.GAME_SCENE.ADV) == false) {
					yield return null;
				}
				
				// ADVが終了するまで待つ
				while (SceneManager.IsScene(SceneManager.GAME_SCENE.ADV) == true) {
					yield return null;
				}
			}

			SpineLoading.Is_InLoading = true;
			
			GlobalData.m_PreBattleData.map_id = m_mapData.map_id;
			GlobalData.m_PreBattleData.country_id = m_mapData.country_id;
			GlobalData.m_PreBattleData.is_exercises = false;//特訓フラグ
			GlobalData.m_PreBattleData.is_special = false;
			GlobalData.m_PreBattleData.difficulty = m_mapData.difficulty;
			GlobalData.m_PreBattleData.ex_clear0 = m_mapData.ex_clear0;
			GlobalData.m_PreBattleData.ex_clear1 = m_mapData.ex_clear1;
			GlobalData.m_PreBattleData.ex_clear2 = m_mapData.ex_clear2;
			GlobalData.m_PreBattleData.stage_id = m_mapData.stage_id;
			GlobalData.m_PreBattleData.map_no = m_mapData.map_no;
			GlobalData.m_PreBattleData.LastMap = m_mapData.LastMap;
			GlobalData.m_PreBattleData.friend_unit = new GlobalData.UnitData[ m_friendData.Length ];
			GlobalData.m_PreBattleData.friend_user_id = new ulong[ m_friendData.Length ];
			GlobalData.m_PreBattleData.is_friend = false;
			
			for (int i = 0; i < GlobalData.m_PreBattleData.friend_unit.Length; i++) {
				if (m_friendData[i].unit != null ) {
					GlobalData.m_PreBattleData.friend_unit[i] = new GlobalData.UnitData();
					GlobalData.m_PreBattleData.friend_unit[i].Copy(GlobalData.m_PreBattleData.friend_unit[i], m_friendData[i].unit);
					GlobalData.m_PreBattleData.friend_user_id[i] = m_friendData[i].user_id;
					GlobalData.m_PreBattleData.is_friend = true;
					GlobalData.m_PreBattleData.friend_data = m_friendData[i];
					break;
				}
			}
			GlobalData.m_PreBattleData.goal0 = m_mapData.goal0;
			GlobalData.m_PreBattleData.goal1 = m_mapData.goal1;
			GlobalData.m_PreBattleData.goal2 = m_mapData.goal2;
			GlobalData.m_PreBattleData.photo_id = m_mapData.photo_id;
			GlobalData.m_PreBattleData.photo_no = m_mapData.photo_no;
			GlobalData.m_PreBattleData.drop_gold = m_mapData.drop_gold;
			GlobalData.m_PreBattleData.drop_gold_per = m_mapData.drop_gold_per;
			
			//必要AP
			GlobalData.UserData userData = GlobalData.GetUserData();
			GlobalData.UpdateUserOil(userData.oil - m_mapData.necessity_oil);
			
			//曜日クエスト
			if (m_questMain.GetMode() != QuestMain.MODE.DAY_OF_THE_WEEK) {
				GlobalData.m_PreBattleData.day_of_the_week_no = -1;
			}
			
			GlobalData.m_PreBattleData.item_id = new ushort[m_mapData.item_id.Length];
			for (int i = 0; i < GlobalData.m_PreBattleData.item_id.Length; i++) {
				GlobalData.m_PreBattleData.item_id[i] = m_mapData.item_id[i];
			}
			
			GlobalData.m_PreBattleData.item_num = new uint[m_mapData.item_num.Length];
			for (int i = 0; i < GlobalData.m_PreBattleData.item_num.Length; i++) {
				GlobalData.m_PreBattleData.item_num[i] = m_mapData.item_num[i];
			}
			
			GlobalData.m_PreBattleData.item_rare = new ushort[m_mapData.item_rare.Length];
			for (int i = 0; i < GlobalData.m_PreBattleData.item_rare.Length; i++) {
				GlobalData.m_PreBattleData.item_rare[i] = m_mapData.item_rare[i];
			}
			
			GlobalData.m_PreBattleData.SetCostumeBonus(GlobalData.GetUserFormationForwardData());
			
			GlobalData.m_PreBattleData.clear_count = m_mapData.clear_count;
			GlobalData.m_PreBattleData.scenario = m_mapData.scenario;
			GlobalData.m_PreBattleData.scenario_timing = m_mapData.scenario_timing;
			
			GlobalData.m_PreBattleData.bonus_plus_drop_per = 0;
			
			//ドロップ率アップ
			if (m_questData.m_questAllData.bonus_item_type == 16) {
				GlobalData.m_PreBattleData.bonus_plus_drop_per += (byte)m_questData.m_questAllData.bonus_item_value;
			}
			if (GlobalData.m_PreBattleData.bonus_plus_drop_per + m_questData.m_questAllData.bonus_event_drop > 100) {
				GlobalData.m_PreBattleData.bonus_plus_drop_per = 100;
			}
			else {
				GlobalData.m_PreBattleData.bonus_plus_drop_per += (byte)m_questData.m_questAllData.bonus_event_drop;
			}
		
			GlobalData.m_PreBattleData.boss_exp = m_mapData.boss_exp;	// ボスEXPの取得
			
			StartCoroutine(SendQuestData(useStrategyTicket,useCoin));
		}
	}
	
	// 所持ユニット情報セット
	public void SetUnitList()
	{
		GlobalData.UnitListSort(UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.s_isAscendingOrder);

		List<GlobalData.UnitData>				unitData = GlobalData.GetUnitListData();
		List<GlobalData.UnitData>				list = new List<GlobalData.UnitData>();
		GlobalData.UserFormationData			formationData = GlobalData.GetUserFormationForwardData();
		int										listNum = 0;

		for (int i = 0; i < unitData.Count; i++) {
			if (CheckUnitListEnableFilter(unitData[i]) == true) {
				if (m_selectMember != SELECT_MEMBER_NONE) {
					if (unitData[i].pcard_id != formationData.pcard_id[m_selectMember]) {
						list.Add(unitData[i]);
					}
					else {
						list.Insert(0, unitData[i]);
					}
				}
				else {
					list.Add(unitData[i]);
				}
				listNum ++;
			}
		}

		UnitIconGroupManager.OpenUnitIconGroup(list, 1, true, UnitIcon.INFO_TYPE.NORMAL, UnitListSortFilterDlgManager.SortState,
											   UnitListSortFilterDlgManager.FilterState, UnitIconGroup.LIST_TYPE.NORMAL, null);
	}

	public bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
	{
		bool		result = true;

		if (result == true && m_selectMember != SELECT_MEMBER_NONE) {
			GlobalData.UserFormationData	formationData = GlobalData.GetUserFormationForwardData();

			for (int i = 0; i < formationData.pcard_id.Length; i++) {
				if (formationData.pcard_id[i] != 0) {
					GlobalData.UnitData		selectUnitData = GlobalData.GetUnitData(formationData.pcard_id[i]);
					if (selectUnitData.card_id == unit.card_id) {
						if (i != m_selectMember && selectUnitData.pcard_id != unit.pcard_id) {
							result = false;
							break;
						}
						else {
							result = true;
							break;
						}
					}
				}
			}
			if (unit.pcard_id == formationData.pcard_id[m_selectMember]) {
				result = true;
			}
		}

		return result;
	}

	public void OpenCharInfoDlg(GlobalData.UnitData data, UnitIcon icon)
	{
		CharInformationDlgManager.OpenCharInformationDlg(data, icon, false, null);
	}

	public void UpdateFormation()
	{
		m_formationSlotGroup.UpdateData();
	}

	private void InitSelFriendObj()
	{
		m_exChangeObj.SetActive(false);
		m_resetBtn.interactable = false;
	}
	
	private IEnumerator SendQuestData(bool useStrategyTicket,bool useCoin)
	{
		LoadWaitDlgManager.LoadStart(false, 0.5f);
		if (useStrategyTicket)
		{
			GlobalData.UseItem(BATTLE_TICKET_ITEM_ID, 1);
		}
		if (useCoin)
		{
			GlobalData.UserData userData = GlobalData.GetUserData();
			for(var loop = 0;loop<STRATEGY_GOIN;++loop)
			{
				if( userData.money_bonus > 0 )
				{
					GlobalData.UpdateUserMoneyBonus( userData.money_bonus - 1);
				}
				else
				{
					GlobalData.UpdateUserMoney(userData.money - 1);
				}
			}
		}
		IEnumerator async = ServerData.SendQuestStart(m_mapData.map_id,GlobalData.m_PreBattleData.friend_data.user_id,(byte)(useStrategyTicket ? 1 : 0),(byte)(useCoin ? 1 : 0));
		yield return async;
		if (ErrorDialogManager.IsReturn() == true) {
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		if (EventLog.CurrentBattle != null) {
			if (EventLog.CurrentBattle.FormationUsed != GlobalData.GetUserFormationForward()+1) {
				EventLog.CurrentBattle.FormationUsed = GlobalData.GetUserFormationForward()+1;
				EventLog.CurrentBattle.FormationChanged = true;
			}
			else {
				EventLog.CurrentBattle.FormationChanged = false;
			}
			EventLog.CurrentBattle.StrategyTicketUsed = useStrategyTicket;
			EventLog.CurrentBattle.CoinUsed = useCoin;
			EventLog.CurrentBattle.UserScore = FormationScore.GetFormationScore(GlobalData.GetUserFormationForwardData().pcard_id);
		}
		
		LoadWaitDlgManager.LoadEnd();
		
		Resources.UnloadUnusedAssets();

		if (useStrategyTicket || useCoin)
		{
			LoadWaitDlgManager.LoadStart(true, 0.5f);
			SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.RESULT, SceneManager.TRANS_EFFECT.NONE);
			StartCoroutine(ResultDlgMng.StartSimpleResult());
		}
		else{
			SceneManager.SetScene(SceneManager.GAME_SCENE.BATTLE, SceneManager.TRANS_EFFECT.LOADING);
		}
	}

	private void MemberChange(int memberIndex)
	{
		m_titleObj.SetActive(false);
		m_selectMember = memberIndex;
		m_unitSelectMng.SetActive(true);
		m_formationMng.SetActive(false);
		SetUnitList();
	}

	private void PlayerControlWait()
	{
		if (m_formationMng.activeInHierarchy) {
			if (m_formationSlotGroup.m_isSlotSelected) {
				m_formationSlotGroup.m_isSlotSelected = false;

				List<GlobalData.UnitData>			unitData = GlobalData.GetUnitListData();
				List<GlobalData.UserFormationData>	formationData = null;

				formationData = GlobalData.GetUserFormationData();
				MemberChange(m_formationSlotGroup.m_memberIndex);
			}
			if (m_formationSlotGroup.m_isChangeForward) {
				m_formationSlotGroup.m_isChangeForward = false;
			}
		}
		if (m_unitSelectMng.activeInHierarchy) {
			if (UnitIconGroupManager.IconPressed == true) {
				UnitIconGroupManager.IconPressed = false;
				OpenCharInfoDlg(UnitIconGroupManager.PressUnit, UnitIconGroupManager.PressUnitIcon);
			}
			else if (UnitIconGroupManager.IconSelected == true) {
				SetMember(UnitIconGroupManager.SelectUnit[0].pcard_id);
				UnitIconGroupManager.SelectClear();
			}
		}
	}

	private void SetMember(ulong pcard_id)
	{
		List<GlobalData.UnitData>			unitData = GlobalData.GetUnitListData();
		List<GlobalData.UserFormationData>	formationData = null;
		formationData = GlobalData.GetUserFormationData();

		// 選択中のユニットを再度選んだら編成から外す
		if (pcard_id == formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[m_selectMember]) {
			MemberDischarge();
			return;
		}

		m_unitSelectMng.SetActive(false);
		UnitIconGroupManager.CloseUnitIconGroup();
		m_formationMng.SetActive(true);

		int		changeMember = -1;
		for (int i= 0; i < formationData[(int)GlobalData.GetUserFormationForward()].pcard_id.Length; i++) {
			if (formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[i] == pcard_id) {
				changeMember = i;
				break;
			}
		}
		if (changeMember != -1) {
			formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[changeMember] = formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[m_selectMember];
		}

		formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[m_selectMember] = pcard_id;

		GlobalData.UpdateFormation(formationData[(int)GlobalData.GetUserFormationForward()], GlobalData.GetUserFormationForward());
		m_titleObj.SetActive(true);
		m_selectMember = SELECT_MEMBER_NONE;

		StartCoroutine(m_questData.SendFormationData(this));
		
		GlobalData.UnitData temp = GlobalData.GetUnitData(pcard_id);
		GlobalData.GetSDModel(temp.card_id, temp.rare, temp.equip_pcostume_id, 0);
		StartCoroutine(GlobalData.UpdateSDModel());
	}

	private void MemberDischarge()
	{
		//ここで選択解除
		m_unitSelectMng.SetActive(false);
		m_formationMng.SetActive(true);
		if (m_selectMember == SELECT_MEMBER_NONE) {
			return;
		}
		List<GlobalData.UnitData>			unitData = GlobalData.GetUnitListData();
		List<GlobalData.UserFormationData>	formationData = null;
		UnitIconGroupManager.CloseUnitIconGroup();
		formationData = GlobalData.GetUserFormationData();
		formationData[(int)GlobalData.GetUserFormationForward()].pcard_id[m_selectMember] = 0;
		GlobalData.UpdateFormation(formationData[(int)GlobalData.GetUserFormationForward()], GlobalData.GetUserFormationForward());
		m_selectMember = SELECT_MEMBER_NONE;
		StartCoroutine(m_questData.SendFormationData(this));
		m_titleObj.SetActive(true);
	}
	
	private void CheckMember()
	{
		GlobalData.UserFormationData		formationData = GlobalData.GetUserFormationForwardData();
		bool	isExist = false;

		for (int i = 0; i < formationData.pcard_id.Length; i++) {
			if (formationData.pcard_id[i] != 0) {
				if (m_friendData != null && m_friendData[i].unit != null) {
					continue;
				}
				isExist = true;
				break;
			}
		}
		m_questStartBtn.enabled = isExist;
	}
}
