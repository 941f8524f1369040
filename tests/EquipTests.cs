using System;
using System.Linq;
using Xunit;

/// <summary>The equipment scene: its menu, analysis, the list of cores and elements with the core detail and lock, installing,
/// enhancing, selling and disassembling cores.</summary>
public class EquipTests
{
	/// <summary>From home to the equipment menu, its data loaded.</summary>
	static void OpenEquip(Game game)
	{
		// Lets the home scene settle for a fixed number of frames before the first tap.
		game.Frames(300);
		game.Tap("EquipItemBtn/MenuSceneBtn.SceneChange");
		// The scene name alone isn't enough. The wait also needs the list button's label, which is
		// taken as the sign that the menu's data has arrived.
		Assert.True(game.RunUntil(() => game.Shows("EquipItem(16)") && game.Shows("MenuUI/ListBtn/Text: 所持一覧")), game.Screen());
		game.Frames(10);
	}

	/// <summary>The core icons on screen that show the core of that kind (equips.json item_id).</summary>
	static object[] Cores(Game game, ushort itemId)
	{
		// The null check comes first because && stops there. Unboxing a null item_id to ushort
		// would throw, so icons without core data are passed over.
		return FormationTests.All(game, "EquipListIcon").Where(i => Game.Member(i, "m_equipItemData") != null
			&& (ushort)Game.Member(Game.Member(i, "m_equipItemData"), "item_id") == itemId).ToArray();
	}

	/// <summary>The player's tap on an icon: its button's click.</summary>
	static void TapIcon(Game game, object icon)
	{
		// The button's onClick is invoked on the icon object itself, because icons are found as
		// objects rather than by a path that game.Tap could take.
		Game.Call(Game.Member(Game.Member(icon, "m_iconBtn"), "onClick"), "Invoke");
		game.Frames(10);
	}

	/// <summary>
	/// First throws if the player has no core of that kind. With several cores of the kind, it
	/// gives the first in the player's list.
	/// </summary>
	static ulong Pitem(Player p, ushort itemId) { return p.Equips.First(e => e.ItemId == itemId).PitemId; }

	/// <summary>The new player's gifts taken from the present box, and its equipment tickets pulled at the equipment gacha (by its
	/// buttons: Normal, Box), each an ore for the elements; then the menu opened.</summary>
	static void PullOres(Game game, params string[] buttons)
	{
		StartUpTests.ReceivePresents(game);
		game.Tap("GachaBtn/MenuSceneBtn.SceneChange");
		// Tapping waits until the gacha has finished loading as well as being shown.
		Assert.True(game.RunUntil(() => game.Shows("GachaSSRParText: ") && !(bool)Game.Member(game.Find("GachaMng"), "m_isLoading")), game.Screen());
		game.Tap("GachaMng.ClickLeftAllow");
		foreach (string button in buttons)
		{
			game.Tap("GachaMng.Click" + button + "Btn");
			Assert.True(game.RunUntil(() => game.Shows("【装備ガチャ】を1回まわします。")), game.Screen());
			game.Tap("GachaDlg.ClickGachaBtn");
			// Skip is only tapped once the animation has started.
			Assert.True(game.RunUntil(() => GachaTests.Animating(game)), game.Screen());
			game.Tap("GachaMng.ClickSkipBtn");
			Assert.True(game.RunUntil(() => game.Shows("ElementNameText: ")), game.Screen());
			game.Tap("GachaMng.CloseElementGachaResultDlg");
			// Each pull waits for the animation to end, so the next button's tap lands on the
			// gacha screen.
			Assert.True(game.RunUntil(() => !GachaTests.Animating(game)), game.Screen());
		}
		game.Tap("MenuMain.MenuOpen");
	}

	[Fact]
	public void TheMenuShowsTheHomeUnitListsSortsAndFiltersTheCoresShowsAndLocksOneAndReturnGoesHome()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenEquip(game);
		Assert.Equal("reika_A", Game.Member(Game.Member(game.Find("EquipMain"), "m_standCharMng"), "m_fileName"));
		foreach (string button in new[] { "解析", "装着", "強化", "売却", "分解", "戻る" }) Assert.Contains(button, game.Screen());

