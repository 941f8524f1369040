using System.Collections;
using System.Linq;
using Xunit;

/// <summary>The gacha: its pages, pulls (single, daily, 10x box, again), the equipment gacha and the keep gacha.</summary>
public class GachaTests
{
	/// <summary>
	/// The same text is checked for being present and for being absent, so it is kept in one place.
	/// </summary>
	const string COIN_SHORTAGE = "萌えコインが不足しています。";

	/// <summary>From home, the menu's gacha button; waits for the first page.</summary>
	static void OpenGacha(Game game)
	{
		game.Tap("GachaBtn/MenuSceneBtn.SceneChange");
		Assert.True(game.RunUntil(() => game.Shows("Gacha(5)") && game.Find("GachaMng") != null
			&& !(bool)Game.Member(game.Find("GachaMng"), "m_isLoading")), game.Screen());
	}

	/// <summary>Skips the pull's animation and waits for the result grid; the unit icons it shows.</summary>
	static object[] SkipToResult(Game game)
	{
		// The skip button belongs to the animation object, so the tap has to wait until that
		// object exists.
		Assert.True(game.RunUntil(() => game.Find("GachaAnimMng") != null), game.Screen());
		game.Tap("GachaAnimMng.ClickSkipBtn");
		return SkipToResultGrid(game);
	}

	/// <summary>Waits for the result grid; the unit icons it shows.</summary>
	static object[] SkipToResultGrid(Game game)
	{
		Assert.True(game.RunUntil(() => game.Find("GachaResultMng") != null), game.Screen());
		object result = game.Find("GachaResultMng");
		System.Type icon = result.GetType().Assembly.GetType("UnitIcon");
		// The type comes from the game's assembly by name. With false, inactive icons are not
		// counted.
		var icons = (IEnumerable)result.GetType().GetMethod("GetComponentsInChildren", new[] { typeof(System.Type), typeof(bool) })
			.Invoke(result, new object[] { icon, false });
		return icons.Cast<object>().ToArray();
	}

	/// <summary>
	/// Only the equipment gacha uses this panel, so this tells only whether its animation is
	/// playing.
	/// </summary>
	internal static bool Animating(Game game) { return (bool)Game.Member(Game.Member(game.Find("GachaMng"), "m_equipGachaAnimPanel"), "activeSelf"); }

	static uint Card(object icon) { return (uint)Game.Member(Game.Member(icon, "m_unitData"), "card_id"); }

	/// <summary>
	/// The game's own unit count, kept apart from the server's.
	/// </summary>
	static int ClientUnitCount(Game game) { return ((ICollection)Game.Member(game.Find("GlobalData"), "m_unitData")).Count; }

	[Fact]
	public void APullTakesTheCoinsAndPutsTheUnitInTheBoxAndPullAgainRepeatsIt()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenGacha(game);
		// the first page's rates, and a banner for each page
		Assert.Contains("GachaSSRParText: 3.00%", game.Screen());
		Assert.Contains("GachaNParText: 30.00%", game.Screen());
		object menu = game.Find("GachaMenuMng");
		// One button for each of the six pages.
		Assert.Equal(6, (int)Game.Member(Game.Member(Game.Member(menu, "m_gachaSelectBtnParent"), "transform"), "childCount"));

		game.Tap("GachaMng.ClickNormalBtn");
		Assert.True(game.RunUntil(() => game.Shows("25個</color>使用して / 【萌えコインガチャ】から鋼の乙女を1体召集します。")), game.Screen());
		Assert.Contains("PostMoneyBonusText: <color=#FFFF00FF>25</color>", game.Screen());
		game.Tap("GachaDlg.ClickGachaBtn");
		object[] icons = SkipToResult(game);
		Assert.Single(icons);
		// The starting 50 coins minus 25 leave 25; the second pull leaves 0.
		Assert.Equal(25u, player.MoneyBonus);
		Assert.Equal(4, player.Units.Count);
		// The new unit comes after the three starting ones, at index 3.
		Assert.Equal(player.Units[3].CardId, Card(icons[0]));
		Assert.Equal(4, ClientUnitCount(game));

