/*
 * Drives the event scene of a running game against a test server and checks what it shows. Each
 * test starts its own server, device and game and makes an account that reaches home. It then
 * writes event points straight into the server's player records before opening the screens that
 * show them. State reads which screen EventMain is on, and OpenEvent and OpenEventMain walk to the
 * select and main screens by waiting on that state. Texts reads named labels out of the game's
 * screen dump, and Rival adds other ranked players through the server's HTTP CreateAccount
 * request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The event scene: its select screen, the event's main screen, the ranking and the reward lists, from the server's
/// events (data/events.json) and the players' points.</summary>
public class EventTests
{
	// EventMain.STATE: the screen shown
	const byte SELECT = 4, MAIN = 6, RANKING = 8, REWARD_LIST = 10;
	// the event in session in data/events.json, and one of the same company that is over
	const int EVENT_ID = 2, PAST_EVENT_ID = 1;

	static byte State(Game game)
	{
		// While the scene is still loading there is no EventMain, and 0xFF then matches none of
		// the screen constants, so a wait on SELECT keeps waiting.
		object main = game.Find("EventMain");
		return main == null ? (byte)0xFF : (byte)Game.Member(Game.Member(main, "m_State"), "state");
	}

	/// <summary>From the start, or from another scene through the menu, to the event's select screen.</summary>
	static void OpenEvent(Game game, bool fromMenu = false)
	{
		// The menu's event button works from another scene; from home, the home screen's own
		// button is used once the game is idle.
		if (fromMenu)
		{
			game.Tap("MenuMain.MenuOpen");
			game.Tap("EventBtn/Button.onClick");
		}
		else
		{
			Assert.True(game.RunUntil(() => game.Idle), game.Screen());
			game.Tap("HomeMain.ClickEventBtn");
		}
		// Both paths end only when EventMain reports the select screen; on a timeout the screen
		// dump becomes the failure message.
		Assert.True(game.RunUntil(() => State(game) == SELECT), game.Screen());
	}

	static void OpenEventMain(Game game, bool fromMenu = false)
	{
		OpenEvent(game, fromMenu);
		game.Tap("EventMainBtn/Button.onClick");
		// The state is checked after a single frame, with no wait loop, so the switch from SELECT
		// to MAIN must happen within that frame.
		game.Frames(1);
		Assert.Equal(MAIN, State(game));
	}

	/// <summary>The texts on screen under that name, in order.</summary>
	static string[] Texts(Game game, string name)
	{
		// A screen line looks like path/name: value, and the value is everything after its first
		// ": ", with a trailing carriage return cut; for example "X/EventRank: 4" gives "4", and
		// rows come back in screen order.
		return game.Screen().Split('\n').Where(l => l.Contains("/" + name + ": ")).Select(l => l.Substring(l.IndexOf(": ") + 2).TrimEnd('\r')).ToArray();
	}

	/// <summary>Another player, made through the server's CreateAccount, with points in the event.</summary>
	static void Rival(GameServer server, string name, ulong points)
	{
		using var http = new HttpClient();
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["type"] = "CreateAccount", ["playerName"] = name });
		// Blocks on the HTTP post and on reading its body; the reply's player_id finds the new
		// record, whose points are set for EVENT_ID only.
		string answer = http.PostAsync(server.Url, form).Result.Content.ReadAsStringAsync().Result;
		server.FindPlayer((ulong)JsonNode.Parse(answer)["player_id"]).EventPoints[EVENT_ID] = points;
	}

	[Fact]
	public void TheSelectScreenOpensTheEventInSessionAndTheDailyQuestsAndBackGoesHome()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		OpenEvent(game);
		Assert.Contains("GetEventData", server.CallLog);

		// the event button opens the event: a player without points has no rank yet
		game.Tap("EventMainBtn/Button.onClick");
		game.Frames(1);
		// With no points the rank shows dashes and NextRewardPoint shows 100, the first threshold
		// in the reward list checked below.
		Assert.Equal(new[] { "----" }, Texts(game, "EventRank"));
		Assert.Equal(new[] { "0" }, Texts(game, "EventPoint"));
		Assert.Equal(new[] { "100" }, Texts(game, "NextRewardPoint"));
		game.Tap("EventMain.ClickReturnBtn");
		Assert.Equal(SELECT, State(game));
		game.Tap("EventMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Event(13)")), game.Screen());

		OpenEvent(game);
		game.Tap("DailyBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)")), game.Screen());
	}

	[Fact]
	public void TheEventMainShowsThePeriodRankPointsAndNextRewardAndOpensGachaShopAndQuest()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		ulong id = StartUpTests.CreateAccountAndGoHome(game, "Hero");
		server.FindPlayer(id).EventPoints[EVENT_ID] = 150;
		OpenEventMain(game);
		Assert.Equal(new[] { "2019-09-01 15:00:00" }, Texts(game, "EventStart"));
		Assert.Equal(new[] { "2099-12-31 23:59:59" }, Texts(game, "EventEnd"));
		Assert.Equal(new[] { "1" }, Texts(game, "EventRank"));
		Assert.Equal(new[] { "150" }, Texts(game, "EventPoint"));
		// NextRewardPoint matches the points left to the next threshold: 300 - 150 = 150 here, and
		// later 1000 - 400 = 600.
		Assert.Equal(new[] { "150" }, Texts(game, "NextRewardPoint"));

		game.Tap("EventGachaBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Gacha(5)")), game.Screen());
		// the next visit reads the points anew: the next reward is the one after those reached
		server.FindPlayer(id).EventPoints[EVENT_ID] = 400;
		// The game is now in the gacha scene, so the menu path is taken.
		OpenEventMain(game, true);
		Assert.Equal(new[] { "400" }, Texts(game, "EventPoint"));
		Assert.Equal(new[] { "600" }, Texts(game, "NextRewardPoint"));
		game.Tap("EventShopBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Shop(12)")), game.Screen());
		OpenEventMain(game, true);
		game.Tap("EventQuestBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)")), game.Screen());
	}

	[Fact]
	public void TheRankingShowsThePlayersAroundThePlayerAndTheTopList()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		ulong id = StartUpTests.CreateAccountAndGoHome(game, "Hero");
		server.FindPlayer(id).EventPoints[EVENT_ID] = 200;
		server.FindPlayer(id).EventPoints[PAST_EVENT_ID] = 40;
		Rival(server, "Alpha", 500);
		Rival(server, "Bravo", 300);
		Rival(server, "Charlie", 300);
		Rival(server, "Delta", 100);
		Rival(server, "Echo", 50);
		Rival(server, "Foxtrot", 20);
		Rival(server, "Golf", 0);
		OpenEventMain(game);
		// Alpha (500) and the two players on 300 are ahead of 200, so the rank is 4.
		Assert.Equal(new[] { "4" }, Texts(game, "EventRank"));

		game.Tap("EventRankBtn/Button.onClick");
		game.Frames(1);
		Assert.Equal(RANKING, State(game));
		// the player's rank, and their points over the events of this company
		Assert.Equal(new[] { "4" }, Texts(game, "UserRank"));
		// 200 from this event plus the 40 set for PAST_EVENT_ID.
		Assert.Equal(new[] { "240pt" }, Texts(game, "UserPoint"));
		// two above and two below the player; a tie shares the rank
		Assert.Equal(new[] { "Bravo", "Charlie", "Hero", "Delta", "Echo" }, Texts(game, "PlayerName"));
		// After the tie at 2 the next rank is 4, not 3.
		Assert.Equal(new[] { "2", "2", "4", "5", "6" }, Texts(game, "PlayerRank"));
		Assert.Equal(new[] { "300", "300", "200", "100", "50" }, Texts(game, "TotalPoint"));

		// the top list holds the players with points
		game.Tap("EventRankingMng.ClickTopRankBtn");
		Assert.Equal(new[] { "Alpha", "Bravo", "Charlie", "Hero", "Delta", "Echo", "Foxtrot" }, Texts(game, "PlayerName"));
		game.Tap("EventRankingMng.ClickPlayerRankBtn");
		// Back to the window around the player, which again holds five rows.
		Assert.Equal(5, Texts(game, "PlayerName").Length);

		game.Tap("EventMain.ClickReturnBtn");
		Assert.Equal(MAIN, State(game));
	}

	[Fact]
	public void TheRewardListsShowTheTotalRewardsReachedAndTheRankRewards()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		ulong id = StartUpTests.CreateAccountAndGoHome(game, "Hero");
		server.FindPlayer(id).EventPoints[EVENT_ID] = 300;
		OpenEventMain(game);

		game.Tap("EventRewardBtn/Button.onClick");
		game.Frames(1);
		Assert.Equal(REWARD_LIST, State(game));
		// These thresholds are the values that NextRewardPoint counts toward in the earlier tests.
		Assert.Equal(new[] { "100pt", "300pt", "1000pt" }, Texts(game, "PointText"));
		Assert.Equal(new[] { "補給缶(小)×5", "訓練教本(中)×3", "限界突破の金勲章×1" }, Texts(game, "ItemName"));
		// the rewards whose points are reached carry the achieved mark
		object parent = Game.Member(game.Find("EventRewardListMng"), "m_rewardSlotParent");
		object transform = Game.Member(parent, "transform");
		var achieved = new List<bool>();
		// Each child of the slot parent is asked, by type name through the string overload of
		// GetComponent, for a total-reward slot; children without one are skipped.
		for (int i = 0; i < (int)Game.Member(transform, "childCount"); i++)
		{
			object child = Game.Member(Game.Call(transform, "GetChild", i), "gameObject");
			object slot = child.GetType().GetMethod("GetComponent", new[] { typeof(string) }).Invoke(child, new object[] { "EventTotalRewardSlot" });
			if (slot != null) achieved.Add((bool)Game.Member(Game.Member(slot, "m_achieveIcon"), "enabled"));
		}
		// At 300 points the 100 and 300 rewards count as reached, so a threshold equal to the
		// points is reached; 1000 is not.
		Assert.Equal(new[] { true, true, false }, achieved);

		game.Tap("RankRewardBtn/Button.onClick");
		Assert.Equal(new[] { "1　～　1", "2　～　10", "11　～　" }, Texts(game, "RankText"));
		Assert.Equal(new[] { "SSRガチャチケット×1", "SRガチャチケット×1", "ガチャチケット×1" }, Texts(game, "ItemName"));
		game.Tap("TotalRewardBtn/Button.onClick");
		Assert.Equal(3, Texts(game, "PointText").Length);
		// The total tab replaces the rank rows rather than adding to them.
		Assert.Empty(Texts(game, "RankText"));
	}

	[Fact]
	public void WithNoEventInSessionTheEventButtonCannotBeTapped()
	{
		// the server's data with every event over
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		// The whole data directory is copied into a temporary folder, so the server gets every
		// file it needs and only the events file differs.
		string over = Directory.CreateTempSubdirectory("EventTests").FullName;
		foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(over, Path.GetRelativePath(data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		// The end date of the event in session is replaced with an earlier one, which leaves no
		// event in session.
		File.WriteAllText(Path.Combine(over, "events.json"), File.ReadAllText(Path.Combine(data, "events.json")).Replace("2099-12-31", "2019-09-30"));
		try
		{
			using var server = new GameServer(0, over);
			using var device = new Device(server);
			using var game = device.Start();
			StartUpTests.CreateAccountAndGoHome(game, "Hero");
			OpenEvent(game);
			Assert.False((bool)Game.Member(Game.Member(game.Find("EventSelectMng"), "m_eventBtn"), "interactable"));
			// Game.Tap is expected to throw on a button that can't be tapped, and the screen stays
			// on SELECT.
			Assert.ThrowsAny<Exception>(() => game.Tap("EventMainBtn/Button.onClick"));
			Assert.Equal(SELECT, State(game));
		}
		finally
		{
			// The using declarations inside the try block dispose the game, device and server
			// before this runs, and the copy is deleted even when an assert fails.
			Directory.Delete(over, true);
		}
	}
}
