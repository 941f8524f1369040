/*
 * Runs an adventure scene as a Unity component: it holds the scene's controllers (name, talk,
 * characters, background, effects, zoom, choices, sound) and exposes the calls the script layer
 * uses to show lines, queue sprite animations and change images. Progress is tracked in one
 * bit-flag word, m_advState, built from ADV_STATE values; the static s_isJump flag is copied into
 * the JUMP bit by IntegrityStateJump before every read or write of that word. Awake resets
 * members, registers the controllers with ScriptManager and starts LoadAdvData, which clears
 * s_isLoading once voice data arrives. Each frame Update handles the keyboard and wheel shortcuts
 * and the skip speed. Lines go through talkStart, then talkEnd to fill history, with talkClear or
 * InitView to reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ADVMain : SceneMainBase
{
	//*******************************************************************
	//	定数定義
	//*******************************************************************
	public const int SOUND_FADE_TIME = 300;	// サウンドのフェイドの時間

	private const int MAX_SENTENCE = 5;	//一時送り可能な台詞の量

	//表示画面
	public const int WINDOW_WIDTH	= 1920;			//　画面横サイズ
	public const int WINDOW_HEIGHT	= 1080;			// 画面縦サイズ

	/// <summary>
	/// ADVの内部ステータス（ビットフラグ）
	/// </summary>
	public enum ADV_STATE : int
	{
		/// <summary>
		/// Each value is a distinct power of two, so several can be set at once in m_advState; for
		/// example SKIP plus MSG_DISP is 1 | 32 = 33, and clearing MSG_DISP leaves 1.
		/// </summary>
		MSGRUN_STATE_SKIP		= 1,
		MSGRUN_STATE_AUTO		= 2,
		/// <summary>
		/// This bit is kept equal to the static s_isJump flag, which is the value that counts when
		/// the two differ.
		/// </summary>
		MSGRUN_STATE_JUMP		= 4,
		PROSTA_MOVIE			= 8,
		PROSTA_MOVIE_RELEASE	= 16,
		PROSTA_MSG_DISP			= 32,
		/// <summary>
		/// While set, Update ignores the Space, wheel and Enter shortcuts, and IsEffectSkip returns
		/// false even during a jump.
		/// </summary>
		PROSTA_COM_ONLYNEXT		= 64,
		MOUSE_UP_IGNORED		= 128,
		STATE_FLIP_START		= 256,
		STATE_FLIP_RUN			= 512,
		STATE_CHAR_RUN			= 1024,
		STATE_EFFECT_RUN		= 2048,
		STATE_ZOOM_RUN			= 4096,
		STATE_SELECT_RUN		= 8192,
		/// <summary>
		/// Set and cleared only by the Space toggle in Update; while set, the wheel does not open
		/// the back log.
		/// </summary>
		STATE_MSGWIN_HIDE		= 16384,
		/// <summary>
		/// Cleared by Update once the talk switch reports the end of the sentence; IsWait reports
		/// true while it is set.
		/// </summary>
		STATE_MSG_RUN			= 32768,
		STATE_BG_ANIME_RUN		= 65536,
		/// <summary>
		/// The highest flag is 2^17, well inside the uint that m_advState uses.
		/// </summary>
		STATE_LOADING_ASYNC		= 131072,
	}

	/// <summary>
	/// 最後に操作したObjectの種類
	/// </summary>
	public enum LastWindowKind : int
	{
		/// <summary>
		/// These numbers are the type codes passed to SetLastWindow(int, int); any other code
		/// leaves m_pLastWindow unchanged.
		/// </summary>
		SPR_TYPE_BG		= 0,
		SPR_TYPE_CHAR	= 1,
		SPR_TYPE_EFFECT	= 2,
	}

	//*******************************************************************
	//	データメンバ定義
	//*******************************************************************
	//--- コントローラー系 -----------
	public ADVSwitchName		m_NameSwitch;
	public ADVSwitchTalk		m_TalkSwitch;
	public ADVCharaControl		m_CharaControl;
	public ADVWindowControl		m_WindowControl;
	public ADVBtn				m_Btn;
	public ADVBackLog			m_BackLog;
	public ADVBg				m_BG;
	public ADVEffect			m_Effect;
	public ADVZoom				m_Zoom;
	public ADVSelect			m_Select;
	public ADVInvisibleBtn		m_InvisiBtn;
	/// <summary>
	/// Handed to ScriptManager and to the back log in Awake, and reset by ClickSkipBtn and
	/// InitView.
	/// </summary>
	public ADVAudioManager		m_Sound;
	//----------------------------------

	//--- その他ゲームオブジェクト　参照系 -----------
	public GameObject			m_Window;		// メッセージBOXオブジェクト
	/// <summary>
	/// Shown and hidden together with m_Window by SetWindowVisible and by the Space toggle.
	/// </summary>
	public GameObject			m_NextIcon;		// メッセージの次を表示するマークを操作するための参照
	public GameObject			m_btnCover;		// 機能ボタンとシステムボタンの合体用の参照
	//-----------------------------------------------

	//--- マテリアル系 ------
	public Material				m_addBlendMat;	// 加算合成用のマテリアルの参照
	public Material				m_movieMat;		// ムービー再生用のマテリアル
	public Material				m_defaultMat;	// デフォルトマテリアルの参照
	// ----------------------

	public EarlyBonusStrData	m_EarlyBonusStrData;

	//*******************************************************************
	//	メンバ変数定義
	//*******************************************************************
	static  bool		s_isJump				= false;	// スキップ

	/// <summary>
	/// Kept from the last non-null talker and copied into the history entry by talkEnd; talkClear
	/// empties it.
	/// </summary>
	string				m_talker;					// 喋っている人
	/// <summary>
	/// m_sentence and m_time are parallel lists: entry i of each comes from the same SCRIPT_WORD.
	/// </summary>
	List<string>		m_sentence;					// 喋る言葉
	List<int>			m_time;        				// 待ち時間（文節ごと）
	string				m_shareString;				// XSルールの文字列生成用の一時置き場
	char[]				m_shareCharArray; 			// XSルールの文字列生成用の一時置き場
	uint				m_advState;					// ADVのメッセージ内部ステータス

	/// <summary>
	/// Target object for SetAddBlend, every AddAnimation call, AnimationClear, SpriteCut,
	/// SetWaitCheck and SetSpriteImage; it is set by either SetLastWindow overload.
	/// </summary>
	GameObject			m_pLastWindow;				// 最後に操作と変数したObjectを保存しておく領域

	// その他変数
	bool				m_bGetLog;					// ログの取得が行われたかどうか
	/// <summary>
	/// Set with m_bGetLog by talkStart, cleared by ClickJumpBtn or by a clearing talkStart; IsWait
	/// reports true while it holds.
	/// </summary>
	bool				m_bClickWait;				// クリック待ち;
	/// <summary>
	/// Set while another scene is in front, so that the buttons and volume are set again once when
	/// the ADV returns to the front.
	/// </summary>
	bool				m_bComeBackADV;				// ADVが一番上に戻ってきたかどうか
	/// <summary>
	/// Filled by SetTalkVoice, copied into history by talkEnd, and then cleared.
	/// </summary>
	script.SOUND_STRUCT	m_voiceData;				// 台詞に付随する音声データバッファ
	/// <summary>
	/// Starts at 0, so SetMsgBoxMode(0) has no effect unless bInit is true, which is why InitView
	/// passes true.
	/// </summary>
	int					m_iMsgMode;					// メッセージBOXモード

	/// <summary>
	/// Static, so it survives this scene being destroyed; Start leaves the window hidden only when
	/// it is null.
	/// </summary>
	static byte[]		m_saveData;					// どこまで進んでたか記録する情報

	bool isRePlayBGM = false;

	/// <summary>
	/// Holds -1 when no line is current; talkStart stores the line number when it clears, and
	/// talkClear resets it.
	/// </summary>
	int					m_currentMsgNo = -1;		// 現在の台詞番号

	/// <summary>
	/// ボイスのエフェクトとピッチを格納するデータ、初期値をnullにしておくことで、ADVが進む度データの代入をしないようにする
	/// </summary>
	ServerData.FaceVoiceData[] m_faceVoiceData = null;

	/// <summary>
	/// アドベンチャーのデータロード中を示すフラグ
	/// </summary>
	static bool s_isLoading = false;

	//=================================================================
	//	スクリプトのメンバー関数(外部公開系)
	//=================================================================
	/// <summary>
	/// ADVがスキップ（ジャンプ）中かどうかを確認して返す
	/// </summary>
	/// <returns>スキップ（ジャンプ）中ならtrue</returns>
	public static bool IsJump() 
	{
		return s_isJump;
	}

	/// <summary>
	/// Sets the jump.
	/// </summary>
	/// <param name="isJump">If set to <c>true</c> is jump.</param>
	public static void SetJump(bool isJump)
	{
		// Only the static flag changes here; the JUMP bit in m_advState follows on the next
		// SetADVState or IsADVState call.
		s_isJump = isJump;
	}

	/// <summary>
	/// ADVのデータロード中かどうかを判断する
	/// </summary>
	/// <returns><c>true</c>, if loading was isladed, <c>false</c> otherwise.</returns>
	public static bool IsLoading()
	{
		return s_isLoading;
	}

	//=================================================================
	//	ADVのメンバー関数(独自系)
	//=================================================================
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake()
	{
		// The base initialisation runs first, before the members it may rely on are reset.
		base.Awake();

		//---------- メンバ初期化 -------
		this.m_talker		= String.Empty;			// 喋っている人

		this.m_sentence		= new List<string>();	// 喋る言葉
		
		this.m_time			= new List<int>();		// 待ち時間（文節ごと）

		m_voiceData.clear();						// 台詞に付随する音声データバッファ
		
		this.m_shareString	= String.Empty;			// XSルールの文字列生成用の一時置き場
		this.m_shareCharArray = new char[1024];		// XSルールの文字列生成用の一時置き場
		
		this.m_advState		= 0;					// ADVのメッセージ内部ステータス
		
		// The flag is static, so it is reset here to keep a jump from a previous ADV scene from
		// carrying over.
		s_isJump	 = false;						// スキップ
		
		this.m_bGetLog		= false;				// ログの取得が行われたかどうか
		
		this.m_bClickWait	= false;				// クリック待ち
		
		this.isRePlayBGM = false;

		// Raised before the coroutine starts and lowered only at the end of LoadAdvData, so
		// IsLoading is true for the whole fetch.
		s_isLoading = true;

		// ScriptDLLを呼びだす必要がある場合に通過するかもしれない防波堤

		if(SceneManager.GetSceneForeFront() != SceneManager.GAME_SCENE.SCENE_MAX)
		{
			// Registration is skipped when the foremost scene is SCENE_MAX.
			ScriptManager.SetScriptScene(this, this.m_CharaControl, this.m_BG, this.m_Effect, this.m_Select, this.m_Sound);
		}
		//-------------------------------

		m_BackLog.SetADVScriptObject(m_Sound);

		StartCoroutine(LoadAdvData());
	}

	/// <summary>
	/// ゲームオブジェクトがインスタンス化されたら呼ばれる処理
	/// </summary>
	void Start()
	{
		//ウインドウを表示しない
		if(m_saveData == null)
		{
			// Unless saved progress exists, the scene starts with the message box and next icon
			// hidden and the MSG_DISP bit cleared.
			this.SetWindowVisible(false);
		}

		//Btnの設定
		m_Btn.Setdata_Btn();
		
		//サウンド
		m_Sound.SetVolume();
	}
	
	/// <summary>
	/// Update sets Time.timeScale and every Animator under the root to 3 while the SKIP bit is set,
	/// so teardown clears that bit and puts both back to 1, since timeScale is global and outlives
	/// this scene.
	/// </summary>
	void OnDestroy()
	{
		//-------------------------------
		ScriptManager.ResetScriptScene();
		//-------------------------------
		this.SetADVState
		(
			 ADV_STATE.MSGRUN_STATE_SKIP
			,false
		);
		//-------------------------------
		//-- ポーズも解除
		Time.timeScale = 1.0f;
		//-------------------------------
		SetAllAnimeSpeed (this.transform.root, 1); //アニメ速度、初期化
		//-------------------------------
		System.GC.Collect();
		//-------------------------------

		AudioMain.PlayBGM(AudioMain.BGM.COLLECTION, true);
	}
	
	
	//Frame単位の更新処理
	void Update()
	{
		//スキップ解除時
		if(isRePlayBGM)
		{
			isRePlayBGM = false;
			// Consumes a one-shot request: the flag is cleared first, then the sound is replayed
			// once.
			m_Sound.Replay();		//これを行うことで、解除を行った瞬間に鳴らす
		}
		// SCENE_MAX is treated the same as the ADV being foremost, so input stays enabled in that
		// case.
		if(SceneManager.GetSceneForeFront() == SceneManager.GAME_SCENE.ADV || SceneManager.GetSceneForeFront() == SceneManager.GAME_SCENE.SCENE_MAX)	//ADVが一番上にあるとき
		{
			//----------------------
			//ボタンの有効化
			//----------------------
			this.m_InvisiBtn.SetBtnOnOff(true);

			// The buttons and volume are set again only on the first frame after the ADV comes
			// back to the front.
			if(m_bComeBackADV)
			{
				//Btnの設定
				m_Btn.Setdata_Btn();
				m_bComeBackADV = false;

				
				//サウンド
				m_Sound.SetVolume();
			}
		}
		else
		{
			//----------------------
			//ボタンの無効化
			//----------------------
			this.m_InvisiBtn.SetBtnOnOff(false);
			m_bComeBackADV = true;
		}
		//----------------------------------------------
		// Space キーでメッセージウィンドウの表示切替
		//----------------------------------------------
		if(!IsADVState(ADV_STATE.PROSTA_COM_ONLYNEXT))
		{
				// The shortcuts only act while the pointer is over the invisible button or the
				// cursor is on a button, and only while those buttons are enabled.
				if(this.m_InvisiBtn.IsOnPointer() || m_Btn.IsOnCurSor())
				{
					if(m_InvisiBtn.GetBtnOnOff()) 
					{
						// Space toggles the window only when not skipping, when a message is
						// displayed and when a window exists; the HIDE bit picks the direction.
						if(Input.GetKeyDown("space") && !IsADVState(ADV_STATE.MSGRUN_STATE_SKIP) && IsADVState(ADV_STATE.PROSTA_MSG_DISP) && m_Window != null)
						{
							if(IsADVState(ADV_STATE.STATE_MSGWIN_HIDE) == false)
							{
								m_Window.SetActive(false);
								m_InvisiBtn.SetWindowOnOff(false);
								m_NextIcon.SetActive (false);
								// With the window hidden, the zoom controller is given to the
								// player.
								m_Zoom.StartPlayerControl();
								this.SetADVState(ADV_STATE.STATE_MSGWIN_HIDE,true);
							}
							else
							{
								m_Window.SetActive(true);
								m_InvisiBtn.SetWindowOnOff(true);
								m_NextIcon.SetActive (true);
								this.SetADVState(ADV_STATE.STATE_MSGWIN_HIDE,false);
							}
						}
					
						//マウスのホイールが上だったらメッセージログを開く
						if(Input.GetAxis("Mouse ScrollWheel") > 0.0f && IsADVState(ADV_STATE.STATE_MSGWIN_HIDE) == false && IsADVState(ADV_STATE.PROSTA_MSG_DISP))
						{
							// Wheel up opens the log only while the window is shown and a message
							// is displayed.
							m_BackLog.LogOpen();	
						}
					
						//Enterキーで次へ
						if(Input.GetKeyDown("return"))
						{
							// Enter advances the talk switch and the buttons in the same frame.
							this.m_TalkSwitch.GoNext();	
							this.m_Btn.GoNext();	
						}
					}
				}
		}



		//----------------------
		//スキップ時のアニメ速度変更
		//----------------------
		if (IsADVState (ADV_STATE.MSGRUN_STATE_SKIP))
		{
			//-------------------------------
			//-- 3倍速
			Time.timeScale = 3.0f;
			//-------------------------------
			SetAllAnimeSpeed (this.transform.root, 3.0f); //アニメ速度、3倍速に設定
		}
		else
		{
			//-------------------------------
			//-- 通常速度
			Time.timeScale = 1.0f;
			//-------------------------------
			SetAllAnimeSpeed (this.transform.root, 1.0f); //アニメ速度、デフォルトに設定
		}

		// Runs every frame after the speed has been set, so STATE_MSG_RUN drops as soon as the
		// talk switch reports that the sentence has finished.
		if(this.m_TalkSwitch.endOfSentence())
			this.SetADVState (ADV_STATE.STATE_MSG_RUN, false);

		return;
	}
	
	//台詞の追加
	//台詞と喋る人と待ち時間 
	void UpdateSentence(string pTalker,List<script.SCRIPT_WORD> pWordBuf)
	{
		//------------------------------------
		// 喋っている人
		//------------------------------------
		if(pTalker == null)
			m_NameSwitch.SetName(null);
		else
		{
			// A null talker clears the name display but leaves m_talker as it was, so talkEnd
			// still records the previous speaker.
			this.m_talker = String.Copy(pTalker);
			m_NameSwitch.SetName(pTalker);
		}
		
		//------------------------------------
		// 喋る言葉
		//------------------------------------
		if(pWordBuf == null)
		{
			// A null word buffer clears the shown text and leaves the sentence and time lists
			// untouched.
			m_TalkSwitch.SetTalk(null);
		}
		else
		{
			// Both lists are cleared before filling; two words with times 5 and -1 give m_sentence
			// of two entries and m_time of [5, -1].
			this.m_sentence.Clear();
			this.m_time.Clear();
			
			for(int i=0; i < pWordBuf.Count ; i++)
			{
				this.m_sentence.Add(pWordBuf[i].word);
				this.m_time.Add(pWordBuf[i].time);
			}
			
			// The wait times are handed over before the text, so the talk switch has them when
			// SetTalk starts the sentence.
			m_TalkSwitch.SetSentenceWaitTime(this.m_time);
			
			m_TalkSwitch.SetTalk(this.m_sentence);
		}
	}
	
	/// <summary>
	/// Sets or clears one bit; setting SKIP on a state of 32 gives 33. Changing the JUMP bit also
	/// updates s_isJump and calls ClickJumpBtn, so jump mode is switched across the scene.
	/// </summary>
	public void SetADVState(ADV_STATE state, bool on)
	{
		IntegrityStateJump();

		if (on)
		{
			this.m_advState |= (uint)state;

			if (state == ADV_STATE.MSGRUN_STATE_JUMP)
			{
				s_isJump = true;
				ClickJumpBtn(true);
			}
		}
		else
		{
			this.m_advState &= ~(uint)state;

			if (state == ADV_STATE.MSGRUN_STATE_JUMP)
			{
				s_isJump = false;
				ClickJumpBtn(false);
			}
		}
	}

	public bool IsADVState(ADV_STATE state)
	{
		IntegrityStateJump();

		// True when any bit of the given flag is set in the state word; the JUMP bit has already
		// been brought in line with s_isJump.
		return !((this.m_advState & (int)state) == 0);
	}

	//=================================================================
	//	ADVのメンバー関数(制御系)
	//=================================================================
	private void IntegrityStateJump ()
	{
		//スキップされていて対応するビットが立っていない場合
		if (s_isJump && (this.m_advState & (uint)ADV_STATE.MSGRUN_STATE_JUMP) == 0)
		{
			// When s_isJump is true and the bit is 0, the bit is set; when s_isJump is false and
			// the bit is 1, it is cleared. Other bits are not touched.
			ADV_STATE tmp = ADV_STATE.MSGRUN_STATE_JUMP;
			this.m_advState |= (uint)tmp;
		}
		//スキップされていなくて対応するビットが起動している場合
		else if (!s_isJump && (this.m_advState & (uint)ADV_STATE.MSGRUN_STATE_JUMP) != 0)
		{
			ADV_STATE tmp = ADV_STATE.MSGRUN_STATE_JUMP;
			this.m_advState &= ~(uint)tmp;
		}
	}


	//=================================================================
	// ADV用内部メンバー関数(独自拡張)
	//=================================================================
	/// <summary>
	/// メッセージウィンドウの表示非表示を切り替える
	/// </summary>
	/// <param name="visible">メッセージウィンドウを表示しているかどうか</param>
	public void SetWindowVisible(bool visible)
	{
		if(this.m_Window != null)
		{
			this.m_Window.SetActive(visible);
			// MSG_DISP is changed only when a message box exists, so with no box the flag keeps
			// its old value while the icon is still toggled.
			this.SetADVState(ADV_STATE.PROSTA_MSG_DISP,visible);
		}
		
		if(this.m_NextIcon != null)
		{
			this.m_NextIcon.SetActive(visible);
		}
	}
	
	/// <summary>
	/// 瞬殺効果（Jump）されているかどうか
	/// </summary>
	/// <returns><c>true</c>, if effect skip was ised, <c>false</c> otherwise.</returns>
	public bool IsEffectSkip()
	{
		SystemData.SystemDataStruct tmpData = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;
		// Effects are cut short during a jump or when the system setting adv_effect is 1, but
		// never while the only-next mode is on.
		return (ADVMain.IsJump() || tmpData.adv_effect == 1) && !IsADVState(ADV_STATE.PROSTA_COM_ONLYNEXT);
	}
	

	//トークスイッチが現在、実行中のものかどうか
	public bool IsTalkSwCurrent()
	{
		SystemData.SystemDataStruct tmpData = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;
		return true;
	}

	/// <summary>
	/// ジャンプ（早送り）処理のON/OFF切替を行う
	/// </summary>
	/// <param name="bJump">スキップ中ならtrue。</param>
	public void ClickJumpBtn(bool bJump)
	{
		// Background, effect and character controllers switch their loading mode first; the
		// playing voices then fade over SOUND_FADE_TIME.
		Setup_Jump(bJump);
		
		//----------------------
		// トークボイス
		//----------------------
		if(m_Sound.m_advVoice.isPlaying)
		{
			m_Sound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_VOICE, SOUND_FADE_TIME);
		}
		
		//----------------------
		// 女性ボイス
		//----------------------
		if(m_Sound.m_advVoiceWoman.isPlaying)
		{
			m_Sound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, SOUND_FADE_TIME);
		}
		
		//----------------------
		// 周辺ボイス
		//----------------------
		if(m_Sound.m_advVoiceBG.isPlaying)
		{
			m_Sound.SoundFadeOut(ADVAudioManager.SOUND_TYPE.ADV_VOICE_BG, SOUND_FADE_TIME);
		}
		
		// Clearing the click wait keeps IsWait from holding playback on a pending click after jump
		// mode changes.
		SetClickWait(false);
	}

	//スキップフェーズ処理切り替え
	private void Setup_Jump(bool bJump)
	{
		//- 各クラスのジャンプ処理
		this.m_BG.ControlLoad(bJump);
		this.m_Effect.ControlLoad(bJump);
		this.m_CharaControl.ControlLoad(bJump);

		// Turning jump on also stops any active background flip.
		if(bJump)	//背景変数時
		{
			m_BG.SetNonActiveFlip();
		}
	}

	//=================================================================
	//	ADVコントロール用　外部参照
	//=================================================================

	//メッセージウィンドウ表示　contorol用
	public bool IsWait()
	{
		//ADVが流れているとき
		if(this.IsADVState(ADV_STATE.STATE_MSG_RUN))		return true;

		//選択肢テキストが流れているとき
		if(this.IsADVState(ADV_STATE.STATE_SELECT_RUN))		return true;

		//クリック
		if(m_bClickWait)									return true;

		// Reports a wait while a message or choice text is running or a click is pending; each is
		// checked in turn.
		return false;
	}
	
	//反転、拡大などのContorol用
	public bool IsFlipRun()
	{
		// Both the flip-start and flip-running bits count as a flip in progress.
		if(this.IsADVState(ADV_STATE.STATE_FLIP_START)) 		return true;
		if(this.IsADVState(ADV_STATE.STATE_FLIP_RUN))		return true;
		
		return false;
	}
	
	public bool IsBGAnimeRun()
	{
		if(this.IsADVState(ADV_STATE.STATE_BG_ANIME_RUN))	return true;

		return false;
	}
	
	//キャラ　contorol用
	public bool IsCharaRun()
	{
		return this.IsADVState(ADV_STATE.STATE_CHAR_RUN);
	}

	//エフェクト　contorol用
	public bool IsEffectRun()
	{
		return this.IsADVState(ADV_STATE.STATE_EFFECT_RUN);
	}
	
	//ズーム　contorol用
	public bool IsZoomRun()
	{
		return this.IsADVState(ADV_STATE.STATE_ZOOM_RUN);
	}

	//Async contorol用
	public bool IsLoadingAsync()
	{
		return this.IsADVState(ADV_STATE.STATE_LOADING_ASYNC);
	}
	
	//Animetor関連のSprite　contorol用
	public bool IsSpriteAnimeRun()
	{
		bool ret = false;
		
		// Checks characters, then background, then effects, stopping at the first that reports a
		// running animation.
		ret = m_CharaControl.IsRunAnime();
		
		if(!ret)
			ret = m_BG.IsRunAnime();
		
		if(!ret)
			ret = m_Effect.IsRunAnime();
		
		return ret;
	}
	

	public void SetClickWait(bool b)
	{
		m_bClickWait = b;
	}

	
	//台詞ボイス設定
	public bool SetTalkVoice(script.SOUND_STRUCT pVoiceData)
	{
		//---------------------------
		//ファイルパス
		m_voiceData.file = String.Copy(pVoiceData.file);
		//---------------------------
		//キャラクターが何番目のキャラか
		m_voiceData.char_sw = pVoiceData.char_sw;
		//----------------------
		//パン。再生開始位置。
		m_voiceData.pan	= pVoiceData.pan;

		// Always reports success; the stored voice goes to history in talkEnd.
		return true;
	}


	//----------------------------
	//	台詞関係
	//----------------------------
	public bool talkStart(int talkNo,string pTalker, int layer, int talk, List<script.SCRIPT_WORD> pWordBuf, bool bClear,int faceVoice)
	{
		// An empty word buffer, or one whose last word has a negative time, marks the line as
		// needing a click and as ready for the log; with times [5, -1] both flags become true.
		// Otherwise both are cleared only when bClear is true.
		if(pWordBuf != null && (pWordBuf.Count == 0 || pWordBuf[pWordBuf.Count-1].time < 0))
		{
			m_bClickWait = true;
			m_bGetLog = true;
		}
		else if(bClear)
		{
			m_bClickWait = false;
			m_bGetLog = false;
		}

		// On a clearing line, the speaker highlight is reset and then given to the character on
		// this layer.
		if(bClear)
		{
			//----------------------
			// 強調表示クリア
			//----------------------
			m_CharaControl.NoticeSpeakerClear();
		
			//----------------------
			// 現在の喋るキャラ指定
			//----------------------
			m_CharaControl.NoticeSpeaker(layer);
		}
		
		//----------------------
		// 口パク開始
		//	本来は台詞送りに合わせて口パク開始っていうのが一番キレイだよね
		//----------------------
		if(talk > 0)
		{
			 // Mouth animation starts only when talk is positive.
			 m_CharaControl.MouthTalk(layer);
		}
		
		///-----------------
		/// 台詞の追加処理
		///-----------------
		if(pTalker != null && pWordBuf != null)
		{
			// A clearing line stores its number, shows the window and blanks the name and text
			// before UpdateSentence fills them again.
			if(bClear)
			{
				// 直前文完了
				m_currentMsgNo = talkNo;
				
				//Encode&MakeData
				CrateSaveData();

				SetWindowVisible(true);

				this.m_NameSwitch.SetName(null);
				this.m_TalkSwitch.SetTalk(null);
				m_Btn.Setdata_Btn();
			}
			
			UpdateSentence(pTalker,pWordBuf);
			
			return true;
		}
		// Returns false when the talker or the word buffer is null; the speaker, highlight and
		// mouth steps above still run.
		return false;

	}
	public bool talkEnd(ref script.MES_HISTORY pHist)
	{
		// No history entry is written unless talkStart flagged this line; the flag stays set until
		// a later clearing talkStart without a click wait.
		if(m_bGetLog == false)	return false;

		pHist.name = String.Copy(m_talker);

		//---------------------------------------------
		// 台詞に付随する音声データバッファ
		//---------------------------------------------
		string pMessage = this.m_TalkSwitch.GetTalk();
		pHist.line = String.Copy(pMessage);
		
		//ファイルパス
		pHist.voice.file = String.Copy(m_voiceData.file);
		//---------------------------
		//キャラクターが何番目のキャラか
		pHist.voice.char_sw = m_voiceData.char_sw;
		//----------------------
		//パン。再生開始位置。
		pHist.voice.pan	= m_voiceData.pan;

		// The voice buffer is emptied after copying, so the next entry does not reuse this voice.
		m_voiceData.clear();

		return true;
	}
	
	public bool talkClear()
	{
		// Returns the display to an empty speaker and text, with the window visible and no current
		// line number.
		m_currentMsgNo = -1;
		SetWindowVisible(true);
		this.m_talker = String.Empty;
		this.m_NameSwitch.SetName(String.Empty);
		this.m_TalkSwitch.InitTalk();
		this.m_Btn.Setdata_Btn();
		
		//----------------------
		// 選択肢の初期化
		//----------------------
		this.m_TalkSwitch.WaitEnd();

		return true;
	}

	/// <summary>
	/// 名前の枠を表示させる。場面に応じて帰る
	/// </summary>
	public void SetMsgBoxMode(int mode, bool bInit = false)
	{
		// Only modes 0 and 1 are accepted; a call with 2 or -1 does nothing. The window is updated
		// only when the mode changes or bInit is true.
		if ((0 <= mode) && (mode < 2))
		{
			if ((m_iMsgMode != mode) || bInit)
			{
				m_iMsgMode = mode;

				this.m_WindowControl.SetWindowMode((ADVWindowControl.MessageBoxMode)m_iMsgMode);
			}
		}
	}

	
	//------------
	//1Frame後に	
	//Spriteを移動できるようにする
	//------------
	/// <summary>
	/// 最後の操作した変数を保存しておく
	/// 保存出来る物は、BG, Effect, CharMenuのみ
	/// </summary>
	public void SetLastWindow(GameObject gobj)
	{
		this.m_pLastWindow = gobj;
	}

	public void SetLastWindow(int type,int bufNo)
	{
		// Background and effect entries point at the ADVObjBody body object, while a character
		// entry points at its menu object.
		switch((LastWindowKind)type)
		{
			case LastWindowKind.SPR_TYPE_BG:
				m_pLastWindow = this.m_BG.GetBGMenu(bufNo).GetComponent<ADVObjBody>().m_body;
				break;
				
			case LastWindowKind.SPR_TYPE_CHAR:
				m_pLastWindow = this.m_CharaControl.GetCharMenu(bufNo);
				break;
				
			case LastWindowKind.SPR_TYPE_EFFECT:
				m_pLastWindow = this.m_Effect.GetEffect(bufNo).GetComponent<ADVObjBody>().m_body;
				break;
		}
	}
	/// <summary>
	/// スクリプト:加算合成の指定
	/// </summary>
	public bool SetAddBlend(bool bSet)
	{
		// An Image is checked before a RawImage; a null material makes the graphic use its default
		// material again. Always returns true.
		if(m_pLastWindow != null)
		{
			if(m_pLastWindow.GetComponent<Image>() != null)
			{
				if(bSet)
				{
					m_pLastWindow.GetComponent<Image>().material = m_addBlendMat;
				}
				else
				{
					m_pLastWindow.GetComponent<Image>().material = null;
				}
			}
			else if(m_pLastWindow.GetComponent<RawImage>() != null)
			{
				if(bSet)
				{
					m_pLastWindow.GetComponent<RawImage>().material = m_addBlendMat;
				}
				else
				{
					m_pLastWindow.GetComponent<RawImage>().material = null;
				}
			}
		}

		return true;
	}
	
	/// <summary>
	/// スクリプト:アニメーション(横軸、縦軸)の追加
	/// </summary>
	public bool AddAnimationMove (int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		// y is negated before being queued, so y = 100 is passed as -100; z keeps the object's
		// current local z. Returns true whenever a target exists, even with no ADVScriptAnime on
		// it.
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				float z = m_pLastWindow.transform.localPosition.z;
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_MOVE, no, x, -y, z, 0, time, firstNextNo, finishNextNo, 0);
			}

			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション(横軸、終了時初期値に戻る)の追加
	/// </summary>
	public bool AddAnimationMoveD(int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// Unlike AddAnimationMove, z is passed as 0 rather than the current position.
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_MOVE_D, no, x, -y, 0, 0, time, firstNextNo, finishNextNo, 0);
			}

			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationMoveDA(int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_MOVE_DA, no, x, -y, 0, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationRot(int no, float x, float y, float z, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// Rotation values are passed without negation, unlike the move variants.
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_ROT, no, x, y, z, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationRotD(int no, float x, float y, float z, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_ROT_D, no, x, y, z, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationRotDA(int no, float x, float y, float z, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_ROT_DA, no, x, y, z, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション(横軸、縦軸)
	/// </summary>
	public bool AddAnimationScale(int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// Scale keeps the object's current z scale, while the D and DA variants pass 0.
				float z = m_pLastWindow.transform.localScale.z;
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_SCALE, no, x, y, z, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション(横軸、縦軸)
	/// </summary>
	public bool AddAnimationScaleD(int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_SCALE_D, no, x, y, 0, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション(横軸、縦軸)
	/// </summary>
	public bool AddAnimationScaleDA(int no, float x, float y, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_SCALE_DA, no, x, y, 0, 0, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationColor(int no, float r, float g, float b, float a, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// The four colour channels fill the four value slots of the animation entry.
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_COLOR, no, r, g, b, a, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationColorD(int no, float r, float g, float b, float a, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_COLOR_D, no, r, g, b, a, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool AddAnimationColorDA(int no, float r, float g, float b, float a, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_COLOR_DA, no, r, g, b, a, time, firstNextNo, finishNextNo, 0);
			}
			
			return true;
		}
		return false;
	}

	//Waitの追加
	public bool AddAnimationWait(int no, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// A wait entry carries only its time and the next-entry numbers; all value slots
				// are 0.
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_WAIT, no, 0, 0, 0, 0, time, firstNextNo, finishNextNo, 0);
			}

			return true;
		}
		return false;
	}

	//パーツ設定の追加
	public bool AddAnimationParts(int no, int partsNo, float time, int firstNextNo, int finishNextNo)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// The parts number goes in the last argument, which every other animation kind
				// passes as 0.
				advAnime.AddVerAnimation (ADVScriptAnime.AnimeKind.ANIME_PARTS, no, 0, 0, 0, 0, time, firstNextNo, finishNextNo, partsNo);
			}
			
			return true;
		}
		return false;
	}

	public bool AddAnimationStart(int no)
	{
		if(m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				// The animation state is reinitialised before the start entry is set.
				advAnime.ReInit();
				advAnime.AddVerAnimationStart(no);
			}
			
			return true;
		}
		return false;
	}

	public bool AnimationClear(int x, int y)
	{
		if(m_pLastWindow)
		{
			//Startのx,yが32^2だった場合
			uint check = 0x7FFFFFFF;//INTの最大値

			RectTransform rtran = m_pLastWindow.GetComponent<RectTransform>();

			float x2 = ((x == check) && (rtran != null))? rtran.sizeDelta.x/2 : x;
			float y2 = ((y == check) && (rtran != null))? rtran.sizeDelta.y/2 : y;

			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.VerAnimationClear(x2,y2);
				// Returns true only when an ADVScriptAnime was found, unlike the AddAnimation
				// methods.
				return true;
			}
		}
		return false;
	}

	
	/// <summary>
	/// スクリプト:スプライトカット設定
	/// </summary>
	public bool SpriteCut (int iXcnt, int iYcnt, float width, float height)
	{
		// Returns false when there is no target or it has no ADVScriptAnime; the last argument is
		// always -1.
		ADVScriptAnime advAnime = m_pLastWindow ? m_pLastWindow.GetComponent<ADVScriptAnime>() : null;
		if(m_pLastWindow && advAnime != null)
		{
			advAnime.SetCut(iXcnt, iYcnt, width, height, -1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// スクリプト:最後に読み込んだスプライトに対して、アニメの終了を確認する動作を行わせるようにするかの設定
	/// </summary>
	public bool SetWaitCheck(bool bSet)
	{
		if (m_pLastWindow)
		{
			ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
			if(advAnime != null)
			{
				advAnime.SetFlgChaeckRunSpriteAnime(bSet);
			}
		}
		// Always reports success, whether or not a target or ADVScriptAnime exists.
		return true;
	}

	
	/// <summary>
	/// スクリプト:スプライト画像の設定し直し
	/// </summary>
	public bool SetSpriteImage(string pFile)
	{
		//--------------------
		// 拡張子変更
		//--------------------
		pFile = pFile.Replace(".tig",".png");
		// Both extensions become .png, and the three folder prefixes are mapped next;
		// "Data\\bg\\common\\a.tig" becomes "bg_common\\a.png".
		pFile = pFile.Replace(".tds",".png");
		
		//-------------------------
		// フォルダ名の補正
		//-------------------------
		pFile = pFile.Replace("Data\\bg\\common", "bg_common");
		pFile = pFile.Replace("Data\\bg\\effect", "bg_effect");
		pFile = pFile.Replace("Data\\bg\\tutorial", "bg_tutorial");
		
		if (m_pLastWindow)
		{
			string ext = System.IO.Path.GetExtension(pFile);		//拡張子取得

			//-------------------------
			// 静止画
			//-------------------------
			if(ext == ".png")
			{
				RawImage image = m_pLastWindow.GetComponent<RawImage>();
				if (image != null)
				{
					// The extension is removed before loading, so "bg_common\\a.png" is requested
					// as "bg_common\\a".
					string name = pFile.Replace(ext, string.Empty);
					// The coroutine runs on the RawImage, so it stops if that object is destroyed.
					image.StartCoroutine(LoadRawImage(name, image));
					
					ADVScriptAnime advAnime = m_pLastWindow.GetComponent<ADVScriptAnime>();
					if(advAnime != null)
					{
						// The new path is recorded on the ADVScriptAnime whenever one is present.
						advAnime.ChangeSpriteAddress = pFile;
					}

					return true;
				}
			}
			//-------------------------
			// .mdmはMovieController機能が必要なので、対応しません
			//-------------------------
			else if(ext == ".mdm")
			{

			}
		}

		// Returns false when there is no target, the file is not a .png, or the target has no
		// RawImage.
		return false;
	}
	
	/// <summary>
	/// スクリプト:アニメーション
	/// </summary>
	public bool StartSpriteMovie(bool bLoop)
	{
		return false;
	}

	/// <summary>
	/// スクリプト:ADVを終了するごとにクリックするコールラインのためのインターフェースを設定する
	/// </summary>
	public void SetOnlyNext(bool bSet)
	{
		// Feeds the flag into the state word through SetADVState, so the JUMP bit is reconciled on
		// the way.
		SetADVState(ADV_STATE.PROSTA_COM_ONLYNEXT, bSet);
	}

	IEnumerator LoadImage(string name, Image image)
	{
		var resMag = new ResourceManager();

		// フォルダ名とファイル名の入った文字列からファイル名だけを抜き出す
		int index = name.LastIndexOf("\\");
		string fileName = name.Substring(index);
		fileName = fileName.Replace("\\", string.Empty);
		// フォルダ名を名前から消し去る
		string folderName = name.Remove(index);

		// リソースのロードを開始し、読み終わるのを待つ
		if( resMag.LoadResourceAsync( folderName ,
		                         fileName ,
		                         null ,
		                         true,
		                         false ,
		                         false ,
		                         false
			) == false)
		{
			resMag.ReleaseResource();
			resMag.Finalization();
			resMag = null;
			yield break;
		}
		
		yield return null;
		
		byte[] texBytes = null;
		
		while(true)
		{
			if( resMag.IsLoading() == false )
			{
				// ロードが完了ししたイメージを取得する
				texBytes = resMag.UpdateResource();
				break;
			}
			
			yield return null;
		}

		//バイト列がnullでなければ
		if(texBytes != null)
		{
			//MEMO:NativearSizeでTextureのサイズを取る何かの処理を書くなら、下記のデータとの互換性を
			//はとる事も考慮

			Texture2D texture = new Texture2D(1, 1);	//とりあえず、１×１で作ってみる

			//バイトから２次元テクスチャをつくる
			texture.LoadImage(texBytes);

			image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			//-------------
			//サイズ設定
			image.SetNativeSize();
		}
		resMag.ReleaseResource();
		resMag.Finalization();
		resMag = null;
		texBytes = null;
	}

	IEnumerator LoadRawImage(string name, RawImage image)
	{
		var resMag = new ResourceManager();
		
		// フォルダ名とファイル名の入った文字列からファイル名だけを抜き出す
		int index = name.LastIndexOf("\\");
		// The name must contain a backslash; "bg_common\\a" splits at index 9 into folder
		// "bg_common" and file "a".
		string fileName = name.Substring(index);
		fileName = fileName.Replace("\\", string.Empty);
		// フォルダ名を名前から消し去る
		string folderName = name.Remove(index);
		
		// リソースのロードを開始し、読み終わるのを待つ
		if( resMag.LoadResourceAsync( folderName ,
		                             fileName ,
		                             null ,
		                             true,
		                             false ,
		                             false ,
		                             false
			) == false)
		{
			// If the load cannot start, the manager is released and the coroutine ends with the
			// image unchanged.
			resMag.ReleaseResource();
			resMag.Finalization();
			resMag = null;
			yield break;
		}
		
		yield return null;
		
		byte[] texBytes = null;
		
		while(true)
		{
			// Polls once per frame until loading ends, then takes the bytes.
			if( resMag.IsLoading() == false )
			{
				// ロードが完了ししたイメージを取得する
				texBytes = resMag.UpdateResource();
				break;
			}
			
			yield return null;
		}
		
		//バイト列がnullでなければ
		if(texBytes != null)
		{
			//MEMO:NativearSizeでTextureのサイズを取る何かの処理を書くなら、下記のデータとの互換性を
			//はとる事も考慮
			
			Texture2D texture = new Texture2D(1, 1);	//とりあえず、１×１で作ってみる
			
			//バイトから２次元テクスチャをつくる
			texture.LoadImage(texBytes);
			
			image.texture = texture;
			//-------------
			image.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
			//サイズ設定
			image.SetNativeSize();
		}
		// The manager is released whether or not bytes were returned.
		resMag.ReleaseResource();
		resMag.Finalization();
		resMag = null;
		texBytes = null;
	}
	
	/// <summary>
	/// スクリプト:ズームイン
	/// </summary>
	public bool Zoom(float x1, float y1, float x2, float y2, float time)
	{
		this.m_Zoom.Zoom(x1, y1, x2, y2, time);
		// Always reports success; the zoom itself is left to m_Zoom.
		return true;
	}
	
	//画面の初期化
	public void InitView()
	{
		//-----------------
		// ADVBg
		//-----------------
		this.m_BG.AllReset();
		
		//-----------------
		// ADVEffect
		//-----------------
		this.m_Effect.AllReset();
		
		//-----------------
		// ADVCharaControl
		//-----------------
		this.m_CharaControl.AllReset();
		
		// bInit forces mode 0 to be applied even when m_iMsgMode is already 0.
		this.SetMsgBoxMode(0, true);
		
		//-----------------
		// ADVAudioManager
		//-----------------
		this.m_Sound.AllReset();

		//-----------------
		// ADVSwitchTalk
		//-----------------
		this.m_TalkSwitch.InitTalk();

		//-----------------
		//ADVSwitchName
		//-----------------
		this.m_NameSwitch.SetName(String.Empty);
		
		//-----------------
		// 選択肢
		//-----------------
		this.m_Select.Reset();
		
		
	}
	
	//------------------
	//セーブデータ作成
	//------------------

	public void CrateSaveData()
	{
	}



	//------------------
	//ADVの途中から始めるシステム 読み込むのはここで呼び出す
	//------------------
	public bool LoadSaveData()
	{
		return false;
	}
	
	public static void SetSaveData(byte[] data)
	{
		// The bytes are copied, so later changes to the caller's array do not alter the stored
		// progress.
		m_saveData = new byte[data.Length];
		data.CopyTo(m_saveData, 0);
	}

	public static byte[] GetSaveData()
	{
		return m_saveData;
	}

	public static void DelSaveData()
	{
		// Clearing the static progress makes the next Start hide the window again.
		m_saveData = null;
		System.GC.Collect();
	}

	/// <summary>
	/// ズーム設定をセットするので、フローからは参照したりしないで、
	/// ズームの最終位置指定に置いて、カメラをコントロールする用のカメラプレハブを作成
	/// して、そこに指定のスクリプトを追加すればいい。AnimationClip系の関数を使うと良い
	/// </summary>
	public void ZoomInit()
	{
		this.m_Zoom.ZoomInit();
	}
	
	//--- 以下汎用的な物	-----------
	//--子孫に対して、アニメ動作速度を指定する。
	//--子：実験の結果、自分でAnimatorを定義する場合のみ速度指定可能、	既定のAnimator所属はパラメータから、スキップ速度用に、アニメパラメータ“Speed”として指定してください。
	private void SetAllAnimeSpeed(Transform tr,float speed)
	{
		// Depth-first over the whole hierarchy; only objects that carry an Animator have their
		// speed changed.
		Animator anime = tr.GetComponent<Animator>();
		if(anime != null)
		{
			anime.speed = speed;
		}
		
		for(int i = 0; i < tr.childCount; i++)
		{
			SetAllAnimeSpeed (tr.GetChild(i), speed);
		}
	}
	//--------------------------------
	IEnumerator LoadAdvData()
	{
		IEnumerator async = ServerData.GetAdvData();
		yield return async;
		// On an error return, the coroutine stops here and s_isLoading stays true.
		if (ErrorDialogManager.IsReturn()) { yield break; }

		
		//nullの場合ストーリー再生時にエラーが出るので、nullなら作りなおす
		if(async.Current is ServerData.FaceVoiceData[])
		{
			// The voice data is replaced only when the result is a FaceVoiceData array; otherwise
			// it stays null.
			m_faceVoiceData = null;
			m_faceVoiceData = (ServerData.FaceVoiceData[])async.Current;
		}
		s_isLoading = false;
	}

	public void ClickSkipBtn()
	{
		// Sound and loaded resources are released and the talk and buttons reset before the script
		// is reinitialised and the scene is queued for deletion.
		EventLog.Log("SkipAdventureScene");

		//ADVの再生を終了させる場合は、ADVホストHiSpeedで終わらないと、シーンが残ってしまう危険性があります

		//ADVAudioManagerを初期化
		m_Sound.AllReset();
		ReleaseResource();
		
		//ADVSwitchTalkを初期化
		this.m_TalkSwitch.InitTalk();
		
		this.m_Btn.Start();

		ScriptDLL.DLLInit();
		// The game mode is set to end the ADV before the scene deletion is requested.
		ScriptManager.SetGameModeState(ScriptManager.GAME_MODE_STATE.END_RESERVE_ADV);

		SceneManager.SetSceneDel(SceneManager.GAME_SCENE.ADV, SceneManager.TRANS_EFFECT.NONE);
	}

	public void ReleaseResource()
	{
		// Controller resources go first, then the material references and the standing characters,
		// before collection and unloading of unused assets.
		m_CharaControl.ReleaseResource();
		m_BG.ReleaseResource();
		m_Effect.ReleaseResource();

		m_addBlendMat = null;
		m_movieMat = null;
		m_defaultMat = null;

		GlobalData.ReleaseStandChar();

		System.GC.Collect();
		// Runs after the references above are dropped, so those assets can be unloaded.
		Resources.UnloadUnusedAssets();
	}

	public void SetBtnCoverDisable()
	{
		// Hides the object that joins the function and system buttons.
		m_btnCover.SetActive(false);
	}
}
