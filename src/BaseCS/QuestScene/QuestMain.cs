/*
 * Drives the quest scene as a state machine that shows one of four panels at a time: country
 * select, map select, friend select and quest start. Active enters INIT, Init resets and hides the
 * panels, and LoadWait waits for QuestData and then picks the first screen, restoring the previous
 * map from GlobalData.m_PreBattleData when one is recorded. Public click handlers act only in the
 * states listed in their guards. Each moves to the matching state of the current mode (story, day
 * of the week or event), and ClickReturnBtn walks those steps backwards. The selected tab is kept
 * in static fields, so it is shared with listeners registered through
 * RegisterTabSelectionListener.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエストメインクラス.
/// </summary> 
public class QuestMain : BaseMain
{
	/// <summary>
	/// Callback raised with the new tab index whenever CurrentTabSelection changes value.
	/// </summary>
	public delegate void TabSelectionHandler(int tabNr);

	/// <summary>
	/// States come in story, day-of-week and event groups; GetMode maps each group to a MODE, and
	/// NONE, INIT and LOAD_WAIT fall through to STORY.
	/// </summary>
	protected enum STATE
	{
		NONE,
		INIT,
		LOAD_WAIT,
        STORY_COUNTRY_SELECT,
        STORY_STAGE_SELECT,
        STORY_MAP_SELECT,
        STORY_FRIEND_SELECT,
        STORY_FRIEND_SLOT_SELECT,
        STORY_QUEST_START_WAIT,

        DAY_OF_THE_WEEK_SELECT,
        DAY_OF_THE_WEEK_MAP_SELECT,
        DAY_OF_THE_WEEK_FRIEND_SELECT,
        DAY_OF_THE_WEEK_FRIEND_SLOT_SELECT,
        DAY_OF_THE_WEEK_QUEST_START_WAIT,

        EVENT_SELECT,
        EVENT_FRIEND_SELECT,
        EVENT_QUEST_FRIEND_SLOT_SELECT,
        EVENT_QUEST_START_WAIT,
	}

	/// <summary>
	/// MODE values differ from the tab indices used with CurrentTabSelection: the story tab is 1
	/// and the day-of-week tab is 0, while STORY is 0 and DAY_OF_THE_WEEK is 1.
	/// </summary>
	public enum MODE
	{
		STORY = 0,
		DAY_OF_THE_WEEK = 1,
        EVENT = 2,
	}

    public const byte MAX_FRIEND = 1;

    public QuestData m_questData;

    [SerializeField]
    GameObject m_countrySelectUI;
    [SerializeField]
    GameObject m_mapSelectUI;
    [SerializeField]
    GameObject m_friendSelectUI;
    [SerializeField]
    GameObject m_questStartUI;

    [SerializeField]
    HomeUserStatusMng m_statusMng;

    [SerializeField]
    QuestTubBtn m_questTubBtnG;

    [SerializeField]
    QuestMapSelectMng m_questMapSelectMng;

    [SerializeField]
    QuestOilOverDlg m_QuestOilOverDlg;
    [SerializeField]
    GameObject m_OilOverSupplyCanDlg;

	/// <summary>
	/// Static, so the value and the listener list are shared by all instances and outlive any one
	/// scene object; a listener stays referenced until it is unregistered.
	/// </summary>
	private static int	s_currentTabSelection;
	private static TabSelectionHandler OnTabChanged;

    //選択キャラの情報
    public GlobalData.UnitData m_selectUnitData;
    //一時的な保管場所っていうか一時置き場所
    private GlobalData.FriendData m_atimeFriendData;

    protected override string GetStateName(byte state)
    {
        return ((STATE)state).ToString();
    }

    /// <summary>
    /// The setter notifies only on a real change: setting 1 while the value is already 1 raises no
    /// event.
    /// </summary>
    private static int CurrentTabSelection
    {
        get
        {
            return s_currentTabSelection;
        }
        set
        {
            if (s_currentTabSelection != value)
            {
                s_currentTabSelection = value;

                if (OnTabChanged != null)
                {
                    OnTabChanged(CurrentTabSelection);
                }
            }
        }
    }

	/// <summary>
	/// Returns the current tab because the handler fires only on later changes, so a new listener
	/// can sync its display straight away.
	/// </summary>
	public static int RegisterTabSelectionListener(TabSelectionHandler listener)
	{
		OnTabChanged += listener;

		return QuestMain.CurrentTabSelection;
	}

	public static void UnregisterTabSelectionListener(TabSelectionHandler listener)
	{
		OnTabChanged -= listener;
	}


    void Start()
    {
        // Start always opens with the story tab (index 1) selected.
        CurrentTabSelection = 1;
        //BGM再生.
        AudioMain.PlayBGM(AudioMain.BGM.QUEST, true);
        m_statusMng.gameObject.SetActive(true);
    }

    void Update()
    {
        // Update runs whatever GetUpdater returns each frame and does nothing when it is null.
        if (GetUpdater != null)
            GetUpdater();
    }

    // アクティブ化.
    public override void Active()
    {
        // Activation always restarts the flow from INIT; the tab buttons are shown before loading
        // ends.
        SetState(Init, (byte)STATE.INIT);
        m_questTubBtnG.gameObject.SetActive(true);
    }

    // 初期化.
    void Init()
    {
        // Each manager is initialised while its panel is still active, and all four panels are
        // hidden before waiting for data.
        m_countrySelectUI.GetComponent<QuestCountrySelectMng>().Init();
        m_mapSelectUI.GetComponent<QuestMapSelectMng>().Init();
        m_friendSelectUI.GetComponent<QuestFriendSelectMng>().Init();
        m_questStartUI.GetComponent<QuestStartMng>().Init();
        m_countrySelectUI.SetActive(false);
        m_mapSelectUI.SetActive(false);
        m_friendSelectUI.SetActive(false);
        m_questStartUI.SetActive(false);
        // From here on, LoadWait stays the handler until the data reports IsFinish, because no
        // other line leaves LOAD_WAIT.
        SetState(LoadWait, (byte)STATE.LOAD_WAIT);
    }

    // データロード待.
    void LoadWait()
    {
        // Country and map lists are refreshed whenever their own data part is ready, even before
        // the whole QuestData is finished.
        if (m_questData.CountryDataFinshed)
        {
            m_countrySelectUI.GetComponent<QuestCountrySelectMng>().Init();
            m_countrySelectUI.GetComponent<QuestCountrySelectMng>().SetData(m_questData.m_countryData);
        }
        if (m_questData.MapDataFinshed)
        {
            m_mapSelectUI.GetComponent<QuestMapSelectMng>().Init();
            m_mapSelectUI.GetComponent<QuestMapSelectMng>().SetData();
        }
        if (m_questData == null)
        {
            return;
        }
        if(m_questData.IsFinish())
        {
            m_statusMng.SetUserStatus();
            m_friendSelectUI.GetComponent<QuestFriendSelectMng>().Init();
            m_questStartUI.GetComponent<QuestStartMng>().Init();
            m_friendSelectUI.GetComponent<QuestFriendSelectMng>().SetData(m_questData.m_questAllData.friend_data);

            // With no record of an earlier battle (null or map_id 0), the scene starts fresh at
            // story country select.
            if (GlobalData.m_PreBattleData == null || GlobalData.m_PreBattleData.map_id == 0)
            {
                SetState(CountrySelect, (byte)STATE.STORY_COUNTRY_SELECT);
                m_countrySelectUI.SetActive(true);
                m_questTubBtnG.gameObject.SetActive(true);
            }
            else if(GlobalData.m_PreBattleData.day_of_the_week_no != -1)
            {
                SelectDayOfTheWeekTab();
                m_questMapSelectMng.ClickDayOfTheWeekBtn(GlobalData.m_PreBattleData.day_of_the_week_no);
                // Clearing map_id makes the next entry to the scene take the fresh-start branch.
                GlobalData.m_PreBattleData.map_id = 0;
                SetState(CountrySelect, (byte)STATE.DAY_OF_THE_WEEK_MAP_SELECT);
            }
            else  if(GlobalData.m_PreBattleData.isEventMap
                && SceneManager.PreviousScene == SceneManager.GAME_SCENE.RESULT)
            {
                SelectEventTab();
                GlobalData.m_PreBattleData.map_id = 0;
            }
            else
            {
                // Rebuilds the story screen as it was just after opening a map list, with tabs
                // hidden and the stage list of the stored country open.
                m_countrySelectUI.SetActive(false);

                //マップを開いた後の状態にしておく
                m_questTubBtnG.gameObject.SetActive(false);
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenStageList(GlobalData.m_PreBattleData.country_id, true);
                uint stageId = 0;
                int i = 0;
                ServerData.QuestMapData eventData;
                eventData = new ServerData.QuestMapData();
                // Linear search over all maps for the stored map_id; a later match overwrites an
                // earlier one, and with no match stageId stays 0 and OpenMapList(0) is called.
                for (i = 0; i < m_questData.m_questAllData.map_data.Length; i++)
                {
                    if (m_questData.m_questAllData.map_data[i].map_id == GlobalData.m_PreBattleData.map_id)
                    {
                        eventData = m_questData.m_questAllData.map_data[i];
                        stageId = eventData.stage_id;
                    }
                }
                m_mapSelectUI.SetActive(true);
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().SetDifficulty(GlobalData.m_PreBattleData.difficulty);
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenMapList(stageId);
                SetState(MapSelect, (byte)STATE.STORY_MAP_SELECT);
                GlobalData.m_PreBattleData.map_id = 0;
                
            }
        }
        //ローカル再生用
        StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());
    }

    // ストーリー国選択.
    void CountrySelect()
    {
    }

    // ストーリーステージ選択.
    void StageSelect()
    {
    }

    // ストーリーマップ選択.
    void MapSelect()
    {
    }

    // 友達選択.
    void FriendSelect()
    {
    }

    // クエスト開始待ち.
    void QuestStartWait()
    {
    }


    // 国選択.
    public void SelectCountry(ushort countryId)
    {
        // Ignored outside STORY_COUNTRY_SELECT, so a second click after the change of state does
        // nothing.
        if (GetState() == (byte)STATE.STORY_COUNTRY_SELECT)
        {
            m_countrySelectUI.SetActive(false);

            m_questTubBtnG.gameObject.SetActive(false);
            m_mapSelectUI.SetActive(true);
            m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenStageList(countryId, false);
            SetState(StageSelect, (byte)STATE.STORY_STAGE_SELECT);

            // The chosen country is recorded so that ClickReturnBtn and LoadWait can reopen this
            // country's stage list later.
            GlobalData.m_PreBattleData.country_id = countryId;
        }
    }

    // ステージ選択.
    public void SelectStage(ServerData.QuestStageData data)
    {
        // Moves from stage list to map list only in STORY_STAGE_SELECT.
        if (GetState() == (byte)STATE.STORY_STAGE_SELECT)
        {
            m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenMapList(data.stage_id);
            SetState(MapSelect, (byte)STATE.STORY_MAP_SELECT);
        }
    }

    // マップ選択.
    public void SelectMap(ServerData.QuestMapData data)
    {
        // DAY_OF_THE_WEEK_SELECT is not accepted: a day button must first move the state to
        // DAY_OF_THE_WEEK_MAP_SELECT via ClickDayOfTheWeekBtn.
        if (GetState() == (byte)STATE.STORY_MAP_SELECT
            || GetState() == (byte)STATE.DAY_OF_THE_WEEK_MAP_SELECT
            || GetState() == (byte)STATE.EVENT_SELECT)
        {
            m_mapSelectUI.SetActive(false);
            m_questStartUI.SetActive(true);
            m_questStartUI.GetComponent<QuestStartMng>().SetData(data);
            // The user status bar is hidden while the quest start panel is shown; the return cases
            // for the start-wait states show it again.
            m_statusMng.gameObject.SetActive(false);
            switch ((STATE)GetState())
            {
                case STATE.STORY_MAP_SELECT:
                    SetState(QuestStartWait, (byte)STATE.STORY_QUEST_START_WAIT);
                    break;
                case STATE.DAY_OF_THE_WEEK_MAP_SELECT:
                    SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT);
                    break;
                case STATE.EVENT_SELECT:
                    SetState(QuestStartWait, (byte)STATE.EVENT_QUEST_START_WAIT);
                    break;
            }
        }
    }

    // 友達選択.
    public IEnumerator SelectFriendStart()
    {
        // Coroutine; the state guard is checked before the sprite wait, and GetState is read again
        // after it to choose the next state.
        if (GetState() == (byte)STATE.STORY_QUEST_START_WAIT
            || GetState() == (byte)STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT
            || GetState() == (byte)STATE.EVENT_QUEST_START_WAIT)
        {
            //読み込み
            yield return LoadFriendSprites();

            m_questStartUI.SetActive(false);
            m_friendSelectUI.SetActive(true);
            m_friendSelectUI.GetComponent<QuestFriendSelectMng>().OpenFriendList();
            switch ((STATE)GetState())
            {
                case STATE.STORY_QUEST_START_WAIT:
                    SetState(FriendSelect, (byte)STATE.STORY_FRIEND_SELECT);
                    break;
                case STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT:
                    SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_FRIEND_SELECT);
                    break;
                case STATE.EVENT_QUEST_START_WAIT:
                    SetState(QuestStartWait, (byte)STATE.EVENT_FRIEND_SELECT);
                    break;
            }
        }
    }

    //友達のスプライト読み込み待機用
    private IEnumerator LoadFriendSprites()
    {
        // With null or empty friend data nothing is loaded and the friend list keeps the data
        // given to it in LoadWait.
        if (m_questData.m_questAllData.friend_data != null && m_questData.m_questAllData.friend_data.Length > 0)
        {
            bool allSpritesLoaded = false;
            LoadWaitDlgManager.LoadStart(true, 0.5f);
            // Polling loop: each pass checks every friend's icon and, if any is still null, yields
            // LoadOnlyUnitIconPartsSprite before checking again.
            while (!allSpritesLoaded)
            {
                allSpritesLoaded = true;
                for (int i = 0; i < m_questData.m_questAllData.friend_data.Length ; i++)
                {
                    Sprite sprite = GlobalData.GetUnitIconSprite(
                         m_questData.m_questAllData.friend_data[i].unit.card_id,
                         m_questData.m_questAllData.friend_data[i].unit.rare,
                         m_questData.m_questAllData.friend_data[i].unit.equip_pcostume_id);
					if (sprite == null)
                    {
                        allSpritesLoaded = false;
                    }
                }
                yield return GlobalData.LoadOnlyUnitIconPartsSprite();
            }

            // The loading dialog opened before the loop is closed only after a pass finds all
            // icons, and the list is then refilled with the same data.
            LoadWaitDlgManager.LoadEnd();
            m_friendSelectUI.GetComponent<QuestFriendSelectMng>().SetData(m_questData.m_questAllData.friend_data);
        }
    }

    // 友達選択.
    public void SelectFriend(GlobalData.FriendData data)
    {
        // The chosen friend is not placed yet; it is kept in m_atimeFriendData until the player
        // clicks a slot, which ClickFriendSlot handles.
        if (GetState() == (byte)STATE.STORY_FRIEND_SELECT || GetState() == (byte)STATE.DAY_OF_THE_WEEK_FRIEND_SELECT
            || GetState() == (byte)STATE.EVENT_FRIEND_SELECT)
        {
            m_friendSelectUI.SetActive(false);
            m_questStartUI.SetActive(true);
            m_atimeFriendData = data;
            m_questStartUI.GetComponent<QuestStartMng>().ChangeUnderExample(true);
            m_questStartUI.GetComponent<QuestStartMng>().CloseFriend();
            // Enters slot-pick mode on the start panel; IsFriendSlotSel reports true in the
            // slot-select states set below.
            m_questStartUI.GetComponent<QuestStartMng>().SetFormationSlotPlus(true);
            switch ((STATE)GetState())
            {
                case STATE.STORY_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.STORY_FRIEND_SLOT_SELECT);
                    break;
                case STATE.DAY_OF_THE_WEEK_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_FRIEND_SLOT_SELECT);
                    break;
                case STATE.EVENT_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.EVENT_QUEST_FRIEND_SLOT_SELECT);
                    break;
            }
        }
    }

    //スロットの表示を閉じる
    public void CloseFriendList()
    {
        // Closes the list without storing a friend and returns to the start-wait state of the same
        // mode.
        if (GetState() == (byte)STATE.STORY_FRIEND_SELECT 
            || GetState() == (byte)STATE.DAY_OF_THE_WEEK_FRIEND_SELECT
            || GetState() == (byte)STATE.EVENT_FRIEND_SELECT)
        {
            m_friendSelectUI.SetActive(false);
            m_questStartUI.SetActive(true);

            m_questStartUI.GetComponent<QuestStartMng>().CloseFriend();

            switch ((STATE)GetState())
            {
                case STATE.STORY_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.STORY_QUEST_START_WAIT);
                    break;
                case STATE.DAY_OF_THE_WEEK_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT);
                    break;
                case STATE.EVENT_FRIEND_SELECT:
                    SetState(QuestStartWait, (byte)STATE.EVENT_QUEST_START_WAIT);
                    break;
            }
        }
    }

    public void SelectStoryTab()
    {
        // Forces story country select whatever the current state was.
        CurrentTabSelection = 1;
        m_mapSelectUI.SetActive(false);
        m_countrySelectUI.SetActive(true);
        SetState(MapSelect, (byte)STATE.STORY_COUNTRY_SELECT);
    }

    public void SelectDayOfTheWeekTab()
    {
        CurrentTabSelection = 0;
        m_mapSelectUI.SetActive(true);
        m_countrySelectUI.SetActive(false);
        m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenDayOfTheWeekMapList();
        // Sets DAY_OF_THE_WEEK_SELECT, the day list level, not the map level that SelectMap
        // accepts.
        SetState(MapSelect, (byte)STATE.DAY_OF_THE_WEEK_SELECT);
    }

    public void SelectEventTab()
    {
        CurrentTabSelection = 2;

        m_mapSelectUI.SetActive(true);
        m_countrySelectUI.SetActive(false);

        // The event tab hides the tab buttons; leaving via ClickReturnBtn from EVENT_SELECT shows
        // them again.
        m_questTubBtnG.gameObject.SetActive(false);

        m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenEventMapList();
        SetState(MapSelect, (byte)STATE.EVENT_SELECT);
    }

    /// <summary>
    /// Only changes the state; the day's map list is opened by the caller.
    /// </summary>
    public void ClickDayOfTheWeekBtn()
    {
        SetState(MapSelect, (byte)STATE.DAY_OF_THE_WEEK_MAP_SELECT);
    }

    public void ClickReturnBtn()
    {
        // Clears the battle log entry that QuestMapDataDlg.ClickCheckBtn fills, on every return
        // press.
        EventLog.CurrentBattle = null;

        // Each case moves back one screen in its mode; states with no case, such as the
        // friend-slot states, leave everything as it is.
        switch ((STATE)GetState())
        {
            case STATE.STORY_COUNTRY_SELECT:
            case STATE.DAY_OF_THE_WEEK_SELECT:

                // Leaves for the home scene from the top screens, and does nothing if the
                // SceneManager instance does not exist.
                if (!SceneManager.IsCreateInstance())
                {
                    return;
                }

                AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);
                SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);

                break;
            case STATE.STORY_STAGE_SELECT:
            // Returning from the event list lands on story country select, not on a previous tab.
            case STATE.EVENT_SELECT:
                CurrentTabSelection = 1;
                SetState(CountrySelect, (byte)STATE.STORY_COUNTRY_SELECT);
                m_countrySelectUI.SetActive(true);
                m_questTubBtnG.gameObject.SetActive(true);
                m_mapSelectUI.SetActive(false);
                break;
            case STATE.STORY_MAP_SELECT:
                SetState(StageSelect, (byte)STATE.STORY_STAGE_SELECT);
                // Reopens the stage list of the country stored by SelectCountry, then closes the
                // map list.
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().OpenStageList(GlobalData.m_PreBattleData.country_id, false);
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().CloseMapList();
                break;
            case STATE.STORY_FRIEND_SELECT:
                SetState(QuestStartWait, (byte)STATE.STORY_QUEST_START_WAIT);
                m_questStartUI.SetActive(true);
                m_friendSelectUI.SetActive(false);
                break;
            case STATE.STORY_QUEST_START_WAIT:
                SetState(MapSelect, (byte)STATE.STORY_MAP_SELECT);
                m_mapSelectUI.SetActive(true);
                m_questStartUI.SetActive(false);
                m_statusMng.gameObject.SetActive(true);
                break;
            case STATE.DAY_OF_THE_WEEK_FRIEND_SELECT:
                SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT);
                m_questStartUI.SetActive(true);
                m_friendSelectUI.SetActive(false);
                break;
            case STATE.DAY_OF_THE_WEEK_MAP_SELECT:
                SetState(MapSelect, (byte)STATE.DAY_OF_THE_WEEK_SELECT);
                // Going back from a day's maps resets the tab to index 0 and shows the day-of-week
                // text again.
                CurrentTabSelection = 0;

                m_mapSelectUI.GetComponent<QuestMapSelectMng>().ChangeDayOfTheWeekParent(false);
                m_questTubBtnG.gameObject.SetActive(true);
                m_questMapSelectMng.m_dayOfTheWeekTextObj.SetActive(true);
                break;
            case STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT:
                SetState(MapSelect, (byte)STATE.DAY_OF_THE_WEEK_MAP_SELECT);
                m_mapSelectUI.SetActive(true);
            
                m_mapSelectUI.GetComponent<QuestMapSelectMng>().ChangeDayOfTheWeekParent(true);

                m_questStartUI.SetActive(false);
                m_statusMng.gameObject.SetActive(true);
                break;
            case STATE.EVENT_FRIEND_SELECT:
                SetState(QuestStartWait, (byte)STATE.EVENT_QUEST_START_WAIT);
                m_questStartUI.SetActive(true);
                m_friendSelectUI.SetActive(false);
                break;
            case STATE.EVENT_QUEST_START_WAIT:
                SetState(MapSelect, (byte)STATE.EVENT_SELECT);
                m_mapSelectUI.SetActive(true);
                m_questStartUI.SetActive(false);
                m_statusMng.gameObject.SetActive(true);
                break;
        }
    }

    public void OpenCharInfoDlg(GlobalData.UnitData unit, UnitIcon icon)
    {
        // Keeps the unit in a public field that other code can read after the dialog opens.
        m_selectUnitData = unit;
        CharInformationDlgManager.OpenCharInformationDlg(unit, icon, false, null);
    }
    //編成画面じゃなくても開けるようにしてみる
    public void OpenFriendCharInfoDlg(GlobalData.FriendData unit)
    {
        CharInformationDlgManager.OpenCharInformationDlg(unit.unit, null, true, null);
    }

    public void UserStatusUpdate()
    {
        m_statusMng.SetUserStatus();
    }

    //現在選択している種類を返す(0→ストーリー,1→曜日クエスト,2→イベント)
    public MODE GetMode()
    {
        // STORY_FRIEND_SLOT_SELECT has no case here but still yields STORY through the final
        // return.
        switch ((STATE)GetState())
        {
            case STATE.STORY_COUNTRY_SELECT:
            case STATE.STORY_STAGE_SELECT:
            case STATE.STORY_MAP_SELECT:
            case STATE.STORY_FRIEND_SELECT:
            case STATE.STORY_QUEST_START_WAIT:
                return MODE.STORY;

            case STATE.DAY_OF_THE_WEEK_SELECT:
            case STATE.DAY_OF_THE_WEEK_MAP_SELECT:
            case STATE.DAY_OF_THE_WEEK_FRIEND_SELECT:
            case STATE.DAY_OF_THE_WEEK_FRIEND_SLOT_SELECT:
            case STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT:
                return MODE.DAY_OF_THE_WEEK;

            case STATE.EVENT_SELECT:
            case STATE.EVENT_FRIEND_SELECT:
            case STATE.EVENT_QUEST_FRIEND_SLOT_SELECT:
            case STATE.EVENT_QUEST_START_WAIT:
                return MODE.EVENT;
        }

        return MODE.STORY;
    }

    //フレンドの選択画面か
    public bool IsFriendSlotSel()
    {
        // True only in the three slot-select states entered by SelectFriend.
        if (GetState() == (byte)STATE.STORY_FRIEND_SLOT_SELECT ||
            GetState() == (byte)STATE.DAY_OF_THE_WEEK_FRIEND_SLOT_SELECT ||
            GetState() == (byte)STATE.EVENT_QUEST_FRIEND_SLOT_SELECT)
            return true;

        return false;
    }

    //フレンドスロットが押されたときの処理（表示するスプライトを変更したりしてコントロールする）
    public void ClickFriendSlot()
    {
        // Places the friend stored by SelectFriend, then returns to start-wait; m_atimeFriendData
        // is not cleared.
        m_questStartUI.GetComponent<QuestStartMng>().SelectFriend(m_atimeFriendData);
        CancelFriendSelMode();
    }

    public void CancelFriendSelMode()
    {
        // Outside the slot-select states this does nothing.
        switch ((STATE)GetState())
        {
            case STATE.STORY_FRIEND_SLOT_SELECT:
                SetState(QuestStartWait, (byte)STATE.STORY_QUEST_START_WAIT);
                break;
            case STATE.DAY_OF_THE_WEEK_FRIEND_SLOT_SELECT:
                SetState(QuestStartWait, (byte)STATE.DAY_OF_THE_WEEK_QUEST_START_WAIT);
                break;
            case STATE.EVENT_QUEST_FRIEND_SLOT_SELECT:
                SetState(QuestStartWait, (byte)STATE.EVENT_QUEST_START_WAIT);
                break;
            default:
                break;
        }
    }
    public void ChangeActiveTab(bool on)
    {
        m_questTubBtnG.gameObject.SetActive(on);
    }

    /// <summary>
    /// エルミのレアメダル購入画面を呼び出す
    /// </summary>
    public void ClickPurchaseBtn()
    {
        ///ログ用処理
        string eventName = "OpenMoeCoinShop";
        // Logs the shop opening with From set to Quest before showing the purchase dialog.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("From", "Quest");
        EventLog.Log(eventName, parameters);

        IAPButtonManager.OpenPurchaseDlg();
    }

    //ゴールド購入画面へ飛ぶ
    public void ClickGold()
    {
        // Ignored while ServerData.ServerAccess is true or when no SceneManager instance exists.
        if (ServerData.ServerAccess)
        {
            return;
        }

        if (!SceneManager.IsCreateInstance())
        {
            return;
        }

        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SHOP);
        SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);
    }

    //AP補充アイテム使用画面を開く
    public void ClickOil()
    {
        // Opens the oil dialog with false as the second argument; QuestMapDataDlg passes true when
        // oil is short.
        m_QuestOilOverDlg.Init(m_questData.m_questAllData.oil_supply_can_itemData, false);
    }
}
