using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>The shop: its scene and menu, the item shop, the store's coin and pack pages behind the age check, restore, the
/// platinum exchange, BuyDlg and the currency labels.</summary>
public class ShopTests
{
	/// <summary>Goes from home to the shop through the status bar's gold and waits for its menu.</summary>
	static void OpenShop(Game game)
	{
		// Home has to run for a while before the status bar's gold is tapped.
		game.Frames(300);
		game.Tap("HomeMain.ClickGold");
		WaitForShop(game);
	}

	static void WaitForShop(Game game)
	{
		// Three things must all hold: the shop scene is loaded, the menu shows its item-shop
		// label, and ShopData reports IsFinish. The screen dump is the failure message.
		Assert.True(game.RunUntil(() => game.Shows("Shop(12)") && game.Shows("MenuUI/ShopBtn/Text: アイテムショップ")
			&& (bool)Game.Call(game.Find("ShopData"), "IsFinish")), game.Screen());
	}

	/// <summary>The active components of a game or engine type.</summary>
	static List<object> All(Game game, string typeName)
	{
		return game.FindAll(typeName);
	}

	/// <summary>A type of the game or of the engine stand-in, as this start loaded them.</summary>
	static Type Type(Game game, string name)
	{
		// The game assembly is found from ServerData. The engine's assembly is found by walking
		// ServerData's base types to the first one in UnityEngine, so ServerData must be active
		// and derive from an engine type. A game type wins over an engine type of the same name.
		Type code = game.Find("ServerData").GetType(), engine = code;
		while (engine.Namespace != "UnityEngine") engine = engine.BaseType;
		return code.Assembly.GetType(name) ?? engine.Assembly.GetType(name);
	}

	/// <summary>A static method of the game or the engine, called as another area's code or a test's own call would.</summary>
	static object CallStatic(Game game, string typeName, string method, params object[] args)
	{
		// Overloads are matched by name and argument count only, and the first match is used. With
		// no match, First throws.
		MethodInfo m = Type(game, typeName).GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
		try { return m.Invoke(null, args); }
		catch (TargetInvocationException e) { throw e.InnerException; }
	}

	static object Component(object component, Type type)
	{
		// The engine's GetComponent(Type) is reached by reflection, because engine types are only
		// known at run time here.
		return component.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(component, new object[] { type });
	}

	static object User(Game game) { return CallStatic(game, "GlobalData", "GetUserData"); }

	/// <summary>The shop slots on screen: their shop_id.</summary>
	static ulong[] Slots(Game game)
	{
		// Sorted so the assertion does not depend on the order of the slots on screen.
		return All(game, "ShopSlot").Select(s => (ulong)Game.Member(Game.Member(s, "m_itemData"), "shop_id")).OrderBy(id => id).ToArray();
	}

	/// <summary>The player's tap on the tab's row at that place (counted from 1).</summary>
	static void TapSlot(Game game, int place)
	{
		// The clone index counts from 1. The frames let the purchase dialog open.
		game.Tap("ShopSlot(Clone)[" + place + "]/ShopSlot.ClickPurchaseBtn");
		game.Frames(5);
	}

	[Fact]
	public void TheShopOpensFromHomeAndFromItsCurrencyLabelsAndReturnGoesHome()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		OpenShop(game);
		Assert.Contains("GetShopData", server.CallLog);
		Assert.Contains("LoadPurachina", server.CallLog);
		string screen = game.Screen();
		foreach (string button in new[] { "萌えコイン購入", "パック購入", "プラチナ交換", "戻る" }) Assert.Contains(button, screen);
		Assert.Contains("GoldText: 10000", screen);
		Assert.Contains("MoneyLabel: 50", screen);
		Assert.Contains("FastTicketText: 0", screen);

		// each label leads to the shop, here anew
		foreach (string label in new[] { "GoldLabel.OnGoldButtonClick", "FastTicketLabel.OnFastTicketButtonClick" })
		{
			server.CallLog.Clear();
			game.Tap(label);
			Assert.True(game.RunUntil(() => server.CallLog.Contains("GetShopData")), label);
			WaitForShop(game);
		}

