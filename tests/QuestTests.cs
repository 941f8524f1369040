using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The quests: from the country, stage and map lists through the map's detail and the party to the battle, the skip to
/// the result, the weekday and event tabs, the weekly attempts and the oil.</summary>
public class QuestTests
{
	/// <summary>A new account at home, then the quest scene with its countries; the player id.</summary>
	static ulong OpenQuest(Game game)
	{
		ulong id = StartUpTests.CreateAccountAndGoHome(game, "Hero");
		GoToQuest(game);
		return id;
	}

	static void GoToQuest(Game game)
	{
		// the home screen takes a tap once its calls are answered
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickQuestBtn");
		// The country slots appear only after the quest data loads, so the scene alone is not
		// enough to wait for.
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && Slots(game, "QuestCountrySlot").Count > 0), game.Screen());
	}

	/// <summary>A new account whose state is then arranged on the server, and a new start of the game that logs in with it and
	/// opens the quests.</summary>
	static Game StartArranged(Device device, GameServer server, Action<Player> arrange)
	{
		Game game = StartUpTests.StartArranged(server, device, arrange);
		GoToQuest(game);
		return game;
	}

	/// <summary>The active components of a game type: the slots of a list on screen.</summary>
	static List<object> Slots(Game game, string type)
	{
		return game.FindAll(type);
	}

	/// <summary>Taps the slot that the player picks out, as the tap on it calls its OnClick.</summary>
	static void TapSlot(Game game, string type, Func<object, bool> pick, string method = "OnClick")
	{
		// First throws if no slot matches. The slot's method is called directly, and two frames
		// let the screen follow.
		Game.Call(Slots(game, type).First(pick), method);
		game.Frames(2);
	}

	static string Text(object component, string field) { return (string)Game.Member(Game.Member(component, field), "text"); }

	static Func<object, bool> Named(string field, string label) { return slot => Text(slot, field) == label; }

	/// <summary>Whether the Button beside a component (on its object) takes taps.</summary>
	static bool Interactable(object component)
	{
		// The Button type is looked up through a Unity object's assembly and passed to
		// GetComponent(Type) by reflection.
		Type button = Game.Member(component, "gameObject").GetType().Assembly.GetType("UnityEngine.UI.Button");
		return (bool)Game.Member(component.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(component, new object[] { button }), "interactable");
	}

	/// <summary>The first country and chapter, then the map at that place in the list as the screen lists it: its detail, which
	/// names it.</summary>
	internal static void OpenMap(Game game, int place, string map)
	{
		game.Tap("QuestCountrySlot.OnClick");
		game.Tap("QuestStageSlot.OnClick");
		// place counts from 1, as in "MapSlot(Clone)[1]" for 1-1 and [2] for 1-2.
		game.Tap("MapSlot(Clone)[" + place + "]/QuestMapSlot.OnClick");
		game.Frames(2);
		Assert.Contains("QuestMapDataDlg/StageName: " + map, game.Screen());
	}

	[Fact]
	public void AQuestGoesFromTheMapListThroughThePartyToTheBattle()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(OpenQuest(game));
		// Oil is read before the start so that its cost can be checked: 5 for 1-1.
		uint oil = player.Oil;

		OpenMap(game, 1, "1-1 上陸阻止");
		Assert.Contains("ExpText: 30", game.Screen());
		Assert.Contains("GoldText: 150", game.Screen());
		Assert.Contains("Goal0: 初回達成", game.Screen());
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		Assert.Contains("Team1/Slot1-1/UnitStatusObj/Status/Name: ミサキ", game.Screen());

		// the battle is skipped only on a map whose three EX goals are done
		game.Tap("QuestStartMng.CheckStrategyTicket");
		// On 1-1, with no EX goals done, the ticket check shows this message instead of the skip.
		Assert.True(game.RunUntil(() => game.Shows("完全達成しているマップのみ")), game.Screen());

		// "false" starts the battle; "true" uses a ticket to skip it.
		game.Tap("QuestStartMng.QuestStart", "false");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
		Assert.Equal(oil - 5, player.Oil);
		// The server records the map started and has been sent the party and asked for the battle.
		Assert.Equal(1UL, player.QuestMapId);
		Assert.Contains("SendFormationData", server.CallLog);
		Assert.Contains("GetBattleData", server.CallLog);
	}

	[Fact]
	public void ACompletedMapSkipsItsBattleWithATicketToTheResultAndTheChaptersLastMapOpensTheNextChapter()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// maps 1-1 and 1-2 cleared, the chapter's last map 1-3 with its three EX goals done but not yet cleared; the new player's
		// gifts taken, a ticket among them
		Player player = null;
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			// Maps is keyed by map id: 1, 2 and 3 are 1-1, 1-2 and 1-3.
			p.Maps[1] = new Player.MapRecord { ClearCount = 1 };
			p.Maps[2] = new Player.MapRecord { ClearCount = 1 };
			p.Maps[3] = new Player.MapRecord { ExClear0 = 1, ExClear1 = 1, ExClear2 = 1 };
		});
		// The presents are taken so that the ticket (item 68) is in hand.
		StartUpTests.ReceivePresents(game);
		GoToQuest(game);
		uint oil = player.Oil, gold = player.Gold;
		ulong exp = player.Exp;

		OpenMap(game, 1, "1-3 敵旗艦撃破");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.CheckStrategyTicket");
		game.Frames(2);
		Assert.Contains("UseStrategyTicketConfirmationPrevNum: 1", game.Screen());
		game.Tap("QuestStartMng.QuestStart", "true");
		Assert.True(game.RunUntil(() => game.Shows("Result(10)") && game.Shows("/Exp: 70")), game.Screen());
		// The ticket is spent, 1-3 costs 8 oil, and the exp is exactly the 70 shown; gold is only
		// checked as at least 350. The skip counts as the first clear.
		Assert.Equal(0U, player.ItemCount(68));
		Assert.Equal(oil - 8, player.Oil);
		Assert.Equal(exp + 70, player.Exp);
		Assert.True(player.Gold >= gold + 350);
		Assert.Equal(1U, player.Maps[3].ClearCount);
		// what the result added on the server is what the game shows and keeps: exp, gold, iron, drops and the units' exp
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		object user = ClientData(game, "GetUserData");
		Assert.Equal((player.Exp, player.Gold, player.Iron), ((ulong)Game.Member(user, "exp"), (uint)Game.Member(user, "gold"), (uint)Game.Member(user, "iron")));
		// GetMethod matches by argument type, so the id has to be boxed as a ushort; 33 alone
		// would look for an int overload.
		Assert.Equal(player.ItemCount(33), (uint)Game.Member(ClientData(game, "GetItemData", (ushort)33), "num"));
		Assert.All(player.Units, u => Assert.Equal(u.Exp, (ulong)Game.Member(ClientData(game, "GetUnitData", u.PcardId), "exp")));

		// on to the dialog of the chapter's CG completed, the popup that the next chapter is open, and back to the map list, where
		// the chapter's hard map is open now
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("CgCompleteDlg/CharaName: レイカ")), game.Screen());
		game.Tap("ResultDlg.CloseCGCompleteDlg", "false");
		Assert.True(game.RunUntil(() => (bool)game.Static("ChapterOpenDlg.IsShowing")), game.Screen());
		game.Tap("ChapterOpenDlg.CloseWindow");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Shows("MapName: 1-3 敵旗艦撃破")), game.Screen());
		// Tapped twice: once to see the hard list, once to go back to the normal maps the next
		// taps expect.
		game.Tap("QuestMapDifficultyBtn.OnClick");
		Assert.Contains("MapName: 1-1 上陸阻止(難)", game.Screen());
		game.Tap("QuestMapDifficultyBtn.OnClick");

		// skipped again, with no ticket left, for 3 coins
		game.Tap("MapSlot(Clone)[1]/QuestMapSlot.OnClick");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.CheckStrategyTicket");
		game.Frames(2);
		// The total is read before the tap, so it shows the coins after paying 3.
		Assert.Contains("StrategyCoinTotalNext: " + (player.MoneyBonus - 3), game.Screen());
		uint coins = player.MoneyBonus;
		game.Tap("QuestStartMng.QuestStartUseCoin");
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		Assert.Equal(coins - 3, player.MoneyBonus);
		Assert.Equal(2U, player.Maps[3].ClearCount);
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Shows("MapName: 1-3 敵旗艦撃破")), game.Screen());
		// The chapter-open popup shows only on the first clear of the chapter's last map.
		Assert.False((bool)game.Static("ChapterOpenDlg.IsShowing"));
		game.Tap("QuestMain.ClickReturnBtn");
		Assert.Contains("StageName: 第2章 反攻", game.Screen());
	}

	[Fact]
	public void AOneWaveMapsSkipShowsItsDropsInTheResult()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// 1-1, one wave, with its three EX goals done: skipped for 3 coins, twice, so that a drop roll hits
		Player player = null;
		using var game = StartArranged(device, server, p =>
		{
			player = p;
			p.Maps[1] = new Player.MapRecord { ClearCount = 1, ExClear0 = 1, ExClear1 = 1, ExClear2 = 1 };
		});
		uint before = player.ItemCount(32);
		game.Tap("QuestCountrySlot.OnClick");
		game.Tap("QuestStageSlot.OnClick");
		// Two skips after one earlier clear: ClearCount goes from 1 to 3. Waiting for Idle keeps
		// the next tap from landing while the server is still being called.
		for (int i = 0; i < 2; i++)
		{
			game.Tap("QuestMapSlot.OnClick");
			game.Tap("QuestMapDataDlg.ClickCheckBtn");
			game.Frames(2);
			game.Tap("QuestStartMng.CheckStrategyTicket");
			game.Frames(2);
			game.Tap("QuestStartMng.QuestStartUseCoin");
			Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
			game.Tap("ResultDlg.GoNext");
			Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Idle), game.Screen());
		}
		Assert.Equal(3U, player.Maps[1].ClearCount);
		// Only a rise is checked, since the drop amount is not fixed.
		Assert.True(player.ItemCount(32) > before);
	}

	[Fact]
	public void TheListsShowOpenMapsTheTabsTheWeekdayAndEventMapsAndBackGoesHome()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		OpenQuest(game);
		// the southern route (country 2) is closed to all
		List<object> countries = Slots(game, "QuestCountrySlot");
		// Ordered by country_id, so the expected array reads country 1 open, country 2 closed.
		Assert.Equal(new[] { true, false }, countries.OrderBy(c => (ushort)Game.Member(Game.Member(c, "m_countryData"), "country_id")).Select(Interactable));

		// only the first chapter and its first map are open; no hard map yet
		TapSlot(game, "QuestCountrySlot", slot => (ushort)Game.Member(Game.Member(slot, "m_countryData"), "country_id") == 1);
		Assert.Contains("StageName: 第1章 防衛線", game.Screen());
		Assert.DoesNotContain("第2章 反攻", game.Screen());
		TapSlot(game, "QuestStageSlot", Named("m_stageName", "第1章 防衛線"));
		Assert.Contains("MapName: 1-1 上陸阻止", game.Screen());
		Assert.DoesNotContain("1-2 防衛線死守", game.Screen());
		game.Tap("QuestMapDifficultyBtn.OnClick");
		// The hard tab lists no "1-" map until the chapter is cleared.
		Assert.DoesNotContain("MapName: 1-", game.Screen());
		game.Tap("QuestMapDifficultyBtn.OnClick");
		Assert.Contains("MapName: 1-1 上陸阻止", game.Screen());

		// back to the countries; the weekday tab: today's day and every day can be picked
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.SelectDayOfTheWeekTab");
		game.Frames(2);
		List<object> days = Slots(game, "UnityEngine.UI.Button").Where(b => ((string)Game.Member(Game.Member(b, "gameObject"), "name")).StartsWith("DayOfTheWeekBtn")).ToList();
		// Buttons 0 to 6 follow DayOfWeek (Sunday is 0) and button 7 is the every-day one; only
		// today's button and button 7 take taps. Sorting by name works because every suffix is a
		// single digit.
		Assert.Equal(Enumerable.Range(0, 8).Select(d => d == (int)DateTime.Today.DayOfWeek || d == 7),
			days.OrderBy(b => (string)Game.Member(Game.Member(b, "gameObject"), "name")).Select(b => (bool)Game.Member(b, "interactable")));
		// A new player has all 8 weekly attempts.
		Assert.Contains("RemainingLabel: 8", game.Screen());
		game.Tap("DayOfTheWeekBtn7/Button.onClick");
		game.Frames(2);
		Assert.Contains("MapName: 毎日演習 初級", game.Screen());
		Assert.DoesNotContain("訓練教本の日", game.Screen());

		// the event tab: its first map, the next once that is cleared
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.SelectEventTab");
		game.Frames(2);
		Assert.Contains("MapName: 特別作戦 前哨戦", game.Screen());
		Assert.DoesNotContain("特別作戦 決戦", game.Screen());
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.ClickReturnBtn");
		// Back from the event list, then back from the tabs to home.
		Assert.True(game.RunUntil(() => game.Shows("Home(4)")), game.Screen());
	}

	/// <summary>The every-day map's detail from the weekday tab, through its day's button.</summary>
	static void OpenEveryDayMap(Game game)
	{
		game.Tap("QuestMain.SelectDayOfTheWeekTab");
		game.Tap("DayOfTheWeekBtn7/Button.onClick");
		game.Frames(2);
		TapSlot(game, "QuestMapSlot", Named("m_mapName", "毎日演習 初級"));
		game.Frames(2);
	}

	[Fact]
	public void AWeekdayQuestStartedFromItsDayButtonIsWonAndCountsAnAttempt()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// a party strong enough for the every-day map
		Player player = null;
		using var game = StartArranged(device, server, p => { player = p; p.Units.ForEach(u => u.Exp = 20000); });
		OpenEveryDayMap(game);
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.QuestStart", "false");
		WinInAuto(game);
		// Map 13 is the every-day map, and one play counts one weekly attempt.
		Assert.Equal(1U, player.Maps[13].ClearCount);
		Assert.Equal(1, (int)player.DayOfTheWeekCount);
		// the level reached and the map's "chapter" closed, back to the day's maps, one attempt fewer
		game.Tap("LevelUpDlg.CloseWindow");
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => (bool)game.Static("ChapterOpenDlg.IsShowing")), game.Screen());
		game.Tap("ChapterOpenDlg.CloseWindow");
		// 8 attempts less the one just played.
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Shows("RemainingLabel: 7")), game.Screen());
		Assert.Contains("MapName: 毎日演習 初級", game.Screen());
	}

	[Fact]
	public void TheMapDetailRefillsTheWeeklyAttemptsWithATicketFromTheShopOrCoinsAndOpensTheOilDialogWhenOilIsShort()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// this week's weekday quests all played, too little oil for the map (8)
		Player player = null;
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			p.DayOfTheWeekCount = 8;
			// This week's Sunday, so the 8 plays count for this week; on a Wednesday (3) that is
			// three days back.
			p.DayOfTheWeekDay = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
			// 3 oil, less than the 8 the map needs.
			p.Oil = 3;
		});
		// the refill ticket, the coin tab's fourth row, for 20 coins
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickGold");
		Assert.True(game.RunUntil(() => game.Shows("Shop(12)") && game.Idle), game.Screen());
		game.Tap("ShopMain.ClickShopBtn");
		// Rows count from 1, so [4] is the fourth row.
		game.Tap("ShopSlot(Clone)[4]/ShopSlot.ClickPurchaseBtn");
		game.Frames(5);
		game.Tap("IAPButtonManager.ClickPurchaseBtn");
		Assert.True(game.RunUntil(() => game.Shows("ShopCompleteDlg/ItemName: 曜日クエスト補充券")), game.Screen());
		Assert.Equal(1U, player.ItemCount(37));
		game.Tap("PurchaseSubDlgShopComplete.ClickCloseBtn");
		game.Tap("ShopMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Shop(12)")), game.Screen());
		GoToQuest(game);
		OpenEveryDayMap(game);
		// 8 attempts less 8 played.
		Assert.Contains("RemainingLabel: 0", game.Screen());
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		Assert.Contains("曜日クエスト補充アイテムを使用しますか？", game.Screen());
		game.Tap("ItemUseDlg.OnConfirm");
		// The ticket is used up and the week's count goes back to 0.
		Assert.True(game.RunUntil(() => game.Shows("RemainingLabel: 8")), game.Screen());
		Assert.Equal(0U, player.ItemCount(37));
		Assert.Equal(0, (int)player.DayOfTheWeekCount);

		// the attempts are back, but the oil is short: the oil dialog offers the cans
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		Assert.True((bool)Game.Member(Game.Member(game.Find("QuestOilOverDlg"), "m_supplyDlgObj"), "activeSelf"));
		// The quest did not start.
		Assert.DoesNotContain("SendQuestStart", server.CallLog);

		// used up again and no ticket left: the refill is offered for coins (BuyDlg asks the shop for its price)
		player.DayOfTheWeekCount = 8;
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)")), game.Screen());
		GoToQuest(game);
		OpenEveryDayMap(game);
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		Assert.True(game.RunUntil(() => game.Shows("萌えコイン<color=#e4007f>20個</color>を使用して")), game.Screen());
	}

	[Fact]
	public void OilIsRefilledWithACanGoldOrCoinsUntilItIsFull()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// No oil, one can (item 38), and gold for two refills of 10000.
		using var game = StartArranged(device, server, p => { player = p; p.Oil = 0; p.Items[38] = 1; p.Gold = 20000; });
		uint coins = player.MoneyBonus;

		// a can of 40, picked then used
		game.Tap("QuestMain.ClickOil");
		// "0" picks the first can row.
		game.Tap("QuestOilOverDlg.ClickSupplyCanItemBtn", "0");
		Assert.Contains("RecovValue: 40", game.Screen());
		game.Tap("QuestOilOverDlg.ClickSupplyCan");
		Assert.True(game.RunUntil(() => player.Oil == 40), game.Screen());
		Assert.Equal(0U, player.ItemCount(38));
		Assert.Contains("Oil: 40", game.Screen());

		// 40 more for 10000 gold, then for 10 coins
		game.Tap("QuestOilOverDlg.ClickGoldBtn");
		Assert.True(game.RunUntil(() => player.Oil == 80), game.Screen());
		Assert.Equal(10000U, player.Gold);
		game.Tap("QuestOilOverDlg.ClickCoinBtn");
		// Three refills of 40 from 0; 120 is full here, since the next tap gets the full message.
		Assert.True(game.RunUntil(() => player.Oil == 120), game.Screen());
		Assert.Equal(coins - 10, player.MoneyBonus);

		// full: nothing more is offered
		game.Tap("QuestMain.ClickOil");
		Assert.True(game.RunUntil(() => game.Shows("オイルは満タンです")), game.Screen());
	}

	/// <summary>What the game keeps of the player (GlobalData's getters).</summary>
	static object ClientData(Game game, string getter, params object[] args)
	{
		Type global = game.Find("ResultDlg").GetType().Assembly.GetType("GlobalData");
		// The getters are static, so the target is null; the overload is matched by the runtime
		// types of the arguments.
		return global.GetMethod(getter, Array.ConvertAll(args, a => a.GetType())).Invoke(null, args);
	}

	/// <summary>The result dialog has shown all of the result.</summary>
	static bool ResultDone(Game game)
	{
		object dlg = game.Find("ResultDlg");
		// Null until the result scene has made the dialog.
		return dlg != null && (bool)Game.Member(dlg, "m_isEnd");
	}

	/// <summary>The battle played in auto mode (from its menu) to the end of its result.</summary>
	internal static void WinInAuto(Game game)
	{
		// The battle menu can be opened only after the ButtonExtention object exists.
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)") && game.Find("ButtonExtention") != null), game.Screen());
		game.Tap("MenuBtn/Button.onClick");
		game.Tap("AutoBtn/Button.onClick");
		game.Tap("MenuCloseBtn/Button.onClick");
		// A much longer limit, since the whole auto battle has to run.
		Assert.True(game.RunUntil(() => ResultDone(game), 30000), game.Screen());
	}

	[Fact]
	public void ThePartyIsEditedFromTheUnitListAHelperJoinsTheQuestAndThePartyIsEditedAgainAfterTheBattle()
	{
		using var server = new GameServer();
		ulong allyId;
		// The ally's account is made on its own device and game, which are closed before the
		// player starts; the account stays on the server.
		using (var allyDevice = new Device(server))
		using (var ally = allyDevice.Start())
		{
			allyId = StartUpTests.CreateAccountAndGoHome(ally, "Ally");
		}
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(OpenQuest(game));
		OpenMap(game, 1, "1-1 上陸阻止");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);

		// the first slot's unit swapped with Reika from the unit list
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(2);
		Assert.Contains("SortNum: レイカ", game.Screen());
		FormationTests.TapUnit(game, "レイカ");
		Assert.True(game.RunUntil(() => game.Shows("Team1/Slot1-1/UnitStatusObj/Status/Name: レイカ")), game.Screen());
		// The swap moves Misaki to the second slot rather than out of the party.
		Assert.Contains("Team1/Slot1-2/UnitStatusObj/Status/Name: ミサキ", game.Screen());
		Assert.Contains("SendFormationData", server.CallLog);

		// the ally's unit as the helper in the third slot
		game.Tap("QuestStartMng.SelectFriendStart");
		Assert.True(game.RunUntil(() => game.Shows("UserName: Ally")), game.Screen());
		game.Tap("FriendSlot(Clone)/QuestFriendSlot.OnClick");
		game.Frames(2);
		game.Tap("Slot1-3/UnitSlot.ClickSlot");
		game.Frames(2);
		game.Tap("QuestStartMng.QuestStart", "false");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
		// The server recorded the ally as the helper of this quest.
		Assert.Equal(allyId, player.QuestFriendId);

		// the battle won, the helper befriended, the map's party opened again: no unit picked before is taken for a slot, and
		// the next edit swaps Misaki back
		WinInAuto(game);
		game.Tap("ResultDlg.CloseCGOpenDlg", "false");
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("FriendText: ")), game.Screen());
		game.Tap("ResultDlg.SendFriend");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Shows("MapName: 1-1 上陸阻止")), game.Screen());
		TapSlot(game, "QuestMapSlot", Named("m_mapName", "1-1 上陸阻止"));
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		Assert.Contains("Team1/Slot1-1/UnitStatusObj/Status/Name: レイカ", game.Screen());
		// No icon is left selected from the earlier edit, and the unit list is closed.
		Assert.False((bool)game.Static("UnitIconGroupManager.IconSelected"));
		Assert.False((bool)Game.Member(Game.Member(game.Find("QuestStartMng"), "m_unitSelectMng"), "activeSelf"));
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(2);
		FormationTests.TapUnit(game, "ミサキ");
		Assert.True(game.RunUntil(() => game.Shows("Team1/Slot1-1/UnitStatusObj/Status/Name: ミサキ")), game.Screen());
	}

	[Fact]
	public void BeforeItsFirstClearAMapHandsOverToItsOpeningScenario()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// 1-1 is cleared, so 1-2 is open but has never been cleared.
		using var game = StartArranged(device, server, p => p.Maps[1] = new Player.MapRecord { ClearCount = 1 });
		OpenMap(game, 2, "1-2 防衛線死守");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.QuestStart", "false");
		game.Frames(60);
		// the story player takes the map's opening scenario; the battle waits for it to end
		object scripts = game.Static("ScriptManager.s_Instance");
		Assert.Equal("quest_1_2", Game.Member(scripts, "m_labelName"));
		Assert.Equal("PLAY_EV_ADV", Game.Member(scripts, "m_gameModeState").ToString());
		Assert.DoesNotContain("SendQuestStart", server.CallLog);
		Assert.False(game.Shows("Battle(7)"));
		// the story played to its end, the quest starts
		Assert.True(game.RunUntil(() =>
		{
			// The story screen is tapped on each check it shows, until the battle takes over.
			if (game.Shows("ADV(3)")) game.Tap("Screen/Button.onClick");
			return game.Shows("Battle(7)");
		}), game.Screen());
		Assert.Contains("SendQuestStart", server.CallLog);
	}
}
