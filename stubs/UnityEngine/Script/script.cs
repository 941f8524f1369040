// Stand-in for `script`, the ADV scenario engine (originally a native DLL that ScriptDLL / ScriptManager call
// through P/Invoke statics). It is a small interpreter of a plain-text scenario: it runs the scenario a step at a
// time from Update(), and calls back what ScriptDLL registers (SetFuncCmd / SetFuncFunc / SetWaitCmd /
// SetWaitAfterCmd / SetFuncBL / SetFuncRand); the callbacks read the current command through GetCmd*.
//
// ---- The scenario form ----------------------------------------------------------------------------------------
// ScriptManager loads eight files from the bundle "script" (<name>_sd, _sw, _lb, _tko, _lbn, _sfn, _ev, _bl) and
// hands them to SetScript. All eight must exist; the form uses these, as UTF-8 text (a NUL byte ends the text):
//   _sd   the scenario, one statement a line (below);
//   _sfn  switch names, one a line (line i names switch i);
//   _sw   switch start values, one integer a line (line i is switch i);
//   _ev   event label names, one a line (GetEventDataLabel);
//   _lb, _lbn, _tko, _bl: labels, strings and block labels stand in _sd in this form; these files may be empty.
// Switches named in _sd and not in _sfn get the next numbers, starting at 0.
//
// Statements of _sd (leading blanks are ignored):
//   (blank), // comment, ; comment
//   *name                    a label (ComLabel); goto/gosub/select/JumpScriptLblName go to it.
//   [NAME opts] text         a talk: ComTalkStart, then ComTalkEnd (which waits as registered). NAME is the speaker
//                            ("[]" or "[-]" = narration). "\n" in the text starts a new line (one SCRIPT_WORD a line).
//                            opts, key=value: chara=L (character no.), layer=O (speaking layer, default -1),
//                            mouth=P (lip-sync when > 0), face=X (face voice); and the flags "add" (ComTalkStartAdd:
//                            add to the shown message) and "nowait" (no click wait at the end).
//                            The talk number (M, also the talk switch) counts the talks of _sd from 0.
//   command args...          one of the commands below. Args are separated by blanks; "..." quotes an argument with
//                            blanks. An integer argument is an expression without blanks (see below). Any argument
//                            may be given by register instead: l= m= n= o= p= x= y= z= s= s2= (e.g. "x=120").
//
// Commands carry the numbers of ScriptDLL's SCRIPT table (gosub = 1 ... waitloadsprite = 110). A command with a
// registered callback (SetFuncCmd) calls it; the engine's own work, if any, comes after the callback. Before a
// command runs, its SetWaitCmd function is asked, and the command waits (Update returns) while it answers true;
// after it runs, its SetWaitAfterCmd function is asked likewise. Wait function 0 is the jump check: while it
// answers true, no wait holds (waits, frame waits and the wait functions are passed over).
// Positional registers of the commands ScriptDLL reads (S = GetCmdStr, S2 = GetCmdStr2; & = switch name or number,
// given as the switch number; @ = label, given as its statement offset):
//   charload L S M | bgload L S M N O S2 | cgload L S P M N O S2 | charin L M N X Y O | charout L X Y M
//   charmove L X Y M | flip L S M | fliprot X Y Z | setmeetsw M N S L O S2 | getplaymode N& | getskipf N&
//   bgmstart S N L S2 | bgmstartloop S N L S2 | bgmstop N | bgvoicestart S L M | voicestop L
//   sestart L S N M O | sestartloop L S N M O | sestop L M | playmovie S | cgflagon L N | eventflagon L
//   seriflagon L M | setshareflg L M | getshareflg L N& | setendingflag L | setsprite N M | setspriteflg S N
//   setspriteimg S | startspritemovie N | spriteanimeclear X Y | spritecut X Y L M | spriteanimestart N
//   spriteanimemove(d|da) N X Y M L O | spriteanimerot(d|da) N X Y Z M L O | spriteanimescale(d|da) N X Y M L O
//   spriteanimecolor(d|da) N X Y Z P M L O | spriteanimewait N M L O | spriteanimeparts N P M L O
//   effectload N S L | effectin N L S | effectout N L S | lensflare X Y L M N | zoom X Y L M N
//   onlynextcom N | setmsgboxmode N | setbgvisible P L | setselecticon P L N | urlopen S
//   noticespeakeradd L M N O P | selectadd S N@ ; and without registers: talkend mainmenu eventend skipoff
//   messageoff slgmode setblocklabel pairending talkclear noticespeakerallclear bgvoicestop waitdraw waitdrawanime
//   waitloadsprite atfirst setblocklabelend
// Commands the engine runs itself:
//   goto LABEL | gosub LABEL | sub NAME ... subend      a subroutine (a run into "sub" passes over its body)
//   if EXPR | elseif EXPR | endif                      (write "elseif 1" for an else)
//   ifgoto EXPR LABEL
//   swgoto EXPR / swvar EXPR / swdef / breaksw         a switch statement: swgoto goes to the swvar of equal value,
//                                                      else to swdef, else past the block; cases fall through until
//                                                      breaksw; the block ends at a breaksw not followed by a case.
//   swcalcu SW EXPR (SW = EXPR) | swadd SW [EXPR] | swdec SW [EXPR] | swrnd SW EXPR (random 0..EXPR-1)
//   swmini SW EXPR / swmax SW EXPR (SW = min/max(SW, EXPR)) | swminirnd SW EXPR / swmaxrnd SW EXPR (with a random)
//   wait FRAMES | wait_inputjump FRAMES LABEL (goes to LABEL if a key is pressed while waiting) | jump (next frame)
//   select TEXT LABEL [TEXT LABEL ...]                 ComSelect with these choices (selectadd, before it, adds more
//                                                      through its callback), then ComSelectEnd; the offset that its
//                                                      callback sets (SetCmdL) is jumped to.
//   voicestart FILE [SW] [PAN] (also voicestart_sl)    the voice of the next talk (GetOrderVoiceFile/SW/Pan)
//   watchsw SW (adds SW to the watch list) | include NAME (the following labels come from file NAME)
//   eventstart | eventend (when the event flag is set, the run stops here until the next jump) | exit | end
// Expressions: integers, switch names, function calls NAME(args) of the registered functions (ScriptDLL's
// TFuncCom names without "Tfunc_", e.g. charflg(3); the callback reads "args" with GetFuncStr), ( ),
// unary - !, * / %, + -, < <= > >=, == (or =) !=, &&, ||.
// A story that ScriptManager.ScriptJump starts begins at its label with "setblocklabel" (which opens the ADV scene
// and waits for it) and ends with "eventend". JumpScriptLblName calls the SetFuncBL function after the jump; BLJump
// goes on to the first setblocklabel at or after the current position. SetSlgMode(n) sets switch 0 (SW_SLG_MODE);
// ResetWatchSw sets the watched switches to 0; IsTalkSW(n) is true once talk n has ended (one bit a talk, given
// and saved by SetScript's last two buffers and by SetScriptBefore).
// ----------------------------------------------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

