/*
 * Dialog with two modes, sort and filter, that share a reset button and an apply button. Each Open
 * method shows one panel, moves the shared buttons to that mode's height and marks the child
 * buttons that match the given state. Child buttons edit the working m_sortState and m_filterState
 * through SetSort and SetFilter. Reset, UpdateState and CloseDlg pass the work to
 * UnitListSortFilterDlgManager, and Reset and UpdateState choose sort, filter or both according to
 * which panel is active, then log an event.
 */
using UnityEngine;
using RodUtility;
using System.Collections.Generic;

public class UnitListSortFirterDlg : MonoBehaviour {

	/// <summary>
	/// NONE (0) doubles as an empty placeholder inside filter arrays. The values follow declaration
	/// order, so JAPAN here is 19.
	/// </summary>
	public enum FILTER_STATE {
		NONE = 0,

		//劵種
		SENTOKI,		//戦闘機
		BAKUGEKIKI,	   //爆撃機
		SENSYA,		   //戦車
		TAIKUSENSYA,	   //対空戦車
		SENKAN,		   //戦艦
		KUBO,			  //空母
		KUTIKUKAN,	   //駆逐艦
		SENSUIKAN,	   //潜水艦

		//レアリティ
		NORMAL, //N
		HINORMAL,  //HN
		RARE,	//R
		SRARE,	//SR
		SSRARE,   //SSR
		HYPER_EVO, //進化済ユニット

		//地形
		LAND,	//陸地
		SKY,	 //空
		OCEAN,   //海

		//国
		ANOTHER_COUNTRY,
		JAPAN,
		GERMANY,
		ITALY,
		AMERICA,
		ENGLAND,
		SOVIET,
		NULL
	}

	/// <summary>
	/// Uses a different numbering from FILTER_STATE's country entries. JAPAN is 1 here but 19
	/// there, so the two enums cannot be cast into each other.
	/// </summary>
	public enum COUNTRY_STATE
	{
		NONE = 0,

		//国
		JAPAN  ,	   //日本
		AMERICA ,	  //アメリカ
		GERMANY  ,	 //ドイツ
		ITALY	,	   //イタリア
		ENGLAND  ,	 //英国
		SOVIET   ,	 //ソビエト
		CHINA   ,	  //中国
		TYUTORIAL,	 //チュートリアル

	}

	public enum SORT_STATE {
		NONE = 0,
		NEW,	// 入手
		LV,	 // レベル
		HP,	 // 耐久値
		ATK,	// 攻撃力
		DEF,	// 防御力
		HIT,	// 命中
		AVOID,  // 回避
		LUCK,   // 幸運
		ATK_SPEED ,  // 攻撃速度
		BLOCK  ,//防衛
		CRITICAL_PER,//会心Per
		CRITICAL_DAMAGE,//会心Dame
		ACT_SPEED,//行動速度
		RARITY,
		WEAPON_KIND,
		LIMIT_BREAK,
		ID,
		RETIRE
	}

	/// <summary>
	/// Entry i labels the SORT_STATE whose value is i. Both have 19 members, from NONE to RETIRE,
	/// so adding a sort state needs a matching string at the same position.
	/// </summary>
	public static readonly string[] SORT_STATE_STRING = {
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
		"ソート/退役"
	};
	public static readonly string SORT_STRING = "ソート/";

	public GameObject m_sortParent;
	public GameObject m_filterParent;
	public GameObject m_filterWeaponParent;
	public GameObject m_filterRarerityParent;
	public GameObject m_filterTerrainParent;
	public GameObject m_filterCountryParent;
	public GameObject m_resetBtn;
	public GameObject m_changeBtn;

	/// <summary>
	/// Vertical anchored positions of the reset and apply buttons for each mode.
	/// </summary>
	const float SORT_BTN_POS_Y = -290.0f;
	const float FILTER_BTN_POS_Y = -390.0f;

