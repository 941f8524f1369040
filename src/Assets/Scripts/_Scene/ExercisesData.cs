/*
 * Holds the exercises scene data fetched from the server, along with the types that describe it:
 * the player's battle points, stamina, rank table, rewards, rankers and opponents. LoadDataUpdate
 * drives loading. It ensures GlobalData exists and fetches ExercisesDataGroup through ServerData.
 * If the server is not available, it backs out to the home scene through CancelExercises.
 * Otherwise it loads unit icon and degree sprites and waits for two icon-building coroutines.
 * GetExercisesRankID and GetRankName read the rank_data stored in m_exercisesDataGroup, so they
 * depend on that fetch having succeeded. The first ExercisesData to run Start becomes s_instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using Color = UnityEngine.Color;
using Unit = GlobalData.UnitData;

public class ExercisesData : SceneDataBase
{
    /// <summary>
    /// One row of the rank table; GetExercisesRankID and GetRankName take the first row, in array
    /// order, whose bp_limit is at or above a given bp.
    /// </summary>
    public struct ExercisesRankData
    {
        public uint          rank_id;
        public string        name;
        public ulong         bp;
        public ulong         bp_limit;
        public int           class_id;
    }

    /// <summary>
    /// Chooses the wording CancelExercises shows: Normal gives the base notice, and the other two
    /// add a line saying whether the battle result was saved.
    /// </summary>
    public enum ExercisesCancelTypes
    {
        Normal, BattleSaved, BattleNotSaved
    }

    //各戦績ごとの報酬
    public enum TOTAL_REWARD_TYPE
    { NONE, MONEY, GOLD, IRON, ITEM, UNIT };
    public struct TotalBPRewardData
    {
        public ushort reward_id;
        public ulong  bp;
        public uint   money;
        public ulong  core;
    }

    public struct TotalBPRewardFlag
    {
        public ushort reward_id;
        public bool   FirstTimeFlag;
        public bool   RepetitionFlag;
    }

    //各週ごとの報酬
    public struct WeeklyBPRewardData
    {
        public ushort id;
        public ulong bp;
        public ulong bp_limit;
        public uint money;
        public ulong core;
    }

    //配布物

    public struct RewardReceiveDataGroup
    {
        //配布物記録用
        public bool received;
        public GlobalData.PresentData[]  present_data;
    }

    //ランカー賞

    public struct RankerRewardData
    {
        public ushort id;           //報酬順位のID
        public uint   rank;         //報酬順位
        public uint   rank_border;  //報酬順位境界値
        public ushort item_id0;     //商品ID0
        public ushort item_num0;    //個数　0
        public ushort item_id1;     //商品ID1
        public ushort item_num1;    //個数　1
        public uint   degree_id;     //称号ID
        public string degree_name;   //称号名称
    }

    /// <summary>
    /// Filled by LoadDataUpdate from the server response; read by the rank lookups here and by
    /// ExercisesEnemySlot for stamina.
    /// </summary>
    public ExercisesDataGroup m_exercisesDataGroup;

    //Top
    public Sprite[] m_rankBgSprite;
    public Sprite[] m_rankNumSpecialSprite;
    public Sprite[] m_rankNumSprite;
    public Sprite[] m_rankItemNumSprite;
    /// <summary>
    /// Static, so one value is shared by every ExercisesData instance.
    /// </summary>
    public static RankUpReward rankUpReward;

    /// <summary>
    /// Success, OK and Completed have the same value as Available, so a status equal to any of them
    /// passes the check in LoadDataUpdate.
    /// </summary>
    public enum   ServerStatuses{ Available, GracePeriod, Locked, Success = Available, OK = Available, Completed = Available }

    public struct ExercisesDataGroup
    {
        public ServerStatuses       server_status;
        public ulong                bp;
        public ulong                bp_max;
        public ulong                bp_max_prev_week;
        public ulong                bp_max_after_reset;
        public uint                 exercises_rank_reward_id;
        public ushort               stamina;
        public DateTime             stamina_time;
        public float                StaminaCooldownTime;
        public Battle.Script.Maps.BATTLEFIELD battle_type;
        public ulong                win_count;
        public ulong                lose_count;
        public ulong                cv_count;
        public int                  order;
        public TotalBPRewardData[]  total_bp_reward_data;
        public WeeklyBPRewardData[] weekly_bp_reward_data;
        public RankerRewardData[]   ranker_reward_data;
        public ExercisesRankerData[] ranker_data;
        public ExercisesRankData[]  rank_data;
    }

    /// <summary>
    /// Holds the items of a rank-up reward; each SetItem overload replaces the whole array rather
    /// than appending to it, and Clear sets it back to null.
    /// </summary>
    public class RankUpReward
    {
        public struct RankUpRewardItem
        {
            public int id;
            public string description;
            public RankUpRewardType type;
            public int amount;
        }

        public enum RankUpRewardType
        {
            None   = 0,
            Money  = 1,
            Gold   = 2,
            Iron   = 3,
            Item   = 4,
            Unit   = 5,
            Costume= 6,
            Degree = 7,

        }

        private RankUpRewardItem[] m_items;

        /// <summary>
        /// False both before any SetItem and after Clear, since the array is then null.
        /// </summary>
        public bool HasContent { get { return m_items != null && m_items.Length > 0; } }

        public RankUpRewardItem[] Items { get { return m_items; } }

        public void SetItem(int id, string description, RankUpRewardType type, int amount)
        {
            // The elements are structs, so assigning through m_items[0] writes into the array slot
            // itself.
            m_items             = new RankUpRewardItem[1];
            m_items[0].id = id;
            m_items[0].description = description;
            m_items[0].type = type;
            m_items[0].amount = amount;
        }
        
        public void SetItem(
            int id1, string description1, RankUpRewardType type1, int amount1,
            int id2, string description2, RankUpRewardType type2, int amount2)
        {
            m_items             = new RankUpRewardItem[2];
            
            m_items[0].id = id1;
            m_items[0].description = description1;
            m_items[0].type = type1;
            m_items[0].amount = amount1;
            
            m_items[1].id = id2;
            m_items[1].description = description2;
            m_items[1].type = type2;
            m_items[1].amount = amount2;
        }

        public void Clear() { m_items = null; }
    }

    /// <summary>
    /// One ranking entry parsed from a JSON node: the player's fields, a featured unit, and
    /// parallel per-formation arrays.
    /// </summary>
    public class ExercisesRankerData
    {
        public ulong           id;
        public ulong           exp;
        public string          name;
        public int             order;
        public ulong           bp;
        public GlobalData.UnitData unit;

        public string[] unit_name;
        public ulong[]  pcard_id;
        public ushort[] form_hp;
        public ushort[] form_atk;
        public ushort[] form_spd;
        public ushort[] form_def;
        public ulong[]  form_exp;
        public byte[]   form_rare;
        public ushort[] form_skill_0;
        public ushort[] form_skill_sp;
        public ulong[]  pitem_id0;
        public ulong[]  pitem_id1;
        public ulong[]  pitem_id2;
        public ulong[]  pitem_id3;
        public ulong[]  form_grow;
        
        public ExercisesRankerData(JSONNode node)
        {
            id         = node["id"].AsULong;
            exp        = node["exp"].AsULong;
            name       = (string)node["name"];
            order      = node["order"].AsInt;
            bp         = node["bp"].AsULong;
            // Every field of the featured unit is read from the nested unit object, and numeric
            // values are cast straight to their enum types.
            JSONNode nodeUnit = node["unit"];
            unit = new GlobalData.UnitData
            {
                stand_img     = (string)nodeUnit["stand_img"],
                terrain       = (Battle.Script.Units.TERRAIN)nodeUnit["terrain"].AsByte,
                weapon        = (Battle.Script.Units.WEAPON_KIND)nodeUnit["weapon"].AsByte,
                attack_kind   = (Battle.Script.Units.ATTACK)nodeUnit["attack_kind"].AsByte,
                attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)nodeUnit["attack_effect"].AsUShort,
                range_type    = (Battle.Script.Units.RANGE_TYPE)nodeUnit["range_type"].AsByte,
                otome_flg     = nodeUnit["otome_flg"].AsByte,
                lock_flg     = nodeUnit["lock_flg"].AsByte,
                pcard_id      = nodeUnit["pcard_id"].AsULong,
                card_id       = nodeUnit["card_id"].AsUInt,
                ori_card_id   = nodeUnit["ori_card_id"].AsUInt,
                rare          = nodeUnit["rare"].AsByte,
                company_id    = nodeUnit["company_id"].AsUShort,
                exp           = nodeUnit["exp"].AsULong,
                limit_break_lv = nodeUnit["limit_break_lv"].AsULong,
                equip_pcostume_id = nodeUnit["equip_pcostume_id"].AsULong,
                base_hp       = nodeUnit["base_hp"].AsUShort,
                base_atk      = nodeUnit["base_atk"].AsUShort,
                base_def      = nodeUnit["base_def"].AsUShort,
                base_avoid    = nodeUnit["base_avoid"].AsUShort,
                base_luck     = nodeUnit["base_luck"].AsUShort,
                aks           = nodeUnit["aks"].AsUShort,
                critical      = nodeUnit["critical"].AsUShort,
                pitem_id0     = nodeUnit["pitem_id0"].AsULong,
                pitem_id1     = nodeUnit["pitem_id1"].AsULong,
                pitem_id2     = nodeUnit["pitem_id2"].AsULong,
                pitem_id3     = nodeUnit["pitem_id3"].AsULong,
                grow_id       = nodeUnit["grow_id"].AsULong,
                evo_id        = nodeUnit["evo_id"].AsUShort,
                skill_id0     = nodeUnit["skill_id0"].AsUShort,
                skill_lv0     = nodeUnit["skill_lv0"].AsUShort,
                skill_id1     = nodeUnit["skill_id1"].AsUShort,
                skill_lv1     = nodeUnit["skill_lv1"].AsUShort,
                skill_id_sp   = nodeUnit["skill_id_sp"].AsUShort,
                skill_lv_sp   = nodeUnit["skill_lv_sp"].AsUShort,
                passive_skill_id0  = nodeUnit["passive_skill_id0"].AsUShort,
                passive_skill_id1  = nodeUnit["passive_skill_id1"].AsUShort,
                price         = nodeUnit["price"].AsInt,
            };
            // The featured unit's pcard_id is passed to SetOtherUnit, just as each formation
            // member's is below.
            GlobalData.UnitData.SetOtherUnit(unit.pcard_id);

            // All formation arrays start null and stay null when the node has no form_exp entries.
            unit_name = null;
            pcard_id  = null;
            form_hp   = null;
            form_atk  = null;
            form_spd  = null;
            form_def  = null;
            form_exp  = null;
            form_rare = null;
            form_skill_0 = null;
            form_skill_sp = null;
            pitem_id0 = null;
            pitem_id1 = null;
            pitem_id2 = null;
            pitem_id3 = null;
            form_grow = null;
            // The length of form_exp sizes every array, and the other keys are indexed with the
            // same positions; three form_exp values give arrays of three slots filled at indexes 0
            // to 2.
            var count = node["form_exp"].Count;
            if (count > 0)
            {
                unit_name = new string[count];
                pcard_id  = new ulong[count];
                form_hp   = new ushort[count];
                form_atk  = new ushort[count];
                form_spd  = new ushort[count];
                form_def  = new ushort[count];
                form_exp  = new ulong[count];
                form_rare = new byte[count];
                form_skill_0 = new ushort[count];
                form_skill_sp = new ushort[count];
                pitem_id0 = new ulong[count];
                pitem_id1 = new ulong[count];
                pitem_id2 = new ulong[count];
                pitem_id3 = new ulong[count];
                form_grow = new ulong[count];

                for (var i = 0; i < count; i++)
                {
                    unit_name[i] = (string)node["unit_name"][i];
                    pcard_id[i]  = node["pcard_id"][i].AsULong;
                    form_hp[i]   = node["form_hp"][i].AsUShort;
                    form_atk[i]  = node["form_atk"][i].AsUShort;
                    form_spd[i]  = node["form_spd"][i].AsUShort;
                    form_def[i]  = node["form_def"][i].AsUShort;
                    form_exp[i]  = node["form_exp"][i].AsULong;
                    form_rare[i] = node["form_rare"][i].AsByte;
                    form_skill_0[i] = node["form_skill_0"][i].AsUShort;
                    form_skill_sp[i] = node["form_skill_sp"][i].AsUShort;
                    pitem_id0[i] = node["pitem_id0"][i].AsULong;
                    pitem_id1[i] = node["pitem_id1"][i].AsULong;
                    pitem_id2[i] = node["pitem_id2"][i].AsULong;
                    pitem_id3[i] = node["pitem_id3"][i].AsULong;
                    form_grow[i] = node["form_grow"][i].AsULong;

                    GlobalData.UnitData.SetOtherUnit(pcard_id[i]);
                }
            }
        }


    }



    /// <summary>
    /// enemy_data holds ExercisesPlayerData entries, the type that ExercisesEnemySlot.SetData
    /// displays.
    /// </summary>
    public class ExercisesEnemyData
    {
        public ServerStatuses         server_status;
        public int                    enemy_updated;
        public float                  enemy_change_remaining_time;
        public ExercisesPlayerData[]  enemy_data;
        public GlobalData.UnitGrowTable[] grow_table;
    }

    /// <summary>
    /// formation and form_index are parallel: ExercisesEnemySlot.SetData places formation[i] under
    /// the slot child numbered form_index[i].
    /// </summary>
    public class ExercisesPlayerData
    {
        public ulong      id;
        public string     name;
        public ulong      exp;
        public ulong      bp;
        public UInt32       degree_id;
        public GlobalData.UnitData[] formation;
        public ushort[]   form_index;
    }

    public GlobalData.EquipItemData[] ranker_equip_data;

    /// <summary>
    /// ユニットのIconSpriteをロードして作成するIEnumerator
    /// </summary>
    public override IEnumerator LoadDataUpdate()
    {
        // State stays NONE through the server fetch and becomes LOADING only after the unit icon
        // sprites are prepared.
        SetState(STATE.NONE);
        if (!GlobalData.IsInstance())
        {
            // When no GlobalData exists yet, one is created as a child of this object; the loop
            // waits frame by frame until it registers its instance, and only then runs
            // LoadGlobalData.
            GameObject globaldata = new GameObject();
            globaldata.AddComponent<GlobalData>();
            globaldata.SetParent(gameObject, false);
            while (!GlobalData.IsInstance()) yield return null;
            yield return GlobalData.LoadGlobalData();
        }

        // The response is read from request.Current after the coroutine finishes;
        // ErrorDialogManager.IsReturn is checked first so a server error stops loading before the
        // result is used.
        IEnumerator request = ServerData.GetExercisesData();
        yield return request;
        //サーバーエラーの場合
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // A result of another type skips this block without cancelling, and loading continues with
        // whatever m_exercisesDataGroup already held.
        if(request.Current is ExercisesDataGroup)
        {
            m_exercisesDataGroup = (ExercisesDataGroup)request.Current;
            // Any status other than Available, meaning GracePeriod or Locked, ends loading and
            // sends the player home through CancelExercises.
            if (m_exercisesDataGroup.server_status != ServerStatuses.Available)
            {
                CancelExercises();
                yield break;
            }
        }

        // These sprite loads run one after another, with UpdateUnitSlotSprite last, after the icon
        // and part sprites are loaded.
        yield return GlobalData.UpdateUnitSlotPartsSprite();
        yield return GlobalData.LoadOnlyUnitIconSprite();
        yield return GlobalData.LoadOnlySpineUnitIconSprite();
        yield return GlobalData.LoadOnlyUnitIconPartsSprite();
        //IconのSprite情報を更新
        yield return GlobalData.UpdateUnitSlotSprite();
        SetState(STATE.LOADING);

        yield return LoadAllDegree();
        // For a pre-battle degree id above zero, GetDegreeImg is called with its result discarded,
        // before LoadDegreeSpriteIcon runs.
        if(GlobalData.m_PreBattleData.degree_id > 0)
        {
            GlobalData.GetDegreeImg(GlobalData.m_PreBattleData.degree_id);
            yield return GlobalData.LoadDegreeSpriteIcon();
        }
        //次フレームに処理を委譲させてから別スレッドの処理終了を確認
        float check_time = Time.realtimeSinceStartup;
        // Both icon-building coroutines are started through UniRx without waiting on them. Each
        // subscription sets its flag when its coroutine completes. AddTo ties the subscription to
        // this gameObject, so it is disposed along with it.
        bool icon_chara_created = false;
        ////ユニットアイコンデータを作成
        Observable.FromCoroutine(GlobalData.LoadUnitIconDataSprite, false)
        .Subscribe(_ =>
        {
            icon_chara_created = true;
        })
        .AddTo(gameObject);
        bool spine_icon_chara_created = false;
        ////ユニットアイコンデータを作成
        Observable.FromCoroutine(GlobalData.LoadSpineUnitIconDataSprite, false)
        .Subscribe(_ =>
        {
            spine_icon_chara_created = true;
        })
        .AddTo(gameObject);

        // Polls once per frame until both flags are true, whichever coroutine finishes first; if
        // either never completes, the loop never exits.
        while (true)
        {
            if(icon_chara_created == false)
            {
                yield return null;
                continue;
            }
            if (spine_icon_chara_created == false)
            {
                yield return null;
                continue;
            }
            break;
        }

        //ロード終了
        SetState(STATE.LOADING);
    }

    /// <summary>
    /// Fetches the list of degree ids and calls GetAllDegreeImg for each id, discarding the
    /// results. It then runs LoadAllDegreeSpriteIcon, which happens even when the response is not a
    /// DegreeGada.
    /// </summary>
    public IEnumerator LoadAllDegree()
    {
        IEnumerator request = ServerData.GetAllDegreeId();
        yield return request;
        if(request.Current is GlobalData.DegreeGada)
        {
            GlobalData.DegreeGada m_DegreeId = (GlobalData.DegreeGada)request.Current;
            for(int i=0; i<m_DegreeId.degreeIdx.Length; i++)
            {
                GlobalData.GetAllDegreeImg((int)m_DegreeId.degreeIdx[i]);
            }
        }
        yield return GlobalData.LoadAllDegreeSpriteIcon();
    }

    static public ExercisesData s_instance;

    private void Start()
    {
        // Only the first instance to run Start is kept; later ones leave s_instance unchanged, and
        // nothing here clears it.
        if(s_instance == null)
        {
            s_instance = this;
        }
    }

    /// <summary>
    /// Returns the rank_id of the first rank_data row whose bp_limit is at least bp, falling back
    /// to the last row. With limits 100, 500 and 1000, bp 300 gives the second row and bp 2000 the
    /// last. rank_data needs at least one row, since the fallback reads index Length-1.
    /// </summary>
    public uint GetExercisesRankID(ulong bp)
    {
        for(int i=0; i<m_exercisesDataGroup.rank_data.Length; i++)  
        {
            if(bp <= m_exercisesDataGroup.rank_data[i].bp_limit)
            {
                return m_exercisesDataGroup.rank_data[i].rank_id;
            }
        }
        return m_exercisesDataGroup.rank_data[m_exercisesDataGroup.rank_data.Length-1].rank_id;
    }

    /// <summary>
    /// Runs the same search as GetExercisesRankID but returns the row's name instead of its
    /// rank_id.
    /// </summary>
    public string GetRankName(ulong bp)
    {
        for (int i = 0; i < m_exercisesDataGroup.rank_data.Length; i++)
        {
            if (bp <= m_exercisesDataGroup.rank_data[i].bp_limit)
            {
                return m_exercisesDataGroup.rank_data[i].name;
            }
        }
        return m_exercisesDataGroup.rank_data[m_exercisesDataGroup.rank_data.Length - 1].name;
    }

    /// <summary>
    /// Static, so it can be called without an instance; the dialog's confirm callback closes the
    /// dialog and then switches to the home scene with the loading transition.
    /// </summary>
    public static void CancelExercises(ExercisesCancelTypes type = ExercisesCancelTypes.Normal)
    {
        // This is the notice for Normal and for any type not listed below; the switch replaces it
        // only for the two battle cases.
        string contents = "階級報酬のために勝利ポイントは計算中ですので、対人戦は現在利用できません。";

        switch (type)
        {
            case ExercisesCancelTypes.BattleSaved:
                contents = "階級報酬のために勝利ポイントは計算中ですので、対人戦は現在利用できません。\n\n戦闘結果は保存されました。";
                break;
            case ExercisesCancelTypes.BattleNotSaved:
                contents = "階級報酬のために勝利ポイントは計算中ですので、対人戦は現在利用できません。\n\n戦闘結果は保存されませんでした。";
                break;
            default:
                break;
        }

        ConfirmationDlg.OpenConfirmationCheckDlg(contents,
        () =>
        {
            ConfirmationDlg.CloseConfirmationCheckDlg();
            SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
        });
    }
}
