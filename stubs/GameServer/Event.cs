// Game-server stand-in: events (data/events.json). An event is in session between its start and end time; the players' points in
// it (Player.EventPoints, which quest results add to) rank them among all players and mark the total rewards they reached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// how many players the top list shows, and how many above and below the player the list around them shows
	const int EVENT_RANK_TOP = 10, EVENT_RANK_AROUND = 2;

	void RegisterEvent()
	{
		m_api["GetEventData"] = GetEventData;
	}

	/// <summary>The event of data/events.json in session now, or null.</summary>
	JsonNode EventInSession()
	{
		DateTime now = DateTime.Now;
		return m_master["events"].AsArray().FirstOrDefault(e =>
			DateTime.Parse((string)e["start_time"], CultureInfo.InvariantCulture) <= now && now <= DateTime.Parse((string)e["end_time"], CultureInfo.InvariantCulture));
	}

	static ulong EventPoint(Player p, int eventId)
	{
		ulong points;
		return p.EventPoints.TryGetValue(eventId, out points) ? points : 0;
	}

	JsonObject GetEventData(Request req)
	{
		JsonNode ev = EventInSession();
		if (ev == null) return new JsonObject { ["is_session"] = 0, ["event_data"] = new JsonObject() };
		Player p = req.Player;
		int id = (int)ev["event_id"];
		ulong points = EventPoint(p, id);
		// the players with points in the event, the most first (on a tie, the older account first)
		List<Player> ranked = m_players.Values.Where(o => EventPoint(o, id) > 0).OrderByDescending(o => EventPoint(o, id)).ThenBy(o => o.Id).ToList();
		int at = ranked.IndexOf(p);
		JsonObject data = ev.DeepClone().AsObject();
		data["event_point"] = points;
		// the points over all the events of this one's company (企画)
		data["total_event_point"] = m_master["events"].AsArray().Where(e => (int)e["company_id"] == (int)ev["company_id"])
			.Aggregate(0UL, (sum, e) => sum + EventPoint(p, (int)e["event_id"]));
		data["rank"] = at < 0 ? 0 : EventRank(ranked, points, id);
		foreach (JsonNode reward in data["total_reward"].AsArray()) reward["achieve"] = points >= (ulong)reward["event_point"] ? 1 : 0;
		data["top_rank"] = RankersJson(ranked.Take(EVENT_RANK_TOP), ranked, id);
		int from = Math.Max(0, at - EVENT_RANK_AROUND);
		data["user_rank"] = RankersJson(at < 0 ? new List<Player>() : ranked.Skip(from).Take(at - from + EVENT_RANK_AROUND + 1), ranked, id);
		return new JsonObject { ["is_session"] = 1, ["event_data"] = data };
	}

	/// <summary>A rank: one more than the players with more points (a tie shares the rank).</summary>
	static ulong EventRank(List<Player> ranked, ulong points, int eventId)
	{
		return (ulong)ranked.Count(o => EventPoint(o, eventId) > points) + 1;
	}

	/// <summary>Players of the ranking with the unit of their home screen.</summary>
	JsonArray RankersJson(IEnumerable<Player> players, List<Player> ranked, int eventId)
	{
		var list = new JsonArray();
		foreach (Player o in players)
		{
			Player.Unit unit = o.FindUnit(o.HomeChar) ?? o.Units[0];
			ulong points = EventPoint(o, eventId);
			list.Add(new JsonObject
			{
				["user_name"] = o.Name, ["card_id"] = unit.CardId, ["rare"] = unit.Rare,
				["weapon_type"] = Row("units", "card_id", unit.CardId)["weapon"].DeepClone(), ["event_point"] = points,
				["rank"] = EventRank(ranked, points, eventId),
			});
		}
		return list;
	}
}
