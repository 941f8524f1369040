/*
 * Drives a started game through its menu bar, quit dialog and developer screens, and checks what
 * each one shows. Each test starts its own server, device and game, which its using declarations
 * dispose, and waits for the title or home screen before it acts. The helpers check whether a menu
 * panel is active, wait for the title to settle, open a scene by name and click an immediate-mode
 * GUI button. When expected text never appears, they fail with the current screen text. Some tests
 * set static game fields directly to reach states that no tap can produce.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The menu bar, the quit dialog and the developers' tools: the model viewers, the resource viewer, the FPS and memory
/// overlays and the title's script test and cache clearing.</summary>
public class MenuTests
{
	/// <summary>
	/// Reads the named panel of MenuMain and returns its activeSelf, so a panel counts as active
	/// even when its parent is hidden.
	/// </summary>
	static bool Active(Game game, string menuPanel)
	{
		return (bool)Game.Member(Game.Member(game.Find("MenuMain"), menuPanel), "activeSelf");
	}

	static void WaitForTitle(Game game)
	{
		// Waits until TitleMain reports it is created and the title text shows, then runs 120 more
		// frames before the caller acts.
		Assert.True(game.RunUntil(() => (bool)game.Static("TitleMain.m_IsCreated") && game.Shows("Title(1)")), game.Screen());
		game.Frames(120);
	}

	/// <summary>Opens a developers' scene as from the editor and waits for its immediate-mode GUI to show the text.</summary>
	static void OpenViewer(Game game, string scene, string shows)
	{
		game.Tap("SceneManager.SetScene", scene);
		Assert.True(game.RunUntil(() => game.Shows(shows)), game.Screen());
	}

	static void Click(Game game, string label, string shows)
	{
		// The button is found by its label, and the wait passes a limit of 300 to RunUntil, higher
		// than the helpers' default.
		game.Tap("UnityEngine.GUILayout.Click", label);
		Assert.True(game.RunUntil(() => game.Shows(shows), 300), game.Screen());
	}

	[Fact]
	public void TheMenuBarsButtonsChangeTheSceneAndDoNothingWhileTheServerIsCalled()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		// After going home, the home panel is active and the close panel is hidden; the quest
		// button starts from this state.
		Assert.True(Active(game, "m_homeMenuUI") && !Active(game, "m_closeMenuUI"));

		game.Tap("QuestBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Quest(8)") && Active(game, "m_closeMenuUI")), game.Screen());
		Assert.False(Active(game, "m_homeMenuUI"));
		// The last analytics event named MainMenu records where the menu sent the player, and its
		// Goto entry is QUEST for the quest button.
		var menuEvent = ((IList)game.Static("UnityEngine.Analytics.Analytics.Events")).Cast<object>().Last(e => (string)Game.Member(e, "name") == "MainMenu");
		Assert.Equal("QUEST", ((IDictionary)Game.Member(menuEvent, "data"))["Goto"]);

		game.Tap("MenuMain.MenuOpen");
		Assert.True(Active(game, "m_openMenuUI") && !Active(game, "m_closeMenuUI"));
		// while a server call is under way the menu does nothing
		var serverAccess = game.Find("MenuMain").GetType().Assembly.GetType("ServerData").GetField("ServerAccess");
		serverAccess.SetValue(null, true);
		game.Tap("GachaBtn/Button.onClick");
		game.Frames(120);
		// After 120 frames the quest screen still shows, so the gacha tap was ignored rather than
		// merely slow.
		Assert.True(game.Shows("Quest(8)") && !game.Shows("Gacha(5)"), game.Screen());
		serverAccess.SetValue(null, false);
		// Once the flag is cleared, the same tap goes through.
		game.Tap("GachaBtn/Button.onClick");
		Assert.True(game.RunUntil(() => game.Shows("Gacha(5)")), game.Screen());
		game.Tap("MenuMain.MenuClose");
		Assert.True(!Active(game, "m_openMenuUI") && Active(game, "m_closeMenuUI"));
	}

	[Fact]
	public void QuittingAsksFirstAndNoKeepsTheGameRunning()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		WaitForTitle(game);
		// the dialog is hidden and its buttons can't be tapped until the app is asked to quit
		Assert.ThrowsAny<System.Exception>(() => game.Tap("QuitYesBtn/Button.onClick"));

		// The quit request does not end the player loop; instead it enables the end dialog's image
		// and sets the first input block flag.
		game.Tap("UnityEngine.Application.Quit");
		game.Frames(2);
		Assert.False((bool)game.Static("UnityEngine.PlayerLoop.HasQuit"));
		Assert.True((bool)Game.Member(Game.Member(game.Find("EndDialogControl"), "m_dialogImage"), "enabled"));
		Assert.True(((bool[])game.Static("Input.s_isBlock"))[0]);

		game.Tap("QuitNoBtn/Button.onClick");
		game.Frames(2);
		Assert.False((bool)game.Static("UnityEngine.PlayerLoop.HasQuit"));
		Assert.False(((bool[])game.Static("Input.s_isBlock"))[0]);
		// After No, the dialog is hidden again, so a tap on Yes throws once more.
		Assert.ThrowsAny<System.Exception>(() => game.Tap("QuitYesBtn/Button.onClick"));

		// A second quit request reopens the dialog, and Yes then ends the player loop.
		game.Tap("UnityEngine.Application.Quit");
		game.Frames(2);
		game.Tap("QuitYesBtn/Button.onClick");
		game.Frames(2);
		Assert.True((bool)game.Static("UnityEngine.PlayerLoop.HasQuit"));
	}

	[Fact]
	public void TheModelViewersPageThroughTheServersUnitsAndFieldsAndLoadAnIdTypedIn()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		WaitForTitle(game);
		// The server has six models, and the label shows each model's id and its position among
		// them.
		OpenViewer(game, "MODEL_DEBUG", "Label: Model Id: 1 (1/6)");
		// Paging back from the first model wraps to the last, and paging forward from the last
		// wraps back to the first.
		Click(game, "<", "Label: Model Id: 6 (6/6)");
		Click(game, ">", "Label: Model Id: 1 (1/6)");
		game.Type("4");
		Click(game, "Load Model", "Label: Model Id: 4 (4/6)");
		// an id the server has no model for can't be loaded
		game.Type("9");
		game.Frames(2);
		Assert.Contains("Label: Load Model", game.Screen());
		Assert.DoesNotContain("Button: Load Model", game.Screen());

		OpenViewer(game, "TERRAIN_MODEL_DEBUG", "Label: Model Id: 1 (1/6)");
		// Terrain models have their own list, where the sixth of six has id 11, so ids need not
		// run from 1 to 6.
		Click(game, "<", "Label: Model Id: 11 (6/6)");
		// Once clicked, the camera button's label switches to the other camera.
		Click(game, "Show Victory Camera", "Button: Show Normal Camera");
	}

	[Fact]
	public void TheResourceViewerShowsABundlesImageAndTheOverlaysShowFpsAndMemory()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		WaitForTitle(game);
		OpenViewer(game, "MODEL_DEBUG", "MemoryText: ");
		object viewer = game.Find("TORBERO.TORBEROResourceViewer");
		object image = Game.Member(viewer, "m_image");
		// The viewer's sprite arrives later, not at once, so the test waits for it; its texture
		// must be 64 by 96.
		Assert.True(game.RunUntil(() => Game.Member(image, "sprite") != null, 300));
		object texture = Game.Member(Game.Member(image, "sprite"), "texture");
		Assert.Equal((64, 96), ((int)Game.Member(texture, "width"), (int)Game.Member(texture, "height")));

		// TestDmgCutSprite swaps in the sprite named 001_d0.
		game.Tap("TORBERO.TORBEROResourceViewer.TestDmgCutSprite");
		Assert.True(game.RunUntil(() => (string)Game.Member(Game.Member(image, "sprite"), "name") == "001_d0", 300));

		game.Tap("FpsDisplay.FPSOnBoard");
		Assert.Contains("FpsText: 60.00", game.Screen());
		string screen = game.Screen();
		// The memory figure is the text between "MemoryText: " and "MB". For example, "MemoryText:
		// 12.5MB" gives 12.5, which must exceed 1.
		int at = screen.IndexOf("MemoryText: ") + "MemoryText: ".Length;
		Assert.True(float.Parse(screen.Substring(at, screen.IndexOf("MB", at) - at)) > 1f, screen);
	}

	[Fact]
	public void TheTitlesScriptTestJumpsToALabelAndClearCashEmptiesTheBundleCacheOnlyWhenConfirmed()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		WaitForTitle(game);
		// The bundle cache lives under UnityCache in the device's data folder and holds entries
		// once the title has loaded.
		string cache = Path.Combine(device.Data, "UnityCache");
		Assert.NotEmpty(Directory.GetDirectories(cache));
		// ClearCash first shows a confirmation. Cancel leaves the cache in place, and Complete
		// deletes the whole folder.
		game.Tap("TitleMain.ClearCash");
		game.Frames(2);
		Assert.Contains("キャッシュを削除します。よろしいですか？", game.Screen());
		game.Tap("ConfirmationDlg.ClickCancelBtn");
		game.Frames(2);
		Assert.NotEmpty(Directory.GetDirectories(cache));
		game.Tap("TitleMain.ClearCash");
		game.Frames(2);
		game.Tap("ConfirmationDlg.ClickCompleteBtn");
		game.Frames(2);
		Assert.False(Directory.Exists(cache));

		// the field of the title's hidden debug panel, filled as in the editor: a label the main script lacks plays nothing
		object field = Game.Member(game.Find("TitleMain"), "m_testAdvStrField");
		// Setting the text through set_text fills the field the way typing in the editor would.
		Game.Call(field, "set_text", "nolabel");
		game.Tap("TitleMain.testAdv");
		game.Frames(300);
		Assert.DoesNotContain("ADV(3)", game.Screen());
		// With a label the script lacks, no ADV scene opens within 300 frames, and the loaded
		// script number stays 0.
		Assert.Equal(0, (int)game.Static("script.s_loadScriptNo"));
		// The label "test" exists in the main script, so the same tap now opens the ADV scene.
		Game.Call(field, "set_text", "test");
		game.Tap("TitleMain.testAdv");
		Assert.True(game.RunUntil(() => game.Shows("ADV(3)")), game.Screen());
	}
}