	public SORT_STATE m_sortState;
	public FILTER_STATE[] m_filterState;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void OpenSortDlg(SORT_STATE sort) {
		m_sortParent.SetActive(true);
		m_filterParent.SetActive(false);

		var buttonPos = m_resetBtn.GetComponent<RectTransform>().anchoredPosition;
		buttonPos.y = SORT_BTN_POS_Y;
		m_resetBtn.GetComponent<RectTransform>().anchoredPosition = buttonPos;

		buttonPos = m_changeBtn.GetComponent<RectTransform>().anchoredPosition;
		buttonPos.y = SORT_BTN_POS_Y;
		m_changeBtn.GetComponent<RectTransform>().anchoredPosition = buttonPos;

		m_sortState = sort;

		// Children without a UnitListSortBtn are skipped. Only the button whose m_state equals
		// sort is shown as selected.
		for (int i = 0; i < m_sortParent.transform.childCount; i++) {
			if (m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>() != null) {
				m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>().SetSelected((m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>().m_state == sort));
			}
		}
	}

	public void OpenFilterDlg(FILTER_STATE[] filter) {
		m_sortParent.SetActive(false);
		m_filterParent.SetActive(true);

		var buttonPos = m_resetBtn.GetComponent<RectTransform>().anchoredPosition;
		buttonPos.y = FILTER_BTN_POS_Y;
		m_resetBtn.GetComponent<RectTransform>().anchoredPosition = buttonPos;

		buttonPos = m_changeBtn.GetComponent<RectTransform>().anchoredPosition;
		buttonPos.y = FILTER_BTN_POS_Y;
		m_changeBtn.GetComponent<RectTransform>().anchoredPosition = buttonPos;

		// A null input becomes a one-element array holding NONE, so CheckSelected always receives
		// an array.
		if (filter == null) {
			m_filterState = new FILTER_STATE[1];
			m_filterState[0] = FILTER_STATE.NONE;
		} else {
			// Copies the entries so that later SetFilter edits do not change the caller's array.
			m_filterState = new FILTER_STATE[filter.Length];
			for (int i = 0; i < m_filterState.Length; i++) {
				m_filterState[i] = filter[i];
			}
		}
		// Unlike the sort loop, these loops do no null check: every child of the four filter
		// parents must carry a UnitListFilterBtn.
		for (int i = 0; i < m_filterWeaponParent.transform.childCount; i++) {
			m_filterWeaponParent.GetChild(i).GetComponent<UnitListFilterBtn>().CheckSelected(m_filterState);
		}
		for (int i = 0; i < m_filterRarerityParent.transform.childCount; i++) {
			m_filterRarerityParent.GetChild(i).GetComponent<UnitListFilterBtn>().CheckSelected(m_filterState);
		}
		for (int i = 0; i < m_filterTerrainParent.transform.childCount; i++) {
			m_filterTerrainParent.GetChild(i).GetComponent<UnitListFilterBtn>().CheckSelected(m_filterState);
		}
		for (int i = 0; i < m_filterCountryParent.transform.childCount; i++) {
			m_filterCountryParent.GetChild(i).GetComponent<UnitListFilterBtn>().CheckSelected(m_filterState);
		}
	}

	public void SetSort(SORT_STATE sort, bool selected) {
		if (selected) {
			m_sortState = sort;
		} else {
			m_sortState = SORT_STATE.NONE;
		}
		for (int i = 0; i < m_sortParent.transform.childCount; i++) {
			if (m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>() != null) {
				// Deselecting sets the state to NONE and clears every button. Selecting marks only
				// the matching one.
				m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>().SetSelected((m_sortParent.GetChild(i).GetComponent<UnitListSortBtn>().m_state == sort && selected == true));
			}
		}
	}

