using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The battle: its load and waves, the player's turns with their commands and target taps, skills, the menu and auto
/// mode, victory, withdrawal and defeat with its revivals, and the result.</summary>
public class BattleTests
{
	// where the field camera shows the hexes (pixels): the enemies' front hexes 0 and 1, the allies' middle one
	static readonly (float, float)[] EnemyHexes = { (744f, 378f), (744f, 540f) };
	static readonly (float, float) AllyHex = (1176f, 540f);

	/// <summary>Home, then the quest scene's map list.</summary>
	static void GoToQuest(Game game)
	{
		// Waits until no server request is in flight, so the quest button is not tapped while the
		// log-in's requests still run.
		Assert.True(game.RunUntil(() => !(bool)game.Static("ServerData.ServerAccess")), game.Screen());
		game.Tap("HomeMain.ClickQuestBtn");
		// The scene name alone is not enough: the country list must be built before its slot can
		// be tapped.
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Find("QuestCountrySlot") != null), game.Screen());
	}

	/// <summary>The first map of the first chapter (1-1) started: the battle.</summary>
	static void StartFirstMap(Game game)
	{
		GoToQuest(game);
		game.Tap("QuestCountrySlot.OnClick");
		game.Tap("QuestStageSlot.OnClick");
		game.Tap("QuestMapSlot.OnClick");
		StartMap(game);
	}

	/// <summary>The map's detail open: the party (with a helper), then the battle.</summary>
	static void StartMap(Game game, string helper = null)
	{
		// Lets the map's detail dialog open before its check button is tapped; the frames after it
		// let the party screen appear.
		game.Frames(2);
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		if (helper != null)
		{
			// the helper's unit in the third slot
			game.Tap("QuestStartMng.SelectFriendStart");
			Assert.True(game.RunUntil(() => game.Shows("UserName: " + helper)), game.Screen());
			TapSlot(game, "QuestFriendSlot", "m_userName", helper);
			Game.Call(Slots(game, "UnitSlot").ElementAt(2), "ClickSlot");
			game.Frames(2);
		}
		game.Tap("QuestStartMng.QuestStart", "false");
		Assert.True(game.RunUntil(() => game.Shows("Battle(7)")), game.Screen());
	}

	/// <summary>Waits for the player's turn (of that unit): the command panel's buttons are on screen.</summary>
	static void WaitForCommand(Game game, string unit = "")
	{
		// Find is checked first because Slots reads the type from a found object and would throw
		// on null. Only a button on a CmdBtnAttack object counts, so other ButtonExtention objects
		// do not open the wait early.
		Func<bool> open = () => game.Find("ButtonExtention") != null && Slots(game, "ButtonExtention").Any(b => (string)Game.Member(Game.Member(b, "gameObject"), "name") == "CmdBtnAttack");
		// With the default empty unit, the test is just the "NamePlateText: " prefix, so any
		// unit's turn matches.
		Assert.True(game.RunUntil(() => open() && game.Shows("NamePlateText: " + unit)), game.Screen());
	}

	/// <summary>Waits for the turn of one of the party: its name.</summary>
	static string NextTurn(Game game)
	{
		string[] party = { "ミサキ", "レイカ", "シズク" };
		WaitForCommand(game);
		Assert.True(game.RunUntil(() => party.Any(unit => game.Shows("NamePlateText: " + unit))), game.Screen());
		// The loop above has proved that one of the names shows, so First cannot throw here.
		return party.First(unit => game.Shows("NamePlateText: " + unit));
	}

	/// <summary>A tap on the screen where the game looks for it (a target on the field).</summary>
	static void Touch(Game game, (float x, float y) point)
	{
		// The tap goes through the host at screen coordinates rather than to a named method, so
		// the game's own hit test picks the hex.
		Game.Call(Game.Member(game, "m_host"), "Touch", point.x, point.y);
	}

	/// <summary>The units of a side in battle (UnitDataManager's sortie lists).</summary>
	static List<object> Units(Game game, string side)
	{
		// Any side but "ally", such as "enem", reads the enemy list.
		object units = Game.Member(game.Static("Battle.Script.Units.UnitDataManager.s_Instance"), side == "ally" ? "SoltieAllyList" : "SoltieEnemList");
		// The tests keep these entries and read their Hp after the actions that follow, to compare
		// with a snapshot.
		return ((IEnumerable)units).Cast<object>().ToList();
	}

	/// <summary>
	/// Convert accepts whatever numeric type Value holds; the unboxing cast in Buff has no such
	/// leeway.
	/// </summary>
	static int Hp(object unit) { return Convert.ToInt32(Game.Member(Game.Member(unit, "Hp"), "Value")); }

	/// <summary>A unit's parameter: "fix" (its card's) or "fluct" (its level's).</summary>
	static object Param(object unit, string part, string field) { return Game.Member(Game.Member(Game.Member(Game.Member(unit, "UnitParameter"), "Value"), part), field); }

	static string Name(object unit) { return (string)Param(unit, "fix", "name"); }

	/// <summary>The sum of a unit's buffs (and debuffs) of a status ("ATK", "DEF"...), in percent.</summary>
	static float Buff(Game game, object unit, string status)
	{
		object skills = game.Static("Battle.Script.Skills.SkillActivateManager.s_Instance");
		// The enum is looked up by name in the game's assembly, so the status string can be parsed
		// into it; an unknown name makes Enum.Parse throw.
		Type statusType = skills.GetType().Assembly.GetType("Battle.Script.Skills.BUFF_STATUS");
		// The exact parameter types pick the overload, and the cast only unboxes a float result.
		return (float)skills.GetType().GetMethod("GetTotalCurrent", new[] { unit.GetType(), statusType }).Invoke(skills, new[] { unit, Enum.Parse(statusType, status) });
	}

	/// <summary>The active components of a game type: the slots of a list on screen.</summary>
	static IEnumerable<object> Slots(Game game, string type)
	{
		object any = game.Find(type);
		// Needs one live instance of the type to find its runtime type; with none, any is null and
		// this throws.
		return ((Array)EngineType(any, "UnityEngine.Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { any.GetType() })).Cast<object>();
	}

	/// <summary>Taps the slot of a list whose label (a Text field of the slot) reads so.</summary>
	static void TapSlot(Game game, string type, string field, string label)
	{
		// First throws when no slot's label matches, which fails the test at the tap.
		Game.Call(Slots(game, type).First(slot => (string)Game.Member(Game.Member(slot, field), "text") == label), "OnClick");
		game.Frames(2);
	}

	/// <summary>A new account whose state is arranged, logged in again, at the battle of the map that open picks from the
	/// quest scene's lists.</summary>
	static Game StartMap(GameServer server, Device device, out Player player, Action<Player> arrange, Action<Game> open, string helper = null)
	{
		Player arranged = null;
		Game game = StartUpTests.StartArranged(server, device, p => { arranged = p; arrange(p); });
		// player is read only after StartArranged returns, so arrange must already have run;
		// otherwise player stays null.
		player = arranged;
		GoToQuest(game);
		open(game);
		StartMap(game, helper);
		return game;
	}

	/// <summary>Picks a map of the first chapter (a hard one after the difficulty's tap).</summary>
	static Action<Game> Chapter1(string map, bool hard = false)
	{
		return game =>
		{
			game.Tap("QuestCountrySlot.OnClick");
			TapSlot(game, "QuestStageSlot", "m_stageName", "第1章 防衛線");
			if (hard) game.Tap("QuestMapDifficultyBtn.OnClick");
			TapSlot(game, "QuestMapSlot", "m_mapName", map);
		};
	}

	/// <summary>The maps cleared and the party's level (its units' exp).</summary>
	static Action<Player> Cleared(ulong[] maps, ulong exp = 0)
	{
		return p =>
		{
			// Each listed map gets a new record with one clear, replacing any record it had.
			foreach (ulong id in maps) p.Maps[id] = new Player.MapRecord { ClearCount = 1 };
			// An exp of 0 leaves the units as they are.
			if (exp > 0) p.Units.ForEach(u => u.Exp = exp);
		};
	}

	[Fact]
	public void ABattleLoadsItsWaveAndThePlayerAttacksTheEnemyTheyTap()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		StartFirstMap(game);
		Assert.Contains("GetBattleData", server.CallLog);

		// the wave is shown with the map's goals, the units stand on their hexes, the lane gives the first turn to the fastest
		WaitForCommand(game);
		Assert.Contains("NumText: 1", game.Screen());
		Assert.Contains("MaxText: 1", game.Screen());
		Assert.Contains("QuestInfo/Quest2: 一人も倒れない", game.Screen());
		List<object> enemies = Units(game, "enem");
		Assert.Equal(new[] { "アオイ", "アオイ" }, enemies.Select(Name));
		Assert.Equal(3, Units(game, "ally").Count);
		// OrderByDescending is stable, so on equal speeds the unit listed first is expected to act
		// first.
		string first = Name(Units(game, "ally").OrderByDescending(u => Convert.ToInt32(Param(u, "fluct", "atk_speed"))).First());
		Assert.Contains("NamePlateText: " + first, game.Screen());

		// a long press on the attack tells its kind; the attack, then a tap on the second enemy: it takes the hit (its number
		// pops up), the other does not, and the turn passes
		game.Tap("CmdBtnAttack/ButtonExtention.onLongPress");
		Assert.Contains("SkillName: 刺突", game.Screen());
		game.Tap("CmdBtnAttack/ButtonExtention.onClick");
		// The snapshot is taken after the command and before the target tap, so it holds the
		// values before the hit.
		int[] hp = enemies.Select(Hp).ToArray();
		Touch(game, EnemyHexes[1]);
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.Numbers.NumberSpine") != null), game.Screen());
		// Waiting for the turn to pass lets the hit land before the HP is compared.
		Assert.True(game.RunUntil(() => !game.Shows("NamePlateText: " + first)), game.Screen());
		Assert.Equal(hp[0], Hp(enemies[0]));
		Assert.True(Hp(enemies[1]) < hp[1]);
	}

	[Fact]
	public void SkillsAndTheirBuffsActOnTheirTargetsAndAChargingSkillOrAnEmptySpecialCannotBeChosen()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = StartMap(server, device, out Player player, Cleared(new ulong[] { 1, 2, 3 }), Chapter1("1-1 上陸阻止(難)", true));

		// a long press on the skill shows what it does; the special's gauge is empty, so it cannot be chosen
		WaitForCommand(game, "ミサキ");
		game.Tap("CmdBtnSkill0/ButtonExtention.onLongPress");
		Assert.Contains("SkillInfo: 敵単体に攻撃力130%のダメージを2回", game.Screen());
		// The harness refuses a tap on a button that cannot be chosen, so the exception is the
		// check.
		Assert.ThrowsAny<Exception>(() => game.Tap("CmdBtnSpecial/ButtonExtention.onClick"));

		// the skill on the second enemy: its two hits, the other enemy untouched
		game.Tap("CmdBtnSkill0/ButtonExtention.onClick");
		List<object> enemies = Units(game, "enem");
		int[] hp = enemies.Select(Hp).ToArray();
		Touch(game, EnemyHexes[1]);
		// The next unit's plate shows only after both hits, so the HP compared below includes
		// them.
		Assert.True(game.RunUntil(() => game.Shows("NamePlateText: シズク")), game.Screen());
		Assert.Equal(hp[0], Hp(enemies[0]));
		Assert.True(Hp(enemies[1]) < hp[1]);

		// the commander's passive has raised the party's attack since the battle began; her skill now raises its defence for
		// two turns, which she confirms with a tap on one of her own, and a popup shows over them
		List<object> allies = Units(game, "ally");
		// Buff returns percent, so 10f is a raise of 10%.
		Assert.All(allies, u => Assert.Equal(10f, Buff(game, u, "ATK")));
		WaitForCommand(game, "シズク");
		game.Tap("CmdBtnAttack/ButtonExtention.onClick");
		// Her turn is used up on an attack so that Reika's turn comes.
		Touch(game, EnemyHexes[0]);
		WaitForCommand(game, "レイカ");
		game.Tap("CmdBtnSkill0/ButtonExtention.onClick");
		Touch(game, AllyHex);
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.SkillBuffInfo.BattleSkillBuffInfo") != null), game.Screen());
		// DEF rises a little after the popup appears, so the exact 20% for every ally is checked
		// only once it is above 0.
		Assert.True(game.RunUntil(() => Buff(game, allies[0], "DEF") > 0), game.Screen());
		Assert.All(allies, u => Assert.Equal(20f, Buff(game, u, "DEF")));

		// the enemies' turns, then the first unit's again: her skill is charging (3 turns more, its icon shows) and cannot be
		// chosen; the buff holds for its second turn
		WaitForCommand(game, "ミサキ");
		Assert.ThrowsAny<Exception>(() => game.Tap("CmdBtnSkill0/ButtonExtention.onClick"));
		object skillTurn = Game.Member(game.Find("Battle.Script.UIs.SkillTurn.UnitSkillTurn"), "_SkillTurn");
		// The charge count is read from the sprite's name: "Numbers3" means 3 turns more.
		Assert.Equal("Numbers3", Game.Member(Game.Member(skillTurn, "sprite"), "name"));
		Assert.Equal(20f, Buff(game, allies[0], "DEF"));
	}

	/// <summary>A type of the engine stand-in, found from one of the game's objects.</summary>
	static Type EngineType(object any, string name)
	{
		Type t = any.GetType();
		while (t.FullName != "UnityEngine.Object") t = t.BaseType;
		return t.Assembly.GetType(name);
	}

	/// <summary>A setting the game keeps (PlayerPrefs).</summary>
	static int Pref(Game game, string key)
	{
		// An unset key reads as the default 0. The battle object only serves to reach the engine's
		// assembly.
		return (int)EngineType(game.Find("BATTLEMAIN.BattleMain"), "UnityEngine.PlayerPrefs").GetMethod("GetInt").Invoke(null, new object[] { key, 0 });
	}

	[Fact]
	public void TheMenusAutoModePlaysTheWavesToVictoryTheResultAndLeavingItAsksToBefriendTheHelperThenPlaysTheScenario()
	{
		// another player, the helper
		using var server = new GameServer();
		using var allyDevice = new Device(server);
		ulong allyId;
		// The helper's account is made and its game closed first, so the server has it to offer as
		// a helper.
		using (Game ally = allyDevice.Start()) allyId = StartUpTests.CreateAccountAndGoHome(ally, "Ally");

		// the event's second map, of two waves, with a helper and a party 10 exp short of level 10
		using var device = new Device(server);
		using var game = StartMap(server, device, out Player player, Cleared(new ulong[] { 31 }, 2240), game =>
		{
			game.Tap("QuestMain.SelectEventTab");
			// the list's newest map, above the first one
			game.Tap("MapSlot(Clone)[1]/QuestMapSlot.OnClick");
			Assert.Contains("QuestMapDataDlg/StageName: 特別作戦 決戦", game.Screen());
		}, "Ally");
		WaitForCommand(game);
		Assert.Contains("MaxText: 2", game.Screen());

		// the menu: time stands still while it is open; auto with its skills and specials, the next speed, no cut-ins
		game.Tap("MenuBtn/Button.onClick");
		// The menu stops time: a timeScale of 0 while it is open.
		Assert.Equal(0f, (float)game.Static("UnityEngine.Time.timeScale"));
		// One tap each: the speed button moves one step, and the cut-in button turns cut-ins off.
		foreach (string option in new[] { "AutoBtn", "AutoSkillBtn", "AutoSpSkillBtn", "SpeedBtn", "CutinBtn" }) game.Tap(option + "/Button.onClick");
		game.Tap("MenuCloseBtn/Button.onClick");
		// Compared to 3 decimal places, since the float need not be exactly 1.8.
		Assert.Equal(1.8f, (float)game.Static("UnityEngine.Time.timeScale"), 3);
		// After one tap each, the speed flag reads 2 and the cut-in flag 0.
		Assert.Equal((1, 1, 1, 2, 0), (Pref(game, "AutoFlg"), Pref(game, "AutoSkillFlg"), Pref(game, "AutoSpSkillFlg"), Pref(game, "SpeedFlg"), Pref(game, "CutFlg")));

		// the first wave cleared, the second comes; then victory, and the result
		Assert.True(game.RunUntil(() => game.Shows("NumText: 2"), 20000), game.Screen());
		Assert.True(game.RunUntil(() => ResultDone(game), 20000), game.Screen());

		// the result: the map's exp, its gold (with any found), its iron with the 20 of every result, level ups; kept on the
		// server with the waves' drops, as the game keeps them, the exp of the units that fought (the helper took the third's
		// place) and the event's points
		Assert.Contains("ResultDlg(Clone)/Exp: 30", game.Screen());
		// The shown gold is the player's gold less 10000, so any gold found in the waves is
		// included.
		Assert.Contains("ResultDlg(Clone)/Gold: " + (player.Gold - 10000), game.Screen());
		Assert.Contains("ResultDlg(Clone)/Iron: 70", game.Screen());
		Assert.NotNull(game.Find("ResultLevelUpSpine"));
		// The server holds the map's 30 exp, and 1070 iron after the result's 70.
		Assert.Equal((30UL, 1070U), (player.Exp, player.Iron));
		Assert.True(player.Gold >= 10150);
		// The id is cast to ushort so that GetMethod finds the overload by its exact parameter
		// type and the invoke gets an argument of that type.
		object items = game.Find("ResultDlg").GetType().Assembly.GetType("GlobalData").GetMethod("GetItemData", new[] { typeof(ushort) }).Invoke(null, new object[] { (ushort)32 });
		Assert.Equal(player.ItemCount(32), (uint)Game.Member(items, "num"));
		Assert.Equal(1U, player.Maps[32].ClearCount);
		Assert.Equal(100UL, player.EventPoints[2]);
		// Only the first two units gained exp above 2240; the third stayed out because the helper
		// took her place.
		Assert.Equal(new[] { (1U, true), (2U, true), (3U, false) }, player.Units.Select(u => (u.CardId, u.Exp > 2240)));

		// leaving: the request to befriend the helper, sent; then the map's scenario after its first clear, which the story
		// player takes
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("FriendText: 【ユーザー名:Ally】さんに戦友申請を行いますか？")), game.Screen());
		game.Tap("ResultDlg.SendFriend");
		// Both must hold: the request is recorded on the helper's side and the scenario scene has
		// opened.
		Assert.True(game.RunUntil(() => server.FindPlayer(allyId).Friends.ContainsKey(player.Id) && game.Shows("ADV(3)")), game.Screen());
		Assert.Equal("event_2_end", Game.Member(game.Static("ScriptManager.s_Instance"), "m_labelName"));
		// the story skipped whole, the way back leads to the quests
		Assert.True(game.RunUntil(() => game.FindAll("UnityEngine.UI.Button").Any(b => (string)Game.Member(b, "name") == "SkipAllBtn")), game.Screen());
		game.Tap("SkipAllBtn/Button.onClick");
		Assert.True(game.RunUntil(() => !game.Shows("ADV(3)") && game.Shows("Quest(8)")), game.Screen());
	}

	/// <summary>The result dialog has shown all of the result.</summary>
	static bool ResultDone(Game game)
	{
		object dlg = game.Find("ResultDlg");
		return dlg != null && (bool)Game.Member(dlg, "m_isEnd");
	}

	/// <summary>Turns auto mode on from the menu.</summary>
	static void Auto(Game game)
	{
		game.Tap("MenuBtn/Button.onClick");
		game.Tap("AutoBtn/Button.onClick");
		game.Tap("MenuCloseBtn/Button.onClick");
	}

	[Fact]
	public void ADefeatedPartyRevivesWithATicketOrOneBoughtWithCoinsUntilTooFewAreLeftAndSurrenders()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// a revival ticket and 15 coins, against the hard map's stronger enemies
		using var game = StartMap(server, device, out Player player, p =>
		{
			Cleared(new ulong[] { 1, 2, 3 })(p);
			// Item 63 is the revival ticket, and the coins are 15 bonus coins with no paid ones:
			// one revival bought at 10 leaves 5.
			p.Items[63] = 1;
			p.Money = 0;
			p.MoneyBonus = 15;
		}, Chapter1("1-1 上陸阻止(難)", true));
		WaitForCommand(game);
		Auto(game);

		// the party falls: the ticket revives it
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.Dialogs.BattleDefeatDlg") != null, 30000), game.Screen());
		// PreNum shows the tickets held: the one given.
		Assert.Contains("PreNum: 1", game.Screen());
		game.Tap("BattleDefeatDlg.OnRevival");
		game.Tap("BattleDefeatItemDlg.OnAgree");
		// The revival is done when the ally list is back to three units.
		Assert.True(game.RunUntil(() => Units(game, "ally").Count == 3), game.Screen());
		Assert.Equal(0U, player.ItemCount(63));

		// revived, the party's special gauges are full: with auto off, the player chooses Reika's special, on all the enemies
		// (the others attack as their turns come first)
		Auto(game);
		for (string turn = NextTurn(game); turn != "レイカ"; turn = NextTurn(game))
		{
			game.Tap("CmdBtnAttack/ButtonExtention.onClick");
			Touch(game, EnemyHexes[0]);
			// Waiting for the plate to change keeps NextTurn from reading the same unit's turn
			// again.
			Assert.True(game.RunUntil(() => !game.Shows("NamePlateText: " + turn)), game.Screen());
		}
		object reika = Units(game, "ally").First(u => Name(u) == "レイカ");
		List<object> enemies = Units(game, "enem");
		int[] hp = enemies.Select(Hp).ToArray();
		Assert.Equal(100, Convert.ToInt32(Game.Member(Game.Member(reika, "SpecialChargeValue"), "Value")));
		game.Tap("CmdBtnSpecial/ButtonExtention.onClick");
		// One tap on the front enemy aims the special, and it hits both enemies.
		Touch(game, EnemyHexes[0]);
		Assert.True(game.RunUntil(() => Hp(enemies[0]) < hp[0] && Hp(enemies[1]) < hp[1]), game.Screen());
		Assert.Equal(0, Convert.ToInt32(Game.Member(Game.Member(reika, "SpecialChargeValue"), "Value")));
		Assert.True(game.RunUntil(() => !game.Shows("NamePlateText: レイカ")), game.Screen());
		Auto(game);

		// it falls again: a ticket bought with 10 of the coins revives it
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.Dialogs.BattleDefeatCoinDialog") != null, 30000), game.Screen());
		// 15 coins less the 10 for a ticket: 5 would be left.
		Assert.Contains("TotalCoinNext: 5", game.Screen());
		game.Tap("BattleDefeatCoinDialog.ClickCoinBtn");
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.Dialogs.BattleDefeatDlg") != null), game.Screen());
		// The bought ticket is held and not yet used: 1 ticket and 5 coins.
		Assert.Equal((1U, 5U), (player.ItemCount(63), player.MoneyBonus));
		game.Tap("BattleDefeatDlg.OnRevival");
		Assert.True((bool)Game.Member(Game.Member(game.Find("Battle.Script.UIs.Dialogs.BattleDefeatItemDlg"), "_UseBtn"), "interactable"));
		game.Tap("BattleDefeatItemDlg.OnAgree");
		Assert.True(game.RunUntil(() => Units(game, "ally").Count == 3), game.Screen());

		// and again: 5 coins are too few, the dialog says so and offers only to surrender; the defeat's result
		Assert.True(game.RunUntil(() => game.Find("Battle.Script.UIs.Dialogs.BattleDefeatCoinInfoDialog") != null, 30000), game.Screen());
		// With too few coins, the buying dialog never opens.
		Assert.Null(game.Find("Battle.Script.UIs.Dialogs.BattleDefeatCoinDialog"));
		game.Tap("BattleDefeatCoinInfoDialog.OnSurrender");
		Assert.True(game.RunUntil(() => game.Shows("Result(10)")), game.Screen());
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		Assert.Contains("ResultDlg(Clone)/Exp: 0", game.Screen());
		Assert.DoesNotContain("ResultDlg(Clone)/Gold:", game.Screen());
		Assert.False(player.Maps.ContainsKey(21));
	}

	[Fact]
	public void WithdrawingFromTheMenuLosesTheBattleAndItsResultLeadsBackToTheQuests()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		StartFirstMap(game);
		WaitForCommand(game);
		uint iron = player.Iron;

		game.Tap("MenuBtn/Button.onClick");
		game.Tap("BattleMenuDialog.OnWithdrawal");
		Assert.True(game.RunUntil(() => ResultDone(game)), game.Screen());
		Assert.DoesNotContain("ResultDlg(Clone)/Gold:", game.Screen());
		// Withdrawal still grants the 20 iron of every result.
		Assert.Equal(iron + 20, player.Iron);
		Assert.False(player.Maps.ContainsKey(1));
		game.Tap("ResultDlg.GoNext");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Shows("MapName: 1-1 上陸阻止")), game.Screen());
		// The next map does not show, since the first was never cleared.
		Assert.DoesNotContain("1-2 防衛線死守", game.Screen());
	}

	[Fact]
	public void TheDebugPanelsShowTheUnitsDataTheirNamesAndTheSwitches()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		StartFirstMap(game);
		WaitForCommand(game);

		// the info window: the enemies' data
		game.Tap("BattleDebugMenu.OpenDebugMenu");
		game.Frames(2);
		game.Tap("BattleDebug_Info.DisplayEnemData");
		Assert.Contains("CharaData0/Data/Data0: アオイ", game.Screen());
		Assert.Contains("CharaData0/Data/Data1: 300/300", game.Screen());
		// Only two enemies: the third row has none.
		Assert.Contains("CharaData2/Data/Data0: なし", game.Screen());

		// the value window: the names of both sides; the config window: a switch turned on
		game.Tap("BattleDebugMenu.OpenValueWindow");
		game.Tap("BattleDebug_Value.OnDebugValue");
		Assert.Contains("ValueWindow/Names5: アオイ", game.Screen());
		// Opening the value window replaces the info window's data.
		Assert.DoesNotContain("CharaData0/Data/Data0", game.Screen());
		game.Tap("BattleDebugMenu.OpenConfigWindow");
		game.Tap("Switch0/Button.onClick");
		object config = game.Find("Battle.Script.DebugGame.BattleDebug_Config");
		Assert.True((bool)Game.Member(Game.Member(config, "Is_AllyTurn"), "Value"));
		game.Tap("BattleDebugMenu.CloseDebugMenu");
		// Closing the debug menu removes the config window.
		Assert.Null(game.Find("Battle.Script.DebugGame.BattleDebug_Config"));
	}
}
