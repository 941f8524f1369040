/*
 * Keeps the unit list's sort and filter choices in static fields, and runs one manager object that
 * opens a sort/filter dialog prefab as its child. Each Open call resets the manager, creates the
 * dialog and passes it the current sort and filter. The dialog's state is copied back into the
 * statics only when CloseDlg is called with true, and then a stored callback runs once.
 * GetSortedAndFilteredUnitList filters a unit list with CheckUnitListEnableFilter and orders the
 * result by SortState and s_isAscendingOrder. Filter choices can also be saved to PlayerPrefs
 * under numbered keys and loaded back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitListSortFilterDlgManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake. Every static getter and Open call checks it for
	/// null, but CloseDlg, ResetSort and ResetFilter use it without a check.
	/// </summary>
	public static UnitListSortFilterDlgManager s_instance = null;
	/// <summary>
	/// Prefab that each Open call instantiates; it must carry a UnitListSortFirterDlg component,
	/// because GetComponent is used on the new instance straight away.
	/// </summary>
	public GameObject m_unitListSortFilterDlg;

	[Header("Unfiltered Spritestate")]
	[SerializeField] private Sprite     m_noFilterSprite       = null;
	[SerializeField] private SpriteState m_noFilterSpriteState = new SpriteState();

	[Header("Filtered Spritestate")]
	[SerializeField] private Sprite      m_filterSprite       = null;
	[SerializeField] private SpriteState m_filterSpriteState = new SpriteState();

	[Header("Unsorted Spritestate")]
	[SerializeField] private Sprite     m_noSortSprite       = null;
	[SerializeField] private SpriteState m_noSortSpriteState = new SpriteState();

	[Header("Sorted Spritestate")]
	[SerializeField] private Sprite      m_sortSprite       = null;
	[SerializeField] private SpriteState m_sortSpriteState = new SpriteState();

	[Header("Order Sprites")]
	[SerializeField] private Sprite m_descSprite = null;
	[SerializeField] private Sprite m_ascSprite  = null;


	/// <summary>
	/// The dialog that is open now. CloseDlg reads its sort and filter state back and then destroys
	/// its GameObject.
	/// </summary>
	private UnitListSortFirterDlg m_dlg          = null;
	/// <summary>
	/// Stored by the callback overloads of the Open calls and run once by CloseDlg(true); Init does
	/// not clear it.
	/// </summary>
	private Action                m_callback     = null;
	public const UnitListSortFirterDlg.SORT_STATE UNIT_DEFAULT_SORT_STATE = UnitListSortFirterDlg.SORT_STATE.LV;

	// 各フィルターの設定状態（確定値）
	private const int FILTER_MAX = 40; // 最大40個
	/// <summary>
	/// The confirmed sort. It is replaced only in CloseDlg when the dialog closes with an update.
	/// </summary>
	public static UnitListSortFirterDlg.SORT_STATE SortState;
	/// <summary>
	/// The confirmed filter set; null or empty means no filtering. It is also replaced by
	/// LoadFilter and by CloseDlg(true).
	/// </summary>
	public static UnitListSortFirterDlg.FILTER_STATE[] FilterState;
	public static bool                           s_isAscendingOrder = false; // 昇順ならtrue、降順ならfalse
	public static ulong                          m_topPcard_id      = 0;     //!< プレイヤーカードIDの先頭

	/// <summary>
	/// Becomes true when the last dialog closed with CloseDlg(true), so callers can tell that the
	/// lists must be rebuilt.
	/// </summary>
	public static bool IsUpdate = false;
	public static bool IsOpen   = false;


	/// <summary>
	/// True as soon as any entry differs from NONE, so a null array, an empty array, or an array
	/// holding only NONE counts as unfiltered.
	/// </summary>
	private static bool IsFiltered {
		get {
			if (FilterState != null && FilterState.Length > 0) {
				for (int i = 0; i < FilterState.Length; ++i) {
					if (FilterState[i] != UnitListSortFirterDlg.FILTER_STATE.NONE) {
						return true; // フィルターがかかっている
					}
				}
			}
			return false;
		}
	}


	private static bool IsSorted {
		get { return (SortState != UnitListSortFirterDlg.SORT_STATE.LV); } // LV以外の状態が選択されていたならtrue
	}

	/// <summary>
	/// The button sprite follows IsFiltered. When no manager exists it returns null.
	/// </summary>
	public static Sprite FilterSprite {
		get {
			if (s_instance == null) {
				return null;
			}
			if (IsFiltered) {
				return s_instance.m_filterSprite;
			} else {
				return s_instance.m_noFilterSprite;
			}
		}
	}

	/// <summary>
	/// Returns a default SpriteState when no manager exists, so callers always get a value they can
	/// assign.
	/// </summary>
	public static SpriteState FilterSpriteState {
		get {
			if (s_instance == null) {
				return new SpriteState();
			}
			if (IsFiltered) {
				return s_instance.m_filterSpriteState;
			} else {
				return s_instance.m_noFilterSpriteState;
			}
		}
	}

	/// <summary>
	/// Always returns the sorted sprite, whatever SortState holds.
	/// </summary>
	public static Sprite SortSprite {
		get {
			if (s_instance == null) {
				return null;
			}
			return s_instance.m_sortSprite;
		}
	}

	public static SpriteState SortSpriteState {
		get {
			if (s_instance == null) {
				return new SpriteState();
			}
			return s_instance.m_sortSpriteState;
		}
	}

	/// <summary>
	/// Picks the ascending or descending arrow from s_isAscendingOrder, which is read again at sort
	/// time in GetSortedAndFilteredUnitList.
	/// </summary>
	public static Sprite OrderSprite {
		get {
			if (s_instance == null) {
				return null;
			}

			if (s_isAscendingOrder) {
				// 昇順
				return s_instance.m_ascSprite;
			} else {
				// 降順
				return s_instance.m_descSprite;
			}
		}
	}


	/// <summary>
	/// Keeps a single manager. A later duplicate destroys its whole GameObject, not just this
	/// component.
	/// </summary>
	private void Awake() {
		if (s_instance == null)
		{
			s_instance = this;
		}
		else if (s_instance != this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clears any children placed under the manager in the scene and resets m_topPcard_id.
	/// </summary>
	void Start() {
		gameObject.DestroyChildObject();
		gameObject.transform.DetachChildren();
		m_topPcard_id = 0;
	}

	/// <summary>
	/// Runs before each dialog opens. Unity's Destroy only takes effect at the end of the frame, so
	/// DetachChildren unparents the old dialog at once and the new one is the only child. The open
	/// and update flags are cleared here.
	/// </summary>
	private void Init() {
		gameObject.DestroyChildObject();
		gameObject.transform.DetachChildren();
		IsUpdate = false;
		IsOpen = false;
		m_dlg = null;
	}
    
	/// <summary>
	/// When no manager exists, the callback runs at once so the caller's flow still goes on without
	/// a dialog.
	/// </summary>
	public static void OpenSortDlg(Action callback) {
		if (s_instance == null) {
			if (callback != null) {
				callback();
			}
			return;
		}
		s_instance.m_callback = callback;

		s_instance.Init();
		IsOpen = true;

		// The dialog opens on the sort page with the confirmed SortState and is also given
		// FilterState, so a close with an update keeps the existing filter.
		s_instance.m_dlg = Instantiate(s_instance.m_unitListSortFilterDlg, s_instance.transform, false).GetComponent<UnitListSortFirterDlg>();
		s_instance.m_dlg.OpenSortDlg(SortState);
		s_instance.m_dlg.m_filterState = FilterState;
	}

	/// <summary>
	/// Opens the dialog with a sort chosen by the caller rather than SortState. m_callback is not
	/// set here, so one left from an earlier open would still run on CloseDlg(true).
	/// </summary>
	public static void OpenSortDlg(UnitListSortFirterDlg.SORT_STATE sort) {
		if (s_instance == null) {
			return;
		}

		s_instance.Init();
		IsOpen = true;

		var obj = Instantiate(s_instance.m_unitListSortFilterDlg);
		obj.SetParent(s_instance.gameObject, false);
		var dlg = obj.GetComponent<UnitListSortFirterDlg>();
		dlg.OpenSortDlg(sort);
		s_instance.m_dlg         = dlg;
		// The same FilterState array is handed over, not a copy, so edits the dialog makes in
		// place also change the static array.
		s_instance.m_dlg.m_filterState = FilterState;
	}

	/// <summary>
	/// Mirror of the sort overload: it opens the filter page with the confirmed FilterState and
	/// passes SortState through unchanged.
	/// </summary>
	public static void OpenFilterDlg(Action callback) {
		if (s_instance == null) {
			if (callback != null) {
				callback();
			}
			return;
		}
		s_instance.m_callback = callback;

		s_instance.Init();
		IsOpen = true;

		s_instance.m_dlg = Instantiate(s_instance.m_unitListSortFilterDlg, s_instance.transform, false).GetComponent<UnitListSortFirterDlg>();
		s_instance.m_dlg.OpenFilterDlg(FilterState);
		s_instance.m_dlg.m_sortState = SortState;
	}

	/// <summary>
	/// Opens the filter page with a filter array supplied by the caller. Without a manager it
	/// returns without calling anything.
	/// </summary>
	public static void OpenFirterDlg(UnitListSortFirterDlg.FILTER_STATE[] filter) {
		if (s_instance == null) {
			return;
		}

		s_instance.Init();
		IsOpen = true;

		var obj = Instantiate(s_instance.m_unitListSortFilterDlg);
		obj.SetParent(s_instance.gameObject, false);
		var dlg = obj.GetComponent<UnitListSortFirterDlg>();
		dlg.OpenFilterDlg(filter);
		s_instance.m_dlg       = dlg;
		s_instance.m_dlg.m_sortState = SortState;
	}

	/// <summary>
	/// Confirms the dialog's choices: the statics are updated and the callback runs.
	/// </summary>
	public static void UpdateSort() {
		CloseDlg(true);
	}

	public static void UpdateFilter() {
		CloseDlg(true);
	}

	/// <summary>
	/// Sets the dialog's sort back to LV before CloseDlg copies it into SortState.
	/// </summary>
	public static void ResetSort() {
		s_instance.m_dlg.m_sortState = UnitListSortFirterDlg.SORT_STATE.LV;
		CloseDlg(true);
	}

	/// <summary>
	/// A null filter becomes the confirmed FilterState, so CheckUnitListEnableFilter then lets
	/// every unit pass.
	/// </summary>
	public static void ResetFilter() {
		s_instance.m_dlg.m_filterState = null;
		CloseDlg(true);
	}

	/// <summary>
	/// With wasUpdated false the dialog is thrown away and the confirmed sort and filter stay as
	/// they were.
	/// </summary>
	public static void CloseDlg(bool wasUpdated = false) {
		IsOpen   = false;
		IsUpdate = wasUpdated; // 状態を更新したか

		if (IsUpdate) {
			// The statics are written before the callback runs, so the callback already sees the
			// new sort and filter.
			FilterState = s_instance.m_dlg.m_filterState;
			SortState   = s_instance.m_dlg.m_sortState;

			if (s_instance.m_callback != null) {
				s_instance.m_callback();
				// Cleared after the call, so one callback runs once per confirmed dialog.
				s_instance.m_callback = null;
			}
		}

		// Destroyed whether or not the choices were confirmed.
		Destroy(s_instance.m_dlg.gameObject);
	}

	/// <summary>
	/// Uses the confirmed FilterState.
	/// </summary>
	public static bool CheckUnitListEnableFilter(GlobalData.UnitData unit) {
		return CheckUnitListEnableFilter(unit, FilterState);
	}

	/// <summary>
	/// Selected values inside one category (weapon, rarity, terrain, country) are ORed, and the
	/// categories are ANDed. A category with nothing selected passes every unit. With {SENTOKI,
	/// SENSYA, RARE}, a SENSYA unit with rare 3 passes, but one with rare 4 fails. A null or empty
	/// filter passes everything, and entries such as NONE match no case and change no flag.
	/// </summary>
	public static bool CheckUnitListEnableFilter(GlobalData.UnitData unit, UnitListSortFirterDlg.FILTER_STATE[] filter) {
		bool result = true;
		if (filter != null && filter.Length > 0) {//フィルターをかけている場合はフィルターごとにチェックする
			bool isWeaponFilter     = false; //武器が指定されたか
			bool isRarityFilter     = false; //レアリティが指定されたか
			bool isTerrainFilter    = false; //地形適正が指定されたか
			bool isCountoryFilter   = false; //国家が指定されたか
			bool isWeaponInclude    = false; //武器が指定されたものに含まれているか
			bool isRarityInclude    = false; //レアリティが指定されたものに含まれているか
			bool isTerrainInclude   = false; //地形適正が指定されたものに含まれているか
			bool isCountoryInclude  = false; //国家が指定されたものに含まれているか
			for (int i = 0; i < filter.Length; ++i) {
				switch (filter[i]) {
				case UnitListSortFirterDlg.FILTER_STATE.SENTOKI:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.SENTOKI) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.BAKUGEKIKI:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.BAKUGEKIKI) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SENSYA:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.SENSYA) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.TAIKUSENSYA:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.TAIKUSENSYA) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SENKAN:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.SENKAN) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.KUBO:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.KUBO) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.KUTIKUKAN:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.KUTHIKUKAN) {
						isWeaponInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SENSUIKAN:
					isWeaponFilter = true;
					if (unit.weapon == Battle.Script.Units.WEAPON_KIND.SENSUIKAN) {
						isWeaponInclude = true;
					}
					break;
				// The rarity entries compare unit.rare with the fixed numbers 1 to 6, in the order
				// NORMAL, HINORMAL, RARE, SRARE, SSRARE and HYPER_EVO.
				case UnitListSortFirterDlg.FILTER_STATE.NORMAL:
					isRarityFilter = true;
					if (unit.rare == 1) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.HINORMAL:
					isRarityFilter = true;
					if (unit.rare == 2) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.RARE:
					isRarityFilter = true;
					if (unit.rare == 3) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SRARE:
					isRarityFilter = true;
					if (unit.rare == 4) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SSRARE:
					isRarityFilter = true;
					if (unit.rare == 5) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.HYPER_EVO:
					isRarityFilter = true;
					if (unit.rare == 6) {
						isRarityInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.LAND:
					isTerrainFilter = true;
					if (unit.terrain == Battle.Script.Units.TERRAIN.LAND) {
						isTerrainInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SKY:
					isTerrainFilter = true;
					if (unit.terrain == Battle.Script.Units.TERRAIN.SKY) {
						isTerrainInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.OCEAN:
					isTerrainFilter = true;
					if (unit.terrain == Battle.Script.Units.TERRAIN.OCEAN) {
						isTerrainInclude = true;
					}
					break;
				// Three company ids, 0, 7 and 8, all match ANOTHER_COUNTRY, while each other
				// country entry matches exactly one id.
				case UnitListSortFirterDlg.FILTER_STATE.ANOTHER_COUNTRY:
					isCountoryFilter = true;
					if (unit.company_id == 0) {
						isCountoryInclude = true;
					}
					if (unit.company_id == 7) {
						isCountoryInclude = true;
					}
					if (unit.company_id == 8) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.JAPAN:
					isCountoryFilter = true;
					if (unit.company_id == 1) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.GERMANY:
					isCountoryFilter = true;
					if (unit.company_id == 3) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.ITALY:
					isCountoryFilter = true;
					if (unit.company_id == 4) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.AMERICA:
					isCountoryFilter = true;
					if (unit.company_id == 2) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.ENGLAND:
					isCountoryFilter = true;
					if (unit.company_id == 5) {
						isCountoryInclude = true;
					}
					break;
				case UnitListSortFirterDlg.FILTER_STATE.SOVIET:
					isCountoryFilter = true;
					if (unit.company_id == 6) {
						isCountoryInclude = true;
					}
					break;
				}
			}
			// A category that the filter never mentioned is treated as matched, so only the
			// selected categories limit the result.
			if (isWeaponFilter == false) {
				isWeaponInclude = true;
			}
			if (isRarityFilter == false) {
				isRarityInclude = true;
			}
			if (isTerrainFilter == false) {
				isTerrainInclude = true;
			}
			if (isCountoryFilter == false) {
				isCountoryInclude = true;
			}
			result = isWeaponInclude && isRarityInclude && isTerrainInclude && isCountoryInclude;
		}// フィルターの条件判定
		return result;
	}//CheckUnitListEnableFilter()

	// 指定したキー名がPlayerPrefsに登録されているかどうか
	public static bool IsSaveFilter(string key_name) {
		// Only slot 0 is checked, which SaveFilter always writes, so a saved set is detected by
		// its first key alone.
		string new_key_name = key_name + 0.ToString();
		return PlayerPrefs.HasKey(new_key_name);
	}

	// セーブ
	public static void SaveFilter(string key_name) {
		// Always writes all FILTER_MAX slots, key_name+"0" up to key_name+"39". Slots past the
		// array's end, or all of them when FilterState is null, get NULL as an end marker. A
		// 2-entry filter writes its values to slots 0 and 1 and NULL to slots 2 to 39.
		for (int i = 0; i < FILTER_MAX; ++i) {
			string new_key_name = key_name + i.ToString();
			if (FilterState != null) {
				if (FilterState.Length > i) {
					int filter_id = (int)(FilterState[i]);
					PlayerPrefs.SetInt(new_key_name, filter_id);
				} else {
					PlayerPrefs.SetInt(new_key_name, (int)(UnitListSortFirterDlg.FILTER_STATE.NULL));
				}
			} else {
				PlayerPrefs.SetInt(new_key_name, (int)(UnitListSortFirterDlg.FILTER_STATE.NULL));
			}
		}
		// Flushes to storage at once instead of waiting for the application to quit.
		PlayerPrefs.Save();
	} // SaveFilter()

	// ロード
	public static void LoadFilter(string key_name) {
		// Reads slots in order until the first NULL. The index of that NULL becomes the array
		// length, so the 2-entry save above loads back as a 2-entry FilterState.
		UnitListSortFirterDlg.FILTER_STATE[] default_state = new UnitListSortFirterDlg.FILTER_STATE[FILTER_MAX];
		int array_size = 0;
		for (int i = 0; i < FILTER_MAX; ++i) {
			string new_key_name = key_name + i.ToString();
			if (PlayerPrefs.HasKey(new_key_name)) {
				default_state[i] = (UnitListSortFirterDlg.FILTER_STATE)(PlayerPrefs.GetInt(new_key_name));
				if (default_state[i] == UnitListSortFirterDlg.FILTER_STATE.NULL) {
					// array_size is set only when the NULL marker is found after slot 0. A NULL in
					// slot 0, or no NULL in any of the 40 slots, leaves it at 0.
					array_size = i;
					break;
				}
			}
		}
		if (array_size > 0) {
			FilterState = new UnitListSortFirterDlg.FILTER_STATE[array_size];
			for (int i = 0; i < FilterState.Length; ++i) {
				FilterState[i] = default_state[i];
			}
			// 先頭がNULLならノーフィルターになる
			if (FilterState[0] == UnitListSortFirterDlg.FILTER_STATE.NULL) {
				FilterState = null;
			}
		} else {
			// When array_size stays 0, FilterState becomes a single NONE entry, which IsFiltered
			// and CheckUnitListEnableFilter treat as no filter.
			FilterState    = new UnitListSortFirterDlg.FILTER_STATE[1];
			FilterState[0] = UnitListSortFirterDlg.FILTER_STATE.NONE;
		}
	}//LoadFilter()

	/// <summary>
	/// Always returns a new list and never changes the input. A null or empty input gives an empty
	/// list. Filtering keeps the input order, and the sort then reorders it.
	/// </summary>
	public static List<GlobalData.UnitData> GetSortedAndFilteredUnitList(List<GlobalData.UnitData> unitList) {
		List<GlobalData.UnitData> filteringData = new List<GlobalData.UnitData>();

		if (unitList == null || unitList.Count == 0)
		{
			return filteringData; // フィルター後は0件
		}
		for (int i = 0; i < unitList.Count; i++) {
			if (CheckUnitListEnableFilter(unitList[i])) {
				filteringData.Add(unitList[i]);
			}
		}

		#region sort
		switch (SortState)
		{
		// NONE, or any sort value not listed below, leaves the units in filtered order.
		case UnitListSortFirterDlg.SORT_STATE.NONE:
			break;
		case UnitListSortFirterDlg.SORT_STATE.NEW:
			if(s_isAscendingOrder) {
				// Each ascending comparer returns a minus b, and each descending one returns b
				// minus a. For example, a with 5 and b with 3 returns -2 in descending order, so a
				// comes first. List.Sort is not stable, so equal keys can come out in any order.
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(a.pcard_id - b.pcard_id); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(b.pcard_id - a.pcard_id); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.LV:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(GlobalData.GetUnitLv(a.exp) - GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(GlobalData.GetUnitLv(b.exp) - GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.HP:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitHp(a, GlobalData.GetUnitLv(a.exp)) - (int)GlobalData.GetUnitHp(b, GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitHp(b, GlobalData.GetUnitLv(b.exp)) - (int)GlobalData.GetUnitHp(a, GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.ATK:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitAtk(a, GlobalData.GetUnitLv(a.exp)) - (int)GlobalData.GetUnitAtk(b, GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitAtk(b, GlobalData.GetUnitLv(b.exp)) - (int)GlobalData.GetUnitAtk(a, GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.DEF:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitDef(a, GlobalData.GetUnitLv(a.exp)) - (int)GlobalData.GetUnitDef(b, GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitDef(b, GlobalData.GetUnitLv(b.exp)) - (int)GlobalData.GetUnitDef(a, GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.AVOID:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitAvoid(a, GlobalData.GetUnitLv(a.exp)) - (int)GlobalData.GetUnitAvoid(b, GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitAvoid(b, GlobalData.GetUnitLv(b.exp)) - (int)GlobalData.GetUnitAvoid(a, GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.LUCK:
		// CRITICAL_PER sorts by the same luck value as LUCK.
		case UnitListSortFirterDlg.SORT_STATE.CRITICAL_PER:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitLuck(a, GlobalData.GetUnitLv(a.exp)) - (int)GlobalData.GetUnitLuck(b, GlobalData.GetUnitLv(b.exp)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitLuck(b, GlobalData.GetUnitLv(b.exp)) - (int)GlobalData.GetUnitLuck(a, GlobalData.GetUnitLv(a.exp)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.ATK_SPEED:
		// ATK_SPEED and ACT_SPEED both sort by GetUnitSpeed, so they give the same order.
		case UnitListSortFirterDlg.SORT_STATE.ACT_SPEED:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(GlobalData.GetUnitSpeed(a) - GlobalData.GetUnitSpeed(b)); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(GlobalData.GetUnitSpeed(b) - GlobalData.GetUnitSpeed(a)); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.CRITICAL_DAMAGE:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitCritical(a) - (int)GlobalData.GetUnitCritical(b); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)GlobalData.GetUnitCritical(b) - (int)GlobalData.GetUnitCritical(a); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.RARITY:
			if(s_isAscendingOrder) {
				// Units with equal rarity are ordered by card_id in the same direction, so the
				// order is repeatable within one rarity.
				filteringData.Sort(delegate(GlobalData.UnitData a, GlobalData.UnitData b) {
					int diff = (a.rare - b.rare);
					return (diff != 0) ? diff : (int)(a.card_id - b.card_id);
				});
			} else {
				filteringData.Sort(delegate(GlobalData.UnitData a, GlobalData.UnitData b) {
					int diff = (b.rare - a.rare);
					return (diff != 0) ? diff : (int)(b.card_id - a.card_id);
				});
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.WEAPON_KIND:
			if(s_isAscendingOrder) {
				// Orders by the underlying byte value of the weapon enum, not by its name.
				filteringData.Sort(delegate(GlobalData.UnitData a, GlobalData.UnitData b) { return (byte)a.weapon - (byte)b.weapon; });
			} else {
				filteringData.Sort(delegate(GlobalData.UnitData a, GlobalData.UnitData b) { return (byte)b.weapon - (byte)a.weapon; });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.LIMIT_BREAK:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)a.limit_break_lv - (int)b.limit_break_lv; });

			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)b.limit_break_lv - (int)a.limit_break_lv; });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.ID:
			if(s_isAscendingOrder) {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(a.card_id - b.card_id); });
			} else {
				filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) { return (int)(b.card_id - a.card_id); });
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.RETIRE:
			// Always ascending by rarity and then by card_id; s_isAscendingOrder is not read for
			// this case.
			filteringData.Sort(delegate (GlobalData.UnitData a, GlobalData.UnitData b) {
				int diff = (a.rare - b.rare);
				return (diff != 0) ? diff : (int)(a.card_id - b.card_id);
			});
			break;
		}
		#endregion

		return filteringData;
	}//GetSortedAndFilteredUnitList()
}
