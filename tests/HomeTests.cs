using System;
using System.Linq;
using Xunit;

/// <summary>The home screen and its dialogs: status bar, login bonus, presents, missions, friends, profile, news, config.</summary>
public class HomeTests
{
	/// <summary>Whether the GameObject in the field of a component of the game is active in the scene.</summary>
	static bool Open(object component, string field)
	{
		return (bool)Game.Member(Game.Member(component, field), "activeInHierarchy");
	}

	/// <summary>Starts the game, creates the account and waits for home's start (the login bonus's "got" popup).</summary>
	static ulong Home(Game game, string name = "Hero")
	{
		ulong id = StartUpTests.CreateAccountAndGoHome(game, name);
		Assert.True(game.RunUntil(() => game.Shows("GetLoginBonusGetNum: ")), game.Screen());
		return id;
	}

	[Fact]
	public void TheFirstHomeShowsTheStatusBarThenTheLoginBonusTheNewPlayerBonusAndTheNews()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		Player player = server.FindPlayer(Home(game));

		// the status bar, the "new" badge of the present box, the stand character; the login bonus's first stamp
		string screen = game.Screen();
		foreach (string shown in new[] { "UserName: Hero", "Oil: 50", "OilMax: 50", "Gold: 10000", "OilTime: 00:00", "GetLoginBonusGetName: ゴールド", "GetLoginBonusGetNum: 2000" })
		{
			Assert.Contains(shown, screen);
		}
		object main = game.Find("HomeMain");
		Assert.True(Open(main, "m_newPresentObj"));
		Assert.NotNull(Game.Member(Game.Member(main, "m_standCharMng"), "m_charaBase"));
		var calls = server.CallLog;
		Assert.True(calls.IndexOf("GetUserDegree") > calls.IndexOf("GetHomeData"));
		Assert.True(calls.IndexOf("PreRegistrationCheck") < calls.IndexOf("DailyDistributionOfPackage"));
		Assert.Equal(1, player.LoginCount);
		Assert.Contains(player.Presents, p => p.Info == "ログインボーナス 1日目");

		// closing the card gives the new player's first day, and closing that opens the news
		game.Tap("LoginBonusMng.ClickWindow");
		Assert.True(game.RunUntil(() => player.NewPlayerBonusDays == 1), game.Screen());
		Assert.True(Open(game.Find("NewPlayerBonusMng"), "m_NewPlayerBonusDlg"));
		Assert.False(game.Shows("GetLoginBonusGetNum"));
		Assert.DoesNotContain("GetNewsInfo", calls.Skip(calls.IndexOf("SendNewPlayerBonus")));
		game.Tap("NewPlayerBonusMng.CloseNewPlayerBonusCanvas");
		Assert.True(game.RunUntil(() => game.Shows("TextTitle(Clone)/Text: メンテナンスのお知らせ")), game.Screen());

		// a text article opens in pages; "don't show today" stops the news opening by itself
		game.Tap("id/NewsTextSlotMng.NewsTitleClick");
		Assert.Contains("TextDetailText(Clone): 次回の定期メンテナンスは毎週水曜日です。", game.Screen());
		game.Tap("NewsDlgManager.DontViewTodayCheck");
		game.Tap("NewsDlgManager.DlgClose");
		Assert.True(game.RunUntil(() => player.NewsStopDay == DateTime.Today));
		Assert.False(game.Shows("メンテナンスのお知らせ"));

		// the stand character talks
		game.Tap("HomeMain.ClickTalkBtn");
		Assert.True(game.RunUntil(() => (bool)Game.Call(Game.Member(game.Static("AudioMain.instance"), "m_iAdv"), "IsPlayVoice"), 120));
	}
}
