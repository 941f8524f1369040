// Game-server stand-in: the PvP exercises and the special exercises (data/exercises.json). A commander's points (BP) give the
// class (ranks) and the place among the players and the rivals of the data (commanders the server runs, so that a lone player
// has opponents and rankers). A sortie spends one of five, which come back one every two hours, or all at once for an
// exercises ticket or 10 coins. The opponents offered are the commanders nearest in points, drawn anew once a period for free
// or at once for a coin. A result adds points for a victory, with the rewards and degree of each class reached. The special
// exercises offer the day's map of the data to two of the player's teams. The week ends by the server's clock (data/config.json):
// the season closes before its end and is locked after it while its rewards are reckoned, and at its turn a ranked player gets
// the class's and the place's rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// the exercises team (GlobalData.GetUserFormationExercisesData)
	const int EXERCISES_TEAM = 6;
	// a sortie comes back every two hours (ExercisesMainMng.STAMINA_TIME_SEC); the coins for all of them (ExercisesStaminaDlg) and
	// for new opponents (ExercisesMainMng.USE_MONEY)
	const int STAMINA_SECONDS = 7200, STAMINA_HEAL_COIN = 10, OPPONENTS_COIN = 1;
	// the opponents offered, the rankers of the lobby, of the top list, and above and below the player in the list around them
	const int OPPONENTS = 3, TOP_RANKERS = 3, EXERCISES_TOP = 100, EXERCISES_AROUND = 5;
	// ExercisesData.RankUpReward.RankUpRewardType
	const int REWARD_MONEY = 1, REWARD_ITEM = 4;

	/// <summary>The season's state (ExercisesData.ServerStatuses) by the server's clock: 0 open; 1 closing, the week's last
	/// exercises_closing_minutes (data/config.json), when the battles under way still count; 2 locked, the next week's first
	/// exercises_locked_minutes, while the week's class rewards are reckoned. A test may set it instead.</summary>
	public int ExercisesStatus
	{
		get { return m_exercisesStatus ?? SeasonStatus(DateTime.Now); }
		set { m_exercisesStatus = value; }
	}

	int? m_exercisesStatus;

	readonly List<Player> m_rivals = new List<Player>();

	void RegisterExercises()
	{
		foreach (JsonNode row in m_master["exercises"]["rivals"].AsArray())
		{
			var rival = new Player((ulong)row["id"], 0, (string)row["name"])
			{
				Exp = (ulong)row["exp"], Bp = (uint)row["bp"], BpMax = (uint)row["bp"], Degree = (ulong)row["degree"],
				WinCount = (uint)row["wins"], LoseCount = (uint)row["losses"],
			};
			JsonArray units = row["units"].AsArray();
			for (int i = 0; i < units.Count; i++)
			{
				var unit = new Player.Unit { PcardId = rival.Id * 10 + (ulong)i + 1, CardId = (uint)units[i]["card_id"], Rare = (byte)units[i]["rare"], Exp = (ulong)units[i]["exp"] };
				rival.Units.Add(unit);
				rival.Formations[EXERCISES_TEAM].PcardId[i] = unit.PcardId;
			}
			rival.HomeChar = rival.Units[0].PcardId;
			m_rivals.Add(rival);
		}
		m_api["GetExercisesData"] = GetExercisesData;
		m_api["UpdateStamina"] = req => Exercises(req, p => StaminaJson(p, true));
		m_api["SendExercisesStart"] = req => Exercises(req, p =>
		{
			if (p.Stamina == 0) return StaminaJson(p, false);
			if (p.Stamina == EXERCISES_STAMINA_MAX) p.StaminaTime = DateTime.Now;
			p.Stamina--;
			p.ExercisesStarted = true;
			return StaminaJson(p, true);
		});
		m_api["SendExercisesStaminaHealMoney"] = req => Exercises(req, p => Pay(p, STAMINA_HEAL_COIN, p.Stamina < EXERCISES_STAMINA_MAX, () => p.Stamina = EXERCISES_STAMINA_MAX));
		m_api["SendExercisesEnemyUpdateMoney"] = req => Exercises(req, p => Pay(p, OPPONENTS_COIN, true, () => p.OpponentsPaid = true));
		m_api["GetExercisesEnemy"] = req => Exercises(req, p => GetExercisesEnemy(p, req["ForceChange"] == "1"));
		m_api["GetExercisesRanker"] = req => Exercises(req, p => RankersJson(Ranked().Take(EXERCISES_TOP), new JsonObject()));
		m_api["GetExercisesUserRanking"] = req => Exercises(req, p =>
		{
			List<Player> ranked = Ranked();
			int at = ranked.IndexOf(p), from = Math.Max(0, at - EXERCISES_AROUND);
			return RankersJson(at < 0 ? ranked.Take(0) : ranked.Skip(from).Take(at - from + EXERCISES_AROUND + 1), new JsonObject());
		});
		m_api["GetSpecialExercisesData"] = GetSpecialExercisesData;
	}

	/// <summary>The end of the exercises week under way at a time: the next midnight that begins the weekday of data/config.json
	/// exercises_week_end_day (1: the week ends with Sunday, as the lobby counts its days).</summary>
	DateTime WeekEnd(DateTime time)
	{
		int days = (Config("exercises_week_end_day") - (int)time.DayOfWeek + 7) % 7;
		return time.Date.AddDays(days == 0 ? 7 : days);
	}

	int SeasonStatus(DateTime now)
	{
		DateTime end = WeekEnd(now);
		if (now >= end.AddMinutes(-Config("exercises_closing_minutes"))) return EXERCISES_CLOSING;
		return now < end.AddDays(-7).AddMinutes(Config("exercises_locked_minutes")) ? EXERCISES_LOCKED : EXERCISES_AVAILABLE;
	}

	/// <summary>The week's turn for a player, once its week and the reckoning after it are over: a ranked commander gets the class
	/// reward (the weekly_money and weekly_core of the class of the points) and a ranker's reward by the place (ranker_rewards, with
	/// its degree), each told by a present of the kinds the home screen shows once and the present box leaves out
	/// (PRESENT_TYPE.RANK_REWARD_*, rare the class or the place); the week's points are kept (bp_max_prev_week), and the player's
	/// next week begins.</summary>
	void TurnExercisesWeek(Player p)
	{
		DateTime now = DateTime.Now;
		if (now < p.ExercisesWeekEnd.AddMinutes(Config("exercises_locked_minutes"))) return;
		JsonNode data = m_master["exercises"];
		if (p.Bp > 0)
		{
			const string info = "演習 週間報酬";
			JsonNode rank = data["ranks"].AsArray().Last(r => (uint)r["bp"] <= p.Bp);
			p.MoneyBonus += (uint)rank["weekly_money"];
			p.AddItem(ITEM_CORE_CUBE, (uint)rank["weekly_core"]);
			AddPresent(p, PRESENT_RANK_MONEY, 0, (ulong)rank["weekly_money"], info).Rare = (byte)rank["rank_id"];
			AddPresent(p, PRESENT_RANK_ITEM, ITEM_CORE_CUBE, (ulong)rank["weekly_core"], info).Rare = (byte)rank["rank_id"];
			int order = ExercisesOrder(p);
			JsonNode top = data["ranker_rewards"].AsArray().FirstOrDefault(r => (int)r["rank"] <= order && order <= (int)r["rank_border"]);
			for (int i = 0; top != null && i < 2; i++)
			{
				int item = (int)top["item_id" + i];
				p.AddItem(item, (uint)top["item_num" + i]);
				AddPresent(p, PRESENT_RANK_TOP, (uint)item, (ulong)top["item_num" + i], info).Rare = (byte)order;
			}
			int degree = top == null ? 0 : (int)top["degree_id"];
			if (degree != 0 && !p.Degrees.Contains(degree)) p.Degrees.Add(degree);
		}
		p.BpPrevWeek = p.Bp;
		p.ExercisesWeekEnd = WeekEnd(now);
	}

	/// <summary>An exercises call: answered while the season is open (its stamina brought up to date), else only the state.</summary>
	JsonObject Exercises(Request req, Func<Player, JsonObject> answer)
	{
		if (ExercisesStatus != EXERCISES_AVAILABLE) return new JsonObject { ["server_status"] = ExercisesStatus };
		RecoverStamina(req.Player);
		return answer(req.Player);
	}

	/// <summary>The sorties that came back since StaminaTime, one each STAMINA_SECONDS.</summary>
	static void RecoverStamina(Player p)
	{
		if (p.Stamina >= EXERCISES_STAMINA_MAX) return;
		int back = (int)((DateTime.Now - p.StaminaTime).TotalSeconds / STAMINA_SECONDS);
		p.Stamina = (uint)Math.Min(EXERCISES_STAMINA_MAX, p.Stamina + back);
		p.StaminaTime = p.StaminaTime.AddSeconds(back * STAMINA_SECONDS);
	}

	/// <summary>The sorties (ServerData.StaminaResult) and the seconds until the next one comes back.</summary>
	static JsonObject StaminaJson(Player p, bool result)
	{
		double left = STAMINA_SECONDS - (DateTime.Now - p.StaminaTime).TotalSeconds;
		return new JsonObject
		{
			["server_status"] = EXERCISES_AVAILABLE, ["stamina_result"] = result, ["stamina"] = p.Stamina,
			["stamina_cooldown_time"] = p.Stamina < EXERCISES_STAMINA_MAX ? Math.Max(1, (int)Math.Ceiling(left)) : 0,
		};
	}

	/// <summary>Something bought with coins (the free ones first, as the client's dialogs count them); refused (Locked) when it
	/// may not be bought or the coins are short.</summary>
	static JsonObject Pay(Player p, uint coins, bool may, Action give)
	{
		if (!may || !SpendCoins(p, coins, false, out _, out _)) return new JsonObject { ["server_status"] = EXERCISES_LOCKED };
		give();
		return new JsonObject { ["server_status"] = EXERCISES_AVAILABLE, ["money"] = p.Money, ["money_bonus"] = p.MoneyBonus };
	}

	/// <summary>A player or a rival by id, or null.</summary>
	Player Commander(ulong id)
	{
		Player p;
		return m_players.TryGetValue(id, out p) ? p : m_rivals.Find(r => r.Id == id);
	}

	/// <summary>The members of a commander's exercises team with their slots.</summary>
	static List<(int slot, Player.Unit unit)> Team(Player o)
	{
		return o.Formations[EXERCISES_TEAM].PcardId.Select((id, i) => (i, o.FindUnit(id))).Where(m => m.Item2 != null).ToList();
	}

	/// <summary>The commanders with points, the most first (on a tie, the older first).</summary>
	List<Player> Ranked()
	{
		return m_players.Values.Concat(m_rivals).Where(o => o.Bp > 0).OrderByDescending(o => o.Bp).ThenBy(o => o.Id).ToList();
	}

	/// <summary>A commander's place: one more than the commanders with more points (a tie shares it).</summary>
	int ExercisesOrder(Player p)
	{
		return 1 + m_players.Values.Concat(m_rivals).Count(o => o.Bp > p.Bp);
	}

	/// <summary>A copy of the row's fields; "to=from" renames one.</summary>
	static JsonObject Pick(JsonNode row, params string[] fields)
	{
		var picked = new JsonObject();
		foreach (string field in fields)
		{
			string[] names = field.Split('=');
			picked[names[0]] = row[names[names.Length - 1]]?.DeepClone();
		}
		return picked;
	}

	/// <summary>The lobby: the player's points, record, sorties and place, the classes with their rewards, the ranking rewards and
	/// the top rankers. A player without points is not ranked yet (order -1).</summary>
	JsonObject GetExercisesData(Request req)
	{
		TurnExercisesWeek(req.Player);
		return Exercises(req, p =>
		{
			JsonNode data = m_master["exercises"];
			JsonArray ranks = data["ranks"].AsArray();
			return RankersJson(Ranked().Take(TOP_RANKERS), new JsonObject
			{
				["server_status"] = EXERCISES_AVAILABLE, ["bp"] = p.Bp, ["bp_max"] = p.BpMax,
				["bp_max_prev_week"] = p.BpPrevWeek, ["bp_max_after_reset"] = p.BpMax,
				["win_count"] = p.WinCount, ["lose_count"] = p.LoseCount, ["cv_count"] = p.WinStreak,
				["stamina"] = p.Stamina, ["stamina_time"] = p.StaminaTime.ToString(DATE_FORMAT),
				["battle_type"] = data["battle_type"].DeepClone(), ["order"] = p.Bp > 0 ? ExercisesOrder(p) : -1,
				["rank_data"] = new JsonArray(ranks.Select(r => (JsonNode)Pick(r, "rank_id", "name", "bp", "bp_limit", "class_id=rank_id")).ToArray()),
				["total_bp_reward_data"] = new JsonArray(ranks.Where(r => (int)r["money"] + (int)r["core"] > 0)
					.Select(r => (JsonNode)Pick(r, "id=rank_id", "bp", "money", "core")).ToArray()),
				["weekly_bp_reward_data"] = new JsonArray(ranks.Select(r => (JsonNode)Pick(r, "id=rank_id", "bp", "bp_limit", "money=weekly_money", "core=weekly_core")).ToArray()),
				["ranker_reward_data"] = new JsonArray(data["ranker_rewards"].AsArray().Select(r =>
				{
					JsonObject reward = r.DeepClone().AsObject();
					reward["degree_name"] = (string)Row("degrees", "degree_id", (int)r["degree_id"])?["degree_name"] ?? string.Empty;
					return (JsonNode)reward;
				}).ToArray()),
			});
		});
	}

	/// <summary>Adds the rankers (ExercisesRankerData: the team's leader and its members' figures for the team power) to the
	/// answer, with their teams' equipment and costumes.</summary>
	JsonObject RankersJson(IEnumerable<Player> rankers, JsonObject answer)
	{
		var list = new JsonArray();
		var equips = new JsonArray();
		var costumes = new JsonArray();
		foreach (Player o in rankers)
		{
			List<JsonObject> units = TeamJson(o, equips, costumes).Select(m => m.unit).ToList();
			var ranker = new JsonObject
			{
				["id"] = o.Id, ["exp"] = o.Exp, ["name"] = o.Name, ["order"] = ExercisesOrder(o), ["bp"] = o.Bp,
				["unit"] = units.Count > 0 ? units[0].DeepClone() : UnitJson(o.FindUnit(o.HomeChar) ?? o.Units[0]),
			};
			foreach (string field in new[] { "unit_name=name", "pcard_id", "form_hp=base_hp", "form_atk=base_atk", "form_spd=aks", "form_def=base_def",
				"form_exp=exp", "form_rare=rare", "form_skill_0=skill_lv0", "form_skill_sp=skill_lv_sp", "pitem_id0", "pitem_id1", "pitem_id2", "pitem_id3", "form_grow=grow_id" })
			{
				string[] names = field.Split('=');
				ranker[names[0]] = new JsonArray(units.Select(u => u[names[names.Length - 1]].DeepClone()).ToArray());
			}
			list.Add(ranker);
		}
		answer["server_status"] = EXERCISES_AVAILABLE;
		answer["ranker_data"] = list;
		answer["ranker_equip_data"] = equips;
		answer["costume_possesion"] = costumes;
		return answer;
	}

	/// <summary>A commander's exercises team (U with their slots), their equipment and costumes added to the lists given.</summary>
	List<(int slot, JsonObject unit)> TeamJson(Player o, JsonArray equips, JsonArray costumes)
	{
		var team = new List<(int, JsonObject)>();
		foreach (var member in Team(o))
		{
			team.Add((member.slot, UnitJson(member.unit)));
			foreach (Player.Equip e in o.Equips) if (Array.IndexOf(member.unit.PitemId, e.PitemId) >= 0) equips.Add(EquipJson(e));
			foreach (Player.Costume c in o.Costumes) if (c.PcostumeId == member.unit.EquipPcostumeId) costumes.Add(CostumeJson(c));
		}
		return team;
	}

	/// <summary>The opponents offered: drawn on the first call, and again when asked (ForceChange) once the period of
	/// exercises_enemy_change_minutes (counted from the account's start) has turned since the last draw, or when a change is
	/// bought. A draw takes the commanders with a team nearest in points, those not offered last time first.</summary>
	JsonObject GetExercisesEnemy(Player p, bool force)
	{
		DateTime now = DateTime.Now;
		double period = Config("exercises_enemy_change_minutes") * 60;
		double left = period - (now - p.Created).TotalSeconds % period;
		bool change = p.Opponents.Count == 0 || force && (p.OpponentsPaid || p.OpponentsTime < now.AddSeconds(left - period));
		if (change)
		{
			var offered = new HashSet<ulong>(p.Opponents);
			List<ulong> drawn = m_players.Values.Concat(m_rivals).Where(o => o != p && Team(o).Count > 0).OrderBy(o => offered.Contains(o.Id))
				.ThenBy(o => Math.Abs((long)o.Bp - p.Bp)).ThenBy(o => o.Id).Take(OPPONENTS).Select(o => o.Id).ToList();
			p.Opponents.Clear();
			p.Opponents.AddRange(drawn);
			p.OpponentsTime = now;
			p.OpponentsPaid = false;
		}
		var enemies = new JsonArray();
		var equips = new JsonArray();
		var costumes = new JsonArray();
		var grows = new SortedDictionary<long, JsonObject>();
		foreach (Player o in p.Opponents.Select(Commander).Where(o => o != null && Team(o).Count > 0))
		{
			var team = TeamJson(o, equips, costumes);
			foreach (var member in team) grows[(long)member.unit["grow_id"]] = Row("grow", "grow_id", (long)member.unit["grow_id"]);
			enemies.Add(new JsonObject
			{
				["id"] = o.Id, ["name"] = o.Name, ["degree_id"] = o.Degree, ["exp"] = o.Exp, ["bp"] = o.Bp,
				["form_index"] = new JsonArray(team.Select(m => (JsonNode)m.slot).ToArray()),
				["formation"] = new JsonArray(team.Select(m => (JsonNode)m.unit).ToArray()),
			});
		}
		return new JsonObject
		{
			["server_status"] = EXERCISES_AVAILABLE, ["enemy_updated"] = change && force ? 1 : 0, ["enemy_change_remaining_time"] = (int)left,
			["enemy_data"] = enemies, ["enemy_equip_data"] = equips, ["costume_possesion"] = costumes, ["grow_table"] = Rows(grows.Values),
		};
	}

	/// <summary>The answer to GetQuestResult for an exercises battle (exercises=1), for the battle's GetQuestResult to give: a
	/// result after a sortie against a commander counts (not while the season is locked): a victory adds win_bp and a tenth of
	/// the points the opponent has above the player's, raised by the costumes' bonus (plus_interpersonal_point %); a defeat ends
	/// the streak. Each class reached gives its cubes, and its coins the first time ever, and its degree.</summary>
	JsonObject ExercisesResult(Request req)
	{
		Player p = req.Player;
		if (ExercisesStatus == EXERCISES_LOCKED) return new JsonObject { ["server_status"] = ExercisesStatus };
		RecoverOil(p);
		JsonNode data = m_master["exercises"];
		Player enemy = p.ExercisesStarted ? Commander(req.ULong("enemyPlayerId")) : null;
		uint before = p.Bp, maxBefore = p.BpMax, money = 0, core = 0;
		int degree = 0;
		if (enemy != null)
		{
			// the iron the client adds to every result
			p.Iron += RESULT_IRON;
			if (req["result"] == "1")
			{
				p.WinCount++;
				p.WinStreak++;
				p.Bp += (uint)(((int)data["win_bp"] + Math.Max(0, (long)enemy.Bp - before) / 10) * (100 + req.Long("plus_interpersonal_point")) / 100);
			}
			else
			{
				p.LoseCount++;
				p.WinStreak = 0;
			}
			p.BpMax = Math.Max(p.BpMax, p.Bp);
			foreach (JsonNode rank in data["ranks"].AsArray().Where(r => (uint)r["bp"] > before && (uint)r["bp"] <= p.Bp))
			{
				if ((uint)rank["bp"] > maxBefore) money += (uint)rank["money"];
				core += (uint)rank["core"];
				int id = (int)rank["degree_id"];
				if (id != 0 && !p.Degrees.Contains(id)) p.Degrees.Add(degree = id);
			}
			p.MoneyBonus += money;
			p.AddItem(ITEM_CORE_CUBE, core);
		}
		p.ExercisesStarted = false;
		var answer = new JsonObject
		{
			["server_status"] = ExercisesStatus, ["exp_result"] = 0, ["gold"] = 0, ["iron"] = 0, ["unit_exp"] = 0,
			// the client adds the class's coins itself when it shows them
			["money_bonus"] = p.MoneyBonus - money,
			["exercises_reply"] = new JsonObject { ["bp"] = before, ["bp_result"] = p.Bp - before }, ["degree_id"] = degree,
			["oil"] = p.Oil, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT),
		};
		if (money > 0)
		{
			answer["reward_item_type1"] = REWARD_MONEY;
			answer["reward_item_id1"] = 0;
			answer["reward_item_desc1"] = "萌えコイン";
			answer["reward_item_amount1"] = money;
		}
		if (core > 0)
		{
			answer["reward_item_type2"] = REWARD_ITEM;
			answer["reward_item_id2"] = ITEM_CORE_CUBE;
			answer["reward_item_desc2"] = (string)Row("items", "item_id", ITEM_CORE_CUBE)["item_name"];
			answer["reward_item_amount2"] = core;
		}
		return answer;
	}

	/// <summary>The special exercises of the day: its map, the two teams of the player's that fight it, the weapons of its enemies,
	/// its rewards and the player's challenges.</summary>
	JsonObject GetSpecialExercisesData(Request req)
	{
		JsonNode row = SpecialToday();
		JsonObject group = Pick(row, "map_id", "map_name", "country_id", "battle_type", "form_index0", "form_index1");
		group["challenge_count"] = req.Player.SpecialChallenges;
		JsonArray enemies = row["enemies"].AsArray();
		for (int i = 0; i < enemies.Count; i++) group["enemy" + i] = Row("units", "card_id", (long)enemies[i])["weapon"].DeepClone();
		group["item_data"] = new JsonArray(row["items"].AsArray().Select(it => (JsonNode)ItemJson((int)it["item_id"], (uint)it["num"])).ToArray());
		return new JsonObject { ["special_exercises_data_group"] = group };
	}

	/// <summary>The special exercises of the day: a row of data/exercises.json's special by the weekday.</summary>
	JsonNode SpecialToday()
	{
		JsonArray rows = m_master["exercises"]["special"].AsArray();
		return rows[(int)DateTime.Today.DayOfWeek % rows.Count];
	}

	/// <summary>A special exercises' map in the form of a quest map, for its battle: the row's enemies (of its enemy_rare and
	/// enemy_exp) on its field (battle_type), without drops; null for another id.</summary>
	JsonNode SpecialMap(ulong mapId)
	{
		JsonNode row = m_master["exercises"]["special"].AsArray().FirstOrDefault(r => (ulong)r["map_id"] == mapId);
		if (row == null) return null;
		JsonArray enemies = row["enemies"].AsArray();
		var map = new JsonObject();
		for (int i = 0; i < 6; i++)
		{
			map["enemy_id" + i] = i < enemies.Count ? (long)enemies[i] : 0;
			map["enemy_rare" + i] = row["enemy_rare"].DeepClone();
			map["enemy_exp" + i] = row["enemy_exp"].DeepClone();
			map["wave_bg" + i / 2] = row["battle_type"].DeepClone();
		}
		for (int i = 0; i < 4; i++) map["item_id" + i] = 0;
		return map;
	}

	/// <summary>The answer to GetQuestResult for the special exercises (special=1): a result on the day's map counts a challenge
	/// and brings the iron of every result; a victory adds the row's exp, and its unit_exp to each member of its two teams (to one
	/// in both twice, as the client adds it), and gives the row's rewards.</summary>
	JsonObject SpecialExercisesResult(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		JsonNode row = SpecialToday();
		bool today = (ulong)row["map_id"] == req.ULong("map_id");
		uint exp = 0, unitExp = 0;
		var drops = new JsonArray();
		if (today)
		{
			p.SpecialChallenges++;
			p.Iron += RESULT_IRON;
		}
		if (today && req["result"] == "1")
		{
			exp = (uint)row["exp"];
			unitExp = (uint)row["unit_exp"];
			p.Exp += exp;
			foreach (string form in new[] { "form_index0", "form_index1" })
			{
				foreach (Player.Unit u in p.Formations[(int)row[form]].PcardId.Select(p.FindUnit).Where(u => u != null)) u.Exp = Math.Min(u.Exp + unitExp, ExpMax(u));
			}
			foreach (JsonNode item in row["items"].AsArray())
			{
				int id = (int)item["item_id"];
				p.AddItem(id, (uint)item["num"]);
				drops.Add(ItemJson(id, p.ItemCount(id)));
			}
		}
		return new JsonObject
		{
			["server_status"] = EXERCISES_AVAILABLE, ["exp_result"] = exp, ["gold"] = 0, ["iron"] = 0, ["money_bonus"] = p.MoneyBonus,
			["unit_exp"] = unitExp, ["drop_item"] = drops, ["oil"] = p.Oil, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT),
		};
	}
}
