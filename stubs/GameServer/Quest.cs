// Game-server stand-in: quests. GetQuestData answers the countries, stages and maps of data/quest.json with the player's
// progress: the story maps open one after another as they are cleared, the weekday maps are open on their day (the client picks
// them by week_day). A quest starts (SendQuestStart) by spending its oil, or skips its battle with a strategy ticket or coins;
// its result (GetQuestResult) clears the map and adds exp, gold, iron and drops. The weekly attempts of the weekday quests
// and the oil refills (SendOilRecov, UseItem) are kept here too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// the country_type of the story (QuestCountrySelectMng.COUNTRY_TYPE_STORY)
	const int COUNTRY_STORY = 0;
	// how many other players are offered as helpers besides the friends
	const int HELPERS_MAX = 10;
	// the country_type of the weekday quests (2, 3), their attempts a week (QuestData.DAY_OF_THE_WEEK_COUNT_MAX: no VIP here)
	const int COUNTRY_WEEKDAY = 2, COUNTRY_WEEKDAY2 = 3, DAY_OF_THE_WEEK_COUNT_MAX = 8;
	// items: the weekday quests' refill ticket, the strategy ticket that skips a battle (QuestStartMng.BATTLE_TICKET_ITEM_ID)
	const int ITEM_DAY_OF_THE_WEEK_TICKET = 37, ITEM_STRATEGY_TICKET = 68;
	// a skipped battle costs 3 coins (QuestStartMng.STRATEGY_GOIN); an oil refill gives 40 for 10000 gold or 10 coins (QuestOilOverDlg)
	const int STRATEGY_COIN = 3, OIL_RECOV = 40, OIL_RECOV_GOLD = 10000, OIL_RECOV_COIN = 10;
	// the waves of a battle; iron a victory adds beside the map's, 200 with a friend as the helper (ResultDlg)
	const int WAVES = 3, RESULT_IRON = 20, RESULT_IRON_FRIEND = 200;
	// GlobalData.FriendConnectionStatus
	const byte FRIEND_STATUS_NOT_SET = 0, FRIEND_STATUS_AVAILABLE = 1, FRIEND_STATUS_IS_FRIEND = 2;

	void RegisterQuest()
	{
		m_api["GetQuestData"] = GetQuestData;
		m_api["SendQuestStart"] = SendQuestStart;
		m_api["GetBattleData"] = GetBattleData;
		m_api["GetQuestResult"] = GetQuestResult;
		m_api["SendResetDayOfTheWeekCountTicket"] = req =>
		{
			bool reset = TakeItem(req.Player, ITEM_DAY_OF_THE_WEEK_TICKET, 1);
			if (reset) req.Player.DayOfTheWeekCount = 0;
			return new JsonObject { ["result"] = reset };
		};
		m_api["SendOilRecov"] = SendOilRecov;
		m_api["UseItem"] = UseItem;
	}

	/// <summary>The maps the player may play, by QuestMapSelectMng's rule: a map once the map before it (map_no - 1, same stage
	/// and difficulty) is cleared; a story chapter's first map once the last normal map of the chapter before it is cleared (the
	/// first chapter's at once), and its hard one once the chapter's last normal map is; every other country's first map.</summary>
	HashSet<ulong> OpenMaps(Player p)
	{
		JsonArray maps = m_master["quest"]["maps"].AsArray();
		Func<long, int, int, JsonNode> find = (stage, no, difficulty) =>
			maps.FirstOrDefault(m => (long)m["stage_id"] == stage && (int)m["map_no"] == no && (int)m["difficulty"] == difficulty);
		var open = new HashSet<ulong>();
		foreach (JsonNode map in maps)
		{
			long stage = (long)map["stage_id"];
			int no = (int)map["map_no"], difficulty = (int)map["difficulty"];
			JsonNode previous = null;
			if (no > 1)
			{
				previous = find(stage, no - 1, difficulty);
			}
			else if (CountryType(map) == COUNTRY_STORY && (stage != 1 || difficulty != 0))
			{
				long before = difficulty == 0 ? stage - 1 : stage;
				int last = 1;
				while (find(before, last + 1, 0) != null) last++;
				previous = find(before, last, 0) ?? map;
			}
			Player.MapRecord record;
			if (previous == null || p.Maps.TryGetValue((ulong)previous["map_id"], out record) && record.ClearCount > 0) open.Add((ulong)map["map_id"]);
		}
		return open;
	}

	JsonObject GetQuestData(Request req)
	{
		Player p = req.Player;
		JsonNode quest = m_master["quest"];
		HashSet<ulong> open = OpenMaps(p);
		var openMaps = quest["maps"].AsArray().Where(m => open.Contains((ulong)m["map_id"])).ToList();

		var countries = new JsonArray();
		foreach (JsonNode row in quest["countries"].AsArray())
		{
			JsonObject country = row.DeepClone().AsObject();
			country["is_select"] = openMaps.Any(m => (int)m["country_id"] == (int)row["country_id"]) ? 1 : 0;
			country["scenario_read"] = p.ScenariosRead.Contains((int)row["country_id"]) ? 1 : 0;
			countries.Add(country);
		}
		var answer = new JsonObject
		{
			["country_data"] = countries,
			["stage_data"] = quest["stages"].DeepClone(),
			["stage_data_open"] = new JsonArray(openMaps.Select(m => (uint)m["stage_id"]).Distinct().Select(id => (JsonNode)id).ToArray()),
		};
		if (req["ignoreMapData"] == "true")
		{
			// the client keeps the maps from its first call: only the progress
			var flags = new JsonArray();
			foreach (var record in p.Maps)
			{
				flags.Add(new JsonObject
				{
					["map_id"] = record.Key, ["clear_count"] = record.Value.ClearCount,
					["ex_clear0"] = record.Value.ExClear0, ["ex_clear1"] = record.Value.ExClear1, ["ex_clear2"] = record.Value.ExClear2,
				});
			}
			answer["flag_data"] = flags;
		}
		else
		{
			var maps = new JsonArray();
			foreach (JsonNode row in quest["maps"].AsArray())
			{
				JsonObject map = row.DeepClone().AsObject();
				Player.MapRecord record;
				p.Maps.TryGetValue((ulong)row["map_id"], out record);
				record = record ?? new Player.MapRecord();
				map["clear_count"] = record.ClearCount;
				map["ex_clear0"] = record.ExClear0;
				map["ex_clear1"] = record.ExClear1;
				map["ex_clear2"] = record.ExClear2;
				map["map_score"] = record.Score;
				maps.Add(map);
			}
			answer["map_data"] = maps;
		}

		// helpers: the friends, then other players who logged in lately
		var friends = new JsonArray();
		var friendItems = new JsonArray();
		var friendCostumes = new JsonArray();
		var others = m_players.Values.Where(o => o != p).OrderByDescending(o => p.Friends.ContainsKey(o.Id)).ThenByDescending(o => o.LastLogin);
		foreach (Player other in others.Take(p.Friends.Count + HELPERS_MAX))
		{
			byte connection;
			p.Friends.TryGetValue(other.Id, out connection);
			JsonObject friend = FriendJson(other, connection, friendItems, friendCostumes);
			friend["is_picup"] = false;
			friends.Add(friend);
		}
		answer["friend_item_data"] = friendItems;
		answer["friend_data"] = friends;
		answer["friend_costume_possesion"] = friendCostumes;
		answer["grow_table"] = Master("grow");
		answer["battle_gauge_data"] = quest["battle_gauge"].DeepClone();
		answer["skill_data"] = Master("skills");
		answer["day_of_the_week_count"] = DayOfTheWeekCount(p);
		answer["day_of_the_week"] = (int)DateTime.Today.DayOfWeek;
		answer["oil_supply_can"] = OilSupplyCans(p);
		answer["goal_complete_get_coin_num"] = quest["goal_complete_get_coin_num"].DeepClone();
		return answer;
	}

	/// <summary>A map of data/quest.json, or null.</summary>
	JsonNode QuestMap(ulong mapId)
	{
		return m_master["quest"]["maps"].AsArray().FirstOrDefault(m => (ulong)m["map_id"] == mapId);
	}

	/// <summary>The country of a map.</summary>
	JsonNode Country(JsonNode map)
	{
		return m_master["quest"]["countries"].AsArray().First(c => (int)c["country_id"] == (int)map["country_id"]);
	}

	int CountryType(JsonNode map) { return (int)Country(map)["country_type"]; }

	/// <summary>Takes num of the player's items when there are that many; false (nothing taken) when not.</summary>
	static bool TakeItem(Player p, int itemId, uint num)
	{
		if (p.ItemCount(itemId) < num) return false;
		p.Items[itemId] -= num;
		return true;
	}

	/// <summary>A quest starts: the map must be open (a weekday map on its day, week_day 7 every day), its oil (and a weekday
	/// quest's weekly attempt) is spent, or its battle is skipped with a strategy ticket or coins, which only a map with all
	/// three EX goals done allows. Refused, nothing is spent and no result will count.</summary>
	JsonObject SendQuestStart(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		ulong mapId = req.ULong("mapId");
		JsonNode map = QuestMap(mapId);
		Player.MapRecord record;
		p.Maps.TryGetValue(mapId, out record);
		bool weekday = map != null && (CountryType(map) == COUNTRY_WEEKDAY || CountryType(map) == COUNTRY_WEEKDAY2);
		bool ticket = req["useStrategyTicket"] == "1", coin = req["useCoin"] == "1";
		bool complete = record != null && record.ExClear0 != 0 && record.ExClear1 != 0 && record.ExClear2 != 0;
		bool ok = map != null && OpenMaps(p).Contains(mapId) && p.Oil >= (uint)map["necessity_oil"]
			&& !(weekday && (DayOfTheWeekCount(p) >= DAY_OF_THE_WEEK_COUNT_MAX || (int)Country(map)["week_day"] != (int)DateTime.Today.DayOfWeek && (int)Country(map)["week_day"] != 7))
			&& (!(ticket || coin) || complete && (ticket ? TakeItem(p, ITEM_STRATEGY_TICKET, 1) : SpendCoins(p, STRATEGY_COIN, false, out _, out _)));
		ulong friendId = req.ULong("friendId");
		p.QuestMapId = ok ? mapId : 0;
		p.QuestFriendId = friendId;
		if (ok)
		{
			p.Oil -= (uint)map["necessity_oil"];
			if (weekday)
			{
				p.DayOfTheWeekCount = (byte)(DayOfTheWeekCount(p) + 1);
				p.DayOfTheWeekDay = WeekStart();
			}
		}
		byte connection;
		p.Friends.TryGetValue(friendId, out connection);
		return new JsonObject
		{
			["oil"] = p.Oil, ["gold"] = p.Gold, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT),
			["day_of_the_week_count"] = DayOfTheWeekCount(p),
			["send_friend_request_status"] = friendId == 0 ? FRIEND_STATUS_NOT_SET : connection == CONNECTION_FRIEND ? FRIEND_STATUS_IS_FRIEND : FRIEND_STATUS_AVAILABLE,
		};
	}

	/// <summary>The battle of a map (or of a special exercises' map): its enemies two a wave (as many waves as they fill), a field a wave (its wave_bg), and one
	/// drop chance a wave, drawn in turn from the map's drops (drop_item_No: the map's drop slots by wave), and an empty last
	/// entry.</summary>
	JsonObject GetBattleData(Request req)
	{
		JsonNode map = req["specialExercises"] == "1" ? SpecialMap(req.ULong("mapId")) : QuestMap(req.ULong("mapId"));
		int waves = map == null ? 0 : Enumerable.Range(0, 6).Where(i => (long)map["enemy_id" + i] != 0).Select(i => i / 2 + 1).DefaultIfEmpty(0).Max();
		var fields = new JsonArray();
		var weather = new JsonArray();
		var sheet = new JsonArray();
		var dropNum = new JsonArray();
		var dropNo = new JsonArray();
		var dropRare = new JsonArray();
		var enemies = new JsonArray();
		if (map != null)
		{
			List<int> slots = Enumerable.Range(0, 4).Where(i => (int)map["item_id" + i] > 0).ToList();
			for (int w = 0; w < waves; w++)
			{
				fields.Add((int)map["wave_bg" + w]);
				weather.Add(0);
				int slot = slots.Count > 0 ? slots[w % slots.Count] : 0;
				sheet.Add(slots.Count > 0 ? (int)map["item_id" + slot] : 0);
				dropNum.Add(slots.Count > 0 ? 1 : 0);
				dropNo.Add(new JsonArray(slot, 0, 0));
				dropRare.Add(0);
			}
			// the skip's result counts the last entry to the wave before it, the battle to a wave of its own
			dropNum.Add(0);
			dropNo.Add(new JsonArray(0, 0, 0));
			dropRare.Add(0);
			for (int i = 0; i < 6; i++)
			{
				JsonObject enemy = Row("units", "card_id", (long)map["enemy_id" + i]);
				if (enemy == null) continue;
				enemy["wave"] = i / 2;
				enemy["enem_index"] = i % 2;
				enemy["enem_id"] = (long)map["enemy_id" + i];
				enemy["rare"] = (int)map["enemy_rare" + i];
				enemy["exp"] = (long)map["enemy_exp" + i];
				foreach (string lv in new[] { "skill_lv0", "skill_lv1", "skill_lv_sp" }) enemy[lv] = 1;
				enemies.Add(enemy);
			}
		}
		return new JsonObject
		{
			["battle_map"] = new JsonObject
			{
				["map_id"] = req.ULong("mapId"), ["field"] = fields, ["weather"] = weather, ["wave"] = waves, ["drop_sheet"] = sheet,
				["drop_wave_num"] = dropNum, ["drop_item_No"] = dropNo, ["drop_item_rare"] = dropRare,
			},
			["enem_unit"] = enemies,
			["grow_table"] = Master("grow"),
			["skill_data"] = Master("skills"),
		};
	}

	/// <summary>The result of the quest started last (the exercises' and special exercises' results come with their areas). A
	/// victory clears the map, marks its EX goals, and adds the map's exp, gold and iron, the gold found, the drops that its
	/// battle offers (one a wave), exp to the party's units, and on the first completion of all three goals its complete rewards
	/// and coins; event points and the CG pieces of its first clear; an exp ticket in use multiplies the exp. A defeat adds only the
	/// iron that every result brings; a result for another map than the one started, nothing.</summary>
	JsonObject GetQuestResult(Request req)
	{
		if (req["exercises"] == "1") return ExercisesResult(req);
		if (req["special"] == "1") return SpecialExercisesResult(req);
		Player p = req.Player;
		RecoverOil(p);
		ulong mapId = req.ULong("map_id");
		JsonNode map = QuestMap(mapId);
		bool victory = map != null && p.QuestMapId == mapId && req["result"] == "1";
		var drops = new JsonArray();
		var perfect = new JsonArray();
		var reply = new JsonObject { ["event_flg"] = 0 };
		JsonNode album = null;
		uint exp = 0, gold = 0, iron = 0, unitExp = 0;
		if (map != null && p.QuestMapId == mapId)
		{
			// the iron the client adds to every result, more with a friend as the helper
			byte connection;
			p.Friends.TryGetValue(p.QuestFriendId, out connection);
			p.Iron += connection == CONNECTION_FRIEND ? (uint)RESULT_IRON_FRIEND : RESULT_IRON;
		}
		if (victory)
		{
			Player.MapRecord record;
			if (!p.Maps.TryGetValue(mapId, out record)) p.Maps[mapId] = record = new Player.MapRecord();
			bool wasComplete = record.ExClear0 != 0 && record.ExClear1 != 0 && record.ExClear2 != 0;
			record.ClearCount++;
			record.ExClear0 |= (byte)req.Long("exClear0");
			record.ExClear1 |= (byte)req.Long("exClear1");
			record.ExClear2 |= (byte)req.Long("exClear2");
			exp = (uint)map["exp"];
			gold = (uint)map["gold"] + (req.Long("drop_gold") == (long)map["drop_gold"] ? (uint)map["drop_gold"] : 0);
			iron = (uint)map["iron"];
			List<ulong> ids = req.Ids("itemIdArray"), nums = req.Ids("itemNumArray");
			var found = new SortedSet<int>();
			for (int i = 0; i < ids.Count && i < nums.Count && found.Count < WAVES; i++)
			{
				int slot = Enumerable.Range(0, 4).FirstOrDefault(s => ids[i] > 0 && (ulong)map["item_id" + s] == ids[i] && nums[i] <= (ulong)map["item_num" + s], -1);
				if (slot < 0) continue;
				p.AddItem((int)ids[i], (uint)nums[i]);
				found.Add((int)ids[i]);
			}
			foreach (int id in found) drops.Add(ItemJson(id, p.ItemCount(id)));
			if (!wasComplete && record.ExClear0 != 0 && record.ExClear1 != 0 && record.ExClear2 != 0)
			{
				p.MoneyBonus += (uint)m_master["quest"]["goal_complete_get_coin_num"];
				foreach (string n in new[] { "", "2" })
				{
					int id = (int)map["complete_item_id" + n];
					if (id == 0 || (uint)map["complete_item_num" + n] == 0) continue;
					p.AddItem(id, (uint)map["complete_item_num" + n]);
					perfect.Add(ItemJson(id, p.ItemCount(id)));
				}
			}
			unitExp = (uint)Enumerable.Range(0, 6).Sum(i => (int)map["enemy_exp" + i]);
			// an exp ticket in use multiplies the quest's exp by its item_value
			uint rate = TicketInUse(p) == 0 ? 1 : (uint)Row("items", "item_id", TicketInUse(p))["item_value"];
			exp *= rate;
			unitExp *= rate;
			GiveUnitExp(p, unitExp, (int)req.Long("friendSlotNo"), req.ULong("MVP_unit"), req["isBossMap"] == "1", (int)req.Long("BossLv"));
			p.Exp += exp;
			p.Gold += gold;
			p.Iron += iron;
			reply["ex_clear0"] = record.ExClear0;
			reply["ex_clear1"] = record.ExClear1;
			reply["ex_clear2"] = record.ExClear2;
			EventPoints(p, map, reply);
			if (record.ClearCount == 1) album = Collection("albums").FirstOrDefault(a => a["maps"].AsArray().Any(m => (ulong)m == mapId));
		}
		p.QuestMapId = 0;
		return new JsonObject
		{
			["server_status"] = 0, ["exp_result"] = exp, ["gold"] = gold, ["iron"] = iron,
			["money_bonus"] = p.MoneyBonus, ["unit_exp"] = unitExp, ["drop_item"] = drops, ["quest_reply"] = reply,
			["oil"] = p.Oil, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT), ["perfect_item"] = perfect,
			// a map's first clear opens its piece of its album's CG (1), or completes the album (2, with the CG's name)
			["cg_complete"] = album == null ? 0 : AlbumCleared(p, album) ? 2 : 1, ["cg_complete_name"] = album == null ? "" : (string)album["cg_name"],
		};
	}

	/// <summary>A victory on a map with event points (an event map's) adds them to the event in session: the points got, the
	/// player's total and the event's total rewards with those it reached.</summary>
	void EventPoints(Player p, JsonNode map, JsonObject reply)
	{
		JsonNode ev = EventInSession();
		if (ev == null || map["event_point"] == null) return;
		int id = (int)ev["event_id"];
		p.EventPoints[id] = EventPoint(p, id) + (ulong)map["event_point"];
		var rewards = ev["total_reward"].DeepClone().AsArray();
		foreach (JsonNode reward in rewards) reward["achieve"] = p.EventPoints[id] >= (ulong)reward["event_point"] ? 1 : 0;
		reply["event_flg"] = 1;
		reply["event_item_id"] = 0;
		reply["event_item_num"] = 0;
		reply["get_event_item_num"] = 0;
		reply["get_event_point"] = map["event_point"].DeepClone();
		reply["event_point"] = p.EventPoints[id];
		reply["event_reward"] = rewards;
	}

	/// <summary>Exp to the party's units below their level limit, the helper's slot aside, shared out and weighted by rarity as
	/// ResultDlg.CalcExp weighs it.</summary>
	void GiveUnitExp(Player p, uint unitExp, int friendSlot, ulong mvp, bool bossMap, int bossLv)
	{
		ulong[] party = p.Formations[p.FormationIndex].PcardId;
		var units = party.Select((id, i) => i == friendSlot ? null : p.FindUnit(id))
			.Where(u => u != null && u.Exp < ExpMax(u)).ToList();
		foreach (Player.Unit u in units)
		{
			int weight = u.Rare <= 1 ? 380 : u.Rare == 2 ? 180 : u.Rare == 3 ? 100 : u.Rare == 4 ? 60 : 30;
			if (u.PcardId == mvp) weight += 100;
			if (bossMap) weight += Math.Max(0, bossLv - UnitLv(u.Exp)) * 10;
			u.Exp += (uint)(unitExp / units.Count * (weight / 100.0f));
		}
	}

	/// <summary>A unit's level by its exp (data/unit_exp.json).</summary>
	int UnitLv(ulong exp)
	{
		return m_master["unit_exp"].AsArray().Where(r => (ulong)r["exp"] <= exp).Select(r => (int)r["lv"]).DefaultIfEmpty(1).Max();
	}

	/// <summary>Oil refilled with 10000 gold or 10 coins (free ones first): the client sends what it expects to be left
	/// (nextGold, or nextMoney and nextMoneyBonus), which tells which it paid with.</summary>
	JsonObject SendOilRecov(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		bool gold = p.Gold >= OIL_RECOV_GOLD && req.Long("nextGold") == p.Gold - OIL_RECOV_GOLD;
		bool coins = !gold && req.Long("nextMoney") + req.Long("nextMoneyBonus") + OIL_RECOV_COIN == p.Money + p.MoneyBonus;
		if (req.Long("plusOil") == OIL_RECOV && (gold || coins && SpendCoins(p, OIL_RECOV_COIN, false, out _, out _)))
		{
			if (gold) p.Gold -= OIL_RECOV_GOLD;
			p.Oil += OIL_RECOV;
		}
		return new JsonObject { ["oil"] = p.Oil, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT) };
	}

	/// <summary>A supply can used: its item_value in oil.</summary>
	JsonObject UseItem(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		JsonObject item = Row("items", "item_id", req.Long("itemId"));
		if (item != null && (int)item["item_type"] == ITEM_TYPE_OIL && TakeItem(p, (int)req.Long("itemId"), 1)) p.Oil += (uint)item["item_value"];
		return new JsonObject { ["oil"] = p.Oil, ["gold"] = p.Gold, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT) };
	}
}
