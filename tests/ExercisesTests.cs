using System;
using System.Linq;
using Xunit;

/// <summary>The PvP exercises (lobby, opponents, sorties, rankings and rewards, team edit, a sortie's start) and the special
/// exercises' lobby, against the server's exercises (data/exercises.json with its rivals) and the player's state.</summary>
public class ExercisesTests
{
	// ExercisesMain.STATE: the lobby, the team edit
	const byte MAIN_WAIT = 4, FORMATION_WAIT = 6;
	const string LOCKED = "階級報酬のために勝利ポイントは計算中ですので、対人戦は現在利用できません。";

	static byte State(Game game, string main)
	{
		object found = game.Find(main);
		return found == null ? (byte)0xFF : (byte)Game.Member(Game.Member(found, "m_State"), "state");
	}

	/// <summary>From home to the exercises' lobby, its data loaded.</summary>
	static void OpenExercises(Game game)
	{
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickExercisesBtn");
		Assert.True(game.RunUntil(() => State(game, "ExercisesMain") == MAIN_WAIT && game.Idle), game.Screen());
	}

	static void GoHome(Game game)
	{
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Exercises(15)") && !game.Shows("SpecialExercises(17)")), game.Screen());
	}

	/// <summary>The texts on screen at paths ending so, in order.</summary>
	static string[] Texts(Game game, string path)
	{
		return game.Screen().Split('\n').Where(l => l.Contains(path + ": ")).Select(l => l.Substring(l.IndexOf(path + ": ") + path.Length + 2).TrimEnd('\r')).ToArray();
	}

	static string[] Opponents(Game game) { return Texts(game, "ExercisesEnemySlot(Clone)/PlayerName"); }

	/// <summary>The active images showing the sprite of that name (the sorties' marks).</summary>
	static int Images(Game game, string sprite)
	{
		return game.FindAll("UnityEngine.UI.Image").Count(i => Game.Member(i, "sprite") is object s && (string)Game.Member(s, "name") == sprite);
	}

	static void TapOpponent(Game game, string method)
	{
		Game.Call(game.FindAll("ExercisesEnemySlot")[0], method);
		game.Frames(2);
	}

