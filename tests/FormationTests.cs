/*
 * Drives the running game's formation scene against the test server: team slots filled, moved and
 * emptied, team names, the formation effect list, retiring units for core cubes, the unit list's
 * sort and filter, and the character info dialog with its tabs, lock, home and help buttons and
 * costumes. The helpers at the top do the shared steps: OpenFormation waits for the scene's data
 * before anything is tapped, TapUnit clicks a listed unit by the name in its unit data, and Number
 * reads a digit display. Most tests check both the screen and the server's Player, so a change has
 * to reach both. The exercises tests also call TapUnit and Number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The formation scene (team pages, member changes, names, retire, formation effects), the unit list's sort and filter,
/// the character info dialog and the change of the home character from the profile.</summary>
public class FormationTests
{
	/// <summary>From home to the formation scene's menu, its data loaded.</summary>
	static void OpenFormation(Game game)
	{
		// The menu's scene button is tapped directly, so the caller must already be at home with
		// that menu on screen.
		game.Tap("FormationBtn/MenuSceneBtn.SceneChange");
		// The scene's name alone is not enough: FormationData must exist and report IsFinish, or
		// the taps that follow can reach a scene whose teams are not loaded yet.
		Assert.True(game.RunUntil(() => game.Shows("Formation(6)") && game.Find("FormationData") != null
			&& (bool)Game.Call(game.Find("FormationData"), "IsFinish")), game.Screen());
		// A few extra frames after loading, so the scene's buttons and slots are in place before
		// the first tap.
		game.Frames(10);
	}

	/// <summary>The active components of a game type.</summary>
	internal static IEnumerable<object> All(Game game, string typeName)
	{
		return game.FindAll(typeName);
	}

	/// <summary>Taps the icon (its button) of the unit named so in the open unit list.</summary>
	internal static void TapUnit(Game game, string name)
	{
		// The first icon whose unit data carries the name is the one tapped, so with two units of
		// one name the earlier icon is chosen.
		object icon = All(game, "UnitIcon").FirstOrDefault(i => (string)Game.Member(Game.Member(i, "m_unitData"), "name") == name);
		// A missing unit fails here with the whole screen in the message, rather than later with a
		// null reference.
		Assert.True(icon != null, name + " is not in the list: " + game.Screen());
		// The icon's button is clicked through its onClick event, which runs the same listeners a
		// real tap would.
		Game.Call(Game.Member(Game.Member(icon, "m_iconBtn"), "onClick"), "Invoke");
		game.Frames(10);
	}

	/// <summary>The number a DisplayNumbers2D shows: its digits' sprites, the ones place first.</summary>
	internal static long Number(object display)
	{
		// Starts at zero, so a display with no digit images reads as 0.
		long number = 0, place = 1;
		foreach (object image in (Array)Game.Member(display, "m_numberImage"))
		{
			string sprite = (string)Game.Member(Game.Member(image, "sprite"), "name");
			// Only the last character of each sprite's name counts as the digit. With sprites
			// ending in 0, 5, 0 and 1 in that order the sum is 0 + 50 + 0 + 1000 = 1050.
			number += (sprite[sprite.Length - 1] - '0') * place;
			place *= 10;
		}
		return number;
	}

	/// <summary>The team power the formation screen shows, and the power the game reckons for the units given.</summary>
	static long Power(Game game) { return Number(Game.Member(game.Find("FormationScore"), "m_display2D")); }
	/// <summary>
	/// Calls the static GetFormationScore by reflection with the five slots, 0 standing for an
	/// empty one, so a test can compare the shown power with the power the game itself would give
	/// that team.
	/// </summary>
	static long Power(Game game, params ulong[] team)
	{
		return (int)game.Find("FormationScore").GetType().GetMethod("GetFormationScore", new[] { typeof(ulong[]) }).Invoke(null, new object[] { team });
	}

	/// <summary>
	/// Throws if the player holds no unit of that card, through LINQ's First.
	/// </summary>
	static ulong Card(Player p, uint cardId) { return p.Units.First(u => u.CardId == cardId).PcardId; }

	/// <summary>
	/// Adds the unit to the server's player only; it has to be called inside StartArranged's
	/// callback so the game sees the unit when it starts.
	/// </summary>
	static Player.Unit AddUnit(Player p, ulong pcardId, uint cardId, byte rare, byte lockFlg = 0)
	{
		var unit = new Player.Unit { PcardId = pcardId, CardId = cardId, Rare = rare, LockFlg = lockFlg };
		p.Units.Add(unit);
		return unit;
	}

	[Fact]
	public void ATeamsMemberIsChangedSwappedAndTakenOutAndEachChangeIsSavedWithTheTeamPower()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		ulong misaki = Card(p, 2), reika = Card(p, 1), shizuku = Card(p, 3);
		OpenFormation(game);
		game.Tap("FormationMain.ClickFormBtn");
		game.Frames(10);
		Assert.Contains("Team1/Slot1-1/UnitStatusObj/Status/Name: ミサキ", game.Screen());
		Assert.Contains("Team1/Slot1-3/UnitStatusObj/Status/Name: シズク", game.Screen());
		// Team 1 starts as ミサキ, レイカ and シズク in slots one to three, so the shown power has to match
		// the power reckoned for exactly that order.
		Assert.Equal(Power(game, misaki, reika, shizuku, 0, 0), Power(game));

		// a member taken into an empty slot leaves her old one
		game.Tap("Slot1-4/UnitSlot.ClickSlot");
		game.Frames(10);
		// The list's count shows the three starting units before one is picked.
		Assert.Contains("UnitCountText: 3/", game.Screen());
		TapUnit(game, "シズク");
		Assert.True(game.RunUntil(() => game.Shows("Slot1-4/UnitStatusObj/Status/Name: シズク")), game.Screen());
		// The server's team 1 now holds シズク in its fourth slot and 0 in her old third one, so a
		// move never leaves her in two slots.
		Assert.Equal(new[] { misaki, reika, 0UL, shizuku, 0UL }, p.Formations[0].PcardId);
		Assert.DoesNotContain("Slot1-3/UnitStatusObj", game.Screen());

		// the slot's own member chosen again is taken out; the power follows
		game.Tap("Slot1-1/UnitSlot.ClickSlot");
		game.Frames(10);
		TapUnit(game, "ミサキ");
		Assert.True(game.RunUntil(() => !game.Shows("Slot1-1/UnitStatusObj")), game.Screen());
		Assert.Equal(0UL, p.Formations[0].PcardId[0]);
		Assert.Equal(Power(game, 0, reika, 0, shizuku, 0), Power(game));
		// Taking a member out has to lower the power, not just change the display.
		Assert.True(Power(game) < Power(game, misaki, reika, shizuku, 0, 0));

		// another page makes its team the one sent out; a member set there is saved in that team
		game.Tap("Team2Btn/FormationNumberBtn.OnClick");
		game.Frames(10);
		Assert.Contains("FormationName: 第2部隊", game.Screen());
		game.Tap("Slot2-1/UnitSlot.ClickSlot");
		game.Frames(10);
		TapUnit(game, "ミサキ");
		Assert.True(game.RunUntil(() => game.Shows("Slot2-1/UnitStatusObj/Status/Name: ミサキ")), game.Screen());
		Assert.Equal(misaki, p.Formations[1].PcardId[0]);
		// The index counts from zero, so the second page saved as the team sent out reads 1.
		Assert.Equal(1, p.FormationIndex);

		// a swipe to the next page brings its team forward
		game.Tap("PageScrollRect.ChangeRightPage");
		// Only two frames pass before the name is read, so the page change must set the name at
		// once.
		game.Frames(2);
		Assert.Contains("FormationName: 第3部隊", game.Screen());
	}

	[Fact]
	public void ATeamIsRenamedWithNgWordsCensoredAndANameOfMoreThanTenCharactersIsRefused()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenFormation(game);
		game.Tap("FormationMain.ClickFormBtn");
		game.Tap("FormationInputName.ClickNameBtn");
		game.Type("第一艦隊ばか");
		// The NG word is replaced by asterisks on the server before the name is kept, and the
		// screen shows the censored form.
		Assert.True(game.RunUntil(() => p.Formations[0].Name == "第一艦隊**"), game.Screen());
		Assert.Contains("FormationName: 第一艦隊**", game.Screen());

		game.Tap("FormationInputName.ClickNameBtn");
		game.Type("ABCDEFGHIJK");
		// A refusal brings no change to wait for, so a fixed number of frames passes before the
		// message is read.
		game.Frames(30);
		Assert.Contains("チーム名は10文字以内で入力してください。", game.Screen());
		Assert.Contains("FormationName: 第一艦隊**", game.Screen());
		// Eleven characters are refused as a whole: neither the screen nor the server takes the
		// new name or a cut one.
		Assert.Equal("第一艦隊**", p.Formations[0].Name);
	}

	[Fact]
	public void TheFormationEffectDialogListsThePassiveSkillsOfTheTeam()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		OpenFormation(game);
		game.Tap("FormationMain.ClickEffectBtn");
		game.Frames(10);
		string screen = game.Screen();
		Assert.Contains("FormationSkillEffectSlot(Clone)/Name: 制空権", screen);
		Assert.Contains("FormationSkillEffectSlot(Clone)/Detail: 前衛にいると味方全体の攻撃力が10%上がる", screen);
		Assert.Contains("FormationSkillEffectSlot(Clone)/Name: 反撃態勢", screen);
		// Team 1's passive skills give three effect slots; a skill added to a starting unit
		// changes this count.
		Assert.Equal(3, All(game, "FormationSkillEffectSlot").Count());

		game.Tap("FormationMain.ClickReturnBtn");
		game.Frames(10);
		// The formation's return button also closes the effect dialog, and none of its slots stays
		// on screen.
		Assert.DoesNotContain("FormationSkillEffectSlot", game.Screen());
	}

	[Fact]
	public void RetiredUnitsGiveCoreCubesByRarityAndSrUnitsAskForACaution()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player p = null;
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			// Two units of card 4 at rare 1 make the pair the N toggle picks; their pcard ids are
			// set high so they differ from the starting units' ids.
			AddUnit(p, 9000001, 4, 1);
			AddUnit(p, 9000002, 4, 1);
			AddUnit(p, 9000003, 6, 4);
			// The locked unit must stay out of the retire list and survive every retire below.
			AddUnit(p, 9000004, 5, 3, lockFlg: 1);
		});
		OpenFormation(game);
		game.Tap("FormationMain.ClickRetireBtn");
		game.Frames(10);
		// the list leaves out the team, the home and help unit and the locked one
		Assert.Equal(new[] { "アオイ", "アオイ", "ナギサ" }, Listed(game).OrderBy(n => n));
		// With nothing picked, the run button cannot be pressed.
		Assert.False((bool)Game.Member(Game.Member(game.Find("FormationRetireDlg"), "m_runBtn"), "interactable"));

		// the N toggle picks every N unit: 5 cubes each
		game.Tap("ToggleN/Toggle.set_isOn", "true");
		game.Frames(1);
		// Two N units at five cubes each give 10.
		Assert.Contains("FormationRetireDlg/GetCoreNum: 10", game.Screen());
		game.Tap("RunBtn/Button.onClick");
		game.Frames(1);
		Assert.Contains("選択したユニットを退役させますか？", game.Screen());
		game.Tap("RetireConfirmationDlgYes/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("コアキューブ10を獲得しました。")), game.Screen());
		// Item 6 holds the core cubes on the server, and both retired units are gone from it.
		Assert.Equal(10u, p.ItemCount(6));
		Assert.Null(p.FindUnit(9000001));
		Assert.Null(p.FindUnit(9000002));
		game.Tap("RetireResultDlgClose/Button.onClick");

		// an SR unit asks again before it goes
		TapUnit(game, "ナギサ");
		Assert.Contains("FormationRetireDlg/GetCoreNum: 1000", game.Screen());
		game.Tap("RunBtn/Button.onClick");
		game.Tap("RetireConfirmationDlgYes/Button.onClick");
		game.Frames(1);
		Assert.Contains("SR以上のユニットが含まれています。", game.Screen());
		// Until the caution is confirmed, the unit is still the player's.
		Assert.NotNull(p.FindUnit(9000003));
		game.Tap("RetireCautionDlgYes/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("コアキューブ1000を獲得しました。")), game.Screen());
		// The 10 cubes from the first retire stay, so 10 + 1000 = 1010.
		Assert.Equal(1010u, p.ItemCount(6));
		Assert.Null(p.FindUnit(9000003));
		Assert.NotNull(p.FindUnit(9000004));
		// Every unit that can be retired is gone, so the dialog lists none.
		Assert.Empty(All(game, "UnitIcon"));
	}

	static string[] Listed(Game game)
	{
		// The names come in the order FindAll returns the icons, so callers that don't depend on
		// that order sort them first.
		return All(game, "UnitIcon").Select(i => (string)Game.Member(Game.Member(i, "m_unitData"), "name")).ToArray();
	}

	[Fact]
	public void TheUnitListsSortAndFilterAreChosenInTheirDialogAndKeptForTheNextStart()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// The same Device starts the game twice below, so the sort and filter are kept by what the
		// device stores between starts.
		using (var game = device.Start())
		{
			StartUpTests.CreateAccountAndGoHome(game, "Hero");
			OpenFormation(game);
			game.Tap("FormationMain.ClickListBtn");
			game.Frames(10);
			Assert.Contains("UnitIconGroup(Clone)/SortText: ソート/入手順", game.Screen());
			Assert.Equal(3, Listed(game).Length);

			game.Tap("UnitIconGroup.ClickSortBtn");
			game.Frames(1);
			game.Tap("LV/UnitListSortBtn.OnClick");
			// The dialog's choices take effect only when UpdateState runs; choosing a button alone
			// changes nothing.
			game.Tap("UnitListSortFirterDlg.UpdateState");
			game.Frames(2);
			Assert.Contains("UnitIconGroup(Clone)/SortText: ソート/レベル", game.Screen());
			Assert.Contains("ListUnitIcon(Clone)/SortText: レベル", game.Screen());

			game.Tap("UnitIconGroup.ClickFilterBtn");
			game.Frames(1);
			game.Tap("OCEAN/UnitListFilterBtn.OnClick");
			game.Tap("UnitListSortFirterDlg.UpdateState");
			game.Frames(2);
			Assert.Equal(new[] { "シズク" }, Listed(game));

			// the formation scene keeps them when it closes
			game.Tap("FormationMain.ClickReturnBtn");
			game.Tap("FormationMain.ClickReturnBtn");
			// Both return taps must bring the game home, so the scene closes and can save the
			// list's settings.
			Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Formation(6)")), game.Screen());
		}
		using (var game = device.Start())
		{
			// The second start comes from the title screen on the account already made, not from a
			// new account.
			StartUpTests.StartFromTitle(game);
			StartUpTests.GoHome(game, "Hero");
			OpenFormation(game);
			game.Tap("FormationMain.ClickListBtn");
			game.Frames(10);
			Assert.Contains("UnitIconGroup(Clone)/SortText: ソート/レベル", game.Screen());
			// The level sort and the OCEAN filter are both back after the restart.
			Assert.Equal(new[] { "シズク" }, Listed(game));

			// the dialog's reset clears the filter
			game.Tap("UnitIconGroup.ClickFilterBtn");
			game.Frames(1);
			game.Tap("UnitListSortFirterDlg.Reset");
			game.Frames(2);
			// Reset is checked only for the filter: all three units are listed again.
			Assert.Equal(3, Listed(game).Length);
		}
	}

	/// <summary>Opens the character info of the unit named so from the formation's unit list, and waits for it.</summary>
	static object OpenCharInfo(Game game, string name)
	{
		// The list is opened from the formation menu, so OpenFormation must have run first.
		game.Tap("FormationMain.ClickListBtn");
		game.Frames(2);
		TapUnit(game, name);
		object dlg = game.Find("CharInformationDlg");
		// The card name image is turned on once the dialog has loaded its unit, which is why it is
		// waited on.
		Assert.True(game.RunUntil(() => (bool)Game.Member(Game.Member(dlg, "m_cardNameImg"), "enabled")), game.Screen());
		// The dialog's own unit data must name the unit tapped, so the wrong icon cannot pass
		// unnoticed.
		Assert.Equal(name, Game.Member(Game.Member(Game.Member(dlg, "m_infomationData"), "unit"), "name"));
		// Extra frames let the dialog's tabs and buttons finish setting up before the caller taps
		// them.
		game.Frames(30);
		return dlg;
	}

	static void CloseCharInfo(Game game)
	{
		// The info dialog is closed first, then the list behind it, and the wait ends only once
		// the dialog is gone.
		game.Tap("CharInformationDlg.CloseInfoDlg");
		game.Tap("FormationMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Find("CharInformationDlg") == null), game.Screen());
	}

	static bool Interactable(object dlg, string button) { return (bool)Game.Member(Game.Member(dlg, button), "interactable"); }

	[Fact]
	public void TheCharacterInfoShowsItsTabsAndLocksSetsTheHomeAndHelpUnitAndChangesTheCostume()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player p = null;
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			// Her NewFlg is set so opening her info can be shown to clear it, and the first equip
			// of item 1 is put on her.
			Player.Unit reika = p.FindUnit(Card(p, 1));
			reika.NewFlg = 1;
			reika.PitemId[0] = p.Equips.First(e => e.ItemId == 1).PitemId;
		});
		Player.Unit unit = p.FindUnit(Card(p, 1));
		// the new player's gifts: her costume among them
		StartUpTests.ReceivePresents(game);
		// The presents give exactly one costume; Single fails if there is none or more than one.
		ulong costume = p.Costumes.Single().PcostumeId;
		OpenFormation(game);
		object dlg = OpenCharInfo(game, "レイカ");
		// Opening her info clears the new flag on the server.
		Assert.Equal(0, unit.NewFlg);
		Assert.Contains("Status/Atk: 1440", game.Screen());
		Assert.Contains("Status/AtkPlus: 240", game.Screen());
		Assert.Contains("Status/TerrainText: 陸", game.Screen());
		game.Tap("CharInformationDlg.OpenSkillTab");
		Assert.Contains("Skill/Passive0/Name: 指揮官の鼓舞", game.Screen());
		Assert.DoesNotContain("Status/Hp", game.Screen());
		game.Tap("CharInformationDlg.OpenDataTab");
		Assert.Contains("Data/Cv: 高橋 みなみ", game.Screen());
		Assert.Contains("Data/Info: 第一小隊を率いる戦車乗り。", game.Screen());
		game.Tap("CharInformationDlg.OpenEquipTab");
		Assert.Contains("Equip/AtkText: 20％", game.Screen());

		// lock and unlock
		game.Tap("CharInformationDlg.ClickRockBtn");
		Assert.True(game.RunUntil(() => game.Shows("レイカ / ロックしました。")), game.Screen());
		Assert.Equal(1, unit.LockFlg);
		// A long pause between the lock and the unlock taps, so the second tap does not come while
		// the first message is still shown.
		game.Frames(300);
		game.Tap("CharInformationDlg.ClickRockBtn");
		Assert.True(game.RunUntil(() => game.Shows("レイカ / アンロックしました。")), game.Screen());
		Assert.Equal(0, unit.LockFlg);

		// the home and help unit already: their buttons are off
		Assert.False(Interactable(dlg, "m_homeBtn"));
		Assert.False(Interactable(dlg, "m_helpBtn"));

		// a costume of hers put on
		game.Tap("CharInformationDlg.ChangeCostume");
		game.Frames(10);
		// The costume slot is chosen by the costume's id passed as text.
		game.Tap("CharInfoCostume.ClickSlot", costume.ToString());
		game.Frames(10);
		Assert.Contains("CostumeEffectText: EXP獲得量+10%増加", game.Screen());
		game.Tap("CharInfoCostume.ClickEquipBtn");
		Assert.True(game.RunUntil(() => game.Shows("コスチュームを変更しました")), game.Screen());
		// Equipping changes the unit's costume on the server.
		Assert.Equal(costume, unit.EquipPcostumeId);
		game.Frames(300);
		CloseCharInfo(game);

		// another unit made the home and help unit
		dlg = OpenCharInfo(game, "ミサキ");
		Assert.True(Interactable(dlg, "m_homeBtn"));
		game.Tap("CharInformationDlg.ClickHomeBtn");
		Assert.True(game.RunUntil(() => game.Shows("ミサキ / お気に入りに登録しました。")), game.Screen());
		// The home character is kept as the unit's pcard id.
		Assert.Equal(Card(p, 2), p.HomeChar);
		// Once she is the home unit, her home button turns off, as レイカ's was.
		Assert.False(Interactable(dlg, "m_homeBtn"));
		game.Frames(300);
		game.Tap("CharInformationDlg.ClickHelpBtn");
		Assert.True(game.RunUntil(() => game.Shows("ミサキ / 戦友リーダーに登録しました。")), game.Screen());
		Assert.Equal(Card(p, 2), p.HelpChar);
		Assert.False(Interactable(dlg, "m_helpBtn"));
	}

	[Fact]
	public void TheCostumePageOfEachStartingCardListsHerCostumes()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		OpenFormation(game);
		game.Tap("FormationMain.ClickListBtn");
		game.Frames(2);
		for (int i = 1; i <= 3; i++)
		{
			// The icons are tapped by their position in the list, one to three, so every starting
			// unit is covered whatever its name.
			game.Tap("UnitIcon(Clone)[" + i + "]/UnitIcon.IconClick");
			game.Frames(10);
			object dlg = game.Find("CharInformationDlg");
			Assert.True(game.RunUntil(() => (bool)Game.Member(Game.Member(dlg, "m_cardNameImg"), "enabled")), game.Screen());
			game.Tap("CharInformationDlg.ChangeCostume");
			game.Frames(10);
			// Each starting card's costume page has exactly one costume entry.
			Assert.Single((Array)Game.Member(game.Find("CharInfoCostume"), "m_costumeData"));
			game.Tap("CharInformationDlg.CloseInfoDlg");
			game.Frames(10);
		}
		// An exception logged by the game fails the test even when every check above passed.
		Assert.DoesNotContain("Exception", game.Output);
	}

	[Fact]
	public void TheProfileChangesTheHomeCharacterThroughTheUnitListAndHomeShowsHer()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		// The profile is opened from home's user level; its unit list leads to the same info
		// dialog as the formation's.
		game.Tap("HomeMain.ClickUserLv");
		game.Frames(2);
		game.Tap("HomeMilitaryHistory.UnitList");
		game.Frames(2);
		TapUnit(game, "ミサキ");
		object dlg = game.Find("CharInformationDlg");
		Assert.True(game.RunUntil(() => (bool)Game.Member(Game.Member(dlg, "m_cardNameImg"), "enabled")), game.Screen());
		game.Tap("CharInformationDlg.ClickHomeBtn");
		Assert.True(game.RunUntil(() => game.Shows("ミサキ / お気に入りに登録しました。")), game.Screen());
		Assert.Equal(Card(p, 2), p.HomeChar);

		game.Tap("CharInformationDlg.CloseInfoDlg");
		game.Tap("ChangeStandChara.ClickReturnBtn");
		object home = Game.Member(game.Find("HomeMain"), "m_standCharMng");
		// Home's stand character loads its file by the new home unit, so the wait is on the file
		// name, not on the server.
		Assert.True(game.RunUntil(() => (string)Game.Member(home, "m_fileName") == "misaki_A"), game.Screen());
		game.Frames(1);
		// Returning from the profile must also close the unit list.
		Assert.Null(game.Find("UnitIconGroup"));
	}
}
