// Game-server stand-in: the gacha. data/gacha.json holds the pages (GachaData.GACHA_TYPE by gacha_type) with their prices
// and pools; a pull takes the price (coins, iron or a ticket), draws from the pool by its rates (par, in 1/100 %) with the
// server's seeded random (an SR ticket's pull from the SR-and-above rows, an SSR ticket's from the SSR ones), and puts the units
// in the player's box (the equipment gacha: an ore among the items). A keep gacha's pull waits until it is bought with paid
// coins or reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// the player's unit box: GlobalData.DEFAULT_CARD_MAX, plus CARD_BOX_LV_BONUS a box level
	const int UNIT_BOX_DEFAULT = 500, UNIT_BOX_LV_BONUS = 10;
	// NoticeMng: a notice of type 1 tells of an SSR (rare 5) from the gacha; an SR is rare 4
	const int NOTICE_GACHA = 1, RARE_SSR = 5, RARE_SR = 4;
	// the gacha log shows the last 100 pulls
	const int GACHA_LOG_MAX = 100;

	void RegisterGacha()
	{
		m_api["GetGachaData"] = req => new JsonObject { ["gacha_data"] = GachaPagesJson(req.Player) };
		m_api["SendGacha"] = SendGacha;
		m_api["GetGachaKeepUnitData"] = req => new JsonObject { ["keep_unit"] = KeepUnitsJson(req.Player, (uint)req.Long("gacha_id")) };
		m_api["SendGachaKeepChange"] = SendGachaKeepChange;
		m_api["ResetKeepGacha"] = ResetKeepGacha;
	}

	static int GachaType(JsonNode gacha) { return (int)gacha["gacha_type"]; }

	/// <summary>The pages with the player's state: the daily pull used today, the keep gacha's pull, the log.</summary>
	JsonArray GachaPagesJson(Player p)
	{
		var pages = new JsonArray();
		foreach (JsonNode row in m_master["gacha"].AsArray())
		{
			uint id = (uint)row["gacha_id"];
			Player.GachaKeep keep;
			p.GachaKeeps.TryGetValue(id, out keep);
			var info = new JsonArray();
			foreach (JsonNode entry in row["pool"].AsArray())
			{
				info.Add(new JsonObject { ["id"] = entry["id"].DeepClone(), ["name"] = DrawName(row, (uint)entry["id"]), ["rare"] = entry["rare"].DeepClone(), ["par"] = entry["par"].DeepClone() });
			}
			pages.Add(new JsonObject
			{
				["name"] = row["name"].DeepClone(), ["gacha_type"] = row["gacha_type"].DeepClone(), ["gacha_id"] = id,
				["credit"] = p.Money, ["credit_bonus"] = p.MoneyBonus,
				["daily"] = row["daily"].DeepClone(), ["daily_end"] = DailyUsed(p, id) ? 1 : 0, ["box"] = row["box"].DeepClone(),
				["normal_cost"] = row["normal_cost"].DeepClone(), ["daily_cost"] = row["daily_cost"].DeepClone(),
				["keep"] = keep != null && !keep.Bought ? 1 : 0, ["complete"] = keep != null && keep.Bought ? 1 : 0,
				["close"] = row["close"].DeepClone(), ["info_data"] = info, ["log_data"] = GachaLogJson(p, id),
			});
		}
		return pages;
	}

	static bool DailyUsed(Player p, uint gachaId)
	{
		DateTime day;
		return p.GachaDailyDay.TryGetValue(gachaId, out day) && day == DateTime.Today;
	}

	/// <summary>The name of what a pool entry gives: a unit, or an item of the equipment gacha.</summary>
	string DrawName(JsonNode gacha, uint id)
	{
		return GachaType(gacha) >= 300 && GachaType(gacha) < 400 ? (string)Row("items", "item_id", id)["item_name"] : (string)Row("units", "card_id", id)["name"];
	}

	/// <summary>The player's last pulls of a gacha, newest first.</summary>
	static JsonArray GachaLogJson(Player p, uint gachaId)
	{
		var log = new JsonArray();
		foreach (Player.GachaDraw d in p.GachaLog.Where(d => d.GachaId == gachaId).Reverse().Take(GACHA_LOG_MAX))
		{
			log.Add(new JsonObject { ["gacha_id"] = d.GachaId, ["name"] = d.Name, ["rare"] = d.Rare, ["time"] = d.Time.ToString("MM/dd HH:mm") });
		}
		return log;
	}

	int UnitBoxMax(Player p) { return UNIT_BOX_DEFAULT + p.UnitBoxLv * UNIT_BOX_LV_BONUS; }

	/// <summary>
	/// A pull (box: the 10x box, daily: the daily pull or the top ticket). The price is taken as GachaMng counts it: coins with
	/// the free ones first (the daily pull and the paid-only gacha take bought coins), iron, or one ticket; the keep gacha takes
	/// nothing until its pull is bought. sucess 0 when the gacha is closed, the price can't be paid, the daily pull was used today,
	/// the keep gacha holds a pull, or the units given would not fit in the box.
	/// </summary>
	JsonObject SendGacha(Request req)
	{
		Player p = req.Player;
		uint id = (uint)req.Long("gacha_id");
		bool box = req["box"] == "1", daily = req["daily"] == "1";
		JsonObject gacha = Row("gacha", "gacha_id", id);
		if (gacha == null || DateTime.Parse((string)gacha["close"]) < DateTime.Now)
		{
			return new JsonObject { ["sucess"] = 0 };
		}
		int type = GachaType(gacha);
		bool equip = type >= 300 && type < 400, keep = type >= 400;
		int count = keep || box && type < 100 ? 10 : 1;
		if ((daily && type < 100 && ((int)gacha["daily"] != 1 || DailyUsed(p, id))) || (keep && p.GachaKeeps.ContainsKey(id))
			|| (!equip && !keep && p.Units.Count + count > UnitBoxMax(p)) || !PayGacha(p, gacha, box, daily))
		{
			return new JsonObject { ["sucess"] = 0 };
		}
		if (daily && type < 100) p.GachaDailyDay[id] = DateTime.Today;

		// a pull paid with an SR ticket (the normal pull) draws SR and above, one with an SSR ticket (the daily pull) SSR
		int rare = type >= 100 && type < 400 && !box ? daily ? RARE_SSR : RARE_SR : 0;
		var draws = new List<Player.GachaDraw>();
		for (int i = 0; i < count; i++) draws.Add(Draw(gacha, rare));
		var answer = new JsonObject { ["sucess"] = 1 };
		if (equip)
		{
			uint item = draws[0].Id;
			p.AddItem((int)item, 1);
			answer["item_data"] = ItemJson((int)item, p.ItemCount((int)item));
			p.GachaLog.AddRange(draws);
		}
		else if (keep)
		{
			var kept = new Player.GachaKeep();
			kept.Units.AddRange(draws);
			p.GachaKeeps[id] = kept;
			answer["keep_unit"] = KeepUnitsJson(p, id);
		}
		else
		{
			var newcomers = new JsonArray();
			JsonArray units = GiveGachaUnits(p, draws, newcomers);
			WithUnitTables(answer, units, "grow_table", "evo_table");
			answer["new_get_unit"] = newcomers;
		}
		answer["gacha_data"] = GachaPagesJson(p);
		return answer;
	}

	bool PayGacha(Player p, JsonNode gacha, bool box, bool daily)
	{
		int type = GachaType(gacha);
		uint cost = box ? (uint)gacha["normal_cost"] * 10 : daily ? (uint)gacha["daily_cost"] : (uint)gacha["normal_cost"];
		if (type >= 100 && type < 400)
		{
			// GlobalData.Item_ID: GACHA_TICKET(_SR/_SSR) 1-3, EQUIP_GACHA_TICKET(_SR/_SSR) 39-41
			int ticket = (type >= 300 ? 39 : 1) + (box ? 0 : daily ? 2 : 1);
			if (!TakeItem(p, ticket, 1)) return false;
		}
		else if (type >= 20 && type < 30)
		{
			if (p.Iron < cost) return false;
			p.Iron -= cost;
		}
		else if (type < 100)
		{
			return SpendCoins(p, cost, daily || type == 40, out _, out _);
		}
		return true;
	}

	/// <summary>One draw from the gacha's pool, its rows of that rarity and above, by their rates.</summary>
	Player.GachaDraw Draw(JsonNode gacha, int rare)
	{
		List<JsonNode> pool = gacha["pool"].AsArray().Where(e => (int)e["rare"] >= rare).ToList();
		int roll = m_random.Next(pool.Sum(e => (int)e["par"]));
		JsonNode entry = pool.First(e => (roll -= (int)e["par"]) < 0);
		return new Player.GachaDraw { GachaId = (uint)gacha["gacha_id"], Id = (uint)entry["id"], Rare = (byte)entry["rare"], Name = DrawName(gacha, (uint)entry["id"]) };
	}

	/// <summary>Puts the drawn units in the player's box at their rarity, logs them and tells the server of an SSR; their unit_data,
	/// each with newcomer when the player had no such unit, and in newcomers the ones new to the player.</summary>
	JsonArray GiveGachaUnits(Player p, List<Player.GachaDraw> draws, JsonArray newcomers)
	{
		var units = new JsonArray();
		foreach (Player.GachaDraw d in draws)
		{
			bool newcomer = !p.Units.Any(u => u.CardId == d.Id && u.Rare == d.Rare);
			Player.Unit unit = GiveUnit(p, d.Id);
			unit.Rare = d.Rare;
			JsonObject json = UnitJson(unit);
			json["newcomer"] = newcomer;
			units.Add(json);
			if (newcomer) newcomers.Add(new JsonObject { ["id"] = d.Id, ["rare"] = d.Rare });
			if (d.Rare >= RARE_SSR)
			{
				m_notices.Add(new JsonObject { ["Type"] = NOTICE_GACHA, ["PlayerName"] = p.Name, ["UnitName"] = d.Name, ["Rare"] = d.Rare, ["Ins"] = DateTime.Now.ToString(DATE_FORMAT) });
			}
			p.GachaLog.Add(d);
		}
		return units;
	}

	/// <summary>The units of a keep gacha's pull as GachaKeepUnitData; empty when it holds none.</summary>
	JsonArray KeepUnitsJson(Player p, uint gachaId)
	{
		var list = new JsonArray();
		Player.GachaKeep keep;
		if (!p.GachaKeeps.TryGetValue(gachaId, out keep)) return list;
		foreach (Player.GachaDraw d in keep.Units)
		{
			JsonObject card = Row("units", "card_id", d.Id);
			list.Add(new JsonObject { ["card_id"] = d.Id, ["rare"] = d.Rare, ["costume_id"] = 0, ["weapon"] = card["weapon"].DeepClone(), ["terrain"] = card["terrain"].DeepClone() });
		}
		return list;
	}

	/// <summary>The keep gacha that the request names (gacha_id) and the player's pull of it; null when it holds none.</summary>
	Player.GachaKeep RequestedKeep(Request req, out JsonObject gacha)
	{
		gacha = Row("gacha", "gacha_id", req.Long("gacha_id"));
		Player.GachaKeep keep;
		return gacha != null && req.Player.GachaKeeps.TryGetValue((uint)req.Long("gacha_id"), out keep) ? keep : null;
	}

	/// <summary>Buys the keep gacha's pull with bought coins (normal_cost): its units join the box.</summary>
	JsonObject SendGachaKeepChange(Request req)
	{
		Player p = req.Player;
		JsonObject gacha;
		Player.GachaKeep keep = RequestedKeep(req, out gacha);
		if (keep == null || keep.Bought || p.Units.Count + keep.Units.Count > UnitBoxMax(p) || !SpendCoins(p, (uint)gacha["normal_cost"], true, out _, out _))
		{
			return new JsonObject { ["sucess"] = 0 };
		}
		keep.Bought = true;
		JsonArray units = GiveGachaUnits(p, keep.Units, new JsonArray());
		JsonObject answer = WithUnitTables(new JsonObject { ["sucess"] = 1 }, units, "grow_table", "evo_table");
		answer["gacha_data"] = new JsonArray(new JsonObject { ["log_data"] = GachaLogJson(p, (uint)gacha["gacha_id"]) });
		return answer;
	}

	/// <summary>
	/// Clears the keep gacha's pull for its reset price (reset_cost, free coins first), or for nothing (cost 0) once its time is
	/// over, as GachaMng.UpdateKeepTime counts it: from the 15th (for a pull up to that day) or the 1st of the next month, or
	/// when the gacha closes.
	/// </summary>
	JsonObject ResetKeepGacha(Request req)
	{
		Player p = req.Player;
		JsonObject gacha;
		Player.GachaKeep keep = RequestedKeep(req, out gacha);
		bool done = false;
		if (keep != null)
		{
			DateTime t = keep.Units[0].Time;
			DateTime end = t.Day < 16 ? new DateTime(t.Year, t.Month, 15) : new DateTime(t.Year, t.Month, 1).AddMonths(1);
			bool over = DateTime.Now >= end || DateTime.Now >= DateTime.Parse((string)gacha["close"]);
			done = req.Long("cost") == 0 ? over : req.Long("cost") == (long)gacha["reset_cost"] && SpendCoins(p, (uint)gacha["reset_cost"], false, out _, out _);
			if (done) p.GachaKeeps.Remove((uint)gacha["gacha_id"]);
		}
		return new JsonObject { ["success"] = done ? 1 : 0, ["money"] = p.Money, ["money_bonus"] = p.MoneyBonus };
	}
}
