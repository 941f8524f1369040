using System.Collections;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The start of the game: boot, the title's account jobs, log-in to home, maintenance and a lost server.</summary>
public class StartUpTests
{
	const string NAME_TAKEN = "既に登録されている名前です";
	const string BAD_NAME = "絵文字、特殊文字は使用できません。";

	/// <summary>
	/// Waits for two things at once: TitleMain's static m_IsCreated flag and a screen showing
	/// Title(1). It then lets 120 frames pass before the first tap. Two frames after the start
	/// button it returns, with the name dialog left open for EnterName or for a bare CreateAccount
	/// tap.
	/// </summary>
	internal static void OpenCreateDialog(Game game)
	{
		Assert.True(game.RunUntil(() => (bool)game.Static("TitleMain.m_IsCreated") && game.Shows("Title(1)")), game.Screen());
		game.Frames(120);
		game.Tap("TitleMain.PushTitleButton");
		game.Tap("TitleMain.ClickAgreeBtn");
		game.Tap("TitleMain.ClickStartBtn");
		game.Frames(2);
	}

	/// <summary>
	/// The name is typed before InputUserName is tapped, so the field's handler reads text that is
	/// already there. The transfer dialog's fields use the same type-then-tap order.
	/// </summary>
	internal static void EnterName(Game game, string name)
	{
		game.Type(name);
		game.Tap("UserCreateDlg.InputUserName");
		game.Tap("UserCreateDlg.CreateAccount");
	}

	/// <summary>Creates an account on a fresh start and goes home; the player id.</summary>
	internal static ulong CreateAccountAndGoHome(Game game, string name)
	{
		OpenCreateDialog(game);
		EnterName(game, name);
		return GoHome(game, name);
	}

