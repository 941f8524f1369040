/*
 * Shows the post-battle result dialog through one scene instance kept in s_instance. Start
 * registers it, Init resets its panels and animation state, and the OpenResultDlg coroutine
 * reports the battle to the server. From the reply it fills and animates either the quest panel or
 * the exercise panel. Static collections filled beforehand by MarkCGAsCollectable and
 * MarkStarItemAsCollectable decide which bonus icons appear, and the quest result resets them once
 * its reward icons are built. Experience and battle points count up in steps of about one
 * GAUGE_COUNT-th per frame, and stored unit experience is added only after its gauge finishes.
 * Once m_isEnd is set, GoNext or SendFriend leads through an optional friend request, a story
 * scenario and CG dialogs to GoNext2, which picks the next scene and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; // Dictionary
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// リザルトダイアログ
/// 中央配置ダイアログ
/// </summary>
public class ResultDlg : MonoBehaviour
{
    // シングルトン
    public static ResultDlg s_instance = null;

    //! ダイアログ表示対象
    public GameObject m_dlgObj;

    //! ダイアログ表示対象（自体の背景部分）
    public GameObject m_dlgObj1;

    //! ★表示部分の親
    public GameObject m_starParent;

    //! ★画像
    public GameObject m_starSpine;

    //! 勝利・敗北スタンプ画像
    public Image m_stampImage;

    //! クリア時間ラベル
    public Text m_clearTime;

    //! ユーザーのレベル
    public Text m_userLv;

    //! 獲得ユーザー経験値
    public Text m_exp;

    //! タスクの達成状況の親
    public GameObject m_goalParent;

    //! 獲得ゴールド
    public Text m_gold;

    //! 獲得鉄鉱石
    public Text m_iron;

    //! ユニット画像のアイテムの親
    public GameObject m_unitIconParent;

    //! ユニット経験値の親
    public GameObject m_unitExpParent;

    //! 経験値ゲージ
    public Slider m_expGauge;

    //! ゲージは30段階表示とする
    public const uint GAUGE_COUNT = 30;

    //! 獲得したアイテムの親
    public GameObject m_resultItemParent;

    //! ★1獲得のアイテム
    public GameObject m_star1Icon;

    //! ★2獲得のアイテム
    public GameObject m_star2Icon;

    //! CGをゲットした。用アイテム
    public GameObject m_cgIcon;

    /// <summary>
    /// Shown only when the battle's drop_gold is non-zero; its first child carries the
    /// DisplayNumbers2D that shows the amount.
    /// </summary>
    public GameObject m_dropGoldIcon;

    /// <summary>
    /// Holds, per map id, the two bonus items to show beside a complete clear.
    /// MarkStarItemAsCollectable fills it, OpenResultDlg reads the entry for preData.map_id and
    /// then replaces the dictionary with an empty one. It stays null until the first mark.
    /// </summary>
    public static Dictionary<ulong,StarItemInfo> s_starItemInfo = null;

    /// <summary>
    /// Map ids whose CG piece may be shown on a complete clear. MarkCGAsCollectable adds each id
    /// once, and OpenResultDlg resets this to an empty list after building the quest reward icons.
    /// </summary>
    public static List<ulong> s_cgPieceInfo = null;

    /// <summary>
    /// Two reward entries for a complete clear. In OpenResultDlg an item id of 0 selects the money
    /// icon, a non-zero id with an amount of 0 selects the costume item icon, and an amount of 0
    /// also hides that icon's count label.
    /// </summary>
    public struct StarItemInfo
    {
        public ushort completeItemId1 ;
        public ushort completeItemAmount1;
        public ushort completeItemId2;
        public ushort completeItemAmount2;


        /// <summary>
        /// Stores the four values exactly as given, with no range checks.
        /// </summary>
        public StarItemInfo(ushort id1,ushort amount1,ushort id2,ushort amount2)
        {
            completeItemId1=id1;
            completeItemAmount1=amount1;
            completeItemId2=id2;
            completeItemAmount2=amount2;
        }
    };

    /// <summary>
    /// Drop item slots, filled by position: slot i is shown only when drop_item has an entry i
    /// whose item_id is non-zero.
    /// </summary>
    public GameObject[] m_dropIcons;

    const int ITEM_PARENT_POS_X_PLUS = -135;

    //! バトラーズ・ポイントの親
    public GameObject m_resultBpParent;

    // -------------------------
    // 演習モード用
    //! ダイアログ表示対象
    public GameObject m_dlgObj2;

    //! ★表示部分の親
    public GameObject m_starParent2;

    //! ★画像
    public GameObject m_starSpine2;

    //! 勝利・敗北スタンプ画像
    public Image m_stampImage2;

    //! ユーザーのレベル
    public Text m_userLv2;

    //! 経験値
    public Text m_exp2;

    //! 獲得ゴールド
    public Text m_gold2;

    //! 獲得鉄鉱石
    public Text m_iron2;

    /// <summary>
    /// Icon parents for the two exercise formations: index 0 takes the formation at
    /// special_formation_index0, index 1 the one at special_formation_index1. m_unitExpParent2 is
    /// indexed the same way and needs at least as many children per parent.
    /// </summary>
    public GameObject[] m_unitIconParent2;

    //! ユニット経験値の親
    public GameObject[] m_unitExpParent2;

    //! 経験値ゲージ
    public Slider m_expGauge2;

    //! 獲得したアイテムの親
    public GameObject m_resultItemParent2;

    //! バトラーズ・ポイントのデジタル表示
    public DisplayNumbers2D m_victoryPoint;

    //! 今回獲得したバトラーズ・ポイントのデジタル表示
    public DisplayNumbers2D m_victoryPointPlus;

    //! ランカー名
    public Text m_renkText;

    //! 昇格時のスパイン
    public GameObject m_renkSpine;

    //! 数字画像のスプライト
    public Sprite[] m_bpNumberSprite;

    //! 経験値
    public uint m_nowExp;

    //! 経験値ゲージ　開始
    public uint m_expGaugeMin;

    //! 経験値ゲージ　終了
    public uint m_expGaugeMax;

    //! 報酬画像
    public Image m_resultObjImg;

    //! 報酬アイテム画像
    public Sprite m_resultItemObjSprite;

    //! 報酬ビクトリー・ポイント画像
    public Sprite m_resultBpObjSprite;

    //! クリアスタンプ画像
    public Sprite m_stampClearSprite;

    //! コンプリートスタンプ画像
    public Sprite m_stampCompleteSprite;

    /// <summary>
    /// Placed on either side of the friend's user name to build the friend request prompt in
    /// GoNextProcess.
    /// </summary>
    const string FRIEND_TEXT_BEFORE = "【ユーザー名:";
    const string FRIEND_TEXT_AFTER = "】さんに戦友申請を行いますか？";


    // 背景Spine
    Spine.AnimationState m_bgSpineState = null;
    /// <summary>
    /// Quest panel backgrounds: on a victory, clear or comp_clear plays once and then hands over to
    /// roop; on any other result, defeat_story hands over to defeat_roop.
    /// </summary>
    const string BG_SPAIN_ANIME_NAME_CLEAR = "clear";
    const string BG_SPAIN_ANIME_NAME_COMP = "comp_clear";
    const string BG_SPAIN_ANIME_NAME_IN = "in";
    const string BG_SPAIN_ANIME_NAME_ROOP = "roop";
    const string BG_SPAIN_ANIME_NAME_DEFEAT_STORY = "defeat_story";
    /// <summary>
    /// Exercise panel backgrounds: defeat then defeat_roop, or victory then victory_roop, each
    /// switched by a Complete handler.
    /// </summary>
    const string BG_SPAIN_ANIME_NAME_DEFEAT = "defeat";
    const string BG_SPAIN_ANIME_NAME_DEFEAT_ROOP = "defeat_roop";
    const string BG_SPAIN_ANIME_NAME_VICTORY = "victory";
    const string BG_SPAIN_ANIME_NAME_VICTORY_ROOP = "victory_roop";


    // ★Spine
    int m_starNum = 0;
    /// <summary>
    /// Star animation state for the quest panel; star1 to star3 are chosen by the number of goals
    /// met, and only on a victory.
    /// </summary>
    Spine.AnimationState m_starSpineState = null;
    const string STAR_SPAIN_ANIME_NAME_1 = "star1";
    const string STAR_SPAIN_ANIME_NAME_2 = "star2";
    const string STAR_SPAIN_ANIME_NAME_3 = "star3";

    // レベルSpine
    const string LEVEL_SPAIN_ANIME_NAME_IN = "levelup_in";
    /// <summary>
    /// Played on a unit's level-up child: the in animation is set directly, and ResultLevelUpSpine
    /// is given the loop name to switch to when it completes.
    /// </summary>
    const string LEVEL_SPAIN_ANIME_NAME_LOOP = "levelup_roop";

    // MVPSpine
    Spine.AnimationState m_mvpSpineState = null;
    /// <summary>
    /// MVP marker animation: mvp_in plays once, then ChangeAnimeMVP switches to the looping
    /// mvp_roop.
    /// </summary>
    const string MVP_SPAIN_ANIME_NAME_LOOP = "mvp_roop";
    const string MVP_SPAIN_ANIME_NAME_IN = "mvp_in";

    // ランクSpine
    Spine.AnimationState m_rankSpineState = null;
    /// <summary>
    /// Rank promotion animation, started at most once per result while m_rankSpineState is null;
    /// ChangeAnimeRank then loops the second name.
    /// </summary>
    const string RANK_SPAIN_ANIME_NAME_IN = "rankup_in";
    const string RANK_SPAIN_ANIME_NAME_LOOP = "rankuop_roop";

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // Registers the scene's instance. Init and OpenResultDlg return at once while this is
        // null, so Start must have run before either is called.
        s_instance = this;
    }

    //! 戦友ダイアログ
    public GameObject m_friendDlg;

    //! 戦友スロット
    public QuestFriendSlot m_friendSlot;

    /// <summary>
    /// Shows the prompt built from FRIEND_TEXT_BEFORE, the friend's user name and
    /// FRIEND_TEXT_AFTER.
    /// </summary>
    public Text m_friendText;

    //! 初回CG開放確認ダイアログ
    public GameObject m_cgOpenDlg;

    /// <summary>
    /// Shown by CheckCGDialog when the reply marks a CG set as complete, and hidden through
    /// CloseCGCompleteDlg.
    /// </summary>
    public GameObject m_cgCompleteDlg;

    /// <summary>
    /// Receives m_completeDlgCharaName just before the complete dialog is shown.
    /// </summary>
    public Text m_cgCompleteDlgCharaName;

    /// <summary>
    /// Set when the reply reports cg_complete of 1 and the open dialog was never stored as seen;
    /// cleared by CloseCGOpenDlg.
    /// </summary>
    bool m_showOpenDlg = false;

    /// <summary>
    /// Set when the reply reports cg_complete of 2; CheckCGDialog gives it priority over the open
    /// dialog.
    /// </summary>
    bool m_showCompleteDlg = false;

    /// <summary>
    /// Character name taken from the reply for the complete dialog; cleared when that dialog
    /// closes.
    /// </summary>
    string m_completeDlgCharaName = string.Empty;

    /// <summary>
    /// Set from the showCollection argument of CloseCGOpenDlg or CloseCGCompleteDlg. GoNext2 then
    /// opens the collection scene with the album instead of the usual scene, and clears the flag.
    /// </summary>
    bool m_showAlbumCollection = false;


    /// <summary>
    /// ダイアログ表示
    /// QuestResultから呼び出し
    /// </summary>
    public void Init()
    {
        // Resets the dialog for a new result. It hides all panels and the friend dialog, forgets
        // saved animation states so handlers and the rank promotion check start fresh, and clears
        // m_isEnd so GoNext does nothing until the next result finishes. Without a registered
        // instance it returns unchanged.
        if (s_instance == null)
        {
            return;
        }

        s_instance.m_dlgObj.SetActive(false);
        s_instance.m_dlgObj1.SetActive(false);
        s_instance.m_dlgObj2.SetActive(false);
        s_instance.m_friendDlg.SetActive(false);

        s_instance.m_bgSpineState = null;
        s_instance.m_starSpineState = null;
        s_instance.m_starNum = 0;

        s_instance.m_mvpSpineState = null;
        s_instance.m_rankSpineState = null;
        s_instance.m_isEnd = false;

        // Hides every unit slot. m_unitExpParent is indexed with the icon parent's child count, so
        // it needs at least as many children.
        for (int i = 0; i < s_instance.m_unitIconParent.transform.childCount; ++i)
        {
            GameObjectEx.GetChild(s_instance.m_unitIconParent, i).SetActive(false);
            GameObjectEx.GetChild(s_instance.m_unitExpParent, i).SetActive(false);
        }

        // Same reset for both exercise formations, pairing each icon parent with the exp parent at
        // the same index.
        for (int f = 0; f < s_instance.m_unitIconParent2.Length; ++f)
        {
            for (int i = 0; i < s_instance.m_unitIconParent2[f].transform.childCount; ++i)
            {
                GameObjectEx.GetChild(s_instance.m_unitIconParent2[f], i).SetActive(false);
                GameObjectEx.GetChild(s_instance.m_unitExpParent2[f], i).SetActive(false);
            }
        }
        // Unlike the lines above, these fields are reset on this instance directly rather than
        // through s_instance.
        m_cgCompleteDlg.SetActive(false);
        m_isGetCG = false;
        m_wasVictory = false;
    }

    public static void MarkCGAsCollectable(ulong inMapId)
    {
        // Static, so it can be called before the dialog exists. The list is created on first use
        // and each map id is stored once, so a repeated call for the same map changes nothing.
        if (s_cgPieceInfo == null)
        {
            s_cgPieceInfo = new List<ulong>();
        }

        if (s_cgPieceInfo.Contains(inMapId) == false)
        {
            s_cgPieceInfo.Add(inMapId);
        }
    }

    public static void MarkStarItemAsCollectable(ulong inMapId, StarItemInfo inStarInfo)
    {
        // Creates the dictionary on first use. A later call for the same map id overwrites the
        // earlier entry, so the last call wins.
        if (s_starItemInfo == null)
        {
            s_starItemInfo= new Dictionary<ulong, StarItemInfo>();
        }

        if (s_starItemInfo.ContainsKey(inMapId))
        {
            s_starItemInfo[inMapId] = inStarInfo;
        }
        else
        {
            s_starItemInfo.Add(inMapId,inStarInfo);
        }
    }

    /// <summary>
    /// リザルトダイアログを開く
    /// </summary>
    public IEnumerator OpenResultDlg(ulong map_id, byte battle_result, ushort now_wave,
                                                    bool[] combatTarget, GlobalData.ItemData[] drop_item,
                                                    ulong MVP_unit, bool isBossMap, ushort BossLv,
                                                    float time,uint drop_gold)
    {
        // Reports the battle to the server, then drives the whole result display, yielding once
        // per animation step. battle_result above 0 counts as a victory for m_wasVictory, but most
        // display checks test for exactly 1. combatTarget needs at least three entries, because
        // indices 0 to 2 are sent to the server. Without a registered instance the coroutine ends
        // at once and leaves m_isEnd untouched.
        if (s_instance == null)
        {
            yield break;
        }

        s_instance.m_dlgObj.SetActive(false);
        s_instance.m_dlgObj1.SetActive(false);
        s_instance.m_dlgObj2.SetActive(false);
        // Recorded before the server call, so the victory follow-up in GoNextProcess and
        // SendFrinedProcess uses this battle's outcome.
        m_wasVictory = battle_result > 0;

        GlobalData.PreBattleData preData = GlobalData.m_PreBattleData;
        GlobalData.UserFormationData form = GlobalData.GetUserFormationForwardData();
        ulong enemyId = 0;
        byte ableGetUnitCount = 0;
        // 255 means no friend unit. Otherwise it holds the index of the last friend slot found in
        // the loop below.
        byte friend_slot_no = 255;

        if (preData.is_exercises)
        {
            // Exercise battles first set the costume bonus from the exercise formation.
            GlobalData.m_PreBattleData.SetCostumeBonus(GlobalData.GetUserFormationExercisesData());
        }

        // アイテムIDと数量
        ushort[] item_id;
        ushort[] item_num;
        uint[] getUnitExp;
        // Exercise and special battles send no drop items and no unit exp flags, and both pass
        // exercises_player_data.id as the enemy id.
        if (preData.is_exercises)
        {
            enemyId = preData.exercises_player_data.id;
            item_id = new ushort[0];
            item_num = new ushort[0];
            getUnitExp = new uint[0];
        }
        else if (preData.is_special)
        {
            enemyId = preData.exercises_player_data.id;
            item_id = new ushort[0];
            item_num = new ushort[0];
            getUnitExp = new uint[0];
        }
        else
        {
            // Drop items are split into parallel id and count arrays for the server call, with
            // each count cast to ushort.
            item_id = new ushort[drop_item.Length];
            item_num = new ushort[drop_item.Length];
            for (int i = 0; i < drop_item.Length; ++i)
            {
                item_id[i] = drop_item[i].item_id;
                item_num[i] = (ushort)drop_item[i].num;
            }

            // In a normal quest each slot gets a flag. It is 1 when the unit is below its level
            // cap for its limit break level and is not a friend's unit, otherwise 0.
            // ableGetUnitCount counts the 1s, so the server and the split further down know how
            // many units share the unit exp. Empty slots stay 0.
            getUnitExp = new uint[form.pcard_id.Length];
            for (int i = 0; i < form.pcard_id.Length; ++i)
            {
                if (form.pcard_id[i] != 0)
                {
                    GlobalData.UnitData unit = GlobalData.GetUnitData(form.pcard_id[i]);
                    if (unit != null)
                    {
                        ushort lv = GlobalData.GetUnitLv(unit.exp);
                        int lvMax = GlobalData.GetUnitLvMax(unit.limit_break_lv);
                        bool is_friend = false;
                        // A slot counts as the friend's when friend_unit has an entry at that
                        // index, so friend_unit must be at least as long as pcard_id.
                        if (preData.friend_unit != null && preData.friend_unit[i] != null)
                        {
                            is_friend = true;
                            friend_slot_no = (byte)i;
                        }

                        if (lv < lvMax && is_friend == false)
                        {
                            ableGetUnitCount++;
                            // いったんフラグとしてのみ使う
                            getUnitExp[i] = 1;
                        }
                        else
                        {
                            getUnitExp[i] = 0;
                        }
                    }
                }
            }
        }

        // サーバに結果を返す
        IEnumerator async = ServerData.GetQuestResult
            (
                map_id
        , battle_result
        , (preData.is_exercises ? 1 : 0)
        , (preData.is_special ? 1 : 0)
        , (byte)(combatTarget[0] ? 1 : 0)
        , (byte)(combatTarget[1] ? 1 : 0)
        , (byte)(combatTarget[2] ? 1 : 0)
        , enemyId
        , now_wave
        , ableGetUnitCount
        , friend_slot_no
        , item_id
        , item_num
        , preData.costume_plus_exp
        , preData.costume_plus_gold
        , preData.costume_plus_point
        , preData.costume_plus_interpersonal_point
        , preData.photo_id
        , preData.photo_no
        , MVP_unit
        , isBossMap
        , BossLv
        , drop_gold
        , preData.friend_data.connection == GlobalData.FRIEND_CONNECTION_TYPE.PIC_UP
            );

        // Waits for the server exchange; its result is read from async.Current afterwards.
        yield return async;

        // When an error dialog asks to return, the result stops here and m_isEnd stays false, so
        // GoNext will not move on.
        if (ErrorDialogManager.IsReturn())
        {
            yield break;
        }

        // A reply of any other type shows nothing, but the method still falls through to set
        // m_isEnd and start the preload.
        if (async.Current is ServerData.QuestServerReply)
        {
            ServerData.QuestServerReply reply = (ServerData.QuestServerReply)async.Current;

            // A locked status cancels the exercise as not saved and ends the result without
            // setting m_isEnd. A grace period status only sets m_cancelExercises, which makes the
            // next GoNext cancel instead of leaving normally.
            if (reply.server_status == ExercisesData.ServerStatuses.Locked)
            {
                //Session_unlockイベント
                ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.BattleNotSaved);
                yield break;
            }
            else if (reply.server_status == ExercisesData.ServerStatuses.GracePeriod)
            {
                //Session_unlockイベント
                m_cancelExercises = true;
            }

            // A fixed iron bonus, 200 with a friend connection or 20 otherwise, is added both to
            // the stored user data and to reply.iron, so the label includes it. For example, a
            // reply of 50 iron with a friend displays 250.
            if (preData.friend_status == GlobalData.FriendConnectionStatus.IsFriend)
            {
                GlobalData.UpdateUserIron(GlobalData.GetUserData().iron + 200);
                reply.iron += 200;
            }
            else
            {
                GlobalData.UpdateUserIron(GlobalData.GetUserData().iron + 20);
                reply.iron += 20;
            }

            GlobalData.UserData userData = GlobalData.GetUserData();
            // The stored user exp is treated as already including this battle, so subtracting
            // exp_result gives the starting point for the level label and gauge animation. For
            // example, 1300 stored with 300 gained starts at 1000.
            ulong user_exp = userData.exp - reply.exp_result;

            // Kept for the exercise branch, which reads and clears it to decide whether to open
            // the degree dialog.
            GlobalData.m_PreBattleData.degree_id = reply.degree_id;

            // Each drop item returned by the server is written into the local item data.
            if (reply.drop_item != null)
            {
                for (int i = 0; i < reply.drop_item.Length; ++i)
                {
                    GlobalData.UpdateItemData(reply.drop_item[i]);
                }
            }

            // Normal quest battle: shows the quest panel with rewards, goals, stars and stamp,
            // then animates user and unit experience.
            if (preData.is_special == false && preData.is_exercises == false)	// マップを進めて戦闘
            {
                s_instance.m_dlgObj.SetActive(true);
                s_instance.m_dlgObj1.SetActive(true);

                // Gold and iron labels are hidden for any result other than 1, but they still
                // receive their text.
                s_instance.m_gold.enabled = (battle_result == 1);
                s_instance.m_gold.text = reply.gold.ToString();

                s_instance.m_iron.enabled = (battle_result == 1);
                s_instance.m_iron.text = reply.iron.ToString();

                // Clear time as minutes and zero-padded seconds; for example, 125.7 seconds gives
                // 2:05.
                s_instance.m_clearTime.text = ((int)(time / 60)).ToString() + ":" + ((int)time % 60).ToString("D2");

                s_instance.m_userLv.text = GlobalData.GetUserLv(user_exp).ToString();

                s_instance.m_exp.text = reply.exp_result.ToString();

                // 戦果
                int star_num = 0;
                // Counts the met goals. Goal i counts if combatTarget[i] is true or its ex_clear
                // flag is non-zero, and its check mark child is then shown. Only indices 0 to 2
                // have a goal kind; any further index would use kind 0. For example, targets
                // {true, false, true} with ex_clear1 set give 3.
                for (int i = 0; i < combatTarget.Length; ++i)
                {
                    int kind = 0;
                    if (i == 0)
                    {
                        kind = (int)preData.goal0;
                    }
                    else if (i == 1)
                    {
                        kind = (int)preData.goal1;
                    }
                    else if (i == 2)
                    {
                        kind = (int)preData.goal2;
                    }
                    GameObjectEx.GetChild(s_instance.m_goalParent, i).GetComponent<Text>().text
                        = GlobalData.GOAL_KIND_STRING[kind];

                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_goalParent, i), 0).SetActive(false);
                    if (combatTarget[i] || (i == 0 && preData.ex_clear0 != 0)
                        || (i == 1 && preData.ex_clear1 != 0)
                        || (i == 2 && preData.ex_clear2 != 0))
                    {
                        ++star_num;
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_goalParent, i), 0).SetActive(true);
                    }
                }

                // Only the child matching the star count is activated, but the parent is hidden
                // right after, so the star Spine carries the display.
                for (int i = 0; i < s_instance.m_starParent.transform.childCount; ++i)
                {
                    GameObjectEx.GetChild(s_instance.m_starParent, i).SetActive((star_num == (i + 1)));
                }

                s_instance.m_starParent.SetActive(false);
                s_instance.m_starNum = star_num;
                s_instance.m_starSpine.SetActive(true);

                Spine.Unity.SkeletonGraphic starSpineAnim = s_instance.m_starSpine.GetComponent<Spine.Unity.SkeletonGraphic>();
                s_instance.m_starSpineState = starSpineAnim.AnimationState;
                // The star animation plays only on a victory with 1 to 3 stars; with 0 stars, or
                // on any non-victory, the star object is hidden.
                if (star_num == 1 && battle_result == 1)
                {
                    s_instance.m_starSpineState.SetAnimation(0, STAR_SPAIN_ANIME_NAME_1, false);
                }
                else if (star_num == 2 && battle_result == 1)
                {
                    s_instance.m_starSpineState.SetAnimation(0, STAR_SPAIN_ANIME_NAME_2, false);
                }
                else if (star_num == 3 && battle_result == 1)
                {
                    s_instance.m_starSpineState.SetAnimation(0, STAR_SPAIN_ANIME_NAME_3, false);
                }
                else
                {
                    s_instance.m_starSpine.SetActive(false);
                }

                s_instance.m_stampImage.enabled = (battle_result == 1);
                // コンプリートか
                bool isComplete = true;
                // isComplete is true when every goal was met this battle or has its ex_clear flag
                // set; the first goal failing both ends the check. It selects the complete stamp
                // and the comp_clear background.
                for (int i = 0; i < combatTarget.Length; ++i)
                {
                    if (!combatTarget[i])
                    {
                        if (i == 0 && preData.ex_clear0 == 0)
                        {
                            isComplete = false;
                            break;
                        }

                        if (i == 1 && preData.ex_clear1 == 0)
                        {
                            isComplete = false;
                            break;
                        }

                        if (i == 2 && preData.ex_clear2 == 0)
                        {
                            isComplete = false;
                            break;
                        }
                    }
                }
                if (isComplete)
                {
                    s_instance.m_stampImage.sprite = s_instance.m_stampCompleteSprite;
                }
                else
                {
                    s_instance.m_stampImage.sprite = s_instance.m_stampClearSprite;
                }
                // The stamp stays hidden until the win background animation completes and
                // ChangeAnimeBGWin shows it.
                s_instance.m_stampImage.gameObject.SetActive(false);

                Spine.Unity.SkeletonGraphic bgSpineAnim = s_instance.m_dlgObj1.GetComponent<Spine.Unity.SkeletonGraphic>();
                s_instance.m_bgSpineState = bgSpineAnim.AnimationState;
                if (s_instance.m_bgSpineState != null)
                {
                    // Both handlers are removed before one is added, so reusing the same animation
                    // state does not stack a second copy of either handler.
                    s_instance.m_bgSpineState.Complete -= s_instance.ChangeAnimeBGWin;
                    s_instance.m_bgSpineState.Complete -= s_instance.ChangeAnimeBGLose;
                    if (battle_result != 1)
                    {
                        s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_DEFEAT_STORY, false);
                        s_instance.m_bgSpineState.Complete += s_instance.ChangeAnimeBGLose;
                    }
                    else if (isComplete)
                    {
                        s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_COMP, false);
                        s_instance.m_bgSpineState.Complete += s_instance.ChangeAnimeBGWin;
                    }
                    else
                    {
                        s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_CLEAR, false);
                        s_instance.m_bgSpineState.Complete += s_instance.ChangeAnimeBGWin;
                    }
                }

                s_instance.m_resultObjImg.sprite = (preData.is_exercises) ? s_instance.m_resultBpObjSprite : s_instance.m_resultItemObjSprite;

                s_instance.m_resultBpParent.SetActive(preData.is_exercises);
                // The item reward area appears only when drop_item is not null.
                s_instance.m_resultItemParent.SetActive(!preData.is_exercises && drop_item != null);

                if (m_resultItemParent.activeSelf)
                {
                    // ドロップアイテム
                    if (m_dropIcons != null)
                    {
                        // Slots past the end of drop_item are hidden. A slot whose item_id is 0 is
                        // hidden too, though its sprite and count are still set.
                        for (int i = 0; i < m_dropIcons.Length; ++i)
                        {
                            m_dropIcons[i].SetActive((drop_item.Length > i));
                            if (m_dropIcons[i].activeSelf)
                            {
                                m_dropIcons[i].SetActive((drop_item[i].item_id != 0));
                                m_dropIcons[i].GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(drop_item[i].item_id, true);
                                GameObjectEx.GetChild(m_dropIcons[i], 0).GetComponent<DisplayNumbers2D>().EnterNumbers(drop_item[i].num, false);
                            }
                        }
                    }

                    // Star bonus icons appear only on a complete clear whose map id was marked
                    // through MarkStarItemAsCollectable. Each icon's sprite follows the
                    // StarItemInfo rules, and its count child shows only for an amount above 0.
                    if (isComplete && s_starItemInfo != null && s_starItemInfo.ContainsKey(preData.map_id))
                    {
                        if (s_starItemInfo[preData.map_id].completeItemId1 == 0)
                        {
                            m_star1Icon.GetComponent<Image>().sprite = GlobalData.GetMoneyIconSprite(true);
                        }
                        else if (s_starItemInfo[preData.map_id].completeItemAmount1 == 0)
                        {
                            m_star1Icon.GetComponent<Image>().sprite = GlobalData.GetCostumeItemIconSprite();
                        }
                        else
                        {
                            m_star1Icon.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(s_starItemInfo[preData.map_id].completeItemId1, true);
                        }
                        if (s_starItemInfo[preData.map_id].completeItemId2 == 0)
                        {
                            m_star2Icon.GetComponent<Image>().sprite = GlobalData.GetMoneyIconSprite(true);
                        }
                        else if (s_starItemInfo[preData.map_id].completeItemAmount2 == 0)
                        {
                            m_star2Icon.GetComponent<Image>().sprite = GlobalData.GetCostumeItemIconSprite();
                        }
                        else
                        {
                            m_star2Icon.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(s_starItemInfo[preData.map_id].completeItemId2, true);
                        }

                        // 数
                        if (s_starItemInfo[preData.map_id].completeItemAmount1 > 0)
                        {
                            GameObjectEx.GetChild(m_star1Icon, 0).SetActive(true);
                            GameObjectEx.GetChild(m_star1Icon, 0).GetComponent<DisplayNumbers2D>().EnterNumbers(s_starItemInfo[preData.map_id].completeItemAmount1, false);
                        }
                        else
                        {
                            GameObjectEx.GetChild(m_star1Icon, 0).SetActive(false);
                        }

                        if (s_starItemInfo[preData.map_id].completeItemAmount2 > 0)
                        {
                            GameObjectEx.GetChild(m_star2Icon, 0).SetActive(true);
                            GameObjectEx.GetChild(m_star2Icon, 0).GetComponent<DisplayNumbers2D>().EnterNumbers(s_starItemInfo[preData.map_id].completeItemAmount2, false);
                        }
                        else
                        {
                            GameObjectEx.GetChild(m_star2Icon, 0).SetActive(false);
                        }

                        m_star1Icon.SetActive(true);
                        m_star2Icon.SetActive(true);
                    }
                    else
                    {
                        m_star1Icon.SetActive(false);
                        m_star2Icon.SetActive(false);
                    }
                    // Replaced after use, so marks read by this result do not show on the next
                    // one.
                    s_starItemInfo = new Dictionary<ulong,StarItemInfo>();

                    // The CG piece icon needs a non-zero photo id, a complete clear and an earlier
                    // MarkCGAsCollectable call for this map.
                    if (preData.photo_id != 0 && isComplete && s_cgPieceInfo != null &&
                          s_cgPieceInfo.Contains(preData.map_id))
                    {
                        m_cgIcon.GetComponent<Image>().sprite = GlobalData.GetCgPieceIconSprite(preData.map_id, preData.photo_id, preData.photo_no);
                        m_cgIcon.SetActive(true);
                        m_isGetCG = true;
                    }
                    else
                    {
                        m_cgIcon.SetActive(false);
                    }

                    // drop_gold gets its own slot, hidden when the amount is zero.
                    m_dropGoldIcon.SetActive(drop_gold != 0);
                    if (m_dropGoldIcon.activeSelf)
                    {
                        m_dropGoldIcon.GetComponent<Image>().sprite = GlobalData.GetGoldIconSprite(true);
                        GameObjectEx.GetChild(m_dropGoldIcon, 0).GetComponent<DisplayNumbers2D>().EnterNumbers(drop_gold, false);
                    }

                    s_cgPieceInfo = new List<ulong>();
                }

                // Splits the total BP into six digit images, hundred thousands first, and the
                // gained BP into three. For example, bp 123456 gives 1,2,3,4,5,6 and bp_result 57
                // gives 0,5,7. Digit indices stay within 0 to 9 only while bp is below 1000000 and
                // bp_result is below 1000.
                if (s_instance.m_resultBpParent.activeSelf)
                {
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 0).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp / 100000)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 1).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp % 100000 / 10000)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 2).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp % 10000 / 1000)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 3).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp % 1000 / 100)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 4).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp % 100 / 10)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 0), 5).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp % 10)];

                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 1), 0).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp_result / 100)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 1), 1).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp_result % 100 / 10)];
                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_resultBpParent, 1), 2).GetComponent<Image>().sprite = s_instance.m_bpNumberSprite[(int)(reply.exercises_reply.bp_result % 10)];
                }

                // 画像ロード
                for (int i = 0; i < form.pcard_id.Length; ++i)
                {
                    // The getters are called here and their results discarded. The two Load
                    // coroutines are then awaited, before the icon pass below calls the same
                    // getters again and assigns the sprites.
                    if (form.pcard_id[i] != 0)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(form.pcard_id[i]);
                        if (unit != null && unit.pcard_id != 0)
                        {
                            GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                            GlobalData.GetUnitIconBgSprite(unit.rare);
                            GlobalData.GetUnitIconFrameSprite(unit.rare);
                            GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
                        }
                    }
                }
                yield return GlobalData.LoadOnlyUnitIconSprite();
                yield return GlobalData.LoadOnlyUnitIconPartsSprite();

                // The panel is activated again after loading, before the icons are filled.
                s_instance.m_dlgObj.SetActive(true);

                // ユニット画像
                for (int i = 0; i < form.pcard_id.Length; ++i)
                {
                    // A slot holding a friend's unit shows the friend's data, but its exp gauge is
                    // still driven by the formation's pcard id. GetUnitData must return an object
                    // for every slot, empty ones included, since card_id is read directly.
                    GlobalData.UnitData unit = GlobalData.GetUnitData(form.pcard_id[i]);
                    if (preData.friend_unit != null && preData.friend_unit[i] != null)
                    {
                        unit = preData.friend_unit[i];
                    }

                    if (unit.card_id != 0)
                    {
                        GameObjectEx.GetChild(s_instance.m_unitIconParent, i).SetActive(true);

                        // Background sprites go up to rarity 5, so higher rarities reuse that one.
                        // Child 1 is the frame for rarity below 6, child 2 replaces it at rarity
                        // 6, and child 3's image is turned off.
                        byte rare = unit.rare;
                        if (rare > 5)
                        {
                            rare = 5;
                        }
                        GameObjectEx.GetChild(s_instance.m_unitIconParent, i).GetComponent<Image>().sprite
                            = GlobalData.GetUnitIconBgSprite(rare);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent, i), 0).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent, i), 1).GetComponent<Image>().sprite = GlobalData.GetUnitIconFrameSprite(unit.rare);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent, i), 1).SetActive((unit.rare < 6));
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent, i), 2).SetActive(unit.rare == 6);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent, i), 3).GetComponent<Image>().enabled = false;

                        GameObjectEx.GetChild(s_instance.m_unitExpParent, i).SetActive(true);
                        // This first call with 0 exp draws the gauge at the unit's current exp
                        // and, with isFirst set, may start the MVP intro.
                        s_instance.SetUnitExpGauge(0, i, form.pcard_id[i], MVP_unit == unit.pcard_id, true, isBossMap, BossLv);
                    }
                    else
                    {
                        GameObjectEx.GetChild(s_instance.m_unitIconParent, i).SetActive(false);
                        GameObjectEx.GetChild(s_instance.m_unitExpParent, i).SetActive(false);
                    }
                }

                // User exp counts up in steps of exp_result / GAUGE_COUNT, at least 1, one step
                // per frame, and the gauge gets the amount not yet shown. For example, 95 exp
                // steps by 3 and finishes on the 32nd frame, with the last step clamped to 95. 10
                // exp steps by 1 over 10 frames, and 0 exp skips the loop.
                uint addExp = reply.exp_result / GAUGE_COUNT;
                if (addExp < 1)
                {
                    addExp = 1;
                }
                uint deltaExp = 0;
                s_instance.SetExpGauge(reply.exp_result - deltaExp);
                while (deltaExp < reply.exp_result)
                {
                    deltaExp += addExp;

                    if (deltaExp >= reply.exp_result)
                    {
                        deltaExp = reply.exp_result;
                    }

                    s_instance.SetExpGauge(reply.exp_result - deltaExp);
                    s_instance.m_userLv.text = GlobalData.GetUserLv(user_exp + deltaExp).ToString();
                    yield return null;
                }

                // When no unit can gain exp, reply.unit_exp is not split, no unit gauge animates
                // and no unit exp is stored.
                uint unitExp = reply.unit_exp;

                if (ableGetUnitCount > 0)
                {
                    // Splits the unit exp evenly by integer division, then replaces each flag of 1
                    // with that unit's share after CalcExp. For example, 1000 unit exp over 3
                    // units gives 333 each, and a rarity 3 unit that is not MVP and not on a boss
                    // map keeps 333.
                    uint get_unit_exp = reply.unit_exp / ableGetUnitCount;
                    for (int i = 0; i < getUnitExp.Length; ++i)
                    {
                        if (getUnitExp[i] == 1)
                        {
                            getUnitExp[i] = CalcExp(GlobalData.GetUnitData(form.pcard_id[i]), get_unit_exp
                                , (MVP_unit == form.pcard_id[i]), isBossMap, BossLv);
                        }
                    }
                    unitExp = get_unit_exp;

                    addExp = unitExp / GAUGE_COUNT;
                    if (addExp < 1)
                    {
                        addExp = 1;
                    }
                    deltaExp = 0;

                    // MVP100上乗せ
                    uint addExpMVP = (uint)(unitExp * 1.5f) / GAUGE_COUNT;
                    if (addExpMVP < 1)
                    {
                        addExpMVP = 1;
                    }
                    uint deltaExpMVP = 0;
                    // Each frame raises every eligible unit's gauge by the same raw step.
                    // SetUnitExpGauge applies CalcExp itself, so a gauge ends at CalcExp of the
                    // full share. Units with a 0 flag, such as friends or capped units, are
                    // redrawn with 0 each frame.
                    while (deltaExp < unitExp)
                    {
                        deltaExp += addExp;
                        deltaExpMVP += addExpMVP;

                        if (deltaExp >= unitExp)
                        {
                            deltaExp = unitExp;
                        }

                        if (deltaExpMVP >= unitExp * 1.5)
                        {
                            deltaExpMVP = (uint)(unitExp * 1.5);
                        }

                        for (int i = 0; i < form.pcard_id.Length; ++i)
                        {
                            if (form.pcard_id[i] != 0 && GameObjectEx.GetChild(s_instance.m_unitIconParent, i).activeInHierarchy
                                && getUnitExp[i] != 0)
                            {
                                GlobalData.UnitData unit = GlobalData.GetUnitData(form.pcard_id[i]);
                                s_instance.SetUnitExpGauge(deltaExp, i, form.pcard_id[i], MVP_unit == unit.pcard_id, false, isBossMap, BossLv);
                            }
                            else
                            {

                                GlobalData.UnitData unitData = GlobalData.GetUnitData(form.pcard_id[i]);
                                if (preData.friend_unit != null && preData.friend_unit[i] != null)
                                {
                                    unitData = preData.friend_unit[i];

                                }

                                // Only slots with a card id are redrawn, using the friend's data
                                // when the slot holds one.
                                if (unitData.card_id != 0)
                                {
                                    s_instance.SetUnitExpGauge(0, i, unitData.pcard_id, MVP_unit == unitData.pcard_id, false, isBossMap, BossLv);
                                }
                            }
                        }

                        yield return null;
                    }

                    // 所持ユニットに経験値加算
                    for (int i = 0; i < form.pcard_id.Length; ++i)
                    {
                        if (form.pcard_id[i] != 0)
                        {
                            GlobalData.UnitData unitData = GlobalData.GetUnitData(form.pcard_id[i]);
                            if (unitData != null && unitData.pcard_id != 0)
                            {
                                GlobalData.AddUnitExp(unitData.pcard_id, getUnitExp[i]);
                            }
                        }
                    }


                }

                // cg_complete 2 queues the complete dialog with the character name. 1 queues the
                // open dialog only if it was never marked as seen. Both are shown later by
                // CheckCGDialog, after any story scenario.
                if (reply.cg_complete == 2)
                {
                    m_showCompleteDlg = true;
                    m_completeDlgCharaName = reply.cg_complete_name;
                }
                else if (!PlayerPrefs.HasKey(CG_OPEN_DLG) && reply.cg_complete == 1)
                {
                    m_showOpenDlg = true;
                }

            }
            else if (preData.is_exercises || preData.is_special)						// 戦績、リベンジ
            {
                // Exercise or special battle: shows the exercise panel and plays the victory or
                // defeat background. It shows one formation's icons, then counts up user exp, unit
                // exp and battle points while tracking the rank.
                s_instance.m_dlgObj.SetActive(true);
                s_instance.m_dlgObj2.SetActive(true);
                s_instance.m_gold2.enabled = (battle_result == 1);
                s_instance.m_gold2.text = reply.gold.ToString();

                s_instance.m_iron2.enabled = (battle_result == 1);
                s_instance.m_iron2.text = reply.iron.ToString();

                s_instance.m_exp2.text = reply.exp_result.ToString();

                s_instance.m_userLv2.text = GlobalData.GetUserLv(user_exp).ToString();

                // The rank Spine and rank name start hidden and empty; the rank loops below fill
                // them.
                s_instance.m_renkSpine.SetActive(false);

                s_instance.m_renkText.text = string.Empty;

                // 戦果
                int star_num = 0;
                // Goals are marked as in the quest branch, but this panel hides every star child
                // and their parent.
                for (int i = 0; i < combatTarget.Length; ++i)
                {
                    int kind = 0;
                    if (i == 0)
                    {
                        kind = (int)preData.goal0;
                    }
                    else if (i == 1)
                    {
                        kind = (int)preData.goal1;
                    }
                    else if (i == 2)
                    {
                        kind = (int)preData.goal2;
                    }
                    GameObjectEx.GetChild(s_instance.m_goalParent, i).GetComponent<Text>().text
                        = GlobalData.GOAL_KIND_STRING[kind];

                    GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_goalParent, i), 0).SetActive(false);
                    if (combatTarget[i] || (i == 0 && preData.ex_clear0 != 0)
                        || (i == 1 && preData.ex_clear1 != 0)
                        || (i == 2 && preData.ex_clear2 != 0))
                    {
                        ++star_num;
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_goalParent, i), 0).SetActive(true);
                    }
                }

                for (int i = 0; i < s_instance.m_starParent2.transform.childCount; ++i)
                {
                    GameObjectEx.GetChild(s_instance.m_starParent2, i).SetActive(false);
                }

                s_instance.m_starParent2.SetActive(false);

                s_instance.m_stampImage2.enabled = (battle_result == 1);
                // コンプリートか
                bool isComplete = true;
                // Same complete check as the quest branch; it only chooses the stamp sprite, and
                // the stamp is then hidden.
                for (int i = 0; i < combatTarget.Length; ++i)
                {
                    if (!combatTarget[i])
                    {
                        if (i == 0 && preData.ex_clear0 == 0)
                        {
                            isComplete = false;
                            break;
                        }

                        if (i == 1 && preData.ex_clear1 == 0)
                        {
                            isComplete = false;
                            break;
                        }

                        if (i == 2 && preData.ex_clear2 == 0)
                        {
                            isComplete = false;
                            break;
                        }
                    }
                }

                if (isComplete)
                {
                    s_instance.m_stampImage2.sprite = s_instance.m_stampCompleteSprite;
                }
                else
                {
                    s_instance.m_stampImage2.sprite = s_instance.m_stampClearSprite;
                }
                s_instance.m_stampImage2.gameObject.SetActive(false);

                Spine.Unity.SkeletonGraphic bgSpineAnim = s_instance.m_dlgObj2.GetComponent<Spine.Unity.SkeletonGraphic>();
                s_instance.m_bgSpineState = bgSpineAnim.AnimationState;
                if (s_instance.m_bgSpineState != null)
                {

                    s_instance.m_bgSpineState.Complete -= s_instance.ChangeAnimeBGWin;
                    s_instance.m_bgSpineState.Complete -= s_instance.ChangeAnimeBGLose;
                    // Defeat plays defeat and then loops defeat_roop; victory plays victory and
                    // then loops victory_roop.
                    if (battle_result != 1)
                    {
                        s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_DEFEAT, false);
                        s_instance.m_bgSpineState.Complete += s_instance.ChangeAnimeBGDefeat;
                    }
                    else
                    {
                        s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_VICTORY, false);
                        s_instance.m_bgSpineState.Complete += s_instance.ChangeAnimeVictory;
                    }
                }

                // ユニット画像
                List<GlobalData.UserFormationData> forms = GlobalData.GetUserFormationData();

                // 先攻
                for (int i = 0; i < forms[(int)preData.special_formation_index0].pcard_id.Length; ++i)
                {
                    // Requests sprites for both formations, as in the quest branch, before the
                    // batch loads are awaited.
                    if (forms[(int)preData.special_formation_index0].pcard_id[i] != 0)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index0].pcard_id[i]);
                        if (unit != null && unit.pcard_id != 0)
                        {
                            GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                            GlobalData.GetUnitIconBgSprite(unit.rare);
                            GlobalData.GetUnitIconFrameSprite(unit.rare);
                            GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
                        }
                    }
                }

                // 後攻
                for (int i = 0; i < forms[(int)preData.special_formation_index1].pcard_id.Length; ++i)
                {
                    if (forms[(int)preData.special_formation_index1].pcard_id[i] != 0)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index1].pcard_id[i]);
                        if (unit != null && unit.pcard_id != 0)
                        {
                            GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                            GlobalData.GetUnitIconBgSprite(unit.rare);
                            GlobalData.GetUnitIconFrameSprite(unit.rare);
                            GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
                        }
                    }
                }

                yield return GlobalData.LoadOnlyUnitIconSprite();
                yield return GlobalData.LoadOnlyUnitIconPartsSprite();

                s_instance.m_dlgObj.SetActive(true);

                // ユニット画像
                for (int i = 0; i < forms[(int)preData.special_formation_index0].pcard_id.Length; ++i)
                {
                    // Formation 0's icons are shown only for exercises and formation 1's only for
                    // special battles; the other side's slots are hidden. Exp children stay hidden
                    // even though their values are still set.
                    if (forms[(int)preData.special_formation_index0].pcard_id[i] != 0 && preData.is_exercises)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index0].pcard_id[i]);

                        byte rare = unit.rare;
                        if (rare > 5)
                        {
                            rare = 5;
                        }
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i).SetActive(true);
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[0],
                            i).GetComponent<Image>().sprite
                            = GlobalData.GetUnitIconBgSprite(rare);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i), 0).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i), 1).GetComponent<Image>().sprite = GlobalData.GetUnitIconFrameSprite(unit.rare);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i), 1).SetActive((unit.rare < 6));
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i), 2).SetActive(unit.rare == 6);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i), 3).GetComponent<Image>().enabled = false;

                        GameObjectEx.GetChild(s_instance.m_unitExpParent2[0], i).SetActive(false);
                        s_instance.SetUnitExpGauge2(0, 0, i, forms[(int)preData.special_formation_index0].pcard_id[i], MVP_unit == unit.pcard_id, true);
                    }
                    else
                    {
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i).SetActive(false);
                        GameObjectEx.GetChild(s_instance.m_unitExpParent2[0], i).SetActive(false);
                    }
                }

                // ユニット画像
                for (int i = 0; i < forms[(int)preData.special_formation_index1].pcard_id.Length; ++i)
                {
                    if (forms[(int)preData.special_formation_index1].pcard_id[i] != 0 && preData.is_special)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index1].pcard_id[i]);

                        byte rare = unit.rare;
                        if (rare > 5)
                        {
                            rare = 5;
                        }
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[1],
                            i).SetActive(true);
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[1],
                            i).GetComponent<Image>().sprite
                            = GlobalData.GetUnitIconBgSprite(rare);

                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i), 0).GetComponent<Image>().sprite = GlobalData.GetUnitIconSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i), 1).GetComponent<Image>().sprite = GlobalData.GetUnitIconFrameSprite(unit.rare);
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i), 1).SetActive((unit.rare < 6));
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i), 2).SetActive((unit.rare == 6));
                        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i), 3).GetComponent<Image>().enabled = false;

                        GameObjectEx.GetChild(s_instance.m_unitExpParent2[1], i).SetActive(false);
                        s_instance.SetUnitExpGauge2(1, 0, i, forms[(int)preData.special_formation_index1].pcard_id[i], MVP_unit == unit.pcard_id, true);
                    }
                    else
                    {
                        GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i).SetActive(false);
                        GameObjectEx.GetChild(s_instance.m_unitExpParent2[1], i).SetActive(false);
                    }
                }

                // The total starts at the reply's bp and the gained amount at 0, before the
                // count-up.
                s_instance.m_victoryPoint.EnterNumbers(reply.exercises_reply.bp, false);
                s_instance.m_victoryPointPlus.EnterNumbers(0, false);

                uint rank_id = 0;
                uint now_rank_id = 0;
                // Finds the starting rank: the first entry whose range from bp to bp_limit, both
                // ends included, holds the reply's bp. If none matches, rank_id stays 0.
                for (int i = 0; i < GlobalData.m_PreBattleData.rank_data.Length; ++i)
                {
                    ulong now_bp = reply.exercises_reply.bp;
                    if (GlobalData.m_PreBattleData.rank_data[i].bp_limit >= now_bp
                        && GlobalData.m_PreBattleData.rank_data[i].bp <= now_bp)
                    {
                        rank_id = GlobalData.m_PreBattleData.rank_data[i].rank_id;
                        s_instance.m_renkText.text = GlobalData.m_PreBattleData.rank_data[i].name;
                        break;
                    }
                }

                // User exp counts up as in the quest branch, but SetExpGauge2 takes the amount
                // shown so far rather than the amount left.
                uint addExp = reply.exp_result / GAUGE_COUNT;
                if (addExp < 1)
                {
                    addExp = 1;
                }
                uint deltaExp = 0;
                s_instance.SetExpGauge2(deltaExp);
                while (deltaExp < reply.exp_result)
                {
                    deltaExp += addExp;

                    if (deltaExp >= reply.exp_result)
                    {
                        deltaExp = reply.exp_result;
                    }

                    s_instance.SetExpGauge2(deltaExp);
                    s_instance.m_userLv2.text = GlobalData.GetUserLv(user_exp + deltaExp).ToString();
                    yield return null;
                }

                // Unit exp is not split here: every shown unit animates toward the full
                // reply.unit_exp, and afterwards each stored unit in both formations receives it
                // in full.
                uint unitExp = reply.unit_exp;
                addExp = unitExp / GAUGE_COUNT;
                if (addExp < 1)
                {
                    addExp = 1;
                }

                deltaExp = 0;
                while (deltaExp < unitExp)
                {
                    deltaExp += addExp;

                    if (deltaExp >= unitExp)
                    {
                        deltaExp = unitExp;
                    }

                    for (int i = 0; i < forms[(int)preData.special_formation_index0].pcard_id.Length; ++i)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index0].pcard_id[i]);
                        if (forms[(int)preData.special_formation_index0].pcard_id[i] != 0 && GameObjectEx.GetChild(s_instance.m_unitIconParent2[0], i).activeInHierarchy)
                        {
                            s_instance.SetUnitExpGauge2(0, deltaExp, i, forms[(int)preData.special_formation_index0].pcard_id[i], MVP_unit == unit.pcard_id, false);
                        }
                    }

                    for (int i = 0; i < forms[(int)preData.special_formation_index1].pcard_id.Length; ++i)
                    {
                        GlobalData.UnitData unit = GlobalData.GetUnitData(forms[(int)preData.special_formation_index0].pcard_id[i]);
                        if (forms[(int)preData.special_formation_index1].pcard_id[i] != 0 && GameObjectEx.GetChild(s_instance.m_unitIconParent2[1], i).activeInHierarchy)
                        {
                            s_instance.SetUnitExpGauge2(1, deltaExp, i, forms[(int)preData.special_formation_index1].pcard_id[i], MVP_unit == unit.pcard_id, false);
                        }
                    }

                    yield return null;
                }

                // 所持ユニットに経験値加算
                for (int i = 0; i < forms[(int)preData.special_formation_index0].pcard_id.Length; ++i)
                {
                    if (forms[(int)preData.special_formation_index0].pcard_id[i] != 0)
                    {
                        GlobalData.UnitData unitData = GlobalData.GetUnitData(forms[(int)preData.special_formation_index0].pcard_id[i]);
                        if (unitData != null && unitData.pcard_id != 0)
                        {
                            GlobalData.AddUnitExp(unitData.pcard_id, reply.unit_exp);
                        }
                    }
                }

                for (int i = 0; i < forms[(int)preData.special_formation_index1].pcard_id.Length; ++i)
                {
                    if (forms[(int)preData.special_formation_index1].pcard_id[i] != 0)
                    {
                        GlobalData.UnitData unitData = GlobalData.GetUnitData(forms[(int)preData.special_formation_index1].pcard_id[i]);
                        if (unitData != null && unitData.pcard_id != 0)
                        {
                            GlobalData.AddUnitExp(unitData.pcard_id, reply.unit_exp);
                        }
                    }
                }

                // Battle points count up in steps of bp_result / GAUGE_COUNT, at least 1. Each
                // frame the rank is looked up for bp plus the shown gain, and a change from the
                // starting rank starts the promotion animation. For example, with ranks 0 to 999
                // and 1000 to 1999, bp 980 and bp_result 40 step by 1, change rank on the 20th
                // frame and finish after 40.
                ulong addPoint = reply.exercises_reply.bp_result / GAUGE_COUNT;
                if (addPoint < 1)
                {
                    addPoint = 1;
                }
                ulong deltaPoint = 0;
                while (deltaPoint < reply.exercises_reply.bp_result)
                {
                    deltaPoint += addPoint;

                    if (deltaPoint > reply.exercises_reply.bp_result)
                    {
                        deltaPoint = reply.exercises_reply.bp_result;
                    }

                    s_instance.m_victoryPoint.EnterNumbers(reply.exercises_reply.bp + deltaPoint, false);
                    s_instance.m_victoryPointPlus.EnterNumbers(deltaPoint, false);

                    for (int i = 0; i < GlobalData.m_PreBattleData.rank_data.Length; ++i)
                    {
                        ulong now_bp = reply.exercises_reply.bp;
                        if (GlobalData.m_PreBattleData.rank_data[i].bp_limit >= now_bp + deltaPoint
                          && GlobalData.m_PreBattleData.rank_data[i].bp <= now_bp + deltaPoint)
                        {
                            now_rank_id = GlobalData.m_PreBattleData.rank_data[i].rank_id;
                            s_instance.m_renkText.text = GlobalData.m_PreBattleData.rank_data[i].name;
                            break;
                        }
                    }

                    // When the starting bp reaches the last rank's lower bound, the last rank name
                    // is forced each frame, which also covers bp beyond its bp_limit.
                    int last = GlobalData.m_PreBattleData.rank_data.Length - 1;
                    if (reply.exercises_reply.bp >= GlobalData.m_PreBattleData.rank_data[last].bp)
                    {
                        s_instance.m_renkText.text = GlobalData.m_PreBattleData.rank_data[last].name;
                    }

                    // m_rankSpineState doubles as a played-once flag; only Init resets it to null.
                    if (rank_id != now_rank_id && s_instance.m_rankSpineState == null)
                    {
                        // 昇格！
                        Spine.Unity.SkeletonGraphic levelSpineAnim = s_instance.m_renkSpine.GetComponent<Spine.Unity.SkeletonGraphic>();
                        if (levelSpineAnim != null)
                        {
                            s_instance.m_renkSpine.SetActive(true);
                            s_instance.m_rankSpineState = levelSpineAnim.AnimationState;
                            s_instance.m_rankSpineState.SetAnimation(0, RANK_SPAIN_ANIME_NAME_IN, false);
                            s_instance.m_rankSpineState.Complete -= s_instance.ChangeAnimeRank;
                            s_instance.m_rankSpineState.Complete += s_instance.ChangeAnimeRank;
                        }
                    }
                    yield return null;
                }
                // Sets the final gained figure once more after the loop.
                s_instance.m_victoryPointPlus.EnterNumbers(reply.exercises_reply.bp_result, false);
                // Only a battle logged with type PVP records the gained and total points.
                if (EventLog.CurrentBattle != null && EventLog.CurrentBattle.Type == "PVP")
                {
                    EventLog.CurrentBattle.BattlePoints = reply.exercises_reply.bp_result;
                    EventLog.CurrentBattle.BattlePointsTotal = reply.exercises_reply.bp + reply.exercises_reply.bp_result;
                    EventLog.LogPVPBattleResult();
                }
                int m_newDegreeId = 0;
                // For exercises, the degree id saved from the reply is read and cleared so that it
                // opens only once. After 2 seconds the degree dialog opens with the rank name for
                // the final bp. After another 2 seconds the coroutine polls each second until that
                // dialog closes. With no new degree it still waits the 2 seconds.
                if (GlobalData.m_PreBattleData.is_exercises)
                {
                    m_newDegreeId = GlobalData.m_PreBattleData.degree_id;
                    GlobalData.m_PreBattleData.degree_id = 0;
                    if (m_newDegreeId != 0)
                    {
                        yield return new WaitForSeconds(2);
                        DegreeDlg.OpenDlg(m_newDegreeId, ExercisesData.s_instance.GetRankName(reply.exercises_reply.bp + deltaPoint));
                    }

                    yield return new WaitForSeconds(2);
                    while (DegreeDlg.IsActive)
                    {
                        yield return new WaitForSeconds(1);
                    }
                }

                // Rank-up rewards are shown only when the rank changed during the count-up and the
                // reward has content.
                if (ExercisesData.rankUpReward != null && ExercisesData.rankUpReward.HasContent && rank_id != now_rank_id)
                {
                    this.StartCoroutine(ProcessRankingReward());
                }
            }
        }

        // m_isEnd lets GoNext proceed, and the data preload for the current mode is started here,
        // before the player leaves the result.
        s_instance.m_isEnd = true;
        SceneManager.ignorePreload = true;
        if (preData.is_exercises)
        {
            ServerData.PreloadExercisesData();
        }
        else if (preData.is_special)
        {
            ServerData.PreloadSpecialExercisesData();
        }
        else
        {
            ServerData.PreloadQuestData();
        }

    }

    private IEnumerator ProcessRankingReward()
    {
        // Opens an item dialog for each reward item in a single frame. Money uses id 0 with the
        // first-time class reward type, and an item uses its id with the repeat class reward type;
        // other types are skipped. The reward is then cleared so it is not offered again.
        for (int i = 0; i < ExercisesData.rankUpReward.Items.Length; i++)
        {
            switch (ExercisesData.rankUpReward.Items[i].type)
            {
                case ExercisesData.RankUpReward.RankUpRewardType.Money:
                    ItemDialog.Show(0, (ulong)ExercisesData.rankUpReward.Items[i].amount,
                        ItemDialog.DialogTypes.FirstTimeClassReward, true);
                    break;
                case ExercisesData.RankUpReward.RankUpRewardType.Item:
                    ItemDialog.Show((ushort)ExercisesData.rankUpReward.Items[i].id, (ulong)ExercisesData.rankUpReward.Items[i].amount,
                        ItemDialog.DialogTypes.RepeatClassReward, true);
                    break;
            }
        }

        ExercisesData.rankUpReward = null;

        yield return null;
    }

    /// <summary>
    /// 結果ダイアログを次の画面に飛ばすよ
    /// </summary>
    public void GoNext()
    {
        //Session_unlockイベント
        if (m_cancelExercises)
        {
            // With the grace-period flag set, the press cancels the exercise as saved and clears
            // the flag instead of moving on; otherwise the leave sequence runs as a coroutine.
            m_cancelExercises = false;
            ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.BattleSaved);
        }
        else
        {
            StartCoroutine(GoNextProcess());
        }

    }

    public void SendFriend()
    {
        // Sends the friend request, then continues with the same leave sequence as GoNextProcess.
        StartCoroutine(SendFrinedProcess());
    }

    IEnumerator GoNextProcess()
    {
        // Does nothing until the result display has finished. For a normal quest a friend request
        // may be offered first. Opening that dialog ends this coroutine, and a later GoNext skips
        // the offer while the dialog is still active.
        if (m_isEnd)
        {
            // シーン更新の準備
            if (SceneManager.IsCreateInstance())
            {
                GlobalData.PreBattleData preData = GlobalData.m_PreBattleData;
                if (preData.is_special == false && preData.is_exercises == false)	// マップを進めて戦闘
                {
                    // The offer needs all of these: no friend dialog open, tutorial finished, a
                    // friend used in battle, not a pickup, and connection type 0. A status that
                    // blocks a request shows a message, and then leaving continues. Any other
                    // status opens the request dialog and stops here.
                    if ((m_friendDlg.activeSelf == false)
                        && GlobalData.GetUserData().tutorial_step == 0
                        && preData.is_friend == true
                        && preData.friend_data.is_picup == false
                        && (int)preData.friend_data.connection == 0)
                    {
                        if (preData.friend_status == GlobalData.FriendConnectionStatus.UserHasMaxFriends)
                        {
                            yield return ShowFriendMessage("最大戦友数に達しているため、戦友の申請を送信できません。");
                        }
                        else if (preData.friend_status == GlobalData.FriendConnectionStatus.FriendHasMaxFriends)
                        {
                            yield return ShowFriendMessage("相手のユーザーが最大戦友数に達しているため、戦友の申請を送信できません。");
                        }
                        else if (preData.friend_status == GlobalData.FriendConnectionStatus.IsFriend)
                        {
                            yield return ShowFriendMessage("相手のユーザーと既に戦友のため、戦友の申請を送信できません。");
                        }
                        else if (preData.friend_status == GlobalData.FriendConnectionStatus.PendingFriend)
                        {
                            yield return ShowFriendMessage("相手のユーザーには既に申請中のため、戦友の申請を送信できません。");
                        }
                        else
                        {
                            m_friendText.text = FRIEND_TEXT_BEFORE + preData.friend_data.user_name + FRIEND_TEXT_AFTER;
                            m_friendDlg.SetActive(true);
                            m_friendSlot.Init();
                            m_friendSlot.SetData(null, preData.friend_data, false);
                            yield break;
                        }
                    }

                    // Friend data is cleared once the offer is settled, so it is not offered
                    // again.
                    GlobalData.m_PreBattleData.friend_data = new GlobalData.FriendData();

                    // Only victories run the after-battle scenario and CG dialogs. On the first
                    // clear of map 1 at difficulty 0 after the tutorial, it also waits for the
                    // level-up dialog to close before opening the chapter.
                    if (m_wasVictory)
                    {
                        IEnumerator async = StartAfterScenario();
                        yield return async;

                        if (GlobalData.GetUserData().tutorial_step == 0
                              && (int)GlobalData.m_PreBattleData.difficulty == 0
                              && GlobalData.m_PreBattleData.clear_count == 0
                              && GlobalData.m_PreBattleData.LastMap == 1)
                        {
                            while (LevelUpDlg.IsShowing)
                            {
                                yield return new WaitForSeconds(1);
                            }
                            ChapterOpenDlg.ChapterOpen();
                        }
                    }
                }
                GoNext2();
            }
        }
    }

    IEnumerator ShowFriendMessage(string message)
    {
        // Opens a confirmation dialog and waits frame by frame until it is confirmed or cancelled,
        // then closes it. Both answers lead on the same way.
        ConfirmationDlg.OpenConfirmationCheckDlg(message);
        while (!ConfirmationDlg.IsCancel && !ConfirmationDlg.IsComplete)
        {
            yield return null;
        }

        ConfirmationDlg.CloseConfirmationCheckDlg();
    }

    IEnumerator SendFrinedProcess()
    {
        // The loading indicator covers the whole request and leave sequence, and ends only after
        // GoNext2.
        LoadWaitDlgManager.LoadStart();

        GlobalData.PreBattleData preData = GlobalData.m_PreBattleData;

        ulong friend_user_id = 0;
        // Uses the user id of the first slot holding a friend unit, or 0 when there is none.
        // friend_user_id must be indexed like friend_unit.
        if (preData.friend_unit != null)
        {
            for (int i = 0; i < preData.friend_unit.Length; ++i)
            {
                if (preData.friend_unit[i] != null)
                {
                    friend_user_id = preData.friend_user_id[i];
                    break;
                }
            }
        }

        Dictionary<string, object> bfrData = new Dictionary<string, object>();
        bfrData.Add("FriendId", friend_user_id);
        EventLog.Log("PostBattleFriendRequest", bfrData);

        IEnumerator async = ServerData.SendPlayerConnection(friend_user_id, GlobalData.FRIEND_CONNECTION_TYPE.REQUEST);
        yield return async;

        // After the request, the same victory follow-up as in GoNextProcess runs.
        if (m_wasVictory)
        {
            async = StartAfterScenario();
            yield return async;

            if (GlobalData.GetUserData().tutorial_step == 0
                  && (int)GlobalData.m_PreBattleData.difficulty == 0
                  && GlobalData.m_PreBattleData.clear_count == 0
                  && GlobalData.m_PreBattleData.LastMap == 1)
            {
                while (LevelUpDlg.IsShowing)
                {
                    yield return new WaitForSeconds(1);
                }
                ChapterOpenDlg.ChapterOpen();
            }
        }

        GoNext2();

        LoadWaitDlgManager.LoadEnd();
    }

    IEnumerator StartAfterScenario()
    {
        // A story scenario runs only on the first clear, with a non-empty scenario name and a
        // scenario_timing of 1.
        GlobalData.PreBattleData preData = GlobalData.m_PreBattleData;

        // シナリオを読み込む制御
        if (preData.clear_count == 0
          && preData.scenario != null
          && preData.scenario != string.Empty
          && preData.scenario_timing == 1)
        {
            // Hides the result, stops the music and jumps to the scenario. It then waits for the
            // ADV scene to start, and again for it to end, before continuing.
            LoadWaitDlgManager.LoadStart();
            m_dlgObj.SetActive(false);
            AudioMain.StopBGM();
            ScriptManager.ScriptJump(ScriptManager.SCROPT_NO.MAIN, preData.scenario);

            MenuMain.m_isSceneResult = true;
            // ADVシーンへ移動完了待ち
            while (!SceneManager.IsScene(SceneManager.GAME_SCENE.ADV))
            {
                yield return null;
            }
            LoadWaitDlgManager.LoadEnd();
            // ADVシーンが終わったら再生成
            while (SceneManager.IsScene(SceneManager.GAME_SCENE.ADV))
            {
                yield return null;
            }
        }

        //Show CG dialog at the very end.
        yield return CheckCGDialog();
    }

    /// <summary>
    /// 結果ダイアログを次の画面に飛ばすよ
    /// </summary>
    void GoNext2()
    {
        // Calls UnitIconRenderObjects.AllEndUnit first, then hides the dialog and picks the next
        // scene. That is the collection album if a CG dialog asked for it, exercises or special
        // exercises by mode, or quest otherwise. The BGM fade is checked for that scene before the
        // dialog is destroyed.
        UnitIconRenderObjects.AllEndUnit();

        // シーン更新の準備
        if (SceneManager.IsCreateInstance())
        {
            SceneManager.GAME_SCENE gameScene = SceneManager.GAME_SCENE.QUEST;

            GlobalData.PreBattleData preData = GlobalData.m_PreBattleData;

            m_dlgObj.SetActive(false);

            //Replaying can unlock the album. Let's make sure it shows once
            if (m_showAlbumCollection == true)
            {
                // The album request takes priority over the mode and is consumed, so it shows
                // once.
                CollectionMain.LoadInAlbum = true;
                gameScene = SceneManager.GAME_SCENE.COLLECTION;
                m_showAlbumCollection = false;
            }
            else if (preData.is_exercises)
            {
                gameScene = SceneManager.GAME_SCENE.EXERCISES;
            }
            else if (preData.is_special)
            {
                gameScene = SceneManager.GAME_SCENE.SPECIAL_EXERCISES;
            }

            AudioMain.CheckFadeOutBgm(gameScene);

            ResultDlgMng.DestoryResultDlg(gameScene);
        }
    }

    void SetExpGauge(uint exp)
    {
        // exp is the amount not yet shown, so the gauge shows user.exp minus exp; it must not
        // exceed user.exp, because the subtraction is unsigned. The first growth threshold above
        // that value sets the range, from the previous threshold (or 0) up to that threshold. For
        // example, thresholds 100, 250, 450, user exp 300 and 80 left show 220 on a 100 to 250
        // gauge. At or beyond the last threshold the gauge is shown full.
        uint max = 0;
        uint min = 0;
        GlobalData.UserData user = GlobalData.GetUserData();
        GlobalData.UserGrowData[] grow = GlobalData.GetUserGrowData();

        for (int i = 0; i < grow.Length; ++i)
        {
            if (grow[i].exp > user.exp - exp)
            {
                min = (i > 0) ? grow[i - 1].exp : 0;
                max = grow[i].exp;
                break;
            }
        }

        if (max > 0)
        {
            m_expGauge.minValue = min;
            m_expGauge.maxValue = max;
            m_expGauge.value = (user.exp - exp);
        }
        else if (user.exp - exp >= grow[grow.Length - 1].exp)
        {
            m_expGauge.minValue = 0;
            m_expGauge.maxValue = 1;
            m_expGauge.value = 1;
        }
    }

    void SetExpGauge2(uint exp)
    {
        // exp is the amount shown so far and is added to user.exp. For example, thresholds 100,
        // 250, 450, user exp 300 and 50 shown give 350 on a 250 to 500 range, since exp is also
        // added to the upper bound. At or beyond the last threshold the gauge is shown full.
        uint max = 0;
        uint min = 0;
        GlobalData.UserData user = GlobalData.GetUserData();
        GlobalData.UserGrowData[] grow = GlobalData.GetUserGrowData();

        for (int i = 0; i < grow.Length; ++i)
        {
            if (grow[i].exp > user.exp + exp)
            {
                min = (i > 0) ? grow[i - 1].exp : 0;
                max = grow[i].exp + exp;
                break;
            }
        }

        if (max > 0)
        {
            m_expGauge2.minValue = min;
            m_expGauge2.maxValue = max;
            m_expGauge2.value = (user.exp + exp);
        }
        else if (user.exp + exp >= grow[grow.Length - 1].exp)
        {
            m_expGauge2.minValue = 0;
            m_expGauge2.maxValue = 1;
            m_expGauge2.value = 1;
        }
    }

    // ユニット経験値ゲージを設定
    void SetUnitExpGauge(uint exp, int index, ulong pcardId, bool isMVP, bool isFirst, bool isBossMap, ushort bossLv)
    {
        // Draws one unit's gauge: exp goes through CalcExp for the unit's rarity and boss bonus,
        // and the result is added to the stored unit exp. Within the unit's exp cap the gauge
        // spans the current level's start and goal and shows +exp. Past the cap it is pinned full,
        // with the level-up and MVP children hidden. A unit that cannot be found gets an empty
        // gauge and a hidden level label.
        GlobalData.UnitData unit = GlobalData.GetUnitData(pcardId);
        isMVP = false;
        exp = CalcExp(unit, exp, isMVP, isBossMap, bossLv);
        if (unit != null && unit.pcard_id != 0)
        {
            // The level label under this slot gets the unit and the computed exp.
            GameObjectEx.GetChild(m_unitExpParent, index).GetComponentInChildren<ResultLevelLabel>().SetData(unit, exp);
            if (unit.exp + exp <= GlobalData.GetUnitExpMax(unit))
            {
                ulong max = GlobalData.GetUnitExpGaugeGoal(exp + unit.exp);
                ulong min = GlobalData.GetUnitExpGaugeStart(exp + unit.exp);

                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().minValue = min;
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().maxValue = max;
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().value = (exp + unit.exp);
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 2).GetComponent<Text>().text = "+" + exp.ToString();

                // レベルアップ
                ushort curLv = GlobalData.GetUnitLv(unit.exp);
                // The level-up child shows whenever the shown exp reaches a higher level. Its
                // Spine plays the in animation, and ResultLevelUpSpine is reset with its handler
                // removed before being added, so repeated per-frame calls do not stack it.
                ushort nextLv = GlobalData.GetUnitLv(exp + unit.exp);

                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 3).SetActive((nextLv > curLv));

                // レベルアップ
                Spine.Unity.SkeletonGraphic levelSpineAnim = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 3).GetComponent<Spine.Unity.SkeletonGraphic>();
                if (levelSpineAnim != null && nextLv > curLv)
                {
                    levelSpineAnim.AnimationState.SetAnimation(0, LEVEL_SPAIN_ANIME_NAME_IN, false);
                    ResultLevelUpSpine levelUpSpine = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 3).GetComponent<ResultLevelUpSpine>();
                    if (levelUpSpine != null)
                    {
                        levelUpSpine.Clear();
                        levelUpSpine.m_state = levelSpineAnim.AnimationState;
                        levelUpSpine.m_changeAnimeName = LEVEL_SPAIN_ANIME_NAME_LOOP;
                        levelUpSpine.m_state.Complete -= levelUpSpine.ChangeAnime;
                        levelUpSpine.m_state.Complete += levelUpSpine.ChangeAnime;
                    }
                }

                // MVP
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 4).SetActive(isMVP);
                if (isFirst && isMVP)
                {
                    Spine.Unity.SkeletonGraphic mvpSpineAnim = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 4).GetComponent<Spine.Unity.SkeletonGraphic>();
                    if (mvpSpineAnim != null)
                    {
                        m_mvpSpineState = mvpSpineAnim.AnimationState;
                        m_mvpSpineState.SetAnimation(0, MVP_SPAIN_ANIME_NAME_IN, false);
                        m_mvpSpineState.Complete -= ChangeAnimeMVP;
                        m_mvpSpineState.Complete += ChangeAnimeMVP;
                    }
                }
            }
            else
            {
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().minValue = GlobalData.GetUnitExpMax(unit);
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().maxValue = GlobalData.GetUnitExpMax(unit);
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().value = GlobalData.GetUnitExpMax(unit);
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 2).GetComponent<Text>().text = "+" + exp.ToString();
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 3).SetActive(false);
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 4).SetActive(false);
            }
        }
        else
        {
            // Hides the level label when one exists, since there is no unit to describe.
            if (GameObjectEx.GetChild(m_unitExpParent, index).GetComponentInChildren<ResultLevelLabel>() != null)
            {
                GameObjectEx.GetChild(m_unitExpParent, index).GetComponentInChildren<ResultLevelLabel>().gameObject.SetActive(false);
            }
            GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().minValue = 0;
            GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().maxValue = 1;
            GameObjectEx.GetChild(m_unitExpParent, index).GetComponent<Slider>().value = 0;
            GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 2).GetComponent<Text>().text = "+" + exp.ToString();
            GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 3).SetActive(false);
            GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent, index), 4).SetActive(false);
        }

    }

    void SetUnitExpGauge2(int formIndex, uint exp, int index, ulong pcardId, bool isMVP, bool isFirst)
    {
        // Same drawing as SetUnitExpGauge for an exercise formation, except that exp is used as
        // given without CalcExp. Nothing is drawn for a missing unit, and past the cap only the
        // slider is pinned full.
        GlobalData.UnitData unit = GlobalData.GetUnitData(pcardId);
        isMVP = false;

        if (unit != null && unit.pcard_id != 0)
        {
            if (unit.exp + exp <= GlobalData.GetUnitExpMax(unit))
            {
                ulong max = GlobalData.GetUnitExpGaugeGoal(exp + unit.exp);
                ulong min = GlobalData.GetUnitExpGaugeStart(exp + unit.exp);

                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().minValue = min;
                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().maxValue = max;
                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().value = (exp + unit.exp);
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 2).GetComponent<Text>().text = "+" + exp.ToString();

                // レベルアップ
                ushort curLv = GlobalData.GetUnitLv(unit.exp);
                ushort nextLv = GlobalData.GetUnitLv(exp + unit.exp);

                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 3).SetActive((nextLv > curLv));

                // レベルアップ
                Spine.Unity.SkeletonGraphic levelSpineAnim = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 3).GetComponent<Spine.Unity.SkeletonGraphic>();
                if (levelSpineAnim != null && nextLv > curLv)
                {
                    levelSpineAnim.AnimationState.SetAnimation(0, LEVEL_SPAIN_ANIME_NAME_IN, false);
                    ResultLevelUpSpine levelUpSpine = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 3).GetComponent<ResultLevelUpSpine>();
                    if (levelUpSpine != null)
                    {
                        levelUpSpine.Clear();
                        levelUpSpine.m_state = levelSpineAnim.AnimationState;
                        levelUpSpine.m_changeAnimeName = LEVEL_SPAIN_ANIME_NAME_LOOP;
                        levelUpSpine.m_state.Complete -= levelUpSpine.ChangeAnime;
                        levelUpSpine.m_state.Complete += levelUpSpine.ChangeAnime;
                    }
                }

                // MVP
                GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 4).SetActive(isMVP);
                if (isFirst && isMVP)
                {
                    Spine.Unity.SkeletonGraphic mvpSpineAnim = GameObjectEx.GetChild(GameObjectEx.GetChild(m_unitExpParent2[formIndex], index), 4).GetComponent<Spine.Unity.SkeletonGraphic>();
                    if (mvpSpineAnim != null)
                    {
                        m_mvpSpineState = mvpSpineAnim.AnimationState;
                        m_mvpSpineState.SetAnimation(0, MVP_SPAIN_ANIME_NAME_IN, false);
                        m_mvpSpineState.Complete -= ChangeAnimeMVP;
                        m_mvpSpineState.Complete += ChangeAnimeMVP;
                    }
                }
            }
            else
            {
                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().minValue = GlobalData.GetUnitExpMax(unit);
                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().maxValue = GlobalData.GetUnitExpMax(unit);
                GameObjectEx.GetChild(m_unitExpParent2[formIndex], index).GetComponent<Slider>().value = GlobalData.GetUnitExpMax(unit);
            }
        }
    }

    void ChangeAnimeBGWin(Spine.TrackEntry trackIndex)
    {
        // Runs when the win background finishes: reveals both stamps and loops roop. The
        // saved-state check makes a completion arriving after Init cleared the state do nothing.
        if (s_instance.m_bgSpineState != null)
        {
            s_instance.m_stampImage.gameObject.SetActive(true);
            s_instance.m_stampImage2.gameObject.SetActive(true);
            s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_ROOP, true);
        }
    }

    void ChangeAnimeBGLose(Spine.TrackEntry trackIndex)
    {
        // Loops defeat_roop once defeat_story completes.
        if (s_instance.m_bgSpineState != null)
        {
            s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_DEFEAT_ROOP, true);
        }
    }

    void ChangeAnimeMVP(Spine.TrackEntry trackIndex)
    {
        // Switches the MVP marker to its loop when the intro completes.
        if (s_instance.m_mvpSpineState != null)
        {
            s_instance.m_mvpSpineState.SetAnimation(0, MVP_SPAIN_ANIME_NAME_LOOP, true);
        }
    }

    void ChangeAnimeRank(Spine.TrackEntry trackIndex)
    {
        // Switches the rank promotion animation to its loop when the intro completes.
        if (s_instance.m_rankSpineState != null)
        {
            s_instance.m_rankSpineState.SetAnimation(0, RANK_SPAIN_ANIME_NAME_LOOP, true);
        }
    }

    void ChangeAnimeBGDefeat(Spine.TrackEntry trackIndex)
    {
        // Loops defeat_roop once the exercise defeat animation completes.
        if (s_instance.m_bgSpineState != null)
        {
            s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_DEFEAT_ROOP, true);
        }
    }

    void ChangeAnimeVictory(Spine.TrackEntry trackIndex)
    {
        // Loops victory_roop once the exercise victory animation completes.
        if (s_instance.m_bgSpineState != null)
        {
            s_instance.m_bgSpineState.SetAnimation(0, BG_SPAIN_ANIME_NAME_VICTORY_ROOP, true);
        }
    }

    uint CalcExp(GlobalData.UnitData unit, uint exp, bool isMVP, bool isBossMap, ushort bossLv)
    {
        // Scales exp by a percentage weight. The weight is 380 for rarity 1 or less, 180 for 2,
        // 100 for 3, 60 for 4 and 30 for 5 and above. MVP adds 100, and on a boss map each level
        // the boss is above the unit adds 10. For example, a rarity 3 unit at level 20 against a
        // level 25 boss gets 150, so 40 exp becomes 60.
        int weight = 0;
        if (unit.rare <= 1)
        {
            weight = 380;
        }
        else if (unit.rare == 2)
        {
            weight = 180;
        }
        else if (unit.rare == 3)
        {
            weight = 100;
        }
        else if (unit.rare == 4)
        {
            weight = 60;
        }
        else if (unit.rare >= 5)
        {
            weight = 30;
        }

        if (isMVP)
        {
            weight += 100;
        }

        if (isBossMap)
        {
            ushort unitLv = GlobalData.GetUnitLv(unit.exp);
            int add = bossLv - unitLv;
            if (add > 0)
            {
                weight += add * 10;
            }
        }

        // The float product is truncated toward zero when cast back to uint.
        uint gettingExp = (uint)(exp * (weight / 100.0f));
        return gettingExp;
    }

    IEnumerator CheckCGDialog()
    {
        // Priority to Complete Dialog
        if (m_showCompleteDlg)
        {
            // Shows at most one dialog: the complete dialog first, otherwise the open dialog if it
            // was never seen. Each wait ends when the dialog is hidden, which the close methods
            // do. The seen mark is stored in PlayerPrefs only after the open dialog closes.
            m_cgCompleteDlgCharaName.text = m_completeDlgCharaName;
            m_cgCompleteDlg.SetActive(true);

            while (m_cgCompleteDlg.activeSelf)
            {
                yield return null;
            }
        }
        // Show open dialog only if we haven't seen it yet
        else if (!PlayerPrefs.HasKey(CG_OPEN_DLG) && m_showOpenDlg)
        {
            m_cgOpenDlg.SetActive(true);

            while (m_cgOpenDlg.activeSelf)
            {
                yield return null;
            }

            PlayerPrefs.SetInt(CG_OPEN_DLG, 1);
        }
    }

    /// <summary>
    /// PlayerPrefs key whose presence marks the first CG open dialog as seen; it is checked both
    /// when the dialog is queued and when it is shown.
    /// </summary>
    private const string CG_OPEN_DLG = "CgOpenDlgShow";

    public void CloseCGOpenDlg(bool showCollection)
    {
        // Hiding the dialog ends CheckCGDialog's wait; showCollection decides whether GoNext2
        // opens the album.
        m_showAlbumCollection = showCollection;
        m_cgOpenDlg.SetActive(false);
        m_showOpenDlg = false;
    }

    public void CloseCGCompleteDlg(bool showCollection)
    {
        // Also clears the stored character name, so a later result starts without one.
        m_showAlbumCollection = showCollection;
        m_cgCompleteDlg.SetActive(false);
        m_showCompleteDlg = false;
        m_completeDlgCharaName = string.Empty;
    }

    // Result display has finished
    private bool m_isEnd = false;

    // A CG piece was obtained
    private bool m_isGetCG = false;

    // The user has won
    private bool m_wasVictory = false;

    // The user wants to cancel exercises, but battle results were not shown yet. Let's put this operation on hold
    private bool m_cancelExercises = false;
}
