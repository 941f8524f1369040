using System;
using System.Linq;
using Xunit;

/// <summary>The PvP exercises (lobby, opponents, sorties, rankings and rewards, team edit, the battle and its result) and the
/// special exercises (lobby, battle and result), against the server's exercises (data/exercises.json with its rivals) and the
/// player's state.</summary>
public class ExercisesTests
{
	// ExercisesMain.STATE: the lobby, the team edit
	const byte MAIN_WAIT = 4, FORMATION_WAIT = 6;
	const string LOCKED = "階級報酬のために勝利ポイントは計算中ですので、対人戦は現在利用できません。";

	static byte State(Game game, string main)
	{
		object found = game.Find(main);
		// 0xFF while the main is not found, so a wait on any state cannot pass before the scene is
		// loaded.
		return found == null ? (byte)0xFF : (byte)Game.Member(Game.Member(found, "m_State"), "state");
	}

	/// <summary>From home to the exercises' lobby, its data loaded.</summary>
	static void OpenExercises(Game game)
	{
		// The home must be idle first, or the tap may fall between screens.
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "ExercisesMain") == MAIN_WAIT && game.Idle), game.Screen());
	}

	static void GoHome(Game game)
	{
		// The home can show while a lobby is still closing, so both lobbies must be gone too.
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Exercises(15)") && !game.Shows("SpecialExercises(17)")), game.Screen());
	}

	/// <summary>The season's lock told (with a note on a battle's result), and its confirmation's way home.</summary>
	static void SentHome(Game game, string note)
	{
		// The lock's text is the fixed message followed by the note, so a result's note must match
		// exactly; the longer wait covers a battle's end.
		Assert.True(game.RunUntil(() => game.Shows("ConfirmationCheckText: " + LOCKED + note), 30000), game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		GoHome(game);
	}

	/// <summary>The texts on screen at paths ending so, in order.</summary>
	static string[] Texts(Game game, string path)
	{
		// Each screen line reads "path: text"; the text is what follows the first such mark, its
		// ": " skipped (the +2) and a trailing \r cut. Lines without the path are left out.
		return game.Screen().Split('\n').Where(l => l.Contains(path + ": ")).Select(l => l.Substring(l.IndexOf(path + ": ") + path.Length + 2).TrimEnd('\r')).ToArray();
	}

	static string[] Opponents(Game game) { return Texts(game, "ExercisesEnemySlot(Clone)/PlayerName"); }

	/// <summary>The active images showing the sprite of that name (the sorties' marks).</summary>
	static int Images(Game game, string sprite)
	{
		// Images without a sprite fail the pattern and are not counted.
		return game.FindAll("UnityEngine.UI.Image").Count(i => Game.Member(i, "sprite") is object s && (string)Game.Member(s, "name") == sprite);
	}

	static void TapOpponent(Game game, string method)
	{
		// Only the first opponent's slot; Sortie picks one by name.
		Game.Call(game.FindAll("ExercisesEnemySlot")[0], method);
		// Two frames for its dialog or message to open.
		game.Frames(2);
	}

	[Fact]
	public void TheLobbyShowsTheRecordSortiesAndRankersTheRankingsAndRewardsAndALockedSeasonSendsTheCommanderHome()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		p.Bp = p.BpMax = 1200;
		p.WinCount = 3;
		p.LoseCount = 1;
		p.WinStreak = 2;
		p.Stamina = 3;
		p.StaminaTime = DateTime.Now.AddMinutes(-30);
		OpenExercises(game);
		// 3 wins and 1 defeat make 3 / (3 + 1) = 75%; the streak of 2 shows as 2回.
		foreach (string shown in new[] { "TopObj/BpText: 1200", "TopObj/ClassText: 一等兵", "TopObj/RankText: 1位", "TopObj/WpText: 75%", "TopObj/CvText: 2回" })
		{
			Assert.Contains(shown, game.Screen());
		}
		// The same class a victory reaches at 1050 points, whose degree is 2.
		Assert.Equal("Emblem2", Game.Member(Game.Member(Game.Member(game.Find("ExercisesMainMng"), "m_emblem"), "sprite"), "name"));
		Assert.Equal(new[] { "Hero", "ヴァルター", "エリカ" }, new[] { 1, 2, 3 }.Select(i => Texts(game, "TopRankerSlot" + i + "/UserName").Single()));
		// three sorties left, the next back in an hour and a half
		Assert.True(game.RunUntil(() => game.Shows("StaminaText: あと89:")), game.Screen());
		// One lit mark for each of the three sorties left.
		Assert.Equal(3, Images(game, "StaminaOnSprite"));

		// the rankings: the top list (a page of the commanders with points), the player's place, and the reward lists
		game.Tap("ExercisesMain.OpenTotalRewardDlg");
		// A page of six; Hero, with 1200, first.
		Assert.True(game.RunUntil(() => game.Shows("RankIndexText: 1-6")), game.Screen());
		Assert.Equal(new[] { "Hero", "ヴァルター", "エリカ", "ソフィア", "ハンナ", "リーゼ" }, Texts(game, "RankerSlotParent/ExercisesRankerSlot(Clone)/UserName"));
		game.Tap("ExercisesRewardMng.ClickUserRankBtn");
		Assert.True(game.RunUntil(() => game.Shows("UserCurrentRankLabel: 現在：1位")), game.Screen());
		game.Tap("ExercisesRewardMng.ClickRankRewardBtn");
		game.Frames(1);
		// Each row's first item.
		Assert.Equal(new[] { "SSRガチャチケット", "SRガチャチケット", "ガチャチケット" }, Texts(game, "ItemObj0/Name"));
		// The second row's second item: its detail shows its number.
		Game.Call(game.FindAll("ExecisesRewardSlot")[1], "ClickRewardItem2");
		Assert.Contains("ExercisesItemDetail/ItemNumText: 3", game.Screen());
		game.Tap("ExercisesItemDetail.ConfirmDlgCloseClick");
		Assert.DoesNotContain("ExercisesItemDetail/", game.Screen());
		game.Tap("ExercisesRewardMng.ClickBPRewardBtn");
		game.Frames(1);
		string[] classes = Texts(game, "ExecisesRewardSlot(Clone)/BpText");
		// A row for each class, in steps of 500 points.
		Assert.Equal(15, classes.Length);
		Assert.Equal(new[] { "500", "1000", "1500" }, classes.Take(3));
		Assert.Equal("コアキューブ", Texts(game, "ItemObj1/Name")[0]);
		game.Tap("ExercisesRewardMng.ClickWeeklyBPRewardBtn");
		game.Frames(1);
		Assert.Equal(16, Texts(game, "ExecisesRewardSlot(Clone)/BpText").Length);
		game.Tap("ExercisesMain.CloseTotalRewardDlg");
		Assert.DoesNotContain("ExercisesRewardMng/", game.Screen());

		game.Tap("ExercisesMain.ClickReturnBtn");
		GoHome(game);
		// while the week's rewards are reckoned, the lobby says so and goes back home
		server.ExercisesStatus = 2;
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickExercisesBtn");
		// No battle, so no note.
		SentHome(game, "");
	}

	[Fact]
	public void TheTeamIsEditedAndKeptASortieNeedsATeamAndSpendsOneAndALockedSeasonUndoesAnEdit()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		ulong misaki = p.Units.First(u => u.CardId == 2).PcardId, shizuku = p.Units.First(u => u.CardId == 3).PcardId;
		OpenExercises(game);
		Assert.Contains("TopObj/RankText: ランク外", game.Screen());
		// a commander without points has no place yet
		game.Tap("ExercisesMain.OpenTotalRewardDlg");
		game.Tap("ExercisesRewardMng.ClickUserRankBtn");
		Assert.True(game.RunUntil(() => game.Shows("UserNoScoreLabel/Text: まだ順位がありません")), game.Screen());
		game.Tap("ExercisesMain.CloseTotalRewardDlg");
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());
		TapOpponent(game, "ClickBattleBtn");
		// Without a team the sortie is refused before any dialog.
		Assert.Contains("Message: 編成を行ってください。", game.Screen());
		// The message closes on its own.
		Assert.True(game.RunUntil(() => !game.Shows("MessageDlg/Message")), game.Screen());

		// the team edit: a member set, another beside it, then taken out again; the last one stays
		game.Tap("ExercisesPlayerSlot.ClickPlayerSlot");
		Assert.Equal(FORMATION_WAIT, State(game, "ExercisesMain"));
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		// Ten frames for the unit list to open.
		game.Frames(10);
		FormationTests.TapUnit(game, "シズク");
		Assert.True(game.RunUntil(() => game.Shows("ExercisesTeam/Slot1-1/UnitStatusObj/Status/Name: シズク") && game.Idle), game.Screen());
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "ミサキ");
		// Formation 6 is the exercises team: five slots, the second member kept beside the first.
		Assert.True(game.RunUntil(() => p.Formations[6].PcardId[1] == misaki && game.Idle), game.Screen());
		Assert.Equal(new[] { shizuku, misaki, 0UL, 0UL, 0UL }, p.Formations[6].PcardId);
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "ミサキ");
		// Picking the member already in the slot takes it out.
		Assert.True(game.RunUntil(() => p.Formations[6].PcardId[1] == 0 && game.Idle), game.Screen());
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "シズク");
		// Taking out the last member is refused, so the team never goes empty.
		Assert.True(game.RunUntil(() => game.Shows("Message: ユニットを１体以上配置してください。")), game.Screen());
		game.Tap("ExercisesFormationMng.ClickListDlgClose");
		Assert.Equal(shizuku, p.Formations[6].PcardId[0]);
		game.Tap("ExercisesMain.ClickReturnBtn");
		Assert.Equal(MAIN_WAIT, State(game, "ExercisesMain"));
		// With a member set, the team's score is no longer 0.
		Assert.DoesNotContain("UserSlot/FormScoreText: 0", game.Screen());

		// a sortie is confirmed with the sorties before and after; declined, none is spent
		TapOpponent(game, "ClickBattleBtn");
		// A new account has 5 sorties; one would be spent.
		Assert.Contains("PreStaminaText: 5", game.Screen());
		Assert.Contains("PostStaminaText: 4", game.Screen());
		game.Tap("ExercisesBattleStartDlgNo/Button.onClick");
		game.Frames(10);
		Assert.DoesNotContain("SendExercisesStart", server.CallLog);

		// the season locked during an edit: the change is undone and the lobby closes
		game.Tap("ExercisesPlayerSlot.ClickPlayerSlot");
		// Locked only after the edit is open, so the lock is met when the change is saved.
		server.ExercisesStatus = 2;
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "レイカ");
		SentHome(game, "");
		// The game's own copy of the team is undone too, not only the server's.
		Assert.Equal(0UL, ((ulong[])Game.Member(Game.Call(game.Find("GlobalData"), "GetUserFormationExercisesData"), "pcard_id"))[1]);
		Assert.Equal(0UL, p.Formations[6].PcardId[1]);

		// open again: no unit picked in the edit is left selected for the list; the sortie spends one and goes to the battle
		// against the opponent
		server.ExercisesStatus = 0;
		OpenExercises(game);
		// A unit picked and then undone would otherwise stay marked in the next list.
		Assert.False((bool)game.Static("UnitIconGroupManager.IconSelected"));
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());
		Assert.Equal(new[] { "リーゼ", "ハンナ", "ソフィア" }, Opponents(game));
		TapOpponent(game, "ClickBattleBtn");
		game.Tap("ExercisesBattleStartDlgYes/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
		// The sortie spent one of the 5.
		Assert.Equal(4u, p.Stamina);
		Assert.True(p.ExercisesStarted);
		object battle = game.Static("GlobalData.m_PreBattleData");
		Assert.True((bool)Game.Member(battle, "is_exercises"));
		Assert.Equal("リーゼ", Game.Member(Game.Call(game.Find("GlobalData"), "GetExercisesEnemyData"), "name"));
	}

	[Fact]
	public void OpponentsChangeForACoinOrFreeOnceThePeriodTurnsAndWithoutCoinsThePurchaseDialogOpens()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		Player p = null;
		// One coin, enough for one paid change and no more.
		using var game = StartUpTests.StartArranged(server, device, player => { p = player; p.MoneyBonus = 1; });
		OpenExercises(game);
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());
		// the commanders nearest in points
		Assert.Equal(new[] { "リーゼ", "ハンナ", "ソフィア" }, Opponents(game));
		Assert.Contains("EnemyUpdateBtn/PaidLabel/Text: 萌えコイン1個で更新", game.Screen());

		// before the period turns, a change costs a coin: those not offered yet come first
		game.Tap("ExercisesMainMng.ClickEnemUpdate");
		// The change would take the one coin.
		Assert.Contains("EnemyUpdateDlg/PreTotalMoneyText: 1", game.Screen());
		Assert.Contains("EnemyUpdateDlg/PostTotalMoneyText: 0", game.Screen());
		// the period (counted from the account's start) turns two seconds on
		p.Created = DateTime.Now.AddMinutes(-60).AddSeconds(2);
		// Paid while the period has not yet turned, so it still costs the coin.
		game.Tap("ExercisesMainMng.ClickMoneyUseBtn");
		// The two not offered before come first, then one already seen.
		Assert.True(game.RunUntil(() => Opponents(game).SequenceEqual(new[] { "エリカ", "ヴァルター", "リーゼ" }) && game.Idle), game.Screen());
		Assert.Equal(0u, p.MoneyBonus);
		Assert.True(game.RunUntil(() => game.Shows("Message: 対戦相手一覧を更新しました。")), game.Screen());

		// without coins: the shortage, and yes opens the purchase dialog
		game.Tap("ExercisesMainMng.ClickEnemUpdate");
		Assert.Contains("萌えコインが不足しています。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => game.Shows("ご購入の前に年齢を選択してください")), game.Screen());
		// The shortage sends nothing; only the change that was paid for.
		Assert.Single(server.CallLog, "SendExercisesEnemyUpdateMoney");

		// once it turns, the change is free
		Assert.True(game.RunUntil(() => game.Shows("EnemyUpdateBtn/FreeLabel/Text: 無料更新")), game.Screen());
		// The last change is put two hours back, so the server also counts the period as turned.
		p.OpponentsTime = DateTime.Now.AddHours(-2);
		game.Tap("ExercisesMainMng.ClickEnemUpdate");
		Assert.True(game.RunUntil(() => Opponents(game).SequenceEqual(new[] { "ハンナ", "ソフィア", "リーゼ" }) && game.Idle), game.Screen());
		// The free change sends no paid call and takes no coin.
		Assert.Single(server.CallLog, "SendExercisesEnemyUpdateMoney");
		Assert.Equal(0u, p.MoneyBonus);
	}

	[Fact]
	public void WithoutSortiesTheDialogRefillsThemWithATicketOrTenCoinsAndTooFewCoinsOfferThePurchase()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		Player p = null;
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			// A team, so the sortie reaches the sorties' check rather than the team's message.
			p.Formations[6].PcardId[0] = p.Units[0].PcardId;
			p.Stamina = 0;
			p.StaminaTime = DateTime.Now.AddHours(-1);
			// One refill ticket (item 42).
			p.Items[42] = 1;
			// 15 coins: a refill takes 10, leaving 5, fewer than another needs.
			p.MoneyBonus = 15;
		});
		OpenExercises(game);
		// No sorties left and the last spent an hour ago: 60 minutes to go, shown as 59 and some
		// seconds.
		Assert.True(game.RunUntil(() => game.Shows("StaminaText: あと59:")), game.Screen());
		Assert.Equal(0, Images(game, "StaminaOnSprite"));
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());

		// a sortie without any opens the dialog: the ticket first
		TapOpponent(game, "ClickBattleBtn");
		Assert.Contains("TicketDlg/PreTicketText: 1", game.Screen());
		Assert.Contains("TicketDlg/PostTicketText: 0", game.Screen());
		game.Tap("ExercisesStaminaDlg.ClickTicketUseBtn");
		Assert.True(game.RunUntil(() => game.Shows("Message: 対戦ポイントが回復しました。")), game.Screen());
		Assert.True(game.RunUntil(() => !game.Shows("ExercisesStaminaDlg/")), game.Screen());
		// The ticket refills all 5 sorties.
		Assert.Equal(5u, p.Stamina);
		Assert.Equal(0u, p.ItemCount(42));
		// The lobby's marks follow the refill.
		Assert.Equal(5, Images(game, "StaminaOnSprite"));
		// Refilling does not start the battle the tap asked for.
		Assert.DoesNotContain("SendExercisesStart", server.CallLog);

		// spent again, without a ticket: ten coins
		p.Stamina = 0;
		game.Tap("ExercisesMain.OpenStaminaDlg");
		Assert.Contains("MoneyDlg/PreTotalMoneyText: 15", game.Screen());
		Assert.Contains("MoneyDlg/PostTotalMoneyText: 5", game.Screen());
		game.Tap("ExercisesStaminaDlg.ClickMoneyUseBtn");
		Assert.True(game.RunUntil(() => !game.Shows("ExercisesStaminaDlg/") && game.Idle), game.Screen());
		Assert.Equal(5u, p.Stamina);
		Assert.Equal(5u, p.MoneyBonus);
		// The game's copy of the coins follows the server's.
		Assert.Equal(5u, (uint)Game.Member(Game.Call(game.Find("GlobalData"), "GetUserData"), "money_bonus"));

		// and with too few coins, the purchase is offered; no is no
		game.Tap("ExercisesMain.OpenStaminaDlg");
		// Two frames for the confirmation to open.
		game.Frames(2);
		Assert.Contains("萌えコインを購入しますか？", game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		game.Frames(2);
		Assert.DoesNotContain("萌えコインを購入しますか？", game.Screen());
		// Declined, no second coin refill was sent.
		Assert.Single(server.CallLog, "SendExercisesStaminaHealMoney");
	}

	[Fact]
	public void TheSpecialExercisesShowTheirTwoTeamsAndSendThemToTheDaysMap()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			// The second team (formation 1): unit 3 first, unit 1 in the third slot, the second
			// slot left empty.
			p.Formations[1].PcardId[0] = p.Units.First(u => u.CardId == 3).PcardId;
			p.Formations[1].PcardId[2] = p.Units.First(u => u.CardId == 1).PcardId;
		});
		// A team's icons are those under its parent, in slot order; empty slots have no icon.
		Func<string, string[]> team = parent => game.FindAll("UnitIcon")
			.Where(i => (string)Game.Member(Game.Member(Game.Member(i, "transform"), "parent"), "name") == parent)
			.Select(i => (string)Game.Member(Game.Member(i, "m_unitData"), "name")).ToArray();
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickSPExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		Assert.Contains("SpecialExercises/UserName: Hero", game.Screen());
		Assert.Equal(new[] { "ミサキ", "レイカ", "シズク" }, team("FirstFormParent"));
		// Unit 3 is シズク and unit 1 レイカ; the empty slot is skipped.
		Assert.Equal(new[] { "シズク", "レイカ" }, team("SecondFormParent"));

		// the formation panel opens and closes
		object panel = game.FindAll("UnityEngine.Animator").Single(a => (string)Game.Member(Game.Member(a, "gameObject"), "name") == "FormationObj");
		// The panel's animator state, checked along with the main's flag, since the two change at
		// different times.
		Func<string, bool> shows = state => (bool)Game.Call(Game.Call(panel, "GetCurrentAnimatorStateInfo", 0), "IsName", state);
		game.Tap("SpecialExercisesMain.ClickFormBtn");
		Assert.True(game.RunUntil(() => shows("Open") && (bool)Game.Member(game.Find("SpecialExercisesMain"), "m_isFormOpen")), game.Screen());
		game.Tap("SpecialExercisesMain.ClickFormBtn");
		Assert.True(game.RunUntil(() => shows("Close") && !(bool)Game.Member(game.Find("SpecialExercisesMain"), "m_isFormOpen")), game.Screen());

		game.Tap("SpecialExercisesMain.ClickReturnBtn");
		GoHome(game);
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickSPExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		game.Tap("SpecialExercisesMain.StartSpecialExercises");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
		object battle = game.Static("GlobalData.m_PreBattleData");
		Assert.True((bool)Game.Member(battle, "is_special"));
		// the day's map: data/exercises.json's special rows by the weekday, with the first two teams
		Assert.Equal((int)DateTime.Today.DayOfWeek % 2 == 0 ? 901UL : 902UL, (ulong)Game.Member(battle, "map_id"));
		// The first team (index 0) and the second (index 1).
		Assert.Equal(0, Convert.ToInt32(Game.Member(battle, "special_formation_index0")));
		Assert.Equal(1, Convert.ToInt32(Game.Member(battle, "special_formation_index1")));
	}

	[Fact]
	public void TheLastQuestsHelperDoesNotJoinTheSpecialExercises()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		// The ally's account only needs to exist; its device is closed at once.
		using (var allyDevice = new Device(server))
		using (var ally = allyDevice.Start())
		{
			StartUpTests.CreateAccountAndGoHome(ally, "Ally");
		}
		using var device = new Device(server);
		using var game = StartUpTests.StartArranged(server, device, p => p.Formations[1].PcardId[0] = p.Units.First(u => u.CardId == 3).PcardId);

		// 1-1 with the ally's unit as the helper in the first slot, withdrawn, the helper befriended, and back home
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickQuestBtn");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Find("QuestCountrySlot") != null), game.Screen());
		QuestTests.OpenMap(game, 1, "1-1 上陸阻止");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.SelectFriendStart");
		Assert.True(game.RunUntil(() => game.Shows("UserName: Ally")), game.Screen());
		game.Tap("FriendSlot(Clone)/QuestFriendSlot.OnClick");
		game.Frames(2);
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(2);
		// Starts the quest with the helper in its first slot.
		game.Tap("QuestStartMng.QuestStart", "false");
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText")), game.Screen());
		game.Tap("MenuBtn/Button.onClick");
		game.Tap("BattleMenuDialog.OnWithdrawal");
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("FriendText: ")), game.Screen());
		// Befriending makes the ally the player's friend before the special battle.
		game.Tap("ResultDlg.SendFriend");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && !game.Shows("Result(10)") && game.Idle), game.Screen());
		// Three returns from the quest's map back to the home.
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.ClickReturnBtn");
		game.Tap("QuestMain.ClickReturnBtn");
		GoHome(game);

		// the special exercises' battle: only the two teams' own units (3 and 1), no helper
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickSPExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		game.Tap("SpecialExercisesMain.StartSpecialExercises");
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText")), game.Screen());
		var allies = (Array)Game.Member(game.Static("Battle.Script.Units.UnitDataManager.s_Instance"), "UnitAllyAry");
		// Four ally slots, none with a friend's id: no helper's unit among them.
		Assert.Equal(new ulong[4], allies.Cast<object>().Select(u => (ulong)Game.Member(u, "friend_user_id")));
	}

	/// <summary>From the lobby, a sortie against the opponent of that name: its battle shows its first turn.</summary>
	static void Sortie(Game game, string opponent)
	{
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());
		// The slots are in the same order as the names shown, so a name's index picks its slot.
		Game.Call(game.FindAll("ExercisesEnemySlot")[Array.IndexOf(Opponents(game), opponent)], "ClickBattleBtn");
		game.Frames(2);
		game.Tap("ExercisesBattleStartDlgYes/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText")), game.Screen());
	}

	/// <summary>Auto mode on from the battle's menu, closed with its closer (an exercise's, or a quest's).</summary>
	static void Auto(Game game, string close)
	{
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText")), game.Screen());
		game.Tap("MenuBtn/Button.onClick");
		game.Tap("AutoBtn/Button.onClick");
		game.Tap(close + "/Button.onClick");
	}

	/// <summary>The result has shown all it shows.</summary>
	static bool ResultDone(Game game)
	{
		object result = game.Find("ResultDlg");
		// m_isEnd is set only once every part of the result has been shown.
		return result != null && (bool)Game.Member(result, "m_isEnd");
	}

	/// <summary>A player whose exercises team is the first three units, at that level (exp) and with those points.</summary>
	static Game StartWithTeam(GameServer server, Device device, ulong exp, uint bp, out Player player)
	{
		Player p = null;
		Game game = StartUpTests.StartArranged(server, device, arranged =>
		{
			p = arranged;
			for (int i = 0; i < 3; i++)
			{
				p.Formations[6].PcardId[i] = p.Units[i].PcardId;
				// 20000 exp makes a team that wins; 0 one that loses.
				p.Units[i].Exp = exp;
			}
			// Points and their peak kept equal, so no earlier peak matters.
			p.Bp = p.BpMax = bp;
		});
		player = p;
		return game;
	}

	[Fact]
	public void AVictoryAddsPointsAndTheClassReachedGivesItsDegreeCoinsAndCubes()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		using var game = StartWithTeam(server, device, 20000, 950, out Player p);
		// Item 6 is the cubes.
		uint coins = p.MoneyBonus, cubes = p.ItemCount(6);
		OpenExercises(game);
		Sortie(game, "エリカ");
		Auto(game, "MenuCloseBtnEx");

		// won against a commander with fewer points: 100 more, the class 一等兵 reached, and its degree
		Assert.True(game.RunUntil(() => game.Shows("DegreeDlg/DlgObj/DegreeName: 一等兵"), 30000), game.Screen());
		object result = game.Find("ResultDlg");
		// 950 + 100 = 1050.
		Assert.Equal(1050, FormationTests.Number(Game.Member(result, "m_victoryPoint")));
		Assert.Equal(100, FormationTests.Number(Game.Member(result, "m_victoryPointPlus")));
		Assert.Contains("ResultDlg(Clone)/RenkText: 一等兵", game.Screen());
		Assert.True((bool)Game.Member(Game.Member(result, "m_renkSpine"), "activeSelf"));
		// A first victory: one win, a streak of one.
		Assert.Equal((1050u, 1u, 1u), (p.Bp, p.WinCount, p.WinStreak));
		// The class reached adds degree 2.
		Assert.Contains(2, p.Degrees);

		// the class's rewards: its coins the first time, and its cubes
		game.Tap("DegreeDlg.CloseDlg");
		Assert.True(game.RunUntil(() => game.Shows("ItemDialog/MainSingleWindow/ItemName: 萌えコイン")), game.Screen());
		Assert.Contains("ItemAmount: 20", game.Screen());
		game.Tap("ItemDialog.OnOk");
		Assert.True(game.RunUntil(() => game.Shows("ItemName: コアキューブ")), game.Screen());
		Assert.Contains("ItemAmount: 100", game.Screen());
		game.Tap("ItemDialog.OnOk");
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		// 20 coins and 100 cubes on top of what was held before.
		Assert.Equal((coins + 20, cubes + 100), (p.MoneyBonus, p.ItemCount(6)));
		Assert.Equal(p.MoneyBonus, (uint)Game.Member(Game.Call(game.Find("GlobalData"), "GetUserData"), "money_bonus"));

		// back to the opponents, with the new points
		game.Tap("ResultDlg.GoNext");
		// The lobby shows the points from the result, not those from before the battle.
		Assert.True(game.RunUntil(() => game.Shows("ReadyObj/UserSlot/Bp: 1050") && game.Idle), game.Screen());
	}

	[Fact]
	public void ADefeatEndsTheStreakWithoutPointsAResultOfTheClosingSeasonIsSavedAndOneOfTheLockedSeasonIsNot()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		using var game = StartWithTeam(server, device, 0, 950, out Player p);
		p.WinStreak = 2;
		OpenExercises(game);

		// the season closes during a battle against a stronger team, which is lost: no points, the streak ended, the defeat
		// saved, and the lobby closes
		Sortie(game, "ヴァルター");
		// Closed while the battle is on, so the result meets status 1 when it is sent.
		server.ExercisesStatus = 1;
		Auto(game, "MenuCloseBtnEx");
		Assert.True(game.RunUntil(() => ResultDone(game), 30000), game.Screen());
		object result = game.Find("ResultDlg");
		Assert.Equal(950, FormationTests.Number(Game.Member(result, "m_victoryPoint")));
		Assert.Equal(0, FormationTests.Number(Game.Member(result, "m_victoryPointPlus")));
		// The streak of 2 falls to 0; 950 points kept.
		Assert.Equal((950u, 1u, 0u), (p.Bp, p.LoseCount, p.WinStreak));
		game.Tap("ResultDlg.GoNext");
		// The notes are joined with " / "; the part between them is empty here.
		SentHome(game, " /  / 戦闘結果は保存されました。");

		// open again, and locked during the next battle (in auto mode, as left): its result is not saved
		server.ExercisesStatus = 0;
		OpenExercises(game);
		Sortie(game, "ヴァルター");
		// Locked right after the sortie; auto mode is still on from the battle before, so the
		// battle ends unaided.
		server.ExercisesStatus = 2;
		SentHome(game, " /  / 戦闘結果は保存されませんでした。");
		// The battle under the lock changed neither points nor defeats.
		Assert.Equal((950u, 1u), (p.Bp, p.LoseCount));
	}

	[Fact]
	public void TheSpecialBattleGivesBothTeamsExpAndTheDaysRewardsAndADefeatOnlyCountsTheChallenge()
	{
		using var server = new GameServer { ExercisesStatus = 0 };
		using var device = new Device(server);
		Player p = null;
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			// Strong enough to win the special battle.
			p.Units.ForEach(u => u.Exp = 20000);
			// the second team: Shizuku, who is in the first too
			p.Formations[1].PcardId[0] = p.Units.First(u => u.CardId == 3).PcardId;
		});
		// the day's map (data/exercises.json's special rows by the weekday): its exp and its units' exp
		(uint exp, uint unitExp) = (int)DateTime.Today.DayOfWeek % 2 == 0 ? (40u, 300u) : (50u, 400u);
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickSPExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		game.Tap("SpecialExercisesMain.StartSpecialExercises");
		Auto(game, "MenuCloseBtn");

		// won: the exp, the day's rewards, and the units' exp to each of both teams (twice to Shizuku), kept as the game keeps them
		Assert.True(game.RunUntil(() => ResultDone(game), 30000), game.Screen());
		Assert.Contains("ResultDlg(Clone)/Exp2: " + exp, game.Screen());
		Assert.Equal(exp, p.Exp);
		// The third unit is in both teams, so it gets the units' exp twice: 20000 + 2 × unitExp.
		Assert.Equal(new[] { 20000 + unitExp, 20000 + unitExp, 20000 + 2 * unitExp }, p.Units.Select(u => (uint)u.Exp));
		object global = game.Find("GlobalData");
		// The game's copy of that unit holds the same exp as the server's.
		Assert.Equal(p.Units[2].Exp, (ulong)Game.Member(Game.Call(global, "GetUnitData", p.Units[2].PcardId), "exp"));
		Assert.Equal(1u, p.ItemCount(42));
		// GetItemData is static, with an overload taking the item's id as a ushort.
		object ticket = global.GetType().GetMethod("GetItemData", new[] { typeof(ushort) }).Invoke(null, new object[] { (ushort)42 });
		Assert.Equal(1u, (uint)Game.Member(ticket, "num"));

		// back in the lobby, the challenge counted; a defeat (withdrawn, in auto mode as left) counts another, and gives nothing
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		Func<ulong> challenges = () => (ulong)Game.Member(Game.Member(game.Find("SpecialExercisesData"), "m_specialExercisesDataGroup"), "challenge_count");
		Assert.Equal(1UL, challenges());
		game.Tap("SpecialExercisesMain.StartSpecialExercises");
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText")), game.Screen());
		game.Tap("MenuBtn/Button.onClick");
		game.Tap("BattleMenuDialog.OnWithdrawal");
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		// A defeat gives no exp and no reward, so the ticket stays at 1.
		Assert.Contains("ResultDlg(Clone)/Exp2: 0", game.Screen());
		Assert.Equal((exp, 1u), (p.Exp, p.ItemCount(42)));
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => State(game, "SpecialExercisesMain") == 3), game.Screen());
		// Each battle counts a challenge, won or lost.
		Assert.Equal(2UL, challenges());
	}
}
