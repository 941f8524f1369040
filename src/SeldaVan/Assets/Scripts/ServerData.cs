/*
 * Static coroutines that each send one server command through FuncBase, as a "type" name plus
 * string parameters, and turn the JSON reply into the reply object the calling screen expects.
 * They cover presents, player name and account creation, the shop, equipment analysis, unit
 * equipment and drilling. Every method follows the same path: yield the FuncBase enumerator so the
 * caller's coroutine drives it, read its Current as the parsed JSONNode, stop early when that is
 * null, and otherwise fill a fresh data object and yield it as the last value. Numbers go out as
 * decimal strings and come back through SimpleJSON's typed accessors, with bytes cast straight to
 * the game's enums. Shop data is the one place with shared state: PreloadShopData starts a request
 * on the s_Instance component, and GetShopData later consumes the stored enumerator, coordinating
 * through preloadGetShopDataActive and preloadedShopResult.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using SimpleJSON;
using UnityEngine.Networking;
using UnityEngine.UI;
using Battle.Script.Skills;
using Battle.Script.Units;
using Battle.Script.Effects;

/// <summary>
/// サーバー通信用クラス
/// </summary>
public partial class ServerData : MonoBehaviour
{

    /// <summary>
    /// プレゼント受け取り
    /// </summary>
    public static IEnumerator SendPresentReceive(List<ulong> presentId) {

        // The ids are joined into one comma-separated string because FuncBase parameters are
        // strings. For ids 5, 12 and 30 the loop builds "5,12,30", a single id gives "5" with no
        // comma, and an empty list sends an empty string.
        String idArray = "";
        for (int i = 0; i < presentId.Count; i++){

            // Each ulong is written with ToString, so ids go out in plain decimal form.
            idArray += presentId[i].ToString();

            //最後の要素でなければ、カンマを付与
            if (i + 1 < presentId.Count){
                idArray += ",";
            }
        }

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // The assignment inside the yield keeps a handle on the FuncBase enumerator. Yielding it
        // hands it to the caller's coroutine, and once that resumes this method the reply is read
        // from result.Current.
        yield return result = FuncBase(new FuncBaseParams("type", "SendPresentReceive"),
                                       new FuncBaseParams("presentId", idArray));

        // A null Current is treated as a failed request: the method ends here without yielding a
        // PresentReceiveDataGroup, so the last value the caller sees is not a reply group.
        if (result.Current == null) {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // The group is created before the reply is checked. A non-null but empty JSON object
        // therefore still yields a group whose fields keep the values a new
        // PresentReceiveDataGroup starts with.
        HomeData.PresentReceiveDataGroup data = new HomeData.PresentReceiveDataGroup();

        //正常に読み出せているか
        if (json != null && json.Count > 0) {

            // money_bonus, gold and iron are read straight from the top level of the reply. Each
            // array section below is built only when the reply has at least one element for it.
            data.money_bonus = json["money_bonus"].AsUInt;
            data.gold = json["gold"].AsUInt;
            data.iron = json["iron"].AsUInt;

            // Each section is set to null first and only replaced when its JSON array has
            // elements. An empty section is therefore null rather than zero-length, and consumers
            // must null-check before looping.
            data.unit_data = null;
            if (json["unit_data"].Count > 0) {

                // The array length follows the JSON element count, and each slot gets a new
                // UnitData filled field by field from the element at the same index.
                data.unit_data = new GlobalData.UnitData[json["unit_data"].Count];

                for (int i = 0; i < data.unit_data.Length; i++) {

                    data.unit_data[i] = new GlobalData.UnitData();

                    data.unit_data[i].stand_img = (string)json["unit_data"][i]["stand_img"];
                    data.unit_data[i].name = (string)json["unit_data"][i]["name"];
                    // terrain, weapon, attack_kind, range_type and attack_effect are plain numeric
                    // casts, so those enums' values must match the numbers the server sends.
                    // attack_effect is read as a ushort rather than a byte.
                    data.unit_data[i].terrain = (TERRAIN)json["unit_data"][i]["terrain"].AsByte;
                    data.unit_data[i].weapon = (WEAPON_KIND)json["unit_data"][i]["weapon"].AsByte;
                    data.unit_data[i].attack_kind = (ATTACK)json["unit_data"][i]["attack_kind"].AsByte;
                    data.unit_data[i].attack_effect = (ATTACK_EFFECT_TYPE)json["unit_data"][i]["attack_effect"].AsUShort;
                    data.unit_data[i].range_type = (RANGE_TYPE)json["unit_data"][i]["range_type"].AsByte;
                    data.unit_data[i].otome_flg = json["unit_data"][i]["otome_flg"].AsByte;
                    data.unit_data[i].lock_flg = json["unit_data"][i]["lock_flg"].AsByte;
                    data.unit_data[i].new_flg = json["unit_data"][i]["new_flg"].AsByte;
                    data.unit_data[i].pcard_id = json["unit_data"][i]["pcard_id"].AsULong;
                    data.unit_data[i].card_id = json["unit_data"][i]["card_id"].AsUInt;
                    data.unit_data[i].ori_card_id = json["unit_data"][i]["ori_card_id"].AsUInt;
                    data.unit_data[i].rare = json["unit_data"][i]["rare"].AsByte;
                    data.unit_data[i].company_id = json["unit_data"][i]["company_id"].AsUShort;
                    data.unit_data[i].exp = json["unit_data"][i]["exp"].AsULong;
                    data.unit_data[i].limit_break_lv = json["unit_data"][i]["limit_break_lv"].AsULong;
                    data.unit_data[i].equip_pcostume_id = json["unit_data"][i]["equip_pcostume_id"].AsULong;
                    data.unit_data[i].base_hp = json["unit_data"][i]["base_hp"].AsUShort;
                    data.unit_data[i].base_atk = json["unit_data"][i]["base_atk"].AsUShort;
                    data.unit_data[i].base_def = json["unit_data"][i]["base_def"].AsUShort;
                    data.unit_data[i].base_avoid = json["unit_data"][i]["base_avoid"].AsUShort;
                    data.unit_data[i].base_luck = json["unit_data"][i]["base_luck"].AsUShort;
                    data.unit_data[i].aks = json["unit_data"][i]["aks"].AsUShort;
                    data.unit_data[i].critical = json["unit_data"][i]["critical"].AsUShort;
                    data.unit_data[i].pitem_id0 = json["unit_data"][i]["pitem_id0"].AsULong;
                    data.unit_data[i].pitem_id1 = json["unit_data"][i]["pitem_id1"].AsULong;
                    data.unit_data[i].pitem_id2 = json["unit_data"][i]["pitem_id2"].AsULong;
                    data.unit_data[i].pitem_id3 = json["unit_data"][i]["pitem_id3"].AsULong;
                    data.unit_data[i].grow_id = json["unit_data"][i]["grow_id"].AsULong;
                    data.unit_data[i].evo_id = json["unit_data"][i]["evo_id"].AsUShort;
                    data.unit_data[i].skill_id0 = json["unit_data"][i]["skill_id0"].AsUShort;
                    data.unit_data[i].skill_lv0 = json["unit_data"][i]["skill_lv0"].AsUShort;
                    data.unit_data[i].skill_id1 = json["unit_data"][i]["skill_id1"].AsUShort;
                    data.unit_data[i].skill_lv1 = json["unit_data"][i]["skill_lv1"].AsUShort;
                    data.unit_data[i].skill_id_sp = json["unit_data"][i]["skill_id_sp"].AsUShort;
                    data.unit_data[i].skill_lv_sp = json["unit_data"][i]["skill_lv_sp"].AsUShort;
                    data.unit_data[i].passive_skill_id0 = json["unit_data"][i]["passive_skill_id0"].AsUShort;
                    data.unit_data[i].passive_skill_id1 = json["unit_data"][i]["passive_skill_id1"].AsUShort;
                    data.unit_data[i].price = json["unit_data"][i]["price"].AsInt;
                }
            }

            // Grow rows carry grow_id, the same field read into each UnitData above, alongside six
            // stat values.
            data.unit_grow_table = null;
            if (json["unit_grow_table"].Count > 0) {

                data.unit_grow_table = new GlobalData.UnitGrowTable[json["unit_grow_table"].Count];

                for (int i = 0; i < data.unit_grow_table.Length; i++) {

                    data.unit_grow_table[i] = new GlobalData.UnitGrowTable();

                    data.unit_grow_table[i].grow_id = json["unit_grow_table"][i]["grow_id"].AsULong;
                    data.unit_grow_table[i].hp = json["unit_grow_table"][i]["hp"].AsUShort;
                    data.unit_grow_table[i].atk = json["unit_grow_table"][i]["atk"].AsUShort;
                    data.unit_grow_table[i].def = json["unit_grow_table"][i]["def"].AsUShort;
                    data.unit_grow_table[i].hit = json["unit_grow_table"][i]["hit"].AsUShort;
                    data.unit_grow_table[i].avoid = json["unit_grow_table"][i]["avoid"].AsUShort;
                    data.unit_grow_table[i].luck = json["unit_grow_table"][i]["luck"].AsUShort;
                }
            }

            // Items granted by the present use the GlobalData.ItemData shape, the same one
            // SendItemPurchase fills for inventory.
            data.item_data = null;
            if (json["item_data"].Count > 0) {

                data.item_data = new GlobalData.ItemData[json["item_data"].Count];

                for (int i = 0; i < data.item_data.Length; i++) {

                    data.item_data[i] = new GlobalData.ItemData();

                    // The reply keys item_name and item_detail go into name and data.
                    // SendItemPurchase repeats this mapping, so a key change must be made in both
                    // places.
                    data.item_data[i].item_id = json["item_data"][i]["item_id"].AsUShort;
                    data.item_data[i].item_type = (GlobalData.ITEM_TYPE)json["item_data"][i]["item_type"].AsByte;
                    data.item_data[i].name = (string)json["item_data"][i]["item_name"];
                    data.item_data[i].data = (string)json["item_data"][i]["item_detail"];
                    data.item_data[i].num = json["item_data"][i]["item_num"].AsUInt;
                    data.item_data[i].value = json["item_data"][i]["item_value"].AsUInt;
                    data.item_data[i].rare = json["item_data"][i]["rare"].AsByte;

                }
            }

            data.unit_evo_table = null;
            if (json["unit_evo_table"].Count > 0) {

                // Each evolution row holds parallel item_id and item_num arrays. Both start null
                // and stay null when the row lists no items, while gold is read either way.
                data.unit_evo_table = new GlobalData.UnitEvolutionTable[json["unit_evo_table"].Count];

                for (int i = 0; i < data.unit_evo_table.Length; i++) {

                    data.unit_evo_table[i] = new GlobalData.UnitEvolutionTable();

                    data.unit_evo_table[i].evo_id = json["unit_evo_table"][i]["evo_id"].AsUShort;
                    data.unit_evo_table[i].item_id = null;
                    data.unit_evo_table[i].item_num = null;
                    data.unit_evo_table[i].gold = json["unit_evo_table"][i]["gold"].AsUInt;

                    if (json["unit_evo_table"][i]["item_id"].Count > 0) {

                        // Both arrays are sized from the item_id count and item_num is read at the
                        // same index, so the server's two lists are paired by position. For
                        // example, item_id [3, 7] with item_num [1, 2] gives the pairs (3, 1) and
                        // (7, 2), and any item_num entries beyond the item_id count are not read.
                        data.unit_evo_table[i].item_id = new ushort[json["unit_evo_table"][i]["item_id"].Count];
                        data.unit_evo_table[i].item_num = new uint[json["unit_evo_table"][i]["item_id"].Count];

                        for (int j = 0; j < data.unit_evo_table[i].item_id.Length; j++) {

                            data.unit_evo_table[i].item_id[j] = json["unit_evo_table"][i]["item_id"][j].AsUShort;
                            data.unit_evo_table[i].item_num[j] = json["unit_evo_table"][i]["item_num"][j].AsUInt;

                        }

                    }

                }
            }

            data.receive_present_id = null;
            if (json["receive_present_id"].Count > 0) {

                // receive_present_id is read as ulongs, the same id type that was joined into the
                // request string.
                data.receive_present_id = new ulong[json["receive_present_id"].Count];

                for (int i = 0; i < data.receive_present_id.Length; i++) {

                    data.receive_present_id[i] = json["receive_present_id"][i].AsULong;
                }
            }

            data.skill_data = null;
            if (json["skill_data"].Count > 0){

                data.skill_data = new ActiveSkillData[json["skill_data"].Count];

                for (int i = 0; i < data.skill_data.Length; i++){
                    // Each skill entry is handed whole to the ActiveSkillData constructor, which
                    // parses its own JSON node.
                    data.skill_data[i] = new ActiveSkillData(json["skill_data"][i]);
                }
            }


            data.costume_possesion = null;
            // Only pcostume_id and costume_id come from the reply; owner is set locally on every
            // entry.
            if(json["costume_possesion"].Count > 0){

                data.costume_possesion = new GlobalData.CostumePossesionData[json["costume_possesion"].Count];

                for(int i = 0; i < data.costume_possesion.Length; i++){

                    data.costume_possesion[i] = new GlobalData.CostumePossesionData();

                    //プレゼントから来るので、ユーザの所有＝ユーザ所持品
                    data.costume_possesion[i].owner = GlobalData.CostumeOwnership.User;

                    data.costume_possesion[i].pcostume_id = json["costume_possesion"][i]["pcostume_id"].AsULong;
                    data.costume_possesion[i].costume_id = json["costume_possesion"][i]["costume_id"].AsUInt;

                }
            }

            // degree_id is a flat list of ints rather than objects, read element by element with
            // AsInt.
            data.degree_id = null;
            if(json["degree_id"].Count > 0){

                data.degree_id = new int[json["degree_id"].Count];

                for(int i = 0; i < data.degree_id.Length; i++){
                    data.degree_id[i] = json["degree_id"][i].AsInt;
                }

            }

        }

        // The group is the final value this coroutine yields, which the caller takes from Current
        // once it ends.
        yield return data;
    }

    /// <summary>
    /// プレゼント表示フラグ更新
    /// </summary>
    public static IEnumerator UpdatePresentDataShowFlg(List<ulong> presentId) {

        // Same joining as in SendPresentReceive: ids 5 and 12 become "5,12".
        String idArray = "";
        for (int i = 0; i < presentId.Count; i++)
        {

            idArray += presentId[i].ToString();

            //最後の要素でなければ、カンマを付与
            if (i + 1 < presentId.Count)
            {
                idArray += ",";
            }
        }

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // A null Current ends the method with nothing parsed and no flag changed in GlobalData.
        yield return result = FuncBase(new FuncBaseParams("type", "UpdatePresentDataShowFlg"),
                                       new FuncBaseParams("presentId", idArray));

        if (result.Current == null)
        {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        if (json != null && json.Count > 0)
        {
            // Only the ids the server returns in set_present_id are passed to
            // GlobalData.SetShowFlgPresent. An id that was sent but is missing from the reply is
            // not passed on.
            if (json["set_present_id"].Count > 0)
            {
                // The count is cached in i while j walks from 0 to i - 1. The roles of the two
                // names are swapped compared with the other loops in this file.
                for (int i = json["set_present_id"].Count, j = 0; j < i; ++j)
                {
                    GlobalData.SetShowFlgPresent(json["set_present_id"][j].AsULong);
                }
            }
        }

        // The final value is null: this command's effect is the GlobalData update, not a returned
        // object.
        yield return null;

    }

    /// <summary>
    /// プレイヤーネーム有無確認
    /// </summary>
    /// <param name="player_name"> プレイヤーネーム</param>
    public static IEnumerator DoesPlayerNameExist(string player_name) {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // The name goes to the server unchanged as the playerName parameter.
        yield return result = FuncBase(new FuncBaseParams("type", "DoesPlayerNameExist"),
                                       new FuncBaseParams("playerName", player_name));

        if(result.Current == null) {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // Defaults to false, so an empty reply object yields false. Only a non-empty reply can set
        // the value from name_exists.
        bool nameExists = false;

        if(json != null && json.Count > 0) {
            nameExists = json["name_exists"].AsBool;
        }

        // The bool is yielded boxed as the final value, so the caller must cast Current back to
        // bool.
        yield return nameExists;
    }

    /// <summary>
    /// アカウント作成
    /// </summary>
    /// <param name="player_name"> プレイヤーネーム</param>
    public static IEnumerator CreateAccount(string player_name) {

        // os is overwritten with 2 before use, so every CreateAccount request sends "2" as the os
        // parameter.
        int os = 0;

        // OS取得
        os = 2;

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        yield return result = FuncBase(new FuncBaseParams("type", "CreateAccount"),
                                       new FuncBaseParams( "playerName", player_name ),
                                       new FuncBaseParams( "os", os.ToString()));

        if (result.Current == null)
        {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // player_id stays 0 when the reply object is empty, so 0 is what the caller receives in
        // that case.
        ulong player_id = 0;

        if(json != null && json.Count > 0) {
            // The seed is written to ServerCall.AccountSeed only inside this branch, so an empty
            // reply leaves any earlier seed in place.
            player_id = json["player_id"].AsULong;

            // ID乱数保存
            ServerCall.AccountSeed = json["account_seed"].AsInt;
        }

        // player_id is yielded as a boxed ulong and must be cast back by the caller.
        yield return player_id;

    }

    /// <summary>
    /// プレイヤーネーム送信
    /// </summary>
    /// <param name="name"> プレイヤーネーム</param>
    public static IEnumerator SendPlayerName(string name) {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        yield return result = FuncBase(new FuncBaseParams("type", "SendPlayerName"),
                                       new FuncBaseParams( "playerName", name));

        // Only the null check is applied to the reply; none of its fields are read.
        if (result.Current == null)
        {
            yield break;
        }

        // A non-null reply ends with null as the final value, so the caller receives no payload
        // from this command.
        yield return null;
    }


    /// <summary>
    /// ショップデータ取得NWを呼び出す
    /// </summary>
    public static void PreloadShopData() {

        //▼すでに処理中の場合は、呼び出さない
        if (null == s_Instance || preloadGetShopDataActive) {
            return;
        }

        // The coroutine runs on the s_Instance MonoBehaviour because a static method cannot call
        // StartCoroutine itself. Without an instance the preload is skipped, and GetShopData falls
        // back to its own request.
        s_Instance.StartCoroutine(s_Instance.PreloadGetShopData());
    }

    /// <summary>
    /// ショップデータ取得NWを呼び出して結果を事前に取得しておく処理
    /// </summary>
    private IEnumerator PreloadGetShopData() {
        // The flag is raised before FuncBase is called. This lets a second PreloadShopData, or a
        // GetShopData in the same frame, see the request as running.
        preloadGetShopDataActive = true;
        // preloadedShopResult is assigned before the yield, so it already holds the in-flight
        // enumerator while the request runs. That is why GetShopData waits on the flag and not on
        // this field.
        yield return preloadedShopResult = FuncBase(new FuncBaseParams("type", "GetShopData"));

        // The flag drops only after the enumerator has been driven, which is the point from which
        // GetShopData may read its Current.
        preloadGetShopDataActive = false;
    }

    /// <summary>
    /// ショップの情報取得
    /// </summary>
    public static IEnumerator GetShopData() {

        //▼もし現在、ショップ呼び出しを実行中なら、完了するまで待ってから結果を使う
        while (preloadGetShopDataActive){
            // Waits one frame at a time until a running preload ends. A GetShopData started during
            // a preload therefore reuses that request instead of sending a second one.
            yield return null;
        }

        // The preloaded enumerator is taken and the field cleared at once. Each preload thus
        // serves at most one GetShopData, and a later call with no new preload fetches fresh data.
        IEnumerator result = preloadedShopResult;

        preloadedShopResult = null;

        if (null == result){
            // With no preload a normal request is made here. A preloaded enumerator has already
            // been run, so its Current is read directly without yielding it again.
            yield return result = FuncBase(new FuncBaseParams("type", "GetShopData"));
        }

        if (result.Current == null) {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        ShopData.ShopDataGroup data = new ShopData.ShopDataGroup();

        //正常に読み出せているか
        if (json != null && json.Count > 0) {

            // update_money is the only top-level value read before the lineup.
            data.update_money = json["update_money"].AsUInt;

            data.item = null;
            if (json["item"].Count > 0) {
                data.item = new ShopData.ShopItemData[json["item"].Count];

                for (int i = 0; i < data.item.Length; i++) {

                    data.item[i] = new ShopData.ShopItemData();

                    // Each lineup entry carries six item id and count pairs, item_id0/item_num0
                    // through item_id5/item_num5. SendItemPurchase reads the same layout from
                    // item_data.
                    data.item[i].shop_id = json["item"][i]["shop_id"].AsULong;
                    data.item[i].cost = (ShopData.SHOP_COST_TYPE_NORMAL)json["item"][i]["cost"].AsByte;
                    data.item[i].price = json["item"][i]["price"].AsUInt;
                    data.item[i].name = (string)json["item"][i]["name"];
                    data.item[i].info = (string)json["item"][i]["info"];
                    data.item[i].sale = json["item"][i]["sale"].AsBool;

                    data.item[i].item_id0 = json["item"][i]["item_id0"].AsUInt;
                    data.item[i].item_num0 = json["item"][i]["item_num0"].AsUInt;

                    data.item[i].item_id1 = json["item"][i]["item_id1"].AsUInt;
                    data.item[i].item_num1 = json["item"][i]["item_num1"].AsUInt;

                    data.item[i].item_id2 = json["item"][i]["item_id2"].AsUInt;
                    data.item[i].item_num2 = json["item"][i]["item_num2"].AsUInt;

                    data.item[i].item_id3 = json["item"][i]["item_id3"].AsUInt;
                    data.item[i].item_num3 = json["item"][i]["item_num3"].AsUInt;

                    data.item[i].item_id4 = json["item"][i]["item_id4"].AsUInt;
                    data.item[i].item_num4 = json["item"][i]["item_num4"].AsUInt;

                    data.item[i].item_id5 = json["item"][i]["item_id5"].AsUInt;
                    data.item[i].item_num5 = json["item"][i]["item_num5"].AsUInt;

                }
            }

        }

        yield return data;
    }

    /// <summary>
    /// ショップのリフレッシュデータ取得
    /// </summary>
    public static IEnumerator UpdateShopData() {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // Only the type name is sent; the reply carries balances and a new lineup.
        yield return result = FuncBase( new FuncBaseParams( "type", "UpdateShopData" ) );

        if( result.Current == null ) {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        ShopData.ShopUpdateReply data = new ShopData.ShopUpdateReply();

        if( json != null && json.Count > 0 ) {

            //ショップのリフレッシュの取得
            data.money = json["money"].AsUInt;
            // money and money_bonus are read as two separate balances.
            data.money_bonus = json["money_bonus"].AsUInt;

            data.item = null;
            if( json["item"].Count > 0 ) {

                //新規のショップラインナップの生成
                data.item = new ShopData.ShopItemData[json["item"].Count];

                for( int i = 0; i < data.item.Length; i++ ) {

                    data.item[i] = new ShopData.ShopItemData();

                    //受け取ったリスト情報の再登録
                    data.item[i].shop_id = json["item"][i]["shop_id"].AsULong;
                    data.item[i].cost = (ShopData.SHOP_COST_TYPE_NORMAL)json["item"][i]["cost"].AsByte;
                    data.item[i].price = json["item"][i]["price"].AsUInt;
                    data.item[i].name = (string)json["item"][i]["name"];
                    data.item[i].info = (string)json["item"][i]["info"];
                    // Unlike GetShopData and SendItemPurchase, only the six header fields are read
                    // here. The item_id and item_num pairs of each new entry keep the values a new
                    // ShopItemData starts with.
                    data.item[i].sale = json["item"][i]["sale"].AsBool;
                }
            }

        }

        yield return data;
    }

    /// <summary>
    /// ショップでアイテム購入した時のレシートの受け取り
    /// </summary>
    public static IEnumerator SendItemPurchase(ulong shopId) {

        // Here the reply object is created before the request, unlike the other methods, but it is
        // still yielded only after a non-null reply has been parsed.
        ShopData.ShopServerReply data = new ShopData.ShopServerReply();

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // shopId is sent as its decimal string under the key shop_id.
        yield return result = FuncBase( new FuncBaseParams( "type", "SendItemPurchase" ),
                                       new FuncBaseParams( "shop_id", shopId.ToString() ) );

        if( result.Current == null ) {
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        //正常に読み出せているか
        if( json != null && json.Count > 0 ) {

            //データの取得
            data.money = json["money"].AsUInt;
            // money, money_bonus, gold and iron all come back together in this one reply.
            data.money_bonus = json["money_bonus"].AsUInt;
            data.gold = json["gold"].AsUInt;
            data.iron = json["iron"].AsUInt;

            //ショップの再構成
            data.item_data = null;
            // item_data is the refreshed shop lineup in ShopItemData form, while item below is
            // inventory in GlobalData.ItemData form. The two sections use different key names for
            // similar fields.
            if( json["item_data"].Count > 0 ) {
                data.item_data = new ShopData.ShopItemData[json["item_data"].Count];

                for( int i = 0; i < data.item_data.Length; i++ ) {

                    data.item_data[i] = new ShopData.ShopItemData();

                    data.item_data[i].shop_id = json["item_data"][i]["shop_id"].AsULong;
                    data.item_data[i].cost = (ShopData.SHOP_COST_TYPE_NORMAL)json["item_data"][i]["cost"].AsByte;
                    data.item_data[i].price = json["item_data"][i]["price"].AsUInt;
                    data.item_data[i].name = (string)json["item_data"][i]["name"];
                    data.item_data[i].info = (string)json["item_data"][i]["info"];
                    data.item_data[i].sale = json["item_data"][i]["sale"].AsBool;

                    data.item_data[i].item_id0 = json["item_data"][i]["item_id0"].AsUInt;
                    data.item_data[i].item_num0 = json["item_data"][i]["item_num0"].AsUInt;

                    data.item_data[i].item_id1 = json["item_data"][i]["item_id1"].AsUInt;
                    data.item_data[i].item_num1 = json["item_data"][i]["item_num1"].AsUInt;

                    data.item_data[i].item_id2 = json["item_data"][i]["item_id2"].AsUInt;
                    data.item_data[i].item_num2 = json["item_data"][i]["item_num2"].AsUInt;

                    data.item_data[i].item_id3 = json["item_data"][i]["item_id3"].AsUInt;
                    data.item_data[i].item_num3 = json["item_data"][i]["item_num3"].AsUInt;

                    data.item_data[i].item_id4 = json["item_data"][i]["item_id4"].AsUInt;
                    data.item_data[i].item_num4 = json["item_data"][i]["item_num4"].AsUInt;

                    data.item_data[i].item_id5 = json["item_data"][i]["item_id5"].AsUInt;
                    data.item_data[i].item_num5 = json["item_data"][i]["item_num5"].AsUInt;

                }
            }

            //ユーザの所持品へ登録
            data.item = null;

            if( json["item"].Count > 0 ) {
                data.item = new GlobalData.ItemData[json["item"].Count];

                for( int i = 0; i < data.item.Length; i++ ) {

                    data.item[i] = new GlobalData.ItemData();

                    // This is the same ItemData key mapping as in SendPresentReceive: item_name to
                    // name, item_detail to data, item_num to num and item_value to value.
                    data.item[i].item_id = json["item"][i]["item_id"].AsUShort;
                    data.item[i].item_type = (GlobalData.ITEM_TYPE)json["item"][i]["item_type"].AsByte;
                    data.item[i].name = (string)json["item"][i]["item_name"];
                    data.item[i].data = (string)json["item"][i]["item_detail"];
                    data.item[i].num = json["item"][i]["item_num"].AsUInt;
                    data.item[i].value = json["item"][i]["item_value"].AsUInt;
                    data.item[i].rare = json["item"][i]["rare"].AsByte;
                }
            }
        }

        // Both sections end up null when the reply lists no elements for them, as in the other
        // parsers.
        yield return data;
    }


    //=================================================================================
    //装備分析
    //=================================================================================

    /// <summary>
    /// 他機画面起動時に呼ばれるアナライザー情報取得
    /// </summary>
    public static IEnumerator GetAnalyzeData(){

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // Only the type name is sent; the reply is the list of analyze slots.
        yield return result = FuncBase(new FuncBaseParams("type", "GetAnalyzeData"));

        if(result.Current == null){
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // GetAnalyzeData, SendStartAnalyze and SendFastAnalyze all yield an EquipAnalyzeGroupData
        // built from analyze_group_data with the same four fields, and SendCompleteAnalyze repeats
        // that loop. A new EquipAnalyzeData field therefore has to be read in all four places.
        EquipAnalyzeMng.EquipAnalyzeGroupData data = new EquipAnalyzeMng.EquipAnalyzeGroupData();

        if(json != null && json.Count > 0){

            data.equip_analyze_data = null;
            if(json["analyze_group_data"].Count > 0){

                // There is one entry per JSON element, in reply order. state and type are cast
                // from bytes into EquipAnalyzeMng.STATE and GlobalData.EQUIP_TYPE.
                data.equip_analyze_data = new EquipAnalyzeMng.EquipAnalyzeData[json["analyze_group_data"].Count];

                for(int i = 0; i < data.equip_analyze_data.Length; i++){

                    data.equip_analyze_data[i] = new EquipAnalyzeMng.EquipAnalyzeData();
                    data.equip_analyze_data[i].analyze_count = json["analyze_group_data"][i]["analyze_count"].AsUInt;
                    data.equip_analyze_data[i].state = (EquipAnalyzeMng.STATE)json["analyze_group_data"][i]["state"].AsByte;
                    data.equip_analyze_data[i].rare = json["analyze_group_data"][i]["rare"].AsByte;
                    data.equip_analyze_data[i].type = (GlobalData.EQUIP_TYPE)json["analyze_group_data"][i]["type"].AsByte;
                }
            }
        }

        yield return data;
    }

    /// <summary>
    ///アナライザー実行
    /// </summary>
    /// <param name="slotNo">実行スロット番号. </param>
    /// <param name="itemId">装備ID. </param>
	public static IEnumerator SendStartAnalyze(int slotNo, ushort itemId) {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // slotNo and itemId are sent as decimal strings. The reply is parsed into the
        // analyze_group_data list exactly as in GetAnalyzeData.
        yield return result = FuncBase(new FuncBaseParams("type", "SendStartAnalyze"),
                                       new FuncBaseParams("slotNo", slotNo.ToString()),
                                       new FuncBaseParams("itemId", itemId.ToString()));

        if(result.Current == null){
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        EquipAnalyzeMng.EquipAnalyzeGroupData data = new EquipAnalyzeMng.EquipAnalyzeGroupData();

        if(json != null && json.Count > 0){

            data.equip_analyze_data = null;
            if(json["analyze_group_data"].Count > 0){

                data.equip_analyze_data = new EquipAnalyzeMng.EquipAnalyzeData[json["analyze_group_data"].Count];

                for(int i = 0; i < data.equip_analyze_data.Length; i++){

                    data.equip_analyze_data[i] = new EquipAnalyzeMng.EquipAnalyzeData();
                    data.equip_analyze_data[i].analyze_count = json["analyze_group_data"][i]["analyze_count"].AsUInt;
                    data.equip_analyze_data[i].state = (EquipAnalyzeMng.STATE)json["analyze_group_data"][i]["state"].AsByte;
                    data.equip_analyze_data[i].rare = json["analyze_group_data"][i]["rare"].AsByte;
                    data.equip_analyze_data[i].type = (GlobalData.EQUIP_TYPE)json["analyze_group_data"][i]["type"].AsByte;
                }
            }
        }

        yield return data;
    }

    /// <summary>
    /// アナライザー即時完了
    /// </summary>
    /// <param name="slotNo">実行スロット番号. </param>
	public static IEnumerator SendFastAnalyze(int slotNo) {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;

        // The command name sent is EquipFastAnalyze, which differs from the method name, and only
        // slotNo is passed.
        yield return result = FuncBase(new FuncBaseParams("type", "EquipFastAnalyze"),
                                       new FuncBaseParams("slotNo", slotNo.ToString()));
        
        if(result.Current == null){
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        EquipAnalyzeMng.EquipAnalyzeGroupData data = new EquipAnalyzeMng.EquipAnalyzeGroupData();

        if(json != null && json.Count > 0){

            data.equip_analyze_data = null;
            if(json["analyze_group_data"].Count > 0){

                data.equip_analyze_data = new EquipAnalyzeMng.EquipAnalyzeData[json["analyze_group_data"].Count];

                for(int i = 0; i < data.equip_analyze_data.Length; i++){

                    data.equip_analyze_data[i] = new EquipAnalyzeMng.EquipAnalyzeData();
                    data.equip_analyze_data[i].analyze_count = json["analyze_group_data"][i]["analyze_count"].AsUInt;
                    data.equip_analyze_data[i].state = (EquipAnalyzeMng.STATE)json["analyze_group_data"][i]["state"].AsByte;
                    data.equip_analyze_data[i].rare = json["analyze_group_data"][i]["rare"].AsByte;
                    data.equip_analyze_data[i].type = (GlobalData.EQUIP_TYPE)json["analyze_group_data"][i]["type"].AsByte;
                }
            }
        }

        yield return data;
    }


    /// <summary>
    /// アナライザー完了通知
    /// </summary>
    /// <param name="slotNo">実行スロット番号. </param>
	public static IEnumerator SendCompleteAnalyze(int slotNo) {

        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // Only slotNo is sent. The reply combines the slot list with one equipment item.
        yield return result = FuncBase(new FuncBaseParams("type", "SendCompleteAnalyze"),
                                       new FuncBaseParams("slotNo", slotNo.ToString()));

        if(result.Current == null){
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // This reply type adds equip_item_data to the analyze list the other three methods return.
        EquipAnalyzeMng.CompleteAnalyzeServerReplyData data = new EquipAnalyzeMng.CompleteAnalyzeServerReplyData();

        if(json != null && json.Count > 0){

            data.equip_analyze_data = null;
            if(json["analyze_group_data"].Count > 0){

                data.equip_analyze_data = new EquipAnalyzeMng.EquipAnalyzeData[json["analyze_group_data"].Count];

                for(int i = 0; i < data.equip_analyze_data.Length; i++){

                    data.equip_analyze_data[i] = new EquipAnalyzeMng.EquipAnalyzeData();
                    data.equip_analyze_data[i].analyze_count = json["analyze_group_data"][i]["analyze_count"].AsUInt;
                    data.equip_analyze_data[i].state = (EquipAnalyzeMng.STATE)json["analyze_group_data"][i]["state"].AsByte;
                    data.equip_analyze_data[i].rare = json["analyze_group_data"][i]["rare"].AsByte;
                    data.equip_analyze_data[i].type = (GlobalData.EQUIP_TYPE)json["analyze_group_data"][i]["type"].AsByte;
                }
            }

            data.equip_item_data = null;
            // equip_item_data is a single JSON object, not an array, so Count here is its number
            // of keys. An empty object leaves the field null.
            if(json["equip_item_data"].Count > 0){

                data.equip_item_data = new GlobalData.EquipItemData();
                data.equip_item_data.pitem_id = json["equip_item_data"]["pitem_id"].AsULong;
                data.equip_item_data.type = (GlobalData.EQUIP_TYPE)json["equip_item_data"]["type"].AsByte;
                // The reply key category is stored in shape as a GlobalData.EQUIP_SHAPE, while
                // type goes to GlobalData.EQUIP_TYPE.
                data.equip_item_data.shape = (GlobalData.EQUIP_SHAPE)json["equip_item_data"]["category"].AsByte;
                data.equip_item_data.item_id = json["equip_item_data"]["item_id"].AsUShort;
                data.equip_item_data.rare = json["equip_item_data"]["rare"].AsByte;
                data.equip_item_data.lock_flg = json["equip_item_data"]["lock_flg"].AsByte;
                data.equip_item_data.name = (string)json["equip_item_data"]["name"];
                data.equip_item_data.detail = (string)json["equip_item_data"]["detail"];
                data.equip_item_data.limit_break_lv = json["equip_item_data"]["limit_break_lv"].AsUShort;
                data.equip_item_data.status = json["equip_item_data"]["status"].AsUShort;
                data.equip_item_data.bonus_id = json["equip_item_data"]["bonus_id"].AsUShort;
                data.equip_item_data.bonus0 = json["equip_item_data"]["bonus0"].AsByte;
                data.equip_item_data.bonus1 = json["equip_item_data"]["bonus1"].AsByte;
                data.equip_item_data.bonus2 = json["equip_item_data"]["bonus2"].AsByte;
                // price is read as a ushort here, while the unit price in SendPresentReceive is
                // read as an int.
                data.equip_item_data.price = json["equip_item_data"]["price"].AsUShort;
            }
        }

        yield return data;
    }


    //=================================================================================
    //ユニット装備
    //=================================================================================

    /// <summary>
    /// ユニット装備情報更新
    /// </summary>
    /// <param name="pcardId">カードのインスタンスID. </param>
    /// <param name="pitemId0">ユニットに装着している装備のインスタンスID. </param>
    /// <param name="pitemId1">ユニットに装着している装備のインスタンスID. </param>
    /// <param name="pitemId2">ユニットに装着している装備のインスタンスID. </param>
    /// <param name="pitemId3">ユニットに装着している装備のインスタンスID. </param>
    public static IEnumerator UnitEquip(ulong pcardId, ulong pitemId0, ulong pitemId1, ulong pitemId2, ulong pitemId3 ){
        //IENToReturnが抜けるのを防止
        IEnumerator result = null;
        // All four item instance ids are sent on every call, each as a decimal string, together
        // with the card instance id.
        yield return result = FuncBase(new FuncBaseParams("type", "UnitEquip"),
                                       new FuncBaseParams("pcardId", pcardId.ToString()),
                                       new FuncBaseParams("pitemId0", pitemId0.ToString()),
                                       new FuncBaseParams("pitemId1", pitemId1.ToString()),
                                       new FuncBaseParams("pitemId2", pitemId2.ToString()),
                                       new FuncBaseParams("pitemId3", pitemId3.ToString()));

        // Nothing is parsed or yielded after a non-null reply, so this command gives the caller no
        // payload.
        if(result.Current == null){
            yield break;
        }
    }

    //=================================================================================
    //錬成
    //=================================================================================

    /// <summary>
    /// 錬成
    /// </summary>
    /// <param name="gold">装備錬成で消費する金貨</param>
    /// <param name="pitemId">錬成する装備のID</param>
    /// <param name="lv">強化前Lv</param>
    /// <param name="materialId">素材のID</param>
    public static IEnumerator SendEquipDrilling(uint gold, ulong pitemId, ushort lv, ulong materialId){

        // FuncBase is assigned first and yielded on the next line. This works the same as the
        // combined assignment-and-yield used elsewhere.
        IEnumerator result = FuncBase(new FuncBaseParams("type", "EquipDrilling"),
                                        new FuncBaseParams("gold", gold.ToString()),
                                        new FuncBaseParams("pitemId", pitemId.ToString()),
                                        new FuncBaseParams("lv", lv.ToString()),
                                        new FuncBaseParams("materialId", materialId.ToString()));

        yield return result;

        if(result.Current == null){
            yield break;
        }

        JSONNode json = (JSONNode)result.Current;

        // The reply object is built only after the null check, so a failed request yields no
        // DrillingServerReply.
        EquipDrillingMng.DrillingServerReply data = new EquipDrillingMng.DrillingServerReply();

        //正常に読み出せているか
        if(json != null && json.Count > 0){
            // success and the three bonus bytes make up the whole reply. The bonuses are read
            // whatever success holds.
            data.success = json["success"].AsBool;
            data.bonus0 = json["bonus0"].AsByte;
            data.bonus1 = json["bonus1"].AsByte;
            data.bonus2 = json["bonus2"].AsByte;
        }

        // The drilling result is the final value yielded, taken from Current by the caller.
        yield return data;
    }
}
