// Game-server stand-in: the missions (data/missions.json). A mission's progress is counted from the player's state ("count":
// login today, login stamps this month, units, friends, quest clears, commander level); daily, weekly and monthly missions
// start again each period. Their rewards: exp and oil straight away, the rest into the present box.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// ServerData.MISSION_TYPE
	const byte MISSION_DAILY = 2, MISSION_WEEKLY = 3, MISSION_MONTHLY = 4;

	void RegisterMissions()
	{
		m_api["GetMissionData"] = req => MissionsJson(req.Player);
		m_api["GetMissionReward"] = GetMissionReward;
	}

	/// <summary>The start of the mission's current period: today, this week (from Monday), this month, or ever.</summary>
	static DateTime PeriodStart(JsonNode mission)
	{
		DateTime today = DateTime.Today;
		switch ((byte)mission["mission_type"])
		{
			case MISSION_DAILY: return today;
			case MISSION_WEEKLY: return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			case MISSION_MONTHLY: return new DateTime(today.Year, today.Month, 1);
			default: return DateTime.MinValue;
		}
	}

	/// <summary>The progress of a mission, counted from the player's state.</summary>
	ulong MissionCount(Player p, JsonNode mission)
	{
		switch ((string)mission["count"])
		{
			case "login": return p.LoginDay == DateTime.Today ? 1UL : 0UL;
			case "login_days": return (ulong)(p.LoginDay >= PeriodStart(mission) ? p.LoginCount % LOGIN_ADD_DIGIT + p.LoginCount / LOGIN_ADD_DIGIT : 0);
			case "units": return (ulong)p.Units.Count;
			case "friends": return (ulong)p.Friends.Values.Count(c => c == CONNECTION_FRIEND);
			case "quests": return p.Maps.Values.Aggregate(0UL, (n, m) => n + m.ClearCount);
			case "level": return UserLevel(p.Exp);
			default: return 0;
		}
	}

	bool MissionCleared(Player p, JsonNode mission)
	{
		return MissionCount(p, mission) >= (ulong)mission["clear_count_max"];
	}

	/// <summary>Whether the reward of the mission was taken in its current period.</summary>
	static bool MissionRewarded(Player p, JsonNode mission)
	{
		DateTime at;
		return p.MissionRewards.TryGetValue((int)mission["mission_id"], out at) && at >= PeriodStart(mission);
	}

	/// <summary>The missions with the player's progress (M).</summary>
	JsonArray MissionsJson(Player p)
	{
		var list = new JsonArray();
		foreach (JsonNode mission in m_master["missions"].AsArray())
		{
			JsonObject m = mission.DeepClone().AsObject();
			m.Remove("count");
			m["mission_state"] = MissionCleared(p, mission) ? 1 : 0;
			m["reward_flg"] = MissionRewarded(p, mission) ? 1 : 0;
			m["clear_count"] = MissionCount(p, mission);
			list.Add(m);
		}
		return list;
	}

	/// <summary>Whether a cleared mission waits for its reward (the home screen's badge).</summary>
	bool HasMissionReward(Player p)
	{
		return m_master["missions"].AsArray().Any(m => MissionCleared(p, m) && !MissionRewarded(p, m));
	}

	/// <summary>Notes each mission cleared since the last note in its period for the progress toasts (GetMissionLog).</summary>
	void NoteClearedMissions(Player p)
	{
		foreach (JsonNode mission in m_master["missions"].AsArray())
		{
			int id = (int)mission["mission_id"];
			DateTime at;
			if (!MissionCleared(p, mission) || MissionRewarded(p, mission) || (p.MissionNoted.TryGetValue(id, out at) && at >= PeriodStart(mission))) continue;
			p.MissionNoted[id] = DateTime.Now;
			p.MissionLog.Add(new JsonObject { ["type"] = (byte)mission["mission_type"], ["info"] = (string)mission["name"] + " 達成" });
		}
	}

	/// <summary>The reward of a cleared mission, once a period: exp (a new level fills the oil up), the rest as presents.</summary>
	JsonObject GetMissionReward(Request req)
	{
		Player p = req.Player;
		RecoverOil(p);
		JsonNode mission = m_master["missions"].AsArray().FirstOrDefault(m => (long)m["mission_id"] == req.Long("missionId"));
		if (mission != null && MissionCleared(p, mission) && !MissionRewarded(p, mission))
		{
			p.MissionRewards[(int)mission["mission_id"]] = DateTime.Now;
			ulong level = UserLevel(p.Exp);
			p.Exp += (ulong?)mission["exp"] ?? 0;
			if (UserLevel(p.Exp) > level)
			{
				p.Oil = Math.Max(p.Oil, OilMax(p.Exp));
				p.OilTime = DateTime.Now;
			}
			string info = "ミッション報酬 " + (string)mission["name"];
			AddRewardPresent(p, new JsonObject
			{
				["money"] = (uint?)mission["money"] ?? 0, ["gold"] = (uint?)mission["gold"] ?? 0, ["iron"] = (uint?)mission["iron"] ?? 0,
				["item_id"] = (uint?)mission["item_id"] ?? 0, ["item_num"] = (uint?)mission["item_num"] ?? 0,
			}, info);
			if (mission["card_id"] != null) AddPresent(p, PRESENT_UNIT, (uint)mission["card_id"], (ulong)mission["card_num"], info);
			if (mission["degree_id"] != null) AddPresent(p, PRESENT_DEGREE, (uint)mission["degree_id"], 1, info);
		}
		return new JsonObject
		{
			["exp"] = p.Exp, ["oil"] = p.Oil, ["update_time_oil"] = p.OilTime.ToString(DATE_FORMAT),
			["mission"] = MissionsJson(p), ["present_data"] = PresentsJson(p),
		};
	}

	/// <summary>The commander's level for the exp (data/user_grow.json).</summary>
	ulong UserLevel(ulong exp)
	{
		return (ulong)m_master["user_grow"].AsArray().Count(row => (ulong)row["exp"] <= exp);
	}
}
