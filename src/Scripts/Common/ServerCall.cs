/*
 * Talks to the game server through form posts and turns the JSON replies into game data structs.
 * FuncBase is the shared request path: it adds the user id and seed, reposts every 10 seconds
 * until the network call succeeds, and parses the reply. It then checks the reply for maintenance,
 * connection errors and disabled accounts, and after a home or global data request it also loads
 * the mission log. Each public coroutine nests FuncBase with `yield return result = FuncBase(...)`
 * and then reads the parsed node from result.Current, because Unity runs a yielded enumerator to
 * its end and Current keeps its last yielded value. Preload methods start FuncBase early on the
 * singleton s_Instance and park the enumerator in a static field, and the matching getter takes
 * that field once and clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Battle.Script.Skills;
using SimpleJSON;
using Battle.Script.Effects;
using Battle.Script.Units;
using static Maintenance;

public partial class ServerData : MonoBehaviour
{
    public GameObject m_ConnectionErrorDialog;

    /// <summary>
    /// Text for the confirmation dialog that HandleDisabledUser opens before the app quits; the \n
    /// sequences split it into three dialog lines.
    /// </summary>
    const string DISABLED_ACCOUNT_MESSAGE = "このユーザーアカウントは別の端末に\n引き継がれていますので、起動することが\nできません。";

    public static System.Action<string> OnNewsUpdated;

    public const float TAP_COUNT = 3f; // 画面タップ累積
    public const int LOGINBONUS_MAX = 30; //ログインボーナス最大

    /// <summary>
    /// Static slots for FuncBase enumerators that were started ahead of time. For the home slot,
    /// PreloadGetHomeData fills it and GetHomeUserData takes it and sets it back to null, so one
    /// preload serves exactly one read.
    /// </summary>
    private static System.Collections.IEnumerator preloadedHomeResult = null;
    private static System.Collections.IEnumerator preloadedAdvResult = null;
    private static System.Collections.IEnumerator preloadedFormationResult = null;
    private static float questDataLoadTimer = 0;
    private static System.Collections.IEnumerator preloadedQuestResult = null;

    private static ServerData.QuestMapData[] s_cachedQuestMapData;
    private static System.Collections.IEnumerator preloadedRemodelResult = null;

    private static System.Collections.IEnumerator preloadedGatchaResult = null;

    private static System.Collections.IEnumerator preloadedBattleResult = null;
    private static System.Collections.IEnumerator preloadedCollectionResult = null;
    private static System.Collections.IEnumerator preloadedEventResult = null;
    private static System.Collections.IEnumerator preloadedExercisesResult = null;
    private static System.Collections.IEnumerator preloadedHelpResult = null;
    private static System.Collections.IEnumerator preloadedShopResult = null;
    private static System.Collections.IEnumerator preloadedSpecialExercisesResult = null;

    /// <summary>
    /// AssetBundle用のパスを取得する
    /// </summary>
    public static string BundlePath { get; set; }
    public static string BannerPath { get; set; }

    /// <summary>
    /// StreamingAssets参照用のパスを取得する
    /// </summary>
    public static string GetStreamingAssetPath(string name, int fileNo = -1)
    {
        // Appends ".fileNo" only when fileNo is zero or more. With name "unit" and fileNo 2 the
        // result is BundlePath + "unit.2"; with the default -1 it is BundlePath + "unit".
        return BundlePath + name + (fileNo < 0 ? string.Empty : ("." + fileNo));
    }

    void Start()
    {
        // Keeps this component across scene loads, so coroutines started on s_Instance (such as
        // the home preload) survive a scene change.
        DontDestroyOnLoad(this);

        // Only the first ServerData to start becomes s_Instance; later copies keep running but are
        // not used as the shared instance.
        if (s_Instance == null)
            s_Instance = this;
    }

    /// <summary>
    /// Shows an error dialog for a failed form post and loops until the player either gives up
    /// (RETURN) or a retried post of the same form succeeds. Any other answer loops back to waiting
    /// on the dialog again.
    /// </summary>
    public static IEnumerator ErrorServer(WWWForm form)
    {
        // The form object is concatenated into the message through its ToString, so the dialog
        // text carries the form's type name rather than its fields.
        ErrorDialogManager.AddError(s_Instance, false, "Server form error: " + form);

        bool waiting = true;
        while (waiting)
        {
            // Suspends until ErrorDialogManager reports a player choice, which is then read from
            // ErrorDialogManager.Answer.
            yield return ErrorDialogManager.PlayerAnswer();

            // RETURN ends the loop without another network attempt; the caller continues as if the
            // call had been handled.
            if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETURN)
                waiting = false;
            else if (ErrorDialogManager.Answer == ErrorDialogManager.USER_SELECT.RETRY)
            {
                // Reposts the same WWWForm to ServerCall.ServerUrl; the using block disposes the
                // WWW after each attempt, whether it succeeded or not.
                using (var www = new WWW(ServerCall.ServerUrl, form))
                {
                    yield return www;

                    // A null error means the retry reached the server, so the loop ends; the reply
                    // text is not read here.
                    if (www.error == null)
                        waiting = false;
                    else
                    {
                        // After a failed retry the previous answer is cleared and the old dialog
                        // is closed before a new one is opened. Without AnswerInit, the stale
                        // RETRY answer could be read again immediately.
                        ErrorDialogManager.AnswerInit();
                        ErrorDialogManager.EndError(s_Instance);
                        ErrorDialogManager.AddError(s_Instance, false, "Server form error after retry: " + form);
                    }
                }
            }
        }
    }

    /// <param name="args">
    /// フィールド名は、userId, userSeedを追加します。
    /// </param>
    private static IEnumerator FuncBase(params FuncBaseParams[] args)
    {
        //サーバーに３回接続を失敗したらゲーム開始のダイアログを消す処理
        int ConnectionCount = 0;
        // With no arguments there is no request type to send. Yielding null before stopping makes
        // the caller's result.Current null, which every caller treats as failure.
        if (args == null || args.Length == 0)
        {
            yield return null;
            yield break;
        }

        // Marks a request as in flight; it is set back to false near the end once the reply and
        // any mission-log follow-up are done.
        ServerAccess = true;

        SimpleJSON.JSONNode node = null;

        {
            // The form always starts with userId and userSeed, and the caller's fields are
            // appended after them.
            var wwwForm = new WWWForm();
            //GetGlobalDataだけ特別
            //新規作成されたユーザーデータを送信したいので上記２つを引数から行う。
            if (GlobalData.UserData.userBootStatus != default(GlobalData.UserData.UserBootStatus))
            {
                // When the boot status has been set to anything other than its default, the real
                // player id and account seed identify the caller.
                wwwForm.AddField("userId", GlobalData.playerId.ToString());
                wwwForm.AddField("userSeed", ServerCall.AccountSeed);
            }
            else
            {
                // Before any boot status is known (a brand-new user), the literal "0" is sent for
                // both identity fields so the server can still accept the request.
                wwwForm.AddField("userId", "0");
                wwwForm.AddField("userSeed", "0");
            }
            // Fields are added in argument order. Callers put ("type", name) first, because the
            // mission-log check below reads args[0].value as the request type.
            for (int i = 0; i < args.Length; ++i)
            {
                wwwForm.AddField(args[i].fieldName, args[i].value);
            }


            // 通信がエラーの場合はループし、通信可能に成功するまで繰り返す
            bool waiting = true;
            string wwwText = string.Empty;
            // Retries without limit: each failed post waits 10 seconds and posts the same form
            // again, so the caller's coroutine stays suspended until the network call succeeds.
            while (waiting)
            {
                // A fresh WWW is built for every attempt because a finished WWW cannot be resent;
                // using disposes each one.
                using (var www = new WWW(ServerCall.ServerUrl, wwwForm))
                {
                    yield return www;

                    // ERROR CHECK
                    if (www.error == null)
                    {
                        // A successful post closes the connection-error state that repeated
                        // failures may have raised.
                        if (ConnectionErrorDialogMng.ErrorDialogOpenFlag)
                        {
                            ConnectionErrorDialogMng.ErrorDialogOpenFlag = false;
                        }
                        wwwText = www.text;
                        waiting = false;
                    }
                    else
                    {
                        //ダイアログが4度目の表示なら切断カウントをリセット
                        if (ConnectionCount >= 3 && !ConnectionErrorDialogMng.ErrorDialogOpenFlag)
                        {
                            ConnectionCount = 0;
                        }

                        // Incremented on every failed attempt, including while the flag is already
                        // raised; it is only reset by the check above.
                        ConnectionCount++;

                        //3回切断が続いたら切断失敗を表示する
                        if (ConnectionCount >= 3 && !ConnectionErrorDialogMng.ErrorDialogOpenFlag)
                        {
                            ConnectionErrorDialogMng.ErrorDialogOpenFlag = true;
                        }

                        // 一旦、リトライのまま
                        yield return new WaitForSeconds(10f);
                    }
                }
            }

            // 正常に取得すると、ここからスタート
            // PARSE
            node = JSON.Parse(wwwText);
        }

        // JSON.Parse runs on the text of the successful post. A null or empty node falls to the
        // final else, where node becomes null, so the caller sees a failed call.
        if (node != null && node.Count > 0)
        {
            // A non-empty maintenance_data object outranks every other part of the reply.
            SimpleJSON.JSONNode maintNode = node["maintenance_data"];
            if (maintNode.Count > 0)
            {
                // アカウントがメンテナンスで飛ばされるとapi側からmaintenance_dataの応答をもらえるようになったので
                // とりあえずメンテナンス中にぶん投げるようにする

                Maintenance.MaintenanceData md = new Maintenance.MaintenanceData(maintNode);

                // Maintenance mode is started with the parsed data, and the node is dropped so
                // callers do not use a reply that came with a maintenance notice.
                Main.MaintenanceStart(md);
                node = null;
            }
            else if (!string.IsNullOrEmpty(node["connection_error"]))
            {
                // Any non-empty connection_error string from the server turns the reply into a
                // failed call (null node) without showing anything here.
                node = null;
            }
            else if (GlobalData.UserData.userBootStatus == GlobalData.UserData.UserBootStatus.IsSet)
            {
                // すでにユーザーデータがある場合は、追加で正当かの確認処理を行う
                int userStatus = string.IsNullOrEmpty(node["user_status"]) ? 0 : node["user_status"].AsByte;
                // The disabled check only runs once the boot status is IsSet. A missing or empty
                // user_status counts as 0, so a reply without that field is never treated as
                // disabled.
                if (userStatus == (int)GlobalData.USER_STATUS.DISABLED)
                {
                    // プレイ不可能なアカウント
                    // 例：この端末にログインしたが、別の端末にユーザーが受け取られて
                    // しまった場合はプレイ不可能ユーザーとなる
                    yield return HandleDisabledUser();
                    // Ends the request after the disabled-account flow, before ServerAccess is
                    // reset and before the mission-log follow-up, so no node is yielded.
                    yield break;
                }
            }
        }
        else
        {
            // 何かしらの理由でパースできない、なんて事はないはず。。。
            node = null;
        }

        // Only GetGlobalData and GetHomeData requests pull the mission log. The nested request's
        // type is GetMissionLog, so it does not recurse a second time.
        if (args[0].value == "GetGlobalData" || args[0].value == "GetHomeData")
        {
            //ミッションログを確認
            IEnumerator getMissionLogResult = null;
            // Runs a second full FuncBase round trip, with its own retry loop and checks, before
            // this call yields its own node. The nested call sets ServerAccess to false when it
            // finishes.
            yield return getMissionLogResult = FuncBase(new[] { new ServerData.FuncBaseParams("type", "GetMissionLog") });

            // A failed mission-log request leaves the stored mission log untouched; the outer
            // reply is still returned.
            if (getMissionLogResult != null && getMissionLogResult.Current != null)
            {
                var missionNode = (SimpleJSON.JSONNode)getMissionLogResult.Current;
                // Entries are copied only when a log array is present with at least one item, so
                // an empty log does not overwrite the stored one.
                if (missionNode["log"] != null)
                {
                    int logCount = missionNode["log"].Count;

                    if (logCount > 0)
                    {
                        //プロトコルで記したレスポンスデータを splitMission... に格納する流れ
                        MissionLogMng.MissionLogData[] splitMissionStatusData = new MissionLogMng.MissionLogData[logCount];

                        // Each entry's type byte is cast straight to MISSION_TYPE, and info is
                        // copied as the raw string.
                        for (int i = 0; i < logCount; i++)
                        {
                            SimpleJSON.JSONNode missionNode2 = missionNode["log"][i];
                            MissionLogMng.MissionLogData missionLogData = new MissionLogMng.MissionLogData();

                            missionLogData.type = (ServerData.MISSION_TYPE)missionNode2["type"].AsByte;
                            missionLogData.info = (string)missionNode2["info"];

                            splitMissionStatusData[i] = missionLogData;
                        }

                        //ミッションログのデータを編集する。
                        MissionLogMng.SetMissionLog(splitMissionStatusData);
                    }
                }
            }
        }

        // Clears the in-flight flag only on paths that reach this point, after any mission-log
        // follow-up.
        ServerAccess = false;

        // The last yielded value, which callers read through result.Current: the parsed reply, or
        // null after maintenance, a connection_error or an empty reply.
        yield return node;
    }

    /// <summary>
    /// プレイ不可能なアカウントを処理する
    /// </summary>
    private static IEnumerator HandleDisabledUser()
    {
        // ユーザーデータとかを消して
        GlobalData.ClearUserFromDevice();
        // Closes the loading overlay so the confirmation dialog is not covered by it.
        LoadWaitDlgManager.LoadEnd();

        // ダイアログを表示
        ConfirmationDlg.OpenConfirmationCheckDlg(DISABLED_ACCOUNT_MESSAGE);

        // Polls once per frame. Either the confirm or the cancel button ends the wait, and both
        // lead to the same quit.
        while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
            yield return null;

        ConfirmationDlg.CloseConfirmationCheckDlg();

        // Quits after the dialog closes. The user data was already cleared from the device, so the
        // next launch starts without this account.
        Application.Quit();
    }

    /// <summary>
    /// データ取得メソッド（マスターデータと動的データ）
    /// </summary>
    /// <param name="dataCalls">取得データ名（複数可）</param>
    public static IEnumerator GetData(string[] dataCalls, string bundleCrc)
    {
        // With no names, nothing is sent and the caller gets no node.
        if (dataCalls == null || dataCalls.Length == 0)
            yield break;

        // All requested data names go in one comma-separated field, so a single round trip serves
        // several data sets.
        string dataCallsCSV = dataCalls.ToCSV(",");

        IEnumerator result = null;
        // Platform is fixed to "Android" in the request regardless of the device it runs on.
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetData"),
            new FuncBaseParams("data_calls", dataCallsCSV),
            new FuncBaseParams("platform", "Android"),
            new FuncBaseParams("bundleCrc", "bundleCrc"));
        // Stops without yielding when FuncBase produced no node.
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        // Returns the raw node, so callers pick out the data sets they asked for by name.
        yield return node;
    }

    /// <summary>
    /// 初回通信メソッド
    /// </summary>
    public static IEnumerator First_Contact()
    {
        // Sends FirstContact only for its server-side effect; the reply node is cast but not used.
        IEnumerator result = null;

        yield return result = FuncBase(
            new FuncBaseParams("type", "FirstContact"));
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        // Yields null, so a caller reading Current gets null even after a successful contact.
        yield return null;
    }

    /// <summary>
    /// グローバルデータ取得（ログイン時にユーザーの全データを取得する）
    /// 応答の user_status でアカウントの状態を決める
    /// </summary>
    public static IEnumerator GetGlobalData()
    {
        // Loads every per-user and table data set in one request. Account status and the gold shop
        // price are written to GlobalData here; the rest is only returned in a GlobalDataGroup for
        // the caller to store.
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetGlobalData"));
        if (result.Current == null)
        {
            // No node (network-level failure, maintenance or connection_error) leaves the status
            // None, which is different from a disabled account.
            GlobalData.UserData.AccountStatus = GlobalData.UserData.UserAccountStatus.None;
            yield break;
        }

        var node = ((SimpleJSON.JSONNode)result.Current);

        // 別の端末に引き継がれたアカウントはプレイ不可能
        int userStatus = string.IsNullOrEmpty(node["user_status"]) ? 0 : node["user_status"].AsByte;
        // An empty object or user_status equal to DISABLED marks the account Disabled. For
        // example, a reply with user_status 0 and other keys moves on to Normal.
        if (node.Count == 0 || userStatus == (int)GlobalData.USER_STATUS.DISABLED)
        {
            GlobalData.UserData.AccountStatus = GlobalData.UserData.UserAccountStatus.Disabled;
            yield break;
        }
        GlobalData.UserData.AccountStatus = GlobalData.UserData.UserAccountStatus.Normal;

        // Every array section below follows one rule: it is set to null first and allocated only
        // when the JSON array has items, so consumers must check for null rather than for an empty
        // array.
        GlobalData.GlobalDataGroup data = new GlobalData.GlobalDataGroup();

        // ユニット
        data.unit_data = null;
        // Units are built by the UnitData constructor from each element's node.
        if (node["unit_data"].Count > 0)
        {
            data.unit_data = new GlobalData.UnitData[node["unit_data"].Count];
            for (int i = 0; i < data.unit_data.Length; ++i)
            {
                data.unit_data[i] = new GlobalData.UnitData(node["unit_data"][i]);
            }
        }

        // ユニット：成長テーブル
        data.unit_grow_table = null;
        // Grow rows are written field by field into elements of a newly allocated array without
        // construction, which only works while UnitGrowTable is a value type; the same holds for
        // the other tables filled this way below.
        if (node["unit_grow_table"].Count > 0)
        {
            data.unit_grow_table = new GlobalData.UnitGrowTable[node["unit_grow_table"].Count];
            for (int i = 0; i < data.unit_grow_table.Length; ++i)
            {
                SimpleJSON.JSONNode node_grow = node["unit_grow_table"][i];
                data.unit_grow_table[i].grow_id = node_grow["grow_id"].AsULong;
                data.unit_grow_table[i].hp = node_grow["hp"].AsUShort;
                data.unit_grow_table[i].atk = node_grow["atk"].AsUShort;
                data.unit_grow_table[i].def = node_grow["def"].AsUShort;
                data.unit_grow_table[i].hit = node_grow["hit"].AsUShort;
                data.unit_grow_table[i].avoid = node_grow["avoid"].AsUShort;
                data.unit_grow_table[i].luck = node_grow["luck"].AsUShort;
            }
        }

        // ユニット：経験値テーブル
        data.unit_exp_table = null;
        // Each level row pairs a ushort level with a ulong experience value, in server order.
        if (node["unit_exp_table"].Count > 0)
        {
            data.unit_exp_table = new GlobalData.UnitExpTable[node["unit_exp_table"].Count];
            for (int i = 0; i < data.unit_exp_table.Length; ++i)
            {
                data.unit_exp_table[i].lv = node["unit_exp_table"][i]["lv"].AsUShort;
                data.unit_exp_table[i].exp = node["unit_exp_table"][i]["exp"].AsULong;
            }
        }

        // スキル：テーブル
        data.skill_data = null;
        // Active skills are built by the ActiveSkillData constructor from each element node.
        if (node["skill_data"].Count > 0)
        {
            data.skill_data = new ActiveSkillData[node["skill_data"].Count];
            for (int i = 0; i < data.skill_data.Length; ++i)
            {
                data.skill_data[i] = new ActiveSkillData(node["skill_data"][i]);
            }
        }

        // 陣形
        data.formation_formard_index = node["formation_formard_index"].AsByte;
        data.formation = null;
        // formation_formard_index is read above as a byte even when the formation array is empty.
        if (node["formation"].Count > 0)
        {
            data.formation = new GlobalData.UserFormationData[node["formation"].Count];
            for (int i = 0; i < data.formation.Length; ++i)
            {
                SimpleJSON.JSONNode node_form = node["formation"][i];
                data.formation[i] = new GlobalData.UserFormationData();
                data.formation[i].id = node_form["id"].AsUShort;
                data.formation[i].name = node_form["name"];
                // Each formation's card id array is sized from its own pcard_id list, so
                // formations may hold different numbers of cards.
                data.formation[i].pcard_id = new ulong[node_form["pcard_id"].Count];
                for (int j = 0; j < data.formation[i].pcard_id.Length; ++j)
                {
                    data.formation[i].pcard_id[j] = node_form["pcard_id"][j].AsULong;
                }
            }
        }

        // 陣形効果
        data.formation_effect_data = null;
        // Effect rows carry an id, texts, the card ids they apply to and six byte-sized stat
        // values.
        if (node["formation_effect_data"].Count > 0)
        {
            data.formation_effect_data = new GlobalData.FormationEffectData[node["formation_effect_data"].Count];
            for (int i = 0; i < data.formation_effect_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_effect = node["formation_effect_data"][i];
                data.formation_effect_data[i].effect_id = node_effect["effect_id"].AsUInt;
                data.formation_effect_data[i].name = node_effect["name"];
                data.formation_effect_data[i].detail = node_effect["detail"];
                // card_id length follows the JSON list for that effect; an effect with no cards
                // gets a zero-length array rather than null.
                data.formation_effect_data[i].card_id = new uint[node_effect["card_id"].Count];
                for (int j = 0; j < data.formation_effect_data[i].card_id.Length; ++j)
                {
                    data.formation_effect_data[i].card_id[j] = node_effect["card_id"][j].AsUInt;
                }
                data.formation_effect_data[i].hp = node_effect["hp"].AsByte;
                data.formation_effect_data[i].atk = node_effect["atk"].AsByte;
                data.formation_effect_data[i].def = node_effect["def"].AsByte;
                data.formation_effect_data[i].avoid = node_effect["avoid"].AsByte;
                data.formation_effect_data[i].luck = node_effect["luck"].AsByte;
                data.formation_effect_data[i].speed = node_effect["speed"].AsByte;
            }
        }

        // ユーザー
        data.user_data = null;
        // The user record is built only when the user_data object has fields; otherwise it stays
        // null.
        if (node["user_data"].Count > 0)
        {
            data.user_data = new GlobalData.UserData(node["user_data"]);
        }

        // ユーザー：成長テーブル
        data.user_grow_data = null;
        // Player level rows hold level, required experience and an oil value as uint.
        if (node["user_grow_data"].Count > 0)
        {
            data.user_grow_data = new GlobalData.UserGrowData[node["user_grow_data"].Count];
            for (int i = 0; i < data.user_grow_data.Length; ++i)
            {
                data.user_grow_data[i].lv = node["user_grow_data"][i]["lv"].AsUInt;
                data.user_grow_data[i].exp = node["user_grow_data"][i]["exp"].AsUInt;
                data.user_grow_data[i].oil = node["user_grow_data"][i]["oil"].AsUInt;
            }
        }

        // アイテム
        data.item_data = null;
        // Items are built by the ItemData constructor, and then num is set again from the item_num
        // key.
        if (node["item_data"].Count > 0)
        {
            data.item_data = new GlobalData.ItemData[node["item_data"].Count];
            for (int i = 0; i < data.item_data.Length; ++i)
            {
                data.item_data[i] = new GlobalData.ItemData(node["item_data"][i]);
                // Overwrites whatever count the constructor set with item_num from the same
                // element.
                data.item_data[i].num = node["item_data"][i]["item_num"].AsUInt;
            }
        }

        // 装備
        data.equip_data = null;
        // Equipment is copied key by key, and the type and shape bytes are cast to their enums
        // without range checks.
        if (node["equip_data"].Count > 0)
        {
            data.equip_data = new GlobalData.EquipItemData[node["equip_data"].Count];
            for (int i = 0; i < data.equip_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_data = node["equip_data"][i];
                data.equip_data[i] = new GlobalData.EquipItemData();
                data.equip_data[i].pitem_id = node_data["pitem_id"].AsULong;
                data.equip_data[i].type = (GlobalData.EQUIP_TYPE)node_data["type"].AsByte;
                data.equip_data[i].shape = (GlobalData.EQUIP_SHAPE)node_data["shape"].AsByte;
                data.equip_data[i].item_id = node_data["item_id"].AsUShort;
                data.equip_data[i].rare = node_data["rare"].AsByte;
                data.equip_data[i].lock_flg = node_data["lock_flg"].AsByte;
                data.equip_data[i].name = node_data["name"];
                data.equip_data[i].detail = node_data["detail"];
                data.equip_data[i].limit_break_lv = node_data["limit_break_lv"].AsUShort;
                data.equip_data[i].status = node_data["status"].AsInt;
                data.equip_data[i].bonus_id = node_data["bonus_id"].AsUShort;
                data.equip_data[i].bonus0 = node_data["bonus0"].AsByte;
                data.equip_data[i].bonus1 = node_data["bonus1"].AsByte;
                data.equip_data[i].bonus2 = node_data["bonus2"].AsByte;
                data.equip_data[i].price = node_data["price"].AsUShort;
            }
        }

        // 装備：効果テーブル
        data.equip_bonus_table = null;
        // Each bonus row holds three status slots, each an EQUIP_STATUS value paired with a ushort
        // parameter.
        if (node["equip_bonus_table"].Count > 0)
        {
            data.equip_bonus_table = new GlobalData.EquipBonusData[node["equip_bonus_table"].Count];
            for (int i = 0; i < data.equip_bonus_table.Length; ++i)
            {
                SimpleJSON.JSONNode node_bonus = node["equip_bonus_table"][i];
                data.equip_bonus_table[i] = new GlobalData.EquipBonusData();
                data.equip_bonus_table[i].bonus_id = node_bonus["bonus_id"].AsUShort;
                data.equip_bonus_table[i].status0 = (GlobalData.EQUIP_STATUS)node_bonus["status0"].AsByte;
                data.equip_bonus_table[i].status0_param = node_bonus["status0_param"].AsUShort;
                data.equip_bonus_table[i].status1 = (GlobalData.EQUIP_STATUS)node_bonus["status1"].AsByte;
                data.equip_bonus_table[i].status1_param = node_bonus["status1_param"].AsUShort;
                data.equip_bonus_table[i].status2 = (GlobalData.EQUIP_STATUS)node_bonus["status2"].AsByte;
                data.equip_bonus_table[i].status2_param = node_bonus["status2_param"].AsUShort;
            }
        }

        // ユニット：進化テーブル
        data.evo_table = null;
        // Each evolution row gives a gold cost and parallel lists of item ids and counts.
        if (node["evo_table"].Count > 0)
        {
            data.evo_table = new GlobalData.UnitEvolutionTable[node["evo_table"].Count];
            for (int i = 0; i < data.evo_table.Length; ++i)
            {
                SimpleJSON.JSONNode node_evo = node["evo_table"][i];
                data.evo_table[i].evo_id = node_evo["evo_id"].AsUShort;
                data.evo_table[i].gold = node_evo["gold"].AsUInt;
                // Both arrays are sized from the item_id list, and item_num[j] is read at the same
                // index, so the server must send the two lists in matching order and length.
                data.evo_table[i].item_id = new ushort[node_evo["item_id"].Count];
                data.evo_table[i].item_num = new uint[node_evo["item_id"].Count];
                for (int j = 0; j < data.evo_table[i].item_id.Length; ++j)
                {
                    data.evo_table[i].item_id[j] = node_evo["item_id"][j].AsUShort;
                    data.evo_table[i].item_num[j] = node_evo["item_num"][j].AsUInt;
                }
            }
        }

        // 報酬
        data.present_data = null;
        // Presents are copied key by key; upd is parsed with a fixed pattern.
        if (node["present_data"].Count > 0)
        {
            data.present_data = new GlobalData.PresentData[node["present_data"].Count];
            for (int i = 0; i < data.present_data.Length; ++i)
            {
                data.present_data[i] = new GlobalData.PresentData();
                data.present_data[i].present_id = node["present_data"][i]["present_id"].AsULong;
                data.present_data[i].received = node["present_data"][i]["received"].AsByte;
                data.present_data[i].type = (GlobalData.PRESENT_TYPE)node["present_data"][i]["type"].AsByte;
                data.present_data[i].name = node["present_data"][i]["name"];
                data.present_data[i].info = node["present_data"][i]["info"];
                data.present_data[i].id = node["present_data"][i]["id"].AsUInt;
                data.present_data[i].rare = node["present_data"][i]["rare"].AsByte;
                data.present_data[i].show_flg = node["present_data"][i]["show_flg"].AsByte;
                data.present_data[i].num = node["present_data"][i]["num"].AsULong;
                // ParseExact with the pattern yyyy-MM-dd HH:mm:ss and a null provider uses the
                // current culture; an upd in any other shape throws a FormatException and ends
                // this coroutine.
                data.present_data[i].upd = System.DateTime.ParseExact(node["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);
            }
        }
        // present_max and present_limit are read even when present_data is empty.
        data.present_max = node["present_max"].AsInt;
        data.present_limit = node["present_limit"].AsDouble;

        // チュートリアル：ステップ
        data.tutorial_step_data = null;
        // Tutorial steps are copied field by field; next_id, skip_id and end_id hold step ids
        // rather than array positions.
        if (node["tutorial_step_data"].Count > 0)
        {
            data.tutorial_step_data = new GlobalData.TutorialStepData[node["tutorial_step_data"].Count];
            for (int i = 0; i < data.tutorial_step_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_step = node["tutorial_step_data"][i];
                data.tutorial_step_data[i].black_bg_on = node_step["black_bg_on"].AsByte;
                data.tutorial_step_data[i].tutorial_step_id = node_step["tutorial_step_id"].AsUShort;
                data.tutorial_step_data[i].tutorial_text = node_step["tutorial_text"];
                data.tutorial_step_data[i].voice_name = node_step["voice_name"];
                data.tutorial_step_data[i].face_no = node_step["face_no"].AsByte;
                data.tutorial_step_data[i].text_back_pos_x = node_step["text_back_pos_x"].AsUShort;
                data.tutorial_step_data[i].text_back_pos_y = node_step["text_back_pos_y"].AsUShort;
                data.tutorial_step_data[i].scene_no = node_step["scene_no"].AsByte;
                data.tutorial_step_data[i].arrow_kind = node_step["arrow_kind"].AsByte;
                data.tutorial_step_data[i].arrow_direction = node_step["arrow_direction"].AsByte;
                // Arrow positions are read as int and narrowed to short, so they may be negative
                // offsets.
                data.tutorial_step_data[i].arrow_pos_x = (short)node_step["arrow_pos_x"].AsInt;
                data.tutorial_step_data[i].arrow_pos_y = (short)node_step["arrow_pos_y"].AsInt;
                data.tutorial_step_data[i].picture_name = node_step["picture_name"];
                data.tutorial_step_data[i].picture_pos_x = node_step["picture_pos_x"].AsUShort;
                data.tutorial_step_data[i].picture_pos_y = node_step["picture_pos_y"].AsUShort;
                data.tutorial_step_data[i].button_name = node_step["button_name"];
                data.tutorial_step_data[i].button_no = node_step["button_no"].AsByte;
                data.tutorial_step_data[i].wait_spine_name = node_step["wait_spine_name"];
                data.tutorial_step_data[i].wait_spine_no = node_step["wait_spine_no"].AsByte;
                data.tutorial_step_data[i].wait_anime_object_name = node_step["wait_anime_object_name"];
                data.tutorial_step_data[i].wait_anime_name = node_step["wait_anime_name"];
                data.tutorial_step_data[i].wait_anime_no = node_step["wait_anime_no"].AsByte;
                data.tutorial_step_data[i].skip_id = node_step["skip_id"].AsUShort;
                data.tutorial_step_data[i].end_id = node_step["end_id"].AsUShort;
                data.tutorial_step_data[i].next_id = node_step["next_id"].AsUShort;
            }
        }

        // チュートリアル：初回
        data.tutorial_first_data = null;
        // Copies the first-run tutorial rows, which hold a subset of the step fields plus a next
        // id.
        if (node["tutorial_first_data"].Count > 0)
        {
            data.tutorial_first_data = new GlobalData.TutorialFirstData[node["tutorial_first_data"].Count];
            for (int i = 0; i < data.tutorial_first_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_first = node["tutorial_first_data"][i];
                data.tutorial_first_data[i].black_bg_on = node_first["black_bg_on"].AsByte;
                data.tutorial_first_data[i].tutorial_first_id = node_first["tutorial_first_id"].AsUShort;
                data.tutorial_first_data[i].tutorial_text = node_first["tutorial_text"];
                data.tutorial_first_data[i].voice_name = node_first["voice_name"];
                data.tutorial_first_data[i].face_no = node_first["face_no"].AsByte;
                data.tutorial_first_data[i].text_back_pos_x = node_first["text_back_pos_x"].AsUShort;
                data.tutorial_first_data[i].text_back_pos_y = node_first["text_back_pos_y"].AsUShort;
                data.tutorial_first_data[i].next_id = node_first["next_id"].AsUShort;
            }
        }

        // チュートリアル：ユニット
        data.tutorial_unit_data = null;
        // Tutorial units carry fixed stats that are read straight from the server.
        if (node["tutorial_unit_data"].Count > 0)
        {
            data.tutorial_unit_data = new GlobalData.TutorialUnitData[node["tutorial_unit_data"].Count];
            for (int i = 0; i < data.tutorial_unit_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_tunit = node["tutorial_unit_data"][i];
                data.tutorial_unit_data[i].unit_no = node_tunit["unit_no"].AsByte;
                data.tutorial_unit_data[i].hp = node_tunit["hp"].AsUShort;
                data.tutorial_unit_data[i].atk = node_tunit["atk"].AsUShort;
                data.tutorial_unit_data[i].def = node_tunit["def"].AsUShort;
                data.tutorial_unit_data[i].avoid = node_tunit["avoid"].AsUShort;
                data.tutorial_unit_data[i].luck = node_tunit["luck"].AsUShort;
                data.tutorial_unit_data[i].critical = node_tunit["critical"].AsUShort;
                data.tutorial_unit_data[i].atk_speed = node_tunit["atk_speed"].AsUShort;
            }
        }

        // ボイス
        data.voice_data = null;
        // Voice rows map one card_id to a set of named voice clip strings, one per game situation.
        if (node["voice_data"].Count > 0)
        {
            data.voice_data = new GlobalData.VoiceData[node["voice_data"].Count];
            for (int i = 0; i < data.voice_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_voice = node["voice_data"][i];
                data.voice_data[i].card_id = node_voice["card_id"].AsUInt;
                data.voice_data[i].gacha = node_voice["gacha"];
                data.voice_data[i].home0 = node_voice["home0"];
                data.voice_data[i].home1 = node_voice["home1"];
                data.voice_data[i].home2 = node_voice["home2"];
                data.voice_data[i].attack = node_voice["attack"];
                data.voice_data[i].damage = node_voice["damage"];
                data.voice_data[i].skill0 = node_voice["skill0"];
                data.voice_data[i].skill1 = node_voice["skill1"];
                data.voice_data[i].training = node_voice["training"];
                data.voice_data[i].win = node_voice["win"];
                data.voice_data[i].lose = node_voice["lose"];
                data.voice_data[i].battle_select = node_voice["battle_select"];
                data.voice_data[i].battle_start = node_voice["battle_start"];
            }
        }

        // 衣装
        data.costume_data = null;
        // Costume rows carry percentage bonuses read as bytes and an equip condition cast to
        // CostumeData.TERMS.
        if (node["costume_data"].Count > 0)
        {
            data.costume_data = new GlobalData.CostumeData[node["costume_data"].Count];
            for (int i = 0; i < data.costume_data.Length; ++i)
            {
                SimpleJSON.JSONNode node_costume = node["costume_data"][i];
                data.costume_data[i].costume_id = node_costume["costume_id"].AsUInt;
                data.costume_data[i].costume_name = node_costume["costume_name"];
                data.costume_data[i].status_exp_per = node_costume["status_exp_per"].AsByte;
                data.costume_data[i].status_gold_per = node_costume["status_gold_per"].AsByte;
                data.costume_data[i].status_point_per = node_costume["status_point_per"].AsByte;
                data.costume_data[i].status_interpersonal_point_per = node_costume["status_interpersonal_point_per"].AsByte;
                data.costume_data[i].card_id = node_costume["card_id"].AsUInt;
                data.costume_data[i].equip_terms = (GlobalData.CostumeData.TERMS)node_costume["equip_terms"].AsByte;
                data.costume_data[i].stand_image = node_costume["stand_image"];
                data.costume_data[i].sd_id = node_costume["sd_id"].AsULong;
            }
        }

        // 所持衣装
        data.costume_possesion = null;
        // Costumes in this reply are the player's own, so each entry is tagged with owner User;
        // friend costumes are tagged Friend in GetHomeUserData.
        if (node["costume_possesion"].Count > 0)
        {
            data.costume_possesion = new GlobalData.CostumePossesionData[node["costume_possesion"].Count];
            for (int i = 0; i < data.costume_possesion.Length; ++i)
            {
                data.costume_possesion[i].owner = GlobalData.CostumeOwnership.User;
                data.costume_possesion[i].pcostume_id = node["costume_possesion"][i]["pcostume_id"].AsULong;
                data.costume_possesion[i].costume_id = node["costume_possesion"][i]["costume_id"].AsUInt;
            }
        }

        // パッシブスキル：テーブル
        data.passive_skill_data = null;
        // Passive skills are built by the PassiveSkillData constructor from each element node.
        if (node["passive_skill_data"].Count > 0)
        {
            data.passive_skill_data = new PassiveSkillData[node["passive_skill_data"].Count];
            for (int i = 0; i < data.passive_skill_data.Length; ++i)
            {
                data.passive_skill_data[i] = new PassiveSkillData(node["passive_skill_data"][i]);
            }
        }

        // スキルレベル：テーブル
        data.skill_lv_table = null;
        // Skill level rows pair each level with item costs.
        if (node["skill_lv_table"].Count > 0)
        {
            data.skill_lv_table = new GlobalData.SkillLvTable[node["skill_lv_table"].Count];
            for (int i = 0; i < data.skill_lv_table.Length; ++i)
            {
                SimpleJSON.JSONNode node_lv = node["skill_lv_table"][i];
                data.skill_lv_table[i] = new GlobalData.SkillLvTable();
                data.skill_lv_table[i].skill_lv = node_lv["skill_lv"].AsUShort;
                // Sized from item_id, with item_num read at the same index, the same pairing rule
                // as the evolution table.
                data.skill_lv_table[i].item_id = new ushort[node_lv["item_id"].Count];
                data.skill_lv_table[i].item_num = new uint[node_lv["item_id"].Count];
                for (int j = 0; j < data.skill_lv_table[i].item_id.Length; ++j)
                {
                    data.skill_lv_table[i].item_id[j] = node_lv["item_id"][j].AsUShort;
                    data.skill_lv_table[i].item_num[j] = node_lv["item_num"][j].AsUInt;
                }
            }
        }

        // Scalar values are read whether or not the array sections above were empty.
        data.item_id_max = node["item_id_max"].AsInt;
        data.enemy_change_remaining_time = node["enemy_change_remaining_time"].AsFloat;
        data.shop_gold_buy.price = node["shop_gold_buy"]["price"].AsUInt;
        data.shop_gold_buy.gold = node["shop_gold_buy"]["gold"].AsUInt;
        // The gold shop price is pushed into GlobalData right away instead of waiting for the
        // caller to store the group.
        GlobalData.SetShopGoldBuy(data.shop_gold_buy);
        // The key ChargedThisMonth is capitalised, unlike the other keys, and must match the
        // server reply exactly.
        data.ChargedThisMonth = node["ChargedThisMonth"].AsUInt;

        // Final yield, so the caller's result.Current is the filled GlobalDataGroup.
        yield return data;
    }

    /// <summary>
    /// ホーム：プレロード
    /// </summary>
    public static void PreloadHomeData()
    {
        // Preloading needs the persistent instance to run a coroutine; before Start has set
        // s_Instance, the call does nothing.
        if (s_Instance == null)
            return;

        // 既に取得中なら何もしない
        if (preloadGetHomeDataActive)
            return;

        // Starts the request on the instance without waiting, so GetHomeUserData can later pick up
        // a reply that is already in flight or finished.
        s_Instance.StartCoroutine(s_Instance.PreloadGetHomeData());
    }
    IEnumerator PreloadGetHomeData()
    {
        // Raised before FuncBase starts and lowered after it ends; GetHomeUserData waits on this
        // flag.
        preloadGetHomeDataActive = true;

        // The enumerator is stored in the static slot as soon as it is yielded, but its Current
        // holds the node only once the nested run has finished.
        yield return preloadedHomeResult = FuncBase(new[]{
            new ServerData.FuncBaseParams("type", "GetHomeData"),
        });

        // Lowered only when FuncBase reaches its end; if FuncBase stops early, this line is not
        // reached.
        preloadGetHomeDataActive = false;
    }

    public static IEnumerator GetHomeUserData()
    {
        // Waits for a running preload so the same home data is not requested twice.
        while (preloadGetHomeDataActive)
            yield return null;

        // Takes the preloaded enumerator and clears the slot, so each preload result is used by at
        // most one read.
        IEnumerator result = preloadedHomeResult;
        preloadedHomeResult = null;

        // With no preload available, falls back to a normal blocking request for GetHomeData.
        if (result == null)
            yield return result = FuncBase(new[]{
			new ServerData.FuncBaseParams("type", "GetHomeData"),
		});

        // Stops without yielding data when the home request produced no node.
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        // A default HomeDataGroup is yielded even for an empty reply, with every array left null.
        HomeDataGroup data; data = new HomeDataGroup();

        if (node != null && node.Count > 0)
        {
            // The string "-1" means no day-of-week count, stored as null; any other value is read
            // as a byte, so "3" stores 3.
            if (node["day_of_the_week_count"] == "-1")
                GlobalData.GetUserData().SetDayOfTheWeekCount(null);
            else
                GlobalData.GetUserData().SetDayOfTheWeekCount(node["day_of_the_week_count"].AsByte);

            // バナー
            data.banner = null;
            // Banners carry an id, a title and the scene to open, with the scene byte cast to
            // SceneManager.GAME_SCENE.
            if (node["banner"].Count > 0)
            {
                data.banner = new BannerData[node["banner"].Count];
                for (int i = 0; i < data.banner.Length; ++i)
                {
                    data.banner[i] = new BannerData();
                    data.banner[i].id = node["banner"][i]["banner_id"].AsUInt;
                    data.banner[i].title = node["banner"][i]["banner_title"];
                    data.banner[i].scene = (SceneManager.GAME_SCENE)node["banner"][i]["banner_scene"].AsByte;
                }
            }

            // 報酬
            data.present_data = null;
            // Same present parsing and date format as in GetGlobalData.
            if (node["present_data"].Count > 0)
            {
                data.present_data = new GlobalData.PresentData[node["present_data"].Count];
                for (int i = 0; i < data.present_data.Length; ++i)
                {
                    data.present_data[i] = new GlobalData.PresentData();
                    data.present_data[i].present_id = node["present_data"][i]["present_id"].AsULong;
                    data.present_data[i].received = node["present_data"][i]["received"].AsByte;
                    data.present_data[i].type = (GlobalData.PRESENT_TYPE)node["present_data"][i]["type"].AsByte;
                    data.present_data[i].name = node["present_data"][i]["name"];
                    data.present_data[i].info = node["present_data"][i]["info"];
                    data.present_data[i].id = node["present_data"][i]["id"].AsUInt;
                    data.present_data[i].rare = node["present_data"][i]["rare"].AsByte;
                    data.present_data[i].show_flg = node["present_data"][i]["show_flg"].AsByte;
                    data.present_data[i].num = node["present_data"][i]["num"].AsULong;
                    data.present_data[i].upd = System.DateTime.ParseExact(node["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);

                }
            }

            // ランダムに３つまでのミッションが達成かどうか
            data.mission = null;
            // mission is left null here; only the flag for newly cleared missions is filled from
            // this reply.
            data.is_new_mission = node["is_new_mission"].AsBool;


            // ログインボーナス
            data.login_bonus = null;
            // The server may send an empty login_bonus; the else branch then supplies a
            // placeholder.
            if (node["login_bonus"].Count > 0)
            {
                data.login_bonus = new ServerData.LoginBonus[node["login_bonus"].Count];
                for (int i = 0; i < data.login_bonus.Length; ++i)
                {
                    data.login_bonus[i] = new ServerData.LoginBonus();
                    data.login_bonus[i].type = (ServerData.LOGINBONUS_TYPE)node["login_bonus"][i]["type"].AsByte;
                    data.login_bonus[i].login_count = node["login_bonus"][i]["login_count"].AsUShort;
                    data.login_bonus[i].login_already = node["login_bonus"][i]["login_already"].AsByte;
                    data.login_bonus[i].item = null;
                    // Per-day reward items stay null when login_item is empty.
                    if (node["login_bonus"][i]["login_item"].Count > 0)
                    {
                        data.login_bonus[i].item = new ServerData.LoginItem[node["login_bonus"][i]["login_item"].Count];
                        for (int j = 0; j < data.login_bonus[i].item.Length; ++j)
                        {
                            data.login_bonus[i].item[j] = new ServerData.LoginItem();
                            data.login_bonus[i].item[j].money = node["login_bonus"][i]["login_item"][j]["money"].AsUInt;
                            data.login_bonus[i].item[j].gold = node["login_bonus"][i]["login_item"][j]["gold"].AsUInt;
                            data.login_bonus[i].item[j].iron = node["login_bonus"][i]["login_item"][j]["iron"].AsUInt;
                            data.login_bonus[i].item[j].item_id = node["login_bonus"][i]["login_item"][j]["item_id"].AsUShort;
                            data.login_bonus[i].item[j].item_num = node["login_bonus"][i]["login_item"][j]["item_num"].AsUInt;
                        }
                    }
                }
            }
            else//ログインボーナスのオブジェクトがなくても帰ってきてしまうバグ対応。ログインボーナス配列0番は、ログインボーナスはもらえない、という情報にする。
            {
                // The placeholder guarantees that login_bonus[0] exists: a single NONE entry with
                // count 0, not yet received and no items, so readers can index 0 without a null
                // check.
                data.login_bonus = new ServerData.LoginBonus[1];
                data.login_bonus[0] = new ServerData.LoginBonus();
                data.login_bonus[0].type = ServerData.LOGINBONUS_TYPE.NONE;
                data.login_bonus[0].login_count = 0;
                data.login_bonus[0].login_already = 0;
                data.login_bonus[0].item = null;
            }

            // フレンドによる装着図鑑データの取得を行う

            SimpleJSON.JSONNode friend_equip_json = node["friend_item_data"];
            // Friend equipment is not stored in HomeDataGroup; each item is handed to
            // GlobalData.UpdateOtherEquipData as it is parsed.
            if (friend_equip_json.Count > 0)
            {
                SimpleJSON.JSONNode node_data = null;
                for (int i = 0; i < friend_equip_json.Count; ++i)
                {
                    node_data = friend_equip_json[i];

                    GlobalData.EquipItemData data1 = new GlobalData.EquipItemData();
                    data1.pitem_id = node_data["pitem_id"].AsULong;
                    data1.item_id = node_data["item_id"].AsUShort;
                    data1.limit_break_lv = node_data["limit_break_lv"].AsUShort;
                    data1.lock_flg = node_data["lock_flg"].AsByte;
                    data1.bonus_id = node_data["bonus_id"].AsUShort;
                    data1.bonus0 = node_data["bonus0"].AsByte;
                    data1.bonus1 = node_data["bonus1"].AsByte;
                    data1.bonus2 = node_data["bonus2"].AsByte;
                    data1.name = node_data["name"];
                    data1.detail = node_data["detail"];
                    data1.price = node_data["price"].AsUShort;
                    data1.rare = node_data["rare"].AsByte;
                    data1.shape = (GlobalData.EQUIP_SHAPE)node_data["shape"].AsByte;
                    data1.status = node_data["status"].AsInt;
                    data1.type = (GlobalData.EQUIP_TYPE)node_data["type"].AsByte;

                    // Called once per friend item, in reply order.
                    GlobalData.UpdateOtherEquipData(data1);
                }
            }

            // フレンドデータ
            data.friend_data = null;
            int friendCount = node["friend_data"].Count;



            // Friends are returned in the group; each friend's unit stays null unless the unit
            // object has fields.
            if (friendCount > 0)
            {
                data.friend_data = new GlobalData.FriendData[friendCount];
                SimpleJSON.JSONNode node_data = null;
                for (int i = 0; i < data.friend_data.Length; ++i)
                {
                    node_data = node["friend_data"][i];

                    data.friend_data[i] = new GlobalData.FriendData();
                    data.friend_data[i].user_id = node_data["player_id"].AsULong;
                    data.friend_data[i].user_name = node_data["player_name"];
                    data.friend_data[i].exp = node_data["exp"].AsUInt;
                    data.friend_data[i].login_log = node_data["login_log"].AsUInt;
                    data.friend_data[i].connection = (GlobalData.FRIEND_CONNECTION_TYPE)node_data["connection"].AsByte;
                    data.friend_data[i].a_word = node_data["a_word"];
                    data.friend_data[i].degree = node_data["degree"].AsULong;
                    data.friend_data[i].unit = null;
                    if (node["friend_data"][i]["unit"].Count > 0)
                    {
                        SimpleJSON.JSONNode node_unit = node_data["unit"];
                        data.friend_data[i].unit = new GlobalData.UnitData();
                        data.friend_data[i].unit.stand_img = node_unit["stand_img"];
                        data.friend_data[i].unit.terrain = (Battle.Script.Units.TERRAIN)node_unit["terrain"].AsByte;
                        data.friend_data[i].unit.weapon = (Battle.Script.Units.WEAPON_KIND)node_unit["weapon"].AsByte;
                        data.friend_data[i].unit.attack_kind = (Battle.Script.Units.ATTACK)node_unit["attack_kind"].AsByte;
                        data.friend_data[i].unit.attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)node_unit["attack_effect"].AsUShort;
                        data.friend_data[i].unit.range_type = (Battle.Script.Units.RANGE_TYPE)node_unit["range_type"].AsByte;
                        data.friend_data[i].unit.otome_flg = node_unit["otome_flg"].AsByte;
                        data.friend_data[i].unit.lock_flg = node_unit["lock_flg"].AsByte;
                        // The pcard_id is passed through GlobalData.UnitData.SetOtherUnit, and
                        // that call's return value is stored instead of the raw id.
                        data.friend_data[i].unit.pcard_id = GlobalData.UnitData.SetOtherUnit(node_unit["pcard_id"].AsULong);
                        data.friend_data[i].unit.card_id = node_unit["card_id"].AsUInt;
                        data.friend_data[i].unit.ori_card_id = node_unit["ori_card_id"].AsUInt;
                        data.friend_data[i].unit.rare = node_unit["rare"].AsByte;
                        data.friend_data[i].unit.company_id = node_unit["company_id"].AsUShort;
                        data.friend_data[i].unit.name = node_unit["name"];
                        data.friend_data[i].unit.exp = node_unit["exp"].AsULong;
                        data.friend_data[i].unit.limit_break_lv = node_unit["limit_break_lv"].AsULong;
                        data.friend_data[i].unit.equip_pcostume_id = node_unit["equip_pcostume_id"].AsULong;
                        data.friend_data[i].unit.base_hp = node_unit["base_hp"].AsUShort;
                        data.friend_data[i].unit.base_atk = node_unit["base_atk"].AsUShort;
                        data.friend_data[i].unit.base_def = node_unit["base_def"].AsUShort;
                        data.friend_data[i].unit.base_avoid = node_unit["base_avoid"].AsUShort;
                        data.friend_data[i].unit.base_luck = node_unit["base_luck"].AsUShort;
                        data.friend_data[i].unit.aks = node_unit["aks"].AsUShort;
                        data.friend_data[i].unit.critical = node_unit["critical"].AsUShort;
                        data.friend_data[i].unit.pitem_id0 = node_unit["pitem_id0"].AsULong;
                        data.friend_data[i].unit.pitem_id1 = node_unit["pitem_id1"].AsULong;
                        data.friend_data[i].unit.pitem_id2 = node_unit["pitem_id2"].AsULong;
                        data.friend_data[i].unit.pitem_id3 = node_unit["pitem_id3"].AsULong;
                        data.friend_data[i].unit.grow_id = node_unit["grow_id"].AsULong;
                        data.friend_data[i].unit.evo_id = node_unit["evo_id"].AsUShort;
                        data.friend_data[i].unit.skill_id0 = node_unit["skill_id0"].AsUShort;
                        data.friend_data[i].unit.skill_lv0 = node_unit["skill_lv0"].AsUShort;
                        data.friend_data[i].unit.skill_id1 = node_unit["skill_id1"].AsUShort;
                        data.friend_data[i].unit.skill_lv1 = node_unit["skill_lv1"].AsUShort;
                        data.friend_data[i].unit.skill_id_sp = node_unit["skill_id_sp"].AsUShort;
                        data.friend_data[i].unit.skill_lv_sp = node_unit["skill_lv_sp"].AsUShort;
                        data.friend_data[i].unit.passive_skill_id0 = node_unit["passive_skill_id0"].AsUShort;
                        data.friend_data[i].unit.passive_skill_id1 = node_unit["passive_skill_id1"].AsUShort;
                    }
                }
            }

            // Friend costumes are tagged Friend and added to GlobalData one at a time instead of
            // being returned.
            int costumeCount = node["friend_costume_possesion"].Count;
            if (costumeCount > 0)
            {
                for (int i = 0; i < costumeCount; i++)
                {
                    SimpleJSON.JSONNode node_data = node["friend_costume_possesion"][i];

                    GlobalData.CostumePossesionData data1 = new GlobalData.CostumePossesionData();

                    data1.owner = GlobalData.CostumeOwnership.Friend;
                    data1.pcostume_id = node_data["pcostume_id"].AsULong;
                    data1.costume_id = node_data["costume_id"].AsUInt;


                    GlobalData.AddCostume(data1);
                }
            }

            // ユニット：テーブル
            data.grow_table = null;
            // The home reply carries its own grow table and skill table, separate from those
            // loaded by GetGlobalData.
            if (node["grow_table"].Count > 0)
            {
                data.grow_table = new GlobalData.UnitGrowTable[node["grow_table"].Count];
                for (int i = 0; i < data.grow_table.Length; ++i)
                {
                    data.grow_table[i] = new GlobalData.UnitGrowTable();
                    data.grow_table[i].grow_id = node["grow_table"][i]["grow_id"].AsULong;
                    data.grow_table[i].hp = node["grow_table"][i]["hp"].AsUShort;
                    data.grow_table[i].atk = node["grow_table"][i]["atk"].AsUShort;
                    data.grow_table[i].def = node["grow_table"][i]["def"].AsUShort;
                    data.grow_table[i].hit = node["grow_table"][i]["hit"].AsUShort;
                    data.grow_table[i].avoid = node["grow_table"][i]["avoid"].AsUShort;
                    data.grow_table[i].luck = node["grow_table"][i]["luck"].AsUShort;
                }
            }

            // スキル：テーブル
            data.skill_data = null;
            // Skills are built by the ActiveSkillData constructor, as in the global load.
            if (node["skill_data"].Count > 0)
            {
                data.skill_data = new ActiveSkillData[node["skill_data"].Count];
                for (int i = 0; i < data.skill_data.Length; ++i)
                {
                    data.skill_data[i] = new ActiveSkillData(node["skill_data"][i]);
                }
            }

            // オイル補給所：アイテムデータ
            data.oil_supply_can_itemData = null;
            // Oil supply items map item_name to name and item_detail to data, which differs from
            // the key names used elsewhere.
            if (node["oil_supply_can"].Count > 0)
            {
                data.oil_supply_can_itemData = new GlobalData.ItemData[node["oil_supply_can"].Count];
                for (int i = 0; i < data.oil_supply_can_itemData.Length; ++i)
                {
                    data.oil_supply_can_itemData[i] = new GlobalData.ItemData();
                    data.oil_supply_can_itemData[i].item_id = node["oil_supply_can"][i]["item_id"].AsUShort;
                    data.oil_supply_can_itemData[i].item_type = (GlobalData.ITEM_TYPE)node["oil_supply_can"][i]["item_type"].AsByte;
                    data.oil_supply_can_itemData[i].name = node["oil_supply_can"][i]["item_name"];
                    data.oil_supply_can_itemData[i].data = node["oil_supply_can"][i]["item_detail"];
                    data.oil_supply_can_itemData[i].num = node["oil_supply_can"][i]["item_num"].AsUInt;
                    data.oil_supply_can_itemData[i].value = node["oil_supply_can"][i]["item_value"].AsUInt;
                    data.oil_supply_can_itemData[i].rare = node["oil_supply_can"][i]["rare"].AsByte;
                }
            }
        }

        // Yields the group, empty or filled, as the caller's result.Current.
        yield return data;
    }

    /// <summary>
    /// ミッション：各種データを取得する
    /// </summary>
    public static IEnumerator GetMissionData()
    {
        // Stays null when the reply is empty, so callers can tell that there are no missions.
        ServerData.MissionStatusData[] data = null;

        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetMissionData"));
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        // Here the reply itself is the array of missions, indexed by position, not an object
        // holding named keys.
        if (node != null && node.Count > 0)
        {
            // One status entry per array element; the state byte comes from mission_state and is
            // cast to MISSION_STATE.
            data = new ServerData.MissionStatusData[node.Count];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = new ServerData.MissionStatusData();
                data[i].mission_id = node[i]["mission_id"].AsULong;
                data[i].mission_type = (ServerData.MISSION_TYPE)node[i]["mission_type"].AsByte;
                data[i].name = node[i]["name"];
                data[i].detail = node[i]["detail"];
                data[i].state = (ServerData.MISSION_STATE)node[i]["mission_state"].AsByte;
                data[i].reward_flg = node[i]["reward_flg"].AsByte;
                data[i].clear_count = node[i]["clear_count"].AsULong;
                data[i].clear_count_max = node[i]["clear_count_max"].AsULong;
                data[i].exp = node[i]["exp"].AsUInt;
                data[i].money = node[i]["money"].AsUInt;
                data[i].gold = node[i]["gold"].AsUInt;
                data[i].iron = node[i]["iron"].AsUInt;
                data[i].item_name = node[i]["item_name"];
                data[i].item_id = node[i]["item_id"].AsUShort;
                data[i].item_num = node[i]["item_num"].AsUInt;
                data[i].card_name = node[i]["card_name"];
                data[i].card_id = node[i]["card_id"].AsUInt;
                data[i].card_rare = node[i]["card_rare"].AsByte;
                data[i].card_num = node[i]["card_num"].AsUInt;
                data[i].degree_id = node[i]["degree_id"].AsInt;

            }
        }

        // Yields the array, or null, as the caller's result.Current.
        yield return data;
    }

    /// <summary>
    /// ミッション：報酬受け取り
    /// </summary>
    public static IEnumerator GetMissionReward(ulong missionId)
    {
        // Sends the mission id as a decimal string; the reply carries experience, oil, the
        // refreshed mission list and presents.
        HomeData.MissionReplyData data; data = new HomeData.MissionReplyData();

        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetMissionReward"),
            new FuncBaseParams("missionId", missionId.ToString()));
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        if (node != null && node.Count > 0)
        {
            data.exp = node["exp"].AsULong;
            data.oil = node["oil"].AsUInt;
            // The oil refresh time is written to the user record before SetUserOilCheckTime runs,
            // so that call runs after the new value is in place.
            GlobalData.GetUserData().update_time_oil = System.DateTime.ParseExact(node["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
            GlobalData.SetUserOilCheckTime();

            // 未完了を含むミッション
            data.mission = null;
            // The returned mission list includes missions that are not cleared yet, with the same
            // fields as GetMissionData.
            if (node["mission"].Count > 0)
            {
                data.mission = new ServerData.MissionStatusData[node["mission"].Count];
                for (int i = 0; i < data.mission.Length; ++i)
                {
                    data.mission[i] = new ServerData.MissionStatusData();
                    data.mission[i].mission_id = node["mission"][i]["mission_id"].AsULong;
                    data.mission[i].mission_type = (ServerData.MISSION_TYPE)node["mission"][i]["mission_type"].AsByte;
                    data.mission[i].name = node["mission"][i]["name"];
                    data.mission[i].detail = node["mission"][i]["detail"];
                    data.mission[i].state = (ServerData.MISSION_STATE)node["mission"][i]["mission_state"].AsByte;
                    data.mission[i].reward_flg = node["mission"][i]["reward_flg"].AsByte;
                    data.mission[i].clear_count = node["mission"][i]["clear_count"].AsULong;
                    data.mission[i].clear_count_max = node["mission"][i]["clear_count_max"].AsULong;
                    data.mission[i].exp = node["mission"][i]["exp"].AsUInt;
                    data.mission[i].money = node["mission"][i]["money"].AsUInt;
                    data.mission[i].gold = node["mission"][i]["gold"].AsUInt;
                    data.mission[i].iron = node["mission"][i]["iron"].AsUInt;
                    data.mission[i].item_id = node["mission"][i]["item_id"].AsUShort;
                    data.mission[i].item_num = node["mission"][i]["item_num"].AsUInt;
                    data.mission[i].item_name = node["mission"][i]["item_name"];
                    data.mission[i].card_id = node["mission"][i]["card_id"].AsUInt;
                    data.mission[i].card_rare = node["mission"][i]["card_rare"].AsByte;
                    data.mission[i].card_num = node["mission"][i]["card_num"].AsUInt;
                    data.mission[i].card_name = node["mission"][i]["card_name"];
                    data.mission[i].degree_id = node["mission"][i]["degree_id"].AsInt;
                }
            }

            // 報酬
            data.present_data = null;
            if (node["present_data"].Count > 0)
            {
                data.present_data = new GlobalData.PresentData[node["present_data"].Count];
                for (int i = 0; i < data.present_data.Length; ++i)
                {
                    data.present_data[i] = new GlobalData.PresentData();
                    data.present_data[i].present_id = node["present_data"][i]["present_id"].AsULong;
                    data.present_data[i].received = node["present_data"][i]["received"].AsByte;
                    data.present_data[i].type = (GlobalData.PRESENT_TYPE)node["present_data"][i]["type"].AsByte;
                    data.present_data[i].name = node["present_data"][i]["name"];
                    data.present_data[i].info = node["present_data"][i]["info"];
                    data.present_data[i].id = node["present_data"][i]["id"].AsUInt;
                    data.present_data[i].rare = node["present_data"][i]["rare"].AsByte;
                    data.present_data[i].show_flg = node["present_data"][i]["show_flg"].AsByte;
                    data.present_data[i].num = node["present_data"][i]["num"].AsULong;
                    data.present_data[i].upd = System.DateTime.ParseExact(node["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);
                }
            }
        }

        // Yields the reply data; its arrays are null when the matching JSON arrays were empty.
        yield return data;
    }

    /// <summary>
    /// ホーム：アイテム使用
    /// </summary>
    public static IEnumerator UseItem(ushort itemId)
    {
        // Uses an item and applies the server's new oil and gold totals directly to GlobalData;
        // nothing is returned.
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "UseItem"),
            new FuncBaseParams("itemId", itemId.ToString()));
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        if (node != null && node.Count > 0)
        {
            // The server sends totals, not deltas, so the values replace the current oil and gold.
            GlobalData.UpdateUserOil(node["oil"].AsUInt);
            GlobalData.UpdateUserGold(node["gold"].AsUInt);

            // Same fixed date pattern as the present dates; a malformed update_time_oil throws and
            // ends this coroutine.
            GlobalData.GetUserData().update_time_oil = System.DateTime.ParseExact(node["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
            GlobalData.SetUserOilCheckTime();
        }

        // Yields null, so callers cannot read the updated values from Current and must read
        // GlobalData instead.
        yield return null;
    }

    /// <summary>
    /// Sends the new login count and the two money values as decimal strings and returns the
    /// server's money, login bonus and present state.
    /// </summary>
    public static IEnumerator SendAddLoginBonus(ushort newcount, uint newmoney, uint newmoneybonus)
    {
        HomeData.LoginAddBonusData data; data = new HomeData.LoginAddBonusData();

        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "SendAddLoginBonus"),
            new FuncBaseParams("newcount", newcount.ToString()),
            new FuncBaseParams("newmoney", newmoney.ToString()),
            new FuncBaseParams("newmoneybonus", newmoneybonus.ToString()));
        if (result.Current == null)
            yield break;

        var node = ((SimpleJSON.JSONNode)result.Current);

        if (node != null && node.Count > 0)
        {
            data.money = node["money"].AsUInt;
            data.money_bonus = node["money_bonus"].AsUInt;

            // ログインボーナス
            data.login_bonus = null;
            // Unlike GetHomeUserData, no NONE placeholder is made here, so login_bonus stays null
            // when the reply has none.
            if (node["login_bonus"].Count > 0)
            {
                data.login_bonus = new ServerData.LoginBonus[node["login_bonus"].Count];
                for (int i = 0; i < data.login_bonus.Length; ++i)
                {
                    data.login_bonus[i] = new ServerData.LoginBonus();
                    data.login_bonus[i].type = (ServerData.LOGINBONUS_TYPE)node["login_bonus"][i]["type"].AsByte;
                    data.login_bonus[i].login_count = node["login_bonus"][i]["login_count"].AsUShort;
                    data.login_bonus[i].login_already = node["login_bonus"][i]["login_already"].AsByte;
                    data.login_bonus[i].item = null;
                    if (node["login_bonus"][i]["login_item"].Count > 0)
                    {
                        data.login_bonus[i].item = new ServerData.LoginItem[node["login_bonus"][i]["login_item"].Count];
                        for (int j = 0; j < data.login_bonus[i].item.Length; ++j)
                        {
                            data.login_bonus[i].item[j] = new ServerData.LoginItem();
                            data.login_bonus[i].item[j].money = node["login_bonus"][i]["login_item"][j]["money"].AsUInt;
                            data.login_bonus[i].item[j].gold = node["login_bonus"][i]["login_item"][j]["gold"].AsUInt;
                            data.login_bonus[i].item[j].iron = node["login_bonus"][i]["login_item"][j]["iron"].AsUInt;
                            data.login_bonus[i].item[j].item_id = node["login_bonus"][i]["login_item"][j]["item_id"].AsUShort;
                            data.login_bonus[i].item[j].item_num = node["login_bonus"][i]["login_item"][j]["item_num"].AsUInt;
                        }
                    }
                }
            }

            // 報酬
            data.present_data = null;
            if (node["present_data"].Count > 0)
            {
                data.present_data = new GlobalData.PresentData[node["present_data"].Count];
                for (int i = 0; i < data.present_data.Length; ++i)
                {
                    data.present_data[i] = new GlobalData.PresentData();
                    data.present_data[i].present_id = node["present_data"][i]["present_id"].AsULong;
                    data.present_data[i].received = node["present_data"][i]["received"].AsByte;
                    data.present_data[i].type = (GlobalData.PRESENT_TYPE)node["present_data"][i]["type"].AsByte;
                    data.present_data[i].name = node["present_data"][i]["name"];
                    data.present_data[i].info = node["present_data"][i]["info"];
                    data.present_data[i].id = node["present_data"][i]["id"].AsUInt;
                    data.present_data[i].rare = node["present_data"][i]["rare"].AsByte;
                    data.present_data[i].show_flg = node["present_data"][i]["show_flg"].AsByte;
                    data.present_data[i].num = node["present_data"][i]["num"].AsULong;
                    data.present_data[i].upd = System.DateTime.ParseExact(node["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);
                }
            }
        }

        // Yields the reply data as the caller's result.Current.
        yield return data;
    }

    /// <summary>
    /// アドベンチャー：プレロード
    /// </summary>
    public static void PreloadAdvData()
    {
        // Follows the home preload pattern: it needs s_Instance and does nothing while an
        // adventure preload is already running.
        if (s_Instance == null)
            return;

        // 既に取得中なら何もしない
        if (preloadGetAdvDataActive)
            return;

        // Started on the persistent instance, so the request continues after the calling scene
        // unloads.
        s_Instance.StartCoroutine(s_Instance.PreloadGetAdvData());
    }


    /// <summary>
    /// ミッションの種類（サーバーの mission_type）
    /// </summary>
    public enum MISSION_TYPE
    {
        /// <summary>
        /// Values follow the server's mission_type bytes in declaration order from 0; the parsers
        /// cast bytes straight into this enum.
        /// </summary>
        NONE,       // なし
        NORMAL,     // エクストラ
        DAILY,      // デイリー
        WEEKLY,     // ウィークリー
        MONTHLY,    // マンスリー
        SPECIAL,    // イベント
    }

    /// <summary>
    /// ミッションの達成状態（サーバーの mission_state）
    /// </summary>
    public enum MISSION_STATE
    {
        /// <summary>
        /// Cast from the mission_state byte, where 0 means not cleared and 1 means cleared.
        /// </summary>
        NONE,       // 未達成
        CLEAR,      // 達成
    }

    /// <summary>
    /// ログインボーナスの種類
    /// </summary>
    public enum LOGINBONUS_TYPE
    {
        /// <summary>
        /// NONE is also the type of the placeholder entry that GetHomeUserData makes when the
        /// server sends no login bonus.
        /// </summary>
        NONE,       // ログインボーナスなし
        NORMAL,     // 通常のログインボーナス
    }

    /// <summary>
    /// ログインボーナスの報酬１日分
    /// </summary>
    public struct LoginItem
    {
        public uint money;          // 萌えコイン
        public uint gold;           // 金
        public uint iron;           // 鉄
        public ushort item_id;      // アイテムID
        public uint item_num;       // アイテム数
    }

    /// <summary>
    /// ログインボーナス
    /// </summary>
    public struct LoginBonus
    {
        public LOGINBONUS_TYPE type;    // 種類
        public ushort login_count;      // ログイン日数
        public byte login_already;      // 本日受け取り済みか(1:済み)
        /// <summary>
        /// Null when the server sent no login_item list for this bonus.
        /// </summary>
        public LoginItem[] item;        // 日ごとの報酬
    }

    /// <summary>
    /// ミッションの状態と報酬
    /// </summary>
    public struct MissionStatusData
    {
        public ulong mission_id;
        public MISSION_TYPE mission_type;
        public string name;
        public string detail;
        public MISSION_STATE state;
        /// <summary>
        /// Like the other byte flags here, 1 means done.
        /// </summary>
        public byte reward_flg;         // 報酬受け取り済みか(1:済み)
        public ulong clear_count;
        public ulong clear_count_max;
        public uint exp;
        public uint money;
        public uint gold;
        public uint iron;
        public string item_name;
        public ushort item_id;
        public uint item_num;
        public string card_name;
        public uint card_id;
        public byte card_rare;
        public uint card_num;
        public int degree_id;           // 称号
    }

    /// <summary>
    /// ホーム画面のデータ（GetHomeData の応答）
    /// </summary>
    public struct HomeDataGroup
    {
        /// <summary>
        /// Every array field is null when the matching JSON array was empty, except login_bonus,
        /// which gets a one-entry NONE placeholder.
        /// </summary>
        public BannerData[] banner;                             // バナー
        public GlobalData.PresentData[] present_data;           // 報酬
        /// <summary>
        /// GetHomeUserData leaves this null; the mission list comes from GetMissionData or
        /// GetMissionReward.
        /// </summary>
        public MissionStatusData[] mission;                     // ミッション
        public bool is_new_mission;                             // 達成したミッションがあるか
        public LoginBonus[] login_bonus;                        // ログインボーナス
        public GlobalData.FriendData[] friend_data;             // フレンド
        public GlobalData.UnitGrowTable[] grow_table;           // ユニット成長テーブル
        public ActiveSkillData[] skill_data;                    // スキルテーブル
        public GlobalData.ItemData[] oil_supply_can_itemData;   // オイル補給所のアイテム
    }
}
