/*
 * Runs the unit remodel screen as a state machine with modes for training, evolution, limit break,
 * skill and special skill. SetState pairs a per-frame method with a STATE number, and Update runs
 * whatever GetUpdater returns on each frame. Activation sets up the child panels, and the screen
 * then waits for m_remodelData to finish loading before showing the menu. From there, the menu,
 * unit-edit and unit-list panels are switched in response to button callbacks. Each server action
 * starts a RemodelData coroutine and swaps the updater to ServerWait while keeping the current
 * STATE number, so ServerWait knows which mode to return to. Gold purchases pass through
 * DisplayGoldBuyDlg, GoldBuy and DisplayCurrentGold, which share m_useCoinNum, m_getGoldNum and
 * m_currentUIObj.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class RemodelMain : BaseMain {
	/// <summary>
	/// Each mode state has a matching UNIT_SELECT_* state for its unit list, and some modes also
	/// have a materials-list state. SetUI groups these values to decide which panel is visible.
	/// </summary>
	public enum STATE : int {
		NONE = 0,
		INIT,
		LOAD_WAIT,
		MENU_SELECT,
		UNIT_TRAINING,
		UNIT_SELECT_TRAINING,
		UNIT_SELECT_TRAINING_MATERIALS,

		UNIT_EVOLUTION,
		UNIT_SELECT_EVOLUTION,

		UNIT_LIMIT_BREAK,
		UNIT_SELECT_LIMIT_BREAK,
		UNIT_SELECT_LIMITBREAK_MATERIALS,

		UNIT_SKILL,
		UNIT_SELECT_SKILL,

		UNIT_SKILL_SP,
		UNIT_SELECT_SKILL_SP,
		UNIT_SELECT_SKILL_SP_MATERIAL,
	}

	public RemodelData	m_remodelData = null;
	[SerializeField] GameObject m_menuUI = null;
	[SerializeField] GameObject m_unitUI = null;
	[SerializeField] GameObject m_unitListUI = null;
	[SerializeField] GameObject m_evolutionDlg = null;
	[SerializeField] GameObject m_goldBackImage = null;
	[SerializeField] GameObject m_goldBuyDlg = null;
	[SerializeField] Text m_goldBuyText = null;
	[SerializeField] Text m_goaldBuyPrevCoinText = null;
	[SerializeField] Text m_goaldBuyNextCoinText = null;
	[SerializeField] Text m_goaldBuyPrevFreeCoinText = null;
	[SerializeField] Text m_goaldBuyNextFreeCoinText = null;
	[SerializeField] Text m_goaldBuyPrevTotalCoinText = null;
	[SerializeField] Text m_goaldBuyNextTotalCoinText = null;
	[SerializeField] GameObject m_shortnessCoinDlg = null;
	[SerializeField] GameObject m_shortnessItemDlg = null;
	[SerializeField] GameObject m_animationObj = null;

	public Spine.Unity.SkeletonGraphic m_spineAnim1 = null;
	private Spine.AnimationState m_spineState1 = null;

	private const string SPAIN_ANIME_NAME1 = "in";
	private const string SPAIN_ANIME_NAME2 = "roop";

	/// <summary>
	/// Both values are computed by DisplayGoldBuyDlg and later spent by GoldBuy, so GoldBuy must
	/// only run after the dialog has been opened.
	/// </summary>
	private uint m_useCoinNum = 0;
	private uint m_getGoldNum = 0;

	/// <summary>
	/// Holds the panel passed to DisplayGoldBuyDlg, so that the next DisplayCurrentGold call
	/// refreshes that panel once and then clears the reference.
	/// </summary>
	private GameObject m_currentUIObj = null;

	private void Start() {
		AudioMain.PlayBGM( AudioMain.BGM.REMODEL, true );
	}

	private void Update() {
		if( GetUpdater != null ) GetUpdater();
	}

	//初期化
	public override void Active() {
		//初期化
		SetState( Init, ( uint )STATE.INIT );
	}

	private void Init() {
		m_menuUI.GetComponent<RemodelMenuMng>().Init();
		m_unitUI.GetComponent<RemodelUnitMng>().Init();
		m_unitListUI.GetComponent<RemodelUnitListMng>().Init();
		m_animationObj.SetActive( false );

		//変身ﾓｰｼｮﾝ再生終了のイベント登録
		if( m_spineState1 == null ) {
			m_spineState1 = m_spineAnim1.AnimationState;
			m_spineState1.Complete += ChangeAnime;
		}

		m_evolutionDlg.GetComponent<RemodelEvolutionDlg>().Init();
		m_evolutionDlg.SetActive( false );

		//ロード終了待機に設定
		SetState( LoadWait, ( uint )STATE.LOAD_WAIT );

		m_currentUIObj = null;

		//ゴールド表示類更新
		DisplayCurrentGold( false );
	}

	//ロード終了待機
	private void LoadWait() {
		// This method is polled every frame and does nothing until m_remodelData has been assigned
		// and reports IsFinish.
		if( m_remodelData == null ) return;

		if( m_remodelData.IsFinish() == true ) {
			//メニュー選択に設定
			SetState( MenuSelect, ( uint )STATE.MENU_SELECT );
			m_unitListUI.GetComponent<RemodelUnitListMng>().SetData();

			SetUI();
		}
	}

	//メニュー選択中
	private void MenuSelect() {
	}

	//ユニット選択中
	private void UnitControl() {
	}
	private void UnitSelect() {
	}

	/*装備関連*/
	//編成支所選択
	private void EquipItemDrilling() {
	}

	//編成支所選択
	private void EquipItemSelect() {
	}

	//装備分析
	private void EquipItemAnalize() {
	}

	//サーバー通信(待機中)
	private void ServerWait() {
		// The STATE number was kept when the updater was swapped here, so the switch below still
		// sees the mode that started the request.
		if( m_remodelData.IsDataLoding == false ) {
			LoadWaitDlgManager.LoadEnd();

			switch( ( STATE ) GetState() ) {
			case STATE.UNIT_TRAINING:
			case STATE.UNIT_EVOLUTION:
			case STATE.UNIT_LIMIT_BREAK:
			case STATE.UNIT_SKILL:
			case STATE.UNIT_SKILL_SP:
				// Reloads the unit shown in the edit panel and the list after the server has
				// changed them, then returns the updater to UnitControl with the same STATE.
				StartCoroutine( m_unitUI.GetComponent<RemodelUnitMng>().UpdateUnitData() );
				UnitListUpdate();
				SetState( UnitControl, ( uint )GetState() );
				break;
			default:
				break;
			}
		}
	}

	//☆メニュー選択関連

	/// <summary>
	/// メニュー選択
	/// </summary>
	/// <param name="type">選択されたメニューの種類</param>
	public void OpenMenu( RemodelMenuMng.MENU_TYPE type ) {
		// The gold bar is shown for every menu choice, but the skill modes hide it again further
		// down. UNIT_EQUIP and UNIT_LIST match no case here, so for those the state and panels
		// stay as they are.
		DisplayCurrentGold( true );
		switch( type ) {
		case RemodelMenuMng.MENU_TYPE.UNIT_TRAINING:
			SetState( UnitControl, ( uint )STATE.UNIT_TRAINING );
			SetUI();
			break;

		case RemodelMenuMng.MENU_TYPE.UNIT_EVOLUTION:
			SetState( UnitControl, ( uint )STATE.UNIT_EVOLUTION );
			SetUI();
			break;

		case RemodelMenuMng.MENU_TYPE.UNIT_LIMIT_BREAK:
			SetState( UnitControl, ( uint )STATE.UNIT_LIMIT_BREAK );
			SetUI();
			break;

		case RemodelMenuMng.MENU_TYPE.UNIT_SKILL:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL );
			SetUI();
			//ゴールド表示類更新
			DisplayCurrentGold( false );
			break;

		case RemodelMenuMng.MENU_TYPE.UNIT_SKILL_SP:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL_SP );
			SetUI();
			//ゴールド表示類更新
			DisplayCurrentGold( false );
			break;
		}
	}

	//ユニット・GAGE・機体一覧の選択
	public void OpenUnitList() {
		//ステート設定
		switch( ( STATE ) GetState() ) {
		case STATE.UNIT_TRAINING:
			SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_TRAINING );
			break;

		case STATE.UNIT_EVOLUTION:
			SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_EVOLUTION );
			break;

		case STATE.UNIT_LIMIT_BREAK:
			SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_LIMIT_BREAK );
			break;

		case STATE.UNIT_SKILL:
			SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_SKILL );
			break;

		case STATE.UNIT_SKILL_SP:
			SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_SKILL_SP );
			break;
		}

		SetUI();
	}

	//ユニット一覧の選択(素材用)
	public void OpenUnitListMaterial() {
		// Only the special-skill mode has a materials list reachable from this method.
		switch( ( STATE ) GetState() ) {
			//装備拡張表装備
			case STATE.UNIT_SKILL_SP:
				SetState( UnitSelect, ( uint )STATE.UNIT_SELECT_SKILL_SP_MATERIAL );
				break;
		}

		SetUI();
	}

	//UI表示のキャンセル処理
	public void ClickReturnBtn() {
		switch( ( STATE ) GetState() ) {
		case STATE.MENU_SELECT:
			//連打防止
			if( !SceneManager.IsCreateInstance() ) return;

			//ホーム画面へ遷移
			AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);
			SceneManager.SetScene( SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING );
			break;

		case STATE.UNIT_TRAINING:
		case STATE.UNIT_EVOLUTION:
		case STATE.UNIT_LIMIT_BREAK:
		case STATE.UNIT_SKILL:
		case STATE.UNIT_SKILL_SP:
			SetState( MenuSelect, ( uint )STATE.MENU_SELECT );
			SetUI();
			// Init runs after SetUI, so the edit panel is reset even though SetUI has just hidden
			// it.
			m_unitUI.GetComponent<RemodelUnitMng>().Init();
			break;

		//訓練
		case STATE.UNIT_SELECT_TRAINING:
			// The list-select states return to their parent mode by toggling panels directly
			// instead of calling SetUI, which would Init and reopen the edit panel and lose the
			// current unit. Each materials state returns to the same mode as its main list state.
			SetState( UnitControl, ( uint )STATE.UNIT_TRAINING );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//訓練素材
		case STATE.UNIT_SELECT_TRAINING_MATERIALS:
			SetState( UnitControl, ( uint )STATE.UNIT_TRAINING );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//進化
		case STATE.UNIT_SELECT_EVOLUTION:
			SetState( UnitControl, ( uint )STATE.UNIT_EVOLUTION );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//限界突破
		case STATE.UNIT_SELECT_LIMIT_BREAK:
			SetState( UnitControl, ( uint )STATE.UNIT_LIMIT_BREAK );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//限界突破機体選択
		case STATE.UNIT_SELECT_LIMITBREAK_MATERIALS:
			SetState( UnitControl, ( uint )STATE.UNIT_LIMIT_BREAK );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//スキルレベルアップ
		case STATE.UNIT_SELECT_SKILL:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//装備拡張
		case STATE.UNIT_SELECT_SKILL_SP:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL_SP );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;

		//装備拡張機体選択
		case STATE.UNIT_SELECT_SKILL_SP_MATERIAL:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL_SP );
			m_unitUI.SetActive( true );
			m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
			m_unitListUI.SetActive( false );
			break;
		}
	}

	public void SelectMaterialUnit() {
		// A state change happens only from the special-skill materials list, but the panel switch
		// and the material handoff below run whatever the current state is.
		switch( ( STATE ) GetState() ) {
		case STATE.UNIT_SELECT_SKILL_SP_MATERIAL:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL_SP );
			break;
		}

		m_unitUI.SetActive( true );
		m_unitUI.GetComponent<RemodelUnitMng>().SelectMaterialUnit();
		m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
		m_unitListUI.SetActive( false );
	}

	//選択中の素材ユニット一覧を取得する
	public List<GlobalData.UnitData> GetMaterialUnitList() {
		// The selection lives in a static on UnitIconGroupManager, so it is shared with the list
		// UI rather than owned by this screen.
		return UnitIconGroupManager.SelectUnit;
	}

	//☆ＵＩ設定

	//現在のモードによって背景とＵＩを切り替える
	private void SetUI() {
		RemodelMain.STATE state = ( RemodelMain.STATE ) GetState();

		//メニュー選択
		bool menu_select = ( state == RemodelMain.STATE.MENU_SELECT );
		// For NONE, INIT and LOAD_WAIT none of the three flags is true, so all three panels are
		// hidden.
		m_menuUI.SetActive( menu_select );

		//ユニット編集
		bool unit_edit = ( state == RemodelMain.STATE.UNIT_TRAINING ||
							state == RemodelMain.STATE.UNIT_EVOLUTION ||
							state == RemodelMain.STATE.UNIT_LIMIT_BREAK ||
							state == RemodelMain.STATE.UNIT_SKILL ||
							state == RemodelMain.STATE.UNIT_SKILL_SP );
		m_unitUI.SetActive( unit_edit );

		//ユニット選択リスト
		bool unit_list = ( state == RemodelMain.STATE.UNIT_SELECT_TRAINING ||
							state == RemodelMain.STATE.UNIT_SELECT_TRAINING_MATERIALS ||
							state == RemodelMain.STATE.UNIT_SELECT_LIMITBREAK_MATERIALS ||

							state == RemodelMain.STATE.UNIT_SELECT_EVOLUTION ||

							state == RemodelMain.STATE.UNIT_SELECT_LIMIT_BREAK ||

							state == RemodelMain.STATE.UNIT_SELECT_SKILL ||

							state == RemodelMain.STATE.UNIT_SELECT_SKILL_SP ||
							state == RemodelMain.STATE.UNIT_SELECT_SKILL_SP_MATERIAL );
		m_unitListUI.SetActive( unit_list );

		//ＵＩリフレッシュ
		if( menu_select == true ) {
			m_menuUI.GetComponent<RemodelMenuMng>().OpenMenuUI();
		}
		if( unit_edit == true ) {
			// Opening the edit panel always resets it first, so any unit that was shown before is
			// cleared.
			m_unitUI.GetComponent<RemodelUnitMng>().Init();
			m_unitUI.GetComponent<RemodelUnitMng>().OpenUnitUI();
		}
		if( unit_list == true ) {
			m_unitListUI.GetComponent<RemodelUnitListMng>().OpenUnitListUI( state );
		}
	}

	public void SelectUnit( ulong pcard_id ) {
		//ステート設定
		switch( ( STATE ) GetState() ) {
		case STATE.UNIT_SELECT_TRAINING:
			SetState( UnitControl, ( uint )STATE.UNIT_TRAINING );
			break;

		case STATE.UNIT_SELECT_EVOLUTION:
			SetState( UnitControl, ( uint )STATE.UNIT_EVOLUTION );
			break;

		case STATE.UNIT_SELECT_LIMIT_BREAK:
			SetState( UnitControl, ( uint )STATE.UNIT_LIMIT_BREAK );
			break;

		case STATE.UNIT_SELECT_SKILL:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL );
			break;

		case STATE.UNIT_SELECT_SKILL_SP:
			SetState( UnitControl, ( uint )STATE.UNIT_SKILL_SP );
			break;
		}

		// The displayed character is cleared before the panel is shown, and the coroutine then
		// loads pcard_id into it.
		m_unitUI.GetComponent<RemodelUnitMng>().CharaClear();
		m_unitUI.SetActive( true );
		m_unitListUI.GetComponent<RemodelUnitListMng>().CloseListUI();
		m_unitListUI.SetActive( false );

		StartCoroutine( m_unitUI.GetComponent<RemodelUnitMng>().SelectUnit( pcard_id ) );
	}

	public void SelectEquipItem( ulong uni_item_id ) {
	}

	public void SelectDrillingItem( ulong uni_item_id ) {
	}

	//サーバー通信

	//ユニット訓練
	public void Training( ulong pcard_id, ushort[] item_id, ushort[] item_num ) {
		StartCoroutine( m_remodelData.Training( pcard_id, item_id, item_num ) );
		LoadWaitDlgManager.LoadStart();
		// Keeps the STATE number but swaps the updater to ServerWait, which polls until
		// IsDataLoding is false. LoadStart opens the wait dialog that ServerWait later closes.
		SetState( ServerWait, GetState() );
	}

	//ユニット進化
	public void Evolution( ulong pcard_id, uint money, GameObject obj, RemodelEvolutionMng evo ) {
		StartCoroutine( m_remodelData.Evolution( pcard_id, money, obj, evo ) );
		LoadWaitDlgManager.LoadStart();
		SetState( ServerWait, GetState() );
	}

	//ユニット限界突破
	public void LimitBreak( ulong pcard_id, uint itemnum1, uint itemnum2, uint money, ushort itemid1, ushort itemid2, GlobalData.ItemData r1, GlobalData.ItemData r2, GameObject obj, RemodelLimitBreakMng limit ) {
		StartCoroutine( m_remodelData.LimitBreak( pcard_id, itemnum1, itemnum2, money, itemid1, itemid2, r1, r2, obj, limit ) );
		LoadWaitDlgManager.LoadStart();
		SetState( ServerWait, GetState() );
	}

	//スキルレベルアップ
	public void SkillLvUp( ulong pcard_id ) {
		StartCoroutine( m_remodelData.SkillLvUp( pcard_id ) );
		LoadWaitDlgManager.LoadStart();
		SetState( ServerWait, GetState() );
	}

	//装備拡張実行
	public void SkillSPLvUp( ulong pcard_id ) {
		// Uses the first selected material unit, so at least one unit must be selected in the list
		// before this is called.
		ulong material_upcard_id = GetMaterialUnitList()[0].pcard_id;
		StartCoroutine( m_remodelData.SkillSPLvUp( pcard_id, material_upcard_id ) );
		LoadWaitDlgManager.LoadStart();
		SetState( ServerWait, GetState() );
	}

	public RemodelMain.STATE RemodelState() {
		return ( RemodelMain.STATE )GetState();
	}

	//現状リスターを更新する
	public void UnitListUpdate() {
		m_unitListUI.GetComponent<RemodelUnitListMng>().ListUpdate();
	}

	//現状の状態を取得する
	public RemodelMain.STATE GetRemodelState() {
		return ( RemodelMain.STATE )GetState();
	}

	//訓金不足ウインドウの表示切替
	public void DisplayShortnessItemDlg( bool on ) {
		m_shortnessItemDlg.SetActive( on );
	}

	//ゴールド表示類更新
	public void DisplayCurrentGold( bool on ) {
		//ゴールドバーの表示切り替え
		m_goldBackImage.gameObject.SetActive( on );

		//ゴールドの更新
		GlobalData.UserData user_data = GlobalData.GetUserData();
		// The gold amount is written into the Text found on the first child of the first child of
		// m_goldBackImage.
		m_goldBackImage.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>().text = GlobalData.GetUserGoldString( user_data.gold );

		//Status更新
		if( m_currentUIObj != null ) {
			// Refreshes the panel recorded by DisplayGoldBuyDlg so that it reflects the new gold;
			// only the training, evolution and limit-break modes have a refresh here.
			switch( GetState() ) {
			case ( uint )RemodelMain.STATE.UNIT_TRAINING:
				m_currentUIObj.GetComponent<RemodelTrainingMng>().ExpItemUpdate();
				break;

			case ( uint )RemodelMain.STATE.UNIT_EVOLUTION:
				m_currentUIObj.GetComponent<RemodelEvolutionMng>().SetData();
				break;

			case ( uint )RemodelMain.STATE.UNIT_LIMIT_BREAK:
				m_currentUIObj.GetComponent<RemodelLimitBreakMng>().SetData();
				break;
			}

			m_currentUIObj = null;
		}
	}

	//ゴールド購入ダイアログを表示する
	public void DisplayGoldBuyDlg( uint shortness, GameObject obj ) {
		//データＵＩ
		GlobalData.UserData user_data = GlobalData.GetUserData();

		//購入するアイテムの数を計算
		uint get_gold = shortness / GlobalData.ShopGoldBuyValues.gold;
		if( ( shortness % GlobalData.ShopGoldBuyValues.gold ) > 0 ) {
			get_gold++;
		}

		//必要金額を計算
		m_useCoinNum = get_gold * GlobalData.ShopGoldBuyValues.price;
		m_getGoldNum = get_gold * GlobalData.ShopGoldBuyValues.gold;

		//テキスト更新
		m_goldBuyText.text = "萌えコイン<color=#e4007f>" + m_useCoinNum + "個</color>を使用してゴールドを<color=#e4007f>" + m_getGoldNum + "</color>購入しますか？";
		uint coin_total = ( user_data.money + user_data.money_bonus );
		// The subtraction is done in uint and then cast to int, so a cost larger than the free
		// coins gives a negative number. For example, 5 free coins and a cost of 30 gives -25,
		// which is the amount that must come from paid coins.
		int bonus_coin = ( int )( user_data.money_bonus - m_useCoinNum );
		m_goaldBuyPrevCoinText.text = "" + user_data.money;
		m_goaldBuyNextCoinText.text = bonus_coin >= 0 ?
			"" + user_data.money : "" + ( user_data.money + bonus_coin );
		m_goaldBuyPrevFreeCoinText.text = "" + user_data.money_bonus;
		m_goaldBuyNextFreeCoinText.text = bonus_coin >= 0 ?
			( "" + ( bonus_coin ) ) : ( "" + ( 0 ) );
		m_goaldBuyPrevTotalCoinText.text = "" + ( coin_total );
		m_goaldBuyNextTotalCoinText.text = "" + ( coin_total - m_useCoinNum );

		//消費が反映されるものを色付け
		if( bonus_coin >= 0 ) {
			m_goaldBuyNextCoinText.color = Color.black;
		} else {
			m_goaldBuyNextCoinText.color = Color.yellow;
		}
		if( user_data.money_bonus > 0 ) {
			m_goaldBuyNextFreeCoinText.color = Color.yellow;
		} else {
			m_goaldBuyNextFreeCoinText.color = Color.black;
		}

		//ダイアログオープン
		m_goldBuyDlg.SetActive( true );

		//ゴールド表示類の更新用のオブジェクトを記入
		m_currentUIObj = obj;
	}

	public void GoldBuy() {
		GlobalData.UserData user_data = GlobalData.GetUserData();

		//コインは足りているか
		if( ( user_data.money_bonus + user_data.money ) < m_useCoinNum ) {
			m_shortnessCoinDlg.SetActive( true );
			return;
		}

		//ここに来た時はアイテム個数は足りている
		//萌えコイン減算して
		GlobalData.UpdateUserGold( user_data.gold + m_getGoldNum );
		// Removes one coin per iteration, taking from money_bonus while it reads above zero and
		// from money otherwise.
		for( uint i = 0 ; i < m_useCoinNum ; i++ ) {
			if( user_data.money_bonus > 0 ) {
				GlobalData.UpdateUserMoneyBonus( user_data.money_bonus - 1 );
			} else {
				GlobalData.UpdateUserMoney( user_data.money - 1 );
			}
		}

		//購入（DB更新）ゴールド
		StartCoroutine( m_remodelData.SendBuyGold( m_goldBuyDlg ) );
	}

	//☆押下

	//ゴールドに触れた際のイベント
	public void ClickGold() {
		//通信中なので無視
		if( ServerData.ServerAccess ) return;

		//購入画面へ遷移
		//連打防止
		if( !SceneManager.IsCreateInstance() ) return;

		//ショップ画面へ遷移
		AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SHOP);
		SceneManager.SetScene( SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING );
	}

	//演出再生
	public void StartAnime() {
		//アニメーション用のオブジェクトを表示
		m_animationObj.SetActive( true );
		//アニメーション再生
		m_spineState1.SetAnimation( 0, SPAIN_ANIME_NAME1, false );
	}

	//ループモーションに変更する
	private void ChangeAnime( Spine.TrackEntry trackIndex ) {
		// Registered on the Complete event in Init, so it runs whenever an entry on the skeleton's
		// animation state completes.
		m_spineState1.SetAnimation( 0, SPAIN_ANIME_NAME2, true );
	}

	//演出終了
	public void EndAnime() {
		//アニメーション用のオブジェクトを非表示
		m_animationObj.SetActive( false );
	}
}