public static class script
{
	public delegate void TFuncCmd();
	public delegate int TFuncFunc();
	public delegate bool TWaitCmd();
	public delegate bool TWaitAfterCmd();
	public delegate void TFuncBL();
	public delegate int TFuncRand(int max);

	public struct MES_HISTORY
	{
		public string name;
		public string line;
		public SOUND_STRUCT voice;

		public void clear()
		{
			name = string.Empty;
			line = string.Empty;
			voice.clear();
		}
	}

	public struct SCRIPT_WORD
	{
		public string word;
		public int fontNo;
		public int fonstSize;
		public uint colorARGB;
		public int time;
		public int rubyFlg;
	}

	public struct SOUND_STRUCT
	{
		public string file;
		public int char_sw;
		public int pan;

		public void clear()
		{
			// 先頭が '\0' の空文字列（バッファと同じ扱い）
			file = "\0";
			char_sw = 0;
			pan = 0;
		}
	}

	public struct SCRIPT_SELECT
	{
		public uint ofs;
		public string selectWord;
	}

	// ---- command numbers (ScriptDLL's SCRIPT table) ----
	static readonly string[] s_comNames = (
		"gosub goto if elseif endif wait swdef swvar swadd swdec swgoto swrnd sub subend talkstart talkstartadd talkend " +
		"include jump select selectend swcalcu bgmstart bgmstop voicestart voicestop sestart sestop mainmenu eventstart " +
		"eventend eventflagon cgflagon swmini swmax swminirnd swmaxrnd charin charout charmove playmovie atfirst getskipf " +
		"exit end bgmstartloop sestartloop charload skipoff label bgload cgload breaksw watchsw flip fliprot ifgoto " +
		"slgmode setmeetsw getplaymode seriflagon setshareflg getshareflg setendingflag setblocklabel setblocklabelend " +
		"pairending setsprite setspriteflg spriteanimeclear spriteanimemove spriteanimerot spriteanimescale " +
		"spriteanimecolor spriteanimewait spriteanimeparts spritecut effectload effectin effectout lensflare zoom " +
		"messageoff urlopen waitdraw bgvoicestart bgvoicestop voicestart_sl setspriteimg waitdrawanime spriteanimemoved " +
		"spriteanimerotd spriteanimescaled spriteanimecolord spriteanimemoveda spriteanimerotda spriteanimescaleda " +
		"spriteanimecolorda spriteanimestart talkclear startspritemovie wait_inputjump onlynextcom selectadd " +
		"setmsgboxmode setbgvisible setselecticon noticespeakeradd noticespeakerallclear waitloadsprite").Split(' ');
	const int COM_MAX = 111;
	const int C_GOSUB = 1, C_GOTO = 2, C_IF = 3, C_ELSEIF = 4, C_ENDIF = 5, C_WAIT = 6, C_SWDEF = 7, C_SWVAR = 8,
		C_SWADD = 9, C_SWDEC = 10, C_SWGOTO = 11, C_SWRND = 12, C_SUB = 13, C_SUBEND = 14, C_TALKSTART = 15,
		C_TALKSTARTADD = 16, C_TALKEND = 17, C_INCLUDE = 18, C_JUMP = 19, C_SELECT = 20, C_SELECTEND = 21,
		C_SWCALCU = 22, C_VOICESTART = 25, C_EVENTEND = 31, C_SWMINI = 34, C_SWMAX = 35, C_SWMINIRND = 36,
		C_SWMAXRND = 37, C_EXIT = 44, C_END = 45, C_LABEL = 50, C_BREAKSW = 53, C_WATCHSW = 54, C_IFGOTO = 57,
		C_VOICESTART_SL = 88, C_WAIT_INPUTJUMP = 102;

	// positional registers of the commands the callbacks read ("L M N O P X Y Z" ints, S / S2 strings)
	static readonly Dictionary<string, string> s_comArgs = new Dictionary<string, string>
	{
		{ "charload", "L S M" }, { "bgload", "L S M N O S2" }, { "cgload", "L S P M N O S2" },
		{ "charin", "L M N X Y O" }, { "charout", "L X Y M" }, { "charmove", "L X Y M" }, { "flip", "L S M" },
		{ "fliprot", "X Y Z" }, { "setmeetsw", "M N S L O S2" }, { "getplaymode", "N&" }, { "getskipf", "N&" },
		{ "bgmstart", "S N L S2" }, { "bgmstartloop", "S N L S2" }, { "bgmstop", "N" }, { "bgvoicestart", "S L M" },
		{ "voicestop", "L" }, { "sestart", "L S N M O" }, { "sestartloop", "L S N M O" }, { "sestop", "L M" },
		{ "playmovie", "S" }, { "cgflagon", "L N" }, { "eventflagon", "L" }, { "seriflagon", "L M" },
		{ "setshareflg", "L M" }, { "getshareflg", "L N&" }, { "setendingflag", "L" }, { "setsprite", "N M" },
		{ "setspriteflg", "S N" }, { "setspriteimg", "S" }, { "startspritemovie", "N" }, { "spriteanimeclear", "X Y" },
		{ "spritecut", "X Y L M" }, { "spriteanimestart", "N" },
		{ "spriteanimemove", "N X Y M L O" }, { "spriteanimemoved", "N X Y M L O" }, { "spriteanimemoveda", "N X Y M L O" },
		{ "spriteanimerot", "N X Y Z M L O" }, { "spriteanimerotd", "N X Y Z M L O" }, { "spriteanimerotda", "N X Y Z M L O" },
		{ "spriteanimescale", "N X Y M L O" }, { "spriteanimescaled", "N X Y M L O" }, { "spriteanimescaleda", "N X Y M L O" },
		{ "spriteanimecolor", "N X Y Z P M L O" }, { "spriteanimecolord", "N X Y Z P M L O" },
		{ "spriteanimecolorda", "N X Y Z P M L O" }, { "spriteanimewait", "N M L O" }, { "spriteanimeparts", "N P M L O" },
		{ "effectload", "N S L" }, { "effectin", "N L S" }, { "effectout", "N L S" }, { "lensflare", "X Y L M N" },
		{ "zoom", "X Y L M N" }, { "onlynextcom", "N" }, { "setmsgboxmode", "N" }, { "setbgvisible", "P L" },
		{ "setselecticon", "P L N" }, { "urlopen", "S" }, { "noticespeakeradd", "L M N O P" }, { "selectadd", "S N@" },
	};
	const string REGS = "LMNOPXYZ";

