// Game-server stand-in: quests. GetQuestData answers the countries, stages and maps of data/quest.json with the player's
// progress: the story maps open one after another as they are cleared, the weekday maps are open on their day (the client picks
// them by week_day).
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

	void RegisterQuest()
	{
		m_api["GetQuestData"] = GetQuestData;
	}

	/// <summary>The maps the player may play: a story map once the one before it (data/quest.json order) is cleared, every other map.</summary>
	HashSet<ulong> OpenMaps(Player p)
	{
		var story = new HashSet<long>(m_master["quest"]["countries"].AsArray().Where(c => (int)c["country_type"] == COUNTRY_STORY).Select(c => (long)c["country_id"]));
		var open = new HashSet<ulong>();
		bool previousCleared = true;
		foreach (JsonNode map in m_master["quest"]["maps"].AsArray())
		{
			ulong id = (ulong)map["map_id"];
			if (!story.Contains((long)map["country_id"]))
			{
				open.Add(id);
				continue;
			}
			if (previousCleared) open.Add(id);
			Player.MapRecord record;
			previousCleared = p.Maps.TryGetValue(id, out record) && record.ClearCount > 0;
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
}
