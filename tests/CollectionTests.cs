using System;
using System.Linq;
using Xunit;

/// <summary>The collection scene: the item box, soul steel, group sets, album and photos, memories and story replays, the
/// picture book, the commander's history and the settings.</summary>
public class CollectionTests
{
	const string ITEM_USED = "アイテムを使用しました。";
	// the item's dialog, open until the use is answered
	const string DETAIL = "ItemDetailCanUse/";

	/// <summary>Goes home with a new account, lets the test arrange the server's player, and opens the collection from the menu.</summary>
	static Player OpenCollection(GameServer server, Game game, Action<Player> arrange = null)
	{
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		// Runs before the collection is entered, so the data the scene loads sees the changes.
		arrange?.Invoke(player);
		EnterCollection(game);
		return player;
	}

	static void EnterCollection(Game game)
	{
		game.Tap("CollectionBtn/MenuSceneBtn.SceneChange");
		Assert.True(game.RunUntil(() => game.Shows("Collection(11)") && !game.Shows("Home(4)")), game.Screen());
		game.Frames(120);
	}

	/// <summary>A player with these items (id, number), which the game reads at the log-in: the account is made on a first start,
	/// the items given, and the collection opened on the next start.</summary>
	static Game StartWithItems(GameServer server, Device device, out Player player, params (int, uint)[] items)
	{
		Player arranged = null;
		Game game = StartUpTests.StartArranged(server, device, p =>
		{
			arranged = p;
			// The counts set here replace any the account had.
			foreach (var (id, num) in items) p.Items[id] = num;
		});
		player = arranged;
		return game;
	}

	/// <summary>The slots of a list: the active copies of a script.</summary>
	static object[] Slots(Game game, string type)
	{
		// Only instantiated copies count as slots; the list's template is not one.
		return game.FindAll(type).Where(s => ((string)Game.Member(s, "name")).EndsWith("(Clone)")).ToArray();
	}

	/// <summary>The slot whose member ("field" or "field.field") has the value.</summary>
	static object Slot(Game game, string type, string member, object value)
	{
		// Equals needs the same boxed type: a ushort 42 matches an item id of 42, an int 42 would
		// not.
		return Slots(game, type).First(s => member.Split('.').Aggregate(s, Game.Member).Equals(value));
	}

	/// <summary>Whether the button on the slot's object takes taps.</summary>
	static bool Interactable(object slot)
	{
		// The Button type comes from the base type's assembly, where the engine's types are.
		Type button = slot.GetType().BaseType.Assembly.GetType("UnityEngine.UI.Button");
		object component = slot.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(slot, new object[] { button });
		return (bool)Game.Member(component, "interactable");
	}

	/// <summary>Opens the item box's row at that place (counted from 1), then taps the use button of the dialog it opens.</summary>
	static void UseItem(Game game, int place, string item)
	{
		OpenItem(game, place, item);
		game.Tap("ItemDetailCanUse/CollectionItemSlot.UseConfirmUseClick");
	}

	/// <summary>Taps the detail button of the item box's row at that place: its dialog names the item.</summary>
	static void OpenItem(Game game, int place, string item)
	{
		// Rows are counted from 1 in this path.
		game.Tap("ItemSlot(Clone)[" + place + "]/CollectionItemSlot.ClickItemDetailBtn");
		game.Frames(2);
		Assert.True(game.Shows(DETAIL + "Name: " + item), game.Screen());
	}

	[Fact]
	public void TheItemBoxUsesTicketsAndRefusesAFullTankFullSortiesAndASecondExpTicket()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player;
		using var game = StartWithItems(server, device, out player, (42, 2), (66, 1));
		// Below the maximum, so the exercises ticket can fill the sorties exactly once.
		player.Stamina = 2;
		// the new player's gifts: the exp tickets and a costume among them
		StartUpTests.ReceivePresents(game);
		EnterCollection(game);
		Assert.Contains("GetCollectionData", server.CallLog);
		game.Tap("CollectionMain.ClickItemBtn");
		game.Frames(10);
		Assert.Contains("Name: 経験値2倍チケット", game.Screen());
		Assert.DoesNotContain("Name: コアキューブの魂鋼", game.Screen());

		// the exp ticket runs; the other one is refused while it does
		UseItem(game, 9, "経験値2倍チケット");
		Assert.True(game.RunUntil(() => game.Shows(ITEM_USED)), game.Screen());
		Assert.Equal(64, player.TicketInUse);
		OpenItem(game, 9, "経験値3倍チケット");
		Assert.Contains("「経験値２倍チケット」使用中。", game.Screen());
		// The harness refuses a tap on the yes button while the other ticket runs.
		Assert.ThrowsAny<Exception>(() => game.Tap("YesBtn/Button.onClick"));
		game.Tap("ItemDetailCanUse/CollectionItemSlot.UseConfirmDlgCloseClick");