		// again: the same button, the dialog says so
		game.Tap("GachaMain.GachaAgain");
		Assert.True(game.RunUntil(() => game.Shows("もう1回")), game.Screen());
		game.Tap("GachaDlg.ClickGachaBtn");
		Assert.Single(SkipToResult(game));
		Assert.Equal(0u, player.MoneyBonus);
		Assert.Equal(5, player.Units.Count);

		// again with no coins left: nothing is sent and no shortage dialog opens
		game.Tap("GachaMain.GachaAgain");
		game.Frames(30);
		// Two pulls are logged; the third tap with 0 coins sends nothing.
		Assert.Equal(2, server.CallLog.Count(c => c == "SendGacha"));
		Assert.DoesNotContain(COIN_SHORTAGE, game.Screen());
		Assert.NotNull(game.Find("GachaMng"));

		// the lineup with its rates, and the history of the pulls
		game.Tap("GachaMng.OpenGachaInfoDlg");
		game.Frames(1);
		Assert.Contains("SSR</color> / ナギサ / ", game.Screen());
		Assert.Contains("3.00% / ", game.Screen());
		game.Tap("GachaMng.CloseGachaInfoDlg");
		game.Tap("GachaMng.OpenGachaLogDlg");
		game.Frames(1);
		Assert.Contains("GachaLogTitleText: 萌えコインガチャ履歴(過去100件)", game.Screen());
		string log = (string)Game.Member(Game.Member(game.Find("GachaMng"), "m_gachaLogText"), "text");
		// The log lists the newest pull first, so entry 1 comes before entry 0. The name is what
		// follows the last space of each line.
		Assert.Equal(new[] { player.GachaLog[1].Name, player.GachaLog[0].Name }, log.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
	}