	/// <summary>Waits for home, closing the transfer-code reminder on the way; the player id.</summary>
	internal static ulong GoHome(Game game, string name)
	{
		// Either screen can come first. The transfer-code reminder sits on the way to home, and it
		// is closed here only when it shows.
		Assert.True(game.RunUntil(() => game.Shows("InheritingCodeText: ") || game.Shows("Home(4)")), game.Screen());
		if (game.Shows("InheritingCodeText: "))
		{
			// The code is read off the screen before the reminder is closed, because closing
			// removes the text that Line parses.
			TransferCode = Line(game.Screen(), "InheritingCodeText: ");
			game.Tap("InheritingDlgMng.CloseInheritingDlg");
		}
		// Waiting for the player's name as well as Home(4) checks that the intended account
		// reached home, not just the home scene.
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && game.Shows("UserName: " + name)), game.Screen());
		return (ulong)game.Static("GlobalData.playerId");
	}

	/// <summary>A player set up on the server (arrange) once the account is made on a first start (and, with presents, the new
	/// player's gifts taken), then logged in afresh on the same device, as the game reads the player's state at the log-in.</summary>
	internal static Game StartArranged(GameServer server, Device device, System.Action<Player> arrange, bool presents = false)
	{
		// The using block ends the first run before the second start on the same device. This is
		// why arrange's server changes can only reach the game through the fresh log-in.
		using (Game first = device.Start())
		{
			ulong id = CreateAccountAndGoHome(first, "Hero");
			if (presents) ReceivePresents(first);
			arrange(server.FindPlayer(id));
		}
		// This game is not disposed here. The caller owns it and must dispose it.
		Game game = device.Start();
		StartFromTitle(game);
		GoHome(game, "Hero");
		return game;
	}

	/// <summary>Takes everything out of the present box at home: a new player's gifts (data/new_player.json) among them.</summary>
	internal static void ReceivePresents(Game game)
	{
		// The present dialog is opened only once the game is idle.
		Assert.True(game.RunUntil(() => game.Idle), game.Screen());
		game.Tap("HomeMain.OpenPresentDlg");
		Assert.True(game.RunUntil(() => game.Shows("AmountText: ")), game.Screen());
		game.Tap("HomePresentDlgMng.ClickAllReceiveBtn");
		game.Tap("HomeReceiveDlgMng.ClickReceiveBtn");
		// "AmountText: 0／" means the box's count has dropped to zero, so the box is closed only
		// after every present was taken.
		Assert.True(game.RunUntil(() => game.Shows("AmountText: 0／")), game.Screen());
		game.Tap("HomeMain.ClosePresentDlg");
	}

	/// <summary>The transfer code the reminder showed last.</summary>
	static string TransferCode;

	/// <summary>
	/// Returns the trimmed text between a label and the next newline. For example, screen
	/// "A\nInheritingCodeText: 12AB \nB" with label "InheritingCodeText: " gives "12AB". The label
	/// must be present and followed by a newline.
	/// </summary>
	static string Line(string screen, string label)
	{
		int at = screen.IndexOf(label) + label.Length;
		return screen.Substring(at, screen.IndexOf('\n', at) - at).Trim();
	}

	/// <summary>
	/// Opens the game on a device that already holds an account. It waits as OpenCreateDialog does,
	/// but taps only the title button, which leads to the log-in instead of the name dialog.
	/// </summary>
	internal static void StartFromTitle(Game game)
	{
		Assert.True(game.RunUntil(() => (bool)game.Static("TitleMain.m_IsCreated") && game.Shows("Title(1)")), game.Screen());
		game.Frames(120);
		game.Tap("TitleMain.PushTitleButton");
	}

	[Fact]
	public void BootLoadsTheStartUpDataAndOpensTheTitle()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Assert.True(game.RunUntil(() => game.Shows("Title(1)")), game.Screen());
		// ToArray compares the whole log, so any extra call or a change of order at boot fails
		// this.
		Assert.Equal(new[] { "CheckVersion", "GetData" }, server.CallLog.ToArray());
		Assert.Equal(server.Url, game.Static("ServerData+ServerCall.ServerUrl"));
		// The count of default items the game keeps must equal the number of entries in the
		// server's items.json array.
		Assert.Equal(JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "items.json"))).AsArray().Count, ((ICollection)game.Static("GlobalData.s_defaultItemData")).Count);
		Assert.Contains("ばか", (string[])game.Static("NgWord.s_ngWordList"));
		Assert.NotEmpty((IDictionary)Game.Member(game.Static("AudioMain.instance"), "m_BgmDict"));
		Assert.NotEmpty((IDictionary)game.Static("ServerData+AssetBundles.Assets"));
		// No account exists on a fresh device, so the player id is still zero.
		Assert.Equal(0UL, (ulong)game.Static("GlobalData.playerId"));
	}

	[Fact]
	public void CreatingAnAccountRefusesEmptyNgAndTakenNamesAndKeepsThePlayerId()
	{
		using var server = new GameServer();
		using var first = new Device(server);
		ulong id;
		using (var game = first.Start())
		{
			OpenCreateDialog(game);
			// Tapping create with an empty field must not reach the server, which the next check
			// confirms after 30 frames.
			game.Tap("UserCreateDlg.CreateAccount");
			game.Frames(30);
			Assert.DoesNotContain("DoesPlayerNameExist", server.CallLog);

			// A word from the NG list is refused by the game itself with BAD_NAME, again without a
			// name-exists call.
			EnterName(game, "ばか");
			Assert.True(game.Shows(BAD_NAME), game.Screen());
			Assert.DoesNotContain("DoesPlayerNameExist", server.CallLog);

			game.Frames(120);
			id = CreateAccountAndGoHome(game, "Hero");
		}
		Assert.NotEqual(0UL, id);
		// Creating the account writes a file under the device's AppData folder.
		Assert.True(File.Exists(Path.Combine(first.Data, "AppData", "p2vD")));

		using var second = new Device(server);
		using (var game = second.Start())
		{
			OpenCreateDialog(game);
			EnterName(game, "Hero");
			Assert.True(game.RunUntil(() => game.Shows(NAME_TAKEN)), game.Screen());
			// Assert.Single counts "CreateAccount" over both devices' calls. Exactly one means the
			// second device was stopped at the taken-name check.
			Assert.Single(server.CallLog, "CreateAccount");
		}
	}

	[Fact]
	public void LoggingInDownloadsTheAssetsAndOpensHomeAndASecondStartLogsStraightIn()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using (var game = device.Start())
		{
			OpenCreateDialog(game);
			EnterName(game, "Hero");
			// the download's progress bar fills up (sampled every 10 frames) before home opens
			float progress = 0f;
			Assert.True(game.RunUntil(() =>
			{
				object download = game.Find("DownloadObjManager");
				// The slider may be gone between samples, so only the highest value seen is kept.
				if (download != null) progress = System.Math.Max(progress, (float)Game.Member(Game.Member(download, "m_downloadSlider"), "value"));
				if (game.Shows("InheritingCodeText: ")) game.Tap("InheritingDlgMng.CloseInheritingDlg");
				return game.Shows("Home(4)");
			}), game.Screen());
			Assert.InRange(progress, 0.9f, 1f);
			var calls = server.CallLog;
			// GetGlobalData has to come before GetPlayerWarning, which has to come before
			// GetHomeData.
			Assert.True(calls.IndexOf("GetGlobalData") < calls.IndexOf("GetPlayerWarning"));
			Assert.True(calls.IndexOf("GetPlayerWarning") < calls.IndexOf("GetHomeData"));
			Assert.True(game.RunUntil(() => (bool)Game.Call(game.Find("HomeData"), "IsFinish")));
			// The downloaded assets are stored in the device's UnityCache folder.
			Assert.NotEmpty(Directory.GetDirectories(Path.Combine(device.Data, "UnityCache")));
		}
		// The log is cleared, so the checks below see only the second start's calls.
		server.CallLog.Clear();
		using (var game = device.Start())
		{
			StartFromTitle(game);
			GoHome(game, "Hero");
			Assert.DoesNotContain("CreateAccount", server.CallLog);
			Assert.Contains("GetGlobalData", server.CallLog);
		}
	}

	[Fact]
	public void ATransferCodeMovesTheAccountAndAWrongOneIsRefused()
	{
		using var server = new GameServer();
		using var old = new Device(server);
		ulong id;
		using (var game = old.Start())
		{
			id = CreateAccountAndGoHome(game, "Alice");
		}
		string code = TransferCode;
		// A 16-character code is expected. The wrong-code step below relies on index 15 being its
		// last character.
		Assert.Equal(16, code.Length);

		using var next = new Device(server);
		using (var game = next.Start())
		{
			Assert.True(game.RunUntil(() => game.Shows("Title(1)")));
			game.Frames(120);
			// an id with a letter is a wrong id
			game.Tap("TitleMain.ClickInheritingBtn");
			// The id with a letter appended, such as "42x", is refused as a wrong user id.
			game.Type(id + "x");
			game.Tap("UserInheritingDlg.InputUserId");
			game.Type(code);
			game.Tap("UserInheritingDlg.InputInheritingCode");
			game.Tap("UserInheritingDlg.ClickInheritingBtn");
			Assert.True(game.RunUntil(() => game.Shows("ユーザーIDが間違っています")), game.Screen());

			game.Tap("UserInheritingDlg.ErrorDlgClose");
			game.Tap("TitleMain.ClickInheritingBtn");
			game.Type(id.ToString());
			game.Tap("UserInheritingDlg.InputUserId");
			// Only the last character is changed, and it always ends up different. For example,
			// "…A1" becomes "…A2" and "…A7" becomes "…A1".
			game.Type(code.Substring(0, 15) + (code[15] == '1' ? "2" : "1"));
			game.Tap("UserInheritingDlg.InputInheritingCode");
			game.Tap("UserInheritingDlg.ClickInheritingBtn");
			Assert.True(game.RunUntil(() => game.Shows("引継ぎコードが間違っています")), game.Screen());

			game.Tap("UserInheritingDlg.ErrorDlgClose");
			// After the error is closed, the id field still holds the right id, so only the code
			// is typed again.
			game.Type(code);
			game.Tap("UserInheritingDlg.InputInheritingCode");
			game.Tap("UserInheritingDlg.ClickInheritingBtn");
			// the loading dialog covers the screen while the transfer (the account's id is set for it) waits for the server
			for (int frame = 0; (ulong)game.Static("GlobalData.playerId") != id && frame < 600; frame++) game.Frames(1);
			Assert.NotEqual(0, (int)Game.Member(Game.Member(game.Static("LoadWaitDlgManager.s_instance"), "transform"), "childCount"));
			Assert.Equal(id, GoHome(game, "Alice"));
		}

		// the old device's copy of the account no longer plays
		using (var game = old.Start())
		{
			StartFromTitle(game);
			// Starting the old device after the transfer shows the other-device message and leaves
			// its player id at zero.
			Assert.True(game.RunUntil(() => game.Shows("このユーザーアカウントは別の端末で")), game.Screen());
			Assert.Equal(0UL, (ulong)game.Static("GlobalData.playerId"));
		}
	}

	[Fact]
	public void MaintenanceShowsItsMessageAndDates()
	{
		using var server = new GameServer();
		// The server reports this object during maintenance; the field names are used as they
		// stand.
		server.Maintenance = new JsonObject
		{
			["maintenance_id"] = 12, ["text"] = "定期メンテナンス中です", ["energency"] = 0,
			["start"] = "2026-12-10 10:00:00", ["end"] = "2026-12-10 15:00:00", ["dur"] = 3600,
		};
		using var device = new Device(server);
		using var game = device.Start();
		Assert.True(game.RunUntil(() => game.Shows("Maintenance(18)") && game.Shows("定期メンテナンス中です")), game.Screen());
		// The screen joins start and end into one line: the start's date and time, then only the
		// end's time.
		Assert.Contains("2026/12/10 10:00～15:00", game.Screen());
		// After 600 frames the maintenance screen is still up, as long as the server still reports
		// maintenance.
		game.Frames(600);
		Assert.True(game.Shows("Maintenance(18)"), game.Screen());

		// the screen polls the server and asks for a restart once the maintenance is over
		server.Maintenance = null;
		Assert.True(game.RunUntil(() => game.Shows("メンテナンスが終了しました")), game.Screen());
	}

	[Fact]
	public void ALostServerShowsTheConnectionErrorAfterTheRetriesAndTheCallGoesThroughWhenItIsBack()
	{
		// This server is not in a using block because it is disposed at once. Its port is kept so
		// a new server can come back on the same address.
		var server = new GameServer();
		using var device = new Device(server);
		int port = new System.Uri(server.Url).Port;
		server.Dispose();
		using var game = device.Start();
		Assert.True(game.RunUntil(() => game.Shows("通信エラーが発生しました")), game.Screen());
		// After the retries the game shows the connection error and never reaches the title.
		Assert.False(game.Shows("Title(1)"));

		using var back = new GameServer(port);
		Assert.True(game.RunUntil(() => game.Shows("Title(1)")), game.Screen());
		Assert.False(game.Shows("通信エラーが発生しました"));
		// The new server logs only the two boot calls, so the failed call was made again rather
		// than skipped.
		Assert.Equal(new[] { "CheckVersion", "GetData" }, back.CallLog.ToArray());
	}

	[Fact]
	public void ScenesAreAddedOverHomeAndRemovedAgain()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		CreateAccountAndGoHome(game, "Hero");
		// 300 frames pass at home before the help button is tapped.
		game.Frames(300);
		game.Tap("HomeMain.OpenHelpScene");
		Assert.True(game.RunUntil(() => game.Shows("Help(14)") && game.Shows("ゲームの流れ")), game.Screen());
		// Help is added over home, so both scenes show while Help(14) is open.
		Assert.Contains("Home(4)", game.Screen());
		Assert.Contains("GetHelpContentData", server.CallLog);

		game.Tap("HELP.HelpMain.DelScene");
		Assert.True(game.RunUntil(() => !game.Shows("Help(14)")), game.Screen());
		Assert.Contains("Home(4)", game.Screen());
	}

	[Fact]
	public void TheTitleShowsItsVersionAndServerAndItsInquiryButtonWritesAMail()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Assert.True(game.RunUntil(() => game.Shows("Title(1)")), game.Screen());
		Assert.Contains("VersionLabel: 1.0.3r1109960", game.Screen());
		Assert.Contains("ConnectedServerLabel/Label: Local stand-in", game.Screen());

		game.Tap("InquiryBtn/Button.onClick");
		game.Frames(1);
		// With no toggle on, tapping send throws instead of writing a mail.
		Assert.ThrowsAny<System.Exception>(() => game.Tap("SendBtn/Button.onClick"));
		game.Tap("DATA_TAKEOVER/Toggle.set_isOn", "true");
		game.Frames(1);
		game.Tap("SendBtn/Button.onClick");
		// The mail is read from the URL the game last opened, not from any sent message.
		string mail = (string)game.Static("UnityEngine.Application.openedURL");
		Assert.StartsWith("mailto:support@moesteel.example?subject=", mail);
		// The subject carries the chosen toggle's name, escaped as in a URI.
		Assert.Contains(System.Uri.EscapeDataString("お問い合わせ(DATA_TAKEOVER)"), mail);
	}
}
