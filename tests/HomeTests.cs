using System;
using System.Linq;
using Xunit;

/// <summary>The home screen and its dialogs: status bar, login bonus, presents, missions, friends, profile, news, config.</summary>
public class HomeTests
{
	/// <summary>Whether the object in the field of a component of the game (a GameObject, or a component's) is active in the scene.</summary>
	static bool Open(object component, string field)
	{
		// The field may hold a GameObject or a component, and a component reaches its object
		// through gameObject. The type is matched by name because it belongs to the game's
		// context, not the test's.
		object o = Game.Member(component, field);
		// activeInHierarchy, so an object under an inactive parent counts as closed.
		return (bool)Game.Member(o.GetType().Name == "GameObject" ? o : Game.Member(o, "gameObject"), "activeInHierarchy");
	}

	/// <summary>Whether a mission tab shows its red dot (its child 0).</summary>
	static bool RedDot(object mission, string tab)
	{
		object dot = Game.Call(Game.Member(Game.Member(mission, tab), "transform"), "GetChild", 0);
		// activeSelf, so the dot counts as shown even while its tab is hidden.
		return (bool)Game.Member(Game.Member(dot, "gameObject"), "activeSelf");
	}

	/// <summary>Starts the game, creates the account and waits for home's start (the login bonus's "got" popup).</summary>
	static ulong Home(Game game, string name = "Hero")
	{
		ulong id = StartUpTests.CreateAccountAndGoHome(game, name);
		// The login bonus's popup is the mark that home has started.
		Assert.True(game.RunUntil(() => game.Shows("GetLoginBonusGetNum: ")), game.Screen());
		return id;
	}

	[Fact]
	public void TheFirstHomeShowsTheStatusBarThenTheLoginBonusTheNewPlayerBonusAndTheNews()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(Home(game));

		// the status bar, the "new" badge of the present box, the stand character; the login bonus's first stamp
		string screen = game.Screen();
		foreach (string shown in new[] { "UserName: Hero", "Oil: 50", "OilMax: 50", "Gold: 10000", "OilTime: 00:00", "GetLoginBonusGetName: ゴールド", "GetLoginBonusGetNum: 2000" })
		{
			Assert.Contains(shown, screen);
		}
		object main = game.Find("HomeMain");
		Assert.True(Open(main, "m_newPresentObj"));
		Assert.Equal("reika_A", Game.Member(Game.Member(main, "m_standCharMng"), "m_fileName"));
		var calls = server.CallLog;
		// IndexOf compares first occurrences in the log, and gives -1 for a call never made.
		Assert.True(calls.IndexOf("GetUserDegree") > calls.IndexOf("GetHomeData"));
		Assert.True(calls.IndexOf("PreRegistrationCheck") < calls.IndexOf("DailyDistributionOfPackage"));
		Assert.Equal(1, player.LoginCount);
		Assert.Contains(player.Presents, p => p.Info == "ログインボーナス 1日目");

		// closing the card gives the new player's first day, and closing that opens the news
		game.Tap("LoginBonusMng.ClickWindow");
		Assert.True(game.RunUntil(() => player.NewPlayerBonusDays == 1), game.Screen());
		Assert.True(Open(game.Find("NewPlayerBonusMng"), "m_NewPlayerBonusDlg"));
		Assert.False(game.Shows("GetLoginBonusGetNum"));
		// Only calls after the new-player bonus are checked: the news must wait for its dialog to
		// close.
		Assert.DoesNotContain("GetNewsInfo", calls.Skip(calls.IndexOf("SendNewPlayerBonus")));
		game.Tap("NewPlayerBonusMng.CloseNewPlayerBonusCanvas");
		Assert.True(game.RunUntil(() => game.Shows("TextTitle(Clone)/Text: メンテナンスのお知らせ")), game.Screen());

		// a text article opens in pages; "don't show today" stops the news opening by itself
		game.Tap("id/NewsTextSlotMng.NewsTitleClick");
		Assert.Contains("TextDetailText(Clone): 次回の定期メンテナンスは毎週水曜日です。", game.Screen());
		game.Tap("NewsDlgManager.DontViewTodayCheck");
		game.Tap("NewsDlgManager.DlgClose");
		// NewsStopDay is compared with the local date, DateTime.Today.
		Assert.True(game.RunUntil(() => player.NewsStopDay == DateTime.Today));
		Assert.False(game.Shows("メンテナンスのお知らせ"));

