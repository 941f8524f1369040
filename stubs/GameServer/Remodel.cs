// Game-server stand-in: the remodel of units (training with exp books, evolution to the next rarity, limit break, skill and
// SP-skill level-ups) and the gold bought with coins. Each takes what it costs (gold, items, a material unit) from the player's
// state and changes the unit. A unit's card at another rarity than its base one is a row of data/unit_rares.json laid over
// its row of data/units.json.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GlobalData.ITEM_TYPE.EXP: the exp books, whose item_value is the exp they give
	const int ITEM_TYPE_EXP = 10;
	// training costs a gold for each 10 exp (RemodelTrainingMng.GetGoldCost)
	const uint TRAINING_EXP_PER_GOLD = 10;
	// the level cap is 40, 5 more a limit break (GlobalData.GetUnitLvMax), at most 4 breaks
	const int LV_CAP = 40, LV_CAP_STEP = 5, LIMIT_BREAK_MAX = 4;
	// skill levels count from 0 (Lv.1): the active skill up to 9, the SP skill up to 4 (RemodelUnitListMng)
	const int SKILL_LV_MAX = 9, SKILL_SP_LV_MAX = 4;
	// the level a hyper evolution (from SSR, RARE_SSR) needs (GlobalData.HYPER_EVO_LV)
	const int HYPER_EVO_LV = 60;
	// NoticeMng: type 2 is an evolution to SSR or beyond
	const int NOTICE_EVOLUTION = 2;

	void RegisterRemodel()
	{
		m_api["UnitTraining"] = UnitTraining;
		m_api["UnitEvolution"] = UnitEvolution;
		m_api["UnitRare"] = UnitRare;
		m_api["UnitLimitBreak"] = UnitLimitBreak;
		m_api["UnitSkillLvUp"] = UnitSkillLvUp;
		m_api["UnitSkillSPLvUp"] = UnitSkillSPLvUp;
		m_api["SendBuyGold"] = SendBuyGold;
	}

	/// <summary>A card at a rarity: its row of units.json, with the row of unit_rares.json for another rarity; null if there is none.</summary>
	JsonObject CardRow(uint cardId, int rare)
	{
		JsonObject card = Row("units", "card_id", cardId);
		if (card == null || (int)card["rare"] == rare) return card;
		JsonNode over = m_master["unit_rares"]?.AsArray().FirstOrDefault(r => (uint)r["card_id"] == cardId && (int)r["rare"] == rare);
		if (over == null) return null;
		foreach (var field in over.AsObject()) card[field.Key] = field.Value.DeepClone();
		return card;
	}

	/// <summary>The exp a unit reaches a level with (data/unit_exp.json).</summary>
	ulong LvExp(int lv)
	{
		return m_master["unit_exp"].AsArray().Where(r => (int)r["lv"] <= lv).Select(r => (ulong)r["exp"]).DefaultIfEmpty(0ul).Max();
	}

	/// <summary>The exp of the level cap of a unit's limit break.</summary>
	ulong ExpMax(Player.Unit u) { return LvExp(LV_CAP + (int)u.LimitBreakLv * LV_CAP_STEP); }

	/// <summary>Takes items of an {item_id[], item_num[]} row when the player has them all.</summary>
	static bool TakeItems(Player p, JsonNode row)
	{
		JsonArray ids = row["item_id"].AsArray(), nums = row["item_num"].AsArray();
		for (int i = 0; i < ids.Count; i++) if (p.ItemCount((int)ids[i]) < (uint)nums[i]) return false;
		for (int i = 0; i < ids.Count; i++) p.Items[(int)ids[i]] -= (uint)nums[i];
		return true;
	}

	/// <summary>Exp books (itemIdArray, itemNumArray) fed to a unit up to its level cap, for a gold every 10 exp the books give.</summary>
	JsonObject UnitTraining(Request req)
	{
		Player p = req.Player;
		Player.Unit u = p.FindUnit(req.ULong("pcardId"));
		var ids = req.Ids("itemIdArray");
		var nums = req.Ids("itemNumArray");
		if (u == null || ids.Count != nums.Count) return Refuse("no such unit");
		ulong exp = 0;
		for (int i = 0; i < ids.Count; i++)
		{
			if (nums[i] == 0) continue;
			JsonObject item = Row("items", "item_id", (long)ids[i]);
			if (item == null || (int)item["item_type"] != ITEM_TYPE_EXP || p.ItemCount((int)ids[i]) < nums[i]) return Refuse("not enough exp books");
			exp += (ulong)item["item_value"] * nums[i];
		}
		ulong gold = exp / TRAINING_EXP_PER_GOLD;
		if (exp == 0 || u.Exp >= ExpMax(u)) return Refuse("nothing to train");
		if (p.Gold < gold) return Refuse("not enough gold");
		for (int i = 0; i < ids.Count; i++) if (nums[i] > 0) p.Items[(int)ids[i]] -= (uint)nums[i];
		p.Gold -= (uint)gold;
		u.Exp = Math.Min(u.Exp + exp, ExpMax(u));
		return new JsonObject { ["exp"] = u.Exp };
	}

	/// <summary>The card at the next rarity (cardId, rare): its stats, grow table and the costume evolving to it gives.</summary>
	JsonObject UnitRare(Request req)
	{
		JsonObject card = CardRow((uint)req.ULong("cardId"), (int)req.Long("rare"));
		if (card == null) return new JsonObject();
		JsonObject grow = Row("grow", "grow_id", (long)card["grow_id"]);
		return new JsonObject
		{
			["grow_id"] = card["grow_id"].DeepClone(), ["hp"] = card["base_hp"].DeepClone(), ["atk"] = card["base_atk"].DeepClone(),
			["def"] = card["base_def"].DeepClone(), ["aks"] = card["aks"].DeepClone(), ["critical"] = card["critical"].DeepClone(),
			["luck"] = card["base_luck"].DeepClone(), ["card_id"] = card["card_id"].DeepClone(), ["rare"] = card["rare"].DeepClone(),
			["terrain"] = card["terrain"].DeepClone(), ["weapon"] = card["weapon"].DeepClone(),
			["passive_skill_id1"] = card["passive_skill_id1"].DeepClone(),
			["grow_table"] = grow != null ? new JsonArray(grow) : new JsonArray(),
			["costume_id"] = card["costume_id"]?.DeepClone() ?? 0,
		};
	}

	/// <summary>Evolution to the next rarity for the gold and items of the unit's evolution table (data/evolution.json); from SSR
	/// only at the level of hyper evolution with both skills at their top. The costume of the new rarity is given.</summary>
	JsonObject UnitEvolution(Request req)
	{
		Player p = req.Player;
		Player.Unit u = p.FindUnit(req.ULong("pcardId"));
		JsonObject card = u == null ? null : CardRow(u.CardId, u.Rare);
		JsonObject next = u == null ? null : CardRow(u.CardId, u.Rare + 1);
		JsonObject evo = card == null ? null : Row("evolution", "evo_id", (long)card["evo_id"]);
		if (evo == null || next == null) return Refuse("the unit can't evolve");
		if (u.Rare == RARE_SSR && (u.Exp < LvExp(HYPER_EVO_LV) || u.SkillLv0 < SKILL_LV_MAX || u.SkillLvSp < SKILL_SP_LV_MAX)) return Refuse("not ready for hyper evolution");
		if (p.Gold < (uint)evo["gold"]) return Refuse("not enough gold");
		if (!TakeItems(p, evo)) return Refuse("not enough items");
		p.Gold -= (uint)evo["gold"];
		u.Rare++;
		var costume = new JsonObject();
		uint costumeId = (uint?)next["costume_id"] ?? 0;
		if (costumeId != 0 && !p.Costumes.Any(c => c.CostumeId == costumeId))
		{
			var owned = new Player.Costume { PcostumeId = m_nextId++, CostumeId = costumeId };
			p.Costumes.Add(owned);
			costume = CostumeJson(owned);
		}
		if (u.Rare >= RARE_SSR)
		{
			m_notices.Add(new JsonObject { ["Type"] = NOTICE_EVOLUTION, ["PlayerName"] = p.Name, ["UnitName"] = next["name"].DeepClone(), ["Rare"] = u.Rare, ["Ins"] = DateTime.Now.ToString(DATE_FORMAT) });
		}
		return new JsonObject
		{
			["unit_data"] = UnitJson(u),
			["grow_table"] = Row("grow", "grow_id", (long)next["grow_id"]) ?? new JsonObject(),
			["evo_table"] = Row("evolution", "evo_id", (long)next["evo_id"]) ?? new JsonObject(),
			["costume"] = costume,
		};
	}

	/// <summary>A limit break of a unit at its level cap, for the gold and medals of data/limit_break.json's row of the new level.</summary>
	JsonObject UnitLimitBreak(Request req)
	{
		Player p = req.Player;
		Player.Unit u = p.FindUnit(req.ULong("pcardId"));
		if (u == null || u.LimitBreakLv >= LIMIT_BREAK_MAX) return Refuse("the unit can't break its limit");
		if (u.Exp < ExpMax(u)) return Refuse("the unit is not at its level cap");
		JsonObject cost = Row("limit_break", "limit_break_lv", (long)u.LimitBreakLv + 1);
		if (p.Gold < (uint)cost["gold"]) return Refuse("not enough gold");
		if (!TakeItems(p, cost)) return Refuse("not enough medals");
		p.Gold -= (uint)cost["gold"];
		u.LimitBreakLv++;
		return new JsonObject { ["limit_break_lv"] = u.LimitBreakLv };
	}

	/// <summary>The active skill one level up, for the items of data/skill_lv.json's row of its level (Lv.1 is skill_lv0 0).</summary>
	JsonObject UnitSkillLvUp(Request req)
	{
		Player p = req.Player;
		Player.Unit u = p.FindUnit(req.ULong("pcardId"));
		JsonObject cost = u == null || u.SkillLv0 >= SKILL_LV_MAX ? null : Row("skill_lv", "skill_lv", u.SkillLv0 + 1);
		if (cost == null || !TakeItems(p, cost)) return new JsonObject { ["success"] = false };
		u.SkillLv0++;
		return new JsonObject { ["success"] = true };
	}

	/// <summary>The SP skill raised by feeding another SSR of the same card (materialId): by the material's SP level and one more,
	/// up to the top. The material, neither locked nor in a team, is gone.</summary>
	JsonObject UnitSkillSPLvUp(Request req)
	{
		Player p = req.Player;
		Player.Unit u = p.FindUnit(req.ULong("pcardId"));
		Player.Unit material = p.FindUnit(req.ULong("materialId"));
		if (u == null || material == null || u == material || u.CardId != material.CardId || u.Rare < RARE_SSR || material.Rare < RARE_SSR
			|| u.SkillLvSp >= SKILL_SP_LV_MAX || material.LockFlg != 0 || p.Formations.Any(f => f.PcardId.Contains(material.PcardId)))
		{
			return new JsonObject { ["success"] = false };
		}
		u.SkillLvSp = (ushort)Math.Min(SKILL_SP_LV_MAX, u.SkillLvSp + material.SkillLvSp + 1);
		p.Units.Remove(material);
		return new JsonObject { ["success"] = true };
	}

	/// <summary>Gold bought with coins (data/config.json shop_gold_buy: a pack of gold for its price), free coins spent first. The
	/// client sends the coins and gold it counts after the purchase; the server takes the coins it shows spent, in whole packs.</summary>
	JsonObject SendBuyGold(Request req)
	{
		Player p = req.Player;
		JsonNode buy = m_master["config"]["shop_gold_buy"];
		uint price = (uint)buy["price"];
		long spent = (long)p.Money + p.MoneyBonus - req.Long("nextMoney") - req.Long("nextMoneyBonus");
		if (spent <= 0 || spent % price != 0 || spent > p.Money + p.MoneyBonus) return Refuse("no whole pack of gold paid for");
		SpendCoins(p, (uint)spent, false, out _, out _);
		p.Gold += (uint)(spent / price) * (uint)buy["gold"];
		return new JsonObject { ["gold"] = p.Gold, ["money"] = p.Money, ["money_bonus"] = p.MoneyBonus };
	}
}