	// ---- function numbers (ScriptDLL's TFuncCom table) ----
	static readonly string[] s_funcNames = (
		"syozaikoku syzaisiro kunisuu sirosuu syzokudaimyou tousyu busyoubanngou kunibanngou sirobanngou daimyobanngou " +
		"turnsuu daimyobusyousuu kunisihairitu gameclear battle_kekka battle_b battle_t sakusen_d battle_d round b_add " +
		"b_del b_hen battle_lim_on battle_lim_off scn_mode horyo_flg aki_siro sihai_siro sihai_shuu seiatsu_shuu " +
		"seiatsu_num seizon get_err excommand_01 excommand_02 excommand_03 excommand_05 excommand_07 excommand_08 " +
		"excommand_09 excommand_10 excommand_11 excommand_12 excommand_13 excommand_14 excommand_15 excommand_16 " +
		"excommand_17 bushoforcemove charflg syzokudaimyou2 keydeadchk sirobanngou_kuni sirosihai_kuni teamno_usr " +
		"teamno_ene teamno is_read_ev is_clear_scn itembanngou is_tutorial_cmd mission_clear daimyo_adjacent " +
		"busyo_tosyu init_daimyo").Split(' ');

	// ---- buffer sizes ----
	const int SIZE_SD = 0x100000, SIZE_SW = 0x10000, SIZE_LB = 0x10000, SIZE_TKO = 0x40000, SIZE_LBN = 0x10000,
		SIZE_SFN = 0x10000, SIZE_EV = 0x10000, SIZE_BL = 0x10000, SIZE_TALK = 0x2000;
	const int STEP_MAX = 10000;		// 1回のUpdateで実行する命令の上限

	class Stmt
	{
		public int com;
		public int line;
		public string text;
		public List<string>[] regs = new List<string>[8];	// 式（トークン列）
		public string str = string.Empty, str2 = string.Empty;
		public string[] labelRegs = new string[8];			// ラベル指定のレジスタ
		public List<string> expr;
		public string label;
		public int target = -1;
		public int next = -1, end = -1;					// if連鎖 / switchブロック / sub
		public List<int> cases;
		public List<SCRIPT_WORD> words;
		public List<string> selWords;
		public List<string> selLabels;
		public List<int> selOfs;
		public int sw = -1;
		public bool nowait;
	}

	// callbacks
	static TFuncCmd[] s_funcCmd = new TFuncCmd[COM_MAX];
	static TFuncFunc[] s_funcFunc = new TFuncFunc[s_funcNames.Length];
	static TWaitCmd[] s_waitCmd = new TWaitCmd[COM_MAX];
	static TWaitAfterCmd[] s_waitAfterCmd = new TWaitAfterCmd[COM_MAX];
	static TFuncBL s_funcBL;
	static TFuncRand s_funcRand;

	// program
	static List<Stmt> s_prog = new List<Stmt>();
	static Dictionary<string, int> s_labels = new Dictionary<string, int>();
	static List<string> s_labelNames = new List<string>();
	static List<string> s_labelFiles = new List<string>();
	static List<string> s_eventLabels = new List<string>();
	static int s_loadScriptNo = -1;
	static int s_talkCount;

	// switches
	static List<int> s_swValue = new List<int>();
	static List<string> s_swName = new List<string>();
	static Dictionary<string, int> s_swIndex = new Dictionary<string, int>();
	static List<int> s_watchList = new List<int>();
	static byte[] s_talkSw = new byte[SIZE_TALK];

	// run state
	static int s_pc;
	static bool s_finished = true;
	static bool s_suspended;
	static bool s_eventFlg;
	static int s_waitFrames;
	static int s_inputJumpOfs = -1;
	static int s_afterWaitCom;
	static Stack<int> s_callStack = new Stack<int>();

	// current command
	static int[] s_reg = new int[8];
	static string s_str = string.Empty, s_str2 = string.Empty;
	static List<SCRIPT_WORD> s_words = new List<SCRIPT_WORD>();
	static List<SCRIPT_SELECT> s_selects = new List<SCRIPT_SELECT>();
	static string s_funcStr = string.Empty;
	static string s_voiceFile;
	static int s_voiceSw, s_voicePan;
	static string s_errMessage = string.Empty;

	// strings handed out through IntPtr (Shift-JIS, NUL padded)
	const int PTR_SIZE = 1024;
	static readonly IntPtr[] s_ptr = new IntPtr[12];
	static Encoding s_sjis;

	//==================================================================
	//	初期化・コールバック登録
	//==================================================================
	public static void ScriptInit()
	{
		Array.Clear(s_funcCmd, 0, s_funcCmd.Length);
		Array.Clear(s_funcFunc, 0, s_funcFunc.Length);
		Array.Clear(s_waitCmd, 0, s_waitCmd.Length);
		Array.Clear(s_waitAfterCmd, 0, s_waitAfterCmd.Length);
		s_funcBL = null;
		s_funcRand = null;
		ClearScenario();
		s_watchList.Clear();
		Array.Clear(s_talkSw, 0, s_talkSw.Length);
		s_loadScriptNo = -1;
		ResetRun(0);
		s_finished = true;
	}

	public static void SetFuncCmd(short no, TFuncCmd func) { s_funcCmd[no] = func; }
	public static void SetFuncFunc(short no, TFuncFunc func) { s_funcFunc[no] = func; }
	public static void SetWaitCmd(short no, TWaitCmd func) { s_waitCmd[no] = func; }
	public static void SetWaitAfterCmd(short no, TWaitAfterCmd func) { s_waitAfterCmd[no] = func; }
	public static void SetFuncBL(TFuncBL func) { s_funcBL = func; }
	public static void SetFuncRand(TFuncRand func) { s_funcRand = func; }

	public static int GetSizeSD() { return SIZE_SD; }
	public static int GetSizeSW() { return SIZE_SW; }
	public static int GetSizeLB() { return SIZE_LB; }
	public static int GetSizeTKO() { return SIZE_TKO; }
	public static int GetSizeLBN() { return SIZE_LBN; }
	public static int GetSizeSFN() { return SIZE_SFN; }
	public static int GetSizeEV() { return SIZE_EV; }
	public static int GetSizeBL() { return SIZE_BL; }
	public static int GetSizeTALK() { return SIZE_TALK; }

	//==================================================================
	//	シナリオの読み込み
	//==================================================================
	// the loaded scenario: its program, labels and switches
	static void ClearScenario()
	{
		s_prog.Clear();
		s_labels.Clear();
		s_labelNames.Clear();
		s_labelFiles.Clear();
		s_eventLabels.Clear();
		s_swValue.Clear();
		s_swName.Clear();
		s_swIndex.Clear();
		s_errMessage = string.Empty;
	}

