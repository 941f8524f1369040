using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The remodel scene: the hub with its gold bar and the unit picked from the list with its next rarity, training with
/// exp books, evolution, limit break, the skill and SP-skill level-ups, and gold bought with coins when it is short.</summary>
public class RemodelTests
{
	const string ITEMS_SHORT = "ShortnessItemDlg/Message: 素材が足りません。";
	const string COINS_SHORT = "ShortnessCoinDlg/Message: 萌えコインが足りません。";

	/// <summary>
	/// The first unit of the card; with duplicates, as with the three Nagisa, it is the first one
	/// in the list.
	/// </summary>
	static Player.Unit Unit(Player p, uint cardId) { return p.Units.First(u => u.CardId == cardId); }

	/// <summary>From home to the remodel scene's menu, its data loaded.</summary>
	static void OpenRemodel(Game game)
	{
		// the menu does nothing while the home screen still calls the server
		Assert.True(game.RunUntil(() => (bool)Game.Call(game.Find("HomeData"), "IsFinish") && game.Idle));
		game.Tap("RemodelBtn/Button.onClick");
		// Taps on the menu are taken only once its data exists and it is in MENU_SELECT.
		Assert.True(game.RunUntil(() => game.Shows("Remodel(9)") && game.Find("RemodelData") != null
			&& Game.Call(game.Find("RemodelMain"), "GetRemodelState").ToString() == "MENU_SELECT"), game.Screen());
	}

	/// <summary>Opens a remodel menu (its button) and picks the unit from the unit list.</summary>
	static void Pick(Game game, string menu, ulong pcardId)
	{
		game.Tap(menu + "Btn/Button.onClick");
		game.Tap("CharSelectBtn/Button.onClick");
		Choose(game, pcardId);
	}

	/// <summary>Picks the unit from the open unit list.</summary>
	static void Choose(Game game, ulong pcardId)
	{
		TapIcon(game, pcardId);
		// The pick is done when the selected unit has this id and the change of character has
		// ended.
		Assert.True(game.RunUntil(() => game.Find("RemodelUnitMng") is object unit && Game.Member(unit, "m_selectUnit") is object picked
			&& (ulong)Game.Member(picked, "pcard_id") == pcardId && (bool)Game.Member(unit, "IsEndCharaChange"), 600), game.Screen());
		game.Frames(10);
	}

	/// <summary>The pcard ids of the units the open list shows.</summary>
	static ulong[] Listed(Game game)
	{
		game.Frames(10);
		return All(game, "UnitIcon").Select(i => (ulong)Game.Member(Game.Member(i, "m_unitData"), "pcard_id")).ToArray();
	}

	/// <summary>Taps the icon (its button) of the unit in the open unit list.</summary>
	static void TapIcon(Game game, ulong pcardId)
	{
		Assert.Contains(pcardId, Listed(game));
		object icon = All(game, "UnitIcon").First(i => (ulong)Game.Member(Game.Member(i, "m_unitData"), "pcard_id") == pcardId);
		// The icon button's UnityEvent is invoked directly.
		Game.Call(Game.Member(Game.Member(icon, "m_iconBtn"), "onClick"), "Invoke");
		game.Frames(10);
	}

	/// <summary>The active components of a game type.</summary>
	static IEnumerable<object> All(Game game, string typeName)
	{
		return game.FindAll(typeName);
	}

	/// <summary>Taps a button of an open dialog and waits for the server's answer to be shown.</summary>
	static void TapAndWait(Game game, string button)
	{
		game.Tap(button + "/Button.onClick");
		game.Frames(10);
		// The loading flag (named as it stands) clears when the server answers; 60 more frames let
		// the result dialog show.
		Assert.True(game.RunUntil(() => !(bool)Game.Member(game.Find("RemodelData"), "IsDataLoding")), game.Screen());
		game.Frames(60);
	}

	[Fact]
	public void TheHubPicksAUnitWithItsNextRarityAndTrainingWithExpBooksLevelsItUpForGold()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenRemodel(game);
		Pick(game, "UNIT_TRAINING", Unit(p, 1).PcardId);
		Assert.Contains("GoldText: 10000", game.Screen());
		Assert.Contains("UnitRare", server.CallLog);
		object nextRare = Game.Member(game.Find("RemodelUnitMng"), "m_selectUnitRare");
		// A unit of rarity 3 shows 4 as its next rarity.
		Assert.Equal((byte)4, Game.Member(nextRare, "rare"));
		// the small books, five of them: 500 exp for 50 gold, Lv.1 to Lv.5
		game.Tap("RemodelTrainingMng.ClickExpItemBtn", "2");
		game.Tap("ExpItem2/RemodelExpItemObj.ClickMaxBtn");
		game.Tap("RemodelTrainingMng.ClickTrainingBtn");
		game.Frames(2);
		Assert.Contains("ConfirmDlg/BeforeGoldDlgText: 10000", game.Screen());
		Assert.Contains("ConfirmDlg/AfterGoldDlgText: 9950", game.Screen());
		TapAndWait(game, "YesBtn");
		Assert.Equal(500UL, Unit(p, 1).Exp);
		Assert.Equal(9950u, p.Gold);
		Assert.Equal(0u, p.ItemCount(32));
		Assert.Contains("LevelUp/NameLv: レイカ", game.Screen());
		game.Tap("CloseBtn/Button.onClick");
		Assert.Contains("GoldText: 9950", game.Screen());
		// Lv.5 is reached at exactly 500, so 0 exp counts toward the next level.
		Assert.Contains("TrainingUI/ExpText: 0/250", game.Screen());

