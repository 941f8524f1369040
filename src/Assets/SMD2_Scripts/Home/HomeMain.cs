/*
 * Runs the home screen as a small state machine. Active enters INIT; Init prepares the dialogs and
 * queues weekly ranking reward popups; LoadWait waits for HomeData to finish, then fills the
 * status bar and standing character; PlayerControlWait holds until the pre-registration check
 * settles before showing login bonus or news and the new-item badges. Update calls the updater
 * that SetState last installed, once per frame. The remaining public methods are button handlers
 * that open dialogs, send present and login bonus requests through HomeData, or change scene. Two
 * static flags outlive the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomeMain : BaseMain
{
    // データホルダー
    [SerializeField] HomeData m_homeData;
    [SerializeField] HomeUserStatusMng m_statusMng;
    [SerializeField] StandCharacter m_standCharMng;
    [SerializeField] LoginBonusMng m_loginBonusMng;
    [SerializeField] MissionMng m_missionMng;
    [SerializeField] FriendMng m_friendDlgMng;
    [SerializeField] GameObject m_lvUpDlgMng;
    [SerializeField] HomePresentDlgMng m_presentDlgMng;
    [SerializeField] GameObject m_configDlgMng;
    [SerializeField] NewsDlgManager m_NewsDlgMng;

    [SerializeField] GameObject m_newPresentObj;
    [SerializeField] GameObject m_newMissionObj;
    [SerializeField] GameObject m_newFriendEntryObj;
    [SerializeField] Spine.Unity.SkeletonGraphic m_QuestSpineBtn;
    [SerializeField] QuestOilOverDlg m_OilCheckDlg;
    [SerializeField] GameObject m_OilOverSupplyCanDlg;
    [SerializeField] PreRegistrationDlgMng m_PreRegistrationDlgMng;
    [SerializeField] HomeMilitaryHistory m_MilitaryHistoryUI;

    // ステート
    protected enum STATE : int
    {
        NONE = 0,		// 初期状態
        INIT,            // 初期化
        LOAD_WAIT,		// ロード完了待ち
        PLAYER_CONTROL_WAIT,
        PLAYER_CONTROL,			// プレイヤー操作待ち
    }


    // キャラ用スタンドキャラ
    // プロパティ
    public StandCharacter StandCharMng
    {
        get
        {
            return m_standCharMng;
        }
    }

    // ゲーム情報取得
    protected override string GetStateName(byte state)
    {
        // Turns the byte stored by SetState back into its enum name, so 2 gives LOAD_WAIT.
        return ((STATE)state).ToString();
    }

    private void Start()
    {
        AudioMain.PlayBGM(AudioMain.BGM.HOME, true, 0, true, 0.0f, false);

        // Reset on scene start, so a flag left true elsewhere doesn't suppress the overlay in
        // PresentReceive.
        IgnoreServerLoadScreen = false;
    }

    void Update()
    {
        // Each frame runs the step stored by the last SetState call.
        if (null != GetUpdater)
        {
            GetUpdater();
        }
    }

    // アクティブ化
    public override void Active()
    {
        // Starting point of the home flow; Init runs on the next Update.
        SetState(new Updater(Init), (byte)STATE.INIT);
    }

    // 初期化
    private void Init()
    {
        // The state switches first, so the next frame already polls LoadWait.
        SetState(new Updater(LoadWait), (byte)STATE.LOAD_WAIT);

        m_presentDlgMng.Init();
        m_loginBonusMng.gameObject.SetActive(true);
        m_missionMng.gameObject.SetActive(true);
        m_friendDlgMng.gameObject.SetActive(true);
        m_presentDlgMng.gameObject.SetActive(false);

        // The managers are activated just above, so each Init runs on an active object.
        m_loginBonusMng.Init();
        m_missionMng.Init();
        m_friendDlgMng.Init();


        m_lvUpDlgMng.SetActive(false);
        m_configDlgMng.SetActive(false);


        // Queues any unseen weekly ranking reward popups before loading finishes.
        HandleWeeklyRewardItems();
    }

    /// <summary>
    /// Scans the present list for weekly ranking rewards that are neither received nor shown: up to
    /// two top-rank entries plus one class money and one class item entry. A pair is shown in one
    /// combined ItemDialog and a single entry on its own; afterwards their show flags are sent to
    /// the server.
    /// </summary>
    void HandleWeeklyRewardItems()
    {
        // 週間報酬のポップアップ表示に使用
        List<GlobalData.PresentData> firstPresentList = GlobalData.GetPresentData();

        GlobalData.PresentData presentTop1 = null;
        GlobalData.PresentData presentTop2 = null;
        GlobalData.PresentData presentPersonalMoney = null;
        GlobalData.PresentData presentPersonalItem = null;

        List<string> rankTitleList = new List<string>
        {
            "",
            "大元帥",
            "元帥",
            "元帥",
            "副元帥",
            "副元帥",
            "副元帥",
            "副元帥",
            "副元帥",
            "副元帥",
            "副元帥",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
            "上級大将",
        };

        // Indexed by the present's rare value for class rewards; index 0 is a placeholder entry.
        List<string> rankClassList = new List<string> {
             "null",
             "新兵",
             "二等兵",
             "一等兵",
             "上等兵",
             "伍長",
             "軍曹",
             "曹長",
             "少尉",
             "中尉",
             "大尉",
             "少佐",
             "中佐",
             "大佐",
             "少将",
             "中将",
             "大将",
        };

        string rankTitle = "";
        string rankClass = "";
        // Only presents with received and show_flg both 0 count. A third top entry overwrites
        // presentTop2, and a later personal entry replaces an earlier one of the same type.
        for (int i = 0; i < firstPresentList.Count; i++)
        {
            if (firstPresentList[i].received != 0) continue;
            if (firstPresentList[i].show_flg != 0) continue;

            switch (firstPresentList[i].type)
            {
                case GlobalData.PRESENT_TYPE.RANK_REWARD_TOP:
                    if (presentTop1 == null)
                    {
                        presentTop1 = firstPresentList[i];
                        // rare holds the rank number here and is placed before the suffix; with
                        // two top entries the title comes from the later one.
                        rankTitle = presentTop1.rare.ToString() + " 位";
                    }
                    else
                    {
                        presentTop2 = firstPresentList[i];
                        rankTitle = presentTop2.rare.ToString() + " 位";
                    }
                    break;
                case GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_MONEY:
                    presentPersonalMoney = firstPresentList[i];
                    // With both money and item entries, rankClass comes from whichever was found
                    // last; a rare above 16 would throw ArgumentOutOfRangeException.
                    rankClass = rankClassList[(int)presentPersonalMoney.rare];
                    break;
                case GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_ITEM:
                    presentPersonalItem = firstPresentList[i];
                    rankClass = rankClassList[(int)presentPersonalItem.rare];
                    break;
            }
        }

        if (presentTop1 != null && presentTop2 != null)
        {
            // Both top entries share one dialog captioned with the rank title.
            ItemDialog.Show((ushort)presentTop1.id, presentTop1.num, (ushort)presentTop2.id, presentTop2.num, ItemDialog.DialogTypes.WeeklyRankReward, rankTitle, s_rewardsHaveAlreadyBeenChecked);
        }
        else if (presentTop1 != null || presentTop2 != null)
        {
            if (presentTop1 != null)
            {
                ItemDialog.Show((ushort)presentTop1.id, presentTop1.num, ItemDialog.DialogTypes.WeeklyRankReward, s_rewardsHaveAlreadyBeenChecked);
            }
            if (presentTop2 != null)
            {
                ItemDialog.Show((ushort)presentTop2.id, presentTop2.num, ItemDialog.DialogTypes.WeeklyRankReward, s_rewardsHaveAlreadyBeenChecked);
            }
        }

        if (presentPersonalMoney != null && presentPersonalItem != null)
        {
            ItemDialog.Show((ushort)presentPersonalMoney.id, presentPersonalMoney.num, (ushort)presentPersonalItem.id, presentPersonalItem.num, ItemDialog.DialogTypes.WeeklyClassRewardMoneyAndItem, rankClass, s_rewardsHaveAlreadyBeenChecked);
        }
        else if (presentPersonalMoney != null || presentPersonalItem != null)
        {
            if (presentPersonalMoney != null)
            {
                ItemDialog.Show((ushort)presentPersonalMoney.id, presentPersonalMoney.num, ItemDialog.DialogTypes.WeeklyClassRewardMoney, s_rewardsHaveAlreadyBeenChecked);
            }
            if (presentPersonalItem != null)
            {
                ItemDialog.Show((ushort)presentPersonalItem.id, presentPersonalItem.num, ItemDialog.DialogTypes.WeeklyClassRewardItem, s_rewardsHaveAlreadyBeenChecked);
            }
        }

        // Every Show call above reads the flag before it is set, so only the first pass after
        // start-up passes false.
        if (!s_rewardsHaveAlreadyBeenChecked)
        {
            s_rewardsHaveAlreadyBeenChecked = true;
        }


        // Runs even when nothing was found; the coroutine then only shows and ends the overlay.
        StartCoroutine(UpdatePresentDataShowFlg(presentTop1, presentTop2, presentPersonalMoney, presentPersonalItem));
    }

    IEnumerator UpdatePresentDataShowFlg(GlobalData.PresentData presentTop1, GlobalData.PresentData presentTop2, GlobalData.PresentData presentPersonalMoney, GlobalData.PresentData presentPersonalItem)
    {
        // Waits until no load overlay is active before opening its own, so the two don't overlap.
        while (LoadWaitDlgManager.IsLoad())
        {
            yield return null;
        }

        LoadWaitDlgManager.LoadStart(true, 0.5f);

        List<ulong> presentId = new List<ulong>();

        if (presentTop1 != null)
        {
            presentId.Add(presentTop1.present_id);
        }
        if (presentTop2 != null)
        {
            presentId.Add(presentTop2.present_id);
        }
        if (presentPersonalMoney != null)
        {
            presentId.Add(presentPersonalMoney.present_id);
        }
        if (presentPersonalItem != null)
        {
            presentId.Add(presentPersonalItem.present_id);
        }

        // Skips the server call when none of the four presents was found.
        if (presentId.Count != 0)
        {
            IEnumerator async = ServerData.UpdatePresentDataShowFlg(presentId);
            yield return async;
        }

        LoadWaitDlgManager.LoadEnd();
    }

    // ロード待ち
    private void LoadWait()
    {
        // まだロードされていない
        if (m_homeData == null)
        {
            return;
        }

        // 初期化が終わった
        if (m_homeData.IsFinish())
        {
            // Runs once, because the state leaves LOAD_WAIT in this same branch.
            m_statusMng.SetUserStatus();

            // スタンドキャラセット
            GlobalData.UnitData homeUnitData = GlobalData.GetUserHomeUnit();
            if (homeUnitData != null)
            {
                // The stand image and costume image name load as a coroutine while the state moves
                // on.
                StartCoroutine(m_standCharMng.StartLoadData(homeUnitData.stand_img, 0, GlobalData.GetCostumeStandImageName(homeUnitData.equip_pcostume_id)));
            }

            var userData = GlobalData.GetUserData();
            // tutorial_step 0 goes through the pre-registration check; any other step skips
            // straight to PlayerControl, with no login bonus, news or badges.
            if ( userData.tutorial_step == 0 )
            {            
                m_PreRegistrationDlgMng.PreRegistrationCheck();
                SetState(new Updater(PlayerControlWait), (byte)STATE.PLAYER_CONTROL_WAIT);
            }
            else
            {
                SetState(new Updater(PlayerControl), (byte)STATE.PLAYER_CONTROL);
            }

        }
    }

    // プレイヤー操作待ち
    private void PlayerControlWait()
    {
        // Polled every frame until pre-registration is either not required or closed.
        if( m_PreRegistrationDlgMng.PreRegist == PreRegistrationDlgMng.PREREGIST.NOT_REQUIRED ||
            m_PreRegistrationDlgMng.PreRegist == PreRegistrationDlgMng.PREREGIST.CLOSE )
        {
            var userData = GlobalData.GetUserData();
            if ( userData.tutorial_step == 0 )
            {
                // ログインボーナス
                if (m_homeData.m_homeUserData.login_bonus != null)
                {
                    // Only the first login_bonus entry is used: an unclaimed bonus opens its
                    // dialog and the daily package check, otherwise news opens when AutoNewsOpen
                    // is set.
                    if (m_homeData.m_homeUserData.login_bonus[0].login_already == 0)
                    {
                        StartCoroutine(m_loginBonusMng.DlgOpen(m_homeData.m_homeUserData.login_bonus[0], true));
                        StartCoroutine(DailyDistributionOfPackage());
                    }
                    else
                    {
                        if (GlobalData.AutoNewsOpen == true)
                        {
                            OpenNewsDlg();
                        }
                    }
                }
                else
                {
                    if (GlobalData.AutoNewsOpen == true)
                    {
                        OpenNewsDlg();
                    }
                }
            }

            // しゃべる
            ClickTalkBtn();
            // プレゼント来てるか
            SetNewPresentObjActive();
            // ミッション達成してるか
            SetNewMissionObjActive();
            //フレンド申請来てるか
            SetNewFriendEntryObjActive();

            // Final state; PlayerControl does nothing, leaving the screen to the button handlers.
            SetState(new Updater(PlayerControl), (byte)STATE.PLAYER_CONTROL);
        }
    }

    // プレイヤー操作
    private void PlayerControl()
    {
    }

    // 配布キットの日次配布分かどうかのチェック
    private IEnumerator DailyDistributionOfPackage()
    {
        // The static flag limits the package request to once per run, and it is set before the
        // request goes out.
        if (false == GlobalData.DailyDistributionOfPackageFlag)
        {
            // While another server call is in progress, waits a single frame before sending.
            if (ServerData.ServerAccess == true)
            {
                yield return null;
            }
            GlobalData.DailyDistributionOfPackageFlag = true;
            IEnumerator async = ServerData.DailyDistributionOfPackage();
            yield return async;
        }

        yield return null;
    }

    // プレゼント表示スタート
    public void OpenPresentDlg()
    {
        EventLog.Log("OpenPresentDialog");

        // Activated before OpenPresentDlg; ClosePresentDlg hides it last, then refreshes the badge
        // and the status bar.
        m_presentDlgMng.gameObject.SetActive(true);
        m_presentDlgMng.OpenPresentDlg();
    }

    public void ClosePresentDlg()
    {
        m_presentDlgMng.ClosePresentDlg();
        m_presentDlgMng.gameObject.SetActive(false);
        SetNewPresentObjActive();
        UserStatusUpdate();
    }

    // フレンドダイヤログ表示スタート
    public void OpenFriendDlg()
    {
        EventLog.Log("OpenFriendDialog");

        m_friendDlgMng.OpenDlg();
    }

    // ミッションダイヤログ表示呼出
    public void OpenMissionDlg()
    {
        EventLog.Log("OpenMissionDialog");

        StartCoroutine(m_missionMng.OpenMissionDlg());
    }

    // ユーザーステータス更新
    public void UserStatusUpdate()
    {
        m_statusMng.SetUserStatus();
    }

    // 戦線はじめるボタン
    public void ClickQuestBtn()
    {
        // Ignored while a server request runs or SceneManager has no instance; the other scene
        // buttons use the same two checks.
        if (ServerData.ServerAccess == true)
        {
            return;
        }
        if (SceneManager.IsCreateInstance() == false)
        {
            return;
        }

        // Restarts the push animation from the start, played once without looping.
        m_QuestSpineBtn.AnimationState.ClearTrack(0);
        m_QuestSpineBtn.AnimationState.SetAnimation(0, "push", false);

        // 遷移
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.QUEST);
        SceneManager.SetScene(SceneManager.GAME_SCENE.QUEST, SceneManager.TRANS_EFFECT.LOADING);
    }

    // 強化はじめるボタン
    public void ClickSPExercisesBtn()
    {
        if (ServerData.ServerAccess == true)
        {
            return;
        }
        if (SceneManager.IsCreateInstance() == false)
        {
            return;
        }

        // 遷移
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SPECIAL_EXERCISES);
        SceneManager.SetScene(SceneManager.GAME_SCENE.SPECIAL_EXERCISES, SceneManager.TRANS_EFFECT.LOADING);
    }

    // 演習はじめるボタン
    public void ClickExercisesBtn()
    {
        if (ServerData.ServerAccess == true)
        {
            return;
        }
        if (SceneManager.IsCreateInstance() == false)
        {
            return;
        }

        // 遷移
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.EXERCISES);
        SceneManager.SetScene(SceneManager.GAME_SCENE.EXERCISES, SceneManager.TRANS_EFFECT.LOADING);
    }

    public void ClickEventBtn()
    {
        if (ServerData.ServerAccess == true)
        {
            return;
        }
        if (SceneManager.IsCreateInstance() == false)
        {
            return;
        }

        // 遷移
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.EVENT);
        SceneManager.SetScene(SceneManager.GAME_SCENE.EVENT, SceneManager.TRANS_EFFECT.LOADING);
    }

    /// <summary>
    /// Set by the receive dialog so PresentReceive doesn't open a second overlay; EndLoading resets
    /// it.
    /// </summary>
    public static bool IgnoreServerLoadScreen { get; set; }

    // プレゼント受け取り
    public IEnumerator PresentReceive(List<ulong> presentId)
    {
        // When the flag is set, HomeReceiveDlgMng.ClickReceiveBtn has already started the overlay.
        if (IgnoreServerLoadScreen == false)
        {
            LoadWaitDlgManager.LoadStart(true, 0.5f);
        }
        
        yield return m_homeData.SendPresentReceive(presentId);

        m_presentDlgMng.OpenPresentDlg();
        // The overlay closes in EndLoading once the present dialog raises OnPresentListOpen; the
        // handler then unsubscribes itself, so it runs once per receive.
        HomePresentDlgMng.OnPresentListOpen += EndLoading;
    }

    void EndLoading()
    {
        IgnoreServerLoadScreen = false;
        LoadWaitDlgManager.LoadEnd();
        HomePresentDlgMng.OnPresentListOpen -= EndLoading;
    }

    // バナーの戦線ボタン押下
    public void OpenBanner()
    {
    }

    // ヘルプゲーム開始
    public void OpenHelpScene()
    {
        EventLog.Log("ConfigDialogOpenHelp");

        SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.HELP, SceneManager.TRANS_EFFECT.NONE);
    }

    // ニュースダイヤログ表示
    public void OpenNewsDlg()
    {
        m_NewsDlgMng.DlgOpen();
        // The startup path shows the don't-show-today button, while a manual open hides it.
        if (GlobalData.AutoNewsOpen == true)
        {
            EventLog.Log("OpenNewsDialogOnStartup");
            m_NewsDlgMng.m_DontViewTodayButton.gameObject.SetActive(true);

        }
        else
        {
            EventLog.Log("OpenNewsDialog");
            m_NewsDlgMng.m_DontViewTodayButton.gameObject.SetActive(false);
        }
    }

    // お買い物ボタン押下
    public void ClickPurchaseBtn()
    {
        var eventContent = new Dictionary<string, object>()
        {
            { "From", "Home" },
        };
        EventLog.Log("OpenMoeCoinShop", eventContent);
        IAPButtonManager.OpenPurchaseDlg();
    }

    // 設定ダイヤログ表示スタート
    public void OpenConfigDlg()
    {
        EventLog.Log("OpenConfigDialog");

        m_configDlgMng.SetActive(true);
    }

    // ログインボーナスボタン押下
    public void OpenLoginBonus()
    {
        EventLog.Log("ConfigPanelOpenLoginBonus");

        // Passes false, where the automatic open and the open after sending pass true.
        StartCoroutine(m_loginBonusMng.DlgOpen(m_homeData.m_homeUserData.login_bonus[0], false));
    }

    // ログインボーナス確定送信
    public IEnumerator SendAddLoginBonus(ushort newcount, uint newmoney, uint newmoneybonus)
    {
        // The overlay spans the send and the reopening of the bonus dialog with the updated first
        // login_bonus entry.
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return m_homeData.SendAddLoginBonus(newcount, newmoney, newmoneybonus);

        StartCoroutine(m_loginBonusMng.DlgOpen(m_homeData.m_homeUserData.login_bonus[0], true));

        LoadWaitDlgManager.LoadEnd();
    }

    // ユーザレベルボタン押下
    public void ClickUserLv()
    {
        EventLog.Log("OpenUserInfoDialog");

        m_MilitaryHistoryUI.gameObject.SetActive(true);
        m_MilitaryHistoryUI.OpenMilitaryHistoryMenu();
    }

    // ゴールドボタン押下ショップへ飛ぶ
    public void ClickGold()
    {
        if (ServerData.ServerAccess == true)
        {
            return;
        }
        if (SceneManager.IsCreateInstance() == false)
        {
            return;
        }

        // 遷移
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SHOP);
        SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);
    }

    public void ClickOil()
    {
        QuestData OilItemClass = new QuestData();
        // Opens the stamina dialog with the supply-can item data held by HomeData.
        m_OilCheckDlg.Init(m_homeData.m_homeUserData.oil_supply_can_itemData, false);
    }

    // キャラのしゃべるボタン押下
    public void ClickTalkBtn()
    {
        GlobalData.UserData userData = GlobalData.GetUserData();
        // A voice plays only on tutorial step 0 and when no login bonus, pre-registration or
        // new-player bonus dialog is in front.
        if ( userData.tutorial_step != 0 )
        {
            return;
        }

        if ( true == m_loginBonusMng.m_loginDlg.activeSelf )
        {
            return;
        }

        if( PreRegistrationDlgMng.PREREGIST.CHECKING == m_PreRegistrationDlgMng.PreRegist ||
            PreRegistrationDlgMng.PREREGIST.OPEN == m_PreRegistrationDlgMng.PreRegist )
        {
            return;
        }

        if( m_PreRegistrationDlgMng.IsOpenNewPlayerBonusDlg() )
        {
            return;
        }


        // Values 0, 1 and 2 each map to one of the three home voice types; any other value plays
        // nothing.
        int rand = RandManager.RandVal(3);

        GlobalData.UnitData unitData = GlobalData.GetUnitData(GlobalData.GetUserData().home_char);
        // Skipped when card_id is 0 or while a tutorial step is playing.
        if (unitData.card_id != 0 && !TuatrialManager.IsPlayTutorialStep())
        {
            m_standCharMng.MouthTalk();
            if (rand == 0)
            {
                AudioMain.PlayVoice(AudioManager.VOICE_TYPE.HOME_0, unitData.card_id);
            }
            if (rand == 1)
            {
                AudioMain.PlayVoice(AudioManager.VOICE_TYPE.HOME_1, unitData.card_id);
            }
            if (rand == 2)
            {
                AudioMain.PlayVoice(AudioManager.VOICE_TYPE.HOME_2, unitData.card_id);
            }
        }
    }

    // プレゼント有りかのチェック
    public void SetNewPresentObjActive()
    {
        m_newPresentObj.SetActive( GlobalData.IsReceivePresent() );
    }

    // ミッション有りかのチェック
    public void SetNewMissionObjActive()
    {
        // Without a mission list the server's is_new_mission flag decides; with one, the badge
        // shows when any mission is CLEAR with reward_flg 0.
        if (m_homeData.m_homeUserData.mission == null)
        {
            m_newMissionObj.SetActive(m_homeData.m_homeUserData.is_new_mission);
        }
        else
        {
            bool isNew = false;
            for (int i = 0; i < m_homeData.m_homeUserData.mission.Length; i++)
            {
                // isNew is overwritten on each pass, so the break is what keeps a true result.
                isNew = (m_homeData.m_homeUserData.mission[i].state == ServerData.MISSION_STATE.CLEAR && m_homeData.m_homeUserData.mission[i].reward_flg == 0);
                if (isNew == true)
                {
                    break;
                }
            }
            m_newMissionObj.SetActive(isNew);
        }
    }

    // フレンド有りかのチェック
    public void SetNewFriendEntryObjActive()
    {
        // Counts ENTRY connections; the badge shows for one or more, and a null list counts as
        // none.
        int number = 0;
        if( m_homeData.m_homeUserData.friend_data != null )
        {
            for(int i = 0; i < m_homeData.m_homeUserData.friend_data.Length; ++i )
            {
                if( m_homeData.m_homeUserData.friend_data[i].connection == GlobalData.FRIEND_CONNECTION_TYPE.ENTRY )
                {
                    ++number;
                }
            }
        }

        m_newFriendEntryObj.SetActive( 0 < number );
    }

    /// <summary>
    /// Static, so once the first weekly reward check is done it stays true for the rest of the run.
    /// </summary>
    public static bool s_rewardsHaveAlreadyBeenChecked = false;
}
