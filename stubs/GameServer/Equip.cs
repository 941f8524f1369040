// Game-server stand-in: the equipment (cores, data/equips.json) and the elements (items that analysis turns into cores).
// Analysis takes an element into a slot for a time by its rarity (data/config.json analyze_seconds), a fast ticket ends it at
// once, and completing gives a core of the element's kind. Cores are installed on units, enhanced with another core of the same
// kind for gold, locked, sold; elements are sold; disassembled cores fill the gauge of their rarity, and a full gauge puts a
// reward in the present box.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GlobalData.ITEM_TYPE.ANALIZE (an element; its item_value is the EQUIP_TYPE of the core it becomes) and
	// Item_ID.EQUIP_FAST_ANALYZE_TICKET
	const int ITEM_TYPE_ELEMENT = 7, ITEM_FAST_ANALYZE_TICKET = 7;
	// EquipAnalyzeMng.STATE
	const int ANALYZE_OPEN = 0, ANALYZE_RUNNING = 1, ANALYZE_DONE = 2;
	// GlobalData.DEFAULT_EQUIP_MAX; the highest enhancement level and sub-status level of a core
	const int EQUIP_MAX = 200, EQUIP_LV_MAX = 5;
	// EquipDisassemblyMng: at most ten cores at once; the gauges are R (with N and HN), SR and SSR
	const int DISASSEMBLY_COUNT_MAX = 10, RARE_R = 3;

	void RegisterEquip()
	{
		m_api["GetAnalyzeData"] = req => AnalyzeJson(req.Player);
		m_api["SendStartAnalyze"] = SendStartAnalyze;
		m_api["EquipFastAnalyze"] = EquipFastAnalyze;
		m_api["SendCompleteAnalyze"] = SendCompleteAnalyze;
		m_api["UnitEquip"] = UnitEquip;
		m_api["EquipDrilling"] = EquipDrilling;
		m_api["SendEquipLock"] = req =>
		{
			Player.Equip e = req.Player.Equips.Find(x => x.PitemId == req.ULong("pitemId"));
			if (e == null) return Refuse("no core " + req["pitemId"]);
			e.LockFlg = (byte)(e.LockFlg == 0 ? 1 : 0);
			return new JsonObject { ["lock_flg"] = e.LockFlg };
		};
		m_api["EquipItemSale"] = EquipItemSale;
		m_api["ElementItemSale"] = ElementItemSale;
		m_api["GetEquipDisassembly"] = req => new JsonObject { ["equip_disassembly_data"] = DisassemblyJson(req.Player) };
		m_api["EquipDisassembly"] = EquipDisassembly;
	}

	// ---- analysis ----

	/// <summary>The analysis slots (AN): each open, analysing (seconds left) or done, with the rarity and kind of its element.</summary>
	JsonObject AnalyzeJson(Player p)
	{
		var slots = new JsonArray();
		for (int i = 0; i < Config("analyze_slots"); i++)
		{
			Player.Analysis a;
			if (!p.Analyses.TryGetValue(i, out a))
			{
				slots.Add(new JsonObject { ["analyze_count"] = 0, ["state"] = ANALYZE_OPEN, ["rare"] = 0, ["type"] = 0 });
				continue;
			}
			JsonObject element = Row("items", "item_id", a.ItemId);
			int left = (int)Math.Ceiling(Math.Max(0, (a.End - DateTime.Now).TotalSeconds));
			slots.Add(new JsonObject
			{
				["analyze_count"] = left, ["state"] = left > 0 ? ANALYZE_RUNNING : ANALYZE_DONE,
				["rare"] = element["rare"].DeepClone(), ["type"] = element["item_value"].DeepClone(),
			});
		}
		return new JsonObject { ["analyze_group_data"] = slots };
	}

	/// <summary>An open slot (slotNo) takes one of the player's elements (itemId) for the time of its rarity.</summary>
	JsonObject SendStartAnalyze(Request req)
	{
		Player p = req.Player;
		int slot = (int)req.Long("slotNo"), itemId = (int)req.Long("itemId");
		JsonObject element = Row("items", "item_id", itemId);
		if (slot < 0 || slot >= Config("analyze_slots") || p.Analyses.ContainsKey(slot)) return Refuse("slot " + slot + " is not open");
		if (element == null || (int)element["item_type"] != ITEM_TYPE_ELEMENT || !TakeItem(p, itemId, 1)) return Refuse("no element " + itemId);
		int seconds = (int)m_master["config"]["analyze_seconds"][(int)element["rare"] - 1];
		p.Analyses[slot] = new Player.Analysis { ItemId = itemId, End = DateTime.Now.AddSeconds(seconds) };
		return AnalyzeJson(p);
	}

	/// <summary>A fast ticket ends the analysis of a slot at once.</summary>
	JsonObject EquipFastAnalyze(Request req)
	{
		Player p = req.Player;
		Player.Analysis a;
		if (!p.Analyses.TryGetValue((int)req.Long("slotNo"), out a) || a.End <= DateTime.Now) return Refuse("no analysis under way");
		if (!TakeItem(p, ITEM_FAST_ANALYZE_TICKET, 1)) return Refuse("no fast ticket");
		a.End = DateTime.Now;
		return AnalyzeJson(p);
	}

	/// <summary>A finished analysis gives a core of the element's kind: one of the highest rarity not above the element's, picked by
	/// the server's random; the slot opens again. Refused while the player holds the most cores.</summary>
	JsonObject SendCompleteAnalyze(Request req)
	{
		Player p = req.Player;
		int slot = (int)req.Long("slotNo");
		Player.Analysis a;
		if (!p.Analyses.TryGetValue(slot, out a) || a.End > DateTime.Now) return Refuse("slot " + slot + " has no finished analysis");
		if (p.Equips.Count >= EQUIP_MAX) return Refuse("the cores are at their limit");
		JsonObject element = Row("items", "item_id", a.ItemId);
		int type = (int)element["item_value"], rare = (int)element["rare"];
		var kinds = m_master["equips"].AsArray().Where(e => (int)e["type"] == type && (int)e["rare"] <= rare).ToList();
		int best = kinds.Max(e => (int)e["rare"]);
		kinds.RemoveAll(e => (int)e["rare"] != best);
		var core = new Player.Equip { PitemId = m_nextId++, ItemId = (ushort)kinds[m_random.Next(kinds.Count)]["item_id"] };
		p.Equips.Add(core);
		p.Analyses.Remove(slot);
		JsonObject answer = AnalyzeJson(p);
		JsonObject equip = EquipJson(core);
		equip["category"] = equip["shape"].DeepClone();	// the shape, as SendCompleteAnalyze reads it
		answer["equip_item_data"] = equip;
		return answer;
	}

	// ---- cores ----

	/// <summary>A unit's four slots (pitemId0-3: ATK, GUARD, BOOST, LIFE cores, 0 for none); a core taken from another unit leaves it.</summary>
	JsonObject UnitEquip(Request req)
	{
		Player p = req.Player;
		Player.Unit unit = p.FindUnit(req.ULong("pcardId"));
		if (unit == null) return Refuse("no unit " + req["pcardId"]);
		var ids = new ulong[unit.PitemId.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = req.ULong("pitemId" + i);
			Player.Equip e = p.Equips.Find(x => x.PitemId == ids[i]);
			if (ids[i] != 0 && (e == null || (int)Row("equips", "item_id", e.ItemId)["type"] != i + 1)) return Refuse("core " + ids[i] + " does not fit slot " + i);
		}
		foreach (Player.Unit other in p.Units)
		{
			for (int i = 0; i < other.PitemId.Length; i++) if (other != unit && Array.IndexOf(ids, other.PitemId[i]) >= 0) other.PitemId[i] = 0;
		}
		ids.CopyTo(unit.PitemId, 0);
		return Ok();
	}

	/// <summary>The unit wearing a core, or null.</summary>
	static Player.Unit Wearer(Player p, ulong pitemId)
	{
		return p.Units.Find(u => Array.IndexOf(u.PitemId, pitemId) >= 0);
	}

	/// <summary>Enhances a core (pitemId) to the next level (lv) with another unlocked, uninstalled core of the same kind (materialId),
	/// which is used up, for the gold of GlobalData.GetDrillingGold. The level either opens the next sub status or raises an open
	/// one, picked by the server's random. success false, and nothing taken, when any of that does not hold.</summary>
	JsonObject EquipDrilling(Request req)
	{
		Player p = req.Player;
		Player.Equip core = p.Equips.Find(x => x.PitemId == req.ULong("pitemId"));
		Player.Equip material = p.Equips.Find(x => x.PitemId == req.ULong("materialId"));
		if (core == null || material == null || core == material || core.ItemId != material.ItemId || material.LockFlg != 0
			|| Wearer(p, material.PitemId) != null || core.LimitBreakLv + 1 != req.Long("lv") || core.LimitBreakLv >= EQUIP_LV_MAX)
		{
			return new JsonObject { ["success"] = false };
		}
		JsonNode cost = m_master["config"]["drilling_cost"];
		int rare = Math.Clamp((int)Row("equips", "item_id", core.ItemId)["rare"], 1, 5);
		uint gold = (uint)((int)cost["base"] * (int)cost["rarity"][rare - 1] * (int)cost["level"][core.LimitBreakLv]);
		if (p.Gold < gold) return new JsonObject { ["success"] = false };
		p.Gold -= gold;
		p.Equips.Remove(material);
		core.LimitBreakLv++;
		byte[] bonus = { core.Bonus0, core.Bonus1, core.Bonus2 };
		var open = Enumerable.Range(0, bonus.Length).Where(i => bonus[i] > 0 && bonus[i] < EQUIP_LV_MAX).ToList();
		int next = Array.IndexOf(bonus, (byte)0);
		if (next >= 0) open.Add(next);
		if (open.Count > 0) bonus[open[m_random.Next(open.Count)]]++;
		core.Bonus0 = bonus[0];
		core.Bonus1 = bonus[1];
		core.Bonus2 = bonus[2];
		return new JsonObject { ["success"] = true, ["bonus0"] = core.Bonus0, ["bonus1"] = core.Bonus1, ["bonus2"] = core.Bonus2 };
	}

	/// <summary>Sells cores (pitemId csv) for their price times their level + 1; locked and installed cores are not sold. The gold
	/// the player has then.</summary>
	JsonObject EquipItemSale(Request req)
	{
		Player p = req.Player;
		var cores = new List<Player.Equip>();
		foreach (ulong id in req.Ids("pitemId"))
		{
			Player.Equip e = p.Equips.Find(x => x.PitemId == id);
			if (e == null || e.LockFlg != 0 || Wearer(p, id) != null) return Refuse("core " + id + " can't be sold");
			cores.Add(e);
		}
		foreach (Player.Equip e in cores)
		{
			p.Gold += (uint)((int)Row("equips", "item_id", e.ItemId)["price"] * (e.LimitBreakLv + 1));
			p.Equips.Remove(e);
		}
		return new JsonObject { ["gold"] = p.Gold };
	}

	/// <summary>Sells elements (itemId and saleCount csv) for the price of their rarity (data/config.json element_prices); the gold
	/// received.</summary>
	JsonObject ElementItemSale(Request req)
	{
		Player p = req.Player;
		List<ulong> ids = req.Ids("itemId"), counts = req.Ids("saleCount");
		uint gold = 0;
		for (int i = 0; i < ids.Count; i++)
		{
			JsonObject element = Row("items", "item_id", (long)ids[i]);
			if (element == null || (int)element["item_type"] != ITEM_TYPE_ELEMENT || i >= counts.Count || counts[i] == 0 || p.ItemCount((int)ids[i]) < counts[i])
			{
				return Refuse("element " + ids[i] + " can't be sold");
			}
			gold += (uint)counts[i] * (uint)m_master["config"]["element_prices"][(int)element["rare"] - 1];
		}
		for (int i = 0; i < ids.Count; i++) p.Items[(int)ids[i]] -= (uint)counts[i];
		p.Gold += gold;
		return new JsonObject { ["gold"] = gold };
	}

	// ---- disassembly ----

	/// <summary>The three gauges in percent, and the percent a core of each rarity adds a level (EquipDisassemblyMng.SetDisassemblyRates).</summary>
	JsonObject DisassemblyJson(Player p)
	{
		JsonNode rates = m_master["config"]["disassembly_rates"];
		return new JsonObject
		{
			["count_r"] = p.DisassemblyGauges[0], ["count_sr"] = p.DisassemblyGauges[1], ["count_ssr"] = p.DisassemblyGauges[2],
			["rate_n"] = rates[0].DeepClone(), ["rate_hn"] = rates[1].DeepClone(), ["rate_r"] = rates[2].DeepClone(),
			["rate_sr"] = rates[3].DeepClone(), ["rate_ssr"] = rates[4].DeepClone(),
		};
	}

	/// <summary>Disassembles up to ten unlocked, uninstalled cores of the gauge's rarity (rarity 3: N, HN and R; 4: SR; 5: SSR). Each
	/// fills the gauge by its rarity's rate times its level + 1; each time the gauge passes 100 the gauge's reward
	/// (data/config.json disassembly_rewards) goes to the present box.</summary>
	JsonObject EquipDisassembly(Request req)
	{
		Player p = req.Player;
		int rarity = (int)req.Long("rarity");
		List<ulong> ids = req.Ids("pitemId");
		if (rarity < RARE_R || rarity > 5 || ids.Count == 0 || ids.Count > DISASSEMBLY_COUNT_MAX) return Refuse("nothing to disassemble");
		var cores = new List<Player.Equip>();
		foreach (ulong id in ids)
		{
			Player.Equip e = p.Equips.Find(x => x.PitemId == id);
			int rare = e == null ? 0 : (int)Row("equips", "item_id", e.ItemId)["rare"];
			if (e == null || e.LockFlg != 0 || Wearer(p, id) != null || Math.Max(rare, RARE_R) != rarity) return Refuse("core " + id + " can't be disassembled");
			cores.Add(e);
		}
		int gauge = p.DisassemblyGauges[rarity - RARE_R];
		foreach (Player.Equip e in cores)
		{
			gauge += (int)m_master["config"]["disassembly_rates"][(int)Row("equips", "item_id", e.ItemId)["rare"] - 1] * (e.LimitBreakLv + 1);
			p.Equips.Remove(e);
		}
		var presents = new JsonArray();
		for (; gauge >= 100; gauge -= 100)
		{
			presents.Add(PresentJson(AddPresent(p, m_master["config"]["disassembly_rewards"][rarity - RARE_R], "装備コア分解")));
		}
		p.DisassemblyGauges[rarity - RARE_R] = gauge;
		return new JsonObject { ["equip_disassembly_data"] = DisassemblyJson(p), ["is_special"] = presents.Count > 0, ["present_data"] = presents };
	}
}
