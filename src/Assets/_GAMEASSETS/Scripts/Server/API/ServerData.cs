/*
 * Each coroutine here sends one request through FuncBase with a "type" parameter naming the
 * operation, runs that enumerator as a nested Unity coroutine, then reads the parsed JSONNode left
 * in its Current. The JSON is mapped into ExercisesData or HELP structures, which the coroutine
 * yields as its last Current, so a caller must run it to the end and read Current. Along the way
 * several methods also push side data into GlobalData: equipment, costumes owned by PVPEnemy,
 * other units and unit icon sprites. Help categories can be fetched ahead of time by
 * PreloadHelpData, and GetHelpCategoryData waits for that preload to finish and uses its result
 * once. A standalone helper encrypts a string with AES-128-CBC and returns Base64.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public partial class ServerData : MonoBehaviour
{
	#region exersices

	/// <summary>
	/// Fetches the player's exercise state: BP totals, win, lose and cv counts, stamina, battle
	/// type, rank order, the reward tables and rank tables, and ranker entries. It yields an
	/// ExercisesDataGroup. A response held in preloadedExercisesResult is used in place of a new
	/// request when one is present.
	/// </summary>
	public static IEnumerator GetExercisesData()
	{
		// Waits frame by frame while the preload flag is set, so that a stored enumerator has
		// finished before its Current is read below.
		while (preloadGetExercisesDataActive) {
			yield return null;
		}

		// A stored result is taken and the field is cleared at once, so each preloaded response is
		// used by only one call and later calls send a fresh request.
		var result = preloadedExercisesResult;
		preloadedExercisesResult = null;
		// With no stored result, the request is sent here and run as a nested coroutine before
		// execution continues.
		if (result == null) {
			yield return result = FuncBase(
				new FuncBaseParams("type", "GetExercisesData")
			);
		}

		// A null Current ends the coroutine without yielding an ExercisesDataGroup.
		if (result.Current == null) yield break;
        var node = (JSONNode)result.Current;
        var data = new ExercisesData.ExercisesDataGroup();
        // The group is yielded only from inside this branch, so a null or empty node leaves the
        // caller without one.
        if (node != null && node.Count > 0)
        {
            // The byte is cast straight to the enum with no range check, so an unknown status code
            // gives an enum value outside the named members.
            data.server_status = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            // Every field below is filled only when the server reports Available; for any other
            // status the group carries just server_status and its defaults.
            if (data.server_status == ExercisesData.ServerStatuses.Available)
            {
                data.bp = node["bp"].AsULong;
                data.bp_max = node["bp_max"].AsULong;
                data.bp_max_prev_week = node["bp_max_prev_week"].AsULong;
                data.bp_max_after_reset = node["bp_max_after_reset"].AsULong;
                data.exercises_rank_reward_id = node["exercises_rank_reward_id"].AsUInt;
                data.win_count = node["win_count"].AsULong;
                data.lose_count = node["lose_count"].AsULong;
                data.cv_count = node["cv_count"].AsULong;
                data.stamina = node["stamina"].AsUShort;

                // DateTime.Parse reads the server string using the current culture and throws
                // FormatException if the text cannot be parsed.
                if (string.IsNullOrEmpty((string)node["stamina_time"])) //まだ値が入っていないとき
                    data.stamina_time = DateTime.Now;
                else
                    data.stamina_time = DateTime.Parse((string)node["stamina_time"]);

                data.battle_type = (Battle.Script.Maps.BATTLEFIELD)node["battle_type"].AsByte;

                // The arrays start as null and stay null when the matching JSON array is empty or
                // missing, so readers of the group must check for null rather than for zero
                // length.
                data.total_bp_reward_data = null;
                data.weekly_bp_reward_data = null;
                data.ranker_reward_data = null;

                data.order = node["order"].AsInt;
                data.ranker_data = null;
                data.rank_data = null;

                if (node["total_bp_reward_data"].Count > 0)
                {
                    // The array length comes from the JSON array count, and each element is built
                    // fresh, so index i in the array matches index i in the response.
                    data.total_bp_reward_data = new ExercisesData.TotalBPRewardData[node["total_bp_reward_data"].Count];
                    for (var i = 0; i < data.total_bp_reward_data.Length; i++)
                    {
                        data.total_bp_reward_data[i] = new ExercisesData.TotalBPRewardData();
                        // The JSON key "id" is stored in the reward_id field.
                        data.total_bp_reward_data[i].reward_id = node["total_bp_reward_data"][i]["id"].AsUShort;
                        data.total_bp_reward_data[i].bp = node["total_bp_reward_data"][i]["bp"].AsULong;
                        data.total_bp_reward_data[i].money = node["total_bp_reward_data"][i]["money"].AsUInt;
                        data.total_bp_reward_data[i].core = node["total_bp_reward_data"][i]["core"].AsUInt;
                    }
                }

                if (node["weekly_bp_reward_data"].Count > 0)
                {
                    data.weekly_bp_reward_data = new ExercisesData.WeeklyBPRewardData[node["weekly_bp_reward_data"].Count];
                    for (var i = 0; i < data.weekly_bp_reward_data.Length; i++)
                    {
                        data.weekly_bp_reward_data[i] = new ExercisesData.WeeklyBPRewardData();
                        data.weekly_bp_reward_data[i].id = node["weekly_bp_reward_data"][i]["id"].AsUShort;
                        data.weekly_bp_reward_data[i].bp = node["weekly_bp_reward_data"][i]["bp"].AsULong;
                        data.weekly_bp_reward_data[i].bp_limit = node["weekly_bp_reward_data"][i]["bp_limit"].AsULong;
                        data.weekly_bp_reward_data[i].money = node["weekly_bp_reward_data"][i]["money"].AsUInt;
                        data.weekly_bp_reward_data[i].core = node["weekly_bp_reward_data"][i]["core"].AsUInt;
                    }
                }

                if (node["ranker_reward_data"].Count > 0)
                {
                    data.ranker_reward_data = new ExercisesData.RankerRewardData[node["ranker_reward_data"].Count];
                    for (var i = 0; i < data.ranker_reward_data.Length; i++)
                    {
                        data.ranker_reward_data[i] = new ExercisesData.RankerRewardData();
                        data.ranker_reward_data[i].id = node["ranker_reward_data"][i]["id"].AsUShort;
                        data.ranker_reward_data[i].rank = node["ranker_reward_data"][i]["rank"].AsUInt;
                        data.ranker_reward_data[i].rank_border = node["ranker_reward_data"][i]["rank_border"].AsUInt;
                        data.ranker_reward_data[i].item_id0 = node["ranker_reward_data"][i]["item_id0"].AsUShort;
                        data.ranker_reward_data[i].item_num0 = node["ranker_reward_data"][i]["item_num0"].AsUShort;
                        data.ranker_reward_data[i].item_id1 = node["ranker_reward_data"][i]["item_id1"].AsUShort;
                        data.ranker_reward_data[i].item_num1 = node["ranker_reward_data"][i]["item_num1"].AsUShort;
                        data.ranker_reward_data[i].degree_id = node["ranker_reward_data"][i]["degree_id"].AsUInt;
                        // The JSONNode converts implicitly to string, so the value is assigned
                        // with no As conversion.
                        data.ranker_reward_data[i].degree_name = node["ranker_reward_data"][i]["degree_name"];
                    }
                }

                if (node["rank_data"].Count > 0)
                {
                    data.rank_data = new ExercisesData.ExercisesRankData[node["rank_data"].Count];
                    for (var i = 0; i < data.rank_data.Length; i++)
                    {
                        data.rank_data[i] = new ExercisesData.ExercisesRankData();
                        data.rank_data[i].rank_id = node["rank_data"][i]["rank_id"].AsUShort;
                        data.rank_data[i].name = node["rank_data"][i]["name"];
                        data.rank_data[i].bp = node["rank_data"][i]["bp"].AsULong;
                        data.rank_data[i].bp_limit = node["rank_data"][i]["bp_limit"].AsULong;
                        data.rank_data[i].class_id = node["rank_data"][i]["class_id"].AsInt;
                    }
                }

                if (node["ranker_data"].Count > 0)
                {
                    data.ranker_data = new ExercisesData.ExercisesRankerData[node["ranker_data"].Count];
                    for (var i = 0; i < data.ranker_data.Length; i++)
                    {
                        // Each ranker entry is parsed from its own JSON node by the
                        // ExercisesRankerData constructor.
                        data.ranker_data[i] = new ExercisesData.ExercisesRankerData(node["ranker_data"][i]);
                    }
                }

                //装備情報の更新（ビルド）
                {
                    // Ranker equipment is not stored in the returned group; each entry goes into
                    // GlobalData through UpdateOtherEquipData so it can be looked up later by
                    // pitem_id.
                    var rankerEquipDataCount = node["ranker_equip_data"].Count;
                    if (rankerEquipDataCount > 0)
                    {
                        JSONNode e;

                        for (var i = 0; i < rankerEquipDataCount; i++)
                        {
                            e = node["ranker_equip_data"][i];

                            GlobalData.UpdateOtherEquipData(
                                new GlobalData.EquipItemData
                                {
                                    pitem_id = e["pitem_id"].AsULong,
                                    type = (GlobalData.EQUIP_TYPE)e["type"].AsByte,
                                    shape = (GlobalData.EQUIP_SHAPE)e["shape"].AsByte,
                                    item_id = e["item_id"].AsUShort,
                                    rare = e["rare"].AsByte,
                                    lock_flg = e["lock_flg"].AsByte,
                                    name = e["name"],
                                    detail = e["detail"],
                                    limit_break_lv = e["limit_break_lv"].AsUShort,
                                    status = e["status"].AsInt,
                                    bonus_id = e["bonus_id"].AsUShort,
                                    bonus0 = e["bonus0"].AsByte,
                                    bonus1 = e["bonus1"].AsByte,
                                    bonus2 = e["bonus2"].AsByte,
                                    price = e["price"].AsUShort,
                                }
                            );
                        }
                    }
                }

                //コスチューム所持情報（ビルド）
                {
                    // Costumes listed in the response are registered globally with PVPEnemy
                    // ownership; nothing about them is added to the returned group.
                    var costumePossesionCount = node["costume_possesion"].Count;
                    if (costumePossesionCount > 0)
                    {
                        JSONNode costumeNode;
                        for (var i = 0; i < costumePossesionCount; i++)
                        {
                            costumeNode = node["costume_possesion"][i];

                            GlobalData.AddCostume(new GlobalData.CostumePossesionData
                            {
                                owner = GlobalData.CostumeOwnership.PVPEnemy,
                                pcostume_id = costumeNode["pcostume_id"].AsULong,
                                costume_id = costumeNode["costume_id"].AsUInt,
                            });
                        }
                    }
                }
            }

            // This yield is the coroutine's final Current, and it is the value the caller reads.
            yield return data;
        }
    }

    /// <summary>
    /// Asks the server to run the team score calculation, with the result ignored; the loading
    /// dialog is shown for the whole request.
    /// </summary>
    public static IEnumerator Debug_ManuallyCalculateTeamScores()
    {
		IEnumerator result = FuncBase
        (
            new FuncBaseParams("type", "Debug_ManuallyCalculateTeamScores")
        );

        // LoadStart comes before the request runs and LoadEnd after it completes, so the dialog
        // covers the full wait.
        LoadWaitDlgManager.LoadStart(true, 0.5f);
		yield return result;
        LoadWaitDlgManager.LoadEnd();
	}

    /// <summary>
    /// Fetches the ranking list of exercise users. Its final Current is either an
    /// ExercisesRankerData array or a ServerStatuses value, so callers must check the type of
    /// Current.
    /// </summary>
    public static IEnumerator GetExercisesUserRanking()
    {
        var result = FuncBase
        (
            new FuncBaseParams("type", "GetExercisesUserRanking")
        );

        yield return result;
        // A null Current ends the coroutine with neither an array nor a status.
        if (result.Current == null) yield break;
        var node = (JSONNode)result.Current;

        ExercisesData.ExercisesRankerData[] data = null;
        // Starts as Available so that an empty or null node still yields a status.
        var serverStatus = ExercisesData.ServerStatuses.Available;

        if (node != null && node.Count > 0)
        {
            serverStatus = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            // Rankers, equipment and costumes are read only for the Available status.
            if (serverStatus == ExercisesData.ServerStatuses.Available)
            {
                var rankerData = node["ranker_data"];
                if (rankerData.Count > 0)
                {
                    data = new ExercisesData.ExercisesRankerData[rankerData.Count];
                    for (var i = 0; i < data.Length; i++)
                    {
                        // The same ranker_data node as rankerData, indexed per entry and parsed by
                        // the constructor.
                        data[i] = new ExercisesData.ExercisesRankerData(node["ranker_data"][i]);
                    }
                }

                //装備情報の更新（ビルド）
                var rankerEquipDataCount = node["ranker_equip_data"].Count;
                // Equipment of the listed rankers is pushed into GlobalData rather than returned.
                if (rankerEquipDataCount > 0)
                {
                    JSONNode e;

                    for (var i = 0; i < rankerEquipDataCount; i++)
                    {
                        e = node["ranker_equip_data"][i];

                        GlobalData.UpdateOtherEquipData(
                            new GlobalData.EquipItemData
                            {
                                pitem_id = e["pitem_id"].AsULong,
                                type = (GlobalData.EQUIP_TYPE)e["type"].AsByte,
                                shape = (GlobalData.EQUIP_SHAPE)e["shape"].AsByte,
                                item_id = e["item_id"].AsUShort,
                                rare = e["rare"].AsByte,
                                lock_flg = e["lock_flg"].AsByte,
                                name = e["name"],
                                detail = e["detail"],
                                limit_break_lv = e["limit_break_lv"].AsUShort,
                                status = e["status"].AsInt,
                                bonus_id = e["bonus_id"].AsUShort,
                                bonus0 = e["bonus0"].AsByte,
                                bonus1 = e["bonus1"].AsByte,
                                bonus2 = e["bonus2"].AsByte,
                                price = e["price"].AsUShort,
                            }
                        );
                    }
                }

                //コスチューム所持情報（ビルド）
                var costumePossesionCount = node["costume_possesion"].Count;
                // Records whether any costume was registered, so the sprite load further down runs
                // at most once per call rather than once per costume.
                var costumeAdded = false;
                if (costumePossesionCount > 0)
                {
                    JSONNode costumeNode;
                    for (var i = 0; i < costumePossesionCount; i++)
                    {
                        costumeNode = node["costume_possesion"][i];

                        var pcostume_id = costumeNode["pcostume_id"].AsULong;
                        var costume_id = costumeNode["costume_id"].AsUInt;

                        GlobalData.AddCostume(new GlobalData.CostumePossesionData
                        {
                            owner = GlobalData.CostumeOwnership.PVPEnemy,
                            pcostume_id = pcostume_id,
                            costume_id = costume_id,
                        });

                        // Each costume's icon is requested here; the sprites are then loaded
                        // together in one step after the loop.
                        GlobalData.ForceLoadUnitIconSprite(pcostume_id, costume_id);

                        costumeAdded = true;
                    }
                }
                if (costumeAdded)
                {
                    // Runs as a nested coroutine, so the result below is yielded only after the
                    // icon sprites have loaded.
                    yield return GlobalData.LoadOnlyUnitIconSprite();
                }
            }
            else
            {
                // A non-Available status forces data to null, so the status is what gets yielded.
                data = null;
            }
        }

        // The yield type depends on data: with status Available and three ranker entries the array
        // is yielded, but with Available and an empty ranker_data, data stays null and Available
        // itself is yielded.
        if (data == null)
        {
            yield return serverStatus;
        }
        else
        {
            yield return data;
        }
    }

    /// <summary>
    /// Fetches the ranker list through the GetExercisesRanker request. Parsing, global updates and
    /// the choice between yielding an array or a status work as in GetExercisesUserRanking.
    /// </summary>
    public static IEnumerator GetExercisesRanker()
    {
        var result = FuncBase
        (
            new FuncBaseParams("type", "GetExercisesRanker")
        );

        yield return result;
        if (result.Current == null) yield break;
        var node = (JSONNode)result.Current;

        ExercisesData.ExercisesRankerData[] data = null;
		// Default status used when the node is null or empty.
		ExercisesData.ServerStatuses serverStatus = ExercisesData.ServerStatuses.Available;

        if (node != null && node.Count > 0)
        {
            serverStatus = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            // Only the Available status fills data and the global stores.
            if (serverStatus == ExercisesData.ServerStatuses.Available)
            {
                var rankerData = node["ranker_data"];
                if (rankerData.Count > 0)
                {
                    data = new ExercisesData.ExercisesRankerData[rankerData.Count];
                    for (var i = 0; i < data.Length; i++)
                    {
                        data[i] = new ExercisesData.ExercisesRankerData(node["ranker_data"][i]);
                    }
                }

                //装備情報の更新（ビルド）
                var rankerEquipDataCount = node["ranker_equip_data"].Count;
                // Ranker equipment goes into GlobalData so it can be looked up by pitem_id.
                if (rankerEquipDataCount > 0)
                {
                    JSONNode e;

                    for (var i = 0; i < rankerEquipDataCount; i++)
                    {
                        e = node["ranker_equip_data"][i];

                        GlobalData.UpdateOtherEquipData(
                            new GlobalData.EquipItemData
                            {
                                pitem_id = e["pitem_id"].AsULong,
                                type = (GlobalData.EQUIP_TYPE)e["type"].AsByte,
                                shape = (GlobalData.EQUIP_SHAPE)e["shape"].AsByte,
                                item_id = e["item_id"].AsUShort,
                                rare = e["rare"].AsByte,
                                lock_flg = e["lock_flg"].AsByte,
                                name = e["name"],
                                detail = e["detail"],
                                limit_break_lv = e["limit_break_lv"].AsUShort,
                                status = e["status"].AsInt,
                                bonus_id = e["bonus_id"].AsUShort,
                                bonus0 = e["bonus0"].AsByte,
                                bonus1 = e["bonus1"].AsByte,
                                bonus2 = e["bonus2"].AsByte,
                                price = e["price"].AsUShort,
                            }
                        );
                    }
                }

                
                //コスチューム所持情報（ビルド）
                var costumePossesionCount = node["costume_possesion"].Count;
                // Ensures the shared sprite load below runs only when at least one costume was
                // added.
                var costumeAdded = false;
                if (costumePossesionCount > 0)
                {
                    JSONNode costumeNode;
                    for (var i = 0; i < costumePossesionCount; i++)
                    {
                        costumeNode = node["costume_possesion"][i];

                        var pcostume_id = costumeNode["pcostume_id"].AsULong;
                        var costume_id = costumeNode["costume_id"].AsUInt;

                        GlobalData.AddCostume(new GlobalData.CostumePossesionData
                        {
                            owner = GlobalData.CostumeOwnership.PVPEnemy,
                            pcostume_id = pcostume_id,
                            costume_id = costume_id,
                        });

                        // Queues this costume's icon sprite; the loading itself is awaited once
                        // after the loop.
                        GlobalData.ForceLoadUnitIconSprite(pcostume_id, costume_id);

                        costumeAdded = true;
                    }
                }
                if (costumeAdded)
                {
                    // The coroutine waits for the sprites to load before it yields its result.
                    yield return GlobalData.LoadOnlyUnitIconSprite();
                }
            }
            else
            {
                // Forces the status branch at the end for any non-Available status.
                data = null;
            }
        }

        if (data == null)
        {
            // A ServerStatuses value is yielded when no ranker array was built, including
            // Available with an empty list.
            yield return serverStatus;
        }
        else
        {
            yield return data;
        }
    }

    /// <summary>
    /// Fetches the list of candidate opponents, including each one's formation, and yields an
    /// ExercisesEnemyData. ForceChange asks the server to change the enemy list.
    /// </summary>
    public static IEnumerator GetExercisesEnemy(bool ForceChange)
    {
		IEnumerator result = null;
		// The flag is sent as the string "1" for true and "0" for false.
		yield return result = FuncBase(
			new FuncBaseParams("type", "GetExercisesEnemy"),
			new FuncBaseParams("ForceChange", ForceChange? "1" : "0")
		);

		// A null Current ends the coroutine without yielding ExercisesEnemyData.
		if (result.Current == null) yield break;
        var node = (JSONNode)result.Current;

        var data = new ExercisesData.ExercisesEnemyData();
        if (node != null && node.Count > 0)
        {
            // Status and remaining change time are read for any status; unlike GetExercisesData,
            // nothing below is gated on Available.
            data.server_status = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            data.enemy_change_remaining_time = node["enemy_change_remaining_time"].AsFloat;

            var enemyDataCount = node["enemy_data"].Count;

            if (enemyDataCount > 0)
            {
                data.enemy_data = new ExercisesData.ExercisesPlayerData[enemyDataCount];
                // enemy_updated is read only when at least one enemy is present and otherwise
                // keeps its default.
                data.enemy_updated = node["enemy_updated"].AsInt;

                JSONNode enemyNode = null;
                JSONNode unitNode = null;
                int unitNodeCount = 0;

                for (var i = 0; i < data.enemy_data.Length; i++)
                {
                    enemyNode = node["enemy_data"][i];

                    // formation and form_index start as null and stay null for an enemy whose
                    // formation array is empty.
                    data.enemy_data[i] = new ExercisesData.ExercisesPlayerData
                    {
                        id = enemyNode["id"].AsULong,
                        name = enemyNode["name"],
                        degree_id = enemyNode["degree_id"].AsUInt,
                        exp = enemyNode["exp"].AsULong,
                        bp = enemyNode["bp"].AsULong,
                        formation = null,
                        form_index = null,
                    };

                    unitNodeCount = enemyNode["formation"].Count;

                    if (unitNodeCount > 0)
                    {
                        data.enemy_data[i].formation = new GlobalData.UnitData[unitNodeCount];
                        // form_index takes its own JSON count but is indexed by the formation
                        // loop, so the response must hold at least as many form_index entries as
                        // formation entries.
                        data.enemy_data[i].form_index = new ushort[enemyNode["form_index"].Count];

                        for (var j = 0; j < data.enemy_data[i].formation.Length; j++)
                        {
                            data.enemy_data[i].form_index[j] = enemyNode["form_index"][j].AsUShort;
                            // The formation node of the current enemy; unit j is read from it by
                            // index.
                            unitNode = enemyNode["formation"];
                            data.enemy_data[i].formation[j] = new GlobalData.UnitData
                            {
                                stand_img = unitNode[j]["stand_img"],
                                terrain = (Battle.Script.Units.TERRAIN)unitNode[j]["terrain"].AsByte,
                                weapon = (Battle.Script.Units.WEAPON_KIND)unitNode[j]["weapon"].AsByte,
                                attack_kind = (Battle.Script.Units.ATTACK)unitNode[j]["attack_kind"].AsByte,
                                attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)unitNode[j]["attack_effect"].AsUShort,
                                range_type = (Battle.Script.Units.RANGE_TYPE)unitNode[j]["range_type"].AsByte,
                                otome_flg = unitNode[j]["otome_flg"].AsByte,
                                lock_flg = unitNode[j]["lock_flg"].AsByte,
                                pcard_id = unitNode[j]["pcard_id"].AsULong,
                                card_id = unitNode[j]["card_id"].AsUInt,
                                ori_card_id = unitNode[j]["ori_card_id"].AsUInt,
                                rare = unitNode[j]["rare"].AsByte,
                                company_id = unitNode[j]["company_id"].AsUShort,
                                name = unitNode[j]["name"],
                                exp = unitNode[j]["exp"].AsULong,
                                limit_break_lv = unitNode[j]["limit_break_lv"].AsULong,                    
                                base_hp = unitNode[j]["base_hp"].AsUShort,
                                base_atk = unitNode[j]["base_atk"].AsUShort,
                                base_def = unitNode[j]["base_def"].AsUShort,
                                base_avoid = unitNode[j]["base_avoid"].AsUShort,
                                base_luck = unitNode[j]["base_luck"].AsUShort,
                                aks = unitNode[j]["aks"].AsUShort,
                                critical = unitNode[j]["critical"].AsUShort,
                                pitem_id0 = unitNode[j]["pitem_id0"].AsULong,
                                pitem_id1 = unitNode[j]["pitem_id1"].AsULong,
                                pitem_id2 = unitNode[j]["pitem_id2"].AsULong,
                                pitem_id3 = unitNode[j]["pitem_id3"].AsULong,
                                grow_id = unitNode[j]["grow_id"].AsULong,
                                evo_id = unitNode[j]["evo_id"].AsUShort,
                                skill_id0 = unitNode[j]["skill_id0"].AsUShort,
                                skill_lv0 = unitNode[j]["skill_lv0"].AsUShort,
                                skill_id1 = unitNode[j]["skill_id1"].AsUShort,
                                skill_lv1 = unitNode[j]["skill_lv1"].AsUShort,
                                skill_id_sp = unitNode[j]["skill_id_sp"].AsUShort,
                                skill_lv_sp = unitNode[j]["skill_lv_sp"].AsUShort,
                                passive_skill_id0 = unitNode[j]["passive_skill_id0"].AsUShort,
                                passive_skill_id1 = unitNode[j]["passive_skill_id1"].AsUShort,
                                equip_pcostume_id = unitNode[j]["equip_pcostume_id"].AsULong,
                            };

                            // Each enemy unit's pcard_id is registered in GlobalData as another
                            // player's unit.
                            GlobalData.UnitData.SetOtherUnit(data.enemy_data[i].formation[j].pcard_id);
                        }
                    }
                }
            }

            
            //装備情報の更新（ビルド）
            {
                // Enemy equipment is stored in GlobalData even when enemy_data is empty or the
                // status is not Available.
                var enemyEquipDataCount = node["enemy_equip_data"].Count;
                if (enemyEquipDataCount > 0)
                {
                    JSONNode e;

                    for (var i = 0; i < enemyEquipDataCount; i++)
                    {
                        e = node["enemy_equip_data"][i];

                        GlobalData.UpdateOtherEquipData(
                            new GlobalData.EquipItemData
                            {
                                pitem_id = e["pitem_id"].AsULong,
                                type = (GlobalData.EQUIP_TYPE)e["type"].AsByte,
                                shape = (GlobalData.EQUIP_SHAPE)e["shape"].AsByte,
                                item_id = e["item_id"].AsUShort,
                                rare = e["rare"].AsByte,
                                lock_flg = e["lock_flg"].AsByte,
                                name = e["name"],
                                detail = e["detail"],
                                limit_break_lv = e["limit_break_lv"].AsUShort,
                                status = e["status"].AsInt,
                                bonus_id = e["bonus_id"].AsUShort,
                                bonus0 = e["bonus0"].AsByte,
                                bonus1 = e["bonus1"].AsByte,
                                bonus2 = e["bonus2"].AsByte,
                                price = e["price"].AsUShort,
                            }
                        );
                    }
                }
            }

            
            //コスチューム所持情報（ビルド）
            {
                // Enemy costumes are registered with PVPEnemy ownership; unlike the ranking
                // methods, no icon sprites are loaded here.
                var costumePossesionCount = node["costume_possesion"].Count;
                if (costumePossesionCount > 0)
                {
                    JSONNode costumeNode;
                    for (var i = 0; i < costumePossesionCount; i++)
                    {
                        costumeNode = node["costume_possesion"][i];

                        GlobalData.AddCostume(new GlobalData.CostumePossesionData
                        {
                            owner = GlobalData.CostumeOwnership.PVPEnemy,
                            pcostume_id = costumeNode["pcostume_id"].AsULong,
                            costume_id = costumeNode["costume_id"].AsUInt,
                        });
                    }
                }
            }


            //グロウスキルの情報（ビルド）
            {
                var growTableCount = node["grow_table"].Count;
                if (growTableCount > 0)
                {
                    // grow_table entries are kept in the returned data, unlike equipment and
                    // costumes, which go only to GlobalData.
                    data.grow_table = new GlobalData.UnitGrowTable[growTableCount];
                    
                    JSONNode growTableNode = null;
                    for (var i = 0; i < data.grow_table.Length; i++)
                    {
                        growTableNode = node["grow_table"][i];

                        data.grow_table[i] = new GlobalData.UnitGrowTable
                        {
                            grow_id = growTableNode["grow_id"].AsULong,
                            hp = growTableNode["hp"].AsUShort,
                            atk = growTableNode["atk"].AsUShort,
                            def = growTableNode["def"].AsUShort,
                            hit = growTableNode["hit"].AsUShort,
                            avoid = growTableNode["avoid"].AsUShort,
                            luck = growTableNode["luck"].AsUShort,
                        };
                    }
                }
            }
        }

        // Also reached when the node is null or empty, in which case the data holds only its
        // defaults.
        yield return data;
    }

    /// <summary>
    /// Pays money to restore exercise stamina for the current playerId. It updates the user's money
    /// and money bonus in GlobalData and yields the server status.
    /// </summary>
    public static IEnumerator SendExercisesStaminaHealMoney()
    {
		IEnumerator result = null;
		yield return result = FuncBase(
			new FuncBaseParams("type", "SendExercisesStaminaHealMoney"),
			new FuncBaseParams("userId", GlobalData.playerId.ToString())
		);

		// A null Current ends the coroutine without a status.
		if (result.Current == null) yield break;

        var node = (JSONNode)result.Current;
        // Available is yielded when the node is null or empty, even though nothing was updated.
        var serverResult = ExercisesData.ServerStatuses.Available;

        if (node != null && node.Count > 0)
        {
            serverResult = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            // Balances are updated only when the purchase is reported Available; any other status
            // leaves GlobalData unchanged.
            if (serverResult == ExercisesData.ServerStatuses.Available)
            {
                GlobalData.UpdateUserMoney(node["money"].AsUInt);
                GlobalData.UpdateUserMoneyBonus(node["money_bonus"].AsUInt);
            }
        }

        // The caller reads this status to know whether the payment took effect.
        yield return serverResult;
    }

    /// <summary>
    /// Pays money to refresh the exercise enemy list for the current playerId. It updates money and
    /// money bonus on Available and yields the status, as the stamina purchase does.
    /// </summary>
    public static IEnumerator SendExercisesEnemyUpdateMoney()
    {
		IEnumerator result = null;
		yield return result = FuncBase(
			new FuncBaseParams("type", "SendExercisesEnemyUpdateMoney"),
			new FuncBaseParams("userId", GlobalData.playerId.ToString())
		);

		if (result.Current == null) yield break;

        var node = (JSONNode)result.Current;
        var serverResult = ExercisesData.ServerStatuses.Available;

        if (node != null && node.Count > 0)
        {
            serverResult = (ExercisesData.ServerStatuses)node["server_status"].AsByte;
            if (serverResult == ExercisesData.ServerStatuses.Available)
            {
                GlobalData.UpdateUserMoney(node["money"].AsUInt);
                GlobalData.UpdateUserMoneyBonus(node["money_bonus"].AsUInt);
            }
        }
        // Defaults to Available when the node is null or empty.
        yield return serverResult;
    }
    #endregion

    #region HELP
    /// <summary>
    /// Starts the help category request early so that a later GetHelpCategoryData can use its
    /// result. It does nothing when no instance exists or a preload is already running, which
    /// prevents two requests from overlapping.
    /// </summary>
    public static void PreloadHelpData() {
		if (s_Instance == null || preloadGetHelpDataActive) {
			return;
		}

		// A static method cannot start a coroutine itself, so the coroutine is started on the
		// s_Instance MonoBehaviour.
		s_Instance.StartCoroutine(s_Instance.PreloadGetHelpData());
	}

	private IEnumerator PreloadGetHelpData() {
		// The flag is set before the request so that GetHelpCategoryData waits instead of reading
		// an unfinished enumerator.
		preloadGetHelpDataActive = true;
		// The enumerator is stored in preloadedHelpResult before it runs, so its Current already
		// holds the response when the flag clears.
		yield return preloadedHelpResult = FuncBase(
			new FuncBaseParams("type", "GetHelpCategoryData")
		);
		// Cleared only after the nested request completes, and this releases any waiting
		// GetHelpCategoryData.
		preloadGetHelpDataActive = false;
	}

	/// <summary>
	/// Yields a CategoryData array holding category ids and names, or null when the response is
	/// empty. It uses a finished preload when one exists and otherwise sends its own request.
	/// </summary>
	public static IEnumerator GetHelpCategoryData() {
		// Waits while a preload is in flight so the stored enumerator's Current is final before it
		// is read.
		while (preloadGetHelpDataActive) {
			yield return null;
		}

		// The preloaded result is consumed here: the field is cleared, so the next call sends a
		// new request unless PreloadHelpData runs again.
		var result = preloadedHelpResult;
		preloadedHelpResult = null;

		// With no preloaded result, the request is sent and run as a nested coroutine.
		if (result == null) {
			yield return result = FuncBase
			(
				new FuncBaseParams("type", "GetHelpCategoryData")
			);
		}

		// A null Current ends the coroutine without yielding a value.
		if (result.Current == null) yield break;
		var node = (JSONNode)result.Current;

		HELP.HelpData.CategoryData[] data = null;
		// The response root is itself the array of categories, so one CategoryData is created for
		// each entry in the node.
		if (node != null && node.Count > 0) {
			data = new HELP.HelpData.CategoryData[node.Count];
			for (var i = 0; i < data.Length; i++) {
				// Fields are written directly into the array elements, with no element constructed
				// first.
				data[i].category_id = node[i]["category_id"].AsUShort;
				data[i].category_name = node[i]["category_name"];
			}
		}
		// Yields null when the node is null or empty, so callers must handle a null array.
		yield return data;
	}

	/// <summary>
	/// Fetches every help title and its content, with category_id, title_id, page, title name and
	/// body, and yields an array of TitleContentData or null. It does not use the preload.
	/// </summary>
	public static IEnumerator GetHelpContentData() {
		IEnumerator result = null;
		yield return result = FuncBase
		(
			new FuncBaseParams("type", "GetHelpContentData")
		);
		if (result.Current == null) yield break;
		var node = (JSONNode)result.Current;

		HELP.HelpData.TitleContentData[] data = null;
		if (node != null && node.Count > 0) {
			// One element per entry in the root array, with fields filled in place by index.
			data = new HELP.HelpData.TitleContentData[node.Count];
			for (var i = 0; i < data.Length; i++) {
				data[i].category_id = node[i]["category_id"].AsUShort;
				data[i].title_id = node[i]["title_id"].AsUShort;
				data[i].page = node[i]["page"].AsUShort;
				data[i].title_name = node[i]["title_name"];
				data[i].title_content = node[i]["title_content"];
			}
		}
		// Null is yielded for an empty or null response.
		yield return data;
	}
	#endregion

	/// <summary>
	/// Encrypts the UTF-8 bytes of src with AES in CBC mode and PKCS7 padding, then returns the
	/// ciphertext as Base64. key and iv are used as their UTF-8 bytes and are not hashed or
	/// derived.
	/// </summary>
	public static string AES128_Encode(string src, string key, string iv)
	{
		byte[] srcBuffer = System.Text.Encoding.UTF8.GetBytes(src);
		System.Security.Cryptography.AesManaged aes = new System.Security.Cryptography.AesManaged();
		aes.KeySize = 128;
		aes.BlockSize = 128;
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		// The IV must encode to exactly 16 bytes to match the 128-bit block size; other lengths
		// make the assignment throw.
		aes.IV = System.Text.Encoding.UTF8.GetBytes(iv);
		// To match the 128-bit KeySize set above, the key must encode to 16 bytes.
		aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
		// PKCS7 always adds padding: a 20-byte input becomes 32 bytes of ciphertext, and an input
		// of exactly 16 bytes gains a full block and also becomes 32 bytes.
		aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
		System.Security.Cryptography.ICryptoTransform encrypt = aes.CreateEncryptor();
		// TransformFinalBlock encrypts the whole buffer in one call and applies the padding.
		byte[] encBuffer = encrypt.TransformFinalBlock(srcBuffer, 0, srcBuffer.Length);

		// Base64 turns every 3 bytes into 4 characters, so 32 bytes of ciphertext become a
		// 44-character string.
		string result = Convert.ToBase64String(encBuffer);
		return result;
	}

}
