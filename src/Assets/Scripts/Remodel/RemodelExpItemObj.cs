/*
 * Manages one experience item row. It holds the item data, tracks how many of that item the player
 * picks with the plus, minus and max buttons, and reports the experience those picks give. Each
 * button press first asks m_unitTrainingMng whether slot m_myNo may be clicked, then calls
 * ExpItemUpdate so the training manager refreshes its totals.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemodelExpItemObj :MonoBehaviour
{
	private const int ITEM_MAX       = 999;
	/// <summary>
	/// Owned counts above this are displayed as this value.
	/// </summary>
	private const int DISPLAY_ITEM_MAX = 99999999;

	public Image m_itemImg;
	public RemodelTrainingMng m_unitTrainingMng;	// ユニットトレーニング
	public GlobalData.ItemData m_itemData;                  // 素材アイテムのデータ
	public DisplayNumbers2D m_stockNumparent;   // 素材アイテムの所持数表示
	public DisplayNumbers2D m_useNumDisplay;	// 素材アイテムの選択個数表示
	public byte m_myNo;			// 配置されている位置

	public Button m_addBtn;
	public Button m_minBtn;
	public Button m_maxBtn;

	public RemodelUnitMng m_unitMng;

	private ushort m_useNum;

	/**
	 * 初期化
	 */
	public void Init()
	{
		m_itemData			= null;

		m_addBtn.interactable = false;
		m_minBtn.interactable = false;
		m_maxBtn.interactable = false;

		m_useNum = 0;
		m_stockNumparent.EnterNumbers( 0, false );
		
		m_useNumDisplay.EnterNumbers( 0, false );
	}

	/// データセット
	public void SetData( GlobalData.ItemData data )
	{

		Init();

		m_itemData = data;
		if ( m_itemData != null )
		{
			if ( m_itemData.num > DISPLAY_ITEM_MAX )
			{
				m_stockNumparent.EnterNumbers( DISPLAY_ITEM_MAX, false );
			}
			else
			{
				m_stockNumparent.EnterNumbers( m_itemData.num, false );
			}

			// SetData leaves all three buttons disabled; SetAddInteractable and SetMinBtnEnable
			// enable them later.
			m_addBtn.interactable = false;
			m_minBtn.interactable = false;
			m_maxBtn.interactable = false;

		}
	}

	// マイナスボタン押す
	public void ClickMinBtn()
	{
		if ( m_unitMng.m_selectUnit == null )
		{
			return;
		}
		if ( m_useNum > 0 && m_unitTrainingMng.IsClickExpItemBtn( m_myNo ) )
		{
			m_useNum--;
			
			m_unitTrainingMng.ExpItemUpdate();
			m_minBtn.interactable = ( m_useNum > 0 );

			SetSelectCount();
		}
	}

	// プラスボタン押す
	public void ClickAddBtn()
	{
		if ( m_unitMng.m_selectUnit == null )
		{
			return;
		}

		// The pick count must stay below both ITEM_MAX and the owned count.
		if ( m_itemData != null && m_useNum < ITEM_MAX && m_unitTrainingMng.IsClickExpItemBtn( m_myNo ) && m_useNum < m_itemData.num )
		{
			m_useNum++;
			
			m_unitTrainingMng.ExpItemUpdate();
			m_minBtn.interactable = true;

			SetSelectCount();
		}
	}

	// プラスマックスボタン押す
	public void ClickMaxBtn()
	{
		if ( m_unitMng.m_selectUnit == null )
		{
			return;
		}
		if ( m_useNum < ITEM_MAX && m_itemData != null )
		{
			// Increments one at a time and stops at ITEM_MAX, at the owned count, when the slot is
			// refused, or when ExpItemUpdate returns false. For example, 5 owned and 0 picked
			// reaches 5 if every update succeeds.
			while ( m_useNum < ITEM_MAX && m_unitTrainingMng.IsClickExpItemBtn( m_myNo ) && m_useNum < m_itemData.num )
			{
				m_useNum++;
				if ( m_unitTrainingMng.ExpItemUpdate() == false ) {
					break;
				}
			}
			m_minBtn.interactable = true;

			SetSelectCount();
		}
	}

	/// プラスボタンを制御します
	public void SetAddInteractable(bool flg)
	{
		if ( m_unitTrainingMng.IsClickExpItemBtn( m_myNo ) == false ) {
			return;
		}
		m_addBtn.interactable = flg;
		m_maxBtn.interactable = flg;	// 押下できないのマックスボタンも一緒に制御する
		if ( flg && m_itemData != null )
		{
			// Even when enabled, plus and max stay off once the pick count reaches the owned count
			// or ITEM_MAX.
			m_addBtn.interactable = ( m_itemData.num > m_useNum && m_useNum < ITEM_MAX ) ? true : false;
			m_maxBtn.interactable = ( m_itemData.num > m_useNum && m_useNum < ITEM_MAX ) ? true : false;
		}
	}

	public void SetMinBtnEnable() {
		m_minBtn.interactable = ( m_useNum > 0 );
	}

	/// 素材数表示
	private void SetSelectCount()
	{
		m_useNumDisplay.EnterNumbers( m_useNum, false );
	}

	public uint GetExp( out ushort id, out ushort amount )
	{
		// Without item data, both the id and the amount are reported as 0.
		if ( m_itemData == null ) {
			id = 0;
			amount = 0;
		} else {
			id = m_itemData.item_id;
			amount = m_useNum;
		}
		return GetExp();
	}

	public uint GetExp()
	{
		uint exp = 0;
		if ( m_itemData != null )
		{
			// Experience is the item value times the pick count, for example a value of 100 with 3
			// picked gives 300.
			exp = m_itemData.value * m_useNum;
		}

		return exp;
	}

	/// 素材数取得
	public ushort GetItemNum()
	{
		return m_useNum;
	}


}
