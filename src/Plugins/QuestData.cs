/*
 * Loads the quest screen's data: one server fetch of all quest data, then a chain of coroutines
 * that prepares sprites and GlobalData caches from it. LoadDataUpdate fetches the data and builds
 * the per-country slot images, then starts LoadDataMap, which starts LoadDataWeek, which starts
 * LoadDataOther. Of these, the first three set CountryDataFinshed, MapDataFinshed and
 * WeekDataFinshed in turn. Country images sit in a static cache shared by all instances and
 * weekday sprites in GlobalData, so later runs reuse them. Other coroutines send formation changes
 * and reset the weekly challenge count through the server, and a static helper gives that count's
 * maximum from VIP level.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class QuestData : SceneDataBase
{
    /// <summary>
    /// Cache of country slot sprites, static so it outlives any one component. Keys are the country
    /// id plus a suffix, e.g. id 3 gives "3", "3a" and "3off" for the three slot images. A load
    /// that returns no bytes stores null under its key, and later lookups take that null without
    /// reloading.
    /// </summary>
    private static Dictionary<string, Sprite> sm_images = new Dictionary<string, Sprite>();
    private bool m_isdataLoded = false;
    /// <summary>
    /// Whole server result. The later steps of the chain read map, grow table and friend data from
    /// it, so it must be set before LoadDataMap runs.
    /// </summary>
    public ServerData.QuestAllData      m_questAllData;
    public CollectionData.CollectionDataGroup m_collectionData;

    //1週間の挑戦回数の最大値
    public const byte DAY_OF_THE_WEEK_COUNT_MAX = 8;

    public enum ScenarioTiming
    {
        BEFORE,
        AFTER,
    }

    public struct BattleGaugeData {
        public ushort base_hp; 
        public ushort base_cost;
        public ushort gauge_start;
        public ushort gauge_max;
    }
    public struct CompanyScenarioData {
        public string scenario_name;
        public byte scenario_read;
    }

    public QuestMapSelectMng m_mapSelMng;

    /// <summary>
    /// Per-country view data copied from the server's country list. The three slot sprites are
    /// filled only for countries whose country_type is 0 and stay null for the rest.
    /// </summary>
    public struct CountryData {
        public ushort country_id;
        public bool is_select;
        public Sprite slot_img;
        public Sprite slot_on_img;
        public Sprite slot_off_img;
        public byte country_type;
        public CompanyScenarioData scenario_data;
    }
    public CountryData[] m_countryData;
    /// <summary>
    /// One completion flag per batch loader started in LoadDataOther; the subscription callbacks
    /// set them and the wait loop there polls them.
    /// </summary>
    private struct DataAssets {
        public bool icon_chara_created;
        public bool icon_bg_created;
        public bool icon_frame_created;
        public bool spine_icon_chara_created;
        public bool slot_bg_created;
        public bool slot_frame_created; 
        public bool slot_chara_created;
        public bool weapon_created;
        public bool cg_piece_created;
    }
    /// <summary>
    /// Progress flags of the load chain. They are reset to false at the start of LoadDataUpdate and
    /// set true by LoadDataUpdate, LoadDataMap and LoadDataWeek respectively.
    /// </summary>
    public bool CountryDataFinshed = false;
    public bool MapDataFinshed = false;
    public bool WeekDataFinshed = false;

    public bool IsDataLoded
    {
        get { return m_isdataLoded; }
    }

    void Start() {

    }

    /// <summary>
    /// Entry point of the load chain. It ends without starting the rest of the chain when an error
    /// dialog requests a return, and also when the fetched result is not a QuestAllData. In those
    /// cases the state stays NONE and all three progress flags stay false.
    /// </summary>
    public override IEnumerator LoadDataUpdate()
    {
        SetState( STATE.NONE );

        // GlobalData is created under this object only when no instance exists. The loop waits
        // until the new component reports itself as the instance, and only then does
        // LoadGlobalData run.
        if (!GlobalData.IsInstance())
        {
            GameObject obj = new GameObject();
            obj.AddComponent<GlobalData>();
            GameObjectEx.SetParent(obj, gameObject, false);

            while (!GlobalData.IsInstance())
                yield return null;

            yield return GlobalData.LoadGlobalData();
        }
        // Reset here so that flags from an earlier run do not show before this run reaches each
        // stage.
        CountryDataFinshed = false;
        MapDataFinshed = false;
        WeekDataFinshed = false;



        // The result is the last value yielded by GetQuestData, read below through async.Current.
        IEnumerator async = ServerData.GetQuestData();
        yield return async;

        // When the error dialog requests a return, LoadStop is called and nothing below runs.
        if ( ErrorDialogManager.IsReturn() )
        {
            LoadStop();
            yield break;
        }



        if (async.Current is ServerData.QuestAllData) {
            m_questAllData = (ServerData.QuestAllData)async.Current;
            // Holds the manager of the image being loaded; it is set back to null after each
            // successful load.
            ResourceManager res = null;
            m_countryData = new CountryData[m_questAllData.country_data.Length];
            for (int i = 0; i < m_countryData.Length; i++) {
                m_countryData[i] = new CountryData();
                m_countryData[i].country_id = m_questAllData.country_data[i].country_id;
                // The server sends a byte flag; only the value 1 counts as selected.
                m_countryData[i].is_select = m_questAllData.country_data[i].is_select == 1;
                m_countryData[i].country_type = m_questAllData.country_data[i].country_type;
                m_countryData[i].scenario_data = m_questAllData.country_data[i].scenario_data;
                
                //our_company
                if (m_questAllData.country_data[i].country_type == 0) {
                    // Releases a manager still held from an earlier country before new loads
                    // start.
                    if (res != null) {
                        res.ReleaseResource();
                        res.Finalization();
                        res = null;
                    }

                    {
                        Sprite tmp;
                        string keyName = m_countryData[i].country_id.ToString();
                        if (sm_images.TryGetValue(keyName, out tmp)) {
                            m_countryData[i].slot_img = tmp;
                        } else {
                            res = new ResourceManager();
                            // If the request cannot start, continue also skips this country's
                            // remaining slot images and moves on to the next country.
                            if (!res.LoadResourceAsync("countryslot", keyName, null, true, false)) {
                                res.Finalization();
                                continue;
                            }

                            // Yields one frame at a time until the bundle load finishes.
                            while (res.IsLoading())
                                yield return null;

                            byte[] fileData = res.UpdateResource();

                            if (fileData != null) {
                                // The 1x1 size is only a starting size: LoadImage resizes the
                                // texture to the decoded image, and the sprite covers the full
                                // texture with its pivot at the bottom-left corner.
                                Texture2D tex = new Texture2D(1, 1);
                                tex.LoadImage(fileData);
                                m_countryData[i].slot_img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                            }

                            sm_images[keyName] = m_countryData[i].slot_img;

                            res.Finalization();
                            res = null;
                        }
                    }

                    {
                        Sprite tmp;
                        // Same lookup and load as above, for the key with suffix "a", filling
                        // slot_on_img.
                        string keyName = m_countryData[i].country_id + "a";
                        if (sm_images.TryGetValue(keyName, out tmp)) {
                            m_countryData[i].slot_on_img = tmp;
                        } else {
                            res = new ResourceManager();
                            if (!res.LoadResourceAsync("countryslot", keyName, null, true, false)) {
                                res.Finalization();
                                continue;
                            }

                            while (res.IsLoading())
                                yield return null;

                            byte[] fileData = res.UpdateResource();

                            if (fileData != null) {
                                Texture2D tex = new Texture2D(1, 1);
                                tex.LoadImage(fileData);
                                m_countryData[i].slot_on_img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                            }

                            sm_images[keyName] = m_countryData[i].slot_on_img;

                            res.Finalization();
                            res = null;
                        }
                    }
                    {
                        Sprite tmp;
                        // Same lookup and load again, for the key with suffix "off", filling
                        // slot_off_img.
                        string keyName = m_countryData[i].country_id + "off";
                        if (sm_images.TryGetValue(keyName, out tmp)) {
                            m_countryData[i].slot_off_img = tmp;
                        } else {
                            res = new ResourceManager();
                            if (!res.LoadResourceAsync("countryslot", keyName, null, true, false)) {
                                res.Finalization();
                                continue;
                            }

                            while (res.IsLoading())
                                yield return null;

                            byte[] fileData = res.UpdateResource();

                            if (fileData != null) {
                                Texture2D tex = new Texture2D(1, 1);
                                tex.LoadImage(fileData);
                                m_countryData[i].slot_off_img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                            }

                            sm_images[keyName] = m_countryData[i].slot_off_img;

                            res.Finalization();
                            res = null;
                        }
                    }
                }

            }
            // Set after the whole country loop. The state then moves to LOADING, and LoadDataMap
            // continues the chain as a separate coroutine while this one ends.
            CountryDataFinshed = true;
            SetState(STATE.LOADING);
            StartCoroutine(LoadDataMap());
        }


    }
    /// <summary>
    /// Calls GlobalData.GetCgPieceIconSprite for each map's photo and discards the return values;
    /// these calls come before GlobalData.LoadCgPieceIconSprite runs in LoadDataOther. With map
    /// data present the coroutine never yields, so it runs straight through inside StartCoroutine;
    /// with none it waits one frame.
    /// </summary>
    public IEnumerator LoadDataMap() {

        if (m_questAllData.map_data != null) {
            for (int i = 0; i < m_questAllData.map_data.Length; ++i) {
                GlobalData.GetCgPieceIconSprite(m_questAllData.map_data[i].map_id, m_questAllData.map_data[i].photo_id, m_questAllData.map_data[i].photo_no);
            }
        } else {
            yield return null;
        }
        MapDataFinshed = true;
        StartCoroutine(LoadDataWeek());

    }

    /// <summary>
    /// Builds the weekday sprites only when GlobalData.m_weekQuestSprite is null. The array is
    /// assigned before any loading, so if a load fails or a key is missing those entries stay null,
    /// and later runs skip this block entirely.
    /// </summary>
    public IEnumerator LoadDataWeek() {
        if (GlobalData.m_weekQuestSprite == null) {
            ResourceManager res = null;
            GlobalData.m_weekQuestSprite = new Sprite[8];
            // Index i of the sprite array takes the asset named week_string[i], e.g. index 0 gets
            // quest_week_7 and index 7 gets quest_every.
            string[] week_string = {   "quest_week_7",
                                        "quest_week_1",
                                        "quest_week_2",
                                        "quest_week_3",
                                        "quest_week_4",
                                        "quest_week_5",
                                        "quest_week_6",
                                        "quest_every"};
            res = new ResourceManager();

            // The asset list comes from this first manager, which is released; a second manager
            // then loads every file named in that list.
            res.LoadListAsync("week_quest", false);

            ResourceManager.ResourceList itemList = res.UpdatList();
            res.ReleaseResource();
            res.Finalization();
            res = null;

            // 素材ファイル取得
            res = new ResourceManager();
            // On a failed start, or when no bytes come back, the chain still sets WeekDataFinshed
            // and continues to LoadDataOther.
            if (!res.LoadResourceAllAsync("week_quest", 0, itemList, true, false, false, false)) {
                WeekDataFinshed = true;
                StartCoroutine(LoadDataOther());
                yield break;
            }
            while (res.IsLoading())
                yield return null;
            Dictionary<string, byte[]> bytesAry = res.UpdateAssetAryResource();
            res.ReleaseResource();
            res.Finalization();
            res = null;
            if (bytesAry == null) {
                WeekDataFinshed = true;
                StartCoroutine(LoadDataOther());
                yield break;
            }

            for (int i = 0; i < GlobalData.m_weekQuestSprite.Length; ++i) {
                // 素材が取れてなければ処理しない
                if (bytesAry.ContainsKey(week_string[i]) == false) {
                    continue;
                }
                // イメージ生成
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(bytesAry[week_string[i]]);
                // Same decode as the country slots: the sprite spans the whole decoded texture
                // with a bottom-left pivot.
                GlobalData.m_weekQuestSprite[i] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }


        }
        WeekDataFinshed = true;
        StartCoroutine(LoadDataOther());
    }

    //アップデート画面で
    //続きのロード
    public IEnumerator LoadDataOther()
    {
        // Last step of the chain; no progress flag marks its end. created_flags is captured by the
        // callbacks below, and the lambdas and this iterator share that one captured variable, so
        // flags set in callbacks are seen by the wait loop.
        DataAssets created_flags;

        // ステージボス
        for( int i = 0;m_questAllData.map_data != null && i<m_questAllData.map_data.Length; i++ ) {
            // Requests icons for the five enemy slots of each map with rarity 1. The null check on
            // map_data sits in the loop condition, so with no map data the loop does not run.
            GlobalData.GetUnitIconSprite(m_questAllData.map_data[i].enemy_id0, 1, 0, 0);
            GlobalData.GetUnitIconSprite(m_questAllData.map_data[i].enemy_id1, 1, 0, 0);
            GlobalData.GetUnitIconSprite(m_questAllData.map_data[i].enemy_id2, 1, 0, 0);
            GlobalData.GetUnitIconSprite(m_questAllData.map_data[i].enemy_id3, 1, 0, 0);
            GlobalData.GetUnitIconSprite(m_questAllData.map_data[i].enemy_id4, 1, 0, 0);
        }

        // Each grow table entry is handed to GlobalData one by one.
        if (m_questAllData.grow_table != null) {
            for (int i = 0; i < m_questAllData.grow_table.Length; ++i) {
                GlobalData.AddUnitGrowTable( m_questAllData.grow_table[i] );
            }
        }

        if (m_questAllData.friend_data != null) {
            for (int i = 0; i < m_questAllData.friend_data.Length; ++i) {
                // Friends with no unit are skipped. For the rest, the icon, spine icon,
                // background, frame, weapon and slot sprites are requested before the batch
                // loaders below start.
                if (m_questAllData.friend_data[i].unit != null) {
                    GlobalData.GetUnitIconSprite(m_questAllData.friend_data[i].unit.card_id, m_questAllData.friend_data[i].unit.rare, m_questAllData.friend_data[i].unit.equip_pcostume_id, 0);
                    GlobalData.GetSpineUnitIconSprite(m_questAllData.friend_data[i].unit.card_id, m_questAllData.friend_data[i].unit.rare, m_questAllData.friend_data[i].unit.equip_pcostume_id, 0);
                    GlobalData.GetUnitIconBgSprite( m_questAllData.friend_data[i].unit.rare );
                    GlobalData.GetUnitIconFrameSprite( m_questAllData.friend_data[i].unit.rare );
                    GlobalData.GetUnitSlotWeaponIconSprite(m_questAllData.friend_data[i].unit.weapon);
                    GlobalData.GetUnitSlotSprite(m_questAllData.friend_data[i].unit.card_id, m_questAllData.friend_data[i].unit.rare, m_questAllData.friend_data[i].unit.equip_pcostume_id, 0);
                }
            }
        }

        float check_time = Time.realtimeSinceStartup;

        created_flags.icon_bg_created = false;
        // FromCoroutine with false emits once when the coroutine completes, so each callback fires
        // a single time. AddTo disposes the subscription when this GameObject is destroyed.
        Observable.FromCoroutine( GlobalData.LoadUnitIconBgSprite, false ).Subscribe( _ => {
            created_flags.icon_bg_created = true;
        } ).AddTo( gameObject );

        created_flags.icon_frame_created = false;
        Observable.FromCoroutine( GlobalData.LoadUnitIconFlameSprite, false ).Subscribe( _ => {
            created_flags.icon_frame_created = true;
        } ).AddTo( gameObject );

        created_flags.icon_chara_created = false;
        Observable.FromCoroutine( GlobalData.LoadUnitIconDataSprite, false).Subscribe( _ => {
            created_flags.icon_chara_created = true;
        } ).AddTo( gameObject );

        created_flags.spine_icon_chara_created = false;
        Observable.FromCoroutine( GlobalData.LoadSpineUnitIconDataSprite, false).Subscribe( _ => {
            created_flags.spine_icon_chara_created = true;
        } ).AddTo( gameObject );

        created_flags.slot_chara_created = false;
        Observable.FromCoroutine( GlobalData.LoadUnitDataSlotSprite, false ).Subscribe( _ => {
            created_flags.slot_chara_created = true;
        } ).AddTo( gameObject );

        created_flags.slot_bg_created = false;
        Observable.FromCoroutine( GlobalData.LoadUnitSlotBgSprite, false ).Subscribe( _ => {
            created_flags.slot_bg_created = true;
        } ).AddTo( gameObject );

        created_flags.slot_frame_created = false;
        Observable.FromCoroutine(GlobalData.LoadUnitSlotFlameSprite, false).Subscribe(_ => {
            created_flags.slot_frame_created = true;
        } ).AddTo( gameObject );


        created_flags.weapon_created = false;
        Observable.FromCoroutine(GlobalData.LoadUnitSlotWeaponSprite, false).Subscribe(_ =>
        {
            created_flags.weapon_created = true;
        }).AddTo(gameObject);

        created_flags.cg_piece_created = false;
        Observable.FromCoroutine(GlobalData.LoadCgPieceIconSprite, false).Subscribe(_ =>
        {
            created_flags.cg_piece_created = true;
        }).AddTo(gameObject);

        // Polls every frame until all nine flags are true. The order of the checks does not
        // matter, because any unmet flag just waits another frame.
        while( true ) {

            if( !created_flags.weapon_created) {
                yield return null;
                continue;
            };
            if( !created_flags.cg_piece_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.icon_chara_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.icon_bg_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.icon_frame_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.slot_chara_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.spine_icon_chara_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.slot_frame_created ) {
                yield return null;
                continue;
            }
            if( !created_flags.slot_bg_created ) {
                yield return null;
                continue;
            }
            break;
        }


        // Runs only after every batch loader above has finished, and the two calls run one after
        // the other.
        yield return GlobalData.LoadOnlyUnitIconSprite();
        yield return GlobalData.LoadDegreeSpriteIcon();
    }

    /// <summary>
    /// Shows the wait dialog around the server request. On a true result it uses one of item 37 and
    /// sets the weekly count to 0.
    /// </summary>
    public IEnumerator SupplementDayOfTheWeekCount()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        IEnumerator async = ServerData.SendResetDayOfTheWeekCountTicket();
        yield return async;
        LoadWaitDlgManager.LoadEnd();

        // On an error-dialog return LoadStop runs, and no item is used and no count is reset.
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            LoadWaitDlgManager.LoadEnd();
            yield break;
        }

        // Current must be a boxed true; null, false and any other type fall through and change
        // nothing locally.
        if (async.Current != null && (async.Current is bool) && (bool)async.Current)
        {
            GlobalData.UseItem(37, 1);

            // 週の挑戦回数を更新する
            GlobalData.GetUserData().SetDayOfTheWeekCount(0);

            EventLog.Log("ResetDailyMissions", new Dictionary<string, object>()
            {
                { "BoughtTicket",   false },
                { "PaidMoeCoins",   0 },
                { "FreeMoeCoins",   0 },
            });
        }
    }

    /// <summary>
    /// The request enumerator is created before the wait dialog opens but only runs when yielded.
    /// Unit slot parts and slot sprites are refreshed after the send, and startMng.UpdateFormation
    /// is called only after both finish and the dialog closes.
    /// </summary>
    public IEnumerator SendFormationData(QuestStartMng startMng)
    {
        IEnumerator async = ServerData.SendFormationData();
        LoadWaitDlgManager.LoadStart( true, 0.5f );
        yield return async;

        yield return GlobalData.UpdateUnitSlotPartsSprite();
        yield return GlobalData.UpdateUnitSlotSprite();
        
        LoadWaitDlgManager.LoadEnd();

        startMng.UpdateFormation();
    }
    /// <summary>
    /// Only waits for GlobalData.LoadUnitSlotSprite to finish.
    /// </summary>
    public IEnumerator FriendSlot() {
        yield return GlobalData.LoadUnitSlotSprite();
    }

    // １週間挑戦回数の最大値を返す
    public static byte GetWeekCountMax()
    {
        // E.g. VIP 10 falls in the 9 tier for a bonus of 4, giving 12; VIP 15 or above gives 16,
        // and below 6 gives the base 8.
        byte vipCountMax = 0;
        int vipLv = GlobalData.GetVipLv();
        if (vipLv >= 15)      { vipCountMax = 8; }
        else if (vipLv >= 12) { vipCountMax = 6; }
        else if (vipLv >= 9)  { vipCountMax = 4; }
        else if (vipLv >= 6)  { vipCountMax = 2; }
        return (byte) (DAY_OF_THE_WEEK_COUNT_MAX + vipCountMax);
    }
}
