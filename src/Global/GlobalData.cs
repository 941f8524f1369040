/*
 * Holds the game's process-wide state in one MonoBehaviour: the first instance to start is stored
 * in s_instance, and static accessors read it, returning null, 0, false or MinValue when no
 * instance exists. Start creates the empty collections. The LoadGlobalData coroutine then fetches
 * a data group from the server and merges or copies each part into those fields, then starts a
 * session, checks news and begins sprite loading. Update refills oil each frame until a cap that
 * depends on experience, and ClearGlobalData empties the per-user lists. Other helpers total
 * costume bonuses for a formation, work out unit box capacity and map experience to player level
 * through the grow table.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Battle;
using Battle.Script;
using Battle.Script.Effects;
using Battle.Script.Skills;
using Battle.Script.Maps;
using static ResourceManager;

// ゲームのグローバルデータ
public partial class GlobalData : MonoBehaviour
{
    /// <summary>
    /// Set by the first Start to run. Every static accessor here checks it before reading instance
    /// fields, so calls made before that Start get defaults.
    /// </summary>
    public static GlobalData s_instance = null;

    /// <summary>
    /// Rebuilt on every read from the platform's persistent data directory, with a trailing slash
    /// so callers can append a file name.
    /// </summary>
    public static string LOCAL_FILE_PATH
    {
        get { return Application.persistentDataPath + "/AppData/"; }
    }

    public static Sprite[] m_weekQuestSprite = null;
    public const int    UNIT_STATUS_CORRECTION_HP        = 25;       // 武器の種類がNULLの時の、HP補正値
    public const int    UNIT_STATUS_CORRECTION_ATK_DEF   = 8;        // 武器の種類がNULLの時の、攻撃・防御補正値
    public const int    UNIT_LV_MAX                      = 40;       // ユニットのLV最大値
    public const int	MEMBER_NAME_MAX				     = 10;		// メンバー名最大文字数
	public const int	MEMBER_MAX					     = 5;		// メンバー数最大値
	public const int	FRONT_MEMBER_MAX			     = 3;		// 前衛メンバー数最大値
	public const int	BACK_MEMBER_MAX				     = 2;		// 後衛メンバー数最大値
	public const int	TROOP_MAX					     = 8;	    // 部隊数最大値
	public const int	EXERCISES_FORMATION_INDEX	     = 6;		// 演習用陣形インデックス
    public const int    DEFAULT_CARD_MAX                 = 500;      // 初期状態での所有カードの上限
    /// <summary>
    /// Ceiling that CanUserUpgradeUnitMax compares GetUserUnitMax against. With the values here,
    /// unit box level 40 gives 40 * 10 + 500 = 900, and from then on expansion reports false.
    /// </summary>
    public const int    CARD_NUMBER_LIMIT                = 900;      // カード所有数の上限
    /// <summary>
    /// Added once per unit box level in GetUserUnitMax. For example, box level 3 gives 3 * 10 + 500
    /// = 530 slots.
    /// </summary>
    public const int    CARD_BOX_LV_BONUS                = 10;       // カードBOXの拡張で増える上限
    public const int    TRAINING_MATERIAL_MAX            = 10;       // 特訓で用いる訓練素材の限界値
    public const UInt16 SKILL_LV_MAX                     = 10;       // 突破された場合に備える
    public const UInt16 SKILL_SP_LV_MAX                  = 5;       // 突破された場合に備える
    public const int    LIMIT_BREAK_MAX                  = 4;        // 限界突破の最大値
    public const int    LIMIT_BREAK_UNIT_LV              = 5;        // 限界突破あたりの最大LV
    public const int    HYPER_EVO_LV                     = 60;       // 天災丸最大レベル
    public const int    HYPER_EVO_ACTIVE_SKILL_LV        = 10;       // 天災丸で上限解放する(特殊技以外の)スキルLV
    public const int    HYPER_EVO_CRITICAL_LV            = 5;        // 天災丸で上限解放するクリティカルLV

    public const int    UNIT_RARE_MIN                    = 1;        // ユニットの最小レアリティ
    public const int    UNIT_RARE_MAX                    = 5;        // ユニットの最大レアリティ
    public const uint   GOLD_DISPLAY_MAX                 = 9999999;  // 表示上の上限
    public const int    DEFAULT_EQUIP_MAX                = 200;
    public const int    EQUIP_LV_MAX                     = 5;        // 改造Lv上限値
    public const int    EQUIP_LV_BONUS                   = 4;		 // 改造で増える上限
    public const int    ANALYZE_LV_MAX                   = 25;		 // 分析LvMAX値（隊員レベルMAX値と同じらしいので、そっちに合わせる）
    public const uint   EVOLUTION_CARD_ID                = 1000;     // 特別な扱いをする進化用素材アイテムのアイテムID
    public const float  FORMATION_HEX_POS_Z              = -0.2f;    // 魔法陣エフェクト表示位置　Z座標 
    public const byte   FORMATION_HEX_ROT_X              = 90;       // 魔法陣エフェクト表示位置　角度（X座標
    public const float  FORMATION_HEX_SCALE              = 0.6f;     // 魔法陣エフェクト表示位置　スケール 
    public const float  FORMATION_HEX_SCALE_Z            = 0.5f;     // 魔法陣エフェクト表示位置　スケール
    /// <summary>
    /// Snapshot of Time.time taken by SetStartTime and subtracted in DisplayTime. It stays 0 until
    /// set, so DisplayTime then shows the time since startup.
    /// </summary>
    private float m_startTime = 0f;
    /// <summary>
    /// Seconds collected toward the next oil point. Update carries the leftover fraction from frame
    /// to frame, so partial progress is kept until a whole interval has passed.
    /// </summary>
    private float m_oilCheckTime = 0f;
    private const float OIL_UPDATE_TIME = 180.0f;				
    /// <summary>
    /// An absolute realtimeSinceStartup value, not a duration. Callers compare the current real
    /// time against it to know when the enemy data switches.
    /// </summary>
    public static float ExercisesEnemyUpdateReleaseTime { get; private set; }

    public const float ExercisesEnemyUpdateTimeLimit = 3600;
    public static ExercisesData.ExercisesPlayerData[] enemy_data;

    /// <summary>
    /// The per-user lists below are created once in Start. ClearGlobalData empties them in place
    /// rather than replacing them, so a reference to a list stays valid after a clear.
    /// </summary>
    private List<UnitData> m_unitData;
    private List<UnitInfoData> m_unitInfoData;
    private List<UnitGrowTable> m_unitGrowTable;
    /// <summary>
    /// Replaced as a whole by LoadGlobalData, even with null. Array-typed tables like this one are
    /// not touched by ClearGlobalData.
    /// </summary>
    private UnitExpTable[] m_unitExpTable;
    private List<ActiveSkillData> m_skillData;
    private byte m_formationForwardIndex;
    private List<UserFormationData> m_formationData;
    private FormationEffectData[] m_formationEffectData;
    private UserData m_userData;
    private List<ItemData> m_itemData;
    private List<EquipItemData> m_equipData;
    private List<EquipItemData> m_otherEquipData;
    private List<UnitEvolutionTable> m_unitEvoTable;
    /// <summary>
    /// GetUserLv and GetUserExpRangeForLevel scan this in order and compare neighbouring entries,
    /// so they depend on the entries being sorted by ascending exp.
    /// </summary>
    private UserGrowData[] m_userGrowData;
    private TutorialStepData[] m_tutorialStepData;
    private TutorialFirstData[] m_tutorialFirstData;
    private TutorialUnitData[] m_tutorialUnitData;
    private List<PresentData> m_presentData;
    private VoiceData[] m_voiceData;
    private CostumeData[] m_costumeData;
    private List<CostumePossesionData> m_costumePossession;
    private Battle.Script.Skills.PassiveSkillData[] m_passiveSkillData;
    private SkillLvTable[] m_skillLvTable;
    private EquipBonusData[] m_equipBonusTable;
    private int m_itemIdMax;
    private bool m_HomeVipBtnOn;
    /// <summary>
    /// Static, so it survives instance changes. Start resets it to 0 and LoadGlobalData overwrites
    /// it with the server's value.
    /// </summary>
    public static uint m_ChargedThisMonth;
    private const int DRILLING_BASE_COST = 1000;
    /// <summary>
    /// Both present values are copied straight from the server group on each load and are not
    /// cleared by ClearGlobalData.
    /// </summary>
    private int m_presentMax;
    private double m_presentLimitDays;

    // ユニット画像用テーブル
    private List<UnitCardImg> m_unitCardImg;
    private List<UnitSlotImg> m_unitSlotImg;
    private List<UnitIconImg> m_unitIconImg;
    private List<UnitSpineIconImg> m_spineUnitIconImg;
    private List<UnitBtIconImg> m_unitBtIconImg;
    // 武器画像用テーブル
    private List<WeaponCardImg> m_weaponCardImg;
    private List<WeaponSlotImg> m_weaponSlotImg;
    private List<UnitFrameCardImg> m_unitFrameCardImg;
    public List<UnitFrameSlotImg> m_unitFrameSlotImg;
    public List<UnitFrameIconImg> m_unitFrameIconImg;
    private List<UnitBgCardImg> m_unitBgCardImg;
    public List<UnitBgSlotImg> m_unitBgSlotImg;
    public List<UnitBgIconImg> m_unitBgIconImg;
    public ItemImg[] m_itemImg;
    private EquipItemImg[] m_equipItemImg;
    private List<CgPieceIconImg> m_cgPieceIconImg;
    private List<BattleSkillNameImg> m_battleSkillNameImg;
    private List<BattleSkillNameImg> m_battleSpecialSkillNameImg;
    private List<BattleSkillUnitImg> m_battleSkillUnitImg;
    private List<BattleSkillUnitImg> m_battleSpecialSkillUnitImg;
    private List<GachaUnitCutinImg> m_gachaUnitCutinImg;
    private List<BattleDmgCutinData> m_BattleDmgCutin;
    private List<StandCharacterData> m_standCharacterData;
    private List<DegreeData> m_DegreeData;
    private List<DegreeData> m_AllDegreeData;
    private List<SDModel> m_sdModel;
    private static Dictionary<ushort, Sprite> s_cgIconSprites;
    private MapServerData m_mapServerData;
    private List<uint> m_idsToDelay;
    private bool[] releaseDelayedLoading;
    private ResourceList _cachedItemList;

    /// <summary>
    /// The serialized fields from here on are assigned in the Unity inspector, not in code.
    /// </summary>
    [SerializeField]
    private Sprite m_moneyIconSprite;
    [SerializeField]
    private Sprite m_moneyWakuIconSprite;
    [SerializeField]
    private Sprite m_goldIconSprite;
    [SerializeField]
    private Sprite m_ironIconSprite;
    [SerializeField]
    private Sprite m_oilIconSprite;
    [SerializeField]
    private Sprite[] m_costSpriteYellow;
    [SerializeField]
    private Sprite[] m_costSpriteRed;
    [SerializeField]
    private Sprite m_goldWakuIconSprite;
    [SerializeField]
    private Sprite m_ironWakuIconSprite;
    [SerializeField]
    private Sprite m_costumeItemIconSprite;
    [SerializeField]
    private Transform m_mainCanvasTransform;
    [SerializeField]
    private InheritingDlgMng m_inheritingDialogTemplate;
    private static InheritingDlgMng m_inheritingDialog;

    private DateTime LastOilUptateDateTime = DateTime.Now;

    /// <summary>
    /// Static and filled at most once, so later Start calls keep the first value read.
    /// </summary>
    public static string AppVersion { get; private set; }
    void Start()
    {

        // Loaded only while empty, so a second instance or a restarted scene does not read the
        // resource again.
        if (string.IsNullOrEmpty(AppVersion))
        {
            var VersionFile = Resources.Load<TextAsset>("version");
            if (VersionFile != null)
            {
                // Trim('\n') strips only newline characters at the ends; carriage returns and
                // spaces stay. For example, "1.2.3\n" becomes "1.2.3".
                AppVersion = VersionFile.text.Trim('\n');
            }
            else
            {
                // Fixed fallback used when the "version" text resource cannot be loaded, so
                // AppVersion is never left empty after Start.
                AppVersion = "V*404*";
            }
        }

        // Only the first instance to start sets itself up. Any later instance leaves s_instance
        // pointing at the first one and keeps its own fields unset.
        if (s_instance == null)
        {
            s_instance                      = this;
            PreLoadingReikaSprite           = false;
            m_unitData                      = new List<UnitData>();
            m_unitInfoData                  = new List<UnitInfoData>();
            m_unitGrowTable                 = new List<UnitGrowTable>();
            m_skillData                     = new List<ActiveSkillData>();
            m_formationData                 = new List<UserFormationData>();
            m_userData                      = new UserData();
            m_itemData                      = new List<ItemData>();
            m_equipData                     = new List<EquipItemData>();
            m_otherEquipData                = new List<EquipItemData>();
            m_unitEvoTable                  = new List<UnitEvolutionTable>();
            m_presentData                   = new List<PresentData>();
            // Created here so that GetExercisesEnemyData has a holder to read. That method returns
            // null while the holder or its exercises field is unset.
            m_PreBattleData                 = new PreBattleData();
            m_oilCheckTime                  = 0;

            // ユニット画像用テーブル
            m_unitIconImg                   = new List<UnitIconImg>();
            m_spineUnitIconImg              = new List<UnitSpineIconImg>();
            m_unitBtIconImg                 = new List<UnitBtIconImg>();
            m_unitCardImg                   = new List<UnitCardImg>();
            m_unitSlotImg                   = new List<UnitSlotImg>();
            m_unitFrameCardImg              = new List<UnitFrameCardImg>();
            m_unitBgCardImg                 = new List<UnitBgCardImg>();
            m_cgPieceIconImg                = new List<CgPieceIconImg>();

            // 武器画像用テーブル
            m_weaponCardImg                 = new List<WeaponCardImg>();
            m_weaponSlotImg                 = new List<WeaponSlotImg>();
            m_battleSkillNameImg            = new List<BattleSkillNameImg>();
            m_battleSkillUnitImg            = new List<BattleSkillUnitImg>();
            m_battleSpecialSkillNameImg     = new List<BattleSkillNameImg>();
            m_battleSpecialSkillUnitImg     = new List<BattleSkillUnitImg>();
            m_gachaUnitCutinImg             = new List<GachaUnitCutinImg>();
            m_sdModel                       = new List<SDModel>();
            m_standCharacterData            = new List<StandCharacterData>();
            m_costumePossession             = new List<CostumePossesionData>();
            m_BattleDmgCutin                = new List<BattleDmgCutinData>();
            m_DegreeData                    = new List<DegreeData>();
            m_AllDegreeData                 = new List<DegreeData>();

            // The monthly charge total is reset with the rest of the state; LoadGlobalData fills
            // it in afterwards.
            m_ChargedThisMonth              = 0;
        }
    }
    // 毎フレーム更新
    void Update()
    {  
        // ユーザーデータは持っているか？
        if (m_userData != null && m_userData.id != 0)
        {

            // The cap is derived from the user's experience through GetUserOilMax, so it can rise
            // as the user levels up.
            uint userOilMax = GetUserOilMax(m_userData.exp);

            // Oilがマックスでなければ、回復時間を進める
            if (m_userData.oil < userOilMax)
            {
                float oilUpdateTime = GetOilUpdateTime();
                // Unscaled time keeps oil refilling at real-time speed even when Time.timeScale
                // slows or pauses gameplay.
                m_oilCheckTime += Time.unscaledDeltaTime;
                // Whole intervals passed are turned into oil points. For example, with a
                // 180-second interval and 400 seconds collected, add_oil is 2 and 40 seconds carry
                // over.
                uint add_oil = (uint)(m_oilCheckTime / oilUpdateTime);
                m_userData.oil += add_oil;

                // Removes only the time that was turned into oil, keeping the fraction toward the
                // next point.
                m_oilCheckTime -= add_oil * oilUpdateTime;

                // 超過判定(ありえない気もするが)
                if (m_userData.oil >= userOilMax)
                {
                    m_userData.oil = userOilMax;
                    m_oilCheckTime = 0;
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
        // A positive tutorial_step is treated as still being in the tutorial, and the step number
        // is logged with the quit event. Otherwise, or with no user data, a plain end event is
        // logged.
        if(GetUserData() != null && GetUserData().tutorial_step > 0)
        {
            string eventName = "GameEndDuringTutorial";
            Dictionary<string, object> attr = new Dictionary<string, object>();
            attr.Add("Step", (int)GetUserData().tutorial_step);
            EventLog.Log(eventName, attr);
        }
        else
        {
            EventLog.Log("GameEnd");
        }   
    }
    
    public static void SetStartTime()
    {
        // Does nothing without an instance, because the snapshot is stored on it.
        if (s_instance == null) return;

        s_instance.m_startTime = Time.time;
    }

    public static void DisplayTime()
    {
        if (s_instance == null) return;

        float estimateTime = Time.time;

        // The elapsed seconds are shown in a debug message dialog, run as a coroutine on the
        // shared instance.
        s_instance.StartCoroutine(MessageDlg.ViewMessageDebug((estimateTime - s_instance.m_startTime).ToString()));
    }

    // 衣装のボーナスを集計する
    public static void GetCostumeBonus(UserFormationData userFormationData, out byte exp, out byte gold, out byte point, out byte ipoint)
    {
        // 返却用
        exp = 0;
        // All four totals start at zero, so a formation with no costumed units returns zeros. The
        // additions are done in byte, so in an unchecked context a total above 255 wraps around.
        gold = 0;
        point = 0;
        ipoint = 0;

        // Looks at every slot of the formation's pcard_id array, front and back alike.
        for (int formation_index = 0; formation_index < userFormationData.pcard_id.Length; formation_index++)
        {
            // 隊に割り当てられているか
            ulong pcard_id = userFormationData.pcard_id[formation_index];
            // A pcard_id of 0 marks an empty slot, which adds nothing.
            if (pcard_id > 0)
            {
                // ユニットの pcard_id からデータを引っ張ってくる
                UnitData unitData = GetUnitData(pcard_id);

                // 装備している衣装があるかどうか
                ulong equipCostumePcardId = unitData.equip_pcostume_id;
                // A zero equip_pcostume_id means the unit wears no costume, so the costume lookup
                // is skipped.
                if (equipCostumePcardId > 0)
                {
                    // 衣装データをID指定で引っ張ってくる
                    CostumeData[] costumeData = GetCostumeDataS(unitData.card_id);

                    if (costumeData != null)
                    {
                        // 衣装データの数だけループ
                        for (int i = 0; i < costumeData.Length; i++)
                        {
                            // ユニットの装備衣装IDと等しくなる場合
                            // ボーナス値を参照する
                            if (IsWearingCostume(costumeData[i].costume_id, equipCostumePcardId))
                            {
                                exp += costumeData[i].status_exp_per;
                                gold += costumeData[i].status_gold_per;
                                point += costumeData[i].status_point_per;
                                ipoint += costumeData[i].status_interpersonal_point_per;
                                // Stops at the first costume that matches, so each unit adds at
                                // most one costume's bonuses.
                                break;
                            }
                        }
                    }
                }
            }
        }
    }


    #region ExercisesEnemy操作系
    public static void SetExercisesEnemyData(ExercisesData.ExercisesPlayerData data)
    {
        // Writes into the static pre-battle holder that Start creates; GetExercisesEnemyData reads
        // back the same field.
        m_PreBattleData.exercises_player_data = data;
    }

    public static ExercisesData.ExercisesPlayerData GetExercisesEnemyData()
    {
        // Returns null both when the holder is missing and when no exercises data has been set.
        if (m_PreBattleData == null || m_PreBattleData.exercises_player_data == null)
        {
            return null;
        }

        return m_PreBattleData.exercises_player_data;
    }

    #endregion

    #region 通信データ管理

    // 20150618 追加

    // LOCAL_FILE_PATH にあるデータファイルを消してから、
    // PlayerPrefs.DeleteAll()を実行。
    public static void ClearUserFromDevice()
    {
        // user file delete
        AccountManager.DeleteUserFile();
        // PlayerPrefsのAllDelete
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Written only through SetShopGoldBuy, so it holds null until the first call.
    /// </summary>
    public static ShopGoldBuy ShopGoldBuyValues{ get; private set;}

    // 20160324 追加  サーバーから取得した情報をstaticの変数に代入する
    public static void SetShopGoldBuy( ShopGoldBuy shopGoldBuy ){
        // 0 ならデフォルトの値に変更する
        if( shopGoldBuy.price == 0 || shopGoldBuy.gold == 0){
            // If either field is zero, the whole record is replaced with defaults. For example,
            // price 0 with gold 5000 becomes price 10 with gold 10000, and the 5000 is dropped.
            ShopGoldBuy shopGoldBuyTmp = new ShopGoldBuy();
            shopGoldBuyTmp.price = 10;
            shopGoldBuyTmp.gold = 10000;
            ShopGoldBuyValues = shopGoldBuyTmp;
        }else{
            ShopGoldBuyValues = shopGoldBuy;
        }
    }

    // 2016.06.01 awake コルーチンに変換
    public static IEnumerator LoadGlobalData()
    {
        // With no player id, marks the account status as None and stops without contacting the
        // server.
        if (playerId == 0)
        {
            GlobalData.UserData.AccountStatus = GlobalData.UserData.UserAccountStatus.None;
            yield break;
        }

        // サーバーからGlobalを取得
        var comm = ServerData.GetGlobalData();
        // Unity runs the returned enumerator to completion. Its Current afterwards holds the last
        // value it yielded, which is checked below.
        yield return comm;
        // Ends the load early when the error dialog manager signals a return, leaving earlier data
        // unchanged.
        if (ErrorDialogManager.IsReturn())
        {
            yield break;
        }

        // Data is used only when the account status is Normal. Any other status falls to the else
        // branch, which resets playerId to 0.
        if (GlobalData.UserData.AccountStatus == GlobalData.UserData.UserAccountStatus.Normal)
        {
            // ユーザーデータ再構築の対応
            if (comm.Current is GlobalDataGroup)
            {
                GlobalDataGroup globalDataGroup = (GlobalDataGroup)comm.Current;


                // ユニットデータを取得
                if (globalDataGroup.unit_data != null)
                {
                    // List-backed data is merged one element at a time through the Update/Add
                    // helpers. Tables stored as arrays are instead replaced as a whole further
                    // down.
                    for (int unit_index = 0; unit_index < globalDataGroup.unit_data.Length; unit_index++)
                    {
                        UpdateUnitData(globalDataGroup.unit_data[unit_index]);
                    }
                }
                // ユニット成長テーブルを取得
                if (globalDataGroup.unit_grow_table != null)
                {
                    for (int grow_index = 0; grow_index < globalDataGroup.unit_grow_table.Length; grow_index++)
                    {
                        AddUnitGrowTable(globalDataGroup.unit_grow_table[grow_index]);
                    }
                }
                // ユニット経験値テーブルを取得
                s_instance.m_unitExpTable = globalDataGroup.unit_exp_table;
                // 前衛/後衛テーブル番号を取得
                s_instance.m_formationForwardIndex = globalDataGroup.formation_formard_index;
                // 陣形データを取得
                if (globalDataGroup.formation != null)
                {
                    for (int form_index = 0; form_index < globalDataGroup.formation.Length; form_index++)
                    {
                        // 20150422 インデックス追加
                        UpdateFormation(globalDataGroup.formation[form_index], form_index);
                    }
                }
                // ユーザーデータを取得
                if (globalDataGroup.user_data != null)
                {
                    s_instance.m_userData = globalDataGroup.user_data;
                    // 追加20150428 onDemand対応で、OilUpdateTimeのチェックを入れるように
                    // 一旦時間をInitしてからのupdateなので、入れるタイミングは、m_userDataに値が入ったあと
                    SetUserOilCheckTime();
                }
                // ユーザー成長テーブルを取得
                if (globalDataGroup.user_grow_data != null)
                {
                    s_instance.m_userGrowData = globalDataGroup.user_grow_data;
                }
                // アイテムデータを取得
                if (globalDataGroup.item_data != null)
                {
                    for (int item_index = 0; item_index < globalDataGroup.item_data.Length; item_index++)
                    {
                        UpdateItemData(globalDataGroup.item_data[item_index]);
                    }
                }
                // コストデータを取得
                if (globalDataGroup.equip_data != null)
                {
                    for (int equip_index = 0; equip_index < globalDataGroup.equip_data.Length; equip_index++)
                    {
                        UpdateEquipData(globalDataGroup.equip_data[equip_index]);
                    }
                }
                // コスト効果テーブルを取得
                s_instance.m_equipBonusTable = globalDataGroup.equip_bonus_table;
                // ユニット進化テーブルを取得
                if (globalDataGroup.evo_table != null)
                {
                    for (int unit_evo_index = 0; unit_evo_index < globalDataGroup.evo_table.Length; unit_evo_index++)
                    {
                        AddUnitEvoTable(globalDataGroup.evo_table[unit_evo_index]);
                    }
                }
                // 受け取っていない贈り物情報テーブルを取得
                if (globalDataGroup.present_data != null)
                {
                    for (int index = 0; index < globalDataGroup.present_data.Length; index++)
                    {
                        UpdatePresentData(globalDataGroup.present_data[index]);
                    }
                }
                // プレゼント受け取り最大値を取得
                s_instance.m_presentMax = globalDataGroup.present_max;
                // The present limit is stored as a double number of days, alongside the present
                // count cap set just above.
                s_instance.m_presentLimitDays = globalDataGroup.present_limit;
                // 陣形効果テーブルを取得
                s_instance.m_formationEffectData = globalDataGroup.formation_effect_data;
                // ボイスデータを取得
                s_instance.m_voiceData = globalDataGroup.voice_data;
                // 衣装データを取得
                s_instance.m_costumeData = globalDataGroup.costume_data;
                // チュートリアル軌道用テーブルを作成
                s_instance.m_tutorialStepData = globalDataGroup.tutorial_step_data;
                // チュートリアル初回情報取得
                s_instance.m_tutorialFirstData = globalDataGroup.tutorial_first_data;
                // チュートリアルユニットIDテーブルを取得
                s_instance.m_tutorialUnitData = globalDataGroup.tutorial_unit_data;

                // 衣装を所持しているデータを取得
                if (globalDataGroup.costume_possesion != null)
                {
                    for (int costume_index = 0; costume_index < globalDataGroup.costume_possesion.Length; costume_index++)
                    {
                        AddCostume(globalDataGroup.costume_possesion[costume_index]);
                    }
                }

                // パッシブスキルテーブルを取得
                s_instance.m_passiveSkillData = globalDataGroup.passive_skill_data;

                // 20150514 追加
                if (globalDataGroup.skill_data != null)
                {
                    for (int skill_index = 0; skill_index < globalDataGroup.skill_data.Length; skill_index++)
                    {
                        UpdateSkillData(globalDataGroup.skill_data[skill_index]);
                    }
                }
                // スキルレベルデータを取得
                s_instance.m_skillLvTable = globalDataGroup.skill_lv_table;
                // アイテムID上限
                s_instance.m_itemIdMax = globalDataGroup.item_id_max;

                // 偵察で切り替わるデータが次に切り替わる相対時間を受け取る
                SetExercisesEnemyUpdateReleaseTime(globalDataGroup.enemy_change_remaining_time);

                // Local課金額記録
                m_ChargedThisMonth = globalDataGroup.ChargedThisMonth;
                // Logs the monthly charge total to the Unity console.
                Debug.Log("GlobaData 今月に課金した額: " + m_ChargedThisMonth);
            }


            #region セッションとオートニュース
            if (s_instance.m_userData != null)
            {
                // Starting a session needs the user's id and name, so it is skipped when there is
                // no user data.
                yield return SessionStart(s_instance.m_userData.id, s_instance.m_userData.name);
            }
            yield return AutoNewsCheck();
            #endregion セッションとオートニュース


            // Started as a separate coroutine on the instance, so LoadGlobalData finishes without
            // waiting for sprite loading.
            s_instance.StartCoroutine(s_instance.LoadAllUnitWeaponSprites());

            if (s_questPreloadNeeded)
            {
                // The one-shot flag is cleared before the preload is requested, so the quest
                // preload runs once per flag set.
                s_questPreloadNeeded = false;
                ServerData.PreloadQuestData();
            }
            

        }
        else
        {
            // Clearing playerId makes the next LoadGlobalData call take the early exit.
            playerId = 0;
        }
    }
    /// <summary>
    /// 偵察で切り替わるデータが次に切り替わるまでの相対時間を取り、UnityTimeから逆算した時間を保持する
    /// <param name="remainingTime">生成から求めたい時間までの相対時間</param>
    /// </summary>
    public static void SetExercisesEnemyUpdateReleaseTime(float remainingTime)
    {
        // realtimeSinceStartup is not affected by timeScale. For example, a current time of 120
        // with 3600 remaining stores 3720.
        ExercisesEnemyUpdateReleaseTime = Time.realtimeSinceStartup + remainingTime;
    }

    /// <summary>
    /// ゲームグローバルデータのクリア
    /// </summary>
    public static void ClearGlobalData()
    {
        // Only per-user collections are emptied. Image tables, server tables held as arrays, and
        // static values such as AppVersion and the monthly charge total are kept.
        if (s_instance != null)
        {
            s_instance.m_unitData.Clear();
            s_instance.m_skillData.Clear();
            s_instance.m_unitInfoData.Clear();
            s_instance.m_unitGrowTable.Clear();
            s_instance.m_formationData.Clear();
            // User data is replaced with a new object rather than null, so GetUserData and
            // GetNewPlayerTime still get a non-null value after a clear.
            s_instance.m_userData = new UserData();
            s_instance.m_itemData.Clear();
            s_instance.m_equipData.Clear();
            s_instance.m_otherEquipData.Clear();
            s_instance.m_unitEvoTable.Clear();
            s_instance.m_presentData.Clear();
            s_instance.m_costumePossession.Clear();
        }
    }
    #endregion
    #region 魔神器など
    // [/itemApi/defaultList POST]魔神器のデフォルト値を取得する(ゲーム開始時のみ)
    private static IEnumerator LoadDefaultItemData()
    {
        var comm = ServerData.GetDefaultItemData();
        yield return comm;
        if (ErrorDialogManager.IsReturn())
        {
            yield break;
        }
        // The result is stored only if the final value is an item list; otherwise any earlier
        // defaults stay in place.
        if (comm.Current is List<ItemData>)
        {
            s_defaultItemData = (List<ItemData>)(comm.Current);
        }
    }
    
    public static void SetDefaultItemData(ItemData[] data)
    {
        // Copies the array into a new list, so later changes to the caller's array have no effect.
        // A null array makes the List constructor throw.
        s_defaultItemData = new List<ItemData>(data);
    }
    /// <summary>
    /// Null until one of the two setters runs; until then GetDefaultItemData returns null for every
    /// id.
    /// </summary>
    private static List<ItemData> s_defaultItemData = null;
    
    /// <summary>
    /// Linear search in list order; the first entry with a matching id is returned, and null if
    /// none matches.
    /// </summary>
    public static ItemData GetDefaultItemData(UInt16 itemId)
    {
        if (s_defaultItemData != null && s_defaultItemData.Count > 0)
        {
            for (int i = 0; i < s_defaultItemData.Count; i++)
            {
                if (s_defaultItemData[i].item_id == itemId)
                {
                    return s_defaultItemData[i];
                }
            }
        }
        return null;
    }
    #endregion
    #region glovalにあるもの取得系
    /// <summary>
    /// ユーザーデータの取得
    /// </summary>
    /// <returns></returns>
    public static UserData GetUserData()
    {
        if (s_instance == null)
        {
            // Null here means no instance exists yet, which is a different case from an instance
            // holding empty user data.
            return null;
        }

        return s_instance.m_userData;
    }

    /// <summary>
    /// ユーザー所有ユニット上限値を取得(所有最大数)
    /// </summary>
    /// <returns></returns>
    public static int GetUserUnitMax()
    {
        if (s_instance == null)
        {
            return 0;
        }

        // Stays 0 when the instance has no user data.
        int user_unit_max = 0;
        // ゲームデータは存在しているか？
        if (s_instance.m_userData != null)
        {
            // コストボックス追加分を付加
            user_unit_max = (s_instance.m_userData.unit_box_lv * CARD_BOX_LV_BONUS) + DEFAULT_CARD_MAX;
        }

        return user_unit_max;
    }

    /// <summary>
    /// ユニット所有数の上限がカード所有数の上限より小さければ、
    /// まだ上限を拡張できるとしてtrueを返す
    /// </summary>
    /// <returns></returns>
    public static bool CanUserUpgradeUnitMax()
    {
        if (s_instance == null)
        {
            return false;
        }
        
        // For example, box level 39 gives 890 < 900, which is true; level 40 gives 900, which is
        // false.
        return GetUserUnitMax() < (CARD_NUMBER_LIMIT);
    }

    /// <summary>
    /// ユーザー所有ユニットの数を取得(今の所有数)
    /// </summary>
    /// <returns></returns>
    public static int GetUserUnitCount()
    {
        if (s_instance == null)
        {
            return 0;
        }

        if (s_instance.m_unitData != null)
        {
            // Counts every entry in the owned-unit list, so it follows whatever UpdateUnitData
            // added and ClearGlobalData removed.
            return s_instance.m_unitData.Count;
        }

        return 0;
    }

    /// <summary>
    /// 新規プレイヤーフラグと最後にログインした時間
    /// </summary>
    public static System.DateTime GetNewPlayerTime()
    {
        if (s_instance == null)
        {
            return System.DateTime.MinValue;
        }
        
        // Reads m_userData directly. ClearGlobalData always leaves a non-null object there.
        return s_instance.m_userData.new_player_time;
    }
    #endregion
    #region プレイヤーLV

    /// <summary>
    /// プレイヤーのLVを取得
    /// </summary>
    /// <param name="exp"></param>
    public static uint GetUserLv(ulong exp)
    {
        if (s_instance == null)
        {
            return 0;
        }

        // Looks for the bracket where an entry's exp <= exp < the next entry's exp. For example,
        // with thresholds 0, 100 and 250 for levels 1 to 3, an exp of 120 returns level 2.
        for (int i = 0; i < s_instance.m_userGrowData.Length - 1; i++)
        {
            if (exp >= GlobalData.s_instance.m_userGrowData[i].exp && exp < GlobalData.s_instance.m_userGrowData[i + 1].exp)
            {
                return GlobalData.s_instance.m_userGrowData[i].lv;
            }
        }
        // Used when no bracket matches: exp at or above the last threshold, such as 300 in the
        // example, returns the last level. So does exp below the first threshold.
        return s_instance.m_userGrowData[GlobalData.s_instance.m_userGrowData.Length - 1].lv;
    }
    /// <summary>
    /// 指定したプレイヤーレベルの、初期経験値と次のレベルまでの経験値を取得する
    /// </summary>
    public static ExpRange GetUserExpRangeForLevel(uint level)
    {
        if (s_instance == null)
        {
            return new ExpRange(0, 0);
        }

        // The loop stops before the last entry because each range needs the next entry's exp as
        // its upper end. For example, level 2 with thresholds 0, 100 and 250 gives the range 100
        // to 250.
        for (int i = 0; i < s_instance.m_userGrowData.Length - 1; i++)
        {
            if (GlobalData.s_instance.m_userGrowData[i].lv == level)
            {
                return new ExpRange(GlobalData.s_instance.m_userGrowData[i].exp, GlobalData.s_instance.m_userGrowData[i + 1].exp);
            }
        }
        // Returned both for a level not in the table and for the last level, which has no next
        // entry.
        return new ExpRange(0, 0);
    }
    #endregion
}
