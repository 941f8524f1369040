using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The help scene, and the ADV story player: a story played with its text, speaker, stand character, background,
/// effect, choice and sounds, the player's controls (auto, skip, jump, hiding the window), the backlog and skipping a story.</summary>
public class AdvTests
{
	const string LINE1 = "司令官、防衛線の死守を命じられました";
	const string LINE2 = "敵の数は多いですが、 / 私たちなら守り抜けます";
	const string FLANK = "了解、側面へ回り込みます";
	const string READY = "部隊の出撃準備が整った";

	/// <summary>Every active component of the type.</summary>
	static List<object> All(Game game, string typeName)
	{
		// A GameObject's base type is UnityEngine.Object, which holds the static
		// FindObjectsOfType(Type).
		Type engineObject = Game.Member(game.Find("ScriptManager"), "gameObject").GetType().BaseType;
		// The type is looked up in the game's own assembly, so typeName is a game class such as
		// ADVObjBody.
		Type type = game.Find("ScriptManager").GetType().Assembly.GetType(typeName);
		return ((Array)engineObject.GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { type })).Cast<object>().ToList();
	}

	/// <summary>A component of the object by the component's type name (UnityEngine.UI.RawImage).</summary>
	static object Part(object gameObject, string typeName)
	{
		// The type is looked up in the assembly of the object's own type, so engine components are
		// named in full.
		Type type = gameObject.GetType().Assembly.GetType(typeName);
		return gameObject.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(gameObject, new object[] { type });
	}

	// ---- help ----

	/// <summary>Taps the help's category or title button ("CategoryBtn", "TitleBtn") at that place in the list (counted from 1).</summary>
	static void ClickHelp(Game game, string button, int place)
	{
		// The place is counted from 1. The two frames give the tapped list or page time to show
		// before the next check.
		game.Tap(button + "(Clone)[" + place + "]/Button.onClick");
		game.Frames(2);
	}

	[Fact]
	public void HelpOpensACategorysTitlesAndATitlesPagesAndCloses()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		game.Frames(300);
		game.Tap("HomeMain.OpenHelpScene");
		// Every RunUntil gets the screen dump as its failure message, so a failed wait shows what
		// was on screen.
		Assert.True(game.RunUntil(() => game.Shows("CategoryBtn(Clone)/Text: ガチャ")), game.Screen());
		Assert.Contains("CategoryBtn(Clone)/Text: ゲームの流れ", game.Screen());
		Assert.DoesNotContain("TitleBtn", game.Screen());

		// a category opens its titles; a title shows its first page with the page count
		ClickHelp(game, "CategoryBtn", 1);
		Assert.Contains("TitleBtn(Clone)/Text: はじめに", game.Screen());
		Assert.Contains("TitleBtn(Clone)/Text: ホーム画面", game.Screen());
		Assert.DoesNotContain("ガチャについて", game.Screen());
		ClickHelp(game, "TitleBtn", 1);
		Assert.Contains("HelpInfo/I_CategoryText: ゲームの流れ", game.Screen());
		Assert.Contains("HelpInfo/I_ContentText: 部隊を編成して出撃し", game.Screen());
		Assert.Contains("NowPageNo: 01", game.Screen());
		Assert.Contains("MaxPageNo: 02", game.Screen());
		// the pages turn within the title only
		game.Tap("HELP.HelpBtnMg.ClickPrevPageBtn");
		Assert.Contains("NowPageNo: 01", game.Screen());
		game.Tap("HELP.HelpBtnMg.ClickNextPageBtn");
		Assert.Contains("HelpInfo/I_ContentText: オイルは時間とともに回復します。", game.Screen());
		Assert.Contains("NowPageNo: 02", game.Screen());
		// Next on the last page keeps page 02, as Prev on the first kept 01.
		game.Tap("HELP.HelpBtnMg.ClickNextPageBtn");
		Assert.Contains("NowPageNo: 02", game.Screen());
		ClickHelp(game, "TitleBtn", 2);
		Assert.Contains("HelpInfo/I_TitleText: ホーム画面", game.Screen());
		Assert.Contains("NowPageNo: 01", game.Screen());
		Assert.Contains("MaxPageNo: 01", game.Screen());

		// a second tap closes the category's titles; the third category's title
		ClickHelp(game, "CategoryBtn", 1);
		Assert.DoesNotContain("TitleBtn(Clone)/Text: はじめに", game.Screen());
		ClickHelp(game, "CategoryBtn", 3);
		ClickHelp(game, "TitleBtn", 1);
		Assert.Contains("HelpInfo/I_CategoryText: ガチャ", game.Screen());
		Assert.Contains("HelpInfo/I_ContentText: 萌えコインやチケットでユニットを入手できます。", game.Screen());

		game.Tap("CloseBtn/Button.onClick");
		Assert.True(game.RunUntil(() => !game.Shows("Help(14)")), game.Screen());
		Assert.Contains("Home(4)", game.Screen());
	}

	// ---- ADV ----

	/// <summary>A new player's replay of the east front's opening (the collection's first story), until its first line shows.</summary>
	static Game PlayFromCollection(Device device)
	{
		Game game = device.Start();
		StartUpTests.CreateAccountAndGoHome(game, "Hero");
		game.Tap("CollectionBtn/MenuSceneBtn.SceneChange");
		// Both conditions are needed: the Collection scene is shown and Home is gone, so the scene
		// change has finished.
		Assert.True(game.RunUntil(() => game.Shows("Collection(11)") && !game.Shows("Home(4)")), game.Screen());
		game.Tap("CollectionMain.ClickScenarioViewBtn");
		Assert.True(game.RunUntil(() => game.Shows("ScenarioName: 東部戦線 序章")), game.Screen());
		game.Tap("CollectionScenarioChapterListSlot.OnClick");
		// An empty talk line already matches, so this waits only for the window, not for its text.
		Assert.True(game.RunUntil(() => game.Shows("ADV/Window/Talk: ")), game.Screen());
		return game;
	}

	/// <summary>Taps the screen until the text shows: a tap shows the whole line, the next goes on.</summary>
	static void TapUntil(Game game, string text)
	{
		// At most 10 taps, 30 frames apart. A line needs two taps: one to finish typing it, one to
		// go on.
		for (int i = 0; i < 10 && !game.Shows(text); i++)
		{
			game.Tap("Screen/Button.onClick");
			game.Frames(30);
		}
		Assert.Contains(text, game.Screen());
	}

	/// <summary>Taps the choice's button.</summary>
	static void Choose(Game game, string choice)
	{
		// Single throws if the choice is not on screen or shows twice. The button is the Text's
		// parent, the second last part of the path.
		string line = game.Screen().Split('\n').Single(l => l.TrimEnd().EndsWith("/Text: " + choice));
		string[] path = line.Split('/');
		// A choice is taken on pointer down, not on click.
		game.Tap(path[path.Length - 2] + "/ADVSelectBtn.OnPointerDown");
	}

	static bool State(Game game, string state)
	{
		object main = game.Find("ADVMain");
		// Enum.Parse throws for a name that ADV_STATE does not have.
		return (bool)Game.Call(main, "IsADVState", Enum.Parse(main.GetType().GetNestedType("ADV_STATE"), state));
	}

	static string Clip(object source)
	{
		object clip = Game.Member(source, "clip");
		// No clip gives null, so a silent source compares unequal to any clip name.
		return clip == null ? null : (string)Game.Member(clip, "name");
	}

	static object Texture(object cell)
	{
		return Game.Member(Part(Game.Member(cell, "m_body"), "UnityEngine.UI.RawImage"), "texture");
	}

	[Fact]
	public void AStoryShowsItsTextSpeakerStandCharacterBackgroundChoiceAndEffectPlaysItsSoundsAndGoesBack()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = PlayFromCollection(device);
		// the text types: a part of the line first, then the whole; the speaker's name above it
		Assert.DoesNotContain(LINE1 + "<", game.Screen());
		Assert.True(game.RunUntil(() => game.Shows(LINE1 + "<"), 120), game.Screen());
		Assert.Contains("ADV/Window/Name: レイカ", game.Screen());
		Assert.Contains("GetAdvData", server.CallLog);

		// the background shows its picture; the stand character her picture and face, and her mouth moves as she talks
		object bg = All(game, "ADVObjBody").Single(c => Texture(c) != null);
		Assert.Equal(192, (int)Game.Member(Texture(bg), "width"));
		object character = All(game, "ADVCharacter").First();
		// The stand character's sprite is not there at once, so the test waits up to 60 frames for
		// it.
		Assert.True(game.RunUntil(() => Game.Member(Game.Member(character, "m_charaBase"), "sprite") != null, 60));
		Assert.True((bool)Game.Member(Game.Member(character, "m_charaBase"), "enabled"));
		Assert.NotNull(Game.Member(Game.Member(character, "m_charaFace"), "sprite"));
		object mouth = Game.Member(All(game, "ADVScriptAnime").First(a => Game.Member(a, "gameObject") == Game.Member(character, "gameObject")), "m_charaAnim");
		Assert.True(game.RunUntil(() => ((Array)Game.Member(mouth, "parameters")).Cast<object>().Any(p => (string)Game.Member(p, "name") == "Talk"), 300));

		// the BGM loops, her line has its voice, the next line brings its sound
		object sound = game.Find("ADVAudioManager");
		// Exactly one of the two BGM sources holds a clip.
		object bgm = new[] { Game.Member(sound, "m_advBGM1"), Game.Member(sound, "m_advBGM2") }.Single(s => Clip(s) != null);
		Assert.Equal("bgm_05", Clip(bgm));
		Assert.True((bool)Game.Member(bgm, "loop"));
		Assert.Equal("reika_adv001", Clip(Game.Member(sound, "m_advVoice")));
		TapUntil(game, LINE2);
		Assert.Equal("slg_se002", Clip(((Array)Game.Member(sound, "m_advSE")).GetValue(0)));
		Assert.Equal("reika_adv002", Clip(Game.Member(sound, "m_advVoice")));

		// the choice: the story goes on by the one taken
		TapUntil(game, "Text: 側面に回り込む");
		Assert.Contains("Text: 正面から迎え撃つ", game.Screen());
		// A tap while the choice shows must not go on, so FLANK is still absent afterwards.
		game.Tap("Screen/Button.onClick");
		game.Frames(30);
		Assert.DoesNotContain(FLANK, game.Screen());
		Choose(game, "側面に回り込む");
		Assert.True(game.RunUntil(() => game.Shows(FLANK), 120), game.Screen());
		Assert.DoesNotContain("正面から迎え撃つ", game.Screen());
		Assert.DoesNotContain("正面に布陣します", game.Screen());

		// the effect fades in over the narration, which has no speaker
		TapUntil(game, READY);
		Assert.DoesNotContain("ADV/Window/Name:", game.Screen());
		// The effect is the one textured body that is not the background.
		object effect = All(game, "ADVObjBody").Single(c => Texture(c) != null && c != bg);
		Assert.Equal(64, (int)Game.Member(Texture(effect), "width"));
		Assert.True((bool)Game.Member(Part(Game.Member(effect, "m_body"), "UnityEngine.UI.RawImage"), "enabled"));

		// at its end the story goes back to the scene that played it
		game.Tap("Screen/Button.onClick");
		// The ending takes up to 300 frames. ScriptManager then reports END_ADV.
		Assert.True(game.RunUntil(() => !game.Shows("ADV(3)"), 300), game.Screen());
		Assert.Contains("Collection(11)", game.Screen());
		Assert.Equal("END_ADV", Game.Member(game.Find("ScriptManager"), "m_gameModeState").ToString());
	}

	/// <summary>The player presses a key and lets it go.</summary>
	static void Press(Game game, string key)
	{
		Type input = Game.Member(game.Find("ADVMain"), "gameObject").GetType().Assembly.GetType("UnityEngine.Input");
		// The key is held two frames and released for two, so both its down and up frames pass.
		input.GetMethod("SetKey").Invoke(null, new object[] { key, true });
		game.Frames(2);
		input.GetMethod("SetKey").Invoke(null, new object[] { key, false });
		game.Frames(2);
	}

	[Fact]
	public void TheControlsSkipToTheChoiceGoOnByThemselvesHideTheWindowAndJumpToTheEnd()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = PlayFromCollection(device);
		// skip: the lines are shown whole and go on by themselves, until the choice, where the skip ends
		game.Tap("ADVBtn.ClickSkipBtn");
		Assert.True(State(game, "MSGRUN_STATE_SKIP"));
		Assert.True(game.RunUntil(() => game.Shows("Text: 側面に回り込む"), 120), game.Screen());
		// The skip ended by itself at the choice.
		Assert.False(State(game, "MSGRUN_STATE_SKIP"));
		Choose(game, "側面に回り込む");
		Assert.True(game.RunUntil(() => game.Shows(FLANK + "<"), 120), game.Screen());

		// a line waits for the player; in auto it goes on by itself once shown, until auto is pressed again
		game.Frames(300);
		Assert.DoesNotContain(READY, game.Screen());
		game.Tap("ADVBtn.ClickAutoBtn");
		Assert.True(game.RunUntil(() => game.Shows(READY + "<"), 400), game.Screen());
		game.Tap("ADVBtn.ClickAutoBtn");
		// The second press turns auto off again.
		Assert.False(State(game, "MSGRUN_STATE_AUTO"));

		// hiding: the buttons' animation hides and shows the window; Space, with the pointer on the screen, hides the window
		// itself, and a tap does not go on while it is hidden
		object buttons = Part(Game.Member(game.Find("ADVBtn"), "gameObject"), "UnityEngine.Animator");
		game.Tap("ADVBtn.HideBtn");
		Assert.True(game.RunUntil(() => (string)Game.Member(buttons, "m_State") == "Hide", 10));
		game.Tap("ADVBtn.HideBtn");
		Assert.True(game.RunUntil(() => (string)Game.Member(buttons, "m_State") == "Appear", 10));
		game.Tap("ADVInvisibleBtn.OnPointerEnter");
		Press(game, "space");
		// With the window hidden, READY is no longer on screen, though it was already typed.
		Assert.DoesNotContain(READY, game.Screen());
		game.Tap("Screen/Button.onClick");
		game.Frames(30);
		Press(game, "space");
		// The window is back and still shows READY, so the tap made while it was hidden did not go
		// on.
		Assert.Contains(READY, game.Screen());

		// jump: asked first; no stays, yes runs the story to its end
		game.Tap("ADVBtn.OpenJumpDlg");
		Assert.Contains("JumpDlg/YesBtn/Text: はい", game.Screen());
		game.Tap("NoBtn/Button.onClick");
		game.Frames(30);
		Assert.Contains(READY, game.Screen());
		Assert.DoesNotContain("JumpDlg", game.Screen());
		game.Tap("ADVBtn.OpenJumpDlg");
		game.Tap("YesBtn/Button.onClick");
		// Yes runs the rest of the story within 60 frames.
		Assert.True(game.RunUntil(() => !game.Shows("ADV(3)"), 60), game.Screen());
		Assert.Contains("Collection(11)", game.Screen());
	}

	[Fact]
	public void TheBacklogShowsTheLinesReadAndPlaysTheirVoiceAndSkippingTheStoryLeavesIt()
	{
		using var server = new GameServer();
		using var device = new Device(server);
		using var game = PlayFromCollection(device);
		TapUntil(game, LINE2);
		TapUntil(game, "Text: 側面に回り込む");

		// the backlog takes the window's place with the lines read, oldest first, each with its voice
		game.Tap("LogBtn/Button.onClick");
		game.Frames(2);
		// While the backlog shows, the talk window is off the screen.
		Assert.DoesNotContain("Window/Talk", game.Screen());
		Assert.Contains("BackLog/Log0/Name: レイカ", game.Screen());
		Assert.Contains("BackLog/Log0/Line: " + LINE1, game.Screen());
		Assert.Contains("BackLog/Log1/Line: " + LINE2, game.Screen());
		// Only the two lines read so far are logged.
		Assert.DoesNotContain("BackLog/Log2", game.Screen());
		object sound = game.Find("ADVAudioManager");
		// The argument "0" plays the voice of the oldest entry, Log0.
		game.Tap("ADVBackLog.PlayVoice", "0");
		// The voice must be playing, not only set.
		Assert.True(game.RunUntil(() => Clip(Game.Member(sound, "m_advVoice")) == "reika_adv001" && (bool)Game.Member(Game.Member(sound, "m_advVoice"), "isPlaying"), 30));
		game.Tap("CloseBtn/Button.onClick");
		game.Frames(2);
		Assert.DoesNotContain("BackLog/Log0", game.Screen());
		Assert.Contains("Window/Talk: " + LINE2, game.Screen());

		// skipping the whole story goes back at once; the next story plays from its start
		game.Tap("SkipAllBtn/Button.onClick");
		Assert.True(game.RunUntil(() => !game.Shows("ADV(3)"), 60), game.Screen());
		Assert.Contains("Collection(11)", game.Screen());
		// Skipping the story records a SkipAdventureScene analytics event.
		var events = ((IList)game.Static("UnityEngine.Analytics.Analytics.Events")).Cast<object>();
		Assert.Contains(events, e => (string)Game.Member(e, "name") == "SkipAdventureScene");
		game.Tap("CollectionScenarioChapterListSlot.OnClick");
		// Replaying the chapter starts again at LINE1, not at the point where it was skipped.
		Assert.True(game.RunUntil(() => game.Shows("Window/Talk: " + LINE1)), game.Screen());
	}
}