		// the coins' breakdown: free, bought and all
		game.Tap("ShopMain.ClickShopBtn");
		// The tap passes its argument as text: "true" opens the breakdown and "false" closes it.
		game.Tap("IAPButtonManager.SetActive_Moecion_utiwakeWin", "true");
		screen = game.Screen();
		Assert.Contains("Moekoin_musyo: 50", screen);
		Assert.Contains("Moekoin_yusyo: 0", screen);
		Assert.Contains("Moekoin_gokei: 50", screen);
		game.Tap("IAPButtonManager.SetActive_Moecion_utiwakeWin", "false");
		Assert.DoesNotContain("Moekoin_gokei", game.Screen());

		game.Frames(5);
		game.Tap("ShopMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Shop(12)")), game.Screen());
		Assert.DoesNotContain("PurchaseDlg/CoinNum", game.Screen());

		// the equipment screen's gold
		game.Frames(300);
		game.Tap("EquipItemBtn/MenuSceneBtn.SceneChange");
		Assert.True(game.RunUntil(() => game.Shows("EquipItem(16)")), game.Screen());
		game.Frames(60);
		game.Tap("EquipGoldMng.ClickGoldBtn");
		WaitForShop(game);
	}

	[Fact]
	public void TheItemShopPagesItsTabsSellsForGoldAndCoinsAndAShortageShowsTheDialog()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenShop(game);
		game.Tap("ShopMain.ClickShopBtn");
		Assert.Equal(new ulong[] { 1, 2, 3, 4 }, Slots(game));	// the coin tab
		game.Tap("IAPButtonManager.ClickNormalGold");
		Assert.Equal(new ulong[] { 10, 11, 12, 13, 14 }, Slots(game));

		// five slots make three pages of two rows: right turns a page, left turns it back and stops at the first
		object content = Game.Member(game.Find("IAPButtonManager"), "m_shopSlotParent");
		Func<float> x = () => (float)Game.Member(Game.Member(Game.Member(content, "transform"), "position"), "x");
		float start = x();
		game.Tap("IAPButtonManager.Cursor_Right");
		Assert.Equal(start - 449, x());
		game.Tap("IAPButtonManager.Cursor_Left");
		game.Tap("IAPButtonManager.Cursor_Left");
		Assert.Equal(start, x());

		// gold: the price is taken and the item given
		TapSlot(game, 1);
		// Taking 10,000 down to 4,000 means the first row costs 6,000 gold.
		Assert.Contains("PreGold: 10,000", game.Screen());
		Assert.Contains("PostGold: 4,000", game.Screen());
		game.Tap("IAPButtonManager.ClickPurchaseBtn");
		Assert.True(game.RunUntil(() => game.Shows("ShopCompleteDlg/ItemName: 補給缶(満)")), game.Screen());
		Assert.Equal(4000u, player.Gold);
		Assert.Equal(1u, player.ItemCount(5));
		Assert.Contains("GoldText: 4000", game.Screen());
		game.Tap("PurchaseSubDlgShopComplete.ClickCloseBtn");

		// too little gold: the shortage dialog, and no purchase
		TapSlot(game, 1);
		Assert.Contains("ゴールドが不足しています。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		game.Frames(5);
		Assert.Single(server.CallLog, "SendItemPurchase");
		Assert.Equal(4000u, player.Gold);

		// coins: the free ones pay first
		game.Tap("IAPButtonManager.ClickNormalMoecoin");
		TapSlot(game, 1);
		Assert.Contains("萌えコイン30を消費してアイテムを購入します。", game.Screen());
		game.Tap("IAPButtonManager.ClickPurchaseBtn");
		Assert.True(game.RunUntil(() => game.Shows("ShopCompleteDlg/ItemName: 訓練教本(中)×5")), game.Screen());
		// The player started with 50 free coins and bought none, so 50 − 30 = 20. The server and
		// the client's user data must agree.
		Assert.Equal(20u, player.MoneyBonus);
		Assert.Equal(5u, player.ItemCount(33));
		Assert.Equal(20u, (uint)Game.Member(User(game), "money_bonus"));
		game.Tap("PurchaseSubDlgShopComplete.ClickCloseBtn");

		// the second row is sold for bought coins only: free ones do not count
		TapSlot(game, 2);
		Assert.Contains("萌えコイン（有償）が不足しています。", game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		game.Frames(5);
		// Still two purchases: the coin buy and the earlier gold buy. The refused one adds none.
		Assert.Equal(2, server.CallLog.Count(c => c == "SendItemPurchase"));
	}

	[Fact]
	public void StorePurchasesAskTheAgeFirstAndNeitherTheStoreNorTheServerLetsOneThrough()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenShop(game);
		game.Tap("ShopMain.ClickPurchaseBtn");
		game.Frames(5);
		Assert.Contains("ご購入の前に年齢を選択してください", game.Screen());
		Assert.DoesNotContain("GetProductList", server.CallLog);

		// under 16: at most 5,000 a month, so the 9,800 coins cannot be bought
		game.Tap("IAPButtonManager.ClickAgeBtnA");
		// The four IAP buttons appear only after the age is chosen. Until then no product list was
		// asked for.
		Assert.True(game.RunUntil(() => All(game, "UnityEngine.Purchasing.IAPButton").Count == 4), game.Screen());
		Assert.DoesNotContain("ご購入の前に年齢を選択してください", game.Screen());
		// Buttons are found by productId. A missing product makes First throw.
		Func<string, object> button = product => All(game, "UnityEngine.Purchasing.IAPButton").First(b => (string)Game.Member(b, "productId") == product);
		Func<string, bool> interactable = product => (bool)Game.Member(Component(button(product), Type(game, "UnityEngine.UI.Button")), "interactable");
		Assert.False(interactable("coin_9800"));
		Assert.Contains("3/CantCharge/Text: 今月の購入上限を超えます", game.Screen());
		Assert.True(interactable("coin_120"));
		Assert.Contains("0/NoChargeNum: ＋12個追加(無償)", game.Screen());

		// the store answers unpaid: nothing reaches the server and the buttons can be pressed again
		game.Tap("0/Button.onClick");
		game.Frames(10);
		Assert.DoesNotContain("PurchaseSuccess", server.CallLog);
		Assert.True(interactable("coin_120"));
		Assert.False(interactable("coin_9800"));

		// a purchase that the test completes goes to the server, which refuses the receipt: no coins, no completion
		CallStatic(game, "UnityEngine.Purchasing.IAPButton", "CompletePurchaseForTest", button("coin_120"), "receipt-1", "transaction-1");
		Assert.True(game.RunUntil(() => server.CallLog.Contains("PurchaseSuccess") && game.Idle), game.Screen());
		game.Frames(30);
		Assert.Equal(0u, player.Money);
		Assert.Equal(0u, (uint)Game.Member(User(game), "money"));
		// A refused receipt must not count towards the monthly limit either.
		Assert.Equal(0u, (uint)game.Static("GlobalData.m_ChargedThisMonth"));
		Assert.DoesNotContain("MoeCoinCompleteDlg/ItemName", game.Screen());

		// restore asks the store only on Apple's platforms; it gives back what it holds, which the server refuses again
		game.Tap("RestoreButton.RestoreButtonClicked");
		game.Frames(30);
		// On the default platform restore sent nothing, so the one PurchaseSuccess is still the
		// earlier one.
		Assert.Single(server.CallLog, "PurchaseSuccess");
		// This sets the platform for the rest of this game's run.
		Type(game, "UnityEngine.Application").GetProperty("platform").SetValue(null, Enum.Parse(Type(game, "UnityEngine.RuntimePlatform"), "IPhonePlayer"));
		game.Tap("RestoreButton.RestoreButtonClicked");
		Assert.True(game.RunUntil(() => server.CallLog.Count(c => c == "PurchaseSuccess") == 2), game.Screen());
		game.Frames(30);
		Assert.Equal(0u, player.Money);

		// the packs: the age is known now; the tabs show the normal or the limited ones
		game.Tap("IAPButtonManager.CloseDlg");
		game.Tap("ShopMain.ClickPackBtn");
		game.Frames(1);	// the page's former buttons go at the end of the frame
		Assert.True(game.RunUntil(() => All(game, "IAPButtonPrefabB").Count == 2), game.Screen());
		Assert.DoesNotContain("ご購入の前に年齢を選択してください", game.Screen());
		game.Tap("IAPButtonManager.ClickPackLimited");
		Assert.Equal(new[] { "pack_limited" }, All(game, "UnityEngine.Purchasing.IAPButton").Select(b => (string)Game.Member(b, "productId")).ToArray());
	}

	[Fact]
	public void PlatinumIsExchangedForItemsWhileItLasts()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// 12,345,678 gold is more than the label shows, so it reads 9999999+.
		using var game = StartUpTests.StartArranged(server, device, p => { player = p; p.Platinum = 25; p.Gold = 12345678; });
		OpenShop(game);
		Assert.Contains("GoldText: 9999999+", game.Screen());
		game.Tap("ShopMain.ClickPurachinaBtn");
		game.Frames(5);
		Assert.Contains("PurachinaPossession/Text: 25", game.Screen());
		Assert.Equal(2, All(game, "PurachinaSlot").Count);

		// The slot is picked by its cost. 25 − 20 leaves 5.
		Game.Call(All(game, "PurachinaSlot").First(s => (int)Game.Member(s, "m_CostPurachina") == 20), "ClickPurachinaSlotBtn");
		game.Frames(5);
		Assert.Contains("preCount: 25", game.Screen());
		Assert.Contains("postCount: 5", game.Screen());
		game.Tap("ExchangeBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("PurachinaDoneDlg/ItemName: SSRガチャチケット")), game.Screen());
		Assert.Equal(5, player.Platinum);
		Assert.Equal(1u, player.ItemCount(3));
		Assert.Contains("PurachinaPossession/Text: 5", game.Screen());
		game.Tap("IAPButtonManager.ClickPurachinaDoneClose");

		// 5 left: the 20 cannot be had
		Game.Call(All(game, "PurachinaSlot").First(s => (int)Game.Member(s, "m_CostPurachina") == 20), "ClickPurachinaSlotBtn");
		game.Frames(5);
		Assert.Contains("プラチナコインが不足しています。", game.Screen());
		// The shortage is decided on the client: still one exchange call.
		Assert.Single(server.CallLog, "PurachinaExchange");
	}

	[Fact]
	public void BuyDlgAddsUnitBoxSlotsWithATicketOrCoinsAndGivesBackTheWeekdayAttempts()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// One unit-box ticket (item 66) and 100 free coins.
		using var game = StartUpTests.StartArranged(server, device, p => { player = p; p.Items[66] = 1; p.MoneyBonus = 100; });
		game.Frames(300);

		// a ticket first
		CallStatic(game, "BuyDlg", "Show", (ushort)66, null, null);
		game.Frames(5);
		Assert.Contains("所持枠チケットを消費して枠を増やしますか？", game.Screen());
		game.Tap("ItemConfirmButton/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("アイテムを使用しました。")), game.Screen());
		Assert.Equal(1, player.UnitBoxLv);
		Assert.Equal(0u, player.ItemCount(66));
		// Level 1 gives 510 slots. Each level adds 10, so level 2 below gives 520.
		Assert.Equal(510, (int)CallStatic(game, "GlobalData", "GetUserUnitMax"));

		// then coins
		game.Frames(120);
		CallStatic(game, "BuyDlg", "Show", (ushort)66, null, null);
		Assert.True(game.RunUntil(() => game.Shows("萌えコイン<color=#e4007f>50個</color>を消費して枠を増やしますか？")), game.Screen());
		game.Tap("CoinConfirmButton/Button.onClick");
		Assert.True(game.RunUntil(() => player.UnitBoxLv == 2 && !(bool)CallStatic(game, "BuyDlg", "get_IsShowing")), game.Screen());
		// 100 − 50 = 50.
		Assert.Equal(50u, player.MoneyBonus);
		Assert.Equal(50u, (uint)Game.Member(User(game), "money_bonus"));
		Assert.Equal(520, (int)CallStatic(game, "GlobalData", "GetUserUnitMax"));

		// the weekday quests' attempts for coins
		CallStatic(game, "BuyDlg", "ShowCoin", CallStatic(game, "GlobalData", "GetDefaultItemData", (ushort)37), null, null);
		Assert.True(game.RunUntil(() => game.Shows("萌えコイン<color=#e4007f>20個</color>を使用して")), game.Screen());
		game.Tap("CoinConfirmButton/Button.onClick");
		// 50 − 20 = 30. The weekday attempt count goes back to 0 on both the server and the
		// client.
		Assert.True(game.RunUntil(() => player.MoneyBonus == 30 && !(bool)CallStatic(game, "BuyDlg", "get_IsShowing")), game.Screen());
		Assert.Equal((byte)0, player.DayOfTheWeekCount);
		Assert.Equal((byte)0, (byte)Game.Member(User(game), "DayOfTheWeekCount"));

		// too few coins for a slot: off to the shop
		CallStatic(game, "BuyDlg", "Show", (ushort)66, null, null);
		WaitForShop(game);
		Assert.Equal(2, player.UnitBoxLv);
		// Exactly one BuyUnitBoxLv over the test: the shortage sent none.
		Assert.Single(server.CallLog, "BuyUnitBoxLv");
	}
}
