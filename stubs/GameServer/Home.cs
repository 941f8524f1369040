// Game-server stand-in: the home screen (GetHomeData) and what it opens by itself: the login bonus, the new-player and
// pre-registration bonuses, the daily package, news and notices, degrees, the exercises record; the present box; the
// commander's settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// ServerData.LOGINBONUS_TYPE.NORMAL
	const int LOGINBONUS_NORMAL = 1;
	// a login bonus stamp bought with a coin counts 100 in login_count, at most 5 a month (LoginBonusMng)
	const int LOGIN_ADD_DIGIT = 100, LOGIN_ADD_MAX = 5;
	// GlobalData.FRIEND_CONNECTION_TYPE.FRIEND
	const byte CONNECTION_FRIEND = 1;

	/// <summary>Notices of the whole server (GetNoitce): {Type, PlayerName, UnitName, Rare, Ins}, added by the gacha and the
	/// evolution when a player gets an SSR unit.</summary>
	readonly List<JsonObject> m_notices = new List<JsonObject>();

	/// <summary>The notices of the whole server, for a test to arrange.</summary>
	public List<JsonObject> Notices { get { return m_notices; } }

	void RegisterHome()
	{
		RegisterMissions();
		RegisterFriends();
		m_api["GetVipLevelDescription"] = req => Master("vip");
		m_api["GetHomeData"] = GetHomeData;
		m_api["SendAddLoginBonus"] = SendAddLoginBonus;
		m_api["GetHomePresentData"] = req => new JsonObject { ["present_data"] = PresentsJson(req.Player) };
		m_api["UpdatePresentDataShowFlg"] = UpdatePresentDataShowFlg;
		m_api["SendPresentReceive"] = SendPresentReceive;
		m_api["PreRegistrationCheck"] = req => new JsonObject { ["PreRegistrationTime"] = req.Player.PreRegistered?.ToString(DATE_FORMAT) };
		m_api["SendPreRegistrationReward"] = SendPreRegistrationReward;
		m_api["NewPlayerBonusCheckDoubleGet"] = req => new JsonObject
		{
			// a player who never had it counts as having had it the day before joining, so that day 1 comes on the first day
			["ReceiveTime"] = (req.Player.NewPlayerBonusTime ?? req.Player.Created.Date.AddDays(-1)).ToString(DATE_FORMAT),
			["dDate"] = req.Player.NewPlayerBonusDays,
		};
		m_api["SendNewPlayerBonus"] = SendNewPlayerBonus;
		m_api["DailyDistributionOfPackage"] = DailyDistributionOfPackage;
		m_api["GetNewsInfo"] = req => Master("news");
		m_api["GetNoitce"] = GetNotice;
		m_api["GetUserDegree"] = req => DegreesJson(req.Player.Degrees);
		m_api["GetAllDegree"] = req => DegreesJson(m_master["degrees"].AsArray().Select(d => (int)d["degree_id"]));
		// the commander's exercises record (the home screen's record panel); the rank counts the commanders with more points
		m_api["GetVsUserData"] = req => new JsonObject
		{
			["exercises_data"] = new JsonObject
			{
				["bp"] = req.Player.Bp, ["rank"] = ExercisesOrder(req.Player),
				["win_count"] = req.Player.WinCount, ["lose_count"] = req.Player.LoseCount, ["cv_count"] = req.Player.WinStreak,
			},
		};
		m_api["SendPlayerTutorialData"] = req =>
		{
			req.Player.TutorialStep = (ushort)req.Long("tutorial_step");
			req.Player.TutorialFlg = (uint)req.Long("tutorial_flg");
			return Ok();
		};
		m_api["SendPlayerAWord"] = req => { req.Player.AWord = req["playerAWord"] ?? string.Empty; return Ok(); };
		m_api["SendPlayerDegree"] = req =>
		{
			if (req.Player.Degrees.Contains((int)req.Long("playerDegree"))) req.Player.Degree = req.ULong("playerDegree");
			return new JsonObject { ["degree"] = req.Player.Degree };
		};
		m_api["ChangeHomeChara"] = req =>
		{
			if (req.Player.FindUnit(req.ULong("pcardId")) != null) req.Player.HomeChar = req.ULong("pcardId");
			return new JsonObject { ["home_char"] = req.Player.HomeChar };
		};
		m_api["ChangeHelpChara"] = req =>
		{
			if (req.Player.FindUnit(req.ULong("pcardId")) != null) req.Player.HelpChar = req.ULong("pcardId");
			return new JsonObject { ["help_char"] = req.Player.HelpChar };
		};
	}

	JsonObject GetHomeData(Request req)
	{
		Player p = req.Player;
		bool stamped = LoginStamp(p);
		var friends = new JsonArray();
		var friendItems = new JsonArray();
		var friendCostumes = new JsonArray();
		foreach (var friend in p.Friends)
		{
			Player other;
			if (m_players.TryGetValue(friend.Key, out other)) friends.Add(FriendJson(other, friend.Value, friendItems, friendCostumes));
		}
		return new JsonObject
		{
			["day_of_the_week_count"] = DayOfTheWeekCount(p),
			["banner"] = Master("banners"),
			["present_data"] = PresentsJson(p),
			["is_new_mission"] = HasMissionReward(p),
			["login_bonus"] = new JsonArray(LoginBonusJson(p, !stamped)),
			["friend_item_data"] = friendItems,
			["friend_data"] = friends,
			["friend_costume_possesion"] = friendCostumes,
			["grow_table"] = Master("grow"),
			["skill_data"] = Master("skills"),
			["oil_supply_can"] = OilSupplyCans(p),
		};
	}

	/// <summary>The first home screen of a day stamps the login card (one a day, a new card each month) and puts the day's
	/// reward in the present box; true when it stamped now.</summary>
	bool LoginStamp(Player p)
	{
		DateTime today = DateTime.Today;
		if (p.LoginDay == today)
		{
			return false;
		}
		if (p.LoginDay.Year != today.Year || p.LoginDay.Month != today.Month)
		{
			p.LoginCount = 0;
		}
		p.LoginCount++;
		p.LoginDay = today;
		GiveStampReward(p);
		return true;
	}

	/// <summary>The reward of the last stamp (data/login_bonus.json: one row a day, the last row for every day past them).</summary>
	void GiveStampReward(Player p)
	{
		JsonArray rows = m_master["login_bonus"].AsArray();
		int stamps = p.LoginCount % LOGIN_ADD_DIGIT + p.LoginCount / LOGIN_ADD_DIGIT;
		AddRewardPresent(p, rows[Math.Min(stamps, rows.Count) - 1], "ログインボーナス " + stamps + "日目");
	}

	JsonObject LoginBonusJson(Player p, bool already)
	{
		return new JsonObject
		{
			["type"] = LOGINBONUS_NORMAL, ["login_count"] = p.LoginCount, ["login_already"] = already ? 1 : 0, ["login_item"] = Master("login_bonus"),
		};
	}

	/// <summary>A stamp bought with one bought coin (newcount = login_count + 100); the client sends the counts it expects.</summary>
	JsonObject SendAddLoginBonus(Request req)
	{
		Player p = req.Player;
		int stamps = p.LoginCount % LOGIN_ADD_DIGIT + p.LoginCount / LOGIN_ADD_DIGIT;
		bool bought = req.Long("newcount") == p.LoginCount + LOGIN_ADD_DIGIT && p.LoginCount / LOGIN_ADD_DIGIT < LOGIN_ADD_MAX
			&& stamps < m_master["login_bonus"].AsArray().Count - 1 && p.Money >= 1;
		if (bought)
		{
			p.Money--;
			p.LoginCount += LOGIN_ADD_DIGIT;
			GiveStampReward(p);
		}
		return new JsonObject
		{
			["money"] = p.Money, ["money_bonus"] = p.MoneyBonus,
			["login_bonus"] = new JsonArray(LoginBonusJson(p, !bought)),
			["present_data"] = PresentsJson(p),
		};
	}

	/// <summary>Marks presents whose notice was shown (the weekly rank rewards).</summary>
	JsonObject UpdatePresentDataShowFlg(Request req)
	{
		var set = new JsonArray();
		foreach (ulong id in req.Ids("presentId"))
		{
			Player.Present present = req.Player.Presents.Find(x => x.PresentId == id);
			if (present == null) continue;
			present.Shown = true;
			set.Add(id);
		}
		return new JsonObject { ["set_present_id"] = set };
	}

	/// <summary>Takes presents out of the box: coins, gold, points, items, units (at the present's rarity), costumes and degrees.</summary>
	JsonObject SendPresentReceive(Request req)
	{
		Player p = req.Player;
		var received = new JsonArray();
		var units = new JsonArray();
		var items = new SortedSet<int>();
		var costumes = new JsonArray();
		var degrees = new JsonArray();
		foreach (ulong id in req.Ids("presentId"))
		{
			Player.Present present = p.Presents.Find(x => x.PresentId == id && !x.Received);
			if (present == null) continue;
			switch (present.Type)
			{
				case PRESENT_MONEY: p.MoneyBonus += (uint)present.Num; break;
				case PRESENT_GOLD: p.Gold += (uint)present.Num; break;
				case PRESENT_IRON: p.Iron += (uint)present.Num; break;
				case PRESENT_ITEM:
					p.AddItem((int)present.Id, (uint)present.Num);
					items.Add((int)present.Id);
					break;
				case PRESENT_UNIT:
					for (ulong n = 0; n < present.Num; n++)
					{
						Player.Unit unit = GiveUnit(p, present.Id);
						unit.Rare = present.Rare;
						units.Add(UnitJson(unit));
					}
					break;
				case PRESENT_COSTUME:
					var costume = new Player.Costume { PcostumeId = m_nextId++, CostumeId = present.Id };
					p.Costumes.Add(costume);
					costumes.Add(CostumeJson(costume));
					break;
				case PRESENT_DEGREE:
					if (!p.Degrees.Contains((int)present.Id)) p.Degrees.Add((int)present.Id);
					degrees.Add(present.Id);
					break;
			}
			present.Received = true;
			received.Add(id);
		}
		return WithUnitTables(new JsonObject
		{
			["money_bonus"] = p.MoneyBonus, ["gold"] = p.Gold, ["iron"] = p.Iron,
			["item_data"] = new JsonArray(items.Select(i => (JsonNode)ItemJson(i, p.ItemCount(i))).ToArray()),
			["receive_present_id"] = received, ["costume_possesion"] = costumes, ["degree_id"] = degrees,
		}, units, "unit_grow_table", "unit_evo_table");
	}

	static JsonArray Rows(IEnumerable<JsonObject> rows)
	{
		return new JsonArray(rows.Where(r => r != null).ToArray<JsonNode>());
	}

	JsonObject SendPreRegistrationReward(Request req)
	{
		Player p = req.Player;
		if (p.PreRegistered == null)
		{
			return new JsonObject { ["RewardReceiveTime"] = null };
		}
		foreach (JsonNode gift in m_master["config"]["pre_registration_reward"].AsArray()) AddPresent(p, gift, "事前登録報酬");
		p.PreRegistered = null;
		return new JsonObject { ["RewardReceiveTime"] = DateTime.Now.ToString(DATE_FORMAT) };
	}

	/// <summary>Day dDate of the new-player bonus (data/new_player_bonus.json), once a day, in order.</summary>
	JsonObject SendNewPlayerBonus(Request req)
	{
		Player p = req.Player;
		JsonArray days = m_master["new_player_bonus"].AsArray();
		long day = req.Long("dDate");
		if (day == p.NewPlayerBonusDays + 1 && day <= days.Count && (p.NewPlayerBonusTime == null || p.NewPlayerBonusTime.Value.Date < DateTime.Today))
		{
			AddRewardPresent(p, days[(int)day - 1], "新規着任ボーナス " + day + "日目");
			p.NewPlayerBonusDays = (int)day;
			p.NewPlayerBonusTime = DateTime.Now;
		}
		return new JsonObject { ["dDate"] = p.NewPlayerBonusDays };
	}

	/// <summary>A bought daily package hands out its items (data/config.json daily_package) once a day while it lasts.</summary>
	JsonObject DailyDistributionOfPackage(Request req)
	{
		Player p = req.Player;
		bool given = p.PackageDaysLeft > 0 && p.PackageDay != DateTime.Today;
		if (given)
		{
			foreach (JsonNode gift in m_master["config"]["daily_package"].AsArray()) AddPresent(p, gift, "デイリーパック");
			p.PackageDaysLeft--;
			p.PackageDay = DateTime.Today;
		}
		return new JsonObject { ["distributed"] = given ? 1 : 0, ["days_left"] = p.PackageDaysLeft };
	}

	/// <summary>The notices, then {newsCrc}: the news' checksum, by which the home screen knows when to load them again.</summary>
	JsonArray GetNotice(Request req)
	{
		var list = new JsonArray(m_notices.Select(n => n.DeepClone()).ToArray());
		uint crc = Fnv(2166136261, System.Text.Encoding.UTF8.GetBytes(m_master["news"].ToJsonString()));
		list.Add(new JsonObject { ["newsCrc"] = crc.ToString("x8") });
		return list;
	}

	/// <summary>degree_id[] and degree_name[] of the degrees given, idx the number of degrees there are.</summary>
	JsonObject DegreesJson(IEnumerable<int> ids)
	{
		var idList = new JsonArray();
		var names = new JsonArray();
		foreach (int id in ids)
		{
			JsonObject row = Row("degrees", "degree_id", id);
			if (row == null) continue;
			idList.Add(id);
			names.Add((string)row["degree_name"]);
		}
		return new JsonObject { ["degree_id"] = idList, ["degree_name"] = names, ["idx"] = m_master["degrees"].AsArray().Count };
	}
}