	public static bool SetScript(int no, byte[] sd, byte[] sw, byte[] lb, byte[] tko, byte[] lbn, byte[] sfn, byte[] ev, byte[] bl, byte[] talkIn, byte[] talkOut)
	{
		ClearScenario();
		s_talkCount = 0;
		s_loadScriptNo = no;

		string[] names = Lines(sfn);
		for (int i = 0; i < names.Length; i++)
		{
			DeclareSw(names[i].Trim());
		}
		InitSWdata(sw);
		foreach (string e in Lines(ev))
		{
			if (e.Trim().Length > 0) s_eventLabels.Add(e.Trim());
		}

		if (talkIn != null) Array.Copy(talkIn, s_talkSw, Math.Min(talkIn.Length, s_talkSw.Length));
		if (talkOut != null) Array.Copy(s_talkSw, talkOut, Math.Min(talkOut.Length, s_talkSw.Length));

		bool ok = Compile(Lines(sd));
		ResetRun(0);
		if (!ok)
		{
			s_prog.Clear();
			s_finished = true;
			Console.Error.WriteLine("script: " + s_errMessage);
		}
		return ok;
	}

	/// 会話スイッチを保存します（シナリオ切り替え前）
	public static void SetScriptBefore(byte[] buf)
	{
		Array.Copy(s_talkSw, buf, Math.Min(buf.Length, s_talkSw.Length));
	}

	public static int GetLoadScriptNo()
	{
		return s_loadScriptNo;
	}

	static string[] Lines(byte[] buf)
	{
		if (buf == null) return new string[0];
		int len = Array.IndexOf(buf, (byte)0);
		if (len < 0) len = buf.Length;
		string text = Encoding.UTF8.GetString(buf, 0, len);
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		text = text.Replace("\r\n", "\n").Replace('\r', '\n');
		if (text.EndsWith("\n")) text = text.Substring(0, text.Length - 1);
		return text.Length > 0 ? text.Split('\n') : new string[0];
	}

	static bool Compile(string[] lines)
	{
		string file = string.Empty;
		for (int i = 0; i < lines.Length; i++)
		{
			string src = lines[i].Trim();
			if (src.Length == 0 || src.StartsWith("//") || src.StartsWith(";")) continue;
			try
			{
				if (src[0] == '*')
				{
					string name = src.Substring(1).Trim();
					NewStmt(C_LABEL, i, src);
					if (!AddLabel(name, s_prog.Count - 1, file)) return false;
				}
				else if (src[0] == '[')
				{
					CompileTalk(src, i);
				}
				else
				{
					List<string> tok = Split(src);
					string com = tok[0].ToLowerInvariant();
					int no = Array.IndexOf(s_comNames, com) + 1;
					if (no <= 0) return Error(i, "unknown command \"" + tok[0] + "\"");
					if (no == C_INCLUDE) file = tok.Count > 1 ? tok[1] : string.Empty;
					CompileCommand(no, com, tok, i, src, file);
				}
			}
			catch (FormatException e)
			{
				return Error(i, e.Message);
			}
		}
		return Link();
	}

	static Stmt NewStmt(int com, int line, string text)
	{
		Stmt st = new Stmt();
		st.com = com;
		st.line = line;
		st.text = text;
		s_prog.Add(st);
		return st;
	}

	static bool AddLabel(string name, int ofs, string file)
	{
		if (name.Length == 0 || s_labels.ContainsKey(name)) return Error(s_prog[s_prog.Count - 1].line, "bad or repeated label \"" + name + "\"");
		s_labels.Add(name, ofs);
		s_labelNames.Add(name);
		s_labelFiles.Add(file);
		return true;
	}

	static void CompileTalk(string src, int line)
	{
		int close = src.IndexOf(']');
		if (close < 0) throw new FormatException("talk without ]");
		List<string> opts = Split(src.Substring(1, close - 1));
		string text = src.Substring(close + 1).Trim();

		Stmt st = NewStmt(C_TALKSTART, line, src);
		List<string> name = new List<string>();
		SetReg(st, 'O', "-1");
		SetReg(st, 'M', s_talkCount.ToString());
		foreach (string o in opts)
		{
			int eq = o.IndexOf('=');
			string key = eq > 0 ? o.Substring(0, eq).ToLowerInvariant() : o.ToLowerInvariant();
			string val = eq > 0 ? o.Substring(eq + 1) : string.Empty;
			if (key == "chara") SetReg(st, 'L', val);
			else if (key == "layer") SetReg(st, 'O', val);
			else if (key == "mouth") SetReg(st, 'P', val);
			else if (key == "face") SetReg(st, 'X', val);
			else if (key == "add" && eq < 0) st.com = C_TALKSTARTADD;
			else if (key == "nowait" && eq < 0) st.nowait = true;
			else name.Add(o);
		}
		st.str = string.Join(" ", name);
		if (st.str == "-") st.str = string.Empty;

		st.words = new List<SCRIPT_WORD>();
		string[] parts = text.Split(new string[] { "\\n" }, StringSplitOptions.None);
		for (int i = 0; i < parts.Length; i++)
		{
			SCRIPT_WORD w;
			w.word = parts[i];
			w.fontNo = 0;
			w.fonstSize = 0;
			w.colorARGB = 0xFFFFFFFF;
			w.time = (i == parts.Length - 1 && !st.nowait) ? -1 : 0;	// 最後の行はクリック待ち
			w.rubyFlg = 0;
			st.words.Add(w);
		}
		SetReg(st, 'N', st.words.Count.ToString());
		st.sw = s_talkCount++;

		NewStmt(C_TALKEND, line, src).sw = st.sw;
	}

