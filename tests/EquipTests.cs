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
		game.Frames(300);
		game.Tap("EquipItemBtn/MenuSceneBtn.SceneChange");
		Assert.True(game.RunUntil(() => game.Shows("EquipItem(16)") && game.Shows("MenuUI/ListBtn/Text: 所持一覧")), game.Screen());
		game.Frames(10);
	}

	/// <summary>The core icons on screen that show the core of that kind (equips.json item_id).</summary>
	static object[] Cores(Game game, ushort itemId)
	{
		return FormationTests.All(game, "EquipListIcon").Where(i => Game.Member(i, "m_equipItemData") != null
			&& (ushort)Game.Member(Game.Member(i, "m_equipItemData"), "item_id") == itemId).ToArray();
	}

	/// <summary>The player's tap on an icon: its button's click.</summary>
	static void TapIcon(Game game, object icon)
	{
		Game.Call(Game.Member(Game.Member(icon, "m_iconBtn"), "onClick"), "Invoke");
		game.Frames(10);
	}

	static ulong Pitem(Player p, ushort itemId) { return p.Equips.First(e => e.ItemId == itemId).PitemId; }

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

		// the list: the three cores, sorted by rarity, filtered to the attack cores, in the other order; no element yet
		game.Tap("EquipMain.ClickListBtn");
		game.Frames(10);
		Assert.Contains("DlgObj/NumText: 3", game.Screen());
		game.Tap("EquipListDlg.ClickSortBtn");
		game.Frames(5);
		game.Tap("EquipSortManager.ClickEquipRareSortBtn");
		game.Tap("EquipSortManager.ClickSortUpdate");
		game.Frames(5);
		Assert.Contains("SortText: ソート/レアリティ", game.Screen());
		game.Tap("EquipListDlg.ClickNarrowBtn");
		game.Frames(5);
		game.Tap("EquipFilterManager.ClickEquipKindAtkBtn");
		game.Tap("EquipFilterManager.ClickFilterUpdate");
		game.Frames(5);
		Assert.Contains("DlgObj/NumText: 1", game.Screen());
		Assert.Single(Cores(game, 1));
		game.Tap("EquipListDlg.SetSortOrder");
		game.Frames(5);
		Assert.True((bool)game.Static("EquipSortFilterManager.s_isAscendingOrder"));
		game.Tap("EquipListDlg.ClickElementTabBtn");
		game.Frames(5);
		Assert.Contains("DlgObj/NumText: 0", game.Screen());
		game.Tap("EquipListDlg.ClickEquipTabBtn");
		game.Frames(5);

		// the detail of the attack core: its name and main status; the lock
		TapIcon(game, Cores(game, 1)[0]);
		Assert.Contains("DlgObj/ItemName: 20mm機銃", game.Screen());
		Assert.Contains("MainStatus/Value/Text: 20%", game.Screen());
		game.Tap("EquipInfoDlg.ClickLockIcon");
		Assert.True(game.RunUntil(() => game.Shows("Message: ロックしました。")), game.Screen());
		Assert.Equal(1, player.Equips.First(e => e.ItemId == 1).LockFlg);
		game.Tap("EquipInfoDlg.CloseDlg");
		game.Tap("EquipListDlg.ClickReturnBtn");
		game.Frames(10);
		Assert.DoesNotContain("NumText", game.Screen());

		// analysis without an element
		game.Tap("EquipMain.ClickAnalyzeBtn");
		Assert.True(game.RunUntil(() => server.CallLog.Contains("GetAnalyzeData")));
		game.Frames(10);
		game.Tap("AnalyzeSlot1/EquipAnalyzeSlot.ClickActBtn");
		Assert.True(game.RunUntil(() => game.Shows("Message: 鑑定できるエレメントがありません")), game.Screen());
		game.Tap("EquipMain.ClickReturnBtn");
		game.Frames(10);
		game.Tap("EquipMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("EquipItem(16)")), game.Screen());
	}
}
