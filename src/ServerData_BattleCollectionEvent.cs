
/*
 * Fetches battle, collection, scenario, album, group reward and event data from the server through
 * FuncBase, and turns each JSON reply into the game's data objects. Each coroutine hands back its
 * object as the last value it yields. Several requests also have a preload path. A preload
 * coroutine runs on the shared s_Instance, sets an active flag, stores the FuncBase enumerator in
 * a static field and yields it; the matching Get coroutine waits for that flag to clear, takes the
 * stored enumerator once and clears the field. When nothing was preloaded, the Get coroutine sends
 * the same request itself, and a null reply ends a coroutine without yielding any data object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;


/// <summary>
/// サーバから表示や処理に必要とされるデータを持ってくる
/// </summary>
public partial class ServerData : MonoBehaviour
{
    /// <summary>
    /// Starts the GetBattleData request early. It takes the map, the special flag and the friend
    /// skills from GlobalData.m_PreBattleData rather than from parameters, and leaves the
    /// enumerator in preloadedBattleResult for GetBattleData to pick up.
    /// </summary>
    IEnumerator PreloadGetBattleData()
    {
        // Friend skill ids default to zero, and zero is what gets sent when the prepared battle
        // has no friend unit.
        ushort skill_id0 = 0;
        ushort skill_sp = 0;
        if (GlobalData.m_PreBattleData.friend_data.unit != null)
        {
            skill_id0 = GlobalData.m_PreBattleData.friend_data.unit.skill_id0;
            skill_sp = GlobalData.m_PreBattleData.friend_data.unit.skill_id_sp;
        }

        // Raised before the request, so a GetBattleData call made in the meantime waits for this
        // reply instead of sending a second request.
        preloadGetBattleDataActive = true;
        // The assignment stores the enumerator in the shared field and yields it in one step, so
        // the request runs as a nested coroutine while the field already points at it.
        yield return preloadedBattleResult = FuncBase(
            new FuncBaseParams("type", "GetBattleData"),
            new FuncBaseParams("mapId", GlobalData.m_PreBattleData.map_id.ToString()),
            new FuncBaseParams("specialExercises", (GlobalData.m_PreBattleData.is_special ? 1 : 0).ToString()),
            new FuncBaseParams("friend_skill", skill_id0.ToString()),
            new FuncBaseParams("friend_sp", skill_sp.ToString()));
        // Cleared only after the request has finished, which releases any GetBattleData that is
        // waiting on it.
        preloadGetBattleDataActive = false;
    }

    /// <summary>
    /// Returns one GlobalData.BattleMapData as its final yielded value. A preloaded reply is used
    /// as it is, so map_id and special_exercises only take effect when this method has to send the
    /// request itself.
    /// </summary>
    public static IEnumerator GetBattleData(ulong map_id, int special_exercises)
    {
        // Checks again once per frame while the preload is still in flight.
        while (preloadGetBattleDataActive)
            yield return null;

        // Taking the preloaded enumerator and nulling the field makes each preloaded reply usable
        // exactly once; the next call sends a fresh request unless another preload has stored one.
        IEnumerator result = preloadedBattleResult;
        preloadedBattleResult = null;
        if (result == null)
        {
            // Same friend skill lookup as the preload, read from GlobalData at the time of this
            // call.
            ushort skill_id0 = 0;
            ushort skill_sp = 0;
            if (GlobalData.m_PreBattleData.friend_data.unit != null)
            {
                skill_id0 = GlobalData.m_PreBattleData.friend_data.unit.skill_id0;
                skill_sp = GlobalData.m_PreBattleData.friend_data.unit.skill_id_sp;
            }

            yield return result = FuncBase(
                new FuncBaseParams("type", "GetBattleData"),
                new FuncBaseParams("mapId", map_id.ToString()),
                new FuncBaseParams("specialExercises", special_exercises.ToString()),
                new FuncBaseParams("friend_skill", skill_id0.ToString()),
                new FuncBaseParams("friend_sp", skill_sp.ToString()));
        }

        // Current holds the last value the request yielded. Null means there is no usable reply,
        // and the coroutine then ends without yielding a BattleMapData.
        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        // An empty reply still yields this freshly created object, with none of the fields below
        // filled in.
        GlobalData.BattleMapData data = new GlobalData.BattleMapData();

        if (node != null && node.Count > 0)
        {
            data.map_id = node["battle_map"]["map_id"].AsULong;
            // field and weather are set to null before their checks, so a missing or empty list
            // leaves them null rather than as empty arrays.
            data.field = null;
            if (node["battle_map"]["field"].Count > 0)
            {
                data.field = new Battle.Script.Maps.BATTLEFIELD[node["battle_map"]["field"].Count];
                for (int i = 0; i < data.field.Length; i++)
                {
                    // Each entry is read as a byte and cast straight to the enum, so a number with
                    // no named member is kept as an unnamed enum value.
                    data.field[i] = (Battle.Script.Maps.BATTLEFIELD)node["battle_map"]["field"][i].AsByte;
                }
            }
            data.weather = null;
            if (node["battle_map"]["weather"].Count > 0)
            {
                data.weather = new Battle.Script.Maps.WEATHERTYPE[node["battle_map"]["weather"].Count];
                for (int i = 0; i < data.weather.Length; i++)
                {
                    data.weather[i] = (Battle.Script.Maps.WEATHERTYPE)node["battle_map"]["weather"][i].AsByte;
                }
            }

            data.wave = node["battle_map"]["wave"].AsByte;
            if (node["battle_map"]["drop_sheet"].Count > 0)
            {
                data.wave_drop_ary = new ushort[node["battle_map"]["drop_sheet"].Count];
                for (int i = 0; i < data.wave_drop_ary.Length; i++)
                {
                    data.wave_drop_ary[i] = node["battle_map"]["drop_sheet"][i].AsUShort;
                }
            }
            if (node["battle_map"]["drop_wave_num"].Count > 0)
            {
                data.drop_wave_num = new ushort[node["battle_map"]["drop_wave_num"].Count];
                for (int i = 0; i < data.drop_wave_num.Length; i++)
                {
                    data.drop_wave_num[i] = node["battle_map"]["drop_wave_num"][i].AsUShort;
                }
            }
            if (node["battle_map"]["drop_item_No"].Count > 0)
            {
                // The first dimension is fixed at three rows, and each row is read with the length
                // of the first row. For [[1,2],[3,4],[5,6]] this gives a 3 by 2 array with
                // drop_item_no[1,0] = 3, and any rows after the third are not read.
                data.drop_item_no = new ushort[3, node["battle_map"]["drop_item_No"][0].Count];
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < data.drop_item_no.GetLength(1); j++)
                    {
                        data.drop_item_no[i, j] = node["battle_map"]["drop_item_No"][i][j].AsUShort;
                    }
                }
            }
            // The reply key drop_item_rare is stored in drop_tresure_rare.
            if (node["battle_map"]["drop_item_rare"].Count > 0)
            {
                data.drop_tresure_rare = new ushort[node["battle_map"]["drop_item_rare"].Count];
                for (int i = 0; i < data.drop_tresure_rare.Length; i++)
                {
                    data.drop_tresure_rare[i] = node["battle_map"]["drop_item_rare"][i].AsUShort;
                }
            }

            data.enem_unit = null;
            if (node["enem_unit"].Count > 0)
            {
                data.enem_unit = null;
                if (node["enem_unit"].Count > 0)
                {
                    // Each enemy entry becomes an EnemUnitData with its own new UnitData. wave,
                    // enem_index and enem_id sit on the EnemUnitData itself, and the remaining
                    // keys are copied to same-named fields of unit_data.
                    data.enem_unit = new GlobalData.EnemUnitData[node["enem_unit"].Count];
                    for (int i = 0; i < data.enem_unit.Length; i++)
                    {
                        data.enem_unit[i] = new GlobalData.EnemUnitData();
                        data.enem_unit[i].unit_data = new GlobalData.UnitData();
                        data.enem_unit[i].wave = node["enem_unit"][i]["wave"].AsUShort;
                        data.enem_unit[i].enem_index = node["enem_unit"][i]["enem_index"].AsUShort;
                        data.enem_unit[i].enem_id = node["enem_unit"][i]["enem_id"].AsUInt;
                        data.enem_unit[i].unit_data.card_id = node["enem_unit"][i]["card_id"].AsUInt;
                        data.enem_unit[i].unit_data.name = (string)node["enem_unit"][i]["name"];
                        // terrain, weapon, attack_kind and range_type arrive as bytes, while
                        // attack_effect is read as a ushort before its enum cast.
                        data.enem_unit[i].unit_data.terrain = (Battle.Script.Units.TERRAIN)node["enem_unit"][i]["terrain"].AsByte;
                        data.enem_unit[i].unit_data.weapon = (Battle.Script.Units.WEAPON_KIND)node["enem_unit"][i]["weapon"].AsByte;
                        data.enem_unit[i].unit_data.otome_flg = node["enem_unit"][i]["otome_flg"].AsByte;
                        data.enem_unit[i].unit_data.base_hp = node["enem_unit"][i]["base_hp"].AsUShort;
                        data.enem_unit[i].unit_data.base_atk = node["enem_unit"][i]["base_atk"].AsUShort;
                        data.enem_unit[i].unit_data.base_def = node["enem_unit"][i]["base_def"].AsUShort;
                        data.enem_unit[i].unit_data.base_avoid = node["enem_unit"][i]["base_avoid"].AsUShort;
                        data.enem_unit[i].unit_data.base_luck = node["enem_unit"][i]["base_luck"].AsUShort;
                        data.enem_unit[i].unit_data.aks = node["enem_unit"][i]["aks"].AsUShort;
                        data.enem_unit[i].unit_data.critical = node["enem_unit"][i]["critical"].AsUShort;
                        data.enem_unit[i].unit_data.skill_id0 = node["enem_unit"][i]["skill_id0"].AsUShort;
                        data.enem_unit[i].unit_data.skill_id1 = node["enem_unit"][i]["skill_id1"].AsUShort;
                        data.enem_unit[i].unit_data.skill_id_sp = node["enem_unit"][i]["skill_id_sp"].AsUShort;
                        data.enem_unit[i].unit_data.skill_lv0 = node["enem_unit"][i]["skill_lv0"].AsUShort;
                        data.enem_unit[i].unit_data.skill_lv1 = node["enem_unit"][i]["skill_lv1"].AsUShort;
                        data.enem_unit[i].unit_data.skill_lv_sp = node["enem_unit"][i]["skill_lv_sp"].AsUShort;
                        data.enem_unit[i].unit_data.company_id = node["enem_unit"][i]["company_id"].AsUShort;
                        data.enem_unit[i].unit_data.attack_kind = (Battle.Script.Units.ATTACK)node["enem_unit"][i]["attack_kind"].AsByte;
                        data.enem_unit[i].unit_data.attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)node["enem_unit"][i]["attack_effect"].AsUShort;
                        data.enem_unit[i].unit_data.range_type = (Battle.Script.Units.RANGE_TYPE)node["enem_unit"][i]["range_type"].AsByte;
                        data.enem_unit[i].unit_data.passive_skill_id0 = node["enem_unit"][i]["passive_skill_id0"].AsUShort;
                        data.enem_unit[i].unit_data.passive_skill_id1 = node["enem_unit"][i]["passive_skill_id1"].AsUShort;
                        data.enem_unit[i].unit_data.rare = node["enem_unit"][i]["rare"].AsByte;
                        data.enem_unit[i].unit_data.grow_id = node["enem_unit"][i]["grow_id"].AsULong;
                        data.enem_unit[i].unit_data.exp = node["enem_unit"][i]["exp"].AsULong;
                    }
                }
            }
            data.grow_table = null;
            // Growth rows are copied one per reply entry, each with its grow_id and six per-stat
            // values; the table stays null when the reply has none.
            if (node["grow_table"].Count > 0)
            {
                data.grow_table = new GlobalData.UnitGrowTable[node["grow_table"].Count];
                for (int i = 0; i < data.grow_table.Length; i++)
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
            data.skill_data = null;
            if (node["skill_data"].Count > 0)
            {
                data.skill_data = new Battle.Script.Skills.ActiveSkillData[node["skill_data"].Count];
                for (int i = 0; i < data.skill_data.Length; i++)
                {
                    // The raw JSON node of each skill entry is passed whole to the ActiveSkillData
                    // constructor, which decides how its fields are read.
                    data.skill_data[i] = new Battle.Script.Skills.ActiveSkillData(node["skill_data"][i]);
                }
            }
        }

        // Yielded last, so the caller finds the object in Current once this coroutine has
        // finished.
        yield return data;
    }

    public static IEnumerator GetWeatherTerrainData()
    {
        yield return null;
    }

    /// <summary>
    /// Starts the collection request without waiting for it. Nothing happens when there is no
    /// ServerData instance or a collection preload is already running, so repeated calls do not
    /// start a second request while one is in flight.
    /// </summary>
    public static void PreloadCollectionData()
    {
        if (s_Instance == null || preloadGetCollectionDataActive)
            return;

        // A static method has no MonoBehaviour of its own to run a coroutine on, so the shared
        // s_Instance runs it.
        s_Instance.StartCoroutine(s_Instance.PreloadGetCollectionData());
    }

    /// <summary>
    /// Same steps as the battle preload: raise the flag, store the enumerator in
    /// preloadedCollectionResult and run it, then lower the flag.
    /// </summary>
    IEnumerator PreloadGetCollectionData()
    {
        preloadGetCollectionDataActive = true;
        yield return preloadedCollectionResult = FuncBase(
            new FuncBaseParams("type", "GetCollectionData"));
        preloadGetCollectionDataActive = false;
    }

    /// <summary>
    /// Returns a CollectionData.CollectionDataGroup. If a preload starts only after this call has
    /// sent its own request, that preload's reply stays stored and is used by the next call.
    /// </summary>
    public static IEnumerator GetCollectionData()
    {
        while (preloadGetCollectionDataActive)
            yield return null;

        IEnumerator result = preloadedCollectionResult;
        preloadedCollectionResult = null;
        if (result == null)
        {
            yield return result = FuncBase(
                new FuncBaseParams("type", "GetCollectionData"));
        }

        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        // Yielded unchanged when the reply is empty.
        CollectionData.CollectionDataGroup data = new CollectionData.CollectionDataGroup();

        if (node != null && node.Count > 0)
        {
            // Replaced through an initializer so that photo_company, Member and
            // PictureBookUnitList start as null and stay null unless the reply has entries for
            // them.
            data = new CollectionData.CollectionDataGroup()
            {
                ticket_in_use = node["ticket_in_use"].AsInt,
                day_of_the_week_count = node["day_of_the_week_count"].AsByte,
                stamina = node["stamina"].AsUShort,
                photo_company = null,
                Member = null,
                PictureBookUnitList = null
            };

            // Three levels are read here: companies, each company's photos, and each photo's
            // per-map clear flags.
            int photo_company_count = node["photo_company"].Count;
            if (photo_company_count > 0)
            {
                data.photo_company = new CollectionData.PhotoCompanyData[photo_company_count];
                JSONNode photo_item = null;
                for (int i = 0; i < photo_company_count; i++)
                {
                    photo_item = node["photo_company"][i];
                    data.photo_company[i] = new CollectionData.PhotoCompanyData()
                    {
                        company_id = photo_item["company_id"].AsUShort,
                        name = (string)photo_item["name"],
                        photo = null
                    };

                    int photo_count = photo_item["photo"].Count;
                    if (photo_count > 0)
                    {
                        data.photo_company[i].photo = new CollectionData.PhotoData[photo_count];
                        JSONNode photo_data = null;
                        for (int j = 0; j < photo_count; j++)
                        {
                            photo_data = photo_item["photo"][j];
                            // difficulty is read as a byte and cast to ServerData.MAP_DIFFICULTY,
                            // and map_data starts as null until map entries are found.
                            data.photo_company[i].photo[j] = new CollectionData.PhotoData()
                            {
                                photo_id = photo_data["photo_id"].AsUShort,
                                difficulty = (ServerData.MAP_DIFFICULTY)photo_data["difficulty"].AsByte,
                                photo_effect = (string)photo_data["photo_effect"],
                                is_collect = photo_data["is_collect"].AsByte,
                                map_data = null

                            };

                            int map_count = photo_data["map_data"].Count;
                            if (map_count > 0)
                            {
                                data.photo_company[i].photo[j].map_data = new CollectionData.PhotoMapData[map_count];
                                for (int k = 0; k < map_count; k++)
                                {
                                    // Only the clear byte of each map entry is kept. For map_data
                                    // [{clear:1},{clear:0}] the photo gets two PhotoMapData, with
                                    // clear values 1 and 0.
                                    data.photo_company[i].photo[j].map_data[k] = new CollectionData.PhotoMapData()
                                    {
                                        clear = photo_data["map_data"][k]["clear"].AsByte
                                    };
                                }
                            }

                        }
                    }
                }
            }

            // The reply's group list fills Member, renaming group_id, group_name, item_id and
            // item_num to Member_id, Member_name, reward_item_id and reward_item_num.
            int member_count = node["group"].Count;
            if (member_count > 0)
            {
                data.Member = new CollectionData.MemberData[member_count];
                JSONNode member_node = null;
                for (int i = 0; i < member_count; i++)
                {
                    member_node = node["group"][i];


                    data.Member[i] = new CollectionData.MemberData()
                    {
                        Member_id = node["group"][i]["group_id"].AsUShort,
                        Member_name = (string)node["group"][i]["group_name"],
                        reward_item_id = node["group"][i]["item_id"].AsUShort,
                        reward_item_num = node["group"][i]["item_num"].AsUShort,
                        information = (string)node["group"][i]["information"],
                        is_collect = node["group"][i]["is_collect"].AsByte,
                        is_reward = node["group"][i]["is_reward"].AsByte,
                        card = null
                    };

                    // Cards are read through member_node, which is the same entry as
                    // node["group"][i] used in the initializer above.
                    int card_count = member_node["card"].Count;
                    if (card_count > 0)
                    {
                        data.Member[i].card = new CollectionData.MemberCardData[card_count];
                        JSONNode card_node = null;
                        for (int c = 0; c < data.Member[i].card.Length; c++)
                        {
                            card_node = member_node["card"][c];
                            data.Member[i].card[c] = new CollectionData.MemberCardData()
                            {
                                card_id = card_node["card_id"].AsUInt,
                                weapon = card_node["weapon"].AsUInt,
                                card_name = (string)card_node["card_name"],
                                collect = card_node["collect"].AsByte
                            };
                        }
                    }

                }
            }

            // Picture book units go into a List rather than an array, which stays null when the
            // reply has none.
            if (node["PictureBookUnitList"].Count > 0)
            {
                data.PictureBookUnitList = new List<CollectionData.PictureBookUnit>();
                JSONNode unit = null;
                for (int i = 0; i < node["PictureBookUnitList"].Count; ++i)
                {
                    unit = node["PictureBookUnitList"][i];

                    // Each reply entry becomes one PictureBookUnit. Keys are copied to same-named
                    // fields, and the five combat classifiers (terrain, weapon, attack_kind,
                    // attack_effect, range_type) are cast to their enums.
                    data.PictureBookUnitList.Add(new CollectionData.PictureBookUnit()
                    {
                        data_id = unit["data_id"].AsUInt,
                        stand_img = (string)unit["stand_img"],
                        terrain = (Battle.Script.Units.TERRAIN)unit["terrain"].AsByte,
                        weapon = (Battle.Script.Units.WEAPON_KIND)unit["weapon"].AsByte,
                        attack_kind = (Battle.Script.Units.ATTACK)unit["attack_kind"].AsByte,
                        attack_effect = (Battle.Script.Effects.ATTACK_EFFECT_TYPE)unit["attack_effect"].AsUShort,
                        range_type = (Battle.Script.Units.RANGE_TYPE)unit["range_type"].AsByte,
                        name = (string)unit["name"],
                        otome_flg = unit["otome_flg"].AsByte,
                        lock_flg = unit["lock_flg"].AsByte,
                        pcard_id = unit["pcard_id"].AsULong,
                        card_id = unit["card_id"].AsUInt,
                        ori_card_id = unit["ori_card_id"].AsUInt,
                        rare = unit["rare"].AsByte,
                        company_id = unit["company_id"].AsUShort,
                        exp = unit["exp"].AsULong,
                        limit_break_lv = unit["limit_break_lv"].AsULong,
                        base_hp = unit["base_hp"].AsUShort,
                        base_atk = unit["base_atk"].AsUShort,
                        base_def = unit["base_def"].AsUShort,
                        base_hit = unit["base_hit"].AsUShort,
                        base_avoid = unit["base_avoid"].AsUShort,
                        base_luck = unit["base_luck"].AsUShort,
                        aks = unit["aks"].AsUShort,
                        critical = unit["critical"].AsUShort,
                        pitem_id0 = unit["pitem_id0"].AsULong,
                        pitem_id1 = unit["pitem_id1"].AsULong,
                        pitem_id2 = unit["pitem_id2"].AsULong,
                        pitem_id3 = unit["pitem_id3"].AsULong,
                        grow_id = unit["grow_id"].AsULong,
                        evo_id = unit["evo_id"].AsUShort,
                        skill_id0 = unit["skill_id0"].AsUShort,
                        skill_lv0 = unit["skill_lv0"].AsUShort,
                        skill_id1 = unit["skill_id1"].AsUShort,
                        skill_lv1 = unit["skill_lv1"].AsUShort,
                        skill_id_sp = unit["skill_id_sp"].AsUShort,
                        skill_lv_sp = unit["skill_lv_sp"].AsUShort,
                        passive_skill_id0 = unit["passive_skill_id0"].AsUShort,
                        passive_skill_id1 = unit["passive_skill_id1"].AsUShort,
                        price = unit["price"].AsInt,
                        possession_unit = unit["possession_unit"].AsUShort
                    });
                }
            }

            // 回想(ユニット・会社ごと)
            data.reminiscence = new CollectionData.ReminiscenceDataGroup[node["reminiscence"].Count];
            // Within a non-empty reply, reminiscence is always given an array, a zero-length one
            // when the reply has no entries, unlike the lists above that stay null.
            for (int i = 0; i < data.reminiscence.Length; i++)
            {
                JSONNode group = node["reminiscence"][i];
                data.reminiscence[i] = new CollectionData.ReminiscenceDataGroup()
                {
                    name = (string)group["name"],
                    stand_char = (string)group["stand_char"],
                    reminiscence_type = (CollectionData.REMINISCENCE_TYPE)group["reminiscence_type"].AsInt,
                    card_id = group["card_id"].AsUInt,
                    company_id = group["company_id"].AsUShort,
                    reminiscence_data = new CollectionData.ReminiscenceData[group["reminiscence_data"].Count]
                };
                // Each group's reminiscence_data array is sized from the reply in the initializer,
                // so it too is empty rather than null when the group has no entries.
                for (int j = 0; j < data.reminiscence[i].reminiscence_data.Length; j++)
                {
                    JSONNode memory = group["reminiscence_data"][j];
                    data.reminiscence[i].reminiscence_data[j] = new CollectionData.ReminiscenceData()
                    {
                        reminiscence_id = memory["reminiscence_id"].AsUShort,
                        name = (string)memory["name"],
                        label = (string)memory["label"],
                        is_open = memory["is_open"].AsByte
                    };
                }
            }
        }

        // Yielded last, so the caller finds the group in Current after the coroutine ends.
        yield return data;
    }

    /// <summary>
    /// Always sends a fresh request, with no preload path. It passes the player id from GlobalData,
    /// ScenarioType as company_type and CountryId as country_id.
    /// </summary>
    public static IEnumerator ReadScenarioList(uint ScenarioType, uint CountryId)
    {
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetScenarioListData"),
            new FuncBaseParams("userId", GlobalData.playerId.ToString()),
            new FuncBaseParams("company_type", ScenarioType.ToString()),
            new FuncBaseParams("country_id", CountryId.ToString()));

        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        CollectionData.ScenarioList data = new CollectionData.ScenarioList();

        // ScenarioData is filled only when scenario_list has entries; otherwise the yielded
        // ScenarioList keeps whatever its constructor set.
        if (node != null && node.Count > 0 && node["scenario_list"].Count > 0)
        {
            data.ScenarioData = new CollectionData.ScenarioData[node["scenario_list"].Count];
            for (int i = 0; i < data.ScenarioData.Length; i++)
            {
                // Elements are written in place by index without being created first.
                data.ScenarioData[i].company_id = node["scenario_list"][i]["company_id"].AsUShort;
                data.ScenarioData[i].map_id = node["scenario_list"][i]["map_id"].AsUInt;
                data.ScenarioData[i].scenario_name = (string)node["scenario_list"][i]["scenario_name"];
                data.ScenarioData[i].scenario_name2 = (string)node["scenario_list"][i]["scenario_name2"];
                data.ScenarioData[i].is_open = node["scenario_list"][i]["is_open"].AsUShort;
            }
        }

        yield return data;
    }

    /// <summary>
    /// Turns the GetReminiscenceData reply into a ScenarioViewDataGroup, with one ScenarioViewData
    /// for each reminiscence entry.
    /// </summary>
    public static IEnumerator ReadScenario(ushort reminiscenceId)
    {
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetReminiscenceData"));

        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        CollectionData.ScenarioViewDataGroup data = new CollectionData.ScenarioViewDataGroup();

        if (node != null && node.Count > 0)
        {
            data.ScenarioView_data = null;
            if (node["reminiscence"].Count > 0)
            {
                data.ScenarioView_data = new CollectionData.ScenarioViewData[node["reminiscence"].Count];
                for (int i = 0; i < data.ScenarioView_data.Length; i++)
                {
                    // stand_char is set to an empty string on every pass, so it ends empty
                    // whenever the reply has at least one entry.
                    data.stand_char = string.Empty;
                    data.ScenarioView_data[i] = new CollectionData.ScenarioViewData();
                    data.ScenarioView_data[i].ScenarioView_id = node["reminiscence"][i]["reminiscence_id"].AsUShort;
                    data.ScenarioView_data[i].ScenarioView_type = node["reminiscence"][i]["reminiscence_type"].AsUShort;
                    data.ScenarioView_data[i].card_id = node["reminiscence"][i]["card_id"].AsUInt;
                    // The reply's company_id is stored in country_id.
                    data.ScenarioView_data[i].country_id = node["reminiscence"][i]["company_id"].AsUShort;
                    data.ScenarioView_data[i].love = node["reminiscence"][i]["love"].AsUShort;
                    data.ScenarioView_data[i].title = (string)node["reminiscence"][i]["title"];
                    data.ScenarioView_data[i].label = (string)node["reminiscence"][i]["label"];
                    // is_open and is_read are set to 1 for every entry, whatever the reply holds.
                    data.ScenarioView_data[i].is_open = 1;
                    data.ScenarioView_data[i].is_read = 1;
                }
            }
        }

        yield return data;
    }

    /// <summary>
    /// Requests album data for one difficulty and country for the current player, again with no
    /// preload path.
    /// </summary>
    public static IEnumerator ReadAlbumList(uint difficulty, uint CountryId)
    {
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetAlbumListData"),
            new FuncBaseParams("userId", GlobalData.playerId.ToString()),
            new FuncBaseParams("difficulty", difficulty.ToString()),
            new FuncBaseParams("country_id", CountryId.ToString()));

        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        CollectionData.AlbumList data = new CollectionData.AlbumList();

        if (node != null && node.Count > 0 && node["album_list"].Count > 0)
        {
            // Element 0 of album_list is not an album: it holds only the overall and
            // per-difficulty totals and clear counts.
            data.AlbumAllCount = node["album_list"][0]["AlbumAllCount"].AsUInt;
            data.AlbumAllClearCount = node["album_list"][0]["AlbumAllClearCount"].AsUInt;
            data.AlbumNormalCount = node["album_list"][0]["AlbumNormalCount"].AsUInt;
            data.AlbumNormalClearCount = node["album_list"][0]["AlbumNormalClearCount"].AsUInt;
            data.AlbumHardCount = node["album_list"][0]["AlbumHardCount"].AsUInt;
            data.AlbumHardClearCount = node["album_list"][0]["AlbumHardClearCount"].AsUInt;

            // Albums start at element 1, which is why the length is Count - 1 and the index is
            // offset by i + 1. With four elements, the totals come from [0] and Album[0..2] from
            // [1..3]; a one-element list yields an empty Album array.
            data.Album = new CollectionData.Album[node["album_list"].Count - 1];
            for (int i = 0; i < data.Album.Length; i++)
            {
                data.Album[i].company_id = node["album_list"][i + 1]["company_id"].AsUShort;
                data.Album[i].album_id = node["album_list"][i + 1]["album_id"].AsUInt;
                data.Album[i].difficulty = node["album_list"][i + 1]["difficulty"].AsUShort;
                data.Album[i].complete_bonus = node["album_list"][i + 1]["complete_bonus"].AsUShort;
                data.Album[i].complete_effect = node["album_list"][i + 1]["complete_effect"].AsUInt;
                data.Album[i].effect_detail = (string)node["album_list"][i + 1]["effect_detail"];

                data.Album[i].map_data = new CollectionData.AlbumMap[node["album_list"][i + 1]["map_data"].Count];
                for (int j = 0; j < node["album_list"][i + 1]["map_data"].Count; j++)
                {
                    // Each map entry is a plain number stored as that map's clear value, whereas
                    // the collection reply puts clear under a key.
                    data.Album[i].map_data[j].clear = node["album_list"][i + 1]["map_data"][j].AsUShort;
                }
            }
        }

        yield return data;
    }

    /// <summary>
    /// Sends GetGroupReward with the player id and MemberId as groupId, and returns the reply's
    /// degree_id and name as a GlobalData.DegreeOnceData.
    /// </summary>
    public static IEnumerator GetMemberReward(ushort MemberId)
    {
        IEnumerator result = null;
        yield return result = FuncBase(
            new FuncBaseParams("type", "GetGroupReward"),
            new FuncBaseParams("userId", GlobalData.playerId.ToString()),
            new FuncBaseParams("groupId", MemberId.ToString()));

        // The cast comes before the null check, but a null Current still ends the coroutine before
        // any data object is built.
        JSONNode node = (JSONNode)result.Current;
        if (result.Current == null)
            yield break;

        GlobalData.DegreeOnceData data = new GlobalData.DegreeOnceData();
        if (node != null)
        {
            data.degreeIdx = node["degree_id"].AsUInt;
            data.degreeName = (string)node["name"];
        }

        yield return data;
    }

    /// <summary>
    /// Same guarded start as PreloadCollectionData, here for event data.
    /// </summary>
    public static void PreloadEventData()
    {
        if (s_Instance == null || preloadGetEventDataActive)
            return;

        s_Instance.StartCoroutine(s_Instance.PreloadGetEventData());
    }

    IEnumerator PreloadGetEventData()
    {
        preloadGetEventDataActive = true;
        yield return preloadedEventResult = FuncBase(
            new FuncBaseParams("type", "GetEventData"));
        preloadGetEventDataActive = false;
    }

    /// <summary>
    /// Returns an EventData.EventDataGroup after waiting for any running preload and taking its
    /// stored reply, which can be used only once.
    /// </summary>
    public static IEnumerator GetEventData()
    {
        // Created before the wait; an empty reply yields it unfilled.
        EventData.EventDataGroup data = new EventData.EventDataGroup();
        while (preloadGetEventDataActive)
            yield return null;

        IEnumerator result = preloadedEventResult;
        preloadedEventResult = null;
        if (result == null)
        {
            yield return result = FuncBase(
                new FuncBaseParams("type", "GetEventData"));
        }

        if (result.Current == null)
            yield break;

        JSONNode node = (JSONNode)result.Current;

        if (node != null && node.Count > 0)
        {
            data.is_session = node["is_session"].AsByte;

            // For a non-empty reply, event_data is always created, but its fields are filled only
            // when the reply's event_data has entries.
            data.event_data = new EventData.EventCompanyData();
            if (node["event_data"].Count > 0)
            {
                data.event_data.event_id = node["event_data"]["event_id"].AsUShort;
                data.event_data.company_id = node["event_data"]["company_id"].AsUShort;
                data.event_data.start_time = node["event_data"]["start_time"];
                data.event_data.end_time = node["event_data"]["end_time"];
                data.event_data.total_event_point = node["event_data"]["total_event_point"].AsULong;
                data.event_data.event_point = node["event_data"]["event_point"].AsULong;
                data.event_data.rank = node["event_data"]["rank"].AsULong;
                data.event_data.rank_flg = node["event_data"]["rank_flg"].AsByte;
                data.event_data.gacha_flg = node["event_data"]["gacha_flg"].AsByte;
                data.event_data.shop_flg = node["event_data"]["shop_flg"].AsByte;

                data.event_data.rank_reward = null;
                // rank_reward and total_reward are set to null first, so an absent list leaves
                // null and not an empty array.
                if (node["event_data"]["rank_reward"].Count > 0)
                {
                    data.event_data.rank_reward = new EventData.RankRewardData[node["event_data"]["rank_reward"].Count];
                    for (int i = 0; i < data.event_data.rank_reward.Length; i++)
                    {
                        data.event_data.rank_reward[i] = new EventData.RankRewardData();
                        data.event_data.rank_reward[i].top_rank = node["event_data"]["rank_reward"][i]["top_rank"].AsULong;
                        data.event_data.rank_reward[i].under_rank = node["event_data"]["rank_reward"][i]["under_rank"].AsULong;
                        data.event_data.rank_reward[i].name = (string)node["event_data"]["rank_reward"][i]["name"];
                    }
                }

                data.event_data.total_reward = null;
                if (node["event_data"]["total_reward"].Count > 0)
                {
                    data.event_data.total_reward = new EventData.TotalRewardData[node["event_data"]["total_reward"].Count];
                    for (int i = 0; i < data.event_data.total_reward.Length; i++)
                    {
                        data.event_data.total_reward[i] = new EventData.TotalRewardData();
                        data.event_data.total_reward[i].event_point = node["event_data"]["total_reward"][i]["event_point"].AsULong;
                        data.event_data.total_reward[i].name = (string)node["event_data"]["total_reward"][i]["name"];
                        data.event_data.total_reward[i].achieve = node["event_data"]["total_reward"][i]["achieve"].AsByte;
                    }
                }

                // Both ranking lists are parsed by GetEventUserData and, unlike the reward lists,
                // come back as arrays even when empty.
                data.event_data.top_rank = GetEventUserData(node["event_data"]["top_rank"]);

                data.event_data.user_rank = GetEventUserData(node["event_data"]["user_rank"]);
            }
        }

        yield return data;
    }

    // ランキングユーザー情報
    static EventData.EventUserData[] GetEventUserData(JSONNode node)
    {
        // Sized from the node's count, so an empty node gives a zero-length array; entries are
        // then written in place by index.
        EventData.EventUserData[] users = new EventData.EventUserData[node.Count];
        for (int i = 0; i < users.Length; i++)
        {
            users[i].user_name = (string)node[i]["user_name"];
            users[i].card_id = node[i]["card_id"].AsUInt;
            users[i].rare = node[i]["rare"].AsByte;
            users[i].weapon_type = (Battle.Script.Units.WEAPON_KIND)node[i]["weapon_type"].AsByte;
            users[i].event_point = node[i]["event_point"].AsULong;
            users[i].rank = node[i]["rank"].AsULong;
        }
        return users;
    }

    /// <summary>
    /// Guarded start of the exercises request, following the same pattern as the other preloads.
    /// </summary>
    public static void PreloadExercisesData()
    {
        if (s_Instance == null || preloadGetExercisesDataActive)
            return;

        s_Instance.StartCoroutine(s_Instance.PreloadGetExercisesData());
    }

    /// <summary>
    /// Keeps preloadGetExercisesDataActive raised while the request runs, and leaves the enumerator
    /// in preloadedExercisesResult for a later caller to take.
    /// </summary>
    IEnumerator PreloadGetExercisesData()
    {
        preloadGetExercisesDataActive = true;
        yield return preloadedExercisesResult = FuncBase(
            new FuncBaseParams("type", "GetExercisesData"));
        preloadGetExercisesDataActive = false;
    }
}
