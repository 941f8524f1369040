/*
 * Serves as the data layer for the remodel scene. LoadDataUpdate makes sure GlobalData exists,
 * fetches the remodel data from the server and preloads unit icon sprites. Each unit action
 * (training, evolution, skill and special skill level up, limit break, gold purchase) is a
 * coroutine that sends one ServerData request and stops through LoadStop if an error dialog came
 * back. Otherwise it applies the server's answer to the local GlobalData copy: it updates the
 * unit, deducts items and logs an event. m_isdataLoding is raised when a unit request starts and
 * lowered after its results have been applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RemodelData : SceneDataBase
{
    public RemodelMain m_remodelMain;

    /// <summary>
    /// Backing field for IsDataLoding, which other components can poll while a unit request is in
    /// flight.
    /// </summary>
    bool m_isdataLoding;
    public bool IsDataLoding
    {
        get { return m_isdataLoding; }
    }



    /// <summary>
    /// The payload Evolution expects from the server: the evolved unit, its new growth and
    /// evolution table rows, and a costume to add.
    /// </summary>
    public struct ReceiveEvolution
    {
        public GlobalData.UnitData unit;
        public GlobalData.UnitGrowTable grow;
        public GlobalData.UnitEvolutionTable evo;
        public GlobalData.CostumePossesionData cosp;

    }

    public struct ReceiveHangarData
    {
        public ulong uni_card_id;
        public byte hangar;
    }

    public struct ReceiveSkillLvUpData
    {
        public ulong uni_card_id;
        public byte skill_lv;
        public ushort core_id;
        public uint core_num;
        public ushort evo_id;
        public uint evo_num;
    }


    // Use this for initialization
    void Start()
    {
    }

    public override IEnumerator LoadDataUpdate()
    {

        // The state stays NONE while everything awaited below loads, and LOADING is set only as
        // the last step.
        SetState(STATE.NONE);
        // If there is no GlobalData yet, one is created under this object, and the coroutine waits
        // frame by frame until the instance reports itself before loading the global data.
        if (!GlobalData.IsInstance())
        {
            GameObject obj = new GameObject();
            obj.AddComponent<GlobalData>();
            GameObjectEx.SetParent(obj, gameObject, false);

            while (!GlobalData.IsInstance())
            {
                yield return null;
            }

            yield return GlobalData.LoadGlobalData();
        }

        IEnumerator async = ServerData.GetRemodelData();

        yield return async;
        // After an error dialog the load ends here, so m_remodelData keeps its earlier value and
        // the state stays NONE.
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // The request's result is read from async.Current once it has finished. A result of
        // another type is ignored.
        if (async.Current is ServerData.RemodelAllData)
        {
            m_remodelData = (ServerData.RemodelAllData)async.Current;
        }

        // Requests the icon frame sprites for ids 1 through 5 and discards the return values.
        for (byte i = 1; i <= 5; ++i)
        {
            GlobalData.GetUnitIconFrameSprite(i);
        }
        // Only the icon parts are awaited. The two icon sprite updates run as separate coroutines,
        // so LOADING can be set before they finish.
        yield return (GlobalData.UpdateUnitIconPartsSprite());
        StartCoroutine(GlobalData.UpdateUnitIconSprite());
        StartCoroutine(GlobalData.UpdateSpineUnitIconSprite());

        SetState(STATE.LOADING);
    }
    public ServerData.RemodelAllData m_remodelData;

    /// <summary>
    /// Indexes item_id and item_num together, so item_num must be at least as long as item_id. The
    /// server answers with the unit's new exp.
    /// </summary>
    public IEnumerator Training(ulong pcardId, ushort[] item_id, ushort[] item_num)
    {

        m_isdataLoding = true;
        IEnumerator async = ServerData.UnitTraining(pcardId, item_id, item_num);

        yield return async;
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // Only a ulong answer changes local data. The exp is replaced rather than added, and each
        // item pair is deducted locally.
        if (async.Current is ulong)
        {
            GlobalData.UnitData data = GlobalData.GetUnitData(pcardId);
            data.exp = (ulong)async.Current;

            GlobalData.UpdateUnitData(data);

            for (int i = 0; i < item_id.Length; ++i)
            {
                GlobalData.UseItem(item_id[i], item_num[i]);
            }
        }
        m_isdataLoding = false;
    }

    public IEnumerator Evolution(ulong pcard_id, uint money, GameObject obj, RemodelEvolutionMng evo)
    {
        m_isdataLoding = true;
        IEnumerator async = ServerData.UnitEvolution(pcard_id, money);

        yield return async;
        if( ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        if (async.Current is ReceiveEvolution)
        {
            // Tallies the consumed core items for the event log. Only ids 6 and 11 to 16 are
            // counted; other required items are still deducted but not logged.
            Dictionary<ushort, uint> item_cnt = new Dictionary<ushort, uint>() {
              {6, 0 }
             ,{11, 0 }
             ,{12, 0 }
             ,{13, 0 }
             ,{14, 0 }
             ,{15, 0 }
             ,{16, 0 }
            };

            GlobalData.UnitData unit = GlobalData.GetUnitData(pcard_id);
            // Uses the unit's current evo_id, so the deduction follows the pre-evolution
            // requirements. This has to happen before recv.unit is stored, or the next stage's
            // table would be used.
            GlobalData.UnitEvolutionTable evo_data = GlobalData.GetUnitEvoTable(unit.evo_id);
            if (evo_data.item_id != null)
            {
                for (int i = 0; i < evo_data.item_id.Length; ++i)
                {
                    if (evo_data.item_id[i] != 0)
                    {
                        GlobalData.ItemData data = GlobalData.GetItemData(evo_data.item_id[i]);
                        // An item is deducted and counted only if the held amount covers the
                        // requirement; otherwise it is skipped without notice. For example, if 12
                        // is required twice, 3 and then 2, both held, item_cnt[12] ends at 5.
                        if(data.item_id != 0 && data.num >= evo_data.item_num[i])
                        {
                            if(item_cnt.ContainsKey(data.item_id))
                            {
                                item_cnt[data.item_id] = item_cnt[data.item_id] + evo_data.item_num[i];
                            }
                            GlobalData.UseItem(data.item_id, evo_data.item_num[i]);
                        }
                    }
                }
            }



            ReceiveEvolution recv = (ReceiveEvolution)async.Current;
            GlobalData.UpdateUnitData(recv.unit);
            GlobalData.AddUnitGrowTable(recv.grow);
            // An evo_id of 0 in the answer means there is no further evolution row to add.
            if (recv.evo.evo_id != 0)
            {
                GlobalData.AddUnitEvoTable(recv.evo);
            }
            
            GlobalData.AddCostume(recv.cosp);

			// "Gold" logs the money argument that was passed in, not a value from the server.
			EventLog.Log("UnitEvolution", new Dictionary<string, object>() {                
                 {"UnitName",recv.unit.name}
                ,{"UnitNewRare",recv.unit.rare}
                ,{"UnitLevel",GlobalData.GetUnitLv(recv.unit.exp)}
                ,{"CoreCubes",item_cnt[6]}
                ,{"CoreCrystalSeaBronze",item_cnt[11]}
                ,{"CoreCrystalSeaSilver",item_cnt[12]}
                ,{"CoreCrystalSeaGold",item_cnt[13]}
                ,{"CoreCrystalSkyBronze",item_cnt[14]}
                ,{"CoreCrystalSkySilver",item_cnt[15]}
                ,{"CoreCrystalSkyGold",item_cnt[16]}
                ,{"Gold",money}
            });
        }

        m_isdataLoding = false;
        // Runs after the flag is cleared. A null obj skips the fanfare and the animation, but when
        // obj is set, evo must not be null.
        if(obj != null)
        {
            AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);
            obj.SetActive(true);
            evo.StartAnime();
        }
    }

    public IEnumerator SkillLvUp(ulong pcard_id)
    {
        m_isdataLoding = true;
        IEnumerator async = ServerData.UnitSkillLvUp(pcard_id);
        yield return async;
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // Only a true answer applies the level up.
        if (async.Current is bool && (bool)async.Current)
        {
            uint crysBronze = 0;
            uint crysSilver = 0;
            uint crysGold = 0;

            GlobalData.UnitData data = GlobalData.GetUnitData(pcard_id);
            // The cost row is keyed by skill_lv0 + 1 before the increment. With skill_lv0 = 2, row
            // 3 is used, skill_lv0 becomes 3 and the log reports 4.
            GlobalData.SkillLvTable lvData = GlobalData.GetSkillLvTable((ushort)(data.skill_lv0 + 1));
            if (lvData.item_id != null)
            {
                for (int i = 0; i < lvData.item_id.Length; ++i)
                {
                    if (lvData.item_id[i] != 0)
                    {
                        GlobalData.ItemData item = GlobalData.GetItemData(lvData.item_id[i]);
                        if (item.item_id != 0 && item.num >= lvData.item_num[i])
                        {
                            // Crystal ids 22, 23 and 25 are tallied for the log; other items are
                            // deducted but not counted.
                            switch(item.item_id)
                            {
                                case 22:
                                    crysBronze += lvData.item_num[i]; break;
                                case 23:
                                    crysSilver += lvData.item_num[i];break;
                                case 25:
                                    crysGold += lvData.item_num[i];break;

                            }

                            GlobalData.UseItem(item.item_id, lvData.item_num[i]);
                        }
                    }
                }
            }

            data.skill_lv0++;
            GlobalData.UpdateUnitData(data);

            AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);


            EventLog.Log("UnitSkillUp", new Dictionary<string, object>() {
                 {"UnitName",data.name}
                ,{"UnitRare",data.rare}
                ,{"UnitLevel",GlobalData.GetUnitLv(data.exp)}
                ,{"UnitNewSkillLevel",data.skill_lv0 + 1}
                ,{"BronzeCrystal",crysBronze}
                ,{"SilverCrystal",crysSilver}
                ,{"GoldCrystal",crysGold}
            });
        }

        m_isdataLoding = false;
    }

    public IEnumerator SkillSPLvUp(ulong pcard_id, ulong material_id)
    {
        m_isdataLoding = true;
        IEnumerator async = ServerData.UnitSkillSpLvUp(pcard_id, material_id);
        yield return async;
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        if (async.Current is bool && (bool)async.Current)
        {
            GlobalData.UnitData mainData = GlobalData.GetUnitData(pcard_id);
            GlobalData.UnitData mat = GlobalData.GetUnitData(material_id);
            // The main unit gains the material's skill_lv_sp plus one, capped at 5. Main 1 with
            // material 2 gives 4, and main 3 with material 2 gives 6, which is clamped to 5.
            mainData.skill_lv_sp += (ushort)(mat.skill_lv_sp + 1);
            if(mainData.skill_lv_sp >= 5)
            {
                mainData.skill_lv_sp = 5;
            }


            AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);
            // The log uses the clamped value and reads the material's fields before the material
            // is deleted below.
            EventLog.Log("UnitHissatsuwazaUp", new Dictionary<string, object>() {
                {"UnitName",mainData.name}
               ,{"UnitRare",mainData.rare}
               ,{"UnitLevel",GlobalData.GetUnitLv(mainData.exp)}
               ,{"UnitNewHissatsuwazaLevel",mainData.skill_lv_sp + 1}
               ,{"MatUnitName",mat.name}
               ,{"MatUnitRare",mat.rare}
               ,{"MatUnitLevel",GlobalData.GetUnitLv(mat.exp)}
               ,{"MatUnitHissatsuwazaLevel",mat.skill_lv_sp + 1}
            });


            // The main unit is written first, then the material unit is removed from local data.
            GlobalData.UpdateUnitData(mainData);
            GlobalData.DelUnitData(material_id);
        }
        
        m_isdataLoding = false;
    }

    /// <summary>
    /// r1 and r2 are the held item records matching itemid1 and itemid2. Either may be null, which
    /// skips that item's deduction.
    /// </summary>
    public IEnumerator LimitBreak(
        ulong pcardId,
        uint itemnum1, uint itemnum2, uint money,
        ushort itemid1, ushort itemid2,
        GlobalData.ItemData r1, GlobalData.ItemData r2,
        GameObject obj, RemodelLimitBreakMng limit
        )
    {
        m_isdataLoding = true;
        IEnumerator async = ServerData.UnitLimitBreak(pcardId, itemnum1, itemnum2, money, itemid1, itemid2);
        yield return async;
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // The server answers with the new limit_break_lv, which replaces the stored value.
        if (async.Current is ulong)
        {
            GlobalData.UnitData data = GlobalData.GetUnitData(pcardId);
            data.limit_break_lv = (ulong)async.Current;

            GlobalData.UpdateUnitData(data);
            if (r1 != null)
            {
                r1.num -= itemnum1;
                GlobalData.UpdateItemData(r1);
            }
            if (r2 != null)
            {
                r2.num -= itemnum2; ;
                GlobalData.UpdateItemData(r2);
            }
        }


        m_isdataLoding = false;

        // As in Evolution, a non-null obj requires limit to be non-null.
        if(obj != null)
        {
            AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);
            obj.SetActive(true);
            limit.StartAnime();
        }
    }

    /// <summary>
    /// Shows a wait dialog, sends the user's current money, bonus and gold, and on success hides
    /// obj and refreshes the gold display. The wait dialog is closed on both the error path and the
    /// success path.
    /// </summary>
    public IEnumerator SendBuyGold(GameObject obj)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        GlobalData.UserData user = GlobalData.GetUserData();
        IEnumerator async = ServerData.SendBuyGold(user.money,user.money_bonus, user.gold);
        yield return async;
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            LoadWaitDlgManager.LoadEnd();
            yield break;
        }
        LoadWaitDlgManager.LoadEnd();
        obj.SetActive(false);
        m_remodelMain.DisplayCurrentGold(true);
    }

}
