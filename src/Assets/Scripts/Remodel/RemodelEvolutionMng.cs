/*
 * Drives the evolution tab of the remodel screen. Init blanks every display. SetData checks
 * whether the unit selected in m_unitMng can evolve, then fills the rarity, stat, gold and
 * material displays and sets the m_goldOk and m_haveItem flags. ClickEvoBtn reads those flags to
 * open the confirmation dialog, the missing-item dialog or the gold purchase dialog. Evolution
 * copies the panel into the result dialog, hands the request to m_unitMng.m_remodelMain and
 * subtracts m_useMoney from the stored gold. UnitUpdate re-fetches the selected unit and reruns
 * SetData, while StartAnime plays a Spine intro that switches to a loop when it completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemodelEvolutionMng : MonoBehaviour {

	public RemodelMain m_main;
	public RemodelUnitMng m_unitMng;

	//--------------------------------------------------
	// 進化タブ
	//--------------------------------------------------
	public Image m_prevRarityImage;//進化前のレア度
	public Image m_nextRarityImage;//進化後のレア度

	/// <summary>
	/// Indexed by rarity minus one: a unit of rarity 3 shows element 2 as its current rarity and
	/// element 3 as the rarity it would evolve to.
	/// </summary>
	public Sprite[] m_raritySprite;//レア度表示のスプライト
	
	public Button m_evolutionBtn;//進化ボタン
	
	// 素材.
	public GameObject m_materialItemParent;	// 素材アイコンの親オブジェクト
	
	/// <summary>
	/// Also used as a fallback whenever GlobalData returns no icon sprite for a material item.
	/// </summary>
	public Sprite m_materialNonSelSprite;	// 素材の所持数が足りてないときの空表示

	public Text m_durableValueText;		// 再生HPの値テキスト
	/// <summary>
	/// Despite the plus label, SetData writes the full stat of the evolved unit into these texts,
	/// not the difference from the current one.
	/// </summary>
	public Text m_durableValuePlusText;	// 再生HPの+の値テキスト

	public Text m_deffenceValueText;		// 防御力の値テキスト
	public Text m_deffenceValuePlusText;	// 防御力の+の値テキスト

	public Text m_criticalValueText;		// 会心の値テキスト
	public Text m_criticalValuePlusText;	// 会心の+値テキスト

	public Text m_attackValueText;		// 攻撃力の値テキスト
	public Text m_attackValuePlusText;	// 攻撃力の+の値テキスト

	public Text m_luckValueText;		// 運の値テキスト
	public Text m_luckValuePlusText;	// 運の+の値テキスト

	public Text m_speedValueText;		// スピードの値テキスト
	public Text m_speedValuePlusText;	// スピードの+の値テキスト

	// 確認ダイアログ.
	public GameObject m_confirmationDlg;			// 確認ダイアログ

	/// <summary>
	/// Each child row holds the item icon as child 0, the owned count text as child 1 and the count
	/// left after evolving as child 2.
	/// </summary>
	public GameObject m_blueBackParent;				// 数字の背景の親オブジェクト

	public Text m_cautionText;           //注意文

	public Text m_beforeGoldDlgText; //消費前テキスト
	public Text m_afterGoldDlgText; //消費後テキスト

	// 結果ダイアログ.
	public GameObject m_resultDlg;					// 結果ダイアログ
	public Image m_resultTitle;// 出現タイトル画像
	public Sprite m_resultTitleNormal;	// 通常進化
	public Sprite m_resultTitleHyper;	// 超進化
	public Image m_resultRare;			// 出現レアリティ画像
	public UnitIcon m_resultUnitIcon;	// ユニットアイコン

	public Text m_durableValueTextResult;		// 再生HPの値テキスト
	public Text m_durableValuePlusTextResult;	// 再生HPの+の値テキスト
	public Text m_deffenceValueTextResult;		// 防御力の値テキスト
	public Text m_deffenceValuePlusTextResult;	// 防御力の+の値テキスト
	public Text m_criticalValueTextResult;		// 会心の値テキスト
	public Text m_criticalValuePlusTextResult;	// 会心の+値テキスト
	public Text m_attackValueTextResult;		// 攻撃力の値テキスト
	public Text m_attackValuePlusTextResult;	// 攻撃力の+の値テキスト
	public Text m_luckValueTextResult;		// 運の値テキスト
	public Text m_luckValuePlusTextResult;	// 運の+の値テキスト
	public Text m_speedValueTextResult;		// スピードの値テキスト
	public Text m_speedValuePlusTextResult;	// スピードの+の値テキスト

	public GameObject m_animationObj; //メインのアニメーションオブジェクト
	public Spine.Unity.SkeletonGraphic m_spineAnim1;	// Spineアニメ
	/// <summary>
	/// Fetched from m_spineAnim1 on the first StartAnime call and reused afterwards.
	/// </summary>
	private Spine.AnimationState		m_spineState1;
	/// <summary>
	/// The intro animation plays once, then ChangeAnime switches track 0 to the looping one.
	/// </summary>
	private const string				SPAIN_ANIME_NAME1 = "in";	// アニメーション名
	private const string				SPAIN_ANIME_NAME2 = "roop";	// アニメーション名

	// スキル習得ダイアログ
	public GameObject m_skillReleaseDlg;
	public Text m_skillNameText;			// スキルの名前
	public Text m_skillInfoText;			// スキルの情報説明
	public Image m_skillCover;				// 隠れてるほう

	/// <summary>
	/// Shows the gold cost of the evolution, tinted with goldNGCol when the player has too little
	/// gold.
	/// </summary>
	public DisplayNumbers2D displayNumbers2D;

	//--------------------------------------------------
	uint[] useMoneyArray = new uint[]{800,4000,20000,100000,100000};//使用するゴールド枚数

	/// <summary>
	/// Gold cost copied from the evolution table by SetData; ClickEvoBtn and Evolution both read
	/// it.
	/// </summary>
	uint m_useMoney;
	/// <summary>
	/// Computed by SetData and consumed by ClickEvoBtn to decide which dialog to open.
	/// </summary>
	bool m_goldOk;

	bool m_haveItem;

	Color goldOKCol = new Color(1.0f ,1.0f ,1.0f ,1.0f);
	/// <summary>
	/// Magenta tint applied to the cost display when owned gold is below m_useMoney.
	/// </summary>
	Color goldNGCol = new Color(1.0f, 0.0f ,1.0f ,1.0f);
	//-----
	string cautionNormal = "必要なアイテム・ゴールドを消費してユニットを進化させます。";
	/// <summary>
	/// SetData picks this text when the evolved unit's rarity is 6, and cautionNormal otherwise.
	/// </summary>
	string cautionHyper = "必要なアイテム・ゴールドを消費してユニットを超進化させます。";
	//--------------------------------------------------

	void Start () {
	
	}
	
	void Update () {
	
	}

	/**
	 * 初期化
	 */
	public void Init()
	{
		// コントロールパネルのボタン状態を変更
		m_evolutionBtn.interactable = false;
		
		// Both flags start false and the button is disabled, so nothing can evolve until SetData
		// has judged a unit.
		m_goldOk = false;		// ゴールド足りてればtrueになる
		m_haveItem = false;			// 素材アイテムが足りてればtrueになる

		m_prevRarityImage.gameObject.SetActive(false);
		m_nextRarityImage.gameObject.SetActive(false);
		m_animationObj.SetActive(false);

		m_durableValueText.text		= 0.ToString();

		m_durableValuePlusText.text	= 0.ToString();

		m_deffenceValueText.text	= 0.ToString();

		m_deffenceValuePlusText.text = 0.ToString();
		
		m_criticalValueText.text	= 0.ToString();
		
		m_criticalValuePlusText.text = 0.ToString();
		
		m_attackValueText.text		= 0.ToString();
		
		m_attackValuePlusText.text	= 0.ToString();
		
		m_luckValueText.text		= 0.ToString();
		
		m_luckValuePlusText.text	= 0.ToString();

		m_speedValueText.text		= 0.ToString();

		m_speedValuePlusText.text	= 0.ToString();

		displayNumbers2D.EnterNumbers( 0, false );
		displayNumbers2D.ChangeColor( goldOKCol );
		
		m_beforeGoldDlgText.text = 0.ToString();

		m_afterGoldDlgText.text = 0.ToString();

		// Resets every material slot to the empty sprite; in each slot child 1 is the
		// required-count display and child 2 the owned-count display.
		for( int i = 0 ; i < m_materialItemParent.transform.childCount ; i++ )
		{
			m_materialItemParent.GetChild( i ).SetActive( true );
			m_materialItemParent.GetChild( i ).GetComponent<Image>().sprite = m_materialNonSelSprite;

			m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( Color.white );
			m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( 0, false );
			m_materialItemParent.GetChild(i).GetChild( 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
		}

		// 所持金表示.
		m_main.DisplayCurrentGold( true );
	}
	
	/**
	 * ユニット選択時に呼ぶ（進化可能判定もしてる）
	 */
	public void SetData()
	{
		// 進化ボタン消しておく
		m_evolutionBtn.interactable = false;

		// A table entry whose evo_id is 0 means the unit has no further evolution.
		GlobalData.UnitEvolutionTable unitEvoTable = GlobalData.GetUnitEvoTable( m_unitMng.m_selectUnit.evo_id );
		m_prevRarityImage.gameObject.SetActive(false);
		m_nextRarityImage.gameObject.SetActive(false);

		// 進化できるか判定
		bool evo      = ( unitEvoTable.evo_id != 0 );
		// Units below rarity 5 always pass; a rarity 5 unit passes only if GlobalData allows its
		// hyper evolution. For example, a rarity 3 unit passes regardless, while a rarity 5 unit
		// depends on IsUnitEnableHyperEvo.
		bool hyperEvo = ( m_unitMng.m_selectUnit.rare != 5 ) || ( GlobalData.IsUnitEnableHyperEvo( m_unitMng.m_selectUnit ) );
		
		if ( evo && hyperEvo ) {
			
			// 素材アイテムの情報を設定する
			m_haveItem = true; //素材が所持されてるか

			// Slots with id 0 are skipped. The first item that is missing, has id 0 in its data or
			// is owned in fewer than the required number clears m_haveItem and ends the check.
			if ( unitEvoTable.item_id != null )
			{
				for ( int i = 0 ; i < unitEvoTable.item_id.Length ; i++ )
				{
					if ( unitEvoTable.item_id[i] != 0 )
					{
						GlobalData.ItemData itemData = GlobalData.GetItemData( unitEvoTable.item_id[ i ] );
						if ( ( itemData == null ) || ( itemData.item_id == 0 ) || ( itemData.num < unitEvoTable.item_num[i] ) ) // 個数の所持分チェック
						{
							m_haveItem = false;
							break;
						}
					}
				}
			}

			m_useMoney = unitEvoTable.gold;
			uint noDispMoney = GlobalData.GetUserData().gold;;
			// For example, 5000 gold owned against a 4000 cost sets the flag true, while 3000
			// owned sets it false.
			m_goldOk = noDispMoney >= m_useMoney ? true : false;;

			// The cost is tinted when gold is short, but the evolution button is still enabled
			// below, so ClickEvoBtn can offer the gold purchase or missing-item dialog.
			displayNumbers2D.EnterNumbers( m_useMoney, false );
			displayNumbers2D.ChangeColor( m_goldOk ? goldOKCol : goldNGCol );
			
			m_beforeGoldDlgText.text = GlobalData.GetUserGoldString(noDispMoney);
			m_afterGoldDlgText.text = GlobalData.GetUserGoldString(noDispMoney - m_useMoney);
			
			// 進化可能時のセットアップ
			m_evolutionBtn.interactable = true;
			
			// レア度表示
			m_prevRarityImage.gameObject.SetActive(true);
			m_prevRarityImage.sprite = m_raritySprite[m_unitMng.m_selectUnit.rare - 1]; // 前進化のspriteは今のレアリティ - 1

			m_nextRarityImage.gameObject.SetActive(true);
			// The next rarity uses the unshifted index, so the sprite array needs an entry one
			// past the unit's current rarity.
			m_nextRarityImage.sprite = m_raritySprite[m_unitMng.m_selectUnit.rare];

			// Slot i is shown only when the table lists an item at index i. Its required count
			// turns red when the item is unknown or owned in fewer than that count, and the owned
			// count shows 0 for an unknown item.
			for( int i = 0 ; i < m_materialItemParent.transform.childCount ; i++ )
			{
				// 素材設定
				m_materialItemParent.GetChild( i ).SetActive( unitEvoTable.item_id != null && unitEvoTable.item_id.Length > i );
				if( m_materialItemParent.GetChild( i ).activeSelf )
				{
					// Icons that GlobalData cannot provide fall back to the empty-slot sprite.
					m_materialItemParent.GetChild( i ).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite( unitEvoTable.item_id[i], true );
					if( m_materialItemParent.GetChild( i ).GetComponent<Image>().sprite == null )
					{
						m_materialItemParent.GetChild( i ).GetComponent<Image>().sprite = m_materialNonSelSprite;
					}

					m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( unitEvoTable.item_num[i], false );

					GlobalData.ItemData item = GlobalData.GetItemData( unitEvoTable.item_id[i] );
					if( (item != null) && ( unitEvoTable.item_num[i] <= item.num ) ) 
					{
						m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( Color.white );
					}
					else
					{
						m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( Color.red );
					}

					m_materialItemParent.GetChild(i).GetChild( 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers( item != null ? item.num : 0, false );
				}
			}

			// Panel側の表示
			ushort lv = GlobalData.GetUnitLv( m_unitMng.m_selectUnit.exp );
			// The current unit and the evolved form prepared by the unit manager are both
			// evaluated at the current unit's level lv, so each pair of texts compares the same
			// level across the rarity change.
			GlobalData.UnitData prevUnitData = m_unitMng.m_selectUnit;
			GlobalData.UnitData nextUnitData = m_unitMng.m_selectUnitRare;
			// Rarity 6 marks a hyper evolution and switches the caution text.
			if( nextUnitData.rare == 6 )
			{
				m_cautionText.text = cautionHyper;
			}
			else
			{
				m_cautionText.text = cautionNormal;
			}
				
			// HP, defence, attack and luck take the level; critical and speed are computed from
			// the unit data alone.
			ushort dispUnitState = GlobalData.GetUnitHp( prevUnitData , lv, false );
			m_durableValueText.text				= dispUnitState.ToString();
			m_durableValuePlusText.text = GlobalData.GetUnitHp( nextUnitData , lv, false ).ToString();

			dispUnitState = GlobalData.GetUnitDef( prevUnitData , lv, false );
			m_deffenceValueText.text			= dispUnitState.ToString();
			m_deffenceValuePlusText.text = GlobalData.GetUnitDef( nextUnitData , lv, false ).ToString();
				
			dispUnitState = GlobalData.GetUnitCritical( prevUnitData, false );
			m_criticalValueText.text			= dispUnitState.ToString();
			m_criticalValuePlusText.text = GlobalData.GetUnitCritical( nextUnitData, false ).ToString();
				
			dispUnitState = GlobalData.GetUnitAtk( prevUnitData , lv, false );
			m_attackValueText.text				= dispUnitState.ToString();
			m_attackValuePlusText.text = GlobalData.GetUnitAtk( nextUnitData , lv, false ).ToString();
				
			dispUnitState = GlobalData.GetUnitLuck( prevUnitData , lv, false );
			m_luckValueText.text				= dispUnitState.ToString();
			m_luckValuePlusText.text = GlobalData.GetUnitLuck( nextUnitData , lv, false ).ToString();
				
			dispUnitState = GlobalData.GetUnitSpeed( prevUnitData, false );
			m_speedValueText.text				= dispUnitState.ToString();
			m_speedValuePlusText.text = GlobalData.GetUnitSpeed( nextUnitData, false ).ToString();

			// Fills the confirmation dialog rows: child 1 gets the owned count and child 2 the
			// owned count minus the required count, for example 10 owned and 3 required shows 10
			// and 7.
			for( int i = 0 ; i < m_blueBackParent.transform.childCount ; i++ )
			{
				// 素材設定
				m_blueBackParent.GetChild( i ).SetActive( unitEvoTable.item_id != null && unitEvoTable.item_id.Length > i );
				if ( m_blueBackParent.GetChild( i ).activeSelf )
				{
					m_blueBackParent.GetChild( i ).GetChild( 0 ).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite( unitEvoTable.item_id[i], true );
					if( m_blueBackParent.GetChild( i ).GetChild( 0 ).GetComponent<Image>().sprite == null )
					{
						m_blueBackParent.GetChild( i ).GetChild( 0 ).GetComponent<Image>().sprite = m_materialNonSelSprite;
					}

					GlobalData.ItemData item = GlobalData.GetItemData( unitEvoTable.item_id[i] );
					if ( item != null )
					{
						m_blueBackParent.GetChild( i ).GetChild( 1 ).GetComponent<Text>().text = item.num.ToString();
						m_blueBackParent.GetChild( i ).GetChild( 2 ).GetComponent<Text>().text = ( item.num - unitEvoTable.item_num[i] ).ToString();
					}
					else
					{
						m_blueBackParent.GetChild( i ).GetChild( 1 ).GetComponent<Text>().text = 0.ToString();
						m_blueBackParent.GetChild( i ).GetChild( 2 ).GetComponent<Text>().text = 0.ToString();
					}
				}
				
			}
		}
		// 進化できない時
		else
		{
			// When the unit cannot evolve, only the current rarity and current stats are shown,
			// and the plus texts, gold and material slots are zeroed. The button stays disabled
			// from the start of SetData.
			m_prevRarityImage.gameObject.SetActive(true);
			m_prevRarityImage.sprite = m_raritySprite[m_unitMng.m_selectUnit.rare - 1]; // 前進化のspriteは今のレアリティ - 1

			m_durableValuePlusText.text	 = 0.ToString();
					
			m_deffenceValuePlusText.text = 0.ToString();
					
			m_criticalValuePlusText.text = 0.ToString();
					
			m_attackValuePlusText.text	 = 0.ToString();
					
			m_luckValuePlusText.text	 = 0.ToString();
					
			m_speedValuePlusText.text	 = 0.ToString();
			// Panel側
			ushort lv = GlobalData.GetUnitLv( m_unitMng.m_selectUnit.exp );
			GlobalData.UnitData prevUnitData = m_unitMng.m_selectUnit;
			ushort dispUnitState = GlobalData.GetUnitHp( prevUnitData , lv, false );
			m_durableValueText.text = dispUnitState.ToString();

			dispUnitState = GlobalData.GetUnitDef( prevUnitData , lv, false );
			m_deffenceValueText.text = dispUnitState.ToString();

			dispUnitState = GlobalData.GetUnitCritical( prevUnitData, false );
			m_criticalValueText.text = dispUnitState.ToString();
				
			dispUnitState = GlobalData.GetUnitAtk( prevUnitData , lv, false );
			m_attackValueText.text = dispUnitState.ToString();
				
			dispUnitState = GlobalData.GetUnitLuck( prevUnitData , lv, false );
			m_luckValueText.text = dispUnitState.ToString();
				
			dispUnitState = GlobalData.GetUnitSpeed( prevUnitData, false );
			m_speedValueText.text = dispUnitState.ToString();

			displayNumbers2D.EnterNumbers( 0, false );
			displayNumbers2D.ChangeColor( goldOKCol );
			
			m_beforeGoldDlgText.text = 0.ToString();
			m_afterGoldDlgText.text = 0.ToString();
			
			for( int i = 0 ; i < m_materialItemParent.transform.childCount ; i++ )
			{
				m_materialItemParent.GetChild( i ).SetActive( true );
				m_materialItemParent.GetChild( i ).GetComponent<Image>().sprite = m_materialNonSelSprite;

				m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().ChangeColor( Color.white );
				m_materialItemParent.GetChild( i ).GetChild( 1 ).GetComponent<DisplayNumbers2D>().EnterNumbers( 0, false );

				m_materialItemParent.GetChild(i).GetChild( 2 ).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
			} // 素材アイテム初期化
		}
	}

	/**
	 * 進化ボタン押した時の処理
	 */
	public void ClickEvoBtn()
	{
		// A missing item takes priority over missing gold. Only when items suffice but gold does
		// not is the purchase dialog opened with the shortfall, for example 20000 cost and 15000
		// owned passes 5000.
		if ( m_goldOk == true && m_haveItem == true )
		{
			m_confirmationDlg.SetActive( true );
		}
		else if ( m_haveItem == false )
		{
			m_main.DisplayShortnessItemDlg( true );
		}
		else
		{
			// 所持ゴールド取得
			uint noDispMoney = GlobalData.GetUserData().gold;
			m_main.DisplayGoldBuyDlg( m_useMoney - noDispMoney, this.gameObject );
        }
	}

	public void Evolution()
	{
		// Runs before the request is handed on, so the result dialog captures the current rarity
		// and the stat texts SetData last wrote.
		this.ResulDlgUpdate();
		m_unitMng.m_remodelMain.Evolution( m_unitMng.m_selectUnit.pcard_id, m_useMoney , m_resultDlg , this );

		// Model的
		uint userGold = GlobalData.GetUserData().gold;
		// Deducts the cost from the stored gold here, then refreshes the gold display.
		GlobalData.UpdateUserGold( userGold - m_useMoney );
		
		// 所持金表示.
		m_main.DisplayCurrentGold( true );
	}


	/// <summary>
	/// Re-fetches the selected unit by pcard_id from GlobalData so that SetData judges its new
	/// rarity and evolution entry.
	/// </summary>
	public void UnitUpdate( GlobalData.UnitData preUnit , GlobalData.UnitData postUnit )
	{
		// 現在選択しているユニット
		GlobalData.UnitData unitData = GlobalData.GetUnitData( m_unitMng.m_selectUnit.pcard_id );
		m_unitMng.m_selectUnit = unitData;
		
		SetData();
	}

	public void ClickResultDlgClose()
	{
		GlobalData.UnitData unitData = m_unitMng.m_selectUnit;
		// Only a selected unit at rarity 5 can trigger the skill dialog, and only when its first
		// passive skill has a nonzero id.
		if ( unitData.rare == 5 )
		{
			Battle.Script.Skills.PassiveSkillData skillData = GlobalData.GetPassiveSkillData( unitData.passive_skill_id1 );
			if ( skillData.skill_id != 0 )
			{
				m_skillReleaseDlg.SetActive( true );
				m_skillNameText.text = skillData.skill_name;
				m_skillInfoText.text = skillData.skill_detail;
				m_skillCover.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Shows the animation object and plays the intro once on track 0.
	/// </summary>
	public void StartAnime()
	{
		m_animationObj.SetActive( true );
		if ( m_spineState1 == null )
		{
			m_spineState1 = m_spineAnim1.AnimationState;
		}

		// Removing the handler before adding it keeps repeated StartAnime calls from stacking
		// duplicate Complete handlers.
		m_spineState1.Complete -= new Spine.AnimationState.TrackEntryDelegate( ChangeAnime );
		m_spineState1.Complete += new Spine.AnimationState.TrackEntryDelegate( ChangeAnime );
		m_spineState1.SetAnimation( 0 , SPAIN_ANIME_NAME1 , false );
	}

	/// <summary>
	/// Runs on each Complete event of the state and puts the looping animation on track 0.
	/// </summary>
	private void ChangeAnime( Spine.TrackEntry trackIndex )
	{
		m_spineState1.SetAnimation( 0, SPAIN_ANIME_NAME2, true );
	}

	public void EndAnime()
	{
		// Only hides the object; the Complete handler stays subscribed.
		m_animationObj.SetActive( false );
	}

	private void ResulDlgUpdate()
	{
		// Index rare is the rarity one step above the current one, matching the next-rarity sprite
		// on the panel.
		m_resultRare.sprite = m_raritySprite[m_unitMng.m_selectUnit.rare];
		GlobalData.UnitData rareData = m_unitMng.m_selectUnitRare;
		m_resultUnitIcon.SetData( rareData , UnitIcon.INFO_TYPE.NORMAL , false , false , false );

		// A costume id of 0 leaves the icon with the costume set by SetData.
		if ( m_unitMng.m_evo_costume_id != 0 )
		{
			m_resultUnitIcon.SetCostume( m_unitMng.m_evo_costume_id );
		}

		if ( rareData.rare == 6 )
		{
			m_resultTitle.sprite = m_resultTitleHyper;
		}
		else
		{
			m_resultTitle.sprite = m_resultTitleNormal;
		}



		// The result values are copied from the panel texts, so they reflect whatever the last
		// SetData call displayed.
		m_durableValueTextResult.text				= m_durableValueText.text;
		m_durableValuePlusTextResult.text			= m_durableValuePlusText.text;
		m_deffenceValueTextResult.text				= m_deffenceValueText.text;
		m_deffenceValuePlusTextResult.text			= m_deffenceValuePlusText.text;
		m_criticalValueTextResult.text				= m_criticalValueText.text;
		m_criticalValuePlusTextResult.text			= m_criticalValuePlusText.text;
		m_attackValueTextResult.text				= m_attackValueText.text;
		m_attackValuePlusTextResult.text			= m_attackValuePlusText.text;
		m_luckValueTextResult.text					= m_luckValueText.text;
		m_luckValuePlusTextResult.text				= m_luckValuePlusText.text;
		m_speedValueTextResult.text					= m_speedValueText.text;
		m_speedValuePlusTextResult.text				= m_speedValuePlusText.text;

		StartCoroutine( GlobalData.LoadOnlyUnitIconSprite() );
	}
}
