/*
 * Handles the ADV message window's control buttons. Auto and Skip are modes kept in ADVMain's
 * state flags. Update checks them every frame. In auto it releases ADVSwitchTalk's message wait a
 * set time after the sentence is fully shown and its voice has ended. In skip it forces full
 * display and releases after m_skipWait. Turning one mode on turns the other off, and each change
 * to auto or skip calls Setdata_Btn, then ChangeBtnTrigger, so the two buttons' enabled state and
 * Animator look follow the mode. The other handlers open or close the title and jump dialogs,
 * toggle the window's hide animation and play button sounds.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Spine.Unity;

public class ADVBtn : MonoBehaviour {

	public	ADVSwitchTalk			m_SwitchTalk;
	public  ADVMain					m_AdvMain;
	public	GameObject				m_titleDialog;
	public	GameObject				m_jumpDialog;
	public	GameObject				m_dlgGr;
	public	Button					m_btnAuto;
	public	Button					m_btnSkip;

	public	string					m_hideAnime;
	public	string					m_appearAnime;
	public	string					m_stayAnime;

	public	string					m_hideAnimeTrigger;
	public	string					m_appearAnimeTrigger;

	public	bool					m_isHide;

	/// <summary>
	/// Time.time at which the current sentence was first seen fully shown in auto mode; -1 means
	/// not yet stamped, so the next qualifying frame starts the count.
	/// </summary>
	private float					m_autoStartTime;				// オートモード開始時間
	/// <summary>
	/// Seconds to wait after a sentence is complete before auto releases it; reloaded from settings
	/// each time auto is switched on.
	/// </summary>
	private float					m_autoWait;

	const int						AUTO_MSG_BASE_WAIT	= 600;		// オート送り時の１キャラあたりのウエイト（単位は、1000msec/60fps = 16)

	/// <summary>
	/// Skip-mode counterpart of m_autoStartTime: -1 until UpdateSkipBtn stamps it, reset after
	/// every release.
	/// </summary>
	private float 					m_skipStartTime;				// スキップモード開始時間

	[Range(0.0001f, 0.1f)]
	[SerializeField] public float					m_skipWait = 0.1f;				//!< スキップを行う場合のウェイト時間（確定では無いので簡易数字をαま置き）

	//-------------------
	// 初期化
	//-------------------
	public void Start()
	{
		// Both timers start unstamped so the first frame in either mode records its own start.
		m_autoStartTime = -1;
		m_skipStartTime = -1;

		m_isHide = false;
	}

	//-------------------
	// 毎フレーム更新
	//-------------------
	private void Update()
	{
		UpdateAutoBtn();
		UpdateSkipBtn();
	}

	/// <summary>
	/// True while the pointer is over the Auto or Skip button, read from the hover flag of the
	/// ADVBtnOncursor component that each of them must carry.
	/// </summary>
	public bool IsOnCurSor()
	{
		if( m_btnAuto.GetComponent< ADVBtnOncursor >().IsOnBtn() ){
			return true;
		}
		if( m_btnSkip.GetComponent< ADVBtnOncursor >().IsOnBtn() ){
			return true;
		}

		return false;
	}

	//-------------------
	// Autoボタンを押す
	//-------------------
	public void ClickAutoBtn()
	{	
		// Pressing Auto while auto is on turns it off through GoNext, which clears both modes;
		// otherwise auto is switched on and skip off.
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO) ){
			GoNext();
		}else{
			// オートモードに切り替え
			m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO, true);
			m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);
			m_autoStartTime = -1;
			// Rereads the wait from the settings each time auto starts, so a changed speed applies
			// from the next activation.
			SetAutoWaitTime();
			// Setdata_Btn must come first: ChangeBtnTrigger picks Normal or Disabled from the
			// interactable flags it sets.
			Setdata_Btn ();
			ChangeBtnTrigger();
		}
	}

	//-------------------
	// Autoモード
	//-------------------
	private void UpdateAutoBtn()
	{
		// ADVメインが文章を全て表示しているか
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO) && m_SwitchTalk.endOfSentence() == true ){
			// Stamps the moment the full sentence is first seen; later frames measure from it.
			if( m_autoStartTime < 0 ){
				m_autoStartTime = Time.time;
			}
			// 一文当たりのauto送りウエイトを計算
			if( m_autoWait < ( Time.time - m_autoStartTime ) ){
				// ボイス再生中でないか
				if( !m_AdvMain.m_Sound.IsPlayVoice()){
					// メッセージ待ち解除
					m_SwitchTalk.WaitEnd();
					// Unstamped again so the next sentence gets its own start time.
					m_autoStartTime = -1;
				}
			}
		}
	}

	private void SetAutoWaitTime()
	{
		if (SceneManager.GetDataManager().GetSystemData() != null) {
			SystemData.SystemDataStruct SystemDataProperty = SceneManager.GetDataManager ().GetSystemData ().SystemDataProperty;
			// Six seconds per unit of adv_auto_speed: a setting of 0.5 gives 0.6 × 0.5 × 10 = 3 s,
			// the same as the fallback used when no system data exists.
			m_autoWait = 0.6f * SystemDataProperty.adv_auto_speed *10f;
		} else {
			// 既定値は3秒
			m_autoWait = 3f;
		} 
		
	}

	//-------------------
	// Skipボタンを押す
	//-------------------
	public void ClickSkipBtn()
	{	
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) ){
			GoNext();
		}else{
			// Skip only starts while its button is interactable, but the button state and triggers
			// are refreshed either way.
			if( m_btnSkip.interactable ){
				// スキップモードに切り替え
				m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, true);
				m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO, false);
				m_skipStartTime = -1;
			}
			Setdata_Btn ();
			ChangeBtnTrigger();
		}
	}

	//-------------------
	// Skipモード
	//-------------------
	private void UpdateSkipBtn()
	{
		// ADVメインが文章を全て表示しているか
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) == true ){
			
			if( m_skipStartTime < 0 ){
				m_skipStartTime = Time.time;
			}
			
			// スキップボタンを押しているので必ずメッセージは全部表示
			m_SwitchTalk.FullView();

			// FullView runs on every skip frame, pushing the talk's start time back each time, so
			// the text is complete before this release fires.
			if( m_skipWait < ( Time.time - m_skipStartTime ) ){
				// メッセージ待ち解除
				m_SwitchTalk.WaitEnd();
				m_skipStartTime = -1;
			}
		}
	}

	//-------------------
	// Skipモードの停止
	//-------------------
	public void StopSkipMode()
	{
		// Turns skip off without touching auto, then refreshes the buttons.
		m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);
		Setdata_Btn ();
		ChangeBtnTrigger();
	}

	//-------------------
	// ジャンプダイアログを開く
	//-------------------
	public void OpenJumpDlg()
	{	
		m_jumpDialog.SetActive(true);
	}

	//-------------------
	// Jumpボタンを押す
	//-------------------
	public void ClickJumpBtn()
	{
		m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_JUMP, true);
	}

	//-------------------
	// 強制的に次の処理へ
	//-------------------
	public void GoNext()
	{
		// Does not advance the message: it clears auto and skip, unstamps both timers and
		// refreshes the buttons, returning to manual reading.
		m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP, false);
		m_AdvMain.SetADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO, false);
		m_autoStartTime = -1;
		m_skipStartTime = -1;
		Setdata_Btn ();
		ChangeBtnTrigger();
	}

	//-------------------
	// Saveボタンを押す
	//-------------------
	public void OpenSave()
	{
	}

	//-------------------
	// Loadボタンを押す
	//-------------------
	public void OpenLoad()
	{
	}

	//-------------------
	// Titleボタンを押す
	//-------------------
	public void TitleDialogOpen()
	{
		m_titleDialog.SetActive(true);	
	}
	public void TitleDialog_Yes()
	{
	}
	public void TitleDialog_No()
	{
		m_titleDialog.SetActive(false);	
	}

	//-------------------
	// Configボタンを押す
	//-------------------
	public void OpenConfigBtn()
	{
	}

	//-------------------
	// ウィンドウの可視・不可視切り替えボタン
	//-------------------
	public void HideBtn()
	{
		// Fires the appear trigger when hidden and the hide trigger when shown, flipping m_isHide;
		// without an Animator neither the animation nor the flag changes.
		Animator	anim = GetComponent<Animator>();
		if( anim != null ){
			if( m_isHide == true ){
				anim.SetTrigger(m_appearAnimeTrigger );	// ふわぁ～っと出す
				m_isHide = false;
			}else{
				if(m_isHide == false){
			
					anim.SetTrigger(m_hideAnimeTrigger );	// ふわぁ～っと消す
				
					m_isHide = true;
				}
			}
		}
	}

	/// <summary>
	/// Plays the same system SE as OnCurSor; ADVBtnOncursor calls this one on pointer release and
	/// OnCurSor on pointer enter.
	/// </summary>
	public void ClickBtn()
	{
		// 通常ボタンクリック
		m_AdvMain.m_Sound.SoundLoad(ADVAudioManager.SOUND_TYPE.SOUND_TYPE_SE, "sys_001", true, 0, false, 0, false, true, false);
	}

	public void OnCurSor()
	{
		// カーソルオンのSE
		m_AdvMain.m_Sound.SoundLoad(ADVAudioManager.SOUND_TYPE.SOUND_TYPE_SE, "sys_001", true, 0, false, 0, false, true, false);
	}

	public void Setdata_Btn()
	{
		// Auto is disabled while STATE_SELECT_RUN is set; Skip also needs IsTalkSwCurrent to be
		// true.
		m_btnAuto.interactable = !m_AdvMain.IsADVState(ADVMain.ADV_STATE.STATE_SELECT_RUN);
		m_btnSkip.interactable = !m_AdvMain.IsADVState(ADVMain.ADV_STATE.STATE_SELECT_RUN) && m_AdvMain.IsTalkSwCurrent();
	}

	private void ChangeBtnTrigger()
	{
		// While auto is active every trigger name is set to Selected and other queued triggers are
		// reset, so hovering, pressing or disabling cannot pull the button out of its Selected
		// look.
		AnimationTriggers triggers = m_btnAuto.animationTriggers;
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO) ){
			triggers.normalTrigger = "Selected";
			triggers.highlightedTrigger = "Selected";
			triggers.disabledTrigger = "Selected";
			triggers.pressedTrigger = "Selected";
			m_btnAuto.GetComponent<Animator>().ResetTrigger("Normal");
			m_btnAuto.GetComponent<Animator>().ResetTrigger("Highlighted");
			m_btnAuto.GetComponent<Animator>().ResetTrigger("Disabled");
			m_btnAuto.GetComponent<Animator>().ResetTrigger("Pressed");
			m_btnAuto.GetComponent<Animator>().SetTrigger("Selected");
		}else{
			triggers.normalTrigger = "Normal";
			triggers.highlightedTrigger = "Highlighted";
			triggers.disabledTrigger = "Disabled";
			triggers.pressedTrigger = "Pressed";

			// With the mode off the standard names return and the Animator goes to Normal or
			// Disabled according to the interactable flag from Setdata_Btn.
			if(m_btnAuto.interactable){
				m_btnAuto.GetComponent<Animator>().ResetTrigger("Selected");
				m_btnAuto.GetComponent<Animator>().SetTrigger("Normal");
			}else{
				m_btnAuto.GetComponent<Animator>().ResetTrigger("Selected");
				m_btnAuto.GetComponent<Animator>().SetTrigger("Disabled");
			}
		}

		// The Skip button follows the same rules, keyed to the skip state.
		triggers = m_btnSkip.animationTriggers;
		if( m_AdvMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP) ){
			triggers.normalTrigger = "Selected";
			triggers.highlightedTrigger = "Selected";
			triggers.disabledTrigger = "Selected";
			triggers.pressedTrigger = "Selected";
			m_btnSkip.GetComponent<Animator>().ResetTrigger("Normal");
			m_btnSkip.GetComponent<Animator>().ResetTrigger("Highlighted");
			m_btnSkip.GetComponent<Animator>().ResetTrigger("Disabled");
			m_btnSkip.GetComponent<Animator>().ResetTrigger("Pressed");
			m_btnSkip.GetComponent<Animator>().SetTrigger("Selected");
		}else{
			triggers.normalTrigger = "Normal";
			triggers.highlightedTrigger = "Highlighted";
			triggers.disabledTrigger = "Disabled";
			triggers.pressedTrigger = "Pressed";

			if(m_btnSkip.interactable){
				m_btnSkip.GetComponent<Animator>().ResetTrigger("Selected");
				m_btnSkip.GetComponent<Animator>().SetTrigger("Normal");
			}else{
				m_btnSkip.GetComponent<Animator>().ResetTrigger("Selected");
				m_btnSkip.GetComponent<Animator>().SetTrigger("Disabled");
			}
		}
	}
}