	static void CompileCommand(int no, string com, List<string> tok, int line, string src, string file)
	{
		Stmt st = NewStmt(no, line, src);
		switch (no)
		{
		case C_GOTO:
		case C_GOSUB:
			st.label = Arg(tok, 1);
			return;
		case C_IF:
		case C_ELSEIF:
		case C_SWGOTO:
		case C_SWVAR:
			st.expr = Expr(Rest(src, 1));
			return;
		case C_IFGOTO:
			if (tok.Count < 3) throw new FormatException("ifgoto needs EXPR LABEL");
			st.label = tok[tok.Count - 1];
			st.expr = Expr(string.Join(" ", tok.GetRange(1, tok.Count - 2)));
			return;
		case C_SWCALCU:
		case C_SWADD:
		case C_SWDEC:
		case C_SWRND:
		case C_SWMINI:
		case C_SWMAX:
		case C_SWMINIRND:
		case C_SWMAXRND:
			st.sw = SwRef(Arg(tok, 1));
			if (tok.Count > 2) st.expr = Expr(Rest(src, 2));
			else if (no == C_SWADD || no == C_SWDEC) st.expr = Expr("1");
			else throw new FormatException(com + " needs SW EXPR");
			return;
		case C_WATCHSW:
			st.sw = SwRef(Arg(tok, 1));
			return;
		case C_INCLUDE:
			return;
		case C_SUB:
			if (!AddLabel(Arg(tok, 1), s_prog.Count, file)) throw new FormatException("bad sub name");
			return;
		case C_WAIT:
			SetReg(st, 'L', Arg(tok, 1));
			return;
		case C_WAIT_INPUTJUMP:
			SetReg(st, 'L', Arg(tok, 1));
			st.label = Arg(tok, 2);
			return;
		case C_VOICESTART:
		case C_VOICESTART_SL:
			st.str = Arg(tok, 1);
			SetReg(st, 'M', tok.Count > 2 ? tok[2] : "0");
			SetReg(st, 'N', tok.Count > 3 ? tok[3] : "0");
			return;
		case C_SELECT:
			st.selWords = new List<string>();
			st.selLabels = new List<string>();
			for (int i = 1; i + 1 < tok.Count; i += 2)
			{
				st.selWords.Add(tok[i]);
				st.selLabels.Add(tok[i + 1]);
			}
			if (st.selWords.Count == 0 || tok.Count % 2 == 0) throw new FormatException("select needs TEXT LABEL pairs");
			SetReg(st, 'M', st.selWords.Count.ToString());
			NewStmt(C_SELECTEND, line, src);
			return;
		}

		// コールバックが読むレジスタ
		string sig;
		if (!s_comArgs.TryGetValue(com, out sig)) sig = string.Empty;
		string[] pos = sig.Length > 0 ? sig.Split(' ') : new string[0];
		int p = 0;
		for (int i = 1; i < tok.Count; i++)
		{
			string t = tok[i];
			int eq = t.IndexOf('=');
			string reg = null;
			if (eq > 0 && (eq + 1 >= t.Length || t[eq + 1] != '='))
			{
				string key = t.Substring(0, eq).ToUpperInvariant();
				if (key == "S" || key == "S2" || (key.Length == 1 && REGS.IndexOf(key[0]) >= 0))
				{
					reg = key;
					t = t.Substring(eq + 1);
					foreach (string s in pos) if (s.TrimEnd('&', '@') == key) reg = s;
				}
			}
			if (reg == null)
			{
				if (p >= pos.Length) throw new FormatException("too many arguments for " + com);
				reg = pos[p++];
			}
			if (reg == "S") st.str = t;
			else if (reg == "S2") st.str2 = t;
			else if (reg.EndsWith("&")) SetReg(st, reg[0], SwRef(t).ToString());
			else if (reg.EndsWith("@")) st.labelRegs[REGS.IndexOf(reg[0])] = t;
			else SetReg(st, reg[0], t);
		}
	}

	static void SetReg(Stmt st, char reg, string expr)
	{
		st.regs[REGS.IndexOf(reg)] = Expr(expr);
	}

	static string Arg(List<string> tok, int i)
	{
		if (i >= tok.Count) throw new FormatException(tok[0] + ": missing argument " + i);
		return tok[i];
	}

	static string Rest(string src, int skip)
	{
		List<string> tok = Split(src);
		if (tok.Count <= skip) throw new FormatException(tok[0] + ": missing expression");
		return string.Join(" ", tok.GetRange(skip, tok.Count - skip));
	}

	/// 空白区切り、"..." は1つの引数
	static List<string> Split(string src)
	{
		List<string> list = new List<string>();
		int i = 0;
		while (i < src.Length)
		{
			if (char.IsWhiteSpace(src[i])) { i++; continue; }
			StringBuilder sb = new StringBuilder();
			bool quote = false;
			while (i < src.Length && (quote || !char.IsWhiteSpace(src[i])))
			{
				if (src[i] == '"') quote = !quote;
				else sb.Append(src[i]);
				i++;
			}
			list.Add(sb.ToString());
		}
		return list;
	}

	/// ラベル、if連鎖、switchブロック、subの対応付け
	static bool Link()
	{
		Stack<List<int>> ifs = new Stack<List<int>>();
		Stack<Stmt> sws = new Stack<Stmt>();
		Stack<int> subs = new Stack<int>();
		for (int i = 0; i < s_prog.Count; i++)
		{
			Stmt st = s_prog[i];
			if (st.label != null && !FindLabel(st.label, out st.target)) return Error(st.line, "no label \"" + st.label + "\"");
			for (int r = 0; r < 8; r++)
			{
				int ofs;
				if (st.labelRegs[r] == null) continue;
				if (!FindLabel(st.labelRegs[r], out ofs)) return Error(st.line, "no label \"" + st.labelRegs[r] + "\"");
				st.regs[r] = new List<string> { ofs.ToString() };
			}
			if (st.selLabels != null)
			{
				st.selOfs = new List<int>();
				foreach (string l in st.selLabels)
				{
					int ofs;
					if (!FindLabel(l, out ofs)) return Error(st.line, "no label \"" + l + "\"");
					st.selOfs.Add(ofs);
				}
			}
			switch (st.com)
			{
			case C_IF:
				ifs.Push(new List<int> { i });
				break;
			case C_ELSEIF:
			case C_ENDIF:
				if (ifs.Count == 0) return Error(st.line, s_comNames[st.com - 1] + " without if");
				List<int> chain = ifs.Peek();
				s_prog[chain[chain.Count - 1]].next = i;
				chain.Add(i);
				if (st.com == C_ENDIF)
				{
					// 連鎖の各節にendifの位置を教える
					foreach (int c in chain) s_prog[c].end = i;
					ifs.Pop();
				}
				break;
			case C_SWGOTO:
				st.cases = new List<int>();
				sws.Push(st);
				break;
			case C_SWVAR:
			case C_SWDEF:
				if (sws.Count == 0) return Error(st.line, s_comNames[st.com - 1] + " without swgoto");
				sws.Peek().cases.Add(i);
				break;
			case C_BREAKSW:
				if (sws.Count == 0) return Error(st.line, "breaksw without swgoto");
				if (i + 1 >= s_prog.Count || (s_prog[i + 1].com != C_SWVAR && s_prog[i + 1].com != C_SWDEF))
				{
					sws.Pop().end = i + 1;	// 後に節が続かないbreakswでブロックが終わる
				}
				break;
			case C_SUB:
				subs.Push(i);
				break;
			case C_SUBEND:
				if (subs.Count > 0) s_prog[subs.Pop()].end = i + 1;
				break;
			}
		}
		if (ifs.Count > 0) return Error(s_prog[ifs.Peek()[0]].line, "if without endif");
		if (sws.Count > 0) return Error(sws.Peek().line, "swgoto without a closing breaksw");
		if (subs.Count > 0) return Error(s_prog[subs.Peek()].line, "sub without subend");

		// breaksw の飛び先 = そのブロックの終わり
		Stack<Stmt> open = new Stack<Stmt>();
		for (int i = 0; i < s_prog.Count; i++)
		{
			Stmt st = s_prog[i];
			if (st.com == C_SWGOTO) open.Push(st);
			else if (st.com == C_BREAKSW)
			{
				st.end = open.Peek().end;
				if (st.end == i + 1) open.Pop();
			}
		}
		return true;
	}

