/*
 * Drives a unit-list dialog that switches between a sort panel and a filter panel, holding one
 * sort key and an array of active filter keys. The caller opens it with OpenDlg, passing the
 * current sort, the filters and which panel to show. OpenDlg stores these and syncs the child
 * buttons. Button handlers then change the state through SetSort and SetFilter, and Reset returns
 * it to ID sort with no filters. Throughout, a null m_filterState means that no filter is active.
 */
using UnityEngine;

public class CollectionUnitListSortFirterDlg : MonoBehaviour
{
	// ソート要素
	static public readonly string[] SORT_STATE_STRING = new string[]{
			"ソート/なし",
			"ソート/入手順",
			"ソート/レベル",
			"ソート/耐久値",
			"ソート/攻撃力",
			"ソート/防御力",
			"ソート/命中力",
			"ソート/回避",
			"ソート/幸運",
			"ソート/速度",
			"ソート/防衛",
			"ソート/会心率",
			"ソート/会心ダメ",
			"ソート/行動速度",
			"ソート/レアリティ",
			"ソート/兵種",
			"ソート/限界突破",
			"ソート/ID",
	};

	public enum SORT_STATE
	{
		NONE = 0,					// なし
		NEW,						// 入手IDで並び替え
		LV, 						// レベル
		HP, 						// HP
		ATK,						// 攻撃力
		DEF,						// 防御力
		HIT,						// 命中力
		AVOID,						// 回避力
		LUCK,						// 幸運
		ATK_SPEED,					// 攻撃速度
		BLOCK,						// 盾
		CRITICAL_PER,				// クリティカル確率
		CRITICAL_DAMAGE,			// クリティカルダメージ
		ACT_SPEED,					// 行動速度
		RARITY,						// レアリティ
		WEAPON_KIND,				// 自兵種
		LIMIT_BREAK,				// 限界突破数
		ID,							// 図鑑のID
	};


	/// <summary>
	/// NONE (0) is written into m_filterState by SetFilter to mark entries for removal, so it
	/// cannot stand for a real filter.
	/// </summary>
	public enum FILTER_STATE
	{
		NONE = 0,
		SENTOKI,
		BAKUGEKIKI,
		SENSYA,
		TAIKUSENSYA,
		SENKAN,
		KUBO,
		KUTIKUKAN,
		SENSUIKAN,
		NORMAL,
		HINORMAL,
		RARE,
		SRARE,
		SSRARE,
		HYPER_EVO,
		LAND,
		SKY,
		OCEAN,
		ANOTHER_COUNTRY,
		JAPAN,
		GERMANY,
		ITALY,
		AMERICA,
		ENGLAND,
		SOVIET,
	}

	public enum COUNTRY_STATE
	{
		NONE = 0,
		JAPAN,
		AMERICA,
		GERMANY,
		ITALY,
		ENGLAND,
		SOVIET,
		CHINA,
		TYUTORIAL,
	}

	public GameObject m_sortParent;
	public GameObject m_filterParent;
	public GameObject m_filterWeaponParent;
	public GameObject m_filterRarerityParent;
	public GameObject m_filterTerrainParent;
	public GameObject m_filterCountryParent;
	public GameObject m_resetBtn;
	public GameObject m_changeBtn;

	public SORT_STATE		m_sortState;
	/// <summary>
	/// Null when no filter is active; SetFilter grows and shrinks this array one entry at a time.
	/// </summary>
	public FILTER_STATE[]	m_filterState;

	/// <summary>
	/// Anchored Y of the reset and change buttons in the sort layout and the filter layout.
	/// </summary>
	private const float SORT_BTN_POS_Y = -290.0f;
	private const float FILTER_BTN_POS_Y = -390.0f;

	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Shows only the requested panel and moves both buttons to that panel's row. It then stores
	/// the given state and marks each sort and filter button as selected or not, so the dialog
	/// opens showing the caller's current choices.
	/// </summary>
	public void OpenDlg(SORT_STATE sort, FILTER_STATE[] filter, bool isSort)
	{
		m_sortParent.SetActive(isSort);
		m_filterParent.SetActive(!isSort);
		Vector2 pos;
		if(isSort)
		{
			pos = m_resetBtn.GetComponent<RectTransform>().anchoredPosition;
			pos.y = SORT_BTN_POS_Y;
			m_resetBtn.GetComponent<RectTransform>().anchoredPosition = pos;
			pos = m_changeBtn.GetComponent<RectTransform>().anchoredPosition;
			pos.y = SORT_BTN_POS_Y;
			m_changeBtn.GetComponent<RectTransform>().anchoredPosition = pos;
		}
		else
		{
			pos = m_resetBtn.GetComponent<RectTransform>().anchoredPosition;
			pos.y = FILTER_BTN_POS_Y;
			m_resetBtn.GetComponent<RectTransform>().anchoredPosition = pos;
			pos = m_changeBtn.GetComponent<RectTransform>().anchoredPosition;
			pos.y = FILTER_BTN_POS_Y;
			m_changeBtn.GetComponent<RectTransform>().anchoredPosition = pos;
		}

		m_sortState = sort;
		// The array is kept by reference, so a later SetFilter removal writes NONE into the
		// caller's array before it replaces the field with a new array.
		m_filterState = filter;
		for(int i = 0; i < m_sortParent.transform.childCount; i++)
		{
			// Sort-panel children are null-checked because not every child carries a sort button.
			if(m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>() != null)
			{
				m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>().SetSelected(m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>().m_state == sort);
			}
		}

		for(int i = 0; i < m_filterWeaponParent.transform.childCount; i++)
		{
			// Unlike the sort panel, every child under the four filter groups is expected to have
			// a PictureBookUnitListFilterBtn.
			m_filterWeaponParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().CheckSelected(m_filterState);
		}
		
		for(int i = 0; i < m_filterRarerityParent.transform.childCount; i++)
		{
			m_filterRarerityParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().CheckSelected(m_filterState);
		}
		
		for(int i = 0; i < m_filterTerrainParent.transform.childCount; i++)
		{
			m_filterTerrainParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().CheckSelected(m_filterState);
		}
		
		for(int i = 0; i < m_filterCountryParent.transform.childCount; i++)
		{
			m_filterCountryParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().CheckSelected(m_filterState);
		}
	}