		// evolution needs medals the new player has none of; the gold bar leads to the shop
		game.Tap("RemodelMain.ClickReturnBtn");
		Pick(game, "UNIT_EVOLUTION", Unit(p, 1).PcardId);
		game.Tap("RemodelEvolutionMng.ClickEvoBtn");
		Assert.Contains(ITEMS_SHORT, game.Screen());
		// Refused, so the rarity stays 3.
		Assert.Equal((byte)3, Unit(p, 1).Rare);
		game.Tap("RemodelMain.ClickGold");
		Assert.True(game.RunUntil(() => game.Shows("Shop(12)")), game.Screen());
	}

	[Fact]
	public void EvolutionTakesTheMedalsBoughtInTheShopAndItsGoldAndGoldShortIsBoughtWithCoins()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player p = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		// three silver medals, the gold tab's fourth row, for 3000 gold each
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.ClickGold");
		Assert.True(game.RunUntil(() => game.Shows("Shop(12)") && game.Idle), game.Screen());
		game.Tap("ShopMain.ClickShopBtn");
		game.Tap("IAPButtonManager.ClickNormalGold");
		for (int i = 0; i < 3; i++)
		{
			game.Tap("ShopSlot(Clone)[4]/ShopSlot.ClickPurchaseBtn");
			game.Frames(5);
			game.Tap("IAPButtonManager.ClickPurchaseBtn");
			Assert.True(game.RunUntil(() => game.Shows("ShopCompleteDlg/ItemName: 限界突破の銀勲章")), game.Screen());
			game.Tap("PurchaseSubDlgShopComplete.ClickCloseBtn");
		}
		// 3 medals at 3000 each take 9000 of the 10000 gold.
		Assert.Equal((3u, 1000u), (p.ItemCount(35), p.Gold));
		game.Tap("ShopMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Shop(12)")), game.Screen());

		// ミサキ, the list's second
		ulong misaki = Unit(p, 2).PcardId;
		OpenRemodel(game);
		game.Tap("UNIT_EVOLUTIONBtn/Button.onClick");
		game.Tap("CharSelectBtn/Button.onClick");
		// The icons are tapped by place, so the list has to be filled first.
		Assert.True(game.RunUntil(() => game.Shows("UnitCountText: 3/")), game.Screen());
		game.Tap("UnitIcon(Clone)[2]/UnitIcon.IconClick");
		Assert.True(game.RunUntil(() => game.Find("RemodelUnitMng") is object unit && Game.Member(unit, "m_selectUnit") is object picked
			&& (ulong)Game.Member(picked, "pcard_id") == misaki && (bool)Game.Member(unit, "IsEndCharaChange"), 600), game.Screen());
		game.Frames(10);
		// 20000 gold needed, 1000 left: two packs of 10000 for 10 coins each
		game.Tap("RemodelEvolutionMng.ClickEvoBtn");
		game.Frames(2);
		// 20000 needed and 1000 held: 19000 short, which is two packs of 10000 at 10 coins each,
		// leaving 30 coins.
		Assert.Contains("GoldBuyDlg/GoldBuyText: 萌えコイン<color=#e4007f>20個</color>を使用してゴールドを<color=#e4007f>20000</color>購入しますか？", game.Screen());
		Assert.Contains("GoldBuyDlg/GoaldBuyNextTotalCoinText: 30", game.Screen());
		game.Tap("YesBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("GoldText: 21000") && !game.Shows("GoldBuyText")), game.Screen());
		Assert.Equal((21000u, 30u), (p.Gold, p.MoneyBonus));

		// the medals held and what is left of them after
		game.Tap("RemodelEvolutionMng.ClickEvoBtn");
		game.Frames(2);
		Assert.Contains("ConfirmationDlg/CautionText: 必要なアイテム・ゴールドを消費してユニットを進化させます。", game.Screen());
		Assert.Contains("BlueBackParent/Slot0/Have: 3", game.Screen());
		Assert.Contains("BlueBackParent/Slot0/After: 0", game.Screen());
		TapAndWait(game, "YesBtn");
		Assert.Equal((byte)3, Unit(p, 2).Rare);
		// 21000 less the 20000 the evolution costs, and all 3 medals.
		Assert.Equal((1000u, 0u), (p.Gold, p.ItemCount(35)));
		Assert.Equal(2u, p.Costumes.Single().CostumeId);
		// the result shows the stats before and after; the unit now has the next rarity's card, which evolves no further
		Assert.Contains("ResultDlg/DurableValuePlusTextResult: 400", game.Screen());
		Assert.Equal((byte)3, Game.Member(Game.Member(game.Find("RemodelUnitMng"), "m_selectUnit"), "rare"));
		game.Tap("CloseBtn/Button.onClick");
		game.Tap("CharSelectBtn/Button.onClick");
		// A unit at its next rarity is no longer listed for evolution.
		Assert.DoesNotContain(misaki, Listed(game));
	}

	/// <summary>Trains the unit with the big exp books, the most it takes up to its level cap.</summary>
	static void TrainToTheCap(Game game, ulong pcardId)
	{
		Pick(game, "UNIT_TRAINING", pcardId);
		// Row "0" is the big books.
		game.Tap("RemodelTrainingMng.ClickExpItemBtn", "0");
		game.Tap("ExpItem0/RemodelExpItemObj.ClickMaxBtn");
		game.Tap("RemodelTrainingMng.ClickTrainingBtn");
		TapAndWait(game, "YesBtn");
		game.Tap("CloseBtn/Button.onClick");
		game.Tap("RemodelMain.ClickReturnBtn");
	}

	[Fact]
	public void ALimitBreakRaisesTheCapOfAUnitAtItAndCoinsShortForTheGoldGiveTheirDialog()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player p = null;
		// the new player's gifts taken, forty big exp books among them; the gold of many quests, no coins, two medals
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			p.Gold = 68000;
			p.MoneyBonus = 0;
			p.Items[35] = 2;
		}, presents: true);
		OpenRemodel(game);
		// twenty books (and 4000 gold) each bring two units to Lv.40, the cap
		TrainToTheCap(game, Unit(p, 1).PcardId);
		TrainToTheCap(game, Unit(p, 2).PcardId);
		// Both units reach 39000 exp, the 40 books are gone, and 68000 less 2 × 4000 leaves 60000.
		Assert.Equal((39000UL, 39000UL, 0u, 60000u), (Unit(p, 1).Exp, Unit(p, 2).Exp, p.ItemCount(34), p.Gold));
		game.Tap("UNIT_LIMIT_BREAKBtn/Button.onClick");
		game.Tap("CharSelectBtn/Button.onClick");
		// Only the two units at their cap are listed.
		Assert.Equal(new[] { Unit(p, 1).PcardId, Unit(p, 2).PcardId }, Listed(game).OrderBy(id => id));
		Choose(game, Unit(p, 1).PcardId);
		game.Tap("RemodelLimitBreakMng.ClickLimitBreakBtn");
		game.Frames(2);
		// 60000 less the 50000 the first limit break costs; one of the two medals is used.
		Assert.Contains("ConfirmationDlg/AfterGoldDlgText: 10000", game.Screen());
		TapAndWait(game, "YesBtn");
		Assert.Equal((1UL, 10000u, 1u), (Unit(p, 1).LimitBreakLv, p.Gold, p.ItemCount(35)));
		Assert.Equal(1UL, Game.Member(Game.Member(game.Find("RemodelUnitMng"), "m_selectUnit"), "limit_break_lv"));
		game.Tap("CloseBtn/Button.onClick");

		// the next one needs 50000 gold, 40000 more: 40 coins, and the player has none
		game.Tap("RemodelMain.ClickReturnBtn");
		Pick(game, "UNIT_LIMIT_BREAK", Unit(p, 2).PcardId);
		game.Tap("RemodelLimitBreakMng.ClickLimitBreakBtn");
		// Yes on the offer to buy the missing gold, with no coins to pay.
		game.Tap("YesBtn/Button.onClick");
		game.Frames(10);
		Assert.Contains(COINS_SHORT, game.Screen());
		// Nothing changes on the server.
		Assert.Equal((0UL, 10000u), (Unit(p, 2).LimitBreakLv, p.Gold));
	}

	[Fact]
	public void SkillsLevelUpForItemsOrByFeedingAUnitAndItemsShortGiveTheirDialog()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player p = null;
		// the new player's gifts taken, three SSR ナギサ among them; 20 gold, a middle book
		using var game = StartUpTests.StartArranged(server, device, player =>
		{
			p = player;
			p.Gold = 20;
			p.Items[33] = 1;
		}, presents: true);
		// The three SSR Nagisa: card 6 at rarity 5.
		Player.Unit[] nagisa = p.Units.Where(u => u.CardId == 6 && u.Rare == 5).ToArray();
		OpenRemodel(game);
		// training with the five small books costs 50 gold, 30 more than the player has: a pack of gold is offered
		Pick(game, "UNIT_TRAINING", Unit(p, 1).PcardId);
		game.Tap("RemodelTrainingMng.ClickExpItemBtn", "2");
		game.Tap("ExpItem2/RemodelExpItemObj.ClickMaxBtn");
		game.Tap("RemodelTrainingMng.ClickTrainingBtn");
		// 50 gold needed and 20 held: 30 short, so one pack of 10000 for 10 coins is offered.
		Assert.Contains("GoldBuyText: 萌えコイン<color=#e4007f>10個</color>を使用してゴールドを<color=#e4007f>10000</color>購入しますか？", game.Screen());
		game.Tap("NoBtn/Button.onClick");
		game.Tap("RemodelMain.ClickReturnBtn");

		// Lv.1 to 2: two small books and a middle one
		Pick(game, "UNIT_SKILL", Unit(p, 1).PcardId);
		game.Tap("RemodelSkillMng.OpenConfirmationDlg");
		TapAndWait(game, "YesBtn");
		// Skill level 0 shows as Lv.1: it goes to 1 for 2 small books (5 to 3) and the middle one.
		Assert.Equal((1, 3u, 0u), ((int)Unit(p, 1).SkillLv0, p.ItemCount(32), p.ItemCount(33)));
		Assert.Contains("Dlg/DlgText: アクティブスキルがLv.1からLV.2に覚醒しました。", game.Screen());
		game.Tap("CloseBtn/Button.onClick");
		game.Tap("RemodelSkillMng.OpenConfirmationDlg");
		// A second level-up is refused, with the middle book gone.
		Assert.Contains(ITEMS_SHORT, game.Screen());
		Assert.Equal(1, (int)Unit(p, 1).SkillLv0);

		// the SP skill: fed a unit of the same card, then fed to another, whose own SP level the game warns of
		game.Tap("NoBtn/Button.onClick");
		game.Tap("RemodelMain.ClickReturnBtn");
		Pick(game, "UNIT_SKILL_SP", nagisa[0].PcardId);
		game.Tap("MaterialBtn/Button.onClick");
		TapIcon(game, nagisa[1].PcardId);
		game.Tap("RemodelSkillSPMng.OpenConfirmationDlg");
		// the material locked on the server meanwhile: refused, the SP level stays and the material is still listed
		nagisa[1].LockFlg = 1;
		TapAndWait(game, "YesBtn");
		// The client's copy of the unit keeps SP level 0.
		Assert.Equal(0, (int)(ushort)Game.Member(Game.Member(game.Find("RemodelUnitMng"), "m_selectUnit"), "skill_lv_sp"));
		game.Tap("CloseBtn/Button.onClick");
		// The material is picked again after the refusal.
		nagisa[1].LockFlg = 0;
		game.Tap("MaterialBtn/Button.onClick");
		TapIcon(game, nagisa[1].PcardId);
		game.Tap("RemodelSkillSPMng.OpenConfirmationDlg");
		TapAndWait(game, "YesBtn");
		Assert.Equal(1, (int)nagisa[0].SkillLvSp);
		Assert.Contains("Dlg/DlgText: 必殺技がLv.1からLV.2に覚醒しました。", game.Screen());
		game.Tap("CloseBtn/Button.onClick");
		game.Tap("RemodelMain.ClickReturnBtn");
		Pick(game, "UNIT_SKILL_SP", nagisa[2].PcardId);
		game.Tap("MaterialBtn/Button.onClick");
		TapIcon(game, nagisa[0].PcardId);
		game.Tap("RemodelSkillSPMng.OpenConfirmationDlg");
		// Feeding a unit that has an SP level of its own first opens the warning; the Yes there
		// sends the feed.
		game.Tap("YesBtn/Button.onClick");
		game.Frames(2);
		Assert.True((bool)Game.Member(Game.Member(game.Find("RemodelSkillSPMng"), "m_materialLvConfirmationDlg"), "activeSelf"));
		TapAndWait(game, "YesBtn");
		// The SP level goes from 0 to 2: a material at level 1 adds one more than a material at
		// level 0 did.
		Assert.Equal(2, (int)nagisa[2].SkillLvSp);
		// The fed unit is gone from the player's units.
		Assert.DoesNotContain(nagisa[0], p.Units);
		Assert.Contains("Dlg/DlgText: 必殺技がLv.1からLV.3に覚醒しました。", game.Screen());
	}
}