	static bool FindLabel(string name, out int ofs)
	{
		return s_labels.TryGetValue(name.TrimStart('*'), out ofs);
	}

	static bool Error(int line, string message)
	{
		s_errMessage = "line " + (line + 1) + ": " + message;
		return false;
	}

	//==================================================================
	//	実行
	//==================================================================
	static void ResetRun(int ofs)
	{
		s_pc = ofs;
		s_finished = s_prog.Count == 0;
		s_suspended = false;
		s_waitFrames = 0;
		s_inputJumpOfs = -1;
		s_afterWaitCom = 0;
		s_callStack.Clear();
		s_voiceFile = null;
	}

	/// 1フレーム分進めます。シナリオが続いていればtrue
	public static bool Update(bool isKey)
	{
		if (s_finished) return false;
		if (s_suspended) return true;

		for (int step = 0; step < STEP_MAX; step++)
		{
			// 実行後の待ち
			if (s_afterWaitCom != 0)
			{
				TWaitAfterCmd after = s_waitAfterCmd[s_afterWaitCom];
				if (!IsJumpCheck() && after != null && after()) return true;
				s_afterWaitCom = 0;
			}
			// フレーム待ち
			if (s_waitFrames > 0)
			{
				if (IsJumpCheck()) s_waitFrames = 0;
				else if (isKey && s_inputJumpOfs >= 0)
				{
					s_pc = s_inputJumpOfs;
					s_waitFrames = 0;
				}
				else
				{
					s_waitFrames--;
					return true;
				}
			}
			s_inputJumpOfs = -1;

			if (s_pc < 0 || s_pc >= s_prog.Count)
			{
				s_finished = true;
				return false;
			}
			Stmt st = s_prog[s_pc];

			// 実行前の待ち
			TWaitCmd wait = s_waitCmd[st.com];
			if (wait != null && !IsJumpCheck() && wait()) return true;

			bool yield = Execute(st);
			if (s_finished) return false;
			if (s_waitAfterCmd[st.com] != null) s_afterWaitCom = st.com;
			if (yield || s_suspended) return true;
		}
		return true;
	}

	static bool IsJumpCheck()
	{
		return s_waitCmd[0] != null && s_waitCmd[0]();
	}

	/// 1命令を実行します。フレームを終える命令ならtrue
	static bool Execute(Stmt st)
	{
		int next = s_pc + 1;
		bool stopEvent = s_eventFlg;

		// レジスタを設定してコールバック
		for (int r = 0; r < 8; r++)
		{
			s_reg[r] = st.regs[r] != null ? Eval(st.regs[r]) : 0;
		}
		s_str = st.str;
		s_str2 = st.str2;
		s_words.Clear();
		if (st.words != null) s_words.AddRange(st.words);
		if ((st.com == C_TALKSTART || st.com == C_TALKSTARTADD) && s_voiceFile != null) s_reg[REGS.IndexOf('Y')] = 1;
		if (st.com == C_SELECT)
		{
			s_selects.Clear();
			for (int i = 0; i < st.selWords.Count; i++)
			{
				SCRIPT_SELECT sel;
				sel.ofs = (uint)st.selOfs[i];
				sel.selectWord = st.selWords[i];
				s_selects.Add(sel);
			}
			s_reg[1] = s_selects.Count;
		}
		if (s_funcCmd[st.com] != null) s_funcCmd[st.com]();

		switch (st.com)
		{
		case C_GOTO:
			next = st.target;
			break;
		case C_GOSUB:
			s_callStack.Push(next);
			next = st.target;
			break;
		case C_SUB:
			next = st.end;
			break;
		case C_SUBEND:
			if (s_callStack.Count == 0)
			{
				Error(st.line, "subend without gosub");
				s_finished = true;
				return false;
			}
			next = s_callStack.Pop();
			break;
		case C_IF:
			if (Eval(st.expr) == 0)
			{
				// 偽なら次のelseif/endifへ
				int j = st.next;
				while (s_prog[j].com == C_ELSEIF && Eval(s_prog[j].expr) == 0) j = s_prog[j].next;
				next = j + 1;
			}
			break;
		case C_ELSEIF:
			next = st.end + 1;		// 前の節を実行してきた
			break;
		case C_IFGOTO:
			if (Eval(st.expr) != 0) next = st.target;
			break;
		case C_SWGOTO:
			{
				// 同じ値のswvarへ、無ければswdefへ、それも無ければブロックの後へ
				int val = Eval(st.expr);
				int def = -1;
				next = -1;
				foreach (int c in st.cases)
				{
					if (s_prog[c].com == C_SWDEF) def = c + 1;
					else if (next < 0 && Eval(s_prog[c].expr) == val) next = c + 1;
				}
				if (next < 0) next = def >= 0 ? def : st.end;
			}
			break;
		case C_BREAKSW:
			next = st.end;
			break;
		case C_SWCALCU:
			SetSwData(st.sw, Eval(st.expr));
			break;
		case C_SWADD:
			SetSwData(st.sw, GetSwData(st.sw) + Eval(st.expr));
			break;
		case C_SWDEC:
			SetSwData(st.sw, GetSwData(st.sw) - Eval(st.expr));
			break;
		case C_SWRND:
			SetSwData(st.sw, Rand(Eval(st.expr)));
			break;
		case C_SWMINI:
			SetSwData(st.sw, Math.Min(GetSwData(st.sw), Eval(st.expr)));
			break;
		case C_SWMAX:
			SetSwData(st.sw, Math.Max(GetSwData(st.sw), Eval(st.expr)));
			break;
		case C_SWMINIRND:
			SetSwData(st.sw, Math.Min(GetSwData(st.sw), Rand(Eval(st.expr))));
			break;
		case C_SWMAXRND:
			SetSwData(st.sw, Math.Max(GetSwData(st.sw), Rand(Eval(st.expr))));
			break;
		case C_WATCHSW:
			AddWatchList(st.sw);
			break;
		case C_WAIT:
			s_waitFrames = s_reg[0];
			break;
		case C_WAIT_INPUTJUMP:
			s_waitFrames = s_reg[0];
			s_inputJumpOfs = st.target;
			break;
		case C_JUMP:
			s_pc = next;
			return true;
		case C_VOICESTART:
		case C_VOICESTART_SL:
			s_voiceFile = st.str;
			s_voiceSw = s_reg[1];
			s_voicePan = s_reg[2];
			break;
		case C_TALKSTART:
		case C_TALKSTARTADD:
			s_voiceFile = null;		// 指定ボイスはこの台詞で使用済み
			break;
		case C_TALKEND:
			if (st.sw >= 0 && st.sw / 8 < s_talkSw.Length) s_talkSw[st.sw / 8] |= (byte)(1 << (st.sw % 8));
			break;
		case C_SELECTEND:
			next = s_reg[0];		// コールバックが SetCmdL した選択先
			break;
		case C_EVENTEND:
			if (stopEvent)
			{
				// イベント再生中はここで止まり、次のジャンプを待つ
				s_pc = next;
				s_suspended = true;
				return true;
			}
			break;
		case C_EXIT:
		case C_END:
			s_finished = true;
			return false;
		}
		s_pc = next;
		return false;
	}

