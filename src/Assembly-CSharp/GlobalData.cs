/*
 * Holds the game's shared data shapes: unit, skill, item, gear, user, tutorial, battle-prep,
 * costume and friend records, plus sprite holders for card, slot and icon images. UnitData and
 * UserData wrap some fields in properties whose setters act only on a real change, and which write
 * an EventLog entry or call registered listeners. UserData keeps its listener lists private, so
 * other code attaches through the Register methods and removes them through the Unregister
 * methods. Several classes fill themselves from a SimpleJSON node. AssetCollection scans one
 * resource list and groups the matching asset entries by numeric id into two separate
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using Battle.Script.Units;
using Battle.Script.Maps;
using Battle.Script.Skills;
using Battle.Script.Effects;
using UnityEngine;

public partial class GlobalData : MonoBehaviour {
    /// <summary>ゲーム内のユーザデータ</summary>
    public partial class UnitData {
        /// <summary>
        /// Callback with no arguments; the costume setter below raises OnCostumeChanged with no
        /// arguments, which fits this shape.
        /// </summary>
        public delegate void EventHandler ();

        /// <summary>
        /// Callback taking a bool; the lock setter passes m_lock_flg == 1, so any flag value other
        /// than exactly 1 arrives as false.
        /// </summary>
        public delegate void ToggleHandler (bool active);

        /// <summary>
        /// 他ユニットかどうかを判定する
        /// </summary>
        /// <returns>bool : 他ユニットならtrueを返す 違えばfalse</returns>
        /// <param name="_pcard_id">引数 : ユニット固有ID</param>
        public static bool IsOtherUnit (ulong _pcard_id) {
            // The shared static list is created on first query, so a lookup made before anything
            // fills it returns false instead of throwing.
            if (s_otherUnits is null) {
                s_otherUnits = new List<ulong> ();
            }
            // List.Contains scans linearly, so the cost grows with the number of ids held.
            return s_otherUnits.Contains (_pcard_id);
        }

        /// <summary>
        /// Returns the stored base name even while a costume is equipped, unlike stand_img.
        /// </summary>
        public string standImgBase
        {
            get {
                return m_standImgBase;
            }
        }

        public string stand_img
        {
            get {
                // Only ids above 0 switch to the costume image, e.g. id 12 returns
                // GetCostumeStandImageName(12); 0 falls back to the base name, and so does a null
                // backing value, which the costume getter also reads as 0.
                if
                (equip_pcostume_id > 0) {
                    return GetCostumeStandImageName (equip_pcostume_id);
                }
                return m_standImgBase;
            }
            // Writes only the base name, so reading stand_img right after setting it can still
            // return a costume image while a costume is equipped.
            set {
                m_standImgBase = value;
            }
        }
        public bool IsOther
        {
            get {
                // Same lazy creation as IsOtherUnit, but this checks the unit's own pcard_id.
                if (s_otherUnits is null) {
                    s_otherUnits = new List<ulong> ();
                }
                return s_otherUnits.Contains (pcard_id);
            }
        }

        /// <summary>
        /// ロックフラグ
        /// </summary>
        /// <value>ユニットがロックされているかは<see cref="byte" />型の値で表す</value>
        public byte lock_flg
        {
            get {
                return m_lock_flg;
            }
            set {
                // An unchanged value does nothing: no log entry and no listener call.
                if (m_lock_flg != value) {
                    // The log entry is skipped when the previous flag is byte.MaxValue, but the
                    // value is still stored and listeners still run; e.g. 0 to 1 logs Locked=true,
                    // while 255 to 1 only notifies.
                    if (m_lock_flg < byte.MaxValue) {
                        String type = "LockStatusChanged";
                        Dictionary<String, System.Object> data = new Dictionary<String, System.Object> ();
                        data.Add ("Name", this.name);
                        data.Add ("Id", this.card_id);
                        // Locked is true only for exactly 1, so changing the flag to 2 logs
                        // Locked=false.
                        data.Add ("Locked", value == 1);
                        EventLog.Log (type, data);
                    }
                    // Stored before the listener runs, so a handler that reads lock_flg sees the
                    // new value.
                    m_lock_flg = value;
                    if (OnLockStatusChanged != null) {
                        OnLockStatusChanged (m_lock_flg == 1);
                    }
                }
            }
        }

        public ulong equip_pcostume_id
        {
            get {
                // A null backing value reads as 0, so this getter cannot tell an unset costume
                // from an explicit 0.
                return m_equip_pcostume_id.HasValue ? m_equip_pcostume_id.Value : 0;
            }
            set {
                // Lifted nullable comparison: null differs from every ulong, including 0, so the
                // first assignment always counts as a change and notifies listeners.
                if (m_equip_pcostume_id != value) {
                    // The first assignment from null is not logged. Later changes log Old through
                    // the getter before the store, e.g. 5 to 8 logs Old=5 and New=8.
                    if (m_equip_pcostume_id != null) {
                        String type = "CostumeChanged";
                        Dictionary<String, System.Object> data = new Dictionary<String, System.Object> ();
                        data.Add ("Name", this.name);
                        data.Add ("Id", this.card_id);
                        data.Add ("Old", this.equip_pcostume_id);
                        data.Add ("New", value);
                        EventLog.Log (type, data);
                    }
                    // Stored before the notification, so handlers see the new id through
                    // equip_pcostume_id and stand_img.
                    m_equip_pcostume_id = value;
                    if (OnCostumeChanged != null) {
                        OnCostumeChanged ();
                    }
                }
            }
        }

        /// <summary>
        /// Copies every field listed below from copy2 onto copy1; the instance the method is called
        /// on plays no part unless it is passed as one of the arguments.
        /// </summary>
        public void Copy (UnitData copy1, UnitData copy2) {
            copy1.m_standImgBase = copy2.m_standImgBase;
            copy1.terrain = copy2.terrain;
            copy1.weapon = copy2.weapon;
            copy1.attack_kind = copy2.attack_kind;
            copy1.attack_effect = copy2.attack_effect;
            copy1.range_type = copy2.range_type;
            copy1.otome_flg = copy2.otome_flg;
            // Goes through the property rather than the backing field, so if the flag differs,
            // copy1 may write a lock log entry and call its own lock listener.
            copy1.lock_flg = copy2.lock_flg;
            copy1.pcard_id = copy2.pcard_id;
            copy1.card_id = copy2.card_id;
            copy1.ori_card_id = copy2.ori_card_id;
            copy1.company_id = copy2.company_id;
            copy1.name = copy2.name;
            copy1.rare = copy2.rare;
            copy1.exp = copy2.exp;
            copy1.limit_break_lv = copy2.limit_break_lv;
            // Copied through the backing field, so a null costume stays null on copy1, and no
            // costume log entry or costume event is raised.
            copy1.m_equip_pcostume_id = copy2.m_equip_pcostume_id;
            copy1.base_hp = copy2.base_hp;
            copy1.base_atk = copy2.base_atk;
            copy1.base_def = copy2.base_def;
            copy1.base_avoid = copy2.base_avoid;
            copy1.base_luck = copy2.base_luck;
            copy1.aks = copy2.aks;
            copy1.critical = copy2.critical;
            copy1.pitem_id0 = copy2.pitem_id0;
            copy1.pitem_id1 = copy2.pitem_id1;
            copy1.pitem_id2 = copy2.pitem_id2;
            copy1.pitem_id3 = copy2.pitem_id3;
            copy1.grow_id = copy2.grow_id;
            copy1.evo_id = copy2.evo_id;
            copy1.skill_id0 = copy2.skill_id0;
            copy1.skill_id1 = copy2.skill_id1;
            copy1.skill_id_sp = copy2.skill_id_sp;
            copy1.skill_lv0 = copy2.skill_lv0;
            copy1.skill_lv1 = copy2.skill_lv1;
            copy1.skill_lv_sp = copy2.skill_lv_sp;
            copy1.passive_skill_id0 = copy2.passive_skill_id0;
            copy1.passive_skill_id1 = copy2.passive_skill_id1;
            copy1.price = copy2.price;
        }

    }

    /// <summary>ゲーム内の敵ユニットのデータ</summary>
    public class EnemUnitData {
        public ushort wave;
        public uint enem_id;
        /// <summary>
        /// A reference, so changes made through this field are seen by every other holder of the
        /// same UnitData.
        /// </summary>
        public UnitData unit_data;
        public ushort enem_index;
    }
    /// <summary>ゲーム内スキルデータ</summary>
    public class SkillData {
        public ushort skill_id;
        public string skill_name;
        public string skill_detail;
        public byte skill_turn;
        public byte effect_type;
        /// <summary>
        /// An array field, so it stays null until assigned.
        /// </summary>
        public SkillEffectData[] skill_effect;
    }

    /// <summary>ゲーム内パッシブスキルデータ</summary>
    public class PassiveSkillData {
        public ushort skill_id;
        public string skill_name;
        public string skill_detail;
        public SKILL_TARGET target;
        public SKILL_LIMIT limit;
        public WEAPON_KIND weapon_kind;
        public PASSIVE_SKILL effect;
        /// <summary>
        /// These percentage-style fields are bytes, so each value is held within 0 to 255.
        /// </summary>
        public byte effect_par;
        public byte success_par;
        public byte param;
    }

    /// <summary>ゲーム内スキルレベルテーブルデータ</summary>
    public class SkillLvTable {
        public ushort skill_lv;
        public ushort[] item_id;
        public uint[] item_num;
    }

    public class UserFormationData {
        public ushort id;
        public String name;
        public ulong[] pcard_id;
    }

    public class ItemData {
        public ushort item_id;//<< アイテムid
        public ITEM_TYPE item_type;//< 種類
        public string name;//< 名前
        public string data;//< 説明
        public uint num;//< 所持数
        public uint value;//< 売却金額
        public byte rare;//< レア度

        /// <summary>
        /// The JSON constructor does not set this, so it stays null unless assigned elsewhere.
        /// </summary>
        public string CanUseFlag;

        public ItemData () {}
        /// <summary>
        /// Reads six keys only; num and CanUseFlag keep their defaults (0 and null) when the item
        /// is built from a node.
        /// </summary>
        public ItemData (SimpleJSON.JSONNode node) {
            item_id = node["item_id"].AsUShort;
            name = node["item_name"];
            data = node["item_detail"];
            // The byte is cast straight to ITEM_TYPE, so a number with no matching member is kept
            // as a raw value, not rejected.
            item_type = (ITEM_TYPE)node["item_type"].AsByte;
            value = node["item_value"].AsUInt;
            rare = node["rare"].AsByte;
        }
    }

    /// <summary>
    /// NONE is 0, so a new EquipItemData reads NONE until its type is set.
    /// </summary>
    public enum EQUIP_TYPE {
        NONE,
        ATK,
        GUARD,
        BOOST,
        LIFE,
    }

    /// <summary>ゲーム内のギアデータ</summary>
    public class EquipItemData {
        public ulong pitem_id;
        public EQUIP_TYPE type;
        public EQUIP_SHAPE shape;
        public ushort item_id;
        public byte rare;
        public byte lock_flg;
        public string name;
        public string detail;
        public ushort limit_break_lv;
        public int status;
        public ushort bonus_id;
        public byte bonus0;
        public byte bonus1;
        public byte bonus2;
        public ushort price;

        /// <summary>
        /// MemberwiseClone makes a shallow copy; every field here is a value type or an immutable
        /// string, so the clone shares no mutable state with the source.
        /// </summary>
        public EquipItemData Clone () {
            return (EquipItemData)MemberwiseClone ();
        }
    }

    /// <summary>
    /// NONE is 0, the default shape of a new EquipItemData or EquipItemImg.
    /// </summary>
    public enum EQUIP_SHAPE {
        NONE,
        CIRCLE,
        SQUARE,
        HEXAGONAL,
    }

    public enum EQUIP_STATUS {
        NONE,
        HP,
        ATK,
        DEF,
        SPEED,
        LUCK,
        CRITICAL,
    }

    public class EquipBonusData {
        public ushort bonus_id;
        /// <summary>
        /// Each of the three slots pairs a stat kind with an amount; an unset slot reads NONE,
        /// because NONE is 0.
        /// </summary>
        public EQUIP_STATUS status0;
        public ushort status0_param;
        public EQUIP_STATUS status1;
        public ushort status1_param;
        public EQUIP_STATUS status2;
        public ushort status2_param;
    }

    public class EquipAnalyzeData {
        public ushort analyze_count;
        public ushort item_id;
        public byte rare;
    }

    /// リマデル解析内容
    public class RemodelAnalyzeData {
        /**
            上昇ステータス
        */
        public ANALYZE_STATUS status;       // 分析結果内容
        /// <summary>
        /// Starts at NONE (0) on a new object, before any analysis is recorded.
        /// </summary>
        public ANALYZE_STATE state;         // 分析処理状態
        public uint analyze_count;          // 累積分析回数
        public int lv;                      // 分析Lv
    }

    /// <summary>
    /// NONE is 0, so a new RemodelAnalyzeData reports no analysis until status is set.
    /// </summary>
    public enum ANALYZE_STATUS {
        NONE    = 0,    // 分析未実施
        HP      = 1,
        ATK     = 2,
        DEF     = 3,
        SPEED   = 4,
        AVOID   = 5,
        LUCK    = 6,
    }

    public enum ANALYZE_STATE {
        NONE        = 0,
        ANALYZING   = 1,    // 分析中
        ANALYZED    = 2,    // 分析結果内容オープン
    }

    /// <summary>ゲーム内のユーザーデータ</summary>
    public class UserData {
        /// <summary>
        /// Signature shared by the money and gold listeners; they receive the reported amount as a
        /// uint.
        /// </summary>
        public delegate void CurrencyHandler (uint value);

        public enum UserBootStatus {
            InBootup,
            CheckingAccount,
            IsSet
        };

        /// <summary>
        /// Static, so one boot phase is shared by all UserData instances; it starts at InBootup.
        /// </summary>
        public static UserBootStatus userBootStatus = UserBootStatus.InBootup;

        public enum UserAccountStatus {
            None = 0, Disabled = 1, Normal = 2
        };

        /// <summary>
        /// Static auto-property; it reads None (0) until assigned.
        /// </summary>
        public static UserAccountStatus AccountStatus { get ; set ; }

        /// <summary>
        /// Private delegate field, so listeners are attached only through RegisterMoneyListener and
        /// removed through UnregisterMoneyListener.
        /// </summary>
        CurrencyHandler OnMoneyChanged;
        uint m_money;
        uint m_money_bonus;
        public uint money
        {
            get {
                return m_money;
            }
            set {
                // Equal values are ignored, so listeners hear only real changes.
                if (m_money != value) {
                    m_money = value;
                    if (OnMoneyChanged != null) {
                        // Listeners always get base plus bonus, not the part that changed; e.g.
                        // money 100 with bonus 20 reports 120.
                        OnMoneyChanged (m_money + m_money_bonus);
                    }
                }
            }
        }
        public uint money_bonus
        {
            get {
                return m_money_bonus;
            }
            set {
                // A bonus change reports the same combined total, so one listener follows both
                // parts.
                if (m_money_bonus != value) {
                    m_money_bonus = value;
                    if (OnMoneyChanged != null) {
                        OnMoneyChanged (m_money + m_money_bonus);
                    }
                }
            }
        }
        /// <summary>
        /// 所持zenyが変わったら通知を受け取るハンドラを登録
        /// </summary>
        /// <returns>登録時点の所持zeny</returns>
        public uint RegisterMoneyListener (CurrencyHandler listener) {
            // Registering does not call the listener; the current total is returned so the caller
            // can show it at once.
            OnMoneyChanged += listener;
            return m_money + m_money_bonus;
        }

        /// <summary>
        /// 所持zenyが変わったら通知を受け取るハンドラを解除
        /// </summary>
        public void UnregisterMoneyListener (CurrencyHandler listener) {
            // Removing a delegate that was never added leaves the invocation list unchanged.
            OnMoneyChanged -= listener;
        }

        /// <summary>
        /// A plain field, so changes to it notify no one.
        /// </summary>
        public uint money_total;

        /// <summary>
        /// Gold keeps its own listener list and, unlike money, reports m_gold alone with no bonus
        /// added.
        /// </summary>
        CurrencyHandler OnGoldChanged;
        uint m_gold;
        public uint gold
        {
            get {
                return m_gold;
            }
            set {
                if (m_gold != value) {
                    m_gold = value;
                    if (OnGoldChanged != null) {
                        OnGoldChanged (m_gold);
                    }
                }
            }
        }
        /// <summary>
        /// 所持goldが変わったら通知を受け取るハンドラを登録
        /// </summary>
        /// <returns>登録時点の所持gold</returns>
        public uint RegisterGoldListener (CurrencyHandler listener) {
            OnGoldChanged += listener;
            // Returns the current gold for the same reason RegisterMoneyListener returns the money
            // total.
            return m_gold;
        }

        /// <summary>
        /// 所持goldが変わったら通知を受け取るハンドラを解除
        /// </summary>
        public void UnregisterGoldListener (CurrencyHandler listener) {
            OnGoldChanged -= listener;
        }

        public delegate void ByteHandler (byte value);
        ByteHandler OnDayOfTheWeekCountChanged;
        /// <summary>
        /// Null means no explicit count; reads then fall back to QuestData.GetWeekCountMax().
        /// </summary>
        byte? m_dayOfTheWeekCount;

        public byte DayOfTheWeekCount {
            get {
                // E.g. after SetDayOfTheWeekCount(3) this returns 3; after
                // SetDayOfTheWeekCount(null) it returns whatever GetWeekCountMax gives.
                return (m_dayOfTheWeekCount == null) ?
                    QuestData.GetWeekCountMax () :
                    m_dayOfTheWeekCount.Value;
            }
        }

        public void SetDayOfTheWeekCount (byte? value) {
            // Comparing as int? treats two nulls as equal and null against any number as
            // different; e.g. null to 3 notifies, while 3 to 3 does not.
            if ((int?)m_dayOfTheWeekCount != (int?)value) {
                m_dayOfTheWeekCount = value;
                if (OnDayOfTheWeekCountChanged != null) {
                    // Listeners get the effective count, so clearing to null reports the
                    // GetWeekCountMax value, not null.
                    OnDayOfTheWeekCountChanged (DayOfTheWeekCount);
                }
            }
        }

        /// <summary>
        /// 曜日回数が変わったら通知を受け取るハンドラを登録
        /// </summary>
        /// <returns>登録時点の曜日回数</returns>
        public byte RegisterDayOfTheWeekCountListener (ByteHandler listener) {
            OnDayOfTheWeekCountChanged += listener;
            // Returns the effective count, resolved the same way as the DayOfTheWeekCount getter.
            return DayOfTheWeekCount;
        }

        /// <summary>
        /// 曜日回数が変わったら通知を受け取るハンドラを解除
        /// </summary>
        public void UnregisterDayOfTheWeekCountListener (ByteHandler listener) {
            OnDayOfTheWeekCountChanged -= listener;
        }

        public uint iron;

        public int unit_box_lv;

        public uint oil;
        /// <summary>総司令官ID</summary>
        public ulong id;
        /// <summary>総司令官経験値</summary>
        public ulong exp;
        /// <summary>総司令官名</summary>
        public string name;
        /// <summary>総司令官のホームキャラクター</summary>
        public ulong home_char;
        /// <summary>総司令官のヘルプキャラクター</summary>
        public ulong help_char;
        /// <summary>コメント</summary>
        public string a_word;
        /// <summary>使用称号ID</summary>
        public ulong degree;
        /// <summary>チュートリアルステップ</summary>
        public ushort tutorial_step;
        /// <summary>チュートリアルフラグ</summary>
        public uint tutorial_flg;

        public DateTime new_player_time;
        // 現在のOil回復時間
        public DateTime update_time_oil;

        /// <summary>
        /// Set only by the JSON constructor and exposed read-only through HasInheritingCodeSet.
        /// </summary>
        bool m_hasInheritingCodeSet;
        public bool HasInheritingCodeSet {
            get {
                return m_hasInheritingCodeSet;
            }
        }

        /// <summary>
        /// Leaves every field at its default; the currency listeners start empty.
        /// </summary>
        public UserData () { }
        public UserData (SimpleJSON.JSONNode node) {
            // An empty node leaves every field at its default instead of reading keys that are not
            // there.
            if (node.Count > 0) {
                id                  = node ["id"].AsULong;
                exp                 = node ["exp"].AsULong;
                unit_box_lv         = node ["unit_box_lv"].AsInt;
                name                = node ["name"];
                home_char           = node ["home_char"].AsULong;
                help_char           = node ["help_char"].AsULong;

                oil                 = node ["oil"].AsUInt;

                // Assigned through the properties, but a newly built instance has no listeners
                // yet, so no notification fires here.
                money               = node ["money"].AsUInt;
                money_bonus         = node ["money_bonus"].AsUInt;
                money_total         = node ["money_total"].AsUInt;
                gold                = node ["gold"].AsUInt;
                iron                = node ["iron"].AsUInt;
                a_word              = node ["a_word"];
                degree              = node ["degree"].AsULong;
                tutorial_step       = node ["tutorial_step"].AsUShort;
                tutorial_flg        = node ["tutorial_flg"].AsUInt;
                // ParseExact needs exactly this pattern; a value in any other layout throws a
                // FormatException and construction stops there. The null provider means the
                // current culture's format info is used.
                new_player_time     = DateTime.ParseExact (node ["new_player_time"], "yyyy-MM-dd HH:mm:ss", null);
                update_time_oil     = DateTime.ParseExact (node ["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
                // Stored in the backing field directly, because HasInheritingCodeSet has no
                // setter.
                m_hasInheritingCodeSet = node ["has_inheriting_code_set"].AsBool;
            }
        }
    }

    /// <summary>プレゼントデータ</summary>
    public class PresentData {
        public UInt64 present_id;
        public byte received;
        public PRESENT_TYPE type;
        public string name;
        public string info;
        public uint id;
        public byte rare;
        public byte show_flg;

        /// <summary>
        /// The amount is a ulong, wider than the uint used for the item counts elsewhere.
        /// </summary>
        public ulong num;
        public DateTime upd;
    }

    /// <summary>
    /// チュートリアルステップデータ
    /// </summary>
    public struct TutorialStepData {
        public byte black_bg_on;                    //< 黒い画面を出すかどうか(1:出す)
        public ushort tutorial_step_id;           //< チュートリアルID
        public string tutorial_text;              //< チュートリアルのテキスト
        public string voice_name;                 //< ボイスの名前
        public byte face_no;                      //< フェイスの番号
        public ushort text_back_pos_x;            //< テキスト背景のX位置
        public ushort text_back_pos_y;            //< テキスト背景のY位置
        public byte scene_no;                     //< シーンの番号
        public byte arrow_kind;                   //< 矢印の種類
        public byte arrow_direction;              //< 矢印の方向
        public short arrow_pos_x;                  //< 矢印のX位置
        public short arrow_pos_y;                  //< 矢印のY位置
        public string picture_name;               //< 画像の名前
        public ushort picture_pos_x;              //< 画像のX位置
        public ushort picture_pos_y;              //< 画像のY位置
        public string button_name;                //< ボタンの名前
        public byte button_no;                    //< ボタンの番号
        public string wait_spine_name;            //< spineの名前
        public byte wait_spine_no;                //< spineの番号
        public string wait_anime_object_name;
        public string wait_anime_name;
        public byte wait_anime_no;
        public ushort skip_id;             //< 飛ぶ先のチュートリアルID,skip_id == 0なら飛ばない
        public ushort end_id;              //< 終了先のチュートリアルID,end_id == 0なら終了しない
        public ushort next_id;             //< 次のチュートリアルID,next_id == 0なら経過
        /// <summary>
        /// Clear resets only the id; the other fields keep their values, and IsEnable then reports
        /// false because it tests the id alone.
        /// </summary>
        public void Clear () { tutorial_step_id = 0; }
        public bool IsEnable () { return (tutorial_step_id != 0); }
    }
    
    /// <summary>新規ユーザチュートリアルステップデータ</summary>
    public struct TutorialFirstData {
        public byte black_bg_on;                    //< 黒い画面を出すかどうか(1:出す)
        public ushort tutorial_first_id;          //< チュートリアルID
        public string tutorial_text;              //< チュートリアルのテキスト
        public string voice_name;                 //< ボイスの名前
        public byte face_no;                      //< フェイスの番号
        public ushort text_back_pos_x;            //< テキスト背景のX位置
        public ushort text_back_pos_y;            //< テキスト背景のY位置
        public ushort next_id;             //< 次のチュートリアルID,next_id == 0なら経過
        /// <summary>
        /// Same rule as TutorialStepData: a zero id marks the entry empty, and the other fields are
        /// left as they were.
        /// </summary>
        public void Clear () { tutorial_first_id = 0; }
        public bool IsEnable () { return (tutorial_first_id != 0); }
    }

    /// <summary>チュートリアルユニットデータ</summary>
    public struct TutorialUnitData {
        public byte unit_no;
        public ushort hp;
        public ushort atk;
        public ushort def;
        public ushort avoid;
        public ushort luck;
        public ushort critical;
        public ushort atk_speed;
        /// <summary>
        /// Only hp is reset; the other stats keep their values.
        /// </summary>
        public void Clear () { hp = 0; }
    }

    /// <summary>
    /// 千日手対策コイン配布時の結果。
    /// </summary>
    public class DayOfTheWeekCountCoinResult {
        public bool Success;
        public uint UserMoney;
        public uint UserMoneyBonus;

        public DayOfTheWeekCountCoinResult(
            SimpleJSON.JSONNode node
        ) {
            // A null or empty response reads as failure with both amounts at 0, so the result is
            // always fully set.
            if (node != null && node.Count > 0) {
                this.Success = node["success"].AsBool;
                this.UserMoney = node["money"].AsUInt;
                this.UserMoneyBonus = node["money_bonus"].AsUInt;
            } else {
                this.Success = false;
                this.UserMoney = 0;
                this.UserMoneyBonus = 0;
            }
        }
    }

    /// <summary>戦闘前準備用データ</summary>
    public class PreBattleData {
        public ulong map_id;                                                    //< MAPID
        public ushort country_id;                                               //< 国ID(デイリー系はこの値バラバラ)
        public uint stage_id;                                                  //< ステージID
        public ushort map_no;                                                   //< マップNO
        public ushort special_formation_index0;                                 //< 特別編成のフォルダの要素番号
        public ushort special_formation_index1;                                 //< 特別編成のキャラの要素番号
        public bool is_exercises;                                               //< 演習かどうか
        public bool is_special;                                                 //< スペシャルバトルかどうか
        public ushort ex_clear0;                                                //< データ取得時構築リーダー
        public ushort ex_clear1;                                                //< データ取得時友好度リーダー
        public ushort ex_clear2;                                                //< データ取得時部下リーダー
        public bool is_friend;                                                  //< フレンドデータかどうか
        public FriendData friend_data;                                          //< フレンドデータ
        public FriendConnectionStatus friend_status;                            //< サブチーム申請時の制限状態
        public BATTLEFIELD exercises_battle_type;                               //< 演習時は戦場情報がもらえないのでここに設定する
        public ServerData.MAP_DIFFICULTY difficulty;                            //< 難易度
        /// <summary>
        /// Created together with the object, so this field is not null unless reassigned.
        /// </summary>
        public ExercisesData.ExercisesPlayerData exercises_player_data = new ExercisesData.ExercisesPlayerData(); //< 演習時にプレイヤー側が挑戦できる情報
        public ushort[] item_id;                                                //< ドロップアイテムID
        public uint[] item_num;                                                 //< ドロップアイテム数
        public ushort[] item_rare;                                              //< ドロップアイテムレア度
        public GOAL_KIND goal0;                                                 //< 達成条件
        public GOAL_KIND goal1;                                                 //< 達成条件
        public GOAL_KIND goal2;                                                 //< 達成条件
        public UnitData[] friend_unit;                                          //< フレンドユニットの情報リスト
        public ulong[] friend_user_id;                                          //< フレンドのユーザーIDリスト
        public byte costume_plus_exp;                                           //< 装着中のコスチュームによる％補正
        public byte costume_plus_gold;                             //< 装着中のコスチュームによる％補正
        public byte costume_plus_point;                            //< 装着中のコスチュームによる％補正
        public byte costume_plus_interpersonal_point;              //< 装着中のコスチュームによる％補正
        public byte bonus_plus_drop_per;                                        //< 倍加などで増えたドロップアイテム上昇% ※現在はバザールのファイト中に挑んでる場合にのみ入ってくる
        public uint clear_count;                                                //< クリア回数
        public string scenario;                                                 //< 導入会話シナリオ(bg_name/cg[/cg/char/cha_right/cha_left,])
        public byte scenario_timing;
        public ushort photo_id;                                                 //< 導入会話シナリオ(p13_02.cgみたいになる。cgpがついていない)
        public byte photo_no;                                                   //< 導入会話シナリオ(p13_02.cgみたいになる)
        public uint drop_gold;
        public byte drop_gold_per;
        /// <summary>
        /// Starts as an empty array rather than null, so looping over it before data arrives does
        /// nothing.
        /// </summary>
        public ExercisesData.ExercisesRankData[] rank_data = new ExercisesData.ExercisesRankData[0];
        /// <summary>
        /// Starts at -1 until a value is assigned.
        /// </summary>
        public int day_of_the_week_no = -1;
        public ulong boss_exp;
        public int degree_id; // 称号
        public uint LastMap;

        /// <summary>
        /// Fills all four costume_plus percentages from the formation in one call; because they are
        /// out parameters, GetCostumeBonus must assign each, so earlier values are always
        /// overwritten.
        /// </summary>
        public void SetCostumeBonus (UserFormationData userFormationData) {
            GetCostumeBonus (userFormationData, out costume_plus_exp, out costume_plus_gold, out costume_plus_point, out costume_plus_interpersonal_point);
        }

        public bool isDailyMap {
            get {
                // Inclusive range: country_id 4 and 11 count as daily, and 12 does not.
                return (country_id >= 4 && country_id <= 11);
            }
        }

        public bool isEventMap {
            get {
                // The upper bound equals ushort.MaxValue, so this is true for every country_id of
                // 12 or more. The two ranges never overlap, and ids 0 to 3 fall in neither.
                return (country_id >= 12 && country_id <= 65535);
            }
        }
    }

    /// <summary>経験値テーブル</summary>
    public struct ExpRange {
        public ulong min;
        public ulong max;

        /// <summary>
        /// Stores both bounds as given; nothing here checks that min is at most max.
        /// </summary>
        public ExpRange (ulong inMin, ulong inMax) {
            min = inMin;
            max = inMax;
        }
    }

    /// <summary>ユニット上部画像データ</summary>
    public class UnitCardImg {
        public uint card_id;
        public Sprite card;
        public Sprite card_name;
    }

    /// <summary>ユニットスロット画像データ</summary>
    public class UnitSlotImg {
        public uint card_id;
        public Sprite slot;
    }

    /// <summary>ユニットアイコン画像データ</summary>
    public class UnitIconImg {
        public uint card_id;
        public Sprite icon;
    }

    /// <summary>ユニットアイコン(元の画像)画像データ</summary>
    public class UnitSpineIconImg {
        public uint card_id;
        public Sprite icon;
    }

    /// <summary>バトルユニットアイコン画像データ</summary>
    public class UnitBtIconImg {
        /// <summary>
        /// Keyed by both card id and rare, unlike the other unit image holders, which use card id
        /// alone.
        /// </summary>
        public uint   card_id;
        public byte   rare;
        public Sprite icon;
    }

    public class WeaponCardImg {
        public WEAPON_KIND kind;
        public Sprite card;
    }

    public class WeaponSlotImg {
        public WEAPON_KIND kind;
        public Sprite slot;
    }

    public class UnitFrameCardImg {
        public byte rare;
        public Sprite card;
    }

    /// <summary>
    /// Serializable lets Unity save these frame and background sprite entries with a component and
    /// show them in the inspector.
    /// </summary>
    [Serializable]
    public class UnitFrameSlotImg {
        public byte rare;
        public Sprite slot;
    }

    [Serializable]
    public class UnitFrameIconImg {
        public byte rare;
        public Sprite icon;
    }

    public class UnitBgCardImg {
        public byte rare;
        public Sprite card;
        /// <summary>
        /// Separate sky, land and sea variants sit alongside the plain card sprite for the same
        /// rare.
        /// </summary>
        public Sprite card_sky;   //< 空背景
        public Sprite card_land;  //< 陸背景
        public Sprite card_ocean; //< 海背景
    }

    [Serializable]
    public class UnitBgSlotImg {
        public byte rare;
        public Sprite slot;
        public Sprite slot_sky;   //< 空背景
        public Sprite slot_land;  //< 陸背景
        public Sprite slot_ocean; //< 海背景
    }

    [Serializable]
    public class UnitBgIconImg {
        public byte rare;
        public Sprite icon;
    }

    public class ItemImg {
        public ushort item_id;
        public Sprite icon;
        public Sprite icon_no_flame;//< 枠無しバージョン
    }

    /// <summary>装備アイテム画像管理リスト</summary>
    public class EquipItemImg {
        public byte rare;
        public EQUIP_SHAPE shape;
        public EQUIP_TYPE type;
        public Sprite icon;
    }

    public class CgPieceIconImg {
        public ulong map_id;
        public ushort photo_id;
        public byte photo_no;
        public Sprite icon;
    }

    /// <summary>スキル演出の画像データ</summary>
    public class BattleSkillNameImg {
        public ushort skill_id;
        public Sprite img;
    }

    public class BattleSkillUnitImg {
        public uint card_id;
        public Sprite img;
    }

    public class GachaUnitCutinImg {
        public uint card_id;
        public Sprite img;
    }

    public class BattleDmgCutinData {
        public uint card_id;
        public Sprite img;
        public int no;
    }

    public class StandCharacterData {
        public ADVCharaControl.CHARA_IMAGE_DEF chara_data;
        public Sprite character_base;
        public Sprite[] character_pat; // 首など(0は、普通のアニメから分離した頭直下パーツ or 0 - 2)
        public Sprite character_eye_a; // 目閉じ ☆作らないよ?
        public Sprite character_eye_b; // 目開け
        public Sprite character_mouth_a; // 口パク
        public Sprite character_mouth_b; // 口非表示 ☆作らないよ?
        public string name;
    }

    /// <summary>ユニットIDごとのアセット一覧</summary>
    private class AssetCollection {
        /// <summary>
        /// Assets picked through AddId, keyed by id.
        /// </summary>
        Dictionary<uint, ResourceManager.ResourceList> m_collection;
        /// <summary>
        /// Filled only through AddDelayedId and kept apart from m_collection.
        /// </summary>
        Dictionary<uint, ResourceManager.ResourceList> m_delayedCollection;
        /// <summary>
        /// The full source list that both dictionaries draw from; nothing here changes it.
        /// </summary>
        ResourceManager.ResourceList m_rawList;

        public AssetCollection (ResourceManager.ResourceList itemList) {
            m_collection = new Dictionary<uint, ResourceManager.ResourceList> ();
            m_delayedCollection = new Dictionary<uint, ResourceManager.ResourceList> ();
            m_rawList = itemList;
        }

        public Dictionary<uint, ResourceManager.ResourceList> Collection {
            get {
                return m_collection;
            }
        }

        public Dictionary<uint, ResourceManager.ResourceList> DelayedCollection {
            get {
                return m_delayedCollection;
            }
        }

        public void AddId (uint id) {
            // AddId and AddDelayedId use the same matching and differ only in the target
            // dictionary, so one id can end up in both.
            AddMatchingAssets (m_collection, id);
        }

        public void AddDelayedId (uint id) {
            AddMatchingAssets (m_delayedCollection, id);
        }

        void AddMatchingAssets (Dictionary<uint, ResourceManager.ResourceList> target, uint id) {
            // An empty or missing source list returns at once and adds no key for the id.
            if (m_rawList.list == null || m_rawList.list.Count <= 0) {
                return;
            }
            // D3 pads to at least three digits: id 7 gives "007", and id 1234 stays "1234".
            string baseName = id.ToString ("D3");
            for (int i = 0; i < m_rawList.list.Count; i++) {
                string assetName = m_rawList.list[i].assetName;
                bool matches;
                // A list named chara_dmg_cut holds two variants per id, so "007_d0" and "007_d1"
                // both match id 7; every other list needs the exact base name.
                if (m_rawList.name == "chara_dmg_cut") {
                    matches = assetName == baseName + "_d0" || assetName == baseName + "_d1";
                } else {
                    matches = assetName == baseName;
                }
                if (!matches) {
                    continue;
                }
                // The per-id list is created on the first match and takes the source list's name,
                // so an id with no matching asset gets no key.
                if (!target.ContainsKey (id)) {
                    target.Add (id, new ResourceManager.ResourceList (m_rawList.name));
                }
                // The id is narrowed to ushort for AssetInfo; in C# an unchecked cast keeps only
                // the low 16 bits.
                ResourceManager.AssetInfo info = new ResourceManager.AssetInfo (assetName, (ushort)id);
                if (!target[id].list.Contains (info)) {
                    target[id].list.Add (info);
                }
            }
        }
    }

    public struct BattleMapData {
        public ulong map_id;
        public BATTLEFIELD[] field;
        public WEATHERTYPE[] weather;
        public byte wave;
        public EnemUnitData[] enem_unit;
        public UnitGrowTable[] grow_table;
        public ActiveSkillData[] skill_data;
        public ushort[] wave_drop_ary;            //< waveごとのドロップアイテム
        public ushort[] drop_wave_num;            //< ドロップアイテム抽選数
        public ushort[,] drop_item_no;           //< ドロップアイテム抽選内容
        public ushort[] drop_tresure_rare;                   //< ドロップ済宝箱のレア度 :
                                                             //通知する毎に0にしておく
    }

    public struct CostumeData {
        public uint costume_id;                //< コスチュームID
        public string costume_name;            //< コスチューム名
        public byte status_exp_per;            //< 経験値ステータスブースト%
        public byte status_gold_per;           //< Gold消費軽減ブースト%
        public byte status_point_per;          //< ポイント消費軽減%
        public byte status_interpersonal_point_per; //< 親交ポイント消費軽減%
        public uint card_id;                   //< カードID
        public TERMS equip_terms;              //< 装着条件
        public string stand_image;             //< 立ち絵画像名
        public ulong sd_id;                    //< SD画像ID

        /// <summary>
        /// NON is 0, so a default CostumeData has no equip condition.
        /// </summary>
        public enum TERMS {
            NON,                               //< 装着条件無し
            HYPER_EVO,                         //< ハイパー進化で装着可
        }
    };

    /// <summary>
    /// User is 0, so a default CostumePossesionData is owned by the user.
    /// </summary>
    public enum CostumeOwnership {
        User,   // ユーザ自身
        Friend, // フレンド
        PVPEnemy, // PVP敵ユーザ
    };

    public struct CostumePossesionData {
        public ulong pcostume_id;              //< 所持コスチュームID
        public uint costume_id;                //< コスチュームID
        public CostumeOwnership owner;         //< 所有者
    };

    public class UnitFunctionButtonData {
        public byte target;
        public ushort name_id;                 //< アイテム名のID
        public ushort detail_id;               //< アイテムの発動条件などの説明ID
    }

    /// <summary>地形効果</summary>
    public struct FormationEffectData {
        public uint effect_id;                 //< 地形効果ID
        public string name;                    //< 名前
        public string detail;                  //< 説明
        public uint[] card_id;                 //< 対象の魔王のカードID配列
        public byte hp;                        //< ％補正
        public byte atk;                       //< ％補正
        public byte def;                       //< ％補正
        public byte avoid;                     //< ％補正
        public byte luck;                      //< ％補正
        public byte speed;                     //< ％補正
    }

    /// <summary>プレイヤーの妖精画像データ</summary>
    public class SDModel {
        public uint card_id;
        public GameObject sd_model;
    }

    /// <summary>地形効果加算時データ</summary>
    public struct FormationEffectBuff {
        public byte hp;                        //< ％補正
        public byte atk;                       //< ％補正
        public byte def;                       //< ％補正
        public byte avoid;                     //< ％補正
        public byte luck;                      //< ％補正
        public byte speed;                     //< ％補正
    }

    /// <summary>フレンド</summary>
    public struct FriendData {
        public ulong user_id;                 //< ユーザーID
        public string user_name;              //< 名前
        public uint exp;                      //< EXP を足して 100 で割った数が LV
        public uint login_log;                //< 最終ログイン日時
        public UnitData unit;                 //< ユニットのデータ
        public FRIEND_CONNECTION_TYPE connection; //< 戦友関係
        public string a_word;                 //< コメント
        public ulong degree;                  //< 称号ID
        public bool is_picup;                 //< フレンドピックアップ対象かどうか
    }

    /// <summary>戦友関係</summary>
    public enum FRIEND_CONNECTION_TYPE {
        NONE,                                 //< 未登録
        FRIEND,                               //< 戦友
        ENTRY,                                //< 仮登録
        REQUEST,
        PIC_UP,
    }

#region FriendConnectionStatus
    //// <summary>
    /// フレンド申請状態の列挙型
    /// </summary>
    public enum FriendConnectionStatus {
        NotSet = 0,             // 未設定
        Available = 1,          // 申請可能
        IsFriend = 2,         // 戦友登録済のため申請不可能
        PendingFriend = 3,      // 申請中のため申請不可能
        UserHasMaxFriends = 4,  // 申請ユーザーの戦友数が上限に達しているため申請不可能
        FriendHasMaxFriends = 5 // 相手ユーザーの戦友数が上限に達しているため申請不可能
    };


    /// <summary>
    /// One message for each status that blocks a request (UserHasMaxFriends, FriendHasMaxFriends,
    /// IsFriend, PendingFriend); NotSet and Available have none.
    /// </summary>
    public static class FriendConnectionStatusMessage {
        public const string USER_MAX_FRIENDS = "最大戦友数に達しているため、戦友の申請を送信できません。";
        public const string FRIEND_MAX_FRIENDS = "相手のユーザーが最大戦友数に達しているため、戦友の申請を送信できません。";
        public const string ALREADY_FRIEND = "相手のユーザーと既に戦友のため、戦友の申請を送信できません。";
        public const string PENDING_FRIEND = "相手のユーザーには既に申請中のため、戦友の申請を送信できません。";
    }
#endregion

    public struct DegreeGada {
        public int[] degreeIdx;
        public string[] degreeName;
        public int all;
    }

    public struct DegreeOnceData {
        public uint degreeIdx;
        public string degreeName;
    }

    public class DegreeData {
        public int degree_id;
        public Sprite img;
    }

    public struct EnemDataGroup {
        public UnitData[] unit_data;
        public UnitGrowTable[] unit_grow_table;
    }

    /// 達成条件
    public enum GOAL_KIND {
        /// <summary>
        /// NONE is 0 and the rest count up from 1, so a default GOAL_KIND field such as
        /// PreBattleData.goal0 reads NONE.
        /// </summary>
        NONE,
        INTTIAL_ACHIEVEMENT             = 1,        // 初回達成
        NO_ONE_CAN_FALL                 = 2,        // ユニット 1 体も倒さない
        WITHOUT_USING_SKILL_MOVES       = 3,        // スキルを使わずに
        WITHOUT_USING_SPECIAL_MOVES     = 4,        // 専用技を使わずに
        ORGANIZE_SKY_WEAPONS            = 5,        // ３枠以上：空
        ORGANIZED_WITH_SKY_WEAPONS_ONLY = 6,        // 空武器のみで構成
        ORGANIZED_LAND_WEAPONS          = 7,        // ３枠以上：陸
        ORGANIZED_ONLY_WITH_LAND_WEAPONS = 8,        // 陸武器のみで構成
        ORGANIZED_SEA_WEAPONS            = 9,        // ３枠以上：海
        ORGANIZED_WITH_MARINE_VESSELS_ONLY = 10,        // 海武器のみで構成
        FIVE_UNITS                      = 11,        // 出撃数：5名
        FOUR_UNITS_LESS                 = 12,        // 出撃数：4名以下
        NONE_FRIENDS                    = 13,        // 戦友を使わずに
    }
}
