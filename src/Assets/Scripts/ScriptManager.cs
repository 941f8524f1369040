/*
 * Drives the scenario script through the static script calls from a single persistent instance.
 * SetScriptFunc picks a script, saves the talk buffer and starts eight asynchronous file loads.
 * Each load sets its own bit in a flag byte. Every frame, Update first runs ScriptInit once to
 * size the buffers. ScriptUpdate then waits for ADV creation, scene loading and all eight bits.
 * After that it hands the buffers to script.SetScript and jumps to the saved label. It then steps
 * the script while the game mode is an ADV state. When the script ends, it goes through
 * END_RESERVE_ADV to choose a scene change. The static methods reach state through s_Instance,
 * which Start sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シナリオの管理、制御を行います作品制作用です
/// </summary>
public class ScriptManager : ScriptDLL
{
	/// <summary>
	/// Indexed by SCROPT_NO, so MAIN gives "main" and TUTORIAL gives "tutorial"; the order must
	/// match the enum.
	/// </summary>
	public static string[] SCRIPT_FILE_NAME = { "main", "tutorial" };
	/// <summary>
	/// Talk-switch paths, indexed the same way as SCRIPT_FILE_NAME.
	/// </summary>
	public static string[] SCRIPT_FILE_TALKSW = { "sys\\tksw00.dat", "sys\\tkswTU.dat" };

	public static bool AP1_CHECK_FLG = false;

	/// <summary>
	/// ゲームモードの状態
	/// </summary>
	public enum GAME_MODE_STATE : byte
	{
		/// <summary>通常のADV</summary>
		PLAY_ADV,
		/// <summary>イベント用のADV</summary>
		PLAY_EV_ADV,
		/// <summary>チュートリアル用のADV</summary>
		PLAY_TUTORIAL_ADV,
		/// <summary>ゲーム終了ADV(通常ADV終わった)</summary>
		END_ADV,
		PLAY_SLG,    // SLGを動かしています
		/// <summary>体験版ADVの時に終了予約を出来るように状態追加</summary>
		END_RESERVE_ADV,
		/// <summary>体験版ADV</summary>
		PLAY_TRIAL_ADV,
		TITLE_PLAY_ADV,	// タイトルから再生するADV
	};

	/// <summary>
	/// 体験版ADVの終了タイプ
	/// </summary>
	private enum ADVExitType
	{
		/// <summary>非体験版ADV</summary>
		NON,
		/// <summary>体験版の終了方法〜チュートリアル終了〜</summary>
		TUTORIAL,
		/// <summary>体験版の終了方法〜挑戦終了〜</summary>
		TRIAL,
		/// <summary>体験版の終了方法〜ゲームオーバー〜</summary>
		GAMEOVER
	};

	/// <summary>
	/// シナリオファイル呼び出し方法です
	/// </summary>
	public enum SCROPT_NO
	{
		MAIN,
		TUTORIAL,

		/// <summary>
		/// MAX means no script: m_scriptNo starts here, the path getters return null for it, and
		/// SetScriptFunc turns it down. As an index it would be one past the end of both file
		/// arrays.
		/// </summary>
		MAX
	};

	public enum EV_JUMP_TYPE
	{
		EV_JUMP_NON,
		EV_JUMP_DEBUG,
		EV_JUMP_GIFT,
		EV_JUMP_EV,
	};
	/// <summary>
	/// ADVの種別
	/// </summary>
	public enum ADV_TYPE_STATE
	{
		NON,			// 指定なし
		COUNTRY,		// 国単位
		CHARACTOR,		// シナリオキャラ
	};
	/// <summary>
	/// ADVの終了状況です
	/// </summary>
	public enum SCRIPT_ENDING
	{
		S_E_ALL_CLEAR,
		S_E_CLEAR,
		S_E_TIME_OUT,
		S_E_OVER
	};

	public enum SCRIPT_MODE
	{
		SLG_M_TEST,
		SLG_M_KOUSIN,        // 攻防トップ
		SLG_GUNBI_TOP,        // 軍備トップ
		SLG_NAISEI_TOP,        // 内政トップ
		SLG_SEIRYAKU_TOP,        // 政略トップ
		SLG_SAKUSEN_TOP,        // 作戦トップ
		SLG_KOKUNAI_S,
		SLG_KOKUNAI_E,

		SLG_MEET,

		SLG_KASSEN_TOP,
		SLG_BATTLE_TOP,
		SLG_BATTLE_END,
		SLG_GAME_END,

		//絵コンテエディタ用
		SLG_EVBATTLE_END

	};

	/// <summary>
	/// シナリオスリーブ変数
	/// 持つもの
	/// </summary>
	public enum SW_SLG
	{
		SW_SLG_MODE = 0,  //現在のモード
		SW_SLG_CHAR,   //主人公
		SW_SLG_MODEFLG,  //現在の主人公に対するフラグ    1:健康状態 2:登場フラグ
	}

	/// <summary>
	/// Startになった時にセットしています
	/// </summary>
	private static ScriptManager s_Instance = null;

	private ScriptManager.SCRIPT_MODE m_oldMode;

	/// <summary>ゲームモードの状態</summary>
	private ScriptManager.GAME_MODE_STATE m_gameModeState = ScriptManager.GAME_MODE_STATE.PLAY_SLG;

	/// <summary>
	/// Update calls ScriptInit until this is true; ScriptInit sets it after making the buffers.
	/// </summary>
	private bool m_isInit = false;
	/// <summary>
	/// Bit n is set when file n of the eight has been copied into its buffer. 255 means all eight
	/// are loaded, e.g. 0b00000101 = 5 means only files 0 and 2 have arrived.
	/// </summary>
	private byte m_flagsEndScriptLoad = 0;
	/// <summary>シーン切り替え時にシナリオの再読み込みが必要か</summary>
	private bool m_isReLoadScript = false;

	// ドライイン後にターゲットにJumpさせる時に使用
	private string m_labelName = string.Empty;

	/// <summary>体験版ADVの終了タイプ</summary>
	private ADVExitType m_advExitType = ADVExitType.NON;

	// 本データ
	private byte[] bufSD;   // スクリプト実行情報
	/// <summary>
	/// Each buffer gets its size once in ScriptInit from the matching script.GetSize call, and
	/// LoadScriptDataAsync copies its file in at offset 0.
	/// </summary>
	private byte[] bufSW;   // スクリプトスイッチ
	private byte[] bufLB;   // スクリプトラベル情報
	private byte[] bufTKO;  // 文字列情報
	private byte[] bufLBN;  // ラベル名テーブル
	private byte[] bufSFN;  // SWの名前
	private byte[] bufEV;   // イベントラベル情報
	private byte[] bufBL;   // 文字列表示機能演出用データ
	//会話スイッチ
	private byte[] bufTalk;

	/// <summary>
	/// SetWaitCreateADV sets WAIT, SetScriptScene turns WAIT into END_WAIT, and ScriptUpdate pauses
	/// until then, so stepping resumes one frame after the ADV scene registers itself.
	/// </summary>
	private WaitADVCreate m_waitADVCreate = WaitADVCreate.NON_WAIT;
	private enum WaitADVCreate
	{
		WAIT,
		END_WAIT,
		NON_WAIT,
	}
	private SCROPT_NO m_scriptNo = SCROPT_NO.MAX;

	#region public method
	/// <summary>
	/// AudioManagerなどシナリオに必要な情報を入力します
	/// </summary>
	public static void SetScriptScene(ADVMain main, ADVCharaControl charaCtl, ADVBg bg, ADVEffect efc, ADVSelect select, ADVAudioManager sound)
	{
		SetSceneADV(main, charaCtl, bg, efc, select, sound);
		// Only a pending WAIT moves on; if no wait was requested, the state is left unchanged.
		if (s_Instance.m_waitADVCreate == WaitADVCreate.WAIT)
		{
			s_Instance.m_waitADVCreate = WaitADVCreate.END_WAIT;
		}
	}

	/// <summary>
	/// escキー押した時にシナリオの情報をリセットします
	/// </summary>
	public static void ResetScriptScene()
	{
		ResetSceneADV();
	}
	/// <summary>
	/// 再生するシナリオを決めます
	/// </summary>
	public static bool SetScriptFunc(SCROPT_NO scriptNo)
	{
		// 挙動が変だったので追加
		if (scriptNo == SCROPT_NO.MAX) return false;

		bool ret = false;
		// The script number must be set first, because ScriptLoad builds its file paths from it
		// through GetScriptPath.
		s_Instance.SetScriptNo(scriptNo);
		byte[] buf = new byte[script.GetSizeTALK()];
		script.SetScriptBefore(buf);
		s_Instance.ScriptTalkSave(buf);

		ClearHistory();

		// Only starts the loads and marks a reload; the DLL gets the script later in ScriptUpdate,
		// once all eight bits are set.
		s_Instance.ScriptLoad();
		//スクリプト会話スイッチロード
		s_Instance.ScriptTalkLoad();

		return ret;
	}

	/// <summary>
	/// シナリオの指定の位置から再生をします
	/// </summary>
	public static void ScriptJump(SCROPT_NO scriptNo, string labelName, bool isADVJump = false, bool trialADV = false)
	{
		// The label is saved first. If another script must load, ScriptUpdate jumps to it once
		// loading ends; if this script is already loaded, the jump happens at once.
		s_Instance.SetLabelName(labelName);
		if (script.GetLoadScriptNo() != (int)scriptNo)
		{
			SetScriptFunc(scriptNo);
		}
		else
		{
			s_Instance.SetJumpScript(labelName);
		}
		// Through SetGameModeState this also switches on the script's event flag.
		SetGameModeState(GAME_MODE_STATE.PLAY_EV_ADV);
		if (isADVJump)
		{
			SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.ADV, SceneManager.TRANS_EFFECT.NONE);
		}
	}

	/// <summary>
	/// シナリオの本編を始めから再生をします
	/// </summary>
	public static void ScriptStartUp(SCROPT_NO scriptNo)
	{
		script.ResetWatchSw();
		SetScriptFunc(scriptNo);
	}
	/// <summary>
	/// シナリオを終了を行います
	/// </summary>
	public static void ScriptFinish()
	{
	}

	/// <summary>
	/// チュートリアル用の開始をさせます
	/// </summary>
	public static void TeachingStart(int tutoNo)
	{
		// Clears watched switches before the tutorial script is set, as ScriptStartUp does.
		script.ResetWatchSw();
		if (SetScriptFunc(SCROPT_NO.TUTORIAL))
		{
			// シナリオのSLGモードをセット
			script.SetSlgMode(tutoNo);
			SetGameModeState(GAME_MODE_STATE.PLAY_TUTORIAL_ADV);
			SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.ADV, SceneManager.TRANS_EFFECT.NONE);
		}
	}

	/// <summary>
	///  ScriptManager情報を返す
	/// </summary>
	public static ScriptManager GetInstance()
	{
		return s_Instance;
	}

	/// <summary>
	///  ADVにモードの切り替えを行います
	/// </summary>
	public static void TransitionADV(SCRIPT_MODE mode, byte isGunyu)
	{
	}
	/// <summary>
	/// ADVにモードの切り替えを行います
	/// </summary>
	public static void TransitionADV(SCRIPT_MODE mode, byte isGunyu, int chara, string pLabel = null, bool bSwitch = false)
	{
	}
	/// <summary>
	/// SLGにモードの切り替えを行います
	/// </summary>
	/// <param name = "ready_ending"></param>
	public static void TransitionSLG(ref int ready_ending)
	{
	}

	/// <summary>
	/// 　談笑にモードの切り替えを行います
	/// </summary>
	/// <param name = "ready_ending"></param>
	public static void TransitionKSN(ref int ready_ending)
	{
	}

	/// <summary>
	/// シナリオセーブを行います作品制作では調整して下さい
	/// </summary>
	public static void ScriptSlotSave(string path)
	{
	}
	/// <summary>
	/// シナリオのロードを行います
	//pathはシナリオのマネージャをセーブした時のファイルから持ってくる
	/// </summary>
	public static void ScriptSlotLoad(string path)
	{
	}

	/// <summary>
	/// スイッチがONOFFの取得をしますTrue　ON導通してます
	/// trueの時は進みます
	/// </summary>
	public static bool IsScriptTalk(int no)
	{
		return script.IsTalkSW(no);
	}

	/// <summary>
	/// 現在の会話文を取得します
	/// </summary>
	public static script.MES_HISTORY GetScriptHistory(int index)
	{
		// An index below 0 or at least the history count gives a cleared MES_HISTORY rather than
		// an exception.
		if (index < 0 || index >= m_history.Count)
		{
			script.MES_HISTORY t = new script.MES_HISTORY();
			t.clear();
			return t;
		}
		return m_history[index];
	}

	/// <summary>
	/// 現在の会話履歴の件数を取得します
	/// </summary>
	public static int GetScriptHistorySize()
	{
		return GetHistorySize();
	}

	public static void AP1_CHECK_INIT()
	{
	}

	/// <summary>
	/// AP1でADVを動かしているかどうか
	/// </summary>
	public static bool IsCheckVerAP1()
	{
		return AP1_CHECK_FLG;
	}

	/// <summary>
	/// シナリオ本動かすか桃色ハート動かすかその時に使用します
	/// デフォルトはMODE_STATE.PLAY_SLGです
	/// EV_ADVはシナリオは１ずつしか進まないようにスイッチいれます
	/// その情報だけはいつでも使用してください
	/// </summary>
	/// <returns>ゲームモードの状態</returns>
	public static GAME_MODE_STATE GetGameModeState()
	{
		// Until Start has set s_Instance, the default PLAY_SLG is reported.
		if (s_Instance == null)
		{
			return GAME_MODE_STATE.PLAY_SLG;
		}
		return s_Instance.m_gameModeState;
	}
	/// <summary>
	/// ゲームモードの状態を設定
	/// デフォルトはMODE_STATE.PLAY_SLGです
	/// EV_ADVはシナリオは１ずつしか進まないようにスイッチいれます
	/// その情報だけはいつでも使用してください
	/// </summary>
	public static void SetGameModeState(GAME_MODE_STATE mode)
	{
		// Calls made before Start sets s_Instance are ignored, so the event flag is not touched
		// either.
		if (s_Instance == null)
		{
			return;
		}

		// The event flag is on only for PLAY_EV_ADV; any other mode turns it off.
		if (mode == GAME_MODE_STATE.PLAY_EV_ADV)
		{
			script.SetEventFlg(true);
		}
		else
		{
			script.SetEventFlg(false);
		}
		s_Instance.m_gameModeState = mode;
	}

	/// <summary>シナリオスクリプトのファイルパスを返す</summary>
	public static string GetScriptPath()
	{
		// Casting the enum to int picks the entry; MAX returns null first and never reaches the
		// array.
		if (s_Instance.GetScriptNo() == SCROPT_NO.MAX) return null;
		return SCRIPT_FILE_NAME[(int)s_Instance.GetScriptNo()];
	}
	public static string GetTalkSWPath()
	{
		if (s_Instance.GetScriptNo() == SCROPT_NO.MAX) return null;
		return SCRIPT_FILE_TALKSW[(int)s_Instance.GetScriptNo()];
	}

	/// <summary>
	/// スイッチ情報を取得
	/// </summary>
	public static int GetScriptSwData(int idx)
	{
		return script.GetSwData(idx);
	}
	/// <summary>
	/// スイッチ情報を取得
	/// </summary>
	public static int GetScriptSwData(string name)
	{
		return script.GetSwDataStr(name);
	}
	/// <summary>
	/// スイッチ名を取得
	/// </summary>
	public static string GetScriptSwName(int idx)
	{
		string str = IntPtrToString(script.GetSwName(idx), 64);
		return str;
	}

	/// <summary>
	/// ADV・SLG共通のラベル名を取得
	/// </summary>
	public static string GetScriptLabelName(int idx)
	{
		string str = IntPtrToString(script.GetLabelName(idx), 64);
		return str;
	}

	/// <summary>
	/// ADV・SLG共通のファイル名を取得
	/// </summary>
	public static string GetScriptLabelFName(int idx)
	{
		string str = IntPtrToString(script.GetLabelFName(idx), 64);
		return str;
	}

	/// <summary>
	/// ADVの指定したイベントラベルの名前を取得
	/// </summary>
	public static string GetStringEventDataLabel(int idx)
	{
		string str = IntPtrToString(script.GetEventDataLabel(idx), 64);
		return str;
	}

	/// <summary>
	/// 監視スイッチリストを取得
	/// </summary>
	public static int GetScriptWatchList(int idx)
	{
		return script.GetWatchList(idx);
	}
	/// <summary>
	/// 監視スイッチリストを初期化
	/// </summary>
	public static void ScriptInitWatchList()
	{
		script.InitWatchList();
	}
	/// <summary>
	/// 監視スイッチに追加する。
	/// </summary>
	public static void ScriptAddWatchList(int n)
	{
		script.AddWatchList(n);
	}
	/// <summary>
	/// 監視スイッチから削除する。
	/// </summary>
	public static void ScriptDelWatchList(int n)
	{
		script.DelWatchList(n);
	}
	/// <summary>
	/// 監視スイッチのリセットを行う
	/// </summary>
	public static void ScriptResetWatchSw()
	{
		script.ResetWatchSw();
	}

	/// <summary>
	/// エラーややメッセージを取得
	/// </summary>
	public static void ScriptGetErrMessage(ref string pbuf, string pstr)
	{
		// The StringBuilder acts as a writable buffer with capacity 2000 for the native call;
		// ToString then copies what was written into pbuf.
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(2000);
		// DLLから取得
		script.GetErrMessage(strBuilder, pstr);
		// 変換
		pbuf = strBuilder.ToString();
	}
	public static void ScriptGetRunMessage(ref string pbuf)
	{
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(2000);
		// DLLから取得
		script.GetRunMessage(strBuilder);
		// 変換
		pbuf = strBuilder.ToString();
	}

	public static void ScriptInitSWdata(byte[] inBuf)
	{
		script.InitSWdata(inBuf);
	}
	#endregion public method

	private void Start()
	{
		// The object lives on across scene loads. If a second one starts, s_Instance still points
		// to the first.
		DontDestroyOnLoad(this);

		if (s_Instance == null)
		{
			s_Instance = this;
		}
	}

	private void Update()
	{
		if (!m_isInit)
		{
			// Runs on the first Update, after Start, so any SetScriptFunc call must come later.
			// ScriptInit replaces every buffer and clears the load bits and the reload mark, so
			// loads started before it would fill the discarded arrays.
			ScriptInit();
		}
		ScriptUpdate();
	}

	public void SetScriptNo(SCROPT_NO no)
	{
		m_scriptNo = no;
	}
	public SCROPT_NO GetScriptNo()
	{
		return m_scriptNo;
	}

	#region private Method
	/// <summary>
	/// シナリオ初期化
	/// </summary>
	public void ScriptInit()
	{
		DLLInit();

		bufSD = new byte[script.GetSizeSD()];
		bufSW = new byte[script.GetSizeSW()];
		bufLB = new byte[script.GetSizeLB()];
		bufTKO = new byte[script.GetSizeTKO()];
		bufLBN = new byte[script.GetSizeLBN()];
		bufSFN = new byte[script.GetSizeSFN()];
		bufEV = new byte[script.GetSizeEV()];
		bufBL = new byte[script.GetSizeBL()];
		bufTalk = new byte[script.GetSizeTALK()];
		m_isInit = true;

		m_flagsEndScriptLoad = 0;
		m_isReLoadScript = false;
		m_advExitType = ADVExitType.NON;
	}

	/// <summary>
	/// シナリオの連携情報をリセットをします
	/// </summary>
	public static void ScriptLinkReset()
	{
		if (s_Instance != null)
		{
			s_Instance.DataLinkReset();
		}
	}
	public static void SetWaitCreateADV()
	{
		s_Instance.m_waitADVCreate = WaitADVCreate.WAIT;
	}

	private void ScriptUpdate()
	{

		// ScriptUpdate exits while an ADV creation wait is open; END_WAIT costs one more frame
		// before stepping resumes.
		if (m_waitADVCreate != WaitADVCreate.NON_WAIT)
		{
			if (m_waitADVCreate == WaitADVCreate.END_WAIT)
			{
				m_waitADVCreate = WaitADVCreate.NON_WAIT;
			}
			return;
		}


		if (ADVMain.IsLoading())
		{
			return;
		}

		// A load that fails never sets its bit, so processing stops here until a new ScriptLoad.
		if (m_flagsEndScriptLoad != 255)
		{
			return;
		}

		// Runs once per load: it passes the buffers to the DLL, then jumps to the label saved by
		// ScriptJump.
		if (m_isReLoadScript)
		{
			ProcessAfterScriptLoad(m_scriptNo);
			s_Instance.SetJumpScript(m_labelName);
			m_isReLoadScript = false;
		}


		if (GetGameModeState() == GAME_MODE_STATE.PLAY_ADV
			|| GetGameModeState() == GAME_MODE_STATE.PLAY_EV_ADV
			|| GetGameModeState() == GAME_MODE_STATE.PLAY_TUTORIAL_ADV
			|| GetGameModeState() == GAME_MODE_STATE.PLAY_TRIAL_ADV)
		{
			bool ret = false;
			// script.Update gets whether any key went down this frame. While it returns true and
			// ADVMain.IsJump is on, it is called again in the same frame to skip ahead.
			do
			{
				ret = script.Update(Input.GetAnyKeyDown());
			}
			while (ret && ADVMain.IsJump());

			// True means the script is still running; false means it has ended and the exit is set
			// up below.
			if (ret)
			{
				return;
			}

			ADVMain.SetJump(false);
			// A tutorial run ends as TUTORIAL, and every other ADV state ends as GAMEOVER;
			// END_RESERVE_ADV is handled on the next frame.
			if (GetGameModeState() == GAME_MODE_STATE.PLAY_TUTORIAL_ADV)
			{
				m_advExitType = ADVExitType.TUTORIAL;
			}
			else
			{
				m_advExitType = ADVExitType.GAMEOVER;
			}
			SetGameModeState(GAME_MODE_STATE.END_RESERVE_ADV);
		}
		else if (GetGameModeState() == GAME_MODE_STATE.END_RESERVE_ADV)
		{
			// NON just ends the ADV. TUTORIAL goes back a scene and returns to PLAY_SLG. TRIAL and
			// GAMEOVER switch to the title unless it is already showing. The exit type is reset
			// afterwards.
			if (m_advExitType == ADVExitType.NON)
			{
				SetGameModeState(GAME_MODE_STATE.END_ADV);
			}
			else if (m_advExitType == ADVExitType.TUTORIAL)
			{
				SceneManager.SetSceneBack(SceneManager.TRANS_EFFECT.NONE);
				SetGameModeState(GAME_MODE_STATE.PLAY_SLG);
			}
			else if (m_advExitType == ADVExitType.TRIAL)
			{
				if (!SceneManager.IsScene(SceneManager.GAME_SCENE.TITLE))
				{
					SceneManager.SetScene(SceneManager.GAME_SCENE.TITLE);
				}
				SetGameModeState(GAME_MODE_STATE.END_ADV);
			}
			else if (m_advExitType == ADVExitType.GAMEOVER)
			{
				if (!SceneManager.IsScene(SceneManager.GAME_SCENE.TITLE))
				{
					SceneManager.SetScene(SceneManager.GAME_SCENE.TITLE);
				}
				SetGameModeState(GAME_MODE_STATE.END_ADV);
			}
			m_advExitType = ADVExitType.NON;
		}
	}

	/// <summary>
	/// シナリオに必要となる情報を外部の情報はここでリセットすることをおすすめします
	/// </summary>
	private void ScriptLoad()
	{
		string scriptPath = GetScriptPath();
		//シナリオ読み込みシーケンス変更終了チェック開始
		m_flagsEndScriptLoad = 0;
		m_isReLoadScript = true;
		// The eight coroutines run side by side. Each ORs in its own bit from 0 to 7, so the order
		// in which they finish does not matter.
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_sd", bufSD, 0));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_sw", bufSW, 1));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_lb", bufLB, 2));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_tko", bufTKO, 3));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_lbn", bufLBN, 4));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_sfn", bufSFN, 5));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_ev", bufEV, 6));
		StartCoroutine(LoadScriptDataAsync("script", scriptPath + "_bl", bufBL, 7));
	}

	/// <summary>
	/// シナリオスクリプト非同期読み込み処理
	/// </summary>
	private IEnumerator LoadScriptDataAsync(string folderName, string fileName, byte[] buf, int byteIndex)
	{
		// Every file gets its own ResourceManager, which is finalized whether the load works or
		// not.
		ResourceManager resM = new ResourceManager();
		resM.LoadListAsync(folderName, false);
		ResourceManager.ResourceList resList = resM.UpdatList();
		if (resList != null)
		{
			// If the load cannot start, the coroutine ends here with no bit set.
			if (!resM.LoadResourceAsync(folderName, fileName, resList, true, false, false, false))
			{
				resM.Finalization();
				resM = null;
				yield break;
			}

			while (resM.IsLoading())
			{
				yield return null;
			}

			// The data goes into the buffer made earlier, and only then is the bit set, e.g.
			// byteIndex 3 ORs in 1 << 3 = 8.
			resM.UpdateResource().CopyTo(buf, 0);
			//対象の位置に1を立てる
			m_flagsEndScriptLoad |= (byte)(1 << byteIndex);
		}
		resM.ReleaseResource();
		resM.Finalization(); //解放
		resM = null;
	}

	/// <summary>
	/// シナリオ会話部分のスクリプトをロードしてます
	/// </summary>
	private void ScriptTalkLoad()
	{

	}

	/// <summary>
	/// シナリオ会話部分のスクリプトをセーブしてます
	/// </summary>
	private void ScriptTalkSave(byte [] saveBuf)
	{
	}

	/// <summary>
	/// シナリオのジャンプ処理と決定時の処理
	/// </summary>
	private void SetJumpScript(string labelName)
	{
		// シナリオから始めるパターンに統一を図り、シナリオ先頭に移動させる
		script.JumpScriptOfs(0);
		// The script first returns to offset 0, then looks up the label. A missing label only logs
		// an error, and nothing is returned to the caller.
		if (!script.JumpScriptLblName(labelName))
		{
			//div.txtに戻すまで開発中に簡単や手間が存在することにばくころがす可能性があるので
			//修正でリターンするのではなくメッセージを出力する
			Debug.err_mes("ラベル[" + labelName + "]がシナリオの中にありません\n" + "EVENT ERR!");
		}
	}

	/// <summary>
	/// シナリオスクリプトロード後の処理（非同期読み込みが完了したら呼ばれる）
	/// </summary>
	private bool ProcessAfterScriptLoad(SCROPT_NO scriptNo)
	{
		bool ret = false;
		byte[] buf = new byte[script.GetSizeTALK()];
		// Hands every loaded buffer and the talk buffer to the DLL, together with a fresh
		// talk-sized buffer that is then passed to ScriptTalkSave.
		ret = script.SetScript((int)scriptNo, s_Instance.bufSD, s_Instance.bufSW, s_Instance.bufLB, s_Instance.bufTKO, s_Instance.bufLBN, s_Instance.bufSFN, s_Instance.bufEV, s_Instance.bufBL, s_Instance.bufTalk, buf);

		s_Instance.ScriptTalkSave(buf);

		return ret;
	}

	/// <summary>
	/// ラベル名を保存
	/// </summary>
	/// <param name="name">Name.</param>
	private void SetLabelName(string name)
	{
		// Cuts the name at the first '\0', e.g. "LBL01\0xyz" becomes "LBL01"; a null name makes
		// string.Copy throw ArgumentNullException.
		m_labelName = string.Copy(name);
		int endIndex = m_labelName.IndexOf('\0');
		if(endIndex >= 0)
		{
			m_labelName = m_labelName.Remove(endIndex);
		}
	}
	#endregion private Method
}
