/*
 * Loads and sends the data behind the formation screen and its retire dialog. LoadDataUpdate first
 * makes sure a GlobalData instance exists and then fetches the formation from the server. It then
 * starts eight sprite loads at once and polls a shared set of flags each frame until every one has
 * finished, before moving the scene state to LOADING. SendFormationData and SendRetire wrap server
 * calls with the wait dialog and then refresh local data. UpdateFormationName writes the new name
 * locally before sending. Callers run these as coroutines, and an error reported by
 * ErrorDialogManager stops the load instead of letting it finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;

public class FormationData : SceneDataBase
{
    /// <summary>
    /// Per-asset completion flags. The struct is a local in LoadDataUpdate that the subscription
    /// lambdas capture, so the lambdas and the polling loop read and write the same fields.
    /// </summary>
    private struct DataAssets
    {
        public bool icon_chara_created;
        public bool icon_bg_created;
        public bool icon_frame_created;

        public bool spine_icon_chara_created;

        public bool slot_bg_created;
        public bool slot_frame_created;
        public bool slot_chara_created;
        public bool weapon_created;
    }

    public FormationMain m_formationMain;

    /// <summary>データロード済みのフラグ.</summary>
    private bool m_isdataLoded = false;
    /// <summary>データロード済みの確認.</summary>
    public bool IsDataLoded
    {
        get { return m_isdataLoded; }
    }

    private void Start()
    {
    }

    /// <summary>ロードデータ更新.</summary>
    public override IEnumerator LoadDataUpdate()
    {
        // 状態遷移開始
        SetState(STATE.NONE);

        //グローバル呼び出し
        if (GlobalData.IsInstance() == false)
        {
            // Created only when no instance exists. It is parented under this object, then awaited
            // until the instance registers itself, and only then is global data loaded.
            var globalData = new GameObject();
            globalData.AddComponent<GlobalData>();
            globalData.SetParent(this.transform.gameObject, false);
            while (GlobalData.IsInstance() == false) yield return null;
            yield return GlobalData.LoadGlobalData();
        }

        // 編成データの取得（サーバー通信）
        var async = ServerData.GetFormationData();
        yield return async;

        // サムネイルのロード待ち処理
        float check_time = Time.realtimeSinceStartup;
        DataAssets s_Loads = new DataAssets();

        // 駒アイコン背景のロード
        s_Loads.icon_bg_created = false;
        // Each load runs as an observable whose result sets its flag. AddTo ties the subscription
        // to this GameObject, so it is disposed if the object is destroyed.
        GlobalData.LoadUnitIconBgSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.icon_bg_created = true;
        }).AddTo(this.gameObject);

        // 駒アイコンフレームのロード
        s_Loads.icon_frame_created = false;
        GlobalData.LoadUnitIconFlameSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.icon_frame_created = true;
        }).AddTo(this.gameObject);

        // 駒アイコンキャラのロード
        s_Loads.icon_chara_created = false;
        GlobalData.LoadUnitIconDataSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.icon_chara_created = true;
        }).AddTo(this.gameObject);

        // 駒アイコンスパインキャラのロード
        s_Loads.spine_icon_chara_created = false;
        GlobalData.LoadSpineUnitIconDataSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.spine_icon_chara_created = true;
        }).AddTo(this.gameObject);

        // 駒スロットキャラのロード
        s_Loads.slot_chara_created = false;
        GlobalData.LoadUnitDataSlotSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.slot_chara_created = true;
        }).AddTo(this.gameObject);

        // 駒スロット背景のロード
        s_Loads.slot_bg_created = false;
        GlobalData.LoadUnitSlotBgSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.slot_bg_created = true;
        }).AddTo(this.gameObject);

        // 駒スロットフレームのロード
        s_Loads.slot_frame_created = false;
        GlobalData.LoadUnitSlotFlameSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.slot_frame_created = true;
        }).AddTo(this.gameObject);

        // 駒スロット武器のロード
        s_Loads.weapon_created = false;
        GlobalData.LoadUnitSlotWeaponSprite().ToObservable().Subscribe(_ =>
        {
            s_Loads.weapon_created = true;
        }).AddTo(this.gameObject);

        // Waits one frame at a time until all eight flags are set. There is no timeout, so a load
        // that never completes keeps the coroutine here.
        while (true)
        {
            // ロード待ち終了?
            bool is_send = true;
            is_send &= s_Loads.weapon_created;
            is_send &= s_Loads.icon_bg_created;
            is_send &= s_Loads.icon_frame_created;
            is_send &= s_Loads.icon_chara_created;
            is_send &= s_Loads.spine_icon_chara_created;
            is_send &= s_Loads.slot_chara_created;
            is_send &= s_Loads.slot_frame_created;
            is_send &= s_Loads.slot_bg_created;
            if (is_send == true) break;
            yield return null;
        }

        yield return GlobalData.UpdateUnitIconPartsSprite();

        // On an error LoadStop is called and the coroutine ends, so the state stays NONE as set at
        // the start instead of reaching LOADING.
        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // 状態遷移中
        SetState(STATE.LOADING);
    }

    /// <summary>
    /// Sends the current formation, then reloads slot sprites so the screen reflects the saved data
    /// before FormationMain redraws it. The wait dialog stays up for the whole sequence.
    /// </summary>
    public IEnumerator SendFormationData()
    {
        var async = ServerData.SendFormationData();
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        yield return async;
        // 駒のスロット画像も再取得
        yield return GlobalData.UpdateUnitSlotPartsSprite();
        yield return GlobalData.UpdateUnitSlotSprite();

        LoadWaitDlgManager.LoadEnd();

        m_formationMain.UpdateFormation();
    }

    //退役通信処理
    public IEnumerator SendRetire(ulong core_num, ulong[] retire_id, Action callback)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var async = ServerData.SendRetire(core_num, retire_id);
        yield return async;

        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // Local item and unit data change only when the reply carries item data. In that case
        // items are updated and every retired id is removed from the local unit list.
        if (async.Current is GlobalData.ItemData)
        {
            GlobalData.ItemData itemData = (GlobalData.ItemData)async.Current;
            GlobalData.UpdateItemData(itemData);

            for (int i = 0; i < retire_id.Length; i++)
            {
                GlobalData.DelUnitData(retire_id[i]);
            }
        }

        LoadWaitDlgManager.LoadEnd();

        // ロード後の処理
        if (callback != null) callback();
    }

    // 名前の更新
    public void UpdateFormationName(string new_name)
    {
        // Renames the forward formation locally first, so the send that follows carries the new
        // name.
        GlobalData.UpdateFormationName(GlobalData.GetUserFormationForward(), new_name);
        StartCoroutine(SendFormationData());
    }
}
