// Game-server stand-in: the collection scene. The group sets, CG albums, story replays and memories of data/collection.json
// with the player's progress (units owned, maps cleared), the picture book of data/units.json, the costumes owned, and the
// use of items (ItemUse) and the soul-steel synthesis that turns ten fragments into a unit or an item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GlobalData.ITEM_TYPE
	const int ITEM_TYPE_EXP_TICKET = 4, ITEM_TYPE_INTERPERSONAL = 14, ITEM_TYPE_UNIT_PARTS = 18, ITEM_TYPE_ITEM_PARTS = 19, ITEM_TYPE_UNIT_FRAME = 20;
	// ExercisesData.ServerStatuses
	const int EXERCISES_AVAILABLE = 0, EXERCISES_CLOSING = 1, EXERCISES_LOCKED = 2;
	// soul steel fragments that make one unit or item (CollectionSoulSteelSlot)
	const int SOUL_STEEL_NEEDED = 10;
	// the unit box: GlobalData.DEFAULT_CARD_MAX + unit_box_lv * CARD_BOX_LV_BONUS, up to CARD_NUMBER_LIMIT
	const int UNIT_BOX_MAX_LV = (900 - 500) / 10;
	// exercises sorties a day (CollectionItemSlot's cap)
	public const uint EXERCISES_STAMINA_MAX = 5;

	void RegisterCollection()
	{
		m_api["GetCollectionData"] = GetCollectionData;
		m_api["GetReminiscenceData"] = req => new JsonObject { ["reminiscence"] = new JsonArray(Collection("reminiscence").Where(r => Owns(req.Player, r)).ToArray()) };
		m_api["GetScenarioListData"] = GetScenarioListData;
		m_api["GetAlbumListData"] = GetAlbumListData;
		m_api["GetGroupReward"] = GetGroupReward;
		m_api["GetPlayerCostumeInfo"] = req => new JsonArray(req.Player.Costumes.GroupBy(c => c.CostumeId).Select(g => (JsonNode)new JsonObject
		{
			["costume_id"] = g.Key, ["costume_name"] = (string)Row("costumes", "costume_id", g.Key)["costume_name"], ["count"] = g.Count(),
		}).ToArray());
		m_api["ItemUse"] = UseOneItem;
		m_api["HandleUnitSynthesis"] = req => Synthesize(req, ITEM_TYPE_UNIT_PARTS, req.Long("newUnitId"));
		m_api["HandleItemSynthesis"] = req => Synthesize(req, ITEM_TYPE_ITEM_PARTS, req.Long("newItemId"));
	}

	/// <summary>Copies of the rows of a table of data/collection.json.</summary>
	IEnumerable<JsonNode> Collection(string table)
	{
		return m_master["collection"][table].AsArray().Select(r => r.DeepClone());
	}

	bool Cleared(Player p, long mapId)
	{
		Player.MapRecord record;
		return mapId == 0 || p.Maps.TryGetValue((ulong)mapId, out record) && record.ClearCount > 0;
	}

	/// <summary>A memory is open once the player has its unit (a story memory, card 0, always).</summary>
	bool Owns(Player p, JsonNode row)
	{
		uint card = (uint)row["card_id"];
		return card == 0 || p.Units.Any(u => u.CardId == card);
	}

	string CompanyName(long companyId)
	{
		JsonNode country = m_master["quest"]["countries"].AsArray().FirstOrDefault(c => (long)c["country_id"] == companyId);
		return country == null ? string.Empty : (string)country["country_name"];
	}

	JsonObject GetCollectionData(Request req)
	{
		Player p = req.Player;
		// the photo list: each album as a photo of its company
		var companies = new JsonArray();
		foreach (var company in Collection("albums").GroupBy(a => (long)a["company_id"]))
		{
			companies.Add(new JsonObject
			{
				["company_id"] = company.Key, ["name"] = CompanyName(company.Key),
				["photo"] = new JsonArray(company.Select(a => (JsonNode)new JsonObject
				{
					["photo_id"] = (int)a["album_id"], ["difficulty"] = (int)a["difficulty"], ["photo_effect"] = (string)a["effect_detail"],
					["is_collect"] = AlbumCleared(p, a) ? 1 : 0, ["map_data"] = new JsonArray(a["maps"].AsArray().Select(m => (JsonNode)new JsonObject { ["clear"] = Cleared(p, (long)m) ? 1 : 0 }).ToArray()),
				}).ToArray()),
			});
		}
		var groups = new JsonArray();
		foreach (JsonNode row in Collection("groups"))
		{
			JsonObject group = row.AsObject();
			var cards = new JsonArray();
			foreach (JsonNode card in group["cards"].AsArray())
			{
				JsonObject unit = Row("units", "card_id", (long)card);
				cards.Add(new JsonObject { ["card_id"] = (uint)card, ["weapon"] = (int)unit["weapon"], ["card_name"] = (string)unit["name"], ["collect"] = p.Units.Any(u => u.CardId == (uint)card) ? 1 : 0 });
			}
			group["card"] = cards;
			group["is_collect"] = cards.All(c => (int)c["collect"] == 1) ? 1 : 0;
			group["is_reward"] = p.GroupRewards.Contains((int)group["group_id"]) ? 1 : 0;
			groups.Add(group);
		}
		// the memories, a group a unit (or a company for the story)
		var memories = new JsonArray();
		foreach (var group in Collection("reminiscence").GroupBy(r => ((int)r["reminiscence_type"], (uint)r["card_id"], (long)r["company_id"])))
		{
			JsonObject unit = Row("units", "card_id", group.Key.Item2);
			memories.Add(new JsonObject
			{
				["reminiscence_type"] = group.Key.Item1, ["card_id"] = group.Key.Item2, ["company_id"] = group.Key.Item3,
				["name"] = unit != null ? (string)unit["name"] : CompanyName(group.Key.Item3), ["stand_char"] = unit != null ? (string)unit["stand_img"] : string.Empty,
				["reminiscence_data"] = new JsonArray(group.Select(r => (JsonNode)new JsonObject
				{
					["reminiscence_id"] = (int)r["reminiscence_id"], ["name"] = (string)r["title"], ["label"] = (string)r["label"], ["is_open"] = Owns(p, r) ? 1 : 0,
				}).ToArray()),
			});
		}
		// the picture book: every unit, with the player's own where there is one
		var book = new JsonArray();
		foreach (JsonNode row in m_master["units"].AsArray())
		{
			Player.Unit own = p.Units.FirstOrDefault(u => u.CardId == (uint)row["card_id"]);
			JsonObject unit = own != null ? UnitJson(own) : row.DeepClone().AsObject();
			unit["data_id"] = (uint)row["card_id"];
			unit["possession_unit"] = own != null ? 1 : 0;
			book.Add(unit);
		}
		return new JsonObject
		{
			["ticket_in_use"] = TicketInUse(p), ["day_of_the_week_count"] = DayOfTheWeekCount(p), ["stamina"] = p.Stamina,
			["photo_company"] = companies, ["group"] = groups, ["reminiscence"] = memories, ["PictureBookUnitList"] = book,
		};
	}

	/// <summary>The exp ticket in use, 0 when none or once its time is over (data/config.json exp_ticket_minutes).</summary>
	static int TicketInUse(Player p)
	{
		return p.TicketEnd > DateTime.Now ? p.TicketInUse : 0;
	}

	bool AlbumCleared(Player p, JsonNode album)
	{
		return album["maps"].AsArray().All(m => Cleared(p, (long)m));
	}

	/// <summary>The story replays of a kind (company_type) and company; a replay opens once its map is cleared.</summary>
	JsonObject GetScenarioListData(Request req)
	{
		var list = Collection("scenarios").Where(s => (long)s["company_type"] == req.Long("company_type") && (long)s["company_id"] == req.Long("country_id")).ToList();
		foreach (JsonNode s in list) s["is_open"] = Cleared(req.Player, (long)s["map_id"]) ? 1 : 0;
		return new JsonObject { ["scenario_list"] = new JsonArray(list.ToArray()) };
	}

	/// <summary>The completion of all albums by difficulty, then the albums of a company and difficulty (2: all) with their maps' clears.</summary>
	JsonObject GetAlbumListData(Request req)
	{
		Player p = req.Player;
		var albums = Collection("albums").ToList();
		var counts = new JsonObject();
		foreach (var (name, difficulty) in new[] { ("All", -1), ("Normal", 0), ("Hard", 1) })
		{
			var some = albums.Where(a => difficulty < 0 || (int)a["difficulty"] == difficulty).ToList();
			counts["Album" + name + "Count"] = some.Count;
			counts["Album" + name + "ClearCount"] = some.Count(a => AlbumCleared(p, a));
		}
		var list = new JsonArray(counts);
		foreach (JsonNode a in albums.Where(a => (long)a["company_id"] == req.Long("country_id") && (req.Long("difficulty") == 2 || (long)a["difficulty"] == req.Long("difficulty"))))
		{
			a["map_data"] = new JsonArray(a["maps"].AsArray().Select(m => (JsonNode)(Cleared(p, (long)m) ? 1 : 0)).ToArray());
			list.Add(a);
		}
		return new JsonObject { ["album_list"] = list };
	}

	/// <summary>The reward of a completed group set, once: its item into the present box and its degree.</summary>
	JsonObject GetGroupReward(Request req)
	{
		Player p = req.Player;
		JsonObject group = GetCollectionData(req)["group"].AsArray().FirstOrDefault(g => (long)g["group_id"] == req.Long("groupId"))?.AsObject();
		if (group == null || (int)group["is_collect"] == 0 || (int)group["is_reward"] == 1)
		{
			return new JsonObject { ["degree_id"] = 0, ["name"] = string.Empty };
		}
		p.GroupRewards.Add((int)group["group_id"]);
		AddPresent(p, PRESENT_ITEM, (uint)group["item_id"], (uint)group["item_num"], "コレクション報酬 " + (string)group["group_name"]);
		int degree = (int)group["degree_id"];
		if (degree != 0 && !p.Degrees.Contains(degree)) p.Degrees.Add(degree);
		return new JsonObject { ["degree_id"] = degree, ["name"] = degree != 0 ? (string)Row("degrees", "degree_id", degree)["degree_name"] : string.Empty };
	}

	/// <summary>Uses one item: supply cans give oil up to the limit, the exercises ticket fills the sorties, an exp ticket runs for a
	/// while (not beside the other one), the unit-box ticket adds a level of slots; refused (Locked) without the item or at the cap.</summary>
	JsonObject UseOneItem(Request req)
	{
		Player p = req.Player;
		int id = (int)req.Long("itemId");
		JsonObject item = Row("items", "item_id", id);
		var answer = new JsonObject { ["server_status"] = EXERCISES_LOCKED };
		if (item == null || p.ItemCount(id) == 0) return answer;
		RecoverOil(p);
		switch ((int)item["item_type"])
		{
			case ITEM_TYPE_OIL:
				if (p.Oil >= OilMax(p.Exp)) return answer;
				p.Oil += (uint)item["item_value"];
				answer["doil"] = (uint)item["item_value"];
				answer["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT);
				break;
			case ITEM_TYPE_INTERPERSONAL:
				RecoverStamina(p);
				if (p.Stamina >= EXERCISES_STAMINA_MAX) return answer;
				p.Stamina = EXERCISES_STAMINA_MAX;
				break;
			case ITEM_TYPE_EXP_TICKET:
				if (TicketInUse(p) != 0 && p.TicketInUse != id) return answer;
				p.TicketEnd = (TicketInUse(p) != 0 ? p.TicketEnd : DateTime.Now).AddMinutes(Config("exp_ticket_minutes"));
				p.TicketInUse = id;
				break;
			case ITEM_TYPE_UNIT_FRAME:
				if (p.UnitBoxLv >= UNIT_BOX_MAX_LV) return answer;
				answer["unit_box_lv"] = ++p.UnitBoxLv;
				break;
		}
		p.Items[id]--;
		answer["server_status"] = EXERCISES_AVAILABLE;
		return answer;
	}

	/// <summary>Ten soul-steel fragments of the kind (UNIT_PARTS_10 / ITEM_PARTS_10) whose item_value is the target make it.</summary>
	JsonObject Synthesize(Request req, int type, long target)
	{
		Player p = req.Player;
		int id = (int)req.Long("soulSteelItemId");
		JsonObject item = Row("items", "item_id", id);
		if (item == null || (int)item["item_type"] != type || (long)item["item_value"] != target || !TakeItem(p, id, SOUL_STEEL_NEEDED))
		{
			return Refuse("not enough soul steel " + id);
		}
		var answer = new JsonObject { ["soul_steel_item"] = new JsonArray(ItemJson(id, p.ItemCount(id))) };
		if (type == ITEM_TYPE_UNIT_PARTS)
		{
			Player.Unit unit = GiveUnit(p, (uint)target);
			unit.Rare = (byte)item["rare"];
			answer["synthesized_unit"] = UnitJson(unit);
		}
		else
		{
			p.AddItem((int)target, 1);
			answer["synthesized_item"] = new JsonArray(ItemJson((int)target, p.ItemCount((int)target)));
		}
		return answer;
	}
}