	static int Rand(int max)
	{
		if (max <= 0) return 0;
		return s_funcRand != null ? s_funcRand(max) : new Random().Next(max);
	}

	//==================================================================
	//	式
	//==================================================================
	static List<string> Expr(string src)
	{
		List<string> tok = new List<string>();
		int i = 0;
		while (i < src.Length)
		{
			char c = src[i];
			if (char.IsWhiteSpace(c)) { i++; continue; }
			int st = i;
			if (char.IsDigit(c))
			{
				while (i < src.Length && char.IsDigit(src[i])) i++;
			}
			else if (char.IsLetter(c) || c == '_' || c > 0x7F)
			{
				while (i < src.Length && (char.IsLetterOrDigit(src[i]) || src[i] == '_' || src[i] > 0x7F)) i++;
				string name = src.Substring(st, i - st);
				if (i < src.Length && src[i] == '(')
				{
					// 関数呼び出し: 名前と括弧内の文字列をそのまま
					int depth = 0, j = i;
					for (; j < src.Length; j++)
					{
						if (src[j] == '(') depth++;
						else if (src[j] == ')' && --depth == 0) break;
					}
					if (j >= src.Length) throw new FormatException("missing ) in \"" + src + "\"");
					if (Array.IndexOf(s_funcNames, name.ToLowerInvariant()) < 0) throw new FormatException("unknown function \"" + name + "\"");
					tok.Add(name.ToLowerInvariant() + "(" + src.Substring(i + 1, j - i - 1));
					i = j + 1;
					continue;
				}
				if (!s_swIndex.ContainsKey(name)) DeclareSw(name);
			}
			else
			{
				i++;
				if (i < src.Length && "<>=!&|".IndexOf(c) >= 0 && "=&|".IndexOf(src[i]) >= 0) i++;
			}
			tok.Add(src.Substring(st, i - st));
		}
		if (tok.Count == 0) throw new FormatException("empty expression");
		return tok;
	}

	static List<string> s_evTok;
	static int s_evPos;

	static int Eval(List<string> tok)
	{
		List<string> saveTok = s_evTok;
		int savePos = s_evPos;
		s_evTok = tok;
		s_evPos = 0;
		int v = EvalBinary(0);
		s_evTok = saveTok;
		s_evPos = savePos;
		return v;
	}

	static readonly string[][] s_ops = {
		new[] { "||" }, new[] { "&&" }, new[] { "==", "=", "!=" }, new[] { "<", "<=", ">", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" },
	};

	static int EvalBinary(int level)
	{
		if (level >= s_ops.Length) return EvalUnary();
		int v = EvalBinary(level + 1);
		while (s_evPos < s_evTok.Count && Array.IndexOf(s_ops[level], s_evTok[s_evPos]) >= 0)
		{
			string op = s_evTok[s_evPos++];
			int r = EvalBinary(level + 1);
			switch (op)
			{
			case "||": v = (v != 0 || r != 0) ? 1 : 0; break;
			case "&&": v = (v != 0 && r != 0) ? 1 : 0; break;
			case "==":
			case "=": v = v == r ? 1 : 0; break;
			case "!=": v = v != r ? 1 : 0; break;
			case "<": v = v < r ? 1 : 0; break;
			case "<=": v = v <= r ? 1 : 0; break;
			case ">": v = v > r ? 1 : 0; break;
			case ">=": v = v >= r ? 1 : 0; break;
			case "+": v = v + r; break;
			case "-": v = v - r; break;
			case "*": v = v * r; break;
			case "/": v = r != 0 ? v / r : 0; break;
			case "%": v = r != 0 ? v % r : 0; break;
			}
		}
		return v;
	}

	static int EvalUnary()
	{
		if (s_evPos >= s_evTok.Count) return 0;
		string t = s_evTok[s_evPos++];
		if (t == "-") return -EvalUnary();
		if (t == "!") return EvalUnary() == 0 ? 1 : 0;
		if (t == "(")
		{
			int v = EvalBinary(0);
			if (s_evPos < s_evTok.Count && s_evTok[s_evPos] == ")") s_evPos++;
			return v;
		}
		if (char.IsDigit(t[0])) return int.Parse(t);
		int paren = t.IndexOf('(');
		if (paren > 0)
		{
			int no = Array.IndexOf(s_funcNames, t.Substring(0, paren));
			if (s_funcFunc[no] == null)
			{
				s_errMessage = "function " + t.Substring(0, paren) + " is not registered";
				return 0;
			}
			s_funcStr = t.Substring(paren + 1);
			return s_funcFunc[no]();
		}
		return GetSwDataStr(t);
	}

	//==================================================================
	//	コマンド情報（コールバックから参照）
	//==================================================================
	public static int GetCmdL() { return s_reg[0]; }
	public static int GetCmdM() { return s_reg[1]; }
	public static int GetCmdN() { return s_reg[2]; }
	public static int GetCmdO() { return s_reg[3]; }
	public static int GetCmdP() { return s_reg[4]; }
	public static int GetCmdX() { return s_reg[5]; }
	public static int GetCmdY() { return s_reg[6]; }
	public static int GetCmdZ() { return s_reg[7]; }
	public static void SetCmdL(int l) { s_reg[0] = l; }
	public static IntPtr GetCmdStr() { return Ptr(0, s_str, 260); }
	public static IntPtr GetCmdStr2() { return Ptr(1, s_str2, 260); }

	public static IntPtr GetCmdWordWord(ushort i) { return Ptr(2, i < s_words.Count ? s_words[i].word : string.Empty, 512); }
	public static int GetCmdWordFontNo(ushort i) { return i < s_words.Count ? s_words[i].fontNo : 0; }
	public static int GetCmdWordFontSize(ushort i) { return i < s_words.Count ? s_words[i].fonstSize : 0; }
	public static uint GetCmdWordColorARGB(ushort i) { return i < s_words.Count ? s_words[i].colorARGB : 0; }
	public static int GetCmdWordTime(ushort i) { return i < s_words.Count ? s_words[i].time : 0; }
	public static int GetCmdWordRubyFlg(ushort i) { return i < s_words.Count ? s_words[i].rubyFlg : 0; }

	public static int GetCmdSelectOfs(ushort i) { return i < s_selects.Count ? (int)s_selects[i].ofs : 0; }
	public static IntPtr GetCmdSelectWord(ushort i) { return Ptr(3, i < s_selects.Count ? s_selects[i].selectWord : string.Empty, 128); }

	public static IntPtr GetOrderVoiceFile() { return Ptr(4, s_voiceFile ?? string.Empty, 64); }
	public static int GetOrderVoiceSW() { return s_voiceSw; }
	public static int GetOrderVoicePan() { return s_voicePan; }

	public static IntPtr GetFuncStr() { return Ptr(5, s_funcStr, 256); }

	/// 文字列をShift-JISにしてNUL埋めのバッファで渡します
	static IntPtr Ptr(int slot, string s, int size)
	{
		if (s_sjis == null)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			s_sjis = Encoding.GetEncoding(932);
		}
		if (s_ptr[slot] == IntPtr.Zero) s_ptr[slot] = Marshal.AllocHGlobal(PTR_SIZE);
		byte[] buf = new byte[PTR_SIZE];
		byte[] bytes = s_sjis.GetBytes(s ?? string.Empty);
		Array.Copy(bytes, buf, Math.Min(bytes.Length, size - 1));
		Marshal.Copy(buf, 0, s_ptr[slot], PTR_SIZE);
		return s_ptr[slot];
	}