		// the list: the three cores, sorted by rarity, in the other order (kept when the list opens again), filtered to the
		// attack cores; no element yet
		game.Tap("EquipMain.ClickListBtn");
		game.Frames(10);
		// A new player starts with three cores, of kinds 1, 3 and 5.
		Assert.Contains("DlgObj/NumText: 3", game.Screen());
		game.Tap("EquipListDlg.ClickSortBtn");
		game.Frames(5);
		game.Tap("EquipSortManager.ClickEquipRareSortBtn");
		game.Tap("EquipSortManager.ClickSortUpdate");
		game.Frames(5);
		Assert.Contains("SortText: ソート/レアリティ", game.Screen());
		// There is no null check on m_equipItemData, because Order is only called while the core
		// tab is shown.
		string Order() => string.Join(",", FormationTests.All(game, "EquipListIcon").Select(i => Game.Member(Game.Member(i, "m_equipItemData"), "item_id")));
		Assert.Equal("5,3,1", Order());
		game.Tap("EquipListDlg.SetSortOrder");
		game.Frames(5);
		// The order flag is static, so it outlives the dialog. That is why the order is still
		// ascending when the list opens again below.
		Assert.True((bool)game.Static("EquipSortFilterManager.s_isAscendingOrder"));
		Assert.Equal("1,3,5", Order());
		game.Tap("EquipListDlg.ClickReturnBtn");
		game.Tap("EquipMain.ClickListBtn");
		game.Frames(10);
		Assert.Equal("1,3,5", Order());
		game.Tap("EquipListDlg.ClickNarrowBtn");
		game.Frames(5);
		game.Tap("EquipFilterManager.ClickEquipKindAtkBtn");
		game.Tap("EquipFilterManager.ClickFilterUpdate");
		game.Frames(5);
		Assert.Contains("DlgObj/NumText: 1", game.Screen());
		Assert.Single(Cores(game, 1));
		game.Tap("EquipListDlg.ClickElementTabBtn");
		game.Frames(5);
		// The element tab counts 0, because the new player has no ore yet.
		Assert.Contains("DlgObj/NumText: 0", game.Screen());
		// Back to the core tab, because Cores only finds core icons.
		game.Tap("EquipListDlg.ClickEquipTabBtn");
		game.Frames(5);

		// the detail of the attack core: its name and main status; the lock
		TapIcon(game, Cores(game, 1)[0]);
		Assert.Contains("DlgObj/ItemName: 20mm機銃", game.Screen());
		Assert.Contains("MainStatus/Value/Text: 20%", game.Screen());
		game.Tap("EquipInfoDlg.ClickLockIcon");
		Assert.True(game.RunUntil(() => game.Shows("Message: ロックしました。")), game.Screen());
		// The lock is checked on the server's copy of the player, not only on screen.
		Assert.Equal(1, player.Equips.First(e => e.ItemId == 1).LockFlg);
		game.Tap("EquipInfoDlg.CloseDlg");
		game.Tap("EquipListDlg.ClickReturnBtn");
		game.Frames(10);
		// No count text remains on screen, so the list dialog has closed.
		Assert.DoesNotContain("NumText", game.Screen());

		// analysis without an element
		game.Tap("EquipMain.ClickAnalyzeBtn");
		// The analysis screen asks the server for its data before its slots exist.
		Assert.True(game.RunUntil(() => server.CallLog.Contains("GetAnalyzeData")));
		game.Frames(10);
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		Assert.True(game.RunUntil(() => game.Shows("Message: 鑑定できるエレメントがありません")), game.Screen());
		game.Tap("EquipMain.ClickReturnBtn");
		game.Frames(10);
		// Two returns: the first leaves the analysis screen, the second leaves the scene for home.
		game.Tap("EquipMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("EquipItem(16)")), game.Screen());
	}

	/// <summary>An analysis slot's countdown as its digit sprites show it: "hh:mm:ss".</summary>
	static string Countdown(object slot)
	{
		// Each field is an array of digit images. Their sprite names are joined, so two images
		// give a field like "01".
		string Digits(string field) => string.Concat(((Array)Game.Member(slot, field)).Cast<object>().Select(i => (string)Game.Member(Game.Member(i, "sprite"), "name")));
		return Digits("m_hourImg") + ":" + Digits("m_minuteImg") + ":" + Digits("m_secondImg");
	}

