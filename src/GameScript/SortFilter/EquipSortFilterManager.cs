/*
 * Keeps one shared sort state and set of filter flags for two kinds of item list, equip items and
 * element items, and applies them to lists through static helpers. A dialog prefab is instantiated
 * under the single registered instance to change that state. It then writes its choices back
 * through one of two paths: CloseDlg for dialogs opened with a callback, or SortUpdate and
 * FilterUpdate for dialogs opened with a prior state. The static fields outlive any one dialog, so
 * list screens can read the current sort, filter, order, labels and button sprites at any time.
 * The filter flags can also be saved to and loaded from PlayerPrefs under a caller-supplied key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EquipSortFilterManager : MonoBehaviour
{
	/// <summary>
	/// Set only by the first instance whose Start runs; every static Open, Update and Close method
	/// dereferences it, and the callback overloads of Open report false when it is still null.
	/// </summary>
	public static EquipSortFilterManager s_instance = null;

	/// <summary>
	/// CloseDlg substitutes these same two values when a dialog returns NONE, and IsEquipSorted and
	/// IsElementSorted treat them as the unsorted state.
	/// </summary>
	public const EquipSortManager.EquipSortState ITEM_DEFAULT_SORT_STATE = EquipSortManager.EquipSortState.LV;
	public const EquipSortManager.ElementSortState ELEMENT_DEFAULT_SORT_STATE = EquipSortManager.ElementSortState.RARE;

	public GameObject m_equipSortObj = null;
	public GameObject m_equipFilterObj = null;

	/// <summary>
	/// IsActive is set when any dialog opens and cleared when it closes; IsUpdate is true only
	/// after a close that applied the dialog's choices.
	/// </summary>
	public static bool IsActive = false;
	public static bool IsUpdate = false;

	public static EquipSortManager.EquipSortState EquipSort;
	public static EquipSortManager.ElementSortState ElementSort;

	/// <summary>
	/// Init allocates these with 18 and 9 entries; entry i is the flag for filter enum value i + 1,
	/// so entry 0 is RARITY_N.
	/// </summary>
	public static bool[] EquipFilter = null;
	public static bool[] ElementFilter = null;

	/// <summary>
	/// Read by GetSortedAndFilteredEquipItemList, GetSortedAndFilteredElementList and OrderSprite;
	/// nothing in this class changes it.
	/// </summary>
	public static bool s_isAscendingOrder = false;

	/// <summary>
	/// Inspector-assigned art that the static sprite getters hand out; when no instance is
	/// registered they return null or an empty SpriteState instead.
	/// </summary>
	[Header("Unfiltered Spritestate")]
	[SerializeField]
	Sprite m_noFilterSprite = null;
	[SerializeField]
	SpriteState m_noFilterSpriteState = new SpriteState();

	[Header("Filtered Spritestate")]
	[SerializeField]
	Sprite m_filterSprite = null;
	[SerializeField]
	SpriteState m_filterSpriteState = new SpriteState();

	[Header("Unsorted Spritestate")]
	[SerializeField]
	Sprite m_noSortSprite = null;
	[SerializeField]
	SpriteState m_noSortSpriteState = new SpriteState();

	[Header("Sorted Spritestate")]
	[SerializeField]
	Sprite m_sortSprite = null;
	[SerializeField]
	SpriteState m_sortSpriteState = new SpriteState();

	[Header("Order Sprites")]
	[SerializeField]
	Sprite m_descSprite = null;
	[SerializeField]
	Sprite m_ascSprite = null;

	/// <summary>
	/// Set only by the callback overloads of the Open methods; CloseDlg tests them to decide
	/// whether a dialog opened that way is still alive.
	/// </summary>
	EquipSortManager m_sortDlg = null;
	EquipFilterManager m_filterDlg = null;
	/// <summary>
	/// Held from an Open call until CloseDlg applies an update; a close without an update leaves it
	/// set until the next Open replaces it.
	/// </summary>
	System.Action<bool> m_callback = null;

	/// <summary>
	/// True when at least one flag is set; a null or empty array counts as unfiltered.
	/// </summary>
	static bool IsEquipFiltered
	{
		get
		{
			if (EquipFilter != null && EquipFilter.Length > 0)
			{
				for (int i = 0; i < EquipFilter.Length; ++i)
				{
					if (EquipFilter[i] == true)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	static bool IsElementFiltered
	{
		get
		{
			if (ElementFilter != null && ElementFilter.Length > 0)
			{
				for (int i = 0; i < ElementFilter.Length; ++i)
				{
					if (ElementFilter[i] == true)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A list counts as sorted only when its state differs from the default, LV for equip items and
	/// RARE for elements.
	/// </summary>
	static bool IsEquipSorted { get { return EquipSort != EquipSortManager.EquipSortState.LV; } }
	static bool IsElementSorted { get { return ElementSort != EquipSortManager.ElementSortState.RARE; } }

	/// <summary>
	/// Picks the filtered or the unfiltered sprite from whether any equip filter flag is set, so a
	/// button can show whether filtering is active.
	/// </summary>
	public static Sprite EquipFilterSprite
	{
		get
		{
			if (s_instance == null)
			{
				return null;
			}
			else
			{
				if (IsEquipFiltered)
				{
					return s_instance.m_filterSprite;
				}
				else
				{
					return s_instance.m_noFilterSprite;
				}
			}
		}
	}

	public static Sprite ElementFilterSprite
	{
		get
		{
			if (s_instance == null)
			{
				return null;
			}
			else
			{
				if (IsElementFiltered)
				{
					return s_instance.m_filterSprite;
				}
				else
				{
					return s_instance.m_noFilterSprite;
				}
			}
		}
	}

	/// <summary>
	/// Same choice as EquipFilterSprite, but returns the Button SpriteState for the pressed and
	/// highlighted looks.
	/// </summary>
	public static SpriteState EquipFilterSpriteState
	{
		get
		{
			if (s_instance == null)
			{
				return new SpriteState();
			}
			else
			{
				if (IsEquipFiltered)
				{
					return s_instance.m_filterSpriteState;
				}
				else
				{
					return s_instance.m_noFilterSpriteState;
				}
			}
		}
	}

	public static SpriteState ElementFilterSpriteState
	{
		get
		{
			if (s_instance == null)
			{
				return new SpriteState();
			}
			else
			{
				if (IsElementFiltered)
				{
					return s_instance.m_filterSpriteState;
				}
				else
				{
					return s_instance.m_noFilterSpriteState;
				}
			}
		}
	}

	/// <summary>
	/// Returns the sorted sprite whatever the current sort state is; only the missing-instance case
	/// differs.
	/// </summary>
	public static Sprite EquipSortSprite
	{
		get
		{
			if (s_instance == null)
			{
				return null;
			}
			else
			{
				return s_instance.m_sortSprite;
			}
		}
	}

	public static Sprite ElementSortSprite
	{
		get
		{
			if (s_instance == null)
			{
				return null;
			}
			else
			{
				return s_instance.m_sortSprite;
				
			}
		}
	}

	public static SpriteState EquipSortSpriteState
	{
		get
		{
			if (s_instance == null)
			{
				return new SpriteState();
			}
			else
			{
				return s_instance.m_sortSpriteState;				
			}
		}
	}

	public static SpriteState ElementSortSpriteState
	{
		get
		{
			if (s_instance == null)
			{
				return new SpriteState();
			}
			else
			{
				return s_instance.m_sortSpriteState;
			}
		}
	}

	/// <summary>
	/// Ascending order shows m_ascSprite; any other value of s_isAscendingOrder shows m_descSprite.
	/// </summary>
	public static Sprite OrderSprite
	{
		get
		{
			if (s_instance == null)
			{
				return null;
			}
			else
			{
				if (s_isAscendingOrder)
				{
					return s_instance.m_ascSprite;
				}
				else
				{
					return s_instance.m_descSprite;
				}
			}
		}
	}



	/// <summary>
	/// Button label for the current equip sort; NONE and any unlisted value fall through to the
	/// last label.
	/// </summary>
	public static string EquipSortText
	{
		get
		{
			switch (EquipSort)
			{
				case EquipSortManager.EquipSortState.NEW: return "ソート/入手";
				case EquipSortManager.EquipSortState.KIND: return "ソート/種類";
				case EquipSortManager.EquipSortState.RARE: return "ソート/レアリティ";
				case EquipSortManager.EquipSortState.LV: return "ソート/強化値";
				case EquipSortManager.EquipSortState.SHAPE: return "ソート/シルエット";
				case EquipSortManager.EquipSortState.HP: return "ソート/耐久値";
				case EquipSortManager.EquipSortState.ATK: return "ソート/攻撃力";
				case EquipSortManager.EquipSortState.DEF: return "ソート/防御力";
				case EquipSortManager.EquipSortState.SPEED: return "ソート/速度";
				case EquipSortManager.EquipSortState.LUCK: return "ソート/会心率";
				case EquipSortManager.EquipSortState.CRITICAL: return "ソート/会心ダメ";
			}
			return "ソート/なし";
		}
	}

	public static string ElementSortText
	{
		get
		{
			switch (ElementSort)
			{
				case EquipSortManager.ElementSortState.NEW: return "ソート/入手";
				case EquipSortManager.ElementSortState.KIND: return "ソート/種類";
				case EquipSortManager.ElementSortState.RARE: return "ソート/レアリティ";
			}
			return "ソート/なし";
		}
	}

	/// <summary>
	/// Every instance runs Init, so a later instance also replaces the static filter arrays even
	/// though it does not become s_instance.
	/// </summary>
	void Start()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}

		Init();
	}

	/// <summary>
	/// Resets the dialog state: removes child objects, clears both flags and replaces both filter
	/// arrays with all-false ones.
	/// </summary>
	void Init()
	{
		gameObject.DestroyChildObject();

		IsActive = false;
		IsUpdate = false;

		// New arrays rather than cleared ones, so any caller still holding the old arrays keeps
		// the old flags.
		EquipFilter = new bool[18];
		ElementFilter = new bool[9];
	}

	/// <summary>
	/// Callback path: the dialog is kept in m_sortDlg, and the user's choice is applied later by
	/// CloseDlg, which calls the callback.
	/// </summary>
	public static void OpenEquipSortDlg(System.Action<bool> callback)
	{
		// With no registered instance the caller is told at once that nothing changed, and no
		// dialog is created.
		if (s_instance == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		s_instance.m_callback = callback;

		IsActive = true;
		IsUpdate = false;

		// Parented at creation and remembered, so SortUpdate and CloseDlg can find this dialog
		// through m_sortDlg.
		s_instance.m_sortDlg = Instantiate(s_instance.m_equipSortObj, s_instance.transform, false).GetComponent<EquipSortManager>();
		s_instance.m_sortDlg.OpenEquipSortDlg(EquipSort);
	}

	/// <summary>
	/// Pre-state path: the dialog starts from preSortState, no reference is kept, and SortUpdate
	/// reads the result back from the first child.
	/// </summary>
	public static void OpenEquipSortDlg(EquipSortManager.EquipSortState preSortState)
	{
		// Init replaces both filter arrays, so the current ones are held here and put back
		// afterwards to keep the filters across the reset.
		bool[] equipFilter = EquipFilter;
		bool[] elementFilter = ElementFilter;
		s_instance.Init();
		EquipFilter = equipFilter;
		ElementFilter = elementFilter;

		IsActive = true;
		// Created without a parent and attached afterwards; because m_sortDlg is not set here,
		// SortUpdate takes its child-lookup branch.
		GameObject obj = Instantiate(s_instance.m_equipSortObj);
		obj.GetComponent<EquipSortManager>().OpenEquipSortDlg(preSortState);
		GameObjectEx.SetParent(obj, s_instance.gameObject, false);
	}

	/// <summary>
	/// Same flow as the equip callback overload, but opens the element page of the same sort prefab
	/// seeded with ElementSort.
	/// </summary>
	public static void OpenElementSortDlg(System.Action<bool> callback)
	{
		if (s_instance == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		s_instance.m_callback = callback;

		IsActive = true;
		IsUpdate = false;

		s_instance.m_sortDlg = Instantiate(s_instance.m_equipSortObj, s_instance.transform, false).GetComponent<EquipSortManager>();
		s_instance.m_sortDlg.OpenElementSortDlg(ElementSort);
	}

	/// <summary>
	/// Element counterpart of the pre-state equip overload; both filter arrays survive the Init
	/// call the same way.
	/// </summary>
	public static void OpenElementSortDlg(EquipSortManager.ElementSortState preSortState)
	{
		bool[] equipFilter = EquipFilter;
		bool[] elementFilter = ElementFilter;
		s_instance.Init();
		EquipFilter = equipFilter;
		ElementFilter = elementFilter;

		IsActive = true;
		GameObject obj = Instantiate(s_instance.m_equipSortObj);
		obj.GetComponent<EquipSortManager>().OpenElementSortDlg(preSortState);
		GameObjectEx.SetParent(obj, s_instance.gameObject, false);
	}

	/// <summary>
	/// Applies a sort dialog's result. For a pre-state dialog it copies both sort states from the
	/// first child and releases it; otherwise it hands off to CloseDlg as a confirmed update.
	/// </summary>
	public static void SortUpdate()
	{
		if (s_instance.m_sortDlg == null)
		{
			IsUpdate = true;
			IsActive = false;

			// Both states are copied whichever page was shown, so the dialog's value for the other
			// list also becomes current.
			EquipSort = s_instance.transform.GetChild(0).GetComponent<EquipSortManager>().EquipSort;
			ElementSort = s_instance.transform.GetChild(0).GetComponent<EquipSortManager>().ElementSort;

			s_instance.StartCoroutine(s_instance.ReleaseResource());
		}
		else
		{
			CloseDlg(true);
		}
	}

	/// <summary>
	/// Passes the live EquipFilter array to the dialog; CloseDlg later takes the dialog's arrays in
	/// its place.
	/// </summary>
	public static void OpenEquipFilterDlg(System.Action<bool> callback)
	{
		if (s_instance == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		s_instance.m_callback = callback;

		IsActive = true;
		IsUpdate = false;

		s_instance.m_filterDlg = Instantiate(s_instance.m_equipFilterObj, s_instance.transform, false).GetComponent<EquipFilterManager>();
		s_instance.m_filterDlg.OpenEquipFilterDlg(EquipFilter);
	}

	/// <summary>
	/// Keeps ElementFilter across Init, then fills the fresh 18-entry EquipFilter from
	/// preFilterState, so preFilterState may hold at most 18 entries.
	/// </summary>
	public static void OpenEquipFilterDlg(bool[] preFilterState)
	{
		bool[] elementFilter = ElementFilter;
		s_instance.Init();
		ElementFilter = elementFilter;

		IsActive = true;

		preFilterState.CopyTo(EquipFilter, 0);

		GameObject obj = Instantiate(s_instance.m_equipFilterObj);
		obj.GetComponent<EquipFilterManager>().OpenEquipFilterDlg(preFilterState);
		// The dialog also receives the current element flags, so FilterUpdate can copy both arrays
		// back without losing the page that was not shown.
		ElementFilter.CopyTo(obj.GetComponent<EquipFilterManager>().ElementFilter, 0);
		GameObjectEx.SetParent(obj, s_instance.gameObject, false);
	}

	public static void OpenElementFilterDlg(System.Action<bool> callback)
	{
		if (s_instance == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		s_instance.m_callback = callback;

		IsActive = true;
		IsUpdate = false;

		s_instance.m_filterDlg = Instantiate(s_instance.m_equipFilterObj, s_instance.transform, false).GetComponent<EquipFilterManager>();
		s_instance.m_filterDlg.OpenElementFilterDlg(ElementFilter);
	}

	public static void OpenElementFilterDlg(bool[] preFilterState)
	{
		bool[] equipFilter = EquipFilter;
		s_instance.Init();
		EquipFilter = equipFilter;

		IsActive = true;

		preFilterState.CopyTo(ElementFilter, 0);

		GameObject obj = Instantiate(s_instance.m_equipFilterObj);
		obj.GetComponent<EquipFilterManager>().OpenElementFilterDlg(preFilterState);
		EquipFilter.CopyTo(obj.GetComponent<EquipFilterManager>().EquipFilter, 0);
		GameObjectEx.SetParent(obj, s_instance.gameObject, false);
	}

	/// <summary>
	/// Filter counterpart of SortUpdate. It copies both arrays from the first child into the
	/// existing static arrays, then releases the dialog, or hands off to CloseDlg for callback
	/// dialogs.
	/// </summary>
	public static void FilterUpdate()
	{
		if (s_instance.m_filterDlg == null)
		{
			IsUpdate = true;
			IsActive = false;

			// CopyTo writes into the arrays made by Init, so each dialog array must not be longer
			// than 18 and 9 entries.
			s_instance.transform.GetChild(0).GetComponent<EquipFilterManager>().EquipFilter.CopyTo(EquipFilter, 0);
			s_instance.transform.GetChild(0).GetComponent<EquipFilterManager>().ElementFilter.CopyTo(ElementFilter, 0);

			s_instance.StartCoroutine(s_instance.ReleaseResource());
		}
		else
		{
			CloseDlg(true);
		}
	}

	/// <summary>
	/// Ends a dialog. isUpdated chooses between applying its choices, with the callback, and
	/// discarding them; a destroyed or missing dialog reference makes it just clear the flags and
	/// release children.
	/// </summary>
	public static void CloseDlg(bool isUpdated = false)
	{
		// Also reached by pre-state dialogs, which never set these references; those are torn down
		// by ReleaseResource rather than Destroy.
		if (s_instance.m_sortDlg == null && s_instance.m_filterDlg == null)
		{
			IsActive = false;
			IsUpdate = false;

			s_instance.StartCoroutine(s_instance.ReleaseResource());
		}
		else
		{
			IsActive = false;
			IsUpdate = isUpdated;

			if (IsUpdate)
			{
				if (s_instance.m_sortDlg != null)
				{
					// A dialog that reports NONE is stored as the default state, so after a
					// confirmed close EquipSort is never NONE; for example NONE becomes LV.
					if (s_instance.m_sortDlg.EquipSort == EquipSortManager.EquipSortState.NONE)
					{
						EquipSort = EquipSortManager.EquipSortState.LV;
					}
					else
					{
						EquipSort = s_instance.m_sortDlg.EquipSort;
					}
					if (s_instance.m_sortDlg.ElementSort == EquipSortManager.ElementSortState.NONE)
					{
						ElementSort = EquipSortManager.ElementSortState.RARE;
					}
					else
					{
						ElementSort = s_instance.m_sortDlg.ElementSort;
					}
				}

				if (s_instance.m_filterDlg != null)
				{
					// Unlike FilterUpdate, this takes the dialog's arrays themselves rather than
					// copying values into the existing ones.
					EquipFilter = s_instance.m_filterDlg.EquipFilter;
					ElementFilter = s_instance.m_filterDlg.ElementFilter;
				}

				// The callback runs only on a confirmed update, with true, and is then cleared so
				// a later close cannot call it again.
				if (s_instance.m_callback != null)
				{
					s_instance.m_callback(isUpdated);
					s_instance.m_callback = null;
				}
			}

			// Destroy takes effect at the end of the frame; after that Unity's overloaded == null
			// makes these references compare equal to null, which the checks above rely on.
			if (s_instance.m_sortDlg != null)
			{
				Destroy(s_instance.m_sortDlg.gameObject);
			}
			if (s_instance.m_filterDlg != null)
			{
				Destroy(s_instance.m_filterDlg.gameObject);
			}
		}
	}

	/// <summary>
	/// Coroutine that removes the dialog children, waits one frame, then forces a garbage
	/// collection and unloads assets nothing references any more.
	/// </summary>
	public System.Collections.IEnumerator ReleaseResource()
	{
		gameObject.DestroyChildObject();

		// Waiting a frame lets Destroy calls made this frame finish, so the dialog's assets can
		// count as unused when UnloadUnusedAssets runs.
		yield return null;
		System.GC.Collect();

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The result is exactly CheckFilterEquip's answer for the given flags.
	/// </summary>
	public static bool IsEquipFilterOn(GlobalData.EquipItemData data, bool[] filter)
	{
		var state = true;
		state = CheckFilterEquip(data, filter);

		return state;
	}

	/// <summary>
	/// Flags are grouped as rarity, kind, shape and sub-status. Within a group any matching flag
	/// passes; across groups all selected groups must pass; a group with no flag set does not
	/// restrict.
	/// </summary>
	static bool CheckFilterEquip(GlobalData.EquipItemData data, bool[] filter)
	{
		// A null or empty flag array accepts every item.
		if (filter == null || filter.Length == 0) { return true; }
		bool check = false;
		// Bonus data is looked up once per item and shared by all six sub-status cases; when it is
		// null those cases cannot set check.
		var b = GlobalData.GetEquipBonusData(data.bonus_id);
		bool isRarityFilter = false;
		bool isTypeFilter = false;
		bool isShapeFilter = false;
		bool isSubStatusFilter = false;

		bool isRarityOn = false;
		bool isTypeOn = false;
		bool isShapeOn = false;
		bool isSubStatusOn = false;

		bool isAllOff = true;

		for (int i = 0; i < filter.Length; i++)
		{
			if (filter[i] == false) { continue; }

			isAllOff = false;

			// Flag index i maps to enum value i + 1, so index 5 (KIND_ATK in this mapping) tests
			// data.type against EQUIP_TYPE.ATK.
			switch ((EquipFilterManager.EquipFilterState)(i+1))
			{
				case EquipFilterManager.EquipFilterState.RARITY_N:
					isRarityFilter = true;
					if (data.rare == 1) { isRarityOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.RARITY_HN:
					isRarityFilter = true;
					if (data.rare == 2) { isRarityOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.RARITY_R:
					isRarityFilter = true;
					if (data.rare == 3) { isRarityOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.RARITY_SR:
					isRarityFilter = true;
					if (data.rare == 4) { isRarityOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.RARITY_SSR:
					isRarityFilter = true;
					if (data.rare == 5) { isRarityOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.KIND_ATK:
					isTypeFilter = true;
					if (data.type == GlobalData.EQUIP_TYPE.ATK) { isTypeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.KIND_GUARD:
					isTypeFilter = true;
					if (data.type == GlobalData.EQUIP_TYPE.GUARD) { isTypeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.KIND_ACCEL:
					isTypeFilter = true;
					if (data.type == GlobalData.EQUIP_TYPE.BOOST) { isTypeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.KIND_STAMINA:
					isTypeFilter = true;
					if (data.type == GlobalData.EQUIP_TYPE.LIFE) { isTypeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SHAPE_CIRCLE:
					isShapeFilter = true;
					if (data.shape == GlobalData.EQUIP_SHAPE.CIRCLE) { isShapeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SHAPE_SQUARE:
					isShapeFilter = true;
					if (data.shape == GlobalData.EQUIP_SHAPE.SQUARE) { isShapeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SHAPE_HEXAGONAL:
					isShapeFilter = true;
					if (data.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL) { isShapeOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_HP:
					isSubStatusFilter = true;
					// An item has a sub-status when any of its three bonus slots names that status
					// and the matching bonus value is above zero.
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.HP && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.HP && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.HP && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_ATK:
					isSubStatusFilter = true;
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.ATK && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.ATK && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.ATK && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_DEF:
					isSubStatusFilter = true;
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.DEF && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.DEF && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.DEF && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_SPEED:
					isSubStatusFilter = true;
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.SPEED && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.SPEED && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.SPEED && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_LUCK:
					isSubStatusFilter = true;
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.LUCK && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.LUCK && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.LUCK && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
				case EquipFilterManager.EquipFilterState.SUB_CRITICAL:
					isSubStatusFilter = true;
					if (b != null) { check = (b.status0 == GlobalData.EQUIP_STATUS.CRITICAL && data.bonus0 > 0) || (b.status1 == GlobalData.EQUIP_STATUS.CRITICAL && data.bonus1 > 0) || (b.status2 == GlobalData.EQUIP_STATUS.CRITICAL && data.bonus2 > 0); }
					if (check) { isSubStatusOn = true; }
					break;
			}

		}

		// With no flag set, every item passes, including when the array only holds false values.
		if (isAllOff) { return true; }
		
		// Marking unselected groups as passed lets the final AND test only the groups the user
		// chose.
		if (isRarityFilter == false) { isRarityOn = true; }
		if (isTypeFilter == false) { isTypeOn = true; }
		if (isShapeFilter == false) { isShapeOn = true; }
		if (isSubStatusFilter == false) { isSubStatusOn = true; }

		// Example: SR and SSR plus KIND_ATK selected; an item with rare 4 and type GUARD passes
		// rarity but fails kind, so it is excluded.
		return isRarityOn && isTypeOn && isShapeOn && isSubStatusOn;
	}

	/// <summary>
	/// Tests against the shared ElementFilter array.
	/// </summary>
	public static bool IsElementFilterOn(GlobalData.ItemData data)
	{
		return IsElementFilterOn(data, ElementFilter);	
	}
	public static bool IsElementFilterOn(GlobalData.ItemData data, bool[] filter)
	{
		var state = true;
		state = CheckFilterElement(data, filter);

		return state;
	}

	/// <summary>
	/// Same grouping rules as CheckFilterEquip with only rarity and kind groups; kind is read from
	/// data.value, where 1 to 4 match ATK, GUARD, ACCEL and STAMINA in that order.
	/// </summary>
	static bool CheckFilterElement(GlobalData.ItemData data, bool[] filter)
	{
		bool isRarityFilter = false;
		bool isTypeFilter = false;

		bool isRarityOn = false;
		bool isTypeOn = false;

		bool isAllOff = true;

		for (int i = 0; i < filter.Length; i++)
		{
			if (filter[i] == false) { continue; }

			isAllOff = false;

			switch ((EquipFilterManager.ElementFilterState)(i+1))
			{
				case EquipFilterManager.ElementFilterState.RARITY_N:
					isRarityFilter = true;
					if (data.rare == 1) { isRarityOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.RARITY_HN:
					isRarityFilter = true;
					if (data.rare == 2) { isRarityOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.RARITY_R:
					isRarityFilter = true;
					if (data.rare == 3) { isRarityOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.RARITY_SR:
					isRarityFilter = true;
					if (data.rare == 4) { isRarityOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.RARITY_SSR:
					isRarityFilter = true;
					if (data.rare == 5) { isRarityOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.KIND_ATK:
					isTypeFilter = true;
					if (data.value == 1u) { isTypeOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.KIND_GUARD:
					isTypeFilter = true;
					if (data.value == 2u) { isTypeOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.KIND_ACCEL:
					isTypeFilter = true;
					if (data.value == 3u) { isTypeOn = true; }
					break;
				case EquipFilterManager.ElementFilterState.KIND_STAMINA:
					isTypeFilter = true;
					if (data.value == 4u) { isTypeOn = true; }
					break;
			}

		}

		if (isRarityFilter == false) { isRarityOn = true; }
		if (isTypeFilter == false) { isTypeOn = true; }

		// Checked after the group defaults, but the result matches: with every flag off both
		// groups count as passed anyway.
		if (isAllOff) { return true; }

		return isRarityOn && isTypeOn;
	}

	/// <summary>
	/// Sorts in place for every state except NONE, which builds a new list; the ref parameter is
	/// what hands that new list back to the caller.
	/// </summary>
	public static void SetEquipSort(ref List<GlobalData.EquipItemData> list, EquipSortManager.EquipSortState sort)
	{
		if (list == null) { return; }
		if (sort != EquipSortManager.EquipSortState.NONE)
		{
			// Every comparer subtracts a from b, so the chosen key ends up in descending order.
			list.Sort((a, b) => { return b.item_id - a.item_id; });

			switch (sort)
			{
				case EquipSortManager.EquipSortState.NEW:
					list.Sort((a, b) => { return (int)b.pitem_id - (int)a.pitem_id; });
					break;
				case EquipSortManager.EquipSortState.KIND:
					list.Sort((a, b) => { return (int)b.type - (int)a.type; });
					break;
				case EquipSortManager.EquipSortState.RARE:
					list.Sort((a, b) => { return b.rare - a.rare; });
					break;
				case EquipSortManager.EquipSortState.LV:
					list.Sort((a, b) => { return b.limit_break_lv - a.limit_break_lv; });
					break;
				case EquipSortManager.EquipSortState.SHAPE:
					list.Sort((a, b) => { return (int)b.shape - (int)a.shape; });
					break;
				case EquipSortManager.EquipSortState.HP:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.HP) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.HP); });
					break;
				case EquipSortManager.EquipSortState.ATK:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.ATK) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.ATK); });
					break;
				case EquipSortManager.EquipSortState.DEF:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.DEF) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.DEF); });
					break;
				case EquipSortManager.EquipSortState.SPEED:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.SPEED) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.SPEED); });
					break;
				case EquipSortManager.EquipSortState.LUCK:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.LUCK) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.LUCK); });
					break;
				case EquipSortManager.EquipSortState.CRITICAL:
					list.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.CRITICAL) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.CRITICAL); });
					break;
			}
		}
		else
		{
			// LINQ OrderBy is stable, so the last key applied is the primary one: rare descending,
			// then type descending, then shape ascending; for example two rare-5 items of the same
			// type end up in ascending shape order.
			list = list.OrderBy(a => a.shape).OrderByDescending(a => a.type).OrderByDescending(a => a.rare).ToList();
		}
	}

	/// <summary>
	/// Sorts the given list in place; NEW, NONE and any other state leave its order unchanged.
	/// </summary>
	public static void SetElementSort(List<GlobalData.ItemData> list, EquipSortManager.ElementSortState sort)
	{
		if (list == null) { return; }
		switch (sort)
		{
			case EquipSortManager.ElementSortState.NEW:
				break;
			case EquipSortManager.ElementSortState.RARE:
				list.Sort((a, b) => { return b.rare - a.rare; });
				break;
			case EquipSortManager.ElementSortState.KIND:
				list.Sort((a, b) => { return (int)(b.value - a.value); });
				break;
		}
	}

	/// <summary>
	/// Short labels for each equip sort state, without the prefix used by EquipSortText; NONE and
	/// unlisted states get the last label.
	/// </summary>
	public static string SetEquipSortText(EquipSortManager.EquipSortState sort)
	{
		switch (sort)
		{
			case EquipSortManager.EquipSortState.NEW: return "入手";
			case EquipSortManager.EquipSortState.KIND: return "種類";
			case EquipSortManager.EquipSortState.RARE: return "レアリティ";
			case EquipSortManager.EquipSortState.LV: return "強化値";
			case EquipSortManager.EquipSortState.SHAPE: return "シルエット";
			case EquipSortManager.EquipSortState.HP: return "耐久値";
			case EquipSortManager.EquipSortState.ATK: return "攻撃力";
			case EquipSortManager.EquipSortState.DEF: return "防御力";
			case EquipSortManager.EquipSortState.SPEED: return "速度";
			case EquipSortManager.EquipSortState.LUCK: return "会心率";
			case EquipSortManager.EquipSortState.CRITICAL: return "会心ダメ";
			default: return "なし";
		}
	}

	public static string SetElementSortText(EquipSortManager.ElementSortState sort)
	{
		switch (sort)
		{
			case EquipSortManager.ElementSortState.NEW: return "入手";
			case EquipSortManager.ElementSortState.RARE: return "レアリティ";
			case EquipSortManager.ElementSortState.KIND: return "種類";
			default: return "なし";
		}
	}

	/// <summary>
	/// Builds a new list of the items that pass EquipFilter, orders it by EquipSort in the
	/// direction set by s_isAscendingOrder, and can move one item to the front. The input list is
	/// not reordered.
	/// </summary>
	public static List<GlobalData.EquipItemData> GetSortedAndFilteredEquipItemList(List<GlobalData.EquipItemData> itemList, ulong forceFirst_pitemId = 0UL)
	{
		var retList = new List<GlobalData.EquipItemData>();

		if(itemList == null || itemList.Count == 0)
		{
			return retList;
		}

		for (int i = 0; i < itemList.Count; ++i)
		{
			// The item whose pitem_id equals forceFirst_pitemId is kept even when the filter would
			// drop it.
			if (CheckFilterEquip(itemList[i], EquipFilter) || itemList[i].pitem_id == forceFirst_pitemId)
			{
				retList.Add(itemList[i]);
			}
		}

		// For any state but NONE, a pass by item_id runs first and then a pass by the chosen key,
		// both in the current direction.
		if (EquipSort != EquipSortManager.EquipSortState.NONE)
		{
			if(s_isAscendingOrder == true)
			{
				retList.Sort((a, b) => { return a.item_id - b.item_id; });
			}
			else
			{
				retList.Sort((a, b) => { return b.item_id - a.item_id; });
			}
			

			switch (EquipSort)
			{
				case EquipSortManager.EquipSortState.NEW:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return (int)a.pitem_id - (int)b.pitem_id; });
					}
					else
					{
						retList.Sort((a, b) => { return (int)b.pitem_id - (int)a.pitem_id; });
					}
					
					break;
				case EquipSortManager.EquipSortState.KIND:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return (int)a.type - (int)b.type; });
					}
					else
					{
						retList.Sort((a, b) => { return (int)b.type - (int)a.type; });
					}
					
					break;
				case EquipSortManager.EquipSortState.RARE:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return a.rare - b.rare; });
					}
					else
					{
						retList.Sort((a, b) => { return b.rare - a.rare; });
					}
					
					break;
				case EquipSortManager.EquipSortState.LV:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return a.limit_break_lv - b.limit_break_lv; });
					}
					else
					{
						retList.Sort((a, b) => { return b.limit_break_lv - a.limit_break_lv; });
					}
					
					break;
				case EquipSortManager.EquipSortState.SHAPE:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return (int)a.shape - (int)b.shape; });
					}
					else
					{
						retList.Sort((a, b) => { return (int)b.shape - (int)a.shape; });
					}
					
					break;
				case EquipSortManager.EquipSortState.HP:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.HP) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.HP); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.HP) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.HP); });
					}
					
					break;
				case EquipSortManager.EquipSortState.ATK:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.ATK) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.ATK); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.ATK) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.ATK); });
					}
					
					break;
				case EquipSortManager.EquipSortState.DEF:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.DEF) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.DEF); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.DEF) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.DEF); });
					}
					
					break;
				case EquipSortManager.EquipSortState.SPEED:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.SPEED) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.SPEED); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.SPEED) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.SPEED); });
					}
					
					break;
				case EquipSortManager.EquipSortState.LUCK:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.LUCK) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.LUCK); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.LUCK) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.LUCK); });
					}
					
					break;
				case EquipSortManager.EquipSortState.CRITICAL:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.CRITICAL) - GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.CRITICAL); });
					}
					else
					{
						retList.Sort((a, b) => { return GlobalData.GetEquipStatusParam(b, GlobalData.EQUIP_STATUS.CRITICAL) - GlobalData.GetEquipStatusParam(a, GlobalData.EQUIP_STATUS.CRITICAL); });
					}
					
					break;
			}
		}
		else
		{
			if (s_isAscendingOrder == true)
			{
				// Ascending mirrors the descending NONE order: rare ascending, then type
				// ascending, then shape descending.
				retList = retList.OrderByDescending(a => a.shape).OrderBy(a => a.type).OrderBy(a => a.rare).ToList();
			}
			else
			{
				retList = retList.OrderBy(a => a.shape).OrderByDescending(a => a.type).OrderByDescending(a => a.rare).ToList();
			}
		}

		// Only the first match is moved. For example, with the list [A, B, C] and C forced, the
		// result is [C, A, B]; a match already at index 0 stays where it is.
		if (forceFirst_pitemId > 0UL)
		{
			for (int i = 0; i < retList.Count; ++i)
			{
				if (retList[i].pitem_id == forceFirst_pitemId)
				{
					if (i > 0)
					{
						var preList = retList[i];
						retList.RemoveAt(i);
						retList.Insert(0, preList);
					}
					break;
				}
			}
		}

		return retList;
	}

	/// <summary>
	/// Element counterpart: filters with ElementFilter and orders by ElementSort in the direction
	/// set by s_isAscendingOrder. This method never looks at forceFirst_pitemId.
	/// </summary>
	public static List<GlobalData.ItemData> GetSortedAndFilteredElementList(List<GlobalData.ItemData> itemList, ulong forceFirst_pitemId = 0UL)
	{
		var retList = new List<GlobalData.ItemData>();

		if (itemList == null || itemList.Count == 0)
		{
			return retList;
		}

		for (int i = 0; i < itemList.Count; ++i)
		{
			if (CheckFilterElement(itemList[i], ElementFilter))
			{
				retList.Add(itemList[i]);
			}
		}

		if (ElementSort != EquipSortManager.ElementSortState.NONE)
		{
			if(s_isAscendingOrder == true)
			{
				retList.Sort((a, b) => { return a.item_id - b.item_id; });
			}
			else
			{
				retList.Sort((a, b) => { return b.item_id - a.item_id; });
			}
			

			switch (ElementSort)
			{
				// NEW leaves only the item_id pass made above.
				case EquipSortManager.ElementSortState.NEW:
					break;
				case EquipSortManager.ElementSortState.RARE:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return a.rare - b.rare; });
					}
					else
					{
						retList.Sort((a, b) => { return b.rare - a.rare; });
					}
					
					break;
				case EquipSortManager.ElementSortState.KIND:
					if (s_isAscendingOrder == true)
					{
						retList.Sort((a, b) => { return (int)(a.value - b.value); });
					}
					else
					{
						retList.Sort((a, b) => { return (int)(b.value - a.value); });
					}
					
					break;
			}
		}
		else
		{
			// For NONE, the last OrderBy makes item_id the primary key, then item_type, with rare
			// breaking ties in the opposite direction.
			if (s_isAscendingOrder == true)
			{
				retList = retList.OrderByDescending(a => a.rare).OrderBy(a => a.item_type).OrderBy(a => a.item_id).ToList();
			}
			else
			{
				retList = retList.OrderBy(a => a.rare).OrderByDescending(a => a.item_type).OrderByDescending(a => a.item_id).ToList();
			}
			
		}

		return retList;
	}

	/// <summary>
	/// Saves the flags as a count under key plus one 0/1 entry per flag under key + index, for
	/// example "eq0" to "eq17" for key "eq". EquipFilter must hold at least 18 entries.
	/// </summary>
	public static void SaveEquipFilter(string key)
	{
		if (string.IsNullOrEmpty(key)) { return; }

		// When an earlier save stored a larger count, for example 20, the extra entries "eq18" and
		// "eq19" are deleted before the count is reset to 18.
		if (PlayerPrefs.GetInt(key, 18) > 18)
		{
			for (int i = 18; i < PlayerPrefs.GetInt(key); i++)
			{
				PlayerPrefs.DeleteKey(key + i);
			}
		}

		PlayerPrefs.SetInt(key, 18);

		for (int i = 0; i < 18; i++)
		{
			PlayerPrefs.SetInt(key + i, EquipFilter[i] ? 1 : 0);
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Same layout as SaveEquipFilter with 9 entries; ElementFilter must hold at least 9.
	/// </summary>
	public static void SaveElementFilter(string key)
    {
		if (string.IsNullOrEmpty(key)) { return; }

		if (PlayerPrefs.GetInt(key, 9) > 9)
		{
			for (int i = 9; i < PlayerPrefs.GetInt(key); i++)
			{
				PlayerPrefs.DeleteKey(key + i);
			}
		}

		PlayerPrefs.SetInt(key, 9);

		for (int i = 0; i < 9; i++)
		{
			PlayerPrefs.SetInt(key + i, ElementFilter[i] ? 1 : 0);
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Returns an 18-entry array. A missing key gives all false; otherwise the first min(stored
	/// count, 18) entries are read, and only a stored 1 counts as true.
	/// </summary>
	public static bool[] LoadEquipFilter(string key)
	{
		if (string.IsNullOrEmpty(key) || !PlayerPrefs.HasKey(key)) { return new bool[18]; }

		bool[] filter = new bool[18];
		// A stored count of 9, for example, fills entries 0 to 8 and leaves 9 to 17 false.
		for (int i = 0; i < PlayerPrefs.GetInt(key); ++i)
		{
			if (i >= filter.Length) { break; }
			filter[i] = PlayerPrefs.GetInt(key + i) == 1;
		}

		return filter;
	}

	/// <summary>
	/// Element counterpart of LoadEquipFilter, reading at most 9 entries into a 9-entry array.
	/// </summary>
	public static bool[] LoadElementFilter(string key)
	{
		if (string.IsNullOrEmpty(key) || !PlayerPrefs.HasKey(key)) { return new bool[9]; }

		bool[] filter = new bool[9];
		for (int i = 0; i < PlayerPrefs.GetInt(key); ++i)
		{
			if (i >= filter.Length) { break; }
			filter[i] = PlayerPrefs.GetInt(key + i) == 1;
		}

		return filter;
	}
}