		// one more unit-box level; the exercises ticket fills the sorties once, then the full sorties refuse it
		UseItem(game, 4, "格納庫拡張チケット");
		Assert.True(game.RunUntil(() => player.UnitBoxLv == 1 && !game.Shows(DETAIL)), game.Screen());
		Assert.Equal(0u, player.ItemCount(66));
		UseItem(game, 3, "演習チケット");
		Assert.True(game.RunUntil(() => player.Stamina == GameServer.EXERCISES_STAMINA_MAX && !game.Shows(DETAIL)), game.Screen());
		UseItem(game, 3, "演習チケット");
		Assert.True(game.RunUntil(() => game.Shows("対人戦回数が最大のため使用できません")), game.Screen());
		// Of the two tickets only one was used; the refused use took nothing.
		Assert.Equal(1u, player.ItemCount(42));

		// the tank is full from the start
		game.Tap("ItemDetailCanUse/CollectionItemSlot.UseConfirmDlgCloseClick");
		UseItem(game, 4, "補給缶(小)");
		Assert.True(game.RunUntil(() => game.Shows("オイルは満タンです")), game.Screen());
		// The refused use leaves the count as it was.
		Assert.Equal(3u, player.ItemCount(67));

		game.Tap("CollectionItemListMng.ClickCostumeBtn");
		game.Frames(2);
		Assert.True(game.Shows("Name: レイカ(水着)"), game.Screen());

		// a gacha ticket leads to the gacha
		game.Tap("CollectionItemListMng.ClickExpendableBtn");
		game.Frames(2);
		UseItem(game, 1, "ガチャチケット");
		Assert.True(game.RunUntil(() => game.Shows("Gacha(5)")), game.Screen());
		Assert.Equal(4, (int)game.Static("GlobalData.m_GachePageIndex"));
		Assert.Equal(4u, player.ItemCount(1));