	[Fact]
	public void TheLobbyShowsTheRecordSortiesAndRankersTheRankingsAndRewardsAndALockedSeasonSendsTheCommanderHome()
	{
		using var server = new GameServer();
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
		foreach (string shown in new[] { "TopObj/BpText: 1200", "TopObj/ClassText: 一等兵", "TopObj/RankText: 1位", "TopObj/WpText: 75%", "TopObj/CvText: 2回" })
		{
			Assert.Contains(shown, game.Screen());
		}
		Assert.Equal("Emblem2", Game.Member(Game.Member(Game.Member(game.Find("ExercisesMainMng"), "m_emblem"), "sprite"), "name"));
		Assert.Equal(new[] { "Hero", "ヴァルター", "エリカ" }, new[] { 1, 2, 3 }.Select(i => Texts(game, "TopRankerSlot" + i + "/UserName").Single()));
		// three sorties left, the next back in an hour and a half
		Assert.True(game.RunUntil(() => game.Shows("StaminaText: あと89:")), game.Screen());
		Assert.Equal(3, Images(game, "StaminaOnSprite"));

		// the rankings: the top list (a page of the commanders with points), the player's place, and the reward lists
		game.Tap("ExercisesMain.OpenTotalRewardDlg");
		Assert.True(game.RunUntil(() => game.Shows("RankIndexText: 1-6")), game.Screen());
		Assert.Equal(new[] { "Hero", "ヴァルター", "エリカ", "ソフィア", "ハンナ", "リーゼ" }, Texts(game, "RankerSlotParent/ExercisesRankerSlot(Clone)/UserName"));
		game.Tap("ExercisesRewardMng.ClickUserRankBtn");
		Assert.True(game.RunUntil(() => game.Shows("UserCurrentRankLabel: 現在：1位")), game.Screen());
		game.Tap("ExercisesRewardMng.ClickRankRewardBtn");
		game.Frames(1);
		Assert.Equal(new[] { "SSRガチャチケット", "SRガチャチケット", "ガチャチケット" }, Texts(game, "ItemObj0/Name"));
		Game.Call(game.FindAll("ExecisesRewardSlot")[1], "ClickRewardItem2");
		Assert.Contains("ExercisesItemDetail/ItemNumText: 3", game.Screen());
		game.Tap("ExercisesItemDetail.ConfirmDlgCloseClick");
		Assert.DoesNotContain("ExercisesItemDetail/", game.Screen());
		game.Tap("ExercisesRewardMng.ClickBPRewardBtn");
		game.Frames(1);
		string[] classes = Texts(game, "ExecisesRewardSlot(Clone)/BpText");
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
		Assert.True(game.RunUntil(() => game.Shows("ConfirmationCheckText: " + LOCKED)), game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		GoHome(game);
	}

	[Fact]
	public void TheTeamIsEditedAndKeptASortieNeedsATeamAndSpendsOneAndALockedSeasonUndoesAnEdit()
	{
		using var server = new GameServer();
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
		Assert.Contains("Message: 編成を行ってください。", game.Screen());
		Assert.True(game.RunUntil(() => !game.Shows("MessageDlg/Message")), game.Screen());

		// the team edit: a member set, another beside it, then taken out again; the last one stays
		game.Tap("ExercisesPlayerSlot.ClickPlayerSlot");
		Assert.Equal(FORMATION_WAIT, State(game, "ExercisesMain"));
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "シズク");
		Assert.True(game.RunUntil(() => game.Shows("ExercisesTeam/Slot1-1/UnitStatusObj/Status/Name: シズク") && game.Idle), game.Screen());
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "ミサキ");
		Assert.True(game.RunUntil(() => p.Formations[6].PcardId[1] == misaki && game.Idle), game.Screen());
		Assert.Equal(new[] { shizuku, misaki, 0UL, 0UL, 0UL }, p.Formations[6].PcardId);
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "ミサキ");
		Assert.True(game.RunUntil(() => p.Formations[6].PcardId[1] == 0 && game.Idle), game.Screen());
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "シズク");
		Assert.True(game.RunUntil(() => game.Shows("Message: ユニットを１体以上配置してください。")), game.Screen());
		game.Tap("ExercisesFormationMng.ClickListDlgClose");
		Assert.Equal(shizuku, p.Formations[6].PcardId[0]);
		game.Tap("ExercisesMain.ClickReturnBtn");
		Assert.Equal(MAIN_WAIT, State(game, "ExercisesMain"));
		Assert.DoesNotContain("UserSlot/FormScoreText: 0", game.Screen());

		// a sortie is confirmed with the sorties before and after; declined, none is spent
		TapOpponent(game, "ClickBattleBtn");
		Assert.Contains("PreStaminaText: 5", game.Screen());
		Assert.Contains("PostStaminaText: 4", game.Screen());
		game.Tap("ExercisesBattleStartDlgNo/Button.onClick");
		game.Frames(10);
		Assert.DoesNotContain("SendExercisesStart", server.CallLog);

		// the season locked during an edit: the change is undone and the lobby closes
		game.Tap("ExercisesPlayerSlot.ClickPlayerSlot");
		server.ExercisesStatus = 2;
		game.Tap("Slot1-2/UnitSlot.ClickSlot");
		game.Frames(10);
		FormationTests.TapUnit(game, "レイカ");
		Assert.True(game.RunUntil(() => game.Shows("ConfirmationCheckText: " + LOCKED)), game.Screen());
		Assert.Equal(0UL, ((ulong[])Game.Member(Game.Call(game.Find("GlobalData"), "GetUserFormationExercisesData"), "pcard_id"))[1]);
		Assert.Equal(0UL, p.Formations[6].PcardId[1]);
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		GoHome(game);

		// open again: the sortie spends one and goes to the battle against the opponent
		server.ExercisesStatus = 0;
		OpenExercises(game);
		game.Tap("ExercisesMainMng.ClickReadyBtn");
		Assert.True(game.RunUntil(() => Opponents(game).Length == 3 && game.Idle), game.Screen());
		Assert.Equal(new[] { "リーゼ", "ハンナ", "ソフィア" }, Opponents(game));
		TapOpponent(game, "ClickBattleBtn");
		game.Tap("ExercisesBattleStartDlgYes/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
		Assert.Equal(4u, p.Stamina);
		Assert.True(p.ExercisesStarted);
		object battle = game.Static("GlobalData.m_PreBattleData");
		Assert.True((bool)Game.Member(battle, "is_exercises"));
		Assert.Equal("リーゼ", Game.Member(Game.Call(game.Find("GlobalData"), "GetExercisesEnemyData"), "name"));
	}
}
