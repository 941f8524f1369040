using System.Collections;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The start of the game: boot, the title's account jobs, log-in to home, maintenance and a lost server.</summary>
public class StartUpTests
{
	const string NAME_TAKEN = "既に登録されている名前です";
	const string BAD_NAME = "絵文字、特殊文字は使用できません。";

	static void OpenCreateDialog(Game game)
	{
		Assert.True(game.RunUntil(() => (bool)game.Static("TitleMain.m_IsCreated") && game.Shows("Title(1)")), game.Screen());
		game.Frames(120);
		game.Tap("TitleMain.PushTitleButton");
		game.Tap("TitleMain.ClickAgreeBtn");
		game.Tap("TitleMain.ClickStartBtn");
		game.Frames(2);
	}

	static void EnterName(Game game, string name)
	{
		game.Type(name);
		game.Tap("UserCreateDlg.InputUserName");
		game.Tap("UserCreateDlg.CreateAccount");
	}

	/// <summary>Creates an account on a fresh start and goes home; the player id.</summary>
	static ulong CreateAccountAndGoHome(Game game, string name)
	{
		OpenCreateDialog(game);
		EnterName(game, name);
		Assert.True(game.RunUntil(() => game.Shows("InheritingCodeText") || game.Shows("Home(4)")), game.Screen());
		if (game.Shows("InheritingCodeText"))
		{
			game.Tap("InheritingDlgMng.CloseInheritingDlg");
		}
		Assert.True(game.RunUntil(() => game.Shows("Home(4)") && game.Shows("UserName: " + name)), game.Screen());
		return (ulong)game.Static("GlobalData.playerId");
	}

	[Fact]
	public void BootLoadsTheStartUpDataAndOpensTheTitle()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Assert.True(game.RunUntil(() => game.Shows("Title(1)")), game.Screen());
		Assert.Equal(new[] { "CheckVersion", "GetData" }, server.CallLog.ToArray());
		Assert.Equal(server.Url, game.Static("ServerData+ServerCall.ServerUrl"));
		Assert.Equal(21, ((ICollection)game.Static("GlobalData.s_defaultItemData")).Count);
		Assert.Contains("ばか", (string[])game.Static("NgWord.s_ngWordList"));
		Assert.NotEmpty((IDictionary)Game.Member(game.Static("AudioMain.instance"), "m_BgmDict"));
		Assert.NotEmpty((IDictionary)game.Static("ServerData+AssetBundles.Assets"));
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
			game.Tap("UserCreateDlg.CreateAccount");
			game.Frames(30);
			Assert.DoesNotContain("DoesPlayerNameExist", server.CallLog);

			EnterName(game, "ばか");
			Assert.True(game.Shows(BAD_NAME), game.Screen());
			Assert.DoesNotContain("DoesPlayerNameExist", server.CallLog);

			game.Frames(120);
			id = CreateAccountAndGoHome(game, "Hero");
		}
		Assert.NotEqual(0UL, id);
		Assert.True(File.Exists(Path.Combine(first.Data, "AppData", "p2vD")));

		using var second = new Device(server);
		using (var game = second.Start())
		{
			OpenCreateDialog(game);
			EnterName(game, "Hero");
			Assert.True(game.RunUntil(() => game.Shows(NAME_TAKEN)), game.Screen());
			Assert.Single(server.CallLog, "CreateAccount");
		}
	}
}
