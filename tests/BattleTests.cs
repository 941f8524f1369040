using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The battle: its load and waves, the player's turns with their commands and target taps, skills, the menu and auto
/// mode, victory, withdrawal and defeat with its revivals, and the result.</summary>
public class BattleTests
{
	// where the field camera shows the hexes (pixels): the enemies' front hexes 0 and 1
	static readonly (float, float)[] EnemyHexes = { (744f, 378f), (744f, 540f) };

	/// <summary>Home, then the quest scene's map list.</summary>
	static void GoToQuest(Game game)
	{
		Assert.True(game.RunUntil(() => !(bool)game.Static("ServerData.ServerAccess")), game.Screen());
		game.Tap("HomeMain.ClickQuestBtn");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Find("QuestCountrySlot") != null), game.Screen());
	}

	/// <summary>The first map of the first chapter (1-1) started: the battle, its first command panel open.</summary>
	static void StartFirstMap(Game game)
	{
		GoToQuest(game);
		game.Tap("QuestCountrySlot.OnClick");
		game.Tap("QuestStageSlot.OnClick");
		game.Tap("QuestMapSlot.OnClick");
		StartMap(game);
	}

	/// <summary>The map's detail open: the party, then the battle.</summary>
	static void StartMap(Game game)
	{
		game.Frames(2);
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.QuestStart", "false");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
	}

	/// <summary>Waits for the player's turn: the command panel is open.</summary>
	static void WaitForCommand(Game game)
	{
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.ActiveUnit.ActiveUnitPresenter") != null), game.Screen());
	}

	/// <summary>A tap on the screen where the game looks for it (a target on the field).</summary>
	static void Touch(Game game, (float x, float y) point)
	{
		Game.Call(Game.Member(game, "m_host"), "Touch", point.x, point.y);
	}

	/// <summary>The units of a side in battle (UnitDataManager's sortie lists).</summary>
	static List<object> Units(Game game, string side)
	{
		object units = Game.Member(game.Static("Battle.Script.Units.UnitDataManager.s_Instance"), side == "ally" ? "SoltieAllyList" : "SoltieEnemList");
		return ((IEnumerable)units).Cast<object>().ToList();
	}

	static int Hp(object unit) { return Convert.ToInt32(Game.Member(Game.Member(unit, "Hp"), "Value")); }

	/// <summary>A unit's parameter: "fix" (its card's) or "fluct" (its level's).</summary>
	static object Param(object unit, string part, string field) { return Game.Member(Game.Member(Game.Member(Game.Member(unit, "UnitParameter"), "Value"), part), field); }

	static string Name(object unit) { return (string)Param(unit, "fix", "name"); }

	[Fact]
	public void ABattleLoadsItsWaveAndThePlayerAttacksTheEnemyTheyTap()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		StartFirstMap(game);
		Assert.Contains("GetBattleData", server.CallLog);

		// the wave is shown with the map's goals, the units stand on their hexes, the lane gives the first turn
		WaitForCommand(game);
		Assert.Contains("NumText: 1", game.Screen());
		Assert.Contains("MaxText: 1", game.Screen());
		Assert.Contains("QuestInfo/Quest2: 一人も倒れない", game.Screen());
		Assert.Equal(new[] { "アオイ", "アオイ" }, Units(game, "enem").Select(Name));
		Assert.Equal(3, Units(game, "ally").Count);
		string first = Name(Units(game, "ally").OrderByDescending(u => Convert.ToInt32(Param(u, "fluct", "atk_speed"))).First());
		Assert.Contains("NamePlateText: " + first, game.Screen());

		// a long press on the skill shows what it does; the special's gauge is empty, so it cannot be chosen
		game.Tap("CmdBtnSkill0/ButtonExtention.onLongPress");
		Assert.Contains("SkillInfo: 敵単体に攻撃力130%のダメージを2回", game.Screen());
		Assert.ThrowsAny<Exception>(() => game.Tap("CmdBtnSpecial/ButtonExtention.onClick"));

		// the attack, then a tap on the second enemy: it takes the hit, the other does not, and the turn passes
		game.Tap("CmdBtnAttack/ButtonExtention.onClick");
		int[] hp = Units(game, "enem").Select(Hp).ToArray();
		Touch(game, EnemyHexes[1]);
		Assert.True(game.RunUntil(() => !game.Shows("NamePlateText: " + first)), game.Screen());
		Assert.Equal(hp[0], Hp(Units(game, "enem")[0]));
		Assert.True(Hp(Units(game, "enem")[1]) < hp[1]);
	}
}