	/// <summary>An analysis slot on screen (slots show once the server answered), or null.</summary>
	static object Slot(Game game, int no) { return FormationTests.All(game, "EquipAnalyzeSlot").FirstOrDefault(s => (string)Game.Member(s, "name") == "AnalyzeSlot" + no); }

	/// <summary>
	/// A null slot gives a null state, so RunUntil can poll before the server's answer has built
	/// the slots.
	/// </summary>
	static string State(object slot) { return slot == null ? null : Game.Member(Game.Member(slot, "m_analyzeData"), "state").ToString(); }

	[Fact]
	public void AnAnalysisTakesAnElementCountsDownEndsWithAFastTicketAndGivesACoreWhileTheCoresAreUnderTheirLimit()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// a fast ticket, 199 cores, and slot 2's analysis (a guard element) done; two ores from the gacha's plain tickets
		// (its box button): a guard and an attack one
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			p.Items[7] = 1;
			// The loop counts from the current size, 3 cores, up to 198. That adds 196 cores with
			// ids 2000003 to 2000198, making exactly 199.
			for (int i = p.Equips.Count; i < 199; i++) p.Equips.Add(new Player.Equip { PitemId = 2000000UL + (ulong)i, ItemId = 3 });
			// Key 1 is slot 2. Its end lies a minute in the past, so the analysis is done as soon
			// as the screen loads.
			p.Analyses[1] = new Player.Analysis { ItemId = 12, End = DateTime.Now.AddMinutes(-1) };
			// There is one ticket fewer than the two pulls below. The sale test shows the same
			// gap: 2 tickets set and 3 pulls.
			p.Items[39] = 1;
		});
		PullOres(game, "Box", "Box");
		// Item 11 is the attack ore and item 12 is the guard ore.
		Assert.Equal((1u, 1u), (player.ItemCount(11), player.ItemCount(12)));
		OpenEquip(game);
		game.Tap("EquipMain.ClickAnalyzeBtn");
		Assert.True(game.RunUntil(() => State(Slot(game, 2)) == "ANALYZED"), game.Screen());
		Assert.Equal("OPEN", State(Slot(game, 1)));

		// slot 1: the element picked from the list (cancelled, the list stays for another pick), confirmed; an hour for its
		// rarity, counting down
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		game.Frames(10);
		Assert.Contains("DlgObj/NumText: 2", game.Screen());
		TapIcon(game, Element(game, 11));
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		game.Frames(10);
		// After the cancel, both elements are still listed. Nothing is taken until the
		// confirmation.
		Assert.Contains("DlgObj/NumText: 2", game.Screen());
		TapIcon(game, Element(game, 11));
		Assert.Contains("攻撃の鉱石を鑑定します。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => State(Slot(game, 1)) == "ANALYZE"), game.Screen());
		// The ore is used up when the analysis starts, not when it ends.
		Assert.Equal(0u, player.ItemCount(11));
		Assert.Equal("01:00:00", Countdown(Slot(game, 1)));
		game.Frames(120);
		// 120 frames took two seconds off the clock: 01:00:00 became 00:59:58.
		Assert.Equal("00:59:58", Countdown(Slot(game, 1)));

		// the fast ticket ends it
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		game.Frames(2);
		// The dialog shows the ticket count before use (1) and after use (0).
		Assert.Contains("PreFastTicketCountText: 1", game.Screen());
		Assert.Contains("PostFastTicketCountText: 0", game.Screen());
		game.Tap("EquipAnalyzeMng.ClickFastAnalyze");
		Assert.True(game.RunUntil(() => State(Slot(game, 1)) == "ANALYZED"), game.Screen());
		Assert.Equal(0u, player.ItemCount(7));
		Assert.Contains("FastTicketText: 0", game.Screen());

		// completed: the new core, the 200th
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		Assert.True(game.RunUntil(() => game.Shows("CompleteInfoText: 試作電磁砲の鑑定が完了しました。")), game.Screen());
		Assert.Contains("MainStatus/Value/Text: 80%", game.Screen());
		// 199 cores plus the new one make 200, the limit.
		Assert.Equal(200, player.Equips.Count);
		Assert.Equal("OPEN", State(Slot(game, 1)));
		game.Tap("CompleteCloseBtn/Button.onClick");

		// slot 2's core waits while the cores are at their limit
		game.Tap("AnalyzeSlot2/EquipAnalyzeSlot.ClickActBtn");
		Assert.True(game.RunUntil(() => game.Shows("所持数が上限に達しています")), game.Screen());
		Assert.Equal(200, player.Equips.Count);
		// Slot 2's analysis stays on the server, so its core waits rather than being lost.
		Assert.True(player.Analyses.ContainsKey(1));

		// without a fast ticket its button can't be pressed
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		game.Frames(10);
		TapIcon(game, FormationTests.All(game, "EquipListIcon").First(i => (ushort)Game.Member(i, "m_itemId") == 12));
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => State(Slot(game, 1)) == "ANALYZE"), game.Screen());
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		game.Frames(2);
		// The fast button's state follows the ticket count, which is 0 after the earlier use.
		Assert.False((bool)Game.Member(Game.Member(game.Find("EquipAnalyzeMng"), "m_fastAnalyzeBtn"), "interactable"));
		game.Tap("EquipAnalyzeMng.CanselFastAnalyze");
	}

	[Fact]
	public void ACoreIsInstalledWithItsStatsBeforeAndAfterAndTheSetBonusAndRemovedAgain()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		Player.Unit misaki = player.Units.First(u => u.CardId == 2);
		OpenEquip(game);
		game.Tap("EquipMain.ClickEquipSetBtn");
		game.Frames(10);
		// The list button is hidden while cores are being installed.
		Assert.DoesNotContain("MenuUI/ListBtn", game.Screen());
		Assert.Contains("EquipItemManager/CounterText: 3", game.Screen());
		FormationTests.TapUnit(game, "ミサキ");
		Assert.Contains("CharacterPanel/UnitNameText: ミサキ", game.Screen());
		Assert.Contains("CharacterPanel/StatAtkEquip: 0", game.Screen());

		// the attack slot lists the attack cores; the one tapped is shown beside the empty slot, the stats it gives in the
		// colour of a rise; confirmed, the unit wears it
		game.Tap("EquipItemCharacterPanel.OnAttackIconClicked");
		game.Frames(5);
		// The attack slot lists only attack cores, and kind 1 is the only one.
		Assert.Single(Cores(game, 1));
		TapIcon(game, Cores(game, 1)[0]);
		object manager = game.Find("EquipItemManager"), atk = Game.Member(game.Find("EquipItemCharacterPanel"), "m_statAtkEquip");
		Assert.Contains("NewSlot/Main/Name: 20mm機銃", game.Screen());
		Assert.Contains("NewSlot/Main/MainTxt: 20%", game.Screen());
		// There is no old slot, because the unit's attack slot was empty.
		Assert.DoesNotContain("OldSlot/Main", game.Screen());
		Assert.NotEqual("0", Game.Member(atk, "text"));
		Assert.Equal(Game.Member(manager, "m_statColorPositive").ToString(), Game.Member(atk, "color").ToString());
		// The previewed stat is kept so it can be compared with what the unit shows once the core
		// is worn.
		string withCore = (string)Game.Member(atk, "text");
		game.Tap("EquipItemConfirmation.OnConfirm");
		// Slot index 0 is the attack slot and index 3 is the life slot. A value of 0 means the
		// slot is empty.
		Assert.True(game.RunUntil(() => misaki.PitemId[0] == Pitem(player, 1)));
		game.Frames(10);
		Assert.Contains("CharacterPanel/StatAtkEquip: " + withCore, game.Screen());

		// two round cores make the set bonus
		game.Tap("EquipItemCharacterPanel.OnLifeIconClicked");
		game.Frames(5);
		TapIcon(game, Cores(game, 5).Last());
		game.Tap("EquipItemConfirmation.OnConfirm");
		Assert.True(game.RunUntil(() => misaki.PitemId[3] == Pitem(player, 5)));
		game.Frames(10);
		Assert.Contains("BonusText1: 速度＋5", game.Screen());

		// the worn core (the list's, beside the unit's own) tapped again: taken off, the stats in the colour of a fall
		game.Tap("EquipItemCharacterPanel.OnAttackIconClicked");
		game.Frames(5);
		// Core 1 now shows twice, once in the unit's slot and once in the list. The list's icon
		// comes last.
		TapIcon(game, Cores(game, 1).Last());
		Assert.Contains("OldSlot/Main/Name: 20mm機銃", game.Screen());
		Assert.Equal(Game.Member(manager, "m_statColorNegative").ToString(), Game.Member(atk, "color").ToString());
		game.Tap("EquipItemConfirmation.OnConfirm");
		Assert.True(game.RunUntil(() => misaki.PitemId[0] == 0));
		game.Frames(10);
		Assert.DoesNotContain("BonusText1", game.Screen());
		// Taking off the attack core leaves the life core in place.
		Assert.Equal(Pitem(player, 5), misaki.PitemId[3]);

		game.Tap("EquipItemManager.OnBackButtonClicked");
		// The first back leaves the unit and the second leaves the installing screen, so the
		// menu's list button shows again.
		game.Tap("EquipItemManager.OnBackButtonClicked");
		game.Frames(5);
		Assert.Contains("MenuUI/ListBtn", game.Screen());
	}

	/// <summary>The core icon on screen that shows that core.</summary>
	static object Core(Game game, ulong pitemId)
	{
		// First throws if no icon shows that core.
		return FormationTests.All(game, "EquipListIcon").First(i => Game.Member(i, "m_equipItemData") != null
			&& (ulong)Game.Member(Game.Member(i, "m_equipItemData"), "pitem_id") == pitemId);
	}

	[Fact]
	public void ACoreIsEnhancedWithAnotherOfItsKindTakenOffItsUnitForGoldWhichMustSuffice()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		const ulong core = 3000001, worn = 3000002, spare = 3000003;
		// three rail guns, as analysing the gacha's attack ores gives them: one worn by シズク; 5000 gold
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			foreach (ulong id in new[] { core, worn, spare }) p.Equips.Add(new Player.Equip { PitemId = id, ItemId = 6 });
			// シズク's attack slot, index 0, holds the worn rail gun.
			p.Units.First(u => u.CardId == 3).PitemId[0] = worn;
			p.Gold = 5000;
		});
		OpenEquip(game);
		game.Tap("EquipMain.ClickEquipDrillingBtn");
		game.Frames(5);
		Assert.Contains("EquipItemManager/GoldLabel/GoldText: 5000", game.Screen());
		game.Tap("EquipItemContentPanel.OnUninstalledTabButtonClicked");
		game.Frames(5);
		// The counter is 5: every core except the worn one, meaning the three starting cores plus
		// core and spare.
		Assert.Contains("EquipItemManager/CounterText: 5", game.Screen());

		// the core: its main status now and after; the material from the list of its kind, the worn one
		TapIcon(game, Core(game, core));
		// The first level costs 4000 of the 5000 gold.
		Assert.Contains("EnhancementPanel/GoldLabelText: 4000", game.Screen());
		Assert.Contains("OldSlot/Main/MainTxt: 80%", game.Screen());
		Assert.Contains("NewSlot/Main/MainTxt: 84%", game.Screen());
		Assert.Contains("NewSlot/Main/Sub1Obj/Sub1Txt: ?%", game.Screen());
		game.Tap("EnhancementPanel.OnMaterialSelect");
		game.Frames(10);
		// The material list has two entries, worn and spare. Only the core's own kind is offered,
		// and never the core itself.
		Assert.Contains("DlgObj/NumText: 2", game.Screen());
		TapIcon(game, Core(game, worn));
		Assert.True((bool)Game.Member(Game.Member(game.Find("EnhancementPanel"), "m_confirmBtn"), "interactable"));

		// confirmed: the material comes off シズク first, then the result
		game.Tap("EnhancementPanel.OnConfirm");
		game.Frames(2);
		// Because the material is worn, the warning comes before the server call.
		Assert.Contains("Text: シズクの装備コアを / 外しますがよろしいですか？", game.Screen());
		game.Tap("EnhancementCharWarningDlg.OnConfirm");
		Assert.True(game.RunUntil(() => game.Shows("EnhancementResultDlg/NewMainTxt: 84%")), game.Screen());
		Assert.Contains("EnhancementResultDlg/OldMainTxt: 80%", game.Screen());
		Assert.Contains("NewSub1Obj/NewSub1Txt: 10%", game.Screen());
		Player.Equip enhanced = player.Equips.First(e => e.PitemId == core);
		Assert.Equal(1, enhanced.LimitBreakLv);
		// The first sub status is revealed at 10%. Before the enhancement it was shown as "?%".
		Assert.Equal(1, enhanced.Bonus0);
		Assert.DoesNotContain(player.Equips, e => e.PitemId == worn);
		Assert.Equal(0UL, player.Units.First(u => u.CardId == 3).PitemId[0]);
		// 5000 − 4000 = 1000.
		Assert.Equal(1000u, player.Gold);
		game.Tap("EnhancementResultDlg.Close");
		game.Frames(5);
		Assert.Contains("GoldLabel/GoldText: 1000", game.Screen());

		// the next level costs 8000: with the spare as material, it can't be confirmed
		TapIcon(game, Core(game, core));
		// 8000 is more than the 1000 left, so the confirm button is disabled.
		Assert.Contains("EnhancementPanel/GoldLabelText: 8000", game.Screen());
		game.Tap("EnhancementPanel.OnMaterialSelect");
		game.Frames(10);
		TapIcon(game, Core(game, spare));
		Assert.False((bool)Game.Member(Game.Member(game.Find("EnhancementPanel"), "m_confirmBtn"), "interactable"));
		game.Tap("EnhancementPanel.OnCancel");
		Assert.Equal(1, enhanced.LimitBreakLv);
		// Cancelling leaves the level and the spare unchanged.
		Assert.Contains(player.Equips, e => e.PitemId == spare);
	}

	/// <summary>The element icon on screen that shows that element (items.json item_id).</summary>
	static object Element(Game game, ushort itemId)
	{
		// Elements are matched by m_itemId rather than by core data. First throws if no such icon
		// exists.
		return FormationTests.All(game, "EquipListIcon").First(i => (ushort)Game.Member(i, "m_itemId") == itemId);
	}

	[Fact]
	public void CoresAreSoldButNotLockedOrInstalledOnesAndElementsAreSoldByTheCount()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// the guard core locked, the life core worn by レイカ; three ores from the gacha's plain tickets (its box
		// button): a guard one and two attack ones
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			// Kind 3 is locked and kind 5 is worn, so neither is offered for sale.
			p.Equips.First(e => e.ItemId == 3).LockFlg = 1;
			p.Units.First(u => u.CardId == 1).PitemId[3] = Pitem(p, 5);
			p.Items[39] = 2;
		});
		PullOres(game, "Box", "Box", "Box");
		Assert.Equal((2u, 1u), (player.ItemCount(11), player.ItemCount(12)));
		// Gold is read after the gacha, so only the sales change it.
		uint gold = player.Gold;
		OpenEquip(game);
		game.Tap("EquipMain.ClickEquipSaleBtn");
		game.Frames(5);
		Assert.Single(Cores(game, 1));
		Assert.Empty(Cores(game, 3));
		Assert.Empty(Cores(game, 5));

		// every N core selected by the toggle, sold
		game.Tap("ToggleN/Toggle.set_isOn", "true");
		game.Frames(5);
		Assert.Contains("CountLabelText: 1個を選択中", game.Screen());
		game.Tap("SellItemManager.OnSellButtonClicked");
		Assert.Contains("装備コアを売却します。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => game.Shows("SoldConfirmationMessageText: ゴールド100を獲得しました。")), game.Screen());
		Assert.Equal(gold + 100, player.Gold);
		// Only the locked core and the worn core remain.
		Assert.Equal(new ushort[] { 3, 5 }, player.Equips.Select(e => e.ItemId).OrderBy(i => i).ToArray());
		game.Tap("SoldCloseBtn/Button.onClick");

		// one of the two attack elements: the count can't pass what the player has
		game.Tap("SellItemContentPanel.OnElementTabClicked");
		game.Frames(5);
		TapIcon(game, Element(game, 11));
		Assert.Contains("「攻撃の鉱石」を売却する", game.Screen());
		for (int i = 0; i < 2; i++) game.Tap("EquipElementSaleDlg.ClickPlusBtn");
		// The count cannot go above the two attack ores owned, so the plus button is disabled.
		Assert.False((bool)Game.Member(Game.Member(game.Find("EquipElementSaleDlg"), "m_plusBtn"), "interactable"));
		game.Tap("EquipElementSaleDlg.ClickMinBtn");
		Assert.Contains("SelectCountText: 1", game.Screen());
		game.Tap("EquipElementSaleDlg.ClickSaleBtn");
		game.Frames(5);
		Assert.Contains("CountLabelText: 1個を選択中", game.Screen());
		game.Tap("SellItemManager.OnSellButtonClicked");
		Assert.Contains("エレメントを売却します。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => game.Shows("SoldConfirmationMessageText: ゴールド500を獲得しました。")), game.Screen());
		// 100 for the core plus 500 for one ore makes 600.
		Assert.Equal(gold + 600, player.Gold);
		// One of the two attack ores is left.
		Assert.Equal((1u, 1u), (player.ItemCount(11), player.ItemCount(12)));
	}

	[Fact]
	public void DisassembledCoresFillTheirGaugeWhichGivesARewardWhenFull()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		using var game = StartUpTests.StartArranged(server, device, p => { player = p; p.DisassemblyGauges[0] = 95; });
		OpenEquip(game);
		game.Tap("EquipMain.ClickEquipDisassemblyBtn");
		object mng = game.Find("EquipDisassemblyMng");
		// The slider starts at the gauge's value of 95.
		Assert.True(game.RunUntil(() => (float)Game.Member(Game.Member(mng, "m_rSlider"), "value") == 95f), game.Screen());
		Assert.Contains("MessageWindow/Text: 分解する装備コアを最大１０個まで選んでください。", game.Screen());

		// the three N cores, each 5% of the R gauge: past 100, a reward, and 10 left
		foreach (ushort kind in new ushort[] { 1, 3, 5 }) TapIcon(game, Cores(game, kind)[0]);
		game.Tap("EquipDisassemblyMng.ClickDisassemblyBtn");
		// Three cores at 5% each add 15%.
		Assert.Contains("Confirmation/MainWindow/SubText: 上昇値：15％", game.Screen());
		game.Tap("EquipDisassemblyConfirmation.OnConfirm");
		Assert.True(game.RunUntil(() => game.Shows("DesassemblyResultNameText: 攻撃の鉱石")), game.Screen());
		// 95 + 15 goes past 100. During the result the slider stands at 100.
		Assert.Equal(100f, (float)Game.Member(Game.Member(mng, "m_rSlider"), "value"));
		Assert.Empty(player.Equips);
		Assert.Equal(10, player.DisassemblyGauges[0]);
		// The reward goes to the present box, not yet received.
		Assert.Contains(player.Presents, present => present.Id == 11 && !present.Received);
		game.Tap("RewardCloseBtn/Button.onClick");
		// After closing the result, the slider shows what is left over: 110 − 100 = 10.
		Assert.True(game.RunUntil(() => (float)Game.Member(Game.Member(mng, "m_rSlider"), "value") == 10f), game.Screen());
		Assert.Contains("NoItemsWarning/Text: 分解できる装備コアがありません", game.Screen());

		// no core left to install
		game.Tap("EquipMain.ClickReturnBtn");
		game.Frames(5);
		game.Tap("EquipMain.ClickEquipSetBtn");
		// All three cores were disassembled, so there is nothing to install.
		Assert.True(game.RunUntil(() => game.Shows("Message: 装着できるコアを所持していません")), game.Screen());
	}
}
