// Game-server stand-in: the player's whole state (GetGlobalData), a new player's starting state (data/new_player.json), and the
// JSON forms of what a player owns, which the other areas answer with too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

	// GlobalData.PRESENT_TYPE
	const byte PRESENT_MONEY = 1, PRESENT_GOLD = 2, PRESENT_IRON = 3, PRESENT_ITEM = 4, PRESENT_UNIT = 5, PRESENT_COSTUME = 6, PRESENT_DEGREE = 7,
		PRESENT_RANK_TOP = 8, PRESENT_RANK_MONEY = 9, PRESENT_RANK_ITEM = 10;
	// GlobalData.ITEM_TYPE.OIL: supply cans, whose item_value is the oil they give
	const int ITEM_TYPE_OIL = 1;

	/// <summary>The next pcard, pitem, pcostume or present id: one sequence for the whole server, so that no two things share an id
	/// (the client keeps other players' units beside its own).</summary>
	ulong m_nextId = 1000001;

	void RegisterGlobal()
	{
		m_api["GetGlobalData"] = GetGlobalData;
	}

	/// <summary>A copy of the row of data/TABLE.json whose KEY is id, or null.</summary>
	JsonObject Row(string table, string key, long id)
	{
		JsonNode rows;
		if (!m_master.TryGetPropertyValue(table, out rows)) return null;
		foreach (JsonNode row in rows.AsArray())
		{
			if ((long)row[key] == id) return row.DeepClone().AsObject();
		}
		return null;
	}

	/// <summary>A value of data/config.json.</summary>
	int Config(string name)
	{
		return (int)m_master["config"][name];
	}

	/// <summary>The starting state of a new account (data/new_player.json).</summary>
	void NewPlayer(Player p)
	{
		JsonNode start = Master("new_player");
		foreach (JsonNode card in start["units"].AsArray()) GiveUnit(p, (uint)card).NewFlg = 0;
		p.HomeChar = p.HelpChar = p.Units[0].PcardId;
		JsonArray team = start["formation"].AsArray();
		for (int i = 0; i < team.Count && i < p.Formations[0].PcardId.Length; i++)
		{
			p.Formations[0].PcardId[i] = p.Units.First(u => u.CardId == (uint)team[i]).PcardId;
		}
		p.Oil = OilMax(p.Exp);
		p.OilTime = DateTime.Now;
		p.Gold = (uint)start["gold"];
		p.Money = (uint)start["money"];
		p.MoneyBonus = (uint)start["money_bonus"];
		p.Iron = (uint)start["iron"];
		p.Degree = (ulong)start["degree"];
		p.Degrees.Add((int)p.Degree);
		p.TutorialStep = (ushort)start["tutorial_step"];
		foreach (JsonNode item in start["items"].AsArray()) p.Items[(int)item["item_id"]] = (uint)item["num"];
		foreach (JsonNode equip in start["equips"].AsArray()) p.Equips.Add(new Player.Equip { PitemId = m_nextId++, ItemId = (ushort)equip });
		foreach (JsonNode present in start["presents"].AsArray()) AddPresent(p, present, (string)present["info"]);
		p.ExercisesWeekEnd = WeekEnd(p.Created);
		// the names that were pre-registered before the service began (data/config.json) have its reward to collect
		if (m_master["config"]["pre_registered_names"].AsArray().Any(n => (string)n == p.Name)) p.PreRegistered = p.Created;
	}

	JsonObject GetGlobalData(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		TurnExercisesWeek(p);
		var units = new JsonArray();
		foreach (Player.Unit u in p.Units) units.Add(UnitJson(u));
		var items = new JsonArray();
		foreach (var item in p.Items) items.Add(ItemJson(item.Key, item.Value));
		var equips = new JsonArray();
		foreach (Player.Equip e in p.Equips) equips.Add(EquipJson(e));
		var costumes = new JsonArray();
		foreach (Player.Costume c in p.Costumes) costumes.Add(CostumeJson(c));
		JsonNode tutorial = Master("tutorial");
		int changeSeconds = Config("exercises_enemy_change_minutes") * 60;
		return new JsonObject
		{
			["unit_data"] = units,
			["unit_grow_table"] = Master("grow"),
			["unit_exp_table"] = Master("unit_exp"),
			["skill_data"] = Master("skills"),
			["formation_formard_index"] = p.FormationIndex,
			["formation"] = FormationsJson(p),
			["formation_effect_data"] = Master("formation_effects"),
			["user_data"] = UserDataJson(p),
			["user_grow_data"] = Master("user_grow"),
			["item_data"] = items,
			["equip_data"] = equips,
			["equip_bonus_table"] = Master("equip_bonus"),
			["evo_table"] = Master("evolution"),
			["present_data"] = PresentsJson(p),
			["present_max"] = Config("present_max"),
			["present_limit"] = Config("present_limit"),
			["tutorial_step_data"] = tutorial["step"].DeepClone(),
			["tutorial_first_data"] = tutorial["first"].DeepClone(),
			["tutorial_unit_data"] = tutorial["unit"].DeepClone(),
			["voice_data"] = Master("voices"),
			["costume_data"] = Master("costumes"),
			["costume_possesion"] = costumes,
			["passive_skill_data"] = Master("passive_skills"),
			["skill_lv_table"] = Master("skill_lv"),
			["item_id_max"] = Master("items").AsArray().Max(i => (int)i["item_id"]),
			// the exercises' enemies change every few minutes, counted from the account's start
			["enemy_change_remaining_time"] = changeSeconds - (int)(DateTime.Now - p.Created).TotalSeconds % changeSeconds,
			["shop_gold_buy"] = m_master["config"]["shop_gold_buy"].DeepClone(),
			["ChargedThisMonth"] = p.ChargedThisMonth,
		};
	}

	/// <summary>The commander level's oil limit (data/user_grow.json), as GlobalData.GetUserOilMax without VIP: nothing can be
	/// bought here, so no player has a VIP level.</summary>
	uint OilMax(ulong exp)
	{
		JsonArray rows = m_master["user_grow"].AsArray();
		for (int i = 0; i < rows.Count - 1; i++)
		{
			if ((ulong)rows[i]["exp"] <= exp && (ulong)rows[i + 1]["exp"] > exp) return (uint)rows[i]["oil"];
		}
		return (uint)rows[rows.Count - 1]["oil"];
	}

	/// <summary>Oil comes back one a step (data/config.json oil_recovery_seconds) up to the limit; OilTime is the start of the step
	/// under way.</summary>
	void RecoverOil(Player p)
	{
		uint max = OilMax(p.Exp);
		DateTime now = DateTime.Now;
		int step = Config("oil_recovery_seconds");
		long steps = (long)((now - p.OilTime).TotalSeconds / step);
		if (p.Oil >= max)
		{
			p.OilTime = now;
		}
		else if (p.Oil + steps >= max)
		{
			p.Oil = max;
			p.OilTime = now;
		}
		else if (steps > 0)
		{
			p.Oil += (uint)steps;
			p.OilTime = p.OilTime.AddSeconds(steps * step);
		}
	}

	Player.Unit GiveUnit(Player p, uint cardId)
	{
		JsonObject card = Row("units", "card_id", cardId);
		var unit = new Player.Unit { PcardId = m_nextId++, CardId = cardId, Rare = card == null ? (byte)1 : (byte)card["rare"], NewFlg = 1 };
		p.Units.Add(unit);
		return unit;
	}

	/// <summary>A present of the master data: {type, id, num}, and a unit's rarity (rare) where it is not its card's.</summary>
	Player.Present AddPresent(Player p, JsonNode gift, string info)
	{
		Player.Present present = AddPresent(p, (byte)gift["type"], (uint)gift["id"], (ulong)gift["num"], info);
		if (gift["rare"] != null) present.Rare = (byte)gift["rare"];
		return present;
	}

	/// <summary>Puts a present (GlobalData.PRESENT_TYPE) in the player's present box, named from the master data.</summary>
	Player.Present AddPresent(Player p, byte type, uint id, ulong num, string info)
	{
		var present = new Player.Present { PresentId = m_nextId++, Type = type, Id = id, Num = num, Info = info, Rare = 1 };
		JsonObject row = null;
		switch (type)
		{
			case PRESENT_MONEY: case PRESENT_RANK_MONEY: present.Name = "萌えコイン"; break;
			case PRESENT_GOLD: present.Name = "ゴールド"; break;
			case PRESENT_IRON: present.Name = "萌えポイント"; break;
			case PRESENT_ITEM: row = Row("items", "item_id", id); present.Name = (string)row["item_name"]; break;
			case PRESENT_UNIT: row = Row("units", "card_id", id); present.Name = (string)row["name"]; break;
			case PRESENT_COSTUME: present.Name = (string)Row("costumes", "costume_id", id)["costume_name"]; break;
			case PRESENT_DEGREE: present.Name = (string)Row("degrees", "degree_id", id)["degree_name"]; break;
			case PRESENT_RANK_TOP: case PRESENT_RANK_ITEM: present.Name = (string)Row("items", "item_id", id)["item_name"]; break;
		}
		if (row != null && row["rare"] != null) present.Rare = (byte)row["rare"];
		p.Presents.Add(present);
		return present;
	}

	/// <summary>A login-bonus style reward row {money, gold, iron, item_id, item_num} as a present.</summary>
	void AddRewardPresent(Player p, JsonNode reward, string info)
	{
		if ((uint)reward["money"] > 0) AddPresent(p, PRESENT_MONEY, 0, (uint)reward["money"], info);
		if ((uint)reward["gold"] > 0) AddPresent(p, PRESENT_GOLD, 0, (uint)reward["gold"], info);
		if ((uint)reward["iron"] > 0) AddPresent(p, PRESENT_IRON, 0, (uint)reward["iron"], info);
		if ((uint)reward["item_id"] > 0) AddPresent(p, PRESENT_ITEM, (uint)reward["item_id"], (uint)reward["item_num"], info);
	}

	/// <summary>The present box: presents older than present_limit days are gone; received ones stay as the history.</summary>
	JsonArray PresentsJson(Player p)
	{
		DateTime limit = DateTime.Now.AddDays(-Config("present_limit"));
		p.Presents.RemoveAll(present => present.Upd < limit);
		var list = new JsonArray();
		foreach (Player.Present present in p.Presents) list.Add(PresentJson(present));
		return list;
	}

	static JsonObject PresentJson(Player.Present p)
	{
		return new JsonObject
		{
			["present_id"] = p.PresentId, ["received"] = p.Received ? 1 : 0, ["type"] = p.Type, ["name"] = p.Name, ["info"] = p.Info,
			["id"] = p.Id, ["rare"] = p.Rare, ["show_flg"] = p.Shown ? 1 : 0, ["num"] = p.Num, ["upd"] = p.Upd.ToString(DATE_FORMAT),
		};
	}

	static JsonObject UserDataJson(Player p)
	{
		return new JsonObject
		{
			["id"] = p.Id, ["exp"] = p.Exp, ["unit_box_lv"] = p.UnitBoxLv, ["name"] = p.Name, ["home_char"] = p.HomeChar, ["help_char"] = p.HelpChar,
			["oil"] = p.Oil, ["money"] = p.Money, ["money_bonus"] = p.MoneyBonus, ["money_total"] = p.MoneyTotal, ["gold"] = p.Gold, ["iron"] = p.Iron,
			["a_word"] = p.AWord, ["degree"] = p.Degree, ["tutorial_step"] = p.TutorialStep, ["tutorial_flg"] = p.TutorialFlg,
			["new_player_time"] = p.Created.ToString(DATE_FORMAT), ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT),
			["has_inheriting_code_set"] = p.InheritingCodeSet,
		};
	}

	/// <summary>A unit: its card (data/units.json) with what belongs to this one.</summary>
	JsonObject UnitJson(Player.Unit u)
	{
		JsonObject unit = CardRow(u.CardId, u.Rare) ?? Row("units", "card_id", u.CardId) ?? new JsonObject();
		unit["pcard_id"] = u.PcardId;
		unit["card_id"] = u.CardId;
		unit["ori_card_id"] = u.CardId;
		unit["rare"] = u.Rare;
		unit["exp"] = u.Exp;
		unit["limit_break_lv"] = u.LimitBreakLv;
		unit["lock_flg"] = u.LockFlg;
		unit["new_flg"] = u.NewFlg;
		unit["equip_pcostume_id"] = u.EquipPcostumeId;
		for (int i = 0; i < u.PitemId.Length; i++) unit["pitem_id" + i] = u.PitemId[i];
		unit["skill_lv0"] = u.SkillLv0;
		unit["skill_lv1"] = u.SkillLv1;
		unit["skill_lv_sp"] = u.SkillLvSp;
		return unit;
	}

	/// <summary>Adds to an answer that hands out units the tables they need, each row once: their grow rows (under growKey), evolution
	/// rows (under evoKey) and skills (skill_data).</summary>
	JsonObject WithUnitTables(JsonObject answer, JsonArray units, string growKey, string evoKey)
	{
		var grows = new SortedDictionary<long, JsonObject>();
		var evos = new SortedDictionary<long, JsonObject>();
		var skills = new SortedDictionary<long, JsonObject>();
		foreach (JsonNode unit in units)
		{
			grows[(long)unit["grow_id"]] = Row("grow", "grow_id", (long)unit["grow_id"]);
			evos[(long)unit["evo_id"]] = Row("evolution", "evo_id", (long)unit["evo_id"]);
			foreach (string skill in new[] { "skill_id0", "skill_id1", "skill_id_sp" })
			{
				skills[(long)unit[skill]] = Row("skills", "skill_id", (long)unit[skill]);
			}
		}
		answer["unit_data"] = units;
		answer[growKey] = Rows(grows.Values);
		answer[evoKey] = Rows(evos.Values);
		answer["skill_data"] = Rows(skills.Values);
		return answer;
	}

	/// <summary>An item of data/items.json with the number owned.</summary>
	JsonObject ItemJson(int itemId, uint num)
	{
		JsonObject item = Row("items", "item_id", itemId) ?? new JsonObject { ["item_id"] = itemId };
		item["item_num"] = num;
		return item;
	}

	/// <summary>A piece of equipment: its kind (data/equips.json) with what belongs to this one.</summary>
	JsonObject EquipJson(Player.Equip e)
	{
		JsonObject equip = Row("equips", "item_id", e.ItemId) ?? new JsonObject { ["item_id"] = e.ItemId };
		equip["pitem_id"] = e.PitemId;
		equip["lock_flg"] = e.LockFlg;
		equip["limit_break_lv"] = e.LimitBreakLv;
		equip["bonus0"] = e.Bonus0;
		equip["bonus1"] = e.Bonus1;
		equip["bonus2"] = e.Bonus2;
		return equip;
	}

	static JsonObject CostumeJson(Player.Costume c)
	{
		return new JsonObject { ["pcostume_id"] = c.PcostumeId, ["costume_id"] = c.CostumeId };
	}

	/// <summary>The supply cans with the number the player has (oil_supply_can).</summary>
	JsonArray OilSupplyCans(Player p)
	{
		var cans = new JsonArray();
		foreach (JsonNode item in m_master["items"].AsArray())
		{
			if ((int)item["item_type"] == ITEM_TYPE_OIL) cans.Add(ItemJson((int)item["item_id"], p.ItemCount((int)item["item_id"])));
		}
		return cans;
	}

	/// <summary>Weekday quests played this week (the client counts what is left of QuestData.GetWeekCountMax()).</summary>
	static int DayOfTheWeekCount(Player p)
	{
		return p.DayOfTheWeekCount.HasValue && p.DayOfTheWeekDay == WeekStart() ? p.DayOfTheWeekCount.Value : 0;
	}

	/// <summary>The Sunday that starts this week.</summary>
	static DateTime WeekStart()
	{
		return DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
	}

	/// <summary>Another player as a friend or helper (F): their lent unit with its equipment and costume into items / costumes.</summary>
	JsonObject FriendJson(Player other, byte connection, JsonArray items, JsonArray costumes)
	{
		var friend = new JsonObject
		{
			["player_id"] = other.Id, ["player_name"] = other.Name, ["exp"] = other.Exp,
			["login_log"] = (uint)(DateTime.Now - other.LastLogin).TotalMinutes,	// minutes since the last login
			["connection"] = connection, ["a_word"] = other.AWord, ["degree"] = other.Degree,
		};
		Player.Unit help = other.FindUnit(other.HelpChar);
		if (help != null)
		{
			friend["unit"] = UnitJson(help);
			foreach (Player.Equip e in other.Equips)
			{
				if (Array.IndexOf(help.PitemId, e.PitemId) >= 0) items.Add(EquipJson(e));
			}
			foreach (Player.Costume c in other.Costumes)
			{
				if (c.PcostumeId == help.EquipPcostumeId) costumes.Add(CostumeJson(c));
			}
		}
		return friend;
	}
}
