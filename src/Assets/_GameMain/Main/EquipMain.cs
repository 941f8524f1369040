/*
 * Runs the equipment screen as a small state machine. Active installs Init, which resets the
 * sub-panels and then waits in LoadWait until m_equipData reports it is finished, after which the
 * menu is shown. Each frame Update calls whatever updater the last SetState stored. SetUI shows
 * the panel that matches the current state. Analyze and disassembly switch state and call SetUI,
 * while the list, drilling, install and sale buttons hand off to other managers and leave the
 * state unchanged. ClickReturnBtn steps back to the menu from a sub-screen, or leaves for the home
 * scene from the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipMain : BaseMain
{
	public static ReturnButtonClickHandler OnReturnButtonClicked;		// 戻るボタンが押された時に呼び出すイベント
	
	/** 状態 */
	protected enum STATE
	{
		NONE = 0,
		INIT,
		LOAD_WAIT,
		MENU_WAIT,
		ANALYZE_WAIT,
		LIST_WAIT,
		SET_WAIT,
		DRILLING_WAIT,
		DISASSEMBLY_WAIT,
		SALE_WAIT,
	}
	
	/// <summary>
	/// Assigned from outside; LoadWait stays in LOAD_WAIT while this is null or its IsFinish
	/// returns false.
	/// </summary>
	public EquipData m_equipData;
	
	public delegate void ReturnButtonClickHandler();		// 戻るボタンが押された時に呼び出すイベント
	
	[SerializeField]
	private GameObject m_menuUI;
	[SerializeField]
	private GameObject m_analyzeUI;
	[SerializeField]
	private GameObject m_multiUI;
	[SerializeField]
	private StandCharacter m_standCharMng;
	[SerializeField]
	private GameObject m_messageWindow;
	[SerializeField]
	private GameObject m_equipElementSaleDlg;
	
	[SerializeField]
	private EquipItemManager m_equipItemManager;
	[SerializeField]
	private SellItemManager m_sellItemManager;
	
	private void Start()
	{
		AudioMain.PlayBGM( AudioMain.BGM.SHOP );
	}
	
	private void Update()
	{
		// Nothing runs until Active has stored the first updater.
		if( GetUpdater != null )
			GetUpdater();
	}
	
	public override void Active()
    {
		SetState( new Updater(Init), (int)STATE.INIT );
	}
	
	/// <summary>
	/// Starts both sub-panels and the dialogs hidden, so that SetUI alone decides what becomes
	/// visible.
	/// </summary>
	private void Init()
	{
		m_analyzeUI.GetComponent<EquipAnalyzeMng>().Init();
		m_multiUI.GetComponent<EquipMultiUIMng>().Init();
		m_messageWindow.SetActive(false);
		m_equipElementSaleDlg.SetActive(false);
		
		SetState( new Updater(LoadWait), (int)STATE.LOAD_WAIT );
	}
	
	private void LoadWait()
	{
		if (null == m_equipData)
		{
			return;
		}
		
		if( m_equipData.IsFinish() )
		{
			// The state must be stored before SetUI, because SetUI reads GetState to choose the
			// panel.
			SetState( new Updater(MenuWait), (int)STATE.MENU_WAIT );
			
			SetUI();
		}
	}

    /** メニュー選択待ち更新処理 */
    private void MenuWait()
    {
	}
	
	public void ClickListBtn()
	{
        EquipListDlgManager.OpenDlg();
	}
	
	public void ClickAnalyzeBtn()
	{
		SetState( new Updater(AnalyzeWait), (int)STATE.ANALYZE_WAIT );
			
		SetUI();
	}
	
	/// <summary>
	/// Stays in MENU_WAIT and passes control to EquipItemManager in enhancement mode.
	/// </summary>
	public void ClickEquipDrillingBtn()
	{
		m_equipItemManager.Init(EquipItemManager.ScreenTypes.ItemEnhancement);
		
		TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.EQUIP_DRILLING );
	}
	
	public void ClickEquipSetBtn()
	{
		// With no cores held, only a message is shown and the install screen is not opened.
		if( GlobalData.GetEquipListData().Count == 0 ){
			StartCoroutine( MessageDlg.ViewMessage("装着できるコアを所持していません"));
			return;
		}
		
		m_equipItemManager.Init(EquipItemManager.ScreenTypes.ItemInstall);
	}
	
	public void ClickEquipSaleBtn()
	{
		m_sellItemManager.Init();
		
		TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.EQUIP_SALE );
	}
	
	public void ClickEquipDisassemblyBtn()
	{
		SetState( new Updater(DisassemblyWait), (int)STATE.DISASSEMBLY_WAIT );
			
		SetUI();
		
		TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.EQUIP_DISASSEMBLY );
	}
	
	/** 解析待ち更新処理 */
	private void AnalyzeWait()
	{
	}
	/** 所持状態確認待ち */
	private void ListWait()
	{
	}
	/** 装備待ち */
	private void SetWait()
	{
	}
	/** ドリル待ち */
	private void DrillingWait()
	{
	}
	/** コアスティール待ち */
	private void DisassemblyWait()
	{
	}
	/** 売却待ち */
	private void SaleWait()
	{
	}
	
	/// <summary>
	/// Each panel's active flag follows the state: the menu for MENU_WAIT, the analyze panel for
	/// ANALYZE_WAIT, and the shared multi panel for the four sub-screen states. The open calls run
	/// only if the panel is active in the hierarchy, which also depends on its parents.
	/// </summary>
	private void SetUI()
	{
		STATE state = (STATE)GetState();
		
		m_messageWindow.SetActive(false);
		
		m_menuUI.SetActive( state == STATE.MENU_WAIT );
		if( m_menuUI.activeInHierarchy )
		{
			// The stand image is loaded only when a home unit exists, using its costume's image
			// name.
			GlobalData.UnitData unitData = GlobalData.GetUserHomeUnit();
			if( unitData != null )
			{
				StartCoroutine( m_standCharMng.StartLoadData( unitData.stand_img, 0, GlobalData.GetCostumeStandImageName(unitData.equip_pcostume_id) ) );
			}
		}
		
		m_analyzeUI.SetActive( state == STATE.ANALYZE_WAIT );
		if( m_analyzeUI.activeInHierarchy )
		{
			m_analyzeUI.GetComponent<EquipAnalyzeMng>().OpenAnalyzeUI();
		}
		
		m_multiUI.SetActive( state == STATE.SET_WAIT || state == STATE.DRILLING_WAIT || state == STATE.SALE_WAIT || state == STATE.DISASSEMBLY_WAIT );
		if( m_multiUI.activeInHierarchy )
		{
			// Maps this screen's state to the multi panel's mode; for example, DISASSEMBLY_WAIT
			// becomes EquipMultiUIMng.STATE.DISASSEMBLY.
			EquipMultiUIMng.STATE newState = EquipMultiUIMng.STATE.NONE;
			
			switch(state)
			{
			case STATE.SET_WAIT:
				newState = EquipMultiUIMng.STATE.CHANGE;
				break;
			case STATE.DRILLING_WAIT:
				newState = EquipMultiUIMng.STATE.DRILLING;
				break;
			case STATE.DISASSEMBLY_WAIT:
				newState = EquipMultiUIMng.STATE.DISASSEMBLY;
				break;
			case STATE.SALE_WAIT:
				newState = EquipMultiUIMng.STATE.SALE;
				break;
			}
				
			m_multiUI.GetComponent<EquipMultiUIMng>().OpenUI(newState);
        }
	}
	
	public void ClickReturnBtn()
	{
        // The event fires on every press, before the state is examined.
        if( OnReturnButtonClicked != null )
        	OnReturnButtonClicked();
		
		switch(((STATE)GetState()))
		{
		case STATE.MENU_WAIT:
	       // If no scene manager instance exists, pressing return on the menu does nothing
	       // further.
	       if(SceneManager.IsCreateInstance() == false) return;

         AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);
         SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
			break;
			
		case STATE.ANALYZE_WAIT:
			SetState( new Updater(MenuWait), (int)STATE.MENU_WAIT );
			
			SetUI();
			break;
			
		case STATE.SET_WAIT:
		case STATE.DRILLING_WAIT:
		case STATE.DISASSEMBLY_WAIT:
		case STATE.SALE_WAIT:
			// Only a true result from the multi panel returns to the menu.
			if( m_multiUI.GetComponent<EquipMultiUIMng>().ClickReturnBtn() )
			{
				SetState( new Updater(MenuWait), (int)STATE.MENU_WAIT );
			
				SetUI();
			}
			break;
		}
	}
	
	public void SetMessage( string message )
	{
		// The text goes to the Text component on the window's first child; SetUI hides the window
		// again on the next state change.
		m_messageWindow.SetActive(true);
		m_messageWindow.GetChild(0).GetComponent<Text>().text = message;
	}
}