	/// <summary>
	/// Selecting a key makes it the only selected sort button. Deselecting sets the sort to NONE,
	/// and because of the "&amp;&amp; selected" test no button stays highlighted.
	/// </summary>
	public void SetSort(SORT_STATE sort, bool selected)
	{
		if(selected)
		{
			m_sortState = sort;
		}
		else
		{
			m_sortState = SORT_STATE.NONE;
		}
		for(int i = 0; i < m_sortParent.transform.childCount; i++)
		{
			if(m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>() != null)
			{
				m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>().SetSelected(m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>().m_state == sort && selected);
			}
		}
	}

	/// <summary>
	/// Adding copies the array into one that is one longer and appends the key, without checking
	/// for a key already present. For example, [SKY] plus JAPAN gives [SKY, JAPAN].
	/// </summary>
	public void SetFilter(FILTER_STATE filter, bool selected)
	{
		if(selected)
		{
			if(m_filterState == null)
			{
				m_filterState = new FILTER_STATE[1];
				m_filterState[0] = filter;
			}
			else
			{
				FILTER_STATE[] tmp = m_filterState;
				m_filterState = new FILTER_STATE[m_filterState.Length + 1];
				for(int i = 0; i < tmp.Length; i++)
				{
					m_filterState[i] = tmp[i];
				}
				m_filterState[m_filterState.Length - 1] = filter;
			}
		}
		else
		{
			// Removal marks each match as NONE, counts the survivors and compacts them into an
			// array one shorter than before. If nothing survives, the field becomes null. For
			// example, [SKY, RARE, JAPAN] minus RARE gives [SKY, NONE, JAPAN], then a count of 2,
			// then [SKY, JAPAN].
			if(m_filterState != null)
			{
				for(int i = 0; i < m_filterState.Length; i++)
				{
					if(m_filterState[i] == filter)
					{
						m_filterState[i] = FILTER_STATE.NONE;
					}
				}

				int num = 0;
				for(int i = 0; i < m_filterState.Length; i++)
				{
					if(m_filterState[i] != FILTER_STATE.NONE)
					{
						num++;
					}
				}

				if(num == 0)
				{
					m_filterState = null;
				}
				else
				{
					FILTER_STATE[] tmp = m_filterState;
					m_filterState = new FILTER_STATE[m_filterState.Length - 1];
					
					int j = 0;
					for(int i = 0; i < tmp.Length; i++)
					{
						if(tmp[i] != FILTER_STATE.NONE)
						{
							m_filterState[j++] = tmp[i];
						}
					}
				}
			}
		}
	}

	public void Reset()
	{
		for(int i = 0; i < m_sortParent.transform.childCount; i++)
		{
			if(m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>() != null)
			{
				m_sortParent.GetChild(i).GetComponent<PictureBookUnitListSortBtn>().SetSelected(false);
			}
		}
		
		for(int i = 0; i < m_filterWeaponParent.transform.childCount; i++)
		{
			m_filterWeaponParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().SetSelected(false);
		}
		
		for(int i = 0; i < m_filterRarerityParent.transform.childCount; i++)
		{
			m_filterRarerityParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().SetSelected(false);
		}
		
		for(int i = 0; i < m_filterTerrainParent.transform.childCount; i++)
		{
			m_filterTerrainParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().SetSelected(false);
		}
		
		for(int i = 0; i < m_filterCountryParent.transform.childCount; i++)
		{
			m_filterCountryParent.GetChild(i).GetComponent<PictureBookUnitListFilterBtn>().SetSelected(false);
		}

		// SetSort runs after the loop that clears the sort buttons, so the ID sort button ends up
		// as the only one selected.
		SetSort(SORT_STATE.ID, true);
		m_filterState = null;
	}
}
