/*
 * Runs the shop scene as a small state machine driven from Update. Active starts Init, which hides
 * the dialogs and the menu, then waits in LoadWait until ShopData reports finished.
 * PlayerControlWait is the idle state, with the menu shown. Opening the shop dialog switches to
 * ShopControlWait, which returns to the idle state once IAPButtonManager reports the dialog
 * closed. Button handlers forward to IAPButtonManager or ShopData, and ShopUpdateReflection
 * rebuilds the slot list from ShopData's items.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopMain : BaseMain {
	public ShopData m_shopData;

	[SerializeField]
	private GameObject m_menuUI = null;

	public GameObject m_shopSlotParent;
	public GameObject m_shopSlotPrefab;
	public GameObject m_shopTabParent;

	public GameObject m_shopDataDlg;
	public GameObject m_serverReplyDlg;

    public UnityEngine.UI.Text m_ironText;
    public UnityEngine.UI.Text m_goldText;
    public UnityEngine.UI.Text m_moneyBonusText;
    public UnityEngine.UI.Text m_moneyText;

	public UnityEngine.UI.Button m_shopUpdateBtn;

	public static ShopMain s_instance;

	/// <summary>
	/// The byte passed with each SetState call matches a STATE value, so names map back through the
	/// enum: 1 is INIT, 2 LOAD_WAIT, 3 PLAYER_CONTROL_WAIT and 4 SHOP_CONTROL_WAIT.
	/// </summary>
	protected override string GetStateName( byte state ) {
		return ( ( STATE )state ).ToString();
	}

	void Start () {
		if( s_instance == null ) {
			s_instance = this;
		}

		AudioMain.PlayBGM( AudioMain.BGM.SHOP, true );
	}
	
	void Update () {
		// Runs whichever state method SetState installed last, once per frame.
		if( GetUpdater != null ) {
			GetUpdater();
		}
	}

	public override void Active()
	{
		SetState( new Updater( Init ), 1 );
	}

	void Init()
	{
		// ショップスロットの再設置
		for( int i = 0; i < m_shopSlotParent.transform.childCount; i++ ) {
			Destroy( m_shopSlotParent.GetChild( i ) );
		}

		m_shopDataDlg.SetActive( false );
		m_serverReplyDlg.SetActive( false );

		m_menuUI.SetActive( false );
		IAPButtonManager.InitItemDialogFlag();

		SetState( new Updater( LoadWait ), 2 );

		TuatrialManager.StartTutorialFirst( TuatrialManager.TUTORIAL_FIRST_LIST.SHOP );
	}

	void LoadWait() {
		// Keeps polling each frame until ShopData is assigned and has finished loading, then shows
		// the menu.
		if( m_shopData == null ) {
			return;
		}

		if( m_shopData.IsFinish() ) {
			m_menuUI.SetActive( true );
			SetState( new Updater( PlayerControlWait ), 3 );
		}
	}

	void PlayerControlWait() {
	}

	void ShopControlWait() {
		// Called each frame while the shop dialog is open. Once it closes, ClickReturnBtn in this
		// state restores the menu and the idle state.
		if(IAPButtonManager.IsDlgOpen == false)
			ClickReturnBtn();
	}

	protected enum STATE {
		NONE,
		INIT,

		LOAD_WAIT,
		PLAYER_CONTROL_WAIT,
		SHOP_CONTROL_WAIT,
	}



	public void OpenNormalShopDataDlg( ShopData.ShopItemData data ) {
		AudioMain.PlaySE_Generic( 0, AudioMain.SE_GENERIC.BTN_CLICK );
		m_shopDataDlg.SetActive( true );
		m_shopDataDlg.GetComponent<ShopDataDlg>().OpenNormalDlg( data );
	}

	public void CloseShopDataDlg() {
		m_shopDataDlg.SetActive( false );
	}

	public void ItemPurchase( ulong shopId ) {
		StartCoroutine( m_shopData.SendItemPurchase( shopId ) );
	}

	public void ShopUpdateReflection() {
		GlobalData.UserData data = GlobalData.GetUserData();

		SetCredit();

		// ショップスロットの再設置
		for( int i = 0; i < m_shopSlotParent.transform.childCount; i++ ) {
			Destroy( m_shopSlotParent.GetChild( i ) );
		}

		if( m_shopData.m_shopData.item != null ) {
			for( int i = 0; i < m_shopData.m_shopData.item.Length; i++ ) {
				GameObject slotObject = Instantiate( m_shopSlotPrefab ) as GameObject;
				slotObject.GetComponent<ShopSlot>().SetData( m_shopData.m_shopData.item[ i ] );
				slotObject.SetParent( m_shopSlotParent, false );
			}
		}

		// After rebuilding, only slots with a GOLD cost stay visible.
		SetShopTab( ShopData.SHOP_COST_TYPE_NORMAL.GOLD );
	}

	public void ClickPurchaseBtn() {
		Dictionary<string,System.Object> dictionary = new Dictionary<string, System.Object>();
		dictionary.Add("From","Shop");
		EventLog.Log("OpenMoeCoinShop", dictionary );

		IAPButtonManager.OpenPurchaseDlg();
	}

	public void ClickPackBtn() {
		IAPButtonManager.OpenPackDlg();
	}

	public void ClickShopBtn() {
		m_menuUI.SetActive( false );
		// The state changes before the dialog opens, so ShopControlWait can watch for it closing.
		SetState( new Updater( ShopControlWait ), 4 );

		IAPButtonManager.OpenShopDlg( m_shopData.m_shopData, this );
	}

	public void ClickPurachinaBtn() {
		IAPButtonManager.OpenPurachinaDlg(m_shopData.m_shopData, m_shopData);
	}

	public void ClickUnitBoxBtn() {
	}
	public void ClickUnitSaleBtn() {
	}


	public void PurchaseReflection() {
		IAPButtonManager.OpenShopDlg( m_shopData.m_shopData, this );
	}

	public void OpenServerReplyDlg() {
		m_serverReplyDlg.SetActive( true );
	}

	public void CloseServerReplyDlg() {
		m_serverReplyDlg.SetActive( false );
	}

	public void ClickReturnBtn() {
		// Only the two waiting states react. In PLAYER_CONTROL_WAIT, the return is ignored while a
		// server request is in flight or no SceneManager exists; otherwise the shop dialog closes
		// and the home scene loads.
		switch( ( STATE )GetState() ) {
		case STATE.PLAYER_CONTROL_WAIT:
			if( ServerData.ServerAccess == true ) {
				return;
			}

			if( SceneManager.IsCreateInstance() == false ) {
				return;
			}

			IAPButtonManager.CloseShopDlg();
			AudioMain.CheckFadeOutBgm( SceneManager.GAME_SCENE.HOME );
			SceneManager.SetScene( SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING );
			break;
		case STATE.SHOP_CONTROL_WAIT:
			m_menuUI.SetActive( true );
			SetState( new Updater( PlayerControlWait ), 3 );
			break;
		}
	}

	public void SetCredit() {
	}

	public void SetShopTab( ShopData.SHOP_COST_TYPE_NORMAL normal ) {
		for( int i = 0; i < m_shopSlotParent.transform.childCount; i++ ) {
			// NONE leaves every slot's visibility unchanged. For any other type, a slot is shown
			// only if its cost type equals the chosen one.
			if( normal != ShopData.SHOP_COST_TYPE_NORMAL.NONE ) {
				m_shopSlotParent.GetChild( i ).SetActive( m_shopSlotParent.GetChild( i ).GetComponent<ShopSlot>().GetCostNormal() == normal );
			}

		}
	}
}