	//==================================================================
	//	ジャンプ
	//==================================================================
	public static void JumpScriptOfs(int ofs)
	{
		ResetRun(ofs);
	}

	public static bool JumpScriptLblName(string name)
	{
		int end = name.IndexOf('\0');
		if (end >= 0) name = name.Remove(end);
		int ofs;
		if (!FindLabel(name, out ofs)) return false;
		ResetRun(ofs);
		if (s_funcBL != null) s_funcBL();
		return true;
	}

	/// 現在位置から始まるブロック（次のsetblocklabel）へ移動します
	public static bool BLJump()
	{
		int com = Array.IndexOf(s_comNames, "setblocklabel") + 1;
		for (int i = Math.Max(s_pc, 0); i < s_prog.Count; i++)
		{
			if (s_prog[i].com == com)
			{
				ResetRun(i);
				return true;
			}
		}
		return false;
	}

	//==================================================================
	//	スイッチ
	//==================================================================
	static int DeclareSw(string name)
	{
		int no = s_swValue.Count;
		s_swValue.Add(0);
		s_swName.Add(name);
		if (name.Length > 0 && !s_swIndex.ContainsKey(name)) s_swIndex.Add(name, no);
		return no;
	}

	static int SwRef(string t)
	{
		int no;
		if (int.TryParse(t, out no)) return no;
		if (!s_swIndex.TryGetValue(t, out no)) no = DeclareSw(t);
		return no;
	}

	public static int GetSwData(int idx)
	{
		return (idx >= 0 && idx < s_swValue.Count) ? s_swValue[idx] : 0;
	}

	public static void SetSwData(int idx, int val)
	{
		if (idx < 0) return;
		while (s_swValue.Count <= idx) DeclareSw(string.Empty);
		s_swValue[idx] = val;
	}

	/// 名前のスイッチの値。無ければ int.MinValue
	public static int GetSwDataStr(string name)
	{
		int no;
		if (name == null || !s_swIndex.TryGetValue(name.Trim(), out no)) return int.MinValue;
		return s_swValue[no];
	}

	public static IntPtr GetSwName(int idx)
	{
		return Ptr(6, (idx >= 0 && idx < s_swName.Count) ? s_swName[idx] : string.Empty, 64);
	}

	/// スイッチの値を _sw の形（1行1整数）のバッファから設定し直します
	public static void InitSWdata(byte[] inBuf)
	{
		for (int i = 0; i < s_swValue.Count; i++) s_swValue[i] = 0;
		string[] lines = Lines(inBuf);
		for (int i = 0; i < lines.Length; i++)
		{
			int v;
			if (int.TryParse(lines[i].Trim(), out v)) SetSwData(i, v);
		}
	}

	/// SLGモード（スイッチ0番 SW_SLG_MODE）
	public static void SetSlgMode(int mode)
	{
		SetSwData(0, mode);
	}

	public static void SetEventFlg(bool on)
	{
		s_eventFlg = on;
	}

	public static bool IsTalkSW(int no)
	{
		if (no < 0 || no / 8 >= s_talkSw.Length) return false;
		return (s_talkSw[no / 8] & (1 << (no % 8))) != 0;
	}

	// 監視スイッチ
	public static int GetWatchList(int idx)
	{
		return (idx >= 0 && idx < s_watchList.Count) ? s_watchList[idx] : -1;
	}
	public static void InitWatchList() { s_watchList.Clear(); }
	public static void AddWatchList(int n) { if (!s_watchList.Contains(n)) s_watchList.Add(n); }
	public static void DelWatchList(int n) { s_watchList.Remove(n); }
	public static void ResetWatchSw()
	{
		foreach (int n in s_watchList) SetSwData(n, 0);
	}

	//==================================================================
	//	ラベル・メッセージ
	//==================================================================
	public static IntPtr GetLabelName(int idx)
	{
		return Ptr(7, (idx >= 0 && idx < s_labelNames.Count) ? s_labelNames[idx] : string.Empty, 64);
	}
	public static IntPtr GetLabelFName(int idx)
	{
		return Ptr(8, (idx >= 0 && idx < s_labelFiles.Count) ? s_labelFiles[idx] : string.Empty, 64);
	}
	public static IntPtr GetEventDataLabel(int idx)
	{
		return Ptr(9, (idx >= 0 && idx < s_eventLabels.Count) ? s_eventLabels[idx] : string.Empty, 64);
	}

	public static void GetErrMessage(StringBuilder sb, string pstr)
	{
		sb.Append(pstr);
		sb.Append(s_errMessage);
	}

	public static void GetRunMessage(StringBuilder sb)
	{
		if (s_pc >= 0 && s_pc < s_prog.Count)
		{
			sb.Append("line " + (s_prog[s_pc].line + 1) + ": " + s_prog[s_pc].text);
		}
		else
		{
			sb.Append(s_finished ? "end" : "line -");
		}
	}
}