	/// <summary>
	/// Selecting appends to a new array one element longer. For example, [SENTOKI] plus RARE gives
	/// [SENTOKI, RARE]. The array is not checked for duplicates first.
	/// </summary>
	public void SetFilter(FILTER_STATE filter, bool selected) {
		if (selected) {
			if (m_filterState == null) {
				m_filterState = new FILTER_STATE[1];
				m_filterState[0] = filter;
			} else {
				FILTER_STATE[] temp = m_filterState;
				m_filterState = new FILTER_STATE[m_filterState.Length + 1];
				for (int i = 0; i < temp.Length; i++) {
					m_filterState[i] = temp[i];
				}
				m_filterState[m_filterState.Length - 1] = filter;
			}
		} else {
			if (m_filterState != null) {
				// Deselecting first sets each matching entry to NONE, then counts the entries that
				// remain.
				for (int i = 0; i < m_filterState.Length; i++) {
					if (m_filterState[i] == filter) {
						m_filterState[i] = FILTER_STATE.NONE;
					}
				}
				int num = 0;
				for (int i = 0; i < m_filterState.Length; i++) {
					if (m_filterState[i] != FILTER_STATE.NONE) {
						num++;
					}
				}
				// With nothing left, the state becomes null. Otherwise the survivors are packed
				// into an array one shorter. For example, removing SENTOKI from [SENTOKI, RARE]
				// leaves [RARE].
				if (num == 0) {
					m_filterState = null;
				} else {
					FILTER_STATE[] temp = m_filterState;
					m_filterState = new FILTER_STATE[m_filterState.Length - 1];
					int j = 0;
					for (int i = 0; i < temp.Length; i++) {
						if (temp[i] != FILTER_STATE.NONE) {
							m_filterState[j++] = temp[i];
						}
					}
				}
			}
		}
	}

	public void Reset() {
		// The two checks are independent and act on whichever panel is currently visible.
		if (m_sortParent.activeSelf) {
			UnitListSortFilterDlgManager.ResetSort();
			EventLog.Log("SetUnitSort", new Dictionary<string, object>() {
				{"Sort", "Reset"},
				{"From", "MainUnitDialog"}
			});
		}

		if (m_filterParent.activeSelf) {
			UnitListSortFilterDlgManager.ResetFilter();
			EventLog.Log("SetUnitFilter", new Dictionary<string, object>() {
				{"Filters", "Reset"},
				{"From", "MainUnitDialog"}
			});
		}
	}
	public void UpdateState() {
		if (m_sortParent.activeSelf) {
			UnitListSortFilterDlgManager.UpdateSort();
			EventLog.Log("SetUnitSort", new Dictionary<string, object>() {
				{"Sort", UnitListSortFilterDlgManager.SortState.ToString()},
				{"From", "MainUnitDialog"}
			});
		}

		if (m_filterParent.activeSelf) {
			UnitListSortFilterDlgManager.UpdateFilter();
			// Stays "None" when there are no filters or only NONE entries. Otherwise the names are
			// joined with "; ", for example SENTOKI and RARE give "SENTOKI; RARE".
			string filters = "None";
			if (UnitListSortFilterDlgManager.FilterState != null &&
				UnitListSortFilterDlgManager.FilterState.Length > 0) {
				// The cached builder is used inside a using block, so it is disposed when the
				// joining ends.
				using (StringBuilderCache.Inst strBuilder = StringBuilderCache.Use()) {
					for (int i = 0; i < UnitListSortFilterDlgManager.FilterState.Length; i++) {
						if (UnitListSortFilterDlgManager.FilterState[i] == FILTER_STATE.NONE) {
							continue;
						}
						if (strBuilder.Length == 0) {
							strBuilder.Append(UnitListSortFilterDlgManager.FilterState[i].ToString());
						} else {
							strBuilder.Append("; " + UnitListSortFilterDlgManager.FilterState[i].ToString());
						}
					}
					if (strBuilder.Length > 0) {
						filters = strBuilder.ToString();
					}
				}
			}
			EventLog.Log("SetUnitFilter", new Dictionary<string, object>() {
				{"Filters", filters},
				{"From", "MainUnitDialog"}
			});
		}
	}

	public void CloseDlg() {
		// Closing is left to the manager, which receives false as its argument.
		UnitListSortFilterDlgManager.CloseDlg(false);
	}
}