	[Fact]
	public void ABoxPullsTenTheDailyPullIsFreeOnceADayAndShortCurrencyShowsTheShortageDialog()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		OpenGacha(game);
		// 50 coins do not pay for a box of the coin gacha (250)
		game.Tap("GachaMng.ClickBoxBtn");
		// 50 coins are short of the 250 a box costs.
		Assert.True(game.RunUntil(() => game.Shows(COIN_SHORTAGE)), game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		Assert.True(game.RunUntil(() => !game.Shows(COIN_SHORTAGE)), game.Screen());

		// the iron gacha: a box of ten for 1000 iron
		game.Tap("GachaMng.ClickRightAllow");
		game.Tap("GachaMng.ClickBoxBtn");
		Assert.True(game.RunUntil(() => game.Shows("1000</color>使用して / 【萌えポイントガチャ】から鋼の乙女を10体召集します。")), game.Screen());
		game.Tap("GachaDlg.ClickGachaBtn");
		Assert.Equal(10, SkipToResult(game).Length);
		// All 1000 iron is spent, so the point gacha's normal pull below is short too.
		Assert.Equal(0u, player.Iron);
		// Three starting units plus ten.
		Assert.Equal(13, player.Units.Count);

		// the daily pull: no dialog, no price, once a day
		game.Tap("GachaMain.ClickReturnBtn");
		game.Tap("GachaMng.ClickDairyBtn");
		Assert.Single(SkipToResult(game));
		Assert.Equal(14, player.Units.Count);
		game.Tap("GachaMain.ClickReturnBtn");
		game.Frames(1);
		Assert.False((bool)Game.Member(Game.Member(game.Find("GachaMng"), "m_dairyBtn"), "interactable"));
		game.Tap("GachaMng.ClickNormalBtn");
		Assert.True(game.RunUntil(() => game.Shows("萌えポイントが不足しています。")), game.Screen());
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		// the server refuses a second daily pull; the game says the gacha changed and goes home
		game.Tap("GachaMng.ClickDairyBtn");
		Assert.True(game.RunUntil(() => game.Shows("内容が更新されました")), game.Screen());
		Assert.Equal(14, player.Units.Count);
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)")), game.Screen());
	}

	[Fact]
	public void AfterTheDailyPullTheEquipmentGachasSSRTicketButtonStillPulls()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		// 5 bought coins for the coin gacha's daily pull, an SSR equipment ticket
		using var game = StartUpTests.StartArranged(server, device, p =>
		{
			// 5 coins pay for the coin gacha's daily pull. Item 41 is the SSR equipment ticket,
			// which the last check finds spent.
			p.Money = 5;
			p.Items[41] = 1;
		});
		OpenGacha(game);
		game.Tap("GachaMng.ClickDairyBtn");
		Assert.True(game.RunUntil(() => game.Shows("5個</color>使用して")), game.Screen());
		game.Tap("GachaDlg.ClickGachaBtn");
		Assert.Single(SkipToResult(game));
		game.Tap("GachaMain.ClickReturnBtn");
		game.Frames(1);
		Assert.False((bool)Game.Member(Game.Member(game.Find("GachaMng"), "m_dairyBtn"), "interactable"));
		// the equipment gacha (the last page): its SSR ticket's button is on again
		game.Tap("GachaMng.ClickLeftAllow");
		Assert.True((bool)Game.Member(Game.Member(game.Find("GachaMng"), "m_dairyBtn"), "interactable"));
		game.Tap("GachaMng.ClickDairyBtn");
		Assert.True(game.RunUntil(() => game.Shows("SSR装備ガチャチケットを使用して")), game.Screen());
	}

	[Fact]
	public void TheEquipmentGachaGivesAnOreAndTheKeepGachaIsViewedBoughtAndResetAndAFullBoxOpensTheBuyDialog()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player = null;
		// the new player's gifts taken, two SR equipment tickets among them; 200 bought coins, a unit-box ticket and 490 units,
		// read at the next start
		using var again = StartUpTests.StartArranged(server, device, p =>
		{
			player = p;
			// Item 66 is the unit-box ticket. The fill gives unique pcard ids from 9000000 up to
			// 490 units, so the ten kept units fill the box to 500.
			p.Items[66] = 1;
			p.Money = 200;
			while (p.Units.Count < 490) p.Units.Add(new Player.Unit { PcardId = 9000000 + (ulong)p.Units.Count, CardId = 4, Rare = 1 });
		}, presents: true);
		OpenGacha(again);

		// the equipment gacha (the last page): a ticket for an ore; the animation skipped, then played through
		again.Tap("GachaMng.ClickLeftAllow");
		again.Tap("GachaMng.ClickNormalBtn");
		Assert.True(again.RunUntil(() => again.Shows("SR装備ガチャチケットを使用して / 【装備ガチャ】を1回まわします。")), again.Screen());
		again.Tap("GachaDlg.ClickGachaBtn");
		Assert.True(again.RunUntil(() => Animating(again)), again.Screen());
		again.Tap("GachaMng.ClickSkipBtn");
		Assert.True(again.RunUntil(() => again.Shows("ElementNameText: ")), again.Screen());
		// Item 40 is the SR ticket: one of the two from the presents is left.
		Assert.Equal(1u, player.ItemCount(40));
		Player.GachaDraw ore = player.GachaLog.Last();
		Assert.Contains("ElementNameText: " + ore.Name, again.Screen());
		Assert.Equal(1u, player.ItemCount((int)ore.Id));
		Assert.Contains("PreTicketCount: 1", again.Screen());
		again.Tap("GachaMng.ClickElementRepetBtn");
		// The repeat spends the second SR ticket.
		Assert.True(again.RunUntil(() => player.ItemCount(40) == 0 && Animating(again)), again.Screen());
		again.Tap("GachaMng.ClickSkipBtn");
		Assert.True(again.RunUntil(() => again.Shows("ElementNameText: ")), again.Screen());
		Assert.Contains("PostTicketCount: <color=#aaaaaa>0</color>", again.Screen());
		Assert.False((bool)Game.Member(Game.Member(again.Find("GachaMng"), "m_elementRepetBtn"), "interactable"));
		again.Tap("GachaMng.CloseElementGachaResultDlg");
		// the SSR ticket's daily pull: an SSR ore; both SR tickets' pulls gave SR or better
		Assert.True(again.RunUntil(() => !Animating(again)), again.Screen());
		again.Tap("GachaMng.ClickDairyBtn");
		Assert.True(again.RunUntil(() => again.Shows("SSR装備ガチャチケットを使用して")), again.Screen());
		again.Tap("GachaDlg.ClickGachaBtn");
		Assert.True(again.RunUntil(() => player.ItemCount(41) == 0 && Animating(again)), again.Screen());
		again.Tap("GachaMng.ClickSkipBtn");
		Assert.True(again.RunUntil(() => again.Shows("ElementNameText: ")), again.Screen());
		Assert.Equal(3, player.GachaLog.Count);
		// The two SR ticket pulls give rare 4 or more, and the SSR ticket gives rare 5.
		Assert.True(player.GachaLog.Take(2).All(d => d.Rare >= 4) && player.GachaLog[2].Rare == 5, string.Join(" ", player.GachaLog.Select(d => d.Rare)));
		again.Tap("GachaMng.CloseElementGachaResultDlg");

		// the keep gacha (page 4): ten units kept, not yet given nor paid
		again.Tap("GachaMng.ClickLeftAllow");
		again.Tap("GachaMng.ClickLeftAllow");
		again.Tap("GachaMng.ClickKeepBtn");
		Assert.Equal(10, SkipToResult(again).Length);
		Assert.Equal(10, player.GachaKeeps[4].Units.Count);
		// Kept units are not in the box until bought.
		Assert.Equal(490, player.Units.Count);
		// bought with 150 bought coins: the units join the box
		again.Tap("GachaResultMng.ClickKeepEnterBtn");
		Assert.True(again.RunUntil(() => again.Shows("150個</color>使用して / この結果を購入しますか？")), again.Screen());
		again.Tap("GachaDlg.ClickGachaBtn");
		// 490 + 10 = 500, and 200 − 150 leaves 50 bought coins.
		Assert.True(again.RunUntil(() => player.Units.Count == 500 && again.Find("GachaResultMng") == null), again.Screen());
		Assert.Equal(50u, player.Money);
		Assert.Equal(500, ClientUnitCount(again));

		// reset for 30 coins, the free ones first; pulled again, the countdown runs and the kept result can be viewed
		again.Tap("GachaMng.ClickKeepResetBtn");
		// The 30 come from the free coins first: 150 free become 120, the 50 bought stay, 170 in
		// all.
		Assert.True(again.RunUntil(() => again.Shows("TotalCoinNext: 170")), again.Screen());
		again.Tap("KeepResetMoecoinDlg.ClickCoinBtn");
		Assert.True(again.RunUntil(() => !player.GachaKeeps.ContainsKey(4) && again.Find("KeepResetMoecoinDlg") == null), again.Screen());
		Assert.Equal(120u, player.MoneyBonus);
		again.Tap("GachaMng.ClickKeepBtn");
		SkipToResult(again);
		again.Tap("GachaResultMng.ClickKeepBtn");
		// The check depends on today's date, so the test takes a different path on the 15th.
		if (System.DateTime.Today.Day != 15)
		{
			Assert.True(again.RunUntil(() => again.Shows("KeepCheckBtn/Text: あと")), again.Screen());
			again.Tap("GachaMng.ClickKeepCheckBtn");
			Assert.Equal(10, SkipToResultGrid(again).Length);
			again.Tap("GachaMain.ClickReturnBtn");
		}
		else
		{
			// on the 15th the half month of a pull is over: the game resets it for nothing
			Assert.True(again.RunUntil(() => !player.GachaKeeps.ContainsKey(4)), again.Screen());
		}

		// the box is full: the unit-box ticket's dialog opens
		again.Tap("GachaMng.ClickRightAllow");
		again.Tap("GachaMng.ClickRightAllow");
		again.Tap("GachaMng.ClickRightAllow");
		again.Tap("GachaMng.ClickNormalBtn");
		Assert.True(again.RunUntil(() => again.Shows("ユニットの所持可能枠が不足しています。 / 所持枠チケットを消費して枠を増やしますか？")), again.Screen());
		// With 500 units the box is full, so no pull is made.
		Assert.Equal(500, player.Units.Count);
	}
}

