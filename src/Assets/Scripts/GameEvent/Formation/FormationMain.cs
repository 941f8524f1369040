/*
 * Runs the formation screen as a small state machine. Active starts Init, which restores the saved
 * sort order, sort key and filter from PlayerPrefs and hides every panel. LoadWait then waits for
 * m_formationData to finish before it shows the menu, and the Click handlers move between the
 * menu, the formation slots, the unit list, the retire panel and the effect dialog. Changing a
 * slot opens the unit list with m_selectMember holding that slot's index; picking a unit writes it
 * into the forward formation in GlobalData, sends it through SendFormationData and clears the
 * selection. OnDestroy writes the sort and filter settings back for the next visit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フォーメーション画面メイン
/// </summary>
public class FormationMain : BaseMain
{
	// 状態
	protected enum STATE
	{
		/// <summary>
		/// Each value is cast to int for SetState and read back through GetState in ClickReturnBtn,
		/// so what the back button does depends on which of these was set last.
		/// </summary>
		NONE = 0,
		INIT,
		LOAD_WAIT,
		MENU_WAIT,
		PLAYER_CONTROL_WAIT,
		UNIT_LIST_WAIT,
		YUNIT_RETIRE_WAIT,
		CHECK_FORMATION_EFFECT,
	}

	//********************************************
	//変数
	//********************************************
	//表示更新用の宣言とイベント
	public delegate void UpdateHandler();
	/// <summary>
	/// Static so that UpdateModels can notify without a reference to this screen; an instance
	/// receives notifications only while it is enabled and subscribed.
	/// </summary>
	public static UpdateHandler OnModelUpdate;

	public FormationData m_formationData;

	public GameObject		m_menuUI;
	public StandCharacter m_standCharacter;

	public GameObject		m_formationMng;
	public GameObject		m_unitSelectMng;
	public GameObject		m_unitRetireContent;
	public GameObject		m_sdModelGroup;

	public GameObject		m_formationEffectDlg;

	/// <summary>
	/// PlayerPrefs keys read in Init and written back in OnDestroy.
	/// </summary>
	private const string SORT_KEY_NAME = "SortState";
	private const string ORDER_KEY_NAME = "isAscendingOrder";
	private const string FILTER_KEY_NAME = "FilterState";

	// メンバー未選択
	private const int NO_SELECT_MEMBER = 268435455;

	public GameObject			m_troopIndexMng;
	public FormationSlotGroup	m_formationSlotGroup;

	public GameObject	m_retireObject;
	public UnityEngine.UI.Image m_newImage;
	public FormationScore m_formationScore;

	/// <summary>
	/// Index into the forward formation's pcard_id array for the slot being changed, or
	/// NO_SELECT_MEMBER when no slot is chosen; SetMember indexes with it directly, so it must hold
	/// a real slot index whenever a unit is picked from the list.
	/// </summary>
	private int m_selectMember = NO_SELECT_MEMBER;

	//********************************************
	//メソッド
	//********************************************
	/// <summary>	
	/// 初期化
	/// </summary>
	private void Start()
	{	
		AudioMain.PlayBGM(AudioMain.BGM.FORMATION);
	}

	/// <summary>	
	/// 更新
	/// </summary>
	private void Update()
	{
		// Nothing runs on frames where no updater is set.
		if (GetUpdater != null) {
			GetUpdater();
		}
	}

	/// <summary>	
	/// 終了
	/// </summary>
	private void OnDestroy()
	{
		// The sort state is stored as its enum's int value and the order as 1 or 0, the same
		// encoding Init reads back.
		PlayerPrefs.SetInt(SORT_KEY_NAME, ( int )UnitListSortFilterDlgManager.SortState);
		PlayerPrefs.Save();

		PlayerPrefs.SetInt(ORDER_KEY_NAME, UnitListSortFilterDlgManager.s_isAscendingOrder ? 1 : 0);
		PlayerPrefs.Save();

		UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
	}

	/// <summary>
	/// 開始
	/// </summary>
	public override void Active()
	{
		// Init is not called directly; it becomes the per-frame method for the INIT state.
		SetState(new Updater(Init), ( int )STATE.INIT);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// 所持ソート並び順設定の読み込み（前回の昇順or降順を保持）
		if (!PlayerPrefs.HasKey(ORDER_KEY_NAME)) {
			// With no saved key, descending order is used, and 0 is written so the key exists next
			// time.
			UnitListSortFilterDlgManager.s_isAscendingOrder = false;
			PlayerPrefs.SetInt(ORDER_KEY_NAME, ( int )0);
			PlayerPrefs.Save();
		}
		else {
			// Any stored value other than 1 means descending.
			UnitListSortFilterDlgManager.s_isAscendingOrder = PlayerPrefs.GetInt(ORDER_KEY_NAME) == 1;
		}

		// All panels stay hidden until LoadWait sees the data ready.
		m_menuUI.SetActive(false);
		m_unitSelectMng.SetActive(false);
		m_formationMng.SetActive(false);

		m_selectMember = NO_SELECT_MEMBER;
		

		// Switching to LOAD_WAIT here means Init runs only once; the rest of this method still
		// completes in this call.
		SetState(new Updater(LoadWait), ( int )STATE.LOAD_WAIT);
		
		// On a first visit the sort defaults to NEW and is saved immediately.
		if(!PlayerPrefs.HasKey(SORT_KEY_NAME))
		{
			UnitListSortFilterDlgManager.SortState = UnitListSortFirterDlg.SORT_STATE.NEW;
			PlayerPrefs.SetInt(SORT_KEY_NAME, ( int )UnitListSortFilterDlgManager.SortState);
			PlayerPrefs.Save();
		}
		else
		{
			// The stored int is cast straight back to the enum with no range check.
			UnitListSortFilterDlgManager.SortState = ( UnitListSortFirterDlg.SORT_STATE )PlayerPrefs.GetInt(SORT_KEY_NAME);
		}

		if (!UnitListSortFilterDlgManager.IsSaveFilter(FILTER_KEY_NAME))
		{
			// PlayerPrefsはKeyが無い時は0が返却されていたが、
			// UnitListSortFilterDlgManager.IsSaveFilterの返却は0と1で0はtrueということになってしまう。
			// ので0の場合はnullにしておく。
			UnitListSortFilterDlgManager.FilterState = null;

			UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
		}
		else
		{
			UnitListSortFilterDlgManager.LoadFilter(FILTER_KEY_NAME);
		}
		
		// The effect dialog is initialised here while hidden and filled with data later in
		// LoadWait.
		m_formationEffectDlg.GetComponent<FormationEffectDlg>().Init();
		m_formationEffectDlg.SetActive(false);
	
		// DestroyChildObject is called on each slot object, not on the group, so the slots
		// themselves remain and SDModelUpdate can still find them by index.
		for ( int i = 0; i < m_sdModelGroup.transform.childCount; ++i )
		{
			m_sdModelGroup.transform.GetChild(i).gameObject.DestroyChildObject();
		}
	}

	/// <summary>
	/// ロード待ち
	/// </summary>
	private void LoadWait()
	{
		// While the data object is missing, the screen stays in LOAD_WAIT and retries every frame.
		if ( m_formationData == null )
		{
			return;
		}

		// MENU_WAIT is set first, so this block runs only once; the panels are then reset and the
		// home unit's stand picture starts loading.
		if ( m_formationData.IsFinish() )
		{
			SetState(new Updater(MenuWait), ( int )STATE.MENU_WAIT);

			CheckNewIcon();

			m_formationEffectDlg.GetComponent<FormationEffectDlg>().SetData();

			m_selectMember = NO_SELECT_MEMBER;
			m_unitSelectMng.SetActive(false);
			m_formationMng.SetActive(false);

			m_formationSlotGroup.Init(true);
			m_formationSlotGroup.SetData(false);
			m_menuUI.SetActive(true);

			m_standCharacter.Init();
			GlobalData.UnitData user_home_unit_data = GlobalData.GetUserHomeUnit();
			// Without a home unit, the stand character is initialised but nothing is loaded into
			// it.
			if ( user_home_unit_data != null )
			{	
				StartCoroutine(m_standCharacter.StartLoadData(user_home_unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName(user_home_unit_data.equip_pcostume_id)));
			}
		}
	}

	/// <summary>
	/// メニュー操作待ち
	/// </summary>
	private void MenuWait()
	{
	}

	/// <summary>
	/// プレイヤー操作待ち
	/// </summary>
	private void PlayerControlWait()
	{
		// 編成画面
		if (m_formationMng.activeInHierarchy)
		{
			// 編成にカーソルを合わせたら
			if (m_formationSlotGroup.m_isSlotSelected)
			{
				// The flag is cleared before acting on it, so one slot selection is handled only
				// once.
				m_formationSlotGroup.m_isSlotSelected = false;

				// メンバー変更処理
				MemberChange(m_formationSlotGroup.m_memberIndex);
			}

			// When the slot group raises this flag, the 3D models are rebuilt for the newly
			// forward formation.
			if (m_formationSlotGroup.m_isChangeForward)
			{
				m_formationSlotGroup.m_isChangeForward = false;
				SDModelUpdate();
			}
		}

		// 所持リスト一覧
		if (m_unitSelectMng.activeInHierarchy)
		{
			// アイコン長押しで詳細ページへ
			if ( UnitIconGroupManager.IconPressed )
			{
				// A long press is checked before a tap; a tap flag set in the same frame stays set
				// and is handled on a later frame.
				UnitIconGroupManager.IconPressed = false;
				OpenCharInfoDlg(UnitIconGroupManager.PressUnit,UnitIconGroupManager.PressUnitIcon);
			}
			// アイコンをタッチで編成へ
			else if (UnitIconGroupManager.IconSelected)
			{
				UnitIconGroupManager.IconSelected = false;
				// Only the first selected unit is used, and the selection is cleared so that the
				// next tap starts fresh.
				SetMember(UnitIconGroupManager.SelectUnit[0].pcard_id);
				UnitIconGroupManager.SelectClear();
			}
		}
	}

	/// <summary>
	/// ユニットリスト見てるだけ
	/// </summary>
	private void UnitListWait()
	{
		// アイコンの長押し
		if (UnitIconGroupManager.IconPressed)
		{
			// This is the browse-only list opened from the menu, so a tap opens the info dialog
			// instead of placing a unit.
			UnitIconGroupManager.IconPressed = false;
			OpenCharInfoDlg(UnitIconGroupManager.PressUnit,UnitIconGroupManager.PressUnitIcon);
		}
		// アイコンのタッチで詳細表示
		else if (UnitIconGroupManager.IconSelected)
		{
			UnitIconGroupManager.IconSelected = false;
			OpenCharInfoDlg(UnitIconGroupManager.SelectUnit[0],UnitIconGroupManager.SelectUnitIcon[0]);
			UnitIconGroupManager.SelectClear();
		}
	}

	/// <summary>
	/// Has no per-frame work; both the retire state and the effect state use it, and each is left
	/// only through ClickReturnBtn.
	/// </summary>
	private void FormationEffectWait()
	{
	}

	/// <summary>
	/// メンバーの入れ替え時の処理
	/// </summary>
	/// <param name="memberIndex"></param>
	private void MemberChange(int memberIndex)
	{
		// The slot must be stored before SetUnitList runs, because that method uses it to filter
		// duplicate characters and to move the slot's current unit to the top.
		m_selectMember = memberIndex;
		m_unitSelectMng.SetActive(true);
		m_formationMng.SetActive(false);

		SetUnitList();
	}

	/// <summary>
	/// ユニットリストから、ユニットをメンバー枠にセットする
	/// </summary>
	/// <param name="pcard_id"></param>
	private void SetMember(ulong pcard_id)
	{
		List<GlobalData.UserFormationData> formation_datas = GlobalData.GetUserFormationData();
		// Picking the unit already in the chosen slot empties that slot rather than setting it
		// again.
		if (pcard_id == formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[m_selectMember])
		{
			MemberDischarge();
			return;
		}
		
		// 該当のカードが既に存在しないかチェック
		int card_index = -1;
		// Looks for the picked card in any slot of the forward formation, including the chosen
		// one.
		for ( int i = 0; i < formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id.Length; i++ )
		{
			if ( formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[i] == pcard_id )
			{
				card_index = i;
				break;
			}
		}

		if ( card_index != -1 )
		{
			// If the card sits in another slot, that slot receives the chosen slot's old card, so
			// the two swap and no card appears twice; for example, slots [A, B, 0] with slot 2
			// chosen and B picked become [A, 0, B].
			formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[card_index] = formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[m_selectMember];
		}

		m_unitSelectMng.SetActive(false);
		UnitIconGroupManager.CloseUnitIconGroup();
		m_formationMng.SetActive(true);

		// The change is made in the list returned by GetUserFormationData, passed to
		// UpdateFormation, and sent in a coroutine after the selection is reset.
		formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[m_selectMember] = pcard_id;
		GlobalData.UpdateFormation(formation_datas[( int )GlobalData.GetUserFormationForward()], GlobalData.GetUserFormationForward() );
		m_selectMember = NO_SELECT_MEMBER;
		StartCoroutine(m_formationData.SendFormationData());

		m_formationScore.SetScore(-1, null);
	
		GlobalData.UnitData unit_data = GlobalData.GetUnitData(pcard_id);
		GlobalData.GetSDModel(unit_data.card_id, unit_data.rare, unit_data.equip_pcostume_id, 0u);
		
		StartCoroutine(GlobalData.UpdateSDModel());
	}

	/// <summary>
	/// メンバーを抜く時の処理
	/// </summary>
	private void MemberDischarge()
	{
		// The list closes and the slots reappear even when no slot is selected; only the data
		// change is skipped in that case.
		m_unitSelectMng.SetActive(false);
		UnitIconGroupManager.CloseUnitIconGroup();

		m_formationMng.SetActive(true);

		// 対象が選択されていない場合
		if ( m_selectMember == NO_SELECT_MEMBER )
		{
			return;
		}

		//ユニットリストの取得
		List<GlobalData.UnitData> unit_list_data = GlobalData.GetUnitListData();

		List<GlobalData.UserFormationData> formation_datas = null;
		formation_datas = GlobalData.GetUserFormationData();
		// 0 marks an empty slot, the same value SetUnitList skips when counting members.
		formation_datas[( int )GlobalData.GetUserFormationForward()].pcard_id[m_selectMember] = 0L;

		GlobalData.UpdateFormation(formation_datas[( int )GlobalData.GetUserFormationForward()], GlobalData.GetUserFormationForward() );
		m_selectMember = NO_SELECT_MEMBER;
		StartCoroutine(m_formationData.SendFormationData());

		m_formationScore.SetScore(-1, null);
	}

	//********************************************
	//モデル更新の通知
	public static void UpdateModels()
	{
		// With no subscribers the delegate is null, so calling it without this check would throw.
		if ( OnModelUpdate != null)
		{
			OnModelUpdate();
		}
	}
	//接続を開始、終了するときに使う
	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
		// screen from receiving model notifications.
		OnModelUpdate += UpdateFormation;
	}

	private void OnDisable()
	{
		OnModelUpdate -= UpdateFormation;
	}
	//通知をもらったときに実行する関数
	public void UpdateFormation()
	{
		// The slot data is refreshed before the models are rebuilt from the same formation.
		m_formationSlotGroup.UpdateData();
		SDModelUpdate();
	}

	public void SDModelUpdate()
	{
		//SDモデルの更新
		//既存は全部消す
		for ( int i = 0; i < m_sdModelGroup.transform.childCount; ++i )
		{
			m_sdModelGroup.transform.GetChild(i).gameObject.DestroyChildObject();
		}

		// Slot i of the forward formation maps to child i of m_sdModelGroup; an empty slot, an
		// unknown card or a missing model leaves that child empty.
		GlobalData.UserFormationData form_data = GlobalData.GetUserFormationForwardData();
		if ( form_data != null )
		{
			for ( int i = 0; i < form_data.pcard_id.Length; i++ )
			{
				GlobalData.UnitData unitData = GlobalData.GetUnitData(form_data.pcard_id[i]);
				if ( unitData != null && unitData.card_id != 0 &&
					 GlobalData.GetSDModel(unitData.card_id, unitData.rare, unitData.equip_pcostume_id, 0u) != null )
				{
					GameObject obj = ( GameObject )Instantiate(GlobalData.GetSDModel(unitData.card_id, unitData.rare, unitData.equip_pcostume_id, 0u));
					obj.SetLayerRecursively("Unit3D");
					//影つける
					Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
					for (int rendererCount = 0; rendererCount < renderers.Length; rendererCount++ )
					{
						// Reading .material gives the first renderer its own material copy, so
						// changing its shader leaves the source model untouched; every other
						// renderer then shares that same copy.
						if (rendererCount == 0)
						{
							renderers[rendererCount].material.shader = Shader.Find("Unlit/Texture");
						}
						else
						{
							renderers[rendererCount].sharedMaterial = renderers[0].sharedMaterial;
						}
					}
					
					
					obj.gameObject.SetParent(m_sdModelGroup.GetChild(i));
				}
			}
		}

		m_formationScore.SetScore(-1, null);
	}

	//***********************************************
	//ユニットリストライブラリが渡してくる関数
	public void OpenCharInfoDlg(GlobalData.UnitData data,UnitIcon icon)
	{
		CharInformationDlgManager.OpenCharInformationDlg(data,icon,false,null);
	}

	//***********************************************
	//ユニット一覧計算用関数
	public void SetUnitList()
	{
		// ユニットリストはもう並び替え済みだけど情報そのものに一番上にするフラグは無いので再計算
		GlobalData.UnitListSort(UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.s_isAscendingOrder);

		//ユニットリストの取得
		List<GlobalData.UnitData> unit_list_data = GlobalData.GetUnitListData();

		// The sorted order is kept, except that the unit in the selected slot is moved to index 0;
		// for example, sorted [C, A, D] with A in the slot gives [A, C, D].
		List<GlobalData.UnitData> sort_list_data = new List<GlobalData.UnitData>();

		//編成中フォーメーション
		GlobalData.UserFormationData form_data = GlobalData.GetUserFormationForwardData();

		int filteringNum = 0;

		int fomationingNum = 0;
		for (int k = 0; k < form_data.pcard_id.Length; k++)
		{
			if (form_data.pcard_id[k] != 0)
			{
				fomationingNum++;
			}
		}

		ulong topPcardId = 0;

		for ( int i = 0; i < unit_list_data.Count; i++)
		{
			if (CheckUnitListEnableFilter(unit_list_data[i]))
			{
				// Without a selected slot, every unit that passes the filter is listed in sorted
				// order.
				if (m_selectMember != NO_SELECT_MEMBER)
				{
					if (unit_list_data[i].pcard_id != form_data.pcard_id[m_selectMember])
					{
						sort_list_data.Add(unit_list_data[i]);
					}
					else
					{
						sort_list_data.Insert(0, unit_list_data[i]);

						// 編成したキャラＩＤによってUnitListSortFilterDlgManager.FilterStateが変わるので、
						// キャラのＩＤを保存しておく
						topPcardId = unit_list_data[i].pcard_id;
					}
				}
				else
				{
					sort_list_data.Add(unit_list_data[i]);
				}

				filteringNum++;
			}
		}
	
		UnitIconGroupManager.OpenUnitIconGroup(sort_list_data, 1, 
						  					   true, UnitIcon.INFO_TYPE.NORMAL, 
					   	  					   UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.FilterState, 
						  					   UnitIconGroup.LIST_TYPE.NORMAL);

		// This stays 0 when no slot is selected or when the slot's unit was not listed.
		UnitListSortFilterDlgManager.m_topPcard_id = topPcardId;
	}

	//***********************************************
	//ボタンが押されたときに呼ばれる関数

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void ClickReturnBtn()
	{
		GlobalData.UnitData user_home_unit_data = GlobalData.GetUserHomeUnit();

		// Back moves up one level from whatever state is current.
		switch ((STATE)GetState())
		{
		// From the menu it leaves for the home scene, but does nothing while a server access is
		// running or while no SceneManager instance exists.
		case STATE.MENU_WAIT:
			// サーバーと通信中
			if (ServerData.ServerAccess)
			{
				return;
			}

			// ホーム画面に遷移
			if (SceneManager.IsCreateInstance() == false)
			{
				return;
			}
			AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);

			SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
			break;
		case STATE.PLAYER_CONTROL_WAIT:
			// From a list opened for a slot, it returns to the slots without changing the
			// formation; from the slot view itself, it returns to the menu.
			if (m_selectMember != NO_SELECT_MEMBER)
			{
				m_unitSelectMng.SetActive(false);
				UnitIconGroupManager.CloseUnitIconGroup();

				m_formationMng.SetActive(true);
				m_selectMember = NO_SELECT_MEMBER;
				m_formationSlotGroup.UpdateData();

				m_formationScore.SetScore(-1, null);
			}
			else
			{
				m_formationMng.SetActive(false);

				m_menuUI.SetActive(true);
				m_standCharacter.Init();
				if ( user_home_unit_data != null )
				{
					StartCoroutine(m_standCharacter.StartLoadData(user_home_unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName(user_home_unit_data.equip_pcostume_id)));
				}
				SetState(new Updater(MenuWait), ( int )STATE.MENU_WAIT);

				CheckNewIcon();
			}
		
			break;
		// Hides the effect dialog and restores the menu, the stand character and the NEW mark, the
		// same as the other menu returns.
		case STATE.CHECK_FORMATION_EFFECT:
			m_formationEffectDlg.SetActive(false);

			m_menuUI.SetActive(true);
			m_standCharacter.Init();
			if ( user_home_unit_data != null )
			{
				StartCoroutine(m_standCharacter.StartLoadData(user_home_unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName(user_home_unit_data.equip_pcostume_id)));
			}
			SetState(new Updater(MenuWait), ( int )STATE.MENU_WAIT);

			CheckNewIcon();

			break;
		// Closes the browse-only unit list and returns to the menu.
		case STATE.UNIT_LIST_WAIT:
		{
			m_unitSelectMng.SetActive(false);
			UnitIconGroupManager.CloseUnitIconGroup();

			m_menuUI.SetActive(true);
			m_standCharacter.Init();
			if ( user_home_unit_data != null )
			{
				StartCoroutine(m_standCharacter.StartLoadData(user_home_unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName(user_home_unit_data.equip_pcostume_id)));
			}
			SetState(new Updater(MenuWait), ( int )STATE.MENU_WAIT);

			CheckNewIcon();
		}

			break;
		// Closes the retire panel and returns to the menu.
		case STATE.YUNIT_RETIRE_WAIT:
			m_retireObject.SetActive(false);
			m_menuUI.SetActive(true);
			m_standCharacter.Init();
			if ( user_home_unit_data != null )
			{
				StartCoroutine(m_standCharacter.StartLoadData(user_home_unit_data.stand_img, 0, GlobalData.GetCostumeStandImageName(user_home_unit_data.equip_pcostume_id)));
			}
			SetState(new Updater(MenuWait), ( int )STATE.MENU_WAIT);

			CheckNewIcon();

			break;
		// NONE, INIT and LOAD_WAIT ignore the back button.
		default:
			break;
		}
	}

	/// <summary>
	/// 所持リスト一覧
	/// </summary>
	public void ClickListBtn()
	{
		// The menu UI is left as it is, and m_selectMember is normally NO_SELECT_MEMBER while in
		// the menu, so SetUnitList neither filters nor reorders.
		m_unitSelectMng.SetActive(true);
		m_formationMng.SetActive(false);

		List<GlobalData.UnitData> unit_list_data = GlobalData.GetUnitListData();
		SetUnitList();

		SetState(new Updater(UnitListWait), ( int )STATE.UNIT_LIST_WAIT);
	}

	/// <summary>
	/// 編成をクリック
	/// </summary>
	public void ClickFormBtn()
	{
		// Clearing the selection first means no slot is treated as being changed when the slots
		// are shown.
		m_selectMember = NO_SELECT_MEMBER;

		m_menuUI.SetActive(false);
		m_formationMng.SetActive(true);
		m_formationSlotGroup.Init(true);
		m_formationSlotGroup.SetData(false);
		SDModelUpdate();

		SetState(new Updater(PlayerControlWait), ( int )STATE.PLAYER_CONTROL_WAIT);

		m_formationScore.SetScore(-1, null);
	}

	/// <summary>
	/// 退役ボタンをクリック
	/// </summary>
	public void ClickRetireBtn()
	{
		m_menuUI.SetActive(false);
		m_retireObject.SetActive(true);
		m_retireObject.GetComponent<FormationRetireDlg>().Init();

		// Reuses the empty FormationEffectWait updater under the YUNIT_RETIRE_WAIT state value,
		// which ClickReturnBtn checks.
		SetState(new Updater(FormationEffectWait), ( int )STATE.YUNIT_RETIRE_WAIT);
	}

	/// <summary>
	/// 効果ボタンをクリック
	/// </summary>
	public void ClickEffectBtn()
	{
		m_menuUI.SetActive(false);
		m_formationEffectDlg.SetActive(true);
		m_formationEffectDlg.GetComponent<FormationEffectDlg>().OpenDlg();

		SetState(new Updater(FormationEffectWait), ( int )STATE.CHECK_FORMATION_EFFECT);
	}
	
	/// <summary>
	/// 所持リストのフィルタリングチェック
	/// </summary>
	/// <param name="unit"></param>
	/// <returns></returns>
	public bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
	{
		// With no slot selected, every unit passes; otherwise, a unit fails when another slot
		// holds a different copy of the same card_id. For example, with copy X of card 5 in slot 0
		// and slot 1 selected, copy Y of card 5 fails while X passes, and SetMember would then
		// swap X in.
		bool isEnable = true;

		if (m_selectMember != NO_SELECT_MEMBER)
		{
			GlobalData.UserFormationData formation_data = GlobalData.GetUserFormationForwardData();
			for (int j = 0; j < formation_data.pcard_id.Length; j++)
			{
				if (formation_data.pcard_id[j] != 0)
				{
					GlobalData.UnitData sub_unit = GlobalData.GetUnitData(formation_data.pcard_id[j]);
					if (sub_unit.card_id == unit.card_id)
					{
						if (j != m_selectMember && sub_unit.pcard_id != unit.pcard_id)
						{
							isEnable = false;
							break;
						}
						else
						{
							isEnable = true;
							break;
						}
					}
				}
			}

			// The unit currently in the selected slot is always listed, whatever the loop decided.
			if (unit.pcard_id == formation_data.pcard_id[m_selectMember])
			{
				isEnable = true;
			}
		}

		return isEnable;
	}

	/// <summary>
	/// 更新告知マークチェック
	/// </summary>
	private void CheckNewIcon()
	{
		// The NEW mark shows when at least one owned unit has new_flg equal to 1; an empty unit
		// list hides it.
		bool is_show = false;

		List<GlobalData.UnitData> unit_datas = GlobalData.GetUnitListData();
		for (int i = 0; i < unit_datas.Count; i++)
		{
			if (unit_datas[i].new_flg == 1)
			{
				is_show = true;
				break;
			}
		}

		m_newImage.enabled = is_show;
	}
}