		// the stand character talks
		game.Tap("HomeMain.ClickTalkBtn");
		// The voice is awaited for at most 120 frames.
		Assert.True(game.RunUntil(() => (bool)Game.Call(Game.Member(game.Static("AudioMain.instance"), "m_iAdv"), "IsPlayVoice"), 120));
	}

	/// <summary>Closes what the first home opens by itself: the login bonus, the new-player bonus and the news.</summary>
	static void CloseFirstDialogs(Game game, Player player)
	{
		game.Tap("LoginBonusMng.ClickWindow");
		Assert.True(game.RunUntil(() => player.NewPlayerBonusDays == 1), game.Screen());
		game.Tap("NewPlayerBonusMng.CloseNewPlayerBonusCanvas");
		// Any news title will do, so this works whatever news the server holds.
		Assert.True(game.RunUntil(() => game.Shows("TextTitle(Clone)/Text: ")), game.Screen());
		game.Tap("NewsDlgManager.DlgClose");
		// The close needs a few frames before the next tap.
		game.Frames(10);
	}

	[Fact]
	public void TheHomeButtonsOpenTheirScenesAndDialogs()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		// The notice's rarity 5 is expected to show as SSR, and its time is expected as month/day
		// and time, without the year.
		server.Notices.Add(new System.Text.Json.Nodes.JsonObject { ["Type"] = 1, ["PlayerName"] = "Alice", ["UnitName"] = "レイカ", ["Rare"] = 5, ["Ins"] = "2026-01-02 03:04:05" });
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(Home(game));
		CloseFirstDialogs(game, player);

		// the gacha ticker and its detail list
		Assert.True(game.RunUntil(() => game.Shows("NoticeTextSlot(Clone): <color=#00FFAAFF>Alice</color>さんがガチャで<color=#FF0000FF>SSR</color>の<color=#FFAA00FF>レイカ</color>をGET！")), game.Screen());
		game.Tap("NoticeMng.NoticeDetailOpen");
		Assert.Contains("Detail: <color=#00FFAAFF>Alice</color>", game.Screen());
		Assert.Contains("Date: 1/2 03:04:05", game.Screen());
		game.Tap("NoticeMng.NoticeDetailClose");

		// a home banner opens the news at its banner's detail
		game.Tap("HomeBannerButtonMng.HomeBannerClick", "BannerNewsid");
		Assert.True(Open(game.Find("NewsMng"), "m_NewsDetail"));
		Assert.Contains("NewsDetailText(Clone): 本日よりサービスを開始しました。", game.Screen());
		game.Tap("NewsDlgManager.DlgClose");

		// the VIP dialog: the level from the coins ever bought, and a page of benefits a level; its return closes it
		game.Tap("HomeVip.OnVipTrg");
		Assert.True(game.RunUntil(() => game.Shows("First: 初回特典: 萌えコイン150枚")), game.Screen());
		// A new account has bought no coins: level 00, 0 of 100.
		Assert.Contains("VipLvText: 00", game.Screen());
		Assert.Contains("VIPPlayerMoney: 0/100", game.Screen());
		game.Tap("VipDlg.ClickRightBtn");
		Assert.Contains("VIPLvRewardTitle: Lv.2特典", game.Screen());
		game.Tap("VipDlg.ClickReturnBtn");
		Assert.DoesNotContain("VIPLvRewardTitle", game.Screen());

		// the config panel shows the version; its inquiry dialog issues the transfer code again, mails and copies it
		game.Tap("HomeMain.OpenConfigDlg");
		// Two frames let the config panel fill its labels before the screen is read.
		game.Frames(2);
		Assert.Contains("VersionLabel: 1.0.3r1109960", game.Screen());
		game.Tap("ConfigInheritingDlg/InheritingDlgMng.OpenInheritingDlg");
		Assert.True(game.RunUntil(() => game.Shows("UserIdText: " + player.Id)), game.Screen());
		Assert.Contains("InheritingCodeText: " + player.InheritingCode, game.Screen());
		ulong first = player.InheritingCode;
		game.Tap("ConfigInheritingDlg/InheritingDlgMng.ClickInheritingBtn");
		// The wait needs both a new code on the server and that code on the screen, so an old code
		// still shown does not pass.
		Assert.True(game.RunUntil(() => player.InheritingCode != first && game.Shows("InheritingCodeText: " + player.InheritingCode)), game.Screen());
		game.Tap("ConfigInheritingDlg/InheritingDlgMng.ClickMailBtn");
		// The mail is opened as a URL, so its text is expected URL-escaped.
		Assert.Contains(Uri.EscapeDataString("引継ぎコード: " + player.InheritingCode), (string)game.Static("UnityEngine.Application.openedURL"));
		game.Tap("ConfigInheritingDlg/InheritingDlgMng.ClickCopyBtn");
		// The clipboard holds the id and the code joined by "\n".
		Assert.Equal("UserId:" + player.Id + "\n引継ぎコード:" + player.InheritingCode, game.Static("UniClipboard.s_Text"));
		Assert.True(game.RunUntil(() => game.Shows("Message: コピー完了"), 30));

		// the coin shop's purchase dialog (asking the age first), the oil refill (the oil is full) and the help
		game.Tap("HomeMain.ClickPurchaseBtn");
		Assert.True(Open(game.Find("IAPButtonManager"), "m_ageVerificationDlg"));
		game.Tap("HomeMain.ClickOil");
		Assert.True(game.RunUntil(() => game.Shows("Message: オイルは満タンです"), 30));
		game.Tap("HomeMain.OpenHelpScene");
		Assert.True(game.RunUntil(() => game.Shows("Help(14)")), game.Screen());
		game.Tap("HELP.HelpMain.DelScene");
		Assert.True(game.RunUntil(() => !game.Shows("Help(14)")), game.Screen());

		// the scenes, each left by the menu's home button
		foreach (var (button, scene) in new[] { ("ClickQuestBtn", "Quest(8)"), ("ClickSPExercisesBtn", "SpecialExercises(17)"), ("ClickExercisesBtn", "Exercises(15)"), ("ClickEventBtn", "Event(13)"), ("ClickGold", "Shop(12)") })
		{
			game.Tap("HomeMain." + button);
			Assert.True(game.RunUntil(() => game.Shows(scene)), button + ": " + game.Screen());
			game.Tap("MenuMain.MenuOpen");
			game.Tap("HomeBtn/MenuSceneBtn.SceneChange");
			// The scene name shows before HomeMain is active, and buttons ignore taps while a
			// server call is in flight, so all three are awaited.
			Assert.True(game.RunUntil(() => game.Shows("Home(4)") && game.Find("HomeMain") != null && game.Idle), game.Screen());
			// 30 frames settle home before the next button.
			game.Frames(30);
		}
	}

	[Fact]
	public void APreRegisteredNameGetsItsRewardAndANewDayTheWeeksExercisesRewardsTheDailyPackageOnceAStampAndOneForACoin()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player;
		// The first session is quit and unloaded before the second starts; only the device's
		// folders and the server carry over.
		using (var game = device.Start())
		{
			// a name pre-registered (data/config.json): the reward is given first, then the login bonus stamps the day
			player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Nanami"));
			// PreRegistered turns null once the reward is given.
			Assert.True(game.RunUntil(() => player.PreRegistered == null), game.Screen());
			Assert.Contains(player.Presents, p => p.Info == "事前登録報酬");
			Assert.True(Open(game.Find("PreRegistrationDlgMng"), "m_PreRegistrationDlg"));
			Assert.False(game.Shows("GetLoginBonusGetNum"));
			game.Tap("PreRegistrationDlgMng.PreRegistWindowEnd");
			Assert.True(game.RunUntil(() => game.Shows("GetLoginBonusGetNum: ")), game.Screen());
			// without a bought coin the card offers no extra stamp
			game.Tap("LoginBonusMng.ClickAddLoginBonusBtn");
			Assert.False(Open(game.Find("LoginBonusMng"), "m_loginAddDlg"));
			Assert.False(Open(game.Find("LoginBonusMng"), "m_addLoginBtn"));
			CloseFirstDialogs(game, player);
			// the sound volume set in the config panel
			game.Tap("HomeMain.OpenConfigDlg");
			game.Tap("BGMSlider/UnityEngine.UI.Slider.set_value", "0.25");
		}

		// the next day, the exercises' week over (its points, 1200, are the battles' of that week): a daily package, three bought
		// coins, oil spent
		player.LoginDay = DateTime.Today.AddDays(-1);
		player.ExercisesWeekEnd = DateTime.Now.AddDays(-1);
		player.Bp = player.BpMax = 1200;
		player.PackageDaysLeft = 2;
		player.Money = 3;
		player.Oil = 10;
		// The count goes on from 1 to 2 within a month. If yesterday was in another month it
		// starts again at 1.
		int stamps = player.LoginDay.Month == DateTime.Today.Month ? 2 : 1;
		// Cleared so that the Single check below counts only the second session's calls.
		server.CallLog.Clear();
		using (var game = device.Start())
		{
			StartUpTests.StartFromTitle(game);
			StartUpTests.GoHome(game, "Nanami");
			// the week's rewards, given at its turn, show once: the first place's, then the class's
			Assert.True(game.RunUntil(() => game.Shows("MainDoubleWindow/Test2Double: 1 位")), game.Screen());
			Assert.Contains("ItemName1: SSRガチャチケット", game.Screen());
			Assert.Contains("ItemAmount1: 2", game.Screen());
			game.Tap("ItemDialog.OnOk");
			Assert.True(game.RunUntil(() => game.Shows("MainDoubleWindow/Test2Double: 一等兵")), game.Screen());
			Assert.Contains("ItemAmount1: 15", game.Screen());
			game.Tap("ItemDialog.OnOk");
			Assert.True(game.RunUntil(() => player.Presents.Where(p => p.Type >= 8).All(p => p.Shown)), game.Screen());
			Assert.Equal(4, player.Presents.Count(p => p.Type >= 8));
			// The four values are compared together as one tuple.
			Assert.Equal((2u, 5u, 30u, 1200u), (player.ItemCount(3), player.ItemCount(42), player.ItemCount(6), player.BpPrevWeek));

			// the login bonus stamps the day and the daily package is handed out
			Assert.True(game.RunUntil(() => game.Shows("GetLoginBonusGetNum: ")), game.Screen());
			Assert.Equal(stamps, player.LoginCount);
			Assert.True(game.RunUntil(() => player.PackageDaysLeft == 1));
			Assert.Contains(player.Presents, p => p.Info == "デイリーパック");

			// an extra stamp for one bought coin
			game.Tap("LoginBonusMng.ClickAddLoginBonusBtn");
			Assert.Contains("BeforeCoinTotalText: 3", game.Screen());
			Assert.Contains("AfterCoinTotalText: 2", game.Screen());
			game.Tap("AddLoginYesBtn/Button.onClick");
			// One coin is spent: 3 to 2.
			Assert.True(game.RunUntil(() => player.Money == 2 && game.Shows("GetLoginBonusGetNum: ")), game.Screen());
			// The extra stamp adds 100 to LoginCount: 2 becomes 102.
			Assert.Equal(stamps + 100, player.LoginCount);

			// the new-player bonus comes once a day: the news follows
			game.Tap("LoginBonusMng.ClickWindow");
			Assert.True(game.RunUntil(() => game.Shows("TextTitle(Clone)/Text: ")), game.Screen());
			Assert.Equal(1, player.NewPlayerBonusDays);
			game.Tap("NewsDlgManager.DlgClose");
			// the present box reloads the presents: the week's notices, shown, are not shown again at the next home (below)
			game.Tap("HomeMain.OpenPresentDlg");
			Assert.True(game.RunUntil(() => game.Shows("AmountText: ") && game.Idle), game.Screen());
			game.Tap("HomeMain.ClosePresentDlg");

			// the volume was kept; the oil refill offers the supply cans
			game.Tap("HomeMain.OpenConfigDlg");
			Assert.Equal(0.25f, (float)Game.Member(((Array)Game.Member(game.Find("HomeSoundConfig"), "_Sliders")).GetValue(0), "value"));
			game.Tap("HomeMain.ClickOil");
			Assert.True(Open(game.Find("QuestOilOverDlg"), "m_supplyDlgObj"));

			// home again on a new day: a stamp, but no second package in the session
			player.LoginDay = DateTime.Today.AddDays(-1);
			game.Tap("HomeMain.ClickQuestBtn");
			Assert.True(game.RunUntil(() => game.Shows("Quest(8)")), game.Screen());
			game.Tap("MenuMain.MenuOpen");
			game.Tap("HomeBtn/MenuSceneBtn.SceneChange");
			Assert.True(game.RunUntil(() => player.LoginDay == DateTime.Today && game.Shows("GetLoginBonusGetNum: ")), game.Screen());
			// The week's reward windows were marked shown, so they do not open again.
			Assert.DoesNotContain("MainDoubleWindow", game.Screen());
			Assert.Equal(player.MoneyBonus, (uint)Game.Member(Game.Call(game.Find("GlobalData"), "GetUserData"), "money_bonus"));
			// The package call is made once in the session, even though the day changed.
			Assert.Single(server.CallLog, "DailyDistributionOfPackage");
			Assert.Equal(1, player.PackageDaysLeft);
		}
	}

	[Fact]
	public void PresentsAreReceivedOneOrAllIntoThePlayersStateAndAFullUnitBoxIsRefused()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(Home(game));
		CloseFirstDialogs(game, player);

		// without gacha notices the ticker's detail opens empty, again after a close
		game.Tap("NoticeMng.NoticeDetailOpen");
		game.Tap("NoticeMng.NoticeDetailClose");
		game.Tap("NoticeMng.NoticeDetailOpen");
		Assert.True(Open(game.Find("NoticeMng"), "m_NoticeDetail"));

		// the new gifts, filtered by kind
		game.Tap("HomeMain.OpenPresentDlg");
		// The new account starts with 19 presents out of a box of 100.
		Assert.True(game.RunUntil(() => game.Shows("AmountText: 19／100件")), game.Screen());
		game.Tap("HomePresentDlgMng.ClickFilterMoneyGoldIron");
		Assert.Contains("AmountText: 4／100件", game.Screen());
		Assert.DoesNotContain("NameText: アオイ", game.Screen());
		game.Tap("HomePresentDlgMng.ClickFilterUnit");
		Assert.Contains("AmountText: 2／100件", game.Screen());

		// one present: the units (three SSR ナギサ) join the player
		game.Tap("HomePresentSlot.ClickReceiveBtn");
		Assert.True(game.RunUntil(() => game.Shows("AmountText: 18／100件")), game.Screen());
		Assert.Equal(3, player.Units.Count(u => u.CardId == 6 && u.Rare == 5));
		// 3 units at the start plus the 3 received: 6.
		Assert.Equal(6, (int)Game.Member(Game.Member(game.Static("GlobalData.s_instance"), "m_unitData"), "Count"));

		// all the shown ones (the currencies): the coins and gold reach the player and the status bar; the history lists them
		game.Tap("HomePresentDlgMng.ClickFilterMoneyGoldIron");
		game.Tap("HomePresentDlgMng.ClickAllReceiveBtn");
		game.Frames(2);
		// One slot for each of the 4 currency presents the filter shows.
		Assert.Equal(4, (int)Game.Member(Game.Member(Game.Member(game.Find("HomePresentDlgMng"), "m_PresentAllReceiveSlotParent"), "transform"), "childCount"));
		game.Tap("HomeReceiveDlgMng.ClickReceiveBtn");
		// 18 − 4 = 14.
		Assert.True(game.RunUntil(() => game.Shows("AmountText: 14／100件")), game.Screen());
		Assert.Equal(22000u, player.Gold);
		Assert.Equal(150u, player.MoneyBonus);
		game.Tap("HomePresentDlgMng.SetReceivedList");
		// Split gives one more piece than there are labels. The 5 items are the unit present and
		// the 4 currencies.
		Assert.Equal(5, game.Screen().Split("ItemNameText: ").Length - 1);
		game.Tap("HomeMain.ClosePresentDlg");
		Assert.Contains("Gold: 22000", game.Screen());

		// a unit present that the full unit box cannot take is refused
		player.Presents.Add(new Player.Present { PresentId = 900001, Type = 5, Id = 5, Num = 494, Rare = 1, Name = "カエデ" });
		player.Presents.Add(new Player.Present { PresentId = 900002, Type = 5, Id = 6, Num = 1, Rare = 1, Name = "ナギサ", Upd = DateTime.Now.AddMinutes(-1) });
		game.Tap("HomeMain.OpenPresentDlg");
		// 14 + 2 added = 16.
		Assert.True(game.RunUntil(() => game.Shows("AmountText: 16／100件")), game.Screen());
		game.Tap("HomePresentDlgMng.ClickFilterUnit");
		game.Tap("HomePresentSlot.ClickReceiveBtn");
		Assert.True(game.RunUntil(() => player.Units.Count == 500 && game.Shows("AmountText: 15／100件")), game.Screen());
		game.Tap("HomePresentDlgMng.ClickFilterUnit");
		game.Tap("HomePresentSlot.ClickReceiveBtn");
		Assert.True(game.RunUntil(() => game.Shows("ConfirmationCheckText: 所持枠がいっぱいのため / 受け取ることができません。"), 60), game.Screen());
		game.Frames(30);
		// The refused present leaves the unit count at 500 and stays in the list.
		Assert.Equal(500, player.Units.Count);
		Assert.Contains("NameText: ナギサ\n", game.Screen());
	}

	[Fact]
	public void MissionsShowByTabAndAClaimedRewardReachesThePlayerAndItsExpALevel()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));

		// the progress toast of the mission the login cleared, then the home's badge
		Assert.True(game.RunUntil(() => game.Shows("Info: ログインする 達成")), game.Screen());
		Assert.Contains("Type: デイリー", game.Screen());
		Assert.True(game.RunUntil(() => game.Shows("GetLoginBonusGetNum: ")), game.Screen());
		CloseFirstDialogs(game, player);
		object main = game.Find("HomeMain");
		Assert.True(Open(main, "m_newMissionObj"));

		// the daily tab first, the cleared mission on top with the tab's red dot; the other tabs
		game.Tap("HomeMain.OpenMissionDlg");
		Assert.True(game.RunUntil(() => game.Shows("AcieveText: 0 / 3")), game.Screen());
		string screen = game.Screen();
		// The cleared mission is listed above the uncleared ones.
		Assert.True(screen.IndexOf("Tite: ログインする") < screen.IndexOf("Tite: 戦線を3回クリアする"), screen);
		Assert.Contains("AcieveText: 1 / 1", screen);
		object mission = game.Find("MissionMng");
		Assert.True(RedDot(mission, "m_dailyTabBtn"));
		Assert.False(RedDot(mission, "m_normalTabBtn"));
		game.Tap("MissionMng.OpenNormalTab");
		Assert.Contains("Tite: ユニットを5体集める", game.Screen());
		Assert.Contains("AcieveText: 3 / 5", game.Screen());
		Assert.Contains("AcieveText: 1 / 5", game.Screen());
		Assert.DoesNotContain("Tite: ログインする", game.Screen());
		game.Tap("MissionMng.OpenWeeklyTab");
		Assert.Contains("Tite: 戦友を1人作る", game.Screen());
		// The weekly mission is not cleared, so its button does not take a tap.
		Assert.False((bool)Game.Member(Game.Member(game.Find("MissionSlotPrefab"), "m_receiveBtn"), "interactable"));

		// the reward: its dialog, the exp that reaches level 2 (the level-up and a full oil tank), the gold as a present
		game.Tap("MissionMng.OpenDailyTab");
		game.Tap("MissionSlotPrefab.ClickRewardBtn");
		Assert.True(game.RunUntil(() => game.Shows("ItemNum: 1000")), game.Screen());
		Assert.Contains("Title: ログインする", game.Screen());
		Assert.Contains("ItemName: ゴールド", game.Screen());
		Assert.True((bool)game.Static("LevelUpDlg.IsShowing"));
		// 150 exp reaches level 2. The level-up raises the oil cap to 52 and fills the tank, so 52
		// is both the amount and the cap.
		Assert.Equal(150UL, player.Exp);
		Assert.Equal(52u, player.Oil);
		Assert.Contains(player.Presents, p => p.Info == "ミッション報酬 ログインする" && p.Num == 1000);
		Assert.DoesNotContain("Tite: ログインする", game.Screen());
		Assert.False(RedDot(mission, "m_dailyTabBtn"));
		game.Tap("MissionMng.CloseReceiveDlg");
		game.Tap("MissionMng.CloseDlg");
		Assert.False(Open(main, "m_newMissionObj"));
		Assert.Contains("Oil: 52", game.Screen());
		Assert.Contains("OilMax: 52", game.Screen());
	}

	/// <summary>Another player's call to the server, as his own device would make it: the answer.</summary>
	static System.Text.Json.Nodes.JsonNode Call(GameServer server, string form)
	{
		// A separate client stands for another player's device; the test waits on each call with
		// .Result.
		using var http = new System.Net.Http.HttpClient();
		var content = new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
		return System.Text.Json.Nodes.JsonNode.Parse(http.PostAsync(server.Url, content).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>Another player's account: its id, and the form fields that sign his calls.</summary>
	static (ulong, string) Account(GameServer server, string name)
	{
		var answer = Call(server, "type=CreateAccount&playerName=" + name);
		// The id and seed from CreateAccount are sent with every later call of that player.
		return ((ulong)answer["player_id"], "userId=" + answer["player_id"] + "&userSeed=" + answer["account_seed"]);
	}

	[Fact]
	public void FriendsAreRequestedAcceptedDeniedRemovedAndSearchedById()
	{
		using var server = new GameServer();
		// The first account is only looked up by id; the other two only send calls, so only their
		// form fields are kept.
		var (bob, _) = Account(server, "Bob");
		var (_, carol) = Account(server, "Carol");
		var (_, dave) = Account(server, "Dave");
		using var device = new Device(server);
		Player player;
		using (var game = device.Start())
		{
			player = server.FindPlayer(Home(game));
			CloseFirstDialogs(game, player);
			game.Tap("HomeMain.OpenFriendDlg");
			Assert.Contains("NonSlotText: 現在戦友はいません。", game.Screen());

			// an unknown id is an error; a found player is offered a request
			game.Tap("FriendMng.ClickSearchBtn");
			game.Type("99999");
			game.Tap("FriendMng.StartEnterSearchID");
			game.Tap("FriendMng.ClickSearchRunBtn");
			Assert.True(game.RunUntil(() => game.Shows("FriendResultErrMes: 存在しないIDです。")), game.Screen());
			game.Tap("FriendMng.CloseResultDlg");
			// a cleared id turns the search off again
			game.Type("");
			game.Tap("FriendMng.StartEnterSearchID");
			Assert.False((bool)Game.Member(Game.Member(game.Find("FriendMng"), "m_friendSearchRunBtn"), "interactable"));
			game.Type(bob.ToString());
			game.Tap("FriendMng.StartEnterSearchID");
			game.Tap("FriendMng.ClickSearchRunBtn");
			Assert.True(game.RunUntil(() => game.Shows("UserName: Bob")), game.Screen());
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			Assert.Contains("ActDlgText: Bobさんに / 戦友の申請を送ります。", game.Screen());
			game.Tap("FriendMng.ClickActDlgBtn");
			Assert.True(game.RunUntil(() => player.Friends.Count == 1), game.Screen());
			// The player being asked keeps an entry under the requester's id.
			Assert.Equal(2, server.FindPlayer(bob).Friends[player.Id]);

			// the request tab lists it, and it is cancelled
			game.Tap("REQUESTTab/HomeFriendListStateBtn.OnClick");
			Assert.Contains("UserName: Bob", game.Screen());
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			Assert.Contains("ActDlgText: Bobさんへの / 戦友の申請を取り消します。", game.Screen());
			game.Tap("FriendMng.ClickActDlgBtn");
			Assert.True(game.RunUntil(() => game.Shows("Message: 戦友の申請を取り消しました。")), game.Screen());
			Assert.Empty(player.Friends);
			Assert.Empty(server.FindPlayer(bob).Friends);

			// a player at the friend limit cannot send more requests
			for (ulong i = 1; i <= 40; i++) player.Friends[i] = 1;
			game.Tap("FriendMng.ClickSearchBtn");
			game.Type(bob.ToString());
			game.Tap("FriendMng.StartEnterSearchID");
			game.Tap("FriendMng.ClickSearchRunBtn");
			Assert.True(game.RunUntil(() => game.Shows("UserName: Bob")), game.Screen());
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			game.Tap("FriendMng.ClickActDlgBtn");
			Assert.True(game.RunUntil(() => game.Shows("ConfirmationCheckText: 最大戦友数に達しているため、戦友の申請を送信できません。")), game.Screen());
			Assert.Equal(40, player.Friends.Count);
			player.Friends.Clear();
		}

		// two other players ask to be friends; the next start shows their requests
		Call(server, "type=SendPlayerConnection&connection=3&friendId=" + player.Id + "&" + carol);
		Call(server, "type=SendPlayerConnection&connection=3&friendId=" + player.Id + "&" + dave);
		using (var game = device.Start())
		{
			StartUpTests.StartFromTitle(game);
			StartUpTests.GoHome(game, "Hero");
			Assert.True(game.RunUntil(() => Open(game.Find("HomeMain"), "m_newFriendEntryObj")), game.Screen());
			game.Tap("LoginBonusMng.ClickWindow");
			game.Tap("HomeMain.OpenFriendDlg");
			Assert.True(Open(game.Find("FriendMng"), "m_entryTabObj"));
			game.Tap("ENTRYTab/HomeFriendListStateBtn.OnClick");
			string screen = game.Screen();
			Assert.True(screen.IndexOf("UserName: Carol") < screen.IndexOf("UserName: Dave"), screen);
			Assert.Contains("UnitName: レイカ", screen);

			// Carol's is accepted, Dave's denied
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			Assert.Contains("ActDlgText: Carolさんからの / 戦友の申請を承認します。", game.Screen());
			game.Tap("FriendMng.ClickActDlgBtn");
			Assert.True(game.RunUntil(() => game.Shows("Message: 戦友の申請を承認しました。")), game.Screen());
			Assert.DoesNotContain("UserName: Carol", game.Screen());
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			Assert.Contains("ActDlgText: Daveさんからの", game.Screen());
			// Denying uses the dialog's cancel button.
			game.Tap("FriendMng.ClickActDlgCalsel");
			Assert.True(game.RunUntil(() => game.Shows("Message: 戦友の申請を取り消しました。") && !game.Shows("UserName: Dave")), game.Screen());
			Assert.Single(player.Friends);

			// the friend tab lists Carol, who is removed
			game.Tap("FRIENDTab/HomeFriendListStateBtn.OnClick");
			Assert.Contains("UserName: Carol", game.Screen());
			game.Tap("HomeFriendSlotPrefab.ClickSurpriseBtn");
			Assert.Contains("ActDlgText: Carolさんを / 戦友から解除します。", game.Screen());
			game.Tap("FriendMng.ClickActDlgBtn");
			Assert.True(game.RunUntil(() => game.Shows("Message: 戦友から解除しました。")), game.Screen());
			Assert.Empty(player.Friends);
		}
	}

	[Fact]
	public void TheProfileCensorsTheCommentChoosesADegreeAndShowsThePvpRecord()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player;
		using (var game = device.Start())
		{
			player = server.FindPlayer(Home(game));
			CloseFirstDialogs(game, player);
			game.Tap("HomeMain.ClickUserLv");
			Assert.Contains("MilitaryHistoryUI/UserId: " + player.Id, game.Screen());
			Assert.Contains("MilitaryHistoryUI/UserLevel: 1", game.Screen());
			game.Tap("HomeMilitaryHistory.IDCopyClick");
			Assert.Equal(player.Id.ToString(), game.Static("UniClipboard.s_Text"));

			// the comment is censored before it is kept
			game.Tap("HomeMilitaryHistory.UserAWord");
			game.Type("よろしくばかです");
			// The stored comment is awaited: the censoring is checked on the server's copy.
			Assert.True(game.RunUntil(() => player.AWord == "よろしく**です"), game.Screen());
			Assert.Contains("UserAWord: よろしく**です", game.Screen());

			// a new name is kept as the name, the comment staying
			game.Tap("HomeMilitaryHistory.UserRename");
			game.Type("Admiral");
			Assert.True(game.RunUntil(() => player.Name == "Admiral"), game.Screen());
			Assert.Equal("よろしく**です", player.AWord);
			Assert.Contains("MilitaryHistoryUI/UserName: Admiral", game.Screen());

			// the PvP record: emblem from the points, rank, points, wins and streak
			player.Bp = 1200;
			player.WinCount = 3;
			player.LoseCount = 1;
			player.WinStreak = 2;
			game.Tap("HomeMilitaryHistory.CompetitionRecordBtnClick");
			Assert.True(game.RunUntil(() => game.Shows("WinPoint: 1200pt")), game.Screen());
			// 3 wins in 3 + 1 = 4 battles is 75%.
			foreach (string shown in new[] { "Emblem: 一等兵", "Rank: 1位", "WinRate: 4戦 3勝 (75%)", "WinConsecutive: 2連勝中" }) Assert.Contains(shown, game.Screen());
			Assert.DoesNotContain("MilitaryHistoryUI/UserName", game.Screen());

			// the collection's first group set is the new player's own units: its reward is a second degree
			game.Tap("CollectionBtn/MenuSceneBtn.SceneChange");
			Assert.True(game.RunUntil(() => game.Shows("Collection(11)") && !game.Shows("Home(4)")), game.Screen());
			// 120 frames let the collection finish loading before its buttons are tapped.
			game.Frames(120);
			game.Tap("CollectionMain.ClickGroupBtn");
			game.Frames(10);
			game.Tap("CollectionGroupSlot.ClickRewardBtn");
			Assert.True(game.RunUntil(() => player.Degrees.Contains(4) && game.Idle), game.Screen());
			game.Tap("CollectionMain.ClickReturnBtn");
			game.Tap("MenuMain.MenuOpen");
			game.Tap("HomeBtn/MenuSceneBtn.SceneChange");
			// Home is awaited until HomeData has loaded the degrees, so that the window lists the
			// new one too.
			Assert.True(game.RunUntil(() => game.Shows("Home(4)") && game.Find("HomeData") is object home && (bool)Game.Member(home, "m_isLoadedDegree")), game.Screen());

			// the degree window offers both, the one held first; the second, chosen, is kept
			game.Tap("HomeMain.ClickUserLv");
			game.Tap("HomeMilitaryHistory.OnDegreePush", "true");
			Assert.Contains("TextNm: 2", game.Screen());
			Assert.Contains("TextMax: 4", game.Screen());
			object window = game.Find("HomeDegreeWindow");
			game.Tap("BtnPrefab(Clone)[2]/HomeDegreeBtn.OnPush");
			Assert.True(game.RunUntil(() => player.Degree == 4), game.Screen());
			// The game's own copy of the user data holds the chosen degree as well as the
			// server's.
			Assert.Equal(4UL, Game.Member(Game.Member(game.Static("GlobalData.s_instance"), "m_userData"), "degree"));
			Assert.False(Open(window, "gameObject"));
		}
	}
}