		// 1-1 won while the x2 exp ticket runs: twice its 30 exp
		game.Tap("MenuMain.MenuOpen");
		game.Tap("QuestBtn/MenuSceneBtn.SceneChange");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && game.Find("QuestCountrySlot") != null), game.Screen());
		QuestTests.OpenMap(game, 1, "1-1 上陸阻止");
		game.Tap("QuestMapDataDlg.ClickCheckBtn");
		game.Frames(2);
		game.Tap("QuestStartMng.QuestStart", "false");
		QuestTests.WinInAuto(game);
		Assert.Equal(1u, player.Maps[1].ClearCount);
		// The x2 ticket doubles the map's 30 exp: 60.
		Assert.Equal(60ul, player.Exp);
	}

	/// <summary>An item the server refuses to use stays in the box: the sorties came back full after the box was read.</summary>
	[Fact]
	public void AnItemTheServerRefusesStaysInTheBox()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		Player player;
		using var game = StartWithItems(server, device, out player, (42, 2));
		player.Stamina = 2;
		EnterCollection(game);
		game.Tap("CollectionMain.ClickItemBtn");
		game.Frames(10);
		// Set after the box was read: the game still offers the ticket, and the server refuses it.
		player.Stamina = GameServer.EXERCISES_STAMINA_MAX;
		UseItem(game, 3, "演習チケット");
		Assert.True(game.RunUntil(() => server.CallLog.Contains("ItemUse") && game.Idle), game.Screen());
		// Extra frames give a late success message time to show before checking that it did not.
		game.Frames(30);
		Assert.DoesNotContain(ITEM_USED, game.Screen());
		Assert.Equal("2", Game.Member(Game.Member(Slot(game, "CollectionItemSlot", "m_item_id", (ushort)42), "m_itemNumText"), "text"));
		Assert.Equal(2u, player.ItemCount(42));
	}

	[Fact]
	public void SoulSteelMakesAnItemAndAUnitFromTenFragmentsAndRefusesFewer()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(StartUpTests.CreateAccountAndGoHome(game, "Hero"));
		// the new player's gifts: five fragments of カエデ, ten of ナギサ and ten of the core cube among them
		StartUpTests.ReceivePresents(game);
		EnterCollection(game);
		game.Tap("CollectionMain.ClickSoulSteelBtn");
		game.Frames(10);

		// the material fragments make a core cube
		game.Tap("CollectionSoulSteelSlot.IconClick");
		game.Frames(2);
		Assert.Contains("ItemNameText: コアキューブの魂鋼", game.Screen());
		game.Tap("SoulSteelSynthesis.Synthesize");
		Assert.True(game.RunUntil(() => game.Shows("ItemObject/ItemNameText: コアキューブ")), game.Screen());
		// All of the material fragments go into the one core cube.
		Assert.Equal(0u, player.ItemCount(111));
		Assert.Equal(1u, player.ItemCount(6));
		game.Tap("SoulSteelSynthesizedDlg.Close");

		// the unit fragments by rarity: five of カエデ are too few, ten of ナギサ make her
		game.Tap("CollectionSoulSteelMng.ClickUnitBtn");
		game.Tap("CollectionSoulSteelMng.SelectRarity", "3");
		game.Frames(2);
		game.Tap("CollectionSoulSteelSlot.IconClick");
		Assert.True(game.RunUntil(() => game.Shows("魂鋼が不足しています")), game.Screen());
		Assert.False(game.Shows("SoulSteelSynthesis"), game.Screen());
		game.Tap("CollectionSoulSteelMng.SelectRarity", "4");
		game.Frames(2);
		game.Tap("CollectionSoulSteelSlot.IconClick");
		Assert.Contains("TopUnit/UnitNameText: ナギサの魂鋼", game.Screen());
		Assert.DoesNotContain("ItemNameText", game.Screen());
		game.Tap("SoulSteelSynthesis.Synthesize");
		Assert.True(game.RunUntil(() => game.Shows("UnitObject/UnitNameText: ナギサ")), game.Screen());
		// The ten fragments of the one are used up; the five of the other stay.
		Assert.Equal(0u, player.ItemCount(102));
		Assert.Equal(5u, player.ItemCount(101));
		Assert.Contains(player.Units, u => u.CardId == 6 && u.Rare == 4);
		// Exactly one synthesis request: the refused one sent none.
		Assert.Single(server.CallLog, "HandleUnitSynthesis");
	}

	[Fact]
	public void AnEquipTicketLeadsToTheEquipment()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = StartWithItems(server, device, out _, (7, 1));
		EnterCollection(game);
		game.Tap("CollectionMain.ClickItemBtn");
		game.Frames(10);
		UseItem(game, 3, "高速解析チケット");
		Assert.True(game.RunUntil(() => game.Shows("EquipItem(16)")), game.Screen());
	}

	[Fact]
	public void ACompletedGroupSetGivesItsRewardOnceAndTheAlbumShowsTheClearedMaps()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = OpenCollection(server, game, p =>
		{
			foreach (ulong map in new ulong[] { 1, 2, 3 }) p.Maps[map] = new Player.MapRecord { ClearCount = 1 };
		});
		game.Tap("CollectionMain.ClickGroupBtn");
		game.Frames(10);
		Assert.Contains("GroupCountText: 1 / 2", game.Screen());
		object[] before = Slots(game, "CollectionGroupSlot");
		game.Tap("CollectionGroupSlot.ClickRewardBtn");
		// once answered, the slots are made again from the kept data: the reward is not offered twice
		Assert.True(game.RunUntil(() => !Slots(game, "CollectionGroupSlot").Intersect(before).Any()), game.Screen());
		Assert.Contains(1, player.GroupRewards);
		Assert.Contains(player.Presents, p => p.Type == 4 && p.Id == 5 && p.Num == 2);
		Assert.Contains(4, player.Degrees);
		Assert.Equal(2, Slots(game, "CollectionGroupSlot").Length);
		// Neither button takes taps: the reward is taken, and the other set is not complete.
		Assert.All(Slots(game, "CollectionGroupSlot"), slot => Assert.False((bool)Game.Member(Game.Member(slot, "m_rewardBtn"), "interactable")));
		game.Tap("CollectionMain.ClickReturnBtn");

		// album 1 (maps 1-3) of the three is complete: all 33%, normal 1 of 2, hard none
		game.Tap("CollectionMain.ClickAlbumBtn");
		// One album of three is 33%; one of the two normal ones is 50%.
		Assert.True(game.RunUntil(() => game.Shows("AllBtn/text: 33")), game.Screen());
		Assert.Contains("NormalBtn/text: 50", game.Screen());
		Assert.Contains("HardBtn/text: 0", game.Screen());
		game.Tap("CollectionAlbumListSlot.OnClickThumbnail");
		Assert.True(game.RunUntil(() => game.Shows("AlbumView/Detail: 獲得経験値+5%")), game.Screen());
		// a tap on the large view closes it
		game.Tap("AlbumView/Button.onClick");
		Assert.DoesNotContain("AlbumView/", game.Screen());

		// the photos of a company
		game.Tap("CollectionPhotoCompanyBtn.OnClick");
		game.Frames(2);
		Assert.Contains("PhotoObj(Clone)/ObjText1: 獲得ゴールド+5%", game.Screen());
	}

	[Fact]
	public void TheMemoriesOfTheUnitsOwnedOpenAndAStoryReplayPlaysInTheAdvPlayer()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		OpenCollection(server, game);
		game.Tap("CollectionMain.ClickReminiscenceBtn");
		game.Tap("CollectionReminiscenceMng.SelectReminiscenceType", "CHARACTER");
		game.Frames(2);
		Assert.Contains("ReminiscenceGroupSlot(Clone)/GroupName: レイカ", game.Screen());
		Assert.Contains("ReminiscenceGroupSlot(Clone)/GroupName: カエデ", game.Screen());
		Assert.DoesNotContain("東部戦線", game.Screen());

		// カエデ is not owned: her memory stays closed; レイカ's memories open and read
		game.Tap("ReminiscenceGroupSlot(Clone)[2]/CollectionReminiscenceGroupSlot.OnClick");
		game.Frames(2);
		// Her group holds a single memory, and it does not take taps.
		Assert.False(Interactable(Slots(game, "CollectionReminiscenceScenarioSlot").Single()));
		game.Tap("CollectionMain.ClickReturnBtn");
		game.Tap("ReminiscenceGroupSlot(Clone)[1]/CollectionReminiscenceGroupSlot.OnClick");
		game.Frames(2);
		Assert.Contains("ScenarioName: レイカの決意", game.Screen());
		game.Tap("CollectionReminiscenceScenarioSlot.OnClick");
		// the memories that the server answers are kept
		Assert.True(game.RunUntil(() => Game.Member(Game.Member(game.Find("CollectionData"), "m_collectionDataGroup"), "ScenarioView") != null), game.Screen());
		Assert.Contains("GetReminiscenceData", server.CallLog);

		// the replay list: the chapter after map 3 is closed; the first one plays its story
		game.Tap("CollectionMain.ClickReturnBtn");
		game.Tap("CollectionMain.ClickReturnBtn");
		game.Tap("CollectionMain.ClickReturnBtn");
		// The three returns lead back from the memories to the collection's menu.
		game.Tap("CollectionMain.ClickScenarioViewBtn");
		Assert.True(game.RunUntil(() => game.Shows("ScenarioName: 東部戦線 防衛線の後で")), game.Screen());
		// The map id is compared as a uint, the type the slot holds.
		Assert.False(Interactable(Slot(game, "CollectionScenarioChapterListSlot", "map_id", 3u)));
		Assert.True(Interactable(Slot(game, "CollectionScenarioChapterListSlot", "scenario_name", "company_01")));
		game.Tap("CollectionScenarioChapterListSlot.OnClick");
		Assert.True(game.RunUntil(() => game.Shows("ADV(3)")), game.Screen());
		Assert.Equal("company_01", Game.Member(game.Find("ScriptManager"), "m_labelName"));
		Assert.True(game.RunUntil(() => game.Shows("Talk: 司令官、防衛線の死守を命じられました")), game.Screen());
	}

	/// <summary>Opens the picture book's sort or filter dialog, taps the button, and closes it.</summary>
	static void SortOrFilter(Game game, string button)
	{
		// The argument picks the dialog: "true" for sort buttons, "false" for filter buttons.
		game.Tap("CollectionPictureBookMng.OpenUnitListSortFilterDlg", button.EndsWith("SortBtn") ? "true" : "false");
		game.Tap(button + ".OnClick");
		game.Tap("CollectionPictureBookMng.CloseUnitListSortFilterDlg");
		game.Frames(2);
	}

	[Fact]
	public void ThePictureBookCountsTheUnitsOwnedSortsFiltersAndOpensAUnit()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		OpenCollection(server, game);
		game.Tap("CollectionMain.ClickPictureBookBtn");
		game.Frames(2);
		Assert.Contains("NumDisplay: 3/6", game.Screen());

		// by rarity, low to high, then high to low
		SortOrFilter(game, "RARITY/PictureBookUnitListSortBtn");
		string screen = game.Screen();
		Assert.Contains("SortText: ソート/レアリティ", screen);
		Assert.True(screen.IndexOf("CardName: アオイ") < screen.IndexOf("CardName: レイカ") && screen.IndexOf("CardName: レイカ") < screen.IndexOf("CardName: ナギサ"), screen);
		game.Tap("CollectionPictureBookMng.ChangeAscendingOrder");
		game.Frames(2);
		screen = game.Screen();
		Assert.True(screen.IndexOf("CardName: ナギサ") < screen.IndexOf("CardName: アオイ"), screen);

		// the tanks (レイカ), then the tanks of the sky: none
		SortOrFilter(game, "SENSYA/PictureBookUnitListFilterBtn");
		Assert.Contains("NumDisplay: 1/1", game.Screen());
		Assert.Single(Slots(game, "PictureBookUnitIcon"));
		SortOrFilter(game, "SKY/PictureBookUnitListFilterBtn");
		Assert.Contains("NumDisplay: 0/0", game.Screen());
		// A second tap clears the sky filter, so the unit icon shows again.
		SortOrFilter(game, "SKY/PictureBookUnitListFilterBtn");

		// the unit's dialog
		game.Tap("PictureBookUnitIcon.IconClick");
		object dlg = game.Find("CollectionPictureBookCharDlg");
		Assert.True(game.RunUntil(() => (bool)Game.Member(Game.Member(dlg, "m_dlgObj"), "activeSelf")), game.Screen());
		Assert.Equal(1u, Game.Member(Game.Member(Game.Member(dlg, "m_infomationData"), "unit"), "card_id"));
	}

	[Fact]
	public void TheSettingsRenameTheCommanderAndTheHistoryCopiesTheIdChangesTheDegreeAndShowsThePvpRecord()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = OpenCollection(server, game);
		// the first group set's reward, a degree; the collection opened again reads the degrees
		game.Tap("CollectionMain.ClickGroupBtn");
		game.Frames(10);
		game.Tap("CollectionGroupSlot.ClickRewardBtn");
		// Waits for the request to finish before leaving, so the degree is stored.
		Assert.True(game.RunUntil(() => player.Degrees.Contains(4) && game.Idle), game.Screen());
		game.Tap("CollectionMain.ClickReturnBtn");
		game.Tap("CollectionMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Collection(11)") && game.Idle), game.Screen());
		// Entering again makes the collection read the degrees anew, with the new one.
		EnterCollection(game);
		game.Tap("CollectionMain.ClickConfigBtn");
		game.Frames(2);
		Assert.Contains("UserId: " + player.Id, game.Screen());
		game.Tap("CollectionConfigMng.UserRename");
		game.Type("Admiral");
		Assert.True(game.RunUntil(() => player.Name == "Admiral"), game.Screen());
		Assert.Contains("UseName: Admiral", game.Screen());
		game.Tap("CollectionMain.ClickReturnBtn");

		game.Tap("CollectionMain.ClickMilitaryHistoryBtn");
		game.Frames(2);
		Assert.Contains("MilitaryHistory/UserName: Admiral", game.Screen());
		// the history renames the commander too; the comment stays
		game.Tap("MilitaryHistory.UserRename");
		game.Type("Marshal");
		Assert.True(game.RunUntil(() => player.Name == "Marshal" && game.Idle), game.Screen());
		Assert.Contains("MilitaryHistory/UserName: Marshal", game.Screen());
		// Renaming leaves the comment empty, as it was.
		Assert.Equal(string.Empty, player.AWord);
		game.Tap("MilitaryHistory.IDCopyClick");
		Assert.Equal(player.Id.ToString(), game.Static("UniClipboard.s_Text"));
		Assert.True(game.RunUntil(() => game.Shows("IDコピー完了")), game.Screen());

		// the degrees owned (2 of 4), the one held first; the second is taken
		game.Tap("MilitaryHistory.OnDegreePush", "true");
		game.Frames(2);
		Assert.Contains("DegreeWindow/TextNm: 2", game.Screen());
		Assert.Contains("DegreeWindow/TextMax: 4", game.Screen());
		// The second button is the degree from the group set, whose id is 4.
		game.Tap("BtnPrefab(Clone)[2]/CollectionDegreeBtn.OnPush");
		Assert.True(game.RunUntil(() => player.Degree == 4 && !game.Shows("DegreeWindow/TextNm")), game.Screen());

		game.Tap("MilitaryHistory.CompetitionRecordBtnClick");
		Assert.True(game.RunUntil(() => game.Shows("InterpersonalRecord(Clone)/WinRate: 0戦 0勝 (0%)")), game.Screen());
		Assert.Contains("InterpersonalRecord(Clone)/Emblem: 新兵", game.Screen());
		Assert.True((bool)Game.Member(game.Find("CollectionData"), "m_isLoadedEmblemSprite"));

		// back to the menu, then home
		game.Tap("CollectionMain.ClickReturnBtn");
		game.Tap("CollectionMain.ClickReturnBtn");
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && !game.Shows("Collection(11)")), game.Screen());
	}
}
