/*
 * Runs one scrollable grid of unit icons. SetData resets all state, stores the unit list and
 * builds a scroll list controller from the icon template. Icons then report taps through
 * IconSelect and IconPress, which update the state here and have UnitIconGroupManager copy it into
 * its static fields. The sort and filter buttons start coroutines that open the shared dialog and
 * wait for it to close. Only if the dialog reports a change do they re-sort the list in place or
 * refresh the scroll list. m_selectUnit and m_selectUnitIcon are parallel lists kept at matching
 * indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class UnitIconGroup : MonoBehaviour {
	public GameObject m_unitIcon;
	public GameObject m_iconParent;

	public bool m_iconSelected;

	public bool m_iconPressed;
	public GlobalData.UnitData m_pressUnit;
	public UnitIcon m_pressUnitIcon;

	public List<GlobalData.UnitData> m_unitList;
	public List<GlobalData.UnitData> m_selectUnit;
	public List<UnitIcon> m_selectUnitIcon;

	public List<ulong> m_disablepCardId;

	/// <summary>
	/// Cap on how many units IconSelect will hold; set by SetData, so a value of zero blocks every
	/// new selection.
	/// </summary>
	private int m_unitSelectMax;

	private const int ICON_SPACE = 12;
	private const int ICON_NUM_ROW = 6;

	public Button m_filterBtn;
	public Sprite m_filterOnNormalSprite;
	public Sprite m_filterOnHighLightSprite;
	public Sprite m_filterOffNormalSprite;
	public Sprite m_filterOffHighLightSprite;

	public Button m_sortBtn;
	public Image m_sortOrderBtnImg;
	public Sprite m_sortAscSprite;
	public Sprite m_sortDscSprite;

	public RectTransform m_contentRect;

	public GameObject m_scrollView;

	private IEnumerator m_curCorutine;

	public Text m_sortText;
	public Text m_unitCountText;
	public Text m_cautionText;

	public UnitListSortFirterDlg.SORT_STATE m_sortState;
	private bool m_isAsc;
	public UnitListSortFirterDlg.FILTER_STATE[] m_filterState;

	public UnitIcon.INFO_TYPE m_infoType;

	public bool m_isForm;

	private ScrollListContentController m_scrollListController;

	private int ICON_CREATE_MAX = 30;

	void Start () {
		
	}

	/// <summary>
	/// Clears selection and press state, destroys existing icons and resets sort and filter. The
	/// ascending flag is read from the shared dialog manager, so the chosen order carries over to
	/// each new group.
	/// </summary>
	public void Init () {
		m_iconSelected = false;
		m_iconPressed = false;

		GameObject unitIconParent = m_iconParent;
		GameObjectEx.DestroyChildObject (unitIconParent);
		// Destroy only takes effect at the end of the frame, so detaching makes the child count
		// drop to zero at once.
		unitIconParent.transform.DetachChildren ();

		m_pressUnit = null;
		m_pressUnitIcon = null;

		m_selectUnit = new List<GlobalData.UnitData>();
		m_selectUnitIcon = new List<UnitIcon>();

		m_curCorutine = null;

		m_sortState = UnitListSortFirterDlg.SORT_STATE.NONE;
		m_filterState = null;
		m_isAsc = UnitListSortFilterDlgManager.s_isAscendingOrder;
		m_sortOrderBtnImg.sprite = m_isAsc ? m_sortAscSprite : m_sortDscSprite;

		m_disablepCardId = null;
	}
	
	public void SetData (List<GlobalData.UnitData> data, int selectMax, bool isForm, UnitIcon.INFO_TYPE info_type
						, UnitListSortFirterDlg.SORT_STATE sort_state, UnitListSortFirterDlg.FILTER_STATE[] filter
						, LIST_TYPE list_type, List<ulong> disable_pcard_id) {

		// Init runs first, so any selection from an earlier list is dropped.
		Init ();

		m_unitList = data;

		// Scrolls the content back to the top for the new list.
		var anchorPos = m_contentRect.anchoredPosition;
		anchorPos.y = 0;
		m_contentRect.anchoredPosition = anchorPos;

		m_unitSelectMax = selectMax;
		if (m_curCorutine != null) {
			StopCoroutine (m_curCorutine);
		}

		m_sortState = sort_state;
		m_filterState = filter;
		m_isForm = isForm;
		m_infoType = info_type;
		m_disablepCardId = disable_pcard_id;
		// Sort and filter changes later only call UpdateList on this controller instead of
		// rebuilding it.
		m_scrollListController = ScrollListHandler.SetupScrollList (this, m_unitIcon, ScrollListHandler.TemplateTypes.ListUnitIcon, m_iconParent.transform, 6, 256, 288, ICON_SPACE);

		m_sortText.text = UnitListSortFirterDlg.SORT_STATE_STRING [(int)sort_state];
		// Shows, for example, "12/200": the list length over the user's unit cap.
		m_unitCountText.text = data.Count.ToString () + '/' + GlobalData.GetUserUnitMax ().ToString ();

		// The caution shows only for an empty list, and its text is picked by list_type, so
		// LIST_TYPE order must match m_cautionString.
		m_cautionText.gameObject.SetActive (data.Count == 0);
		m_cautionText.text = m_cautionString [(int)list_type];
	}

	public void SelectReset () {
		if (m_selectUnit != null) {
			m_selectUnit.Clear ();
		}
		if (m_selectUnitIcon != null) {
			m_selectUnitIcon.Clear ();
		}
		m_iconSelected = false;
	}

	public void DestoryUnitIcon () {
		var parent = m_iconParent;
		for (int i = 0; i < parent.transform.childCount; i++) {
			Destroy (parent.transform.GetChild (i).gameObject);
		}
		parent.transform.DetachChildren ();
	}

	/// <summary>
	/// Toggles a unit, matching by pcard_id. A unit already selected is removed from both lists at
	/// the same index; any other unit is added only while the count is below m_unitSelectMax.
	/// Returns true whenever the unit was not selected before, even when the cap kept it out. For
	/// example, with a max of 1 and one unit held, tapping a second unit returns true but changes
	/// nothing.
	/// </summary>
	public bool IconSelect (GlobalData.UnitData unit, UnitIcon obj) {

		m_iconSelected = true;
		bool notSelect = true;
		for (int i = 0; i < m_selectUnit.Count; i++) {
			if (m_selectUnit[i].pcard_id == unit.pcard_id) {
				m_selectUnit.RemoveAt (i);
				m_selectUnitIcon.RemoveAt (i);
				notSelect = false;
				break;
			}
		}

		if (notSelect) {
			if (m_selectUnit.Count < m_unitSelectMax) {
				m_selectUnit.Add(unit);
				m_selectUnitIcon.Add(obj);
			}
		}

		// Pushes the new selection into the manager's static fields.
		UnitIconGroupManager.IconSelect();

		return notSelect;
	}

	public void IconPress (GlobalData.UnitData unit, UnitIcon icon) {
		m_iconPressed = true;
		m_pressUnit = unit;
		m_pressUnitIcon = icon;

		UnitIconGroupManager.IconPress();
	}

	/// <summary>
	/// Compares by pcard_id, so a different UnitData object for the same card still counts as
	/// selected.
	/// </summary>
	public bool IsSelectedUnit (GlobalData.UnitData unit) {
		for (int i = 0; i < m_selectUnit.Count; i++) {
			if (m_selectUnit[i].pcard_id == unit.pcard_id) {
				return true;
			}
		}

		return false;
	}

	public void ChangeFilterBtnSprite (bool on) {
		m_filterBtn.GetComponent<Image> ().sprite = UnitListSortFilterDlgManager.FilterSprite;
		m_filterBtn.spriteState = UnitListSortFilterDlgManager.FilterSpriteState;
	}

	/// <summary>
	/// Flips ascending or descending and stores the result in the dialog manager so later groups
	/// start with it. Then it logs the change and re-sorts.
	/// </summary>
	public void SetSortOrder () {
		m_isAsc = !m_isAsc;
		UnitListSortFilterDlgManager.s_isAscendingOrder = m_isAsc;
		EventLog.Log(
			"SetUnitSortOrder",
			new Dictionary<string, object>(){
				{ "Ascending", UnitListSortFilterDlgManager.s_isAscendingOrder },
				{ "From", "MainUnitDialog" },
			});
		m_sortOrderBtnImg.sprite = UnitListSortFilterDlgManager.OrderSprite;
		SetSort();
	}

	public void ClickSortBtn () {
		StartCoroutine (SortWait());
	}

	public void ClickFilterBtn () {
		StartCoroutine (FilterWait());
	}

	/// <summary>
	/// Sorts m_unitList in place. If the dialog manager names a top pcard_id, that unit is moved to
	/// index 0; opening a group resets that id to 0, which turns this off.
	/// </summary>
	void SetSort () {
		GlobalData.UnitListSort(m_unitList, m_sortState, m_isAsc);
		m_sortText.text = UnitListSortFirterDlg.SORT_STATE_STRING[(int)m_sortState];

		if (UnitListSortFilterDlgManager.m_topPcard_id != 0) {
			for (int i = 0; i < m_unitList.Count; i++) {
				if (m_unitList[i].pcard_id == UnitListSortFilterDlgManager.m_topPcard_id) {
					var unit = m_unitList[i];
					m_unitList.Remove (m_unitList [i]);
					m_unitList.Insert (0, unit);
					break;
				}
			}
		}

		m_sortBtn.GetComponent<Image> ().sprite = UnitListSortFilterDlgManager.SortSprite;
		m_sortBtn.spriteState = UnitListSortFilterDlgManager.SortSpriteState;
		if (m_scrollListController != null) {
			m_scrollListController.UpdateList ();
		}
	}

	void SetFilter () {
		if (m_scrollListController != null) {
			m_scrollListController.UpdateList ();
		}

		// A filter counts as active unless it is null or the single entry NONE.
		if (m_filterState != null && !(m_filterState.Length == 1 && m_filterState[0] == UnitListSortFirterDlg.FILTER_STATE.NONE)) {
			ChangeFilterBtnSprite (true);
		}
		else {
			ChangeFilterBtnSprite (false);
		}
	}

	public void ClickReturnBtn () {
		UnitIconGroupManager.ClickReturnBtn();
	}

	/// <summary>
	/// Opens the sort dialog and yields a frame at a time until it closes. The sort is applied only
	/// when IsUpdate is set, so closing without a change leaves the list as it was.
	/// </summary>
	IEnumerator SortWait () {

		UnitListSortFilterDlgManager.OpenSortDlg (m_sortState);

		while (UnitListSortFilterDlgManager.IsOpen) {
			yield return null;
		}

		if (UnitListSortFilterDlgManager.IsUpdate) {
			m_sortState = UnitListSortFilterDlgManager.SortState;
			SetSort ();
		}

		yield return null;
	}

	IEnumerator FilterWait () {

		UnitListSortFilterDlgManager.OpenFirterDlg (m_filterState);

		while (UnitListSortFilterDlgManager.IsOpen) {
			yield return null;
		}

		if (UnitListSortFilterDlgManager.IsUpdate) {
			m_filterState = UnitListSortFilterDlgManager.FilterState; 
			SetFilter ();
		}

		yield return null;
	}


	/// <summary>
	/// Each value indexes m_cautionString, so the two must stay in the same order.
	/// </summary>
	public enum LIST_TYPE {
		NORMAL				= 0,
		TRINING				,
		EVOLUTION			,
		LIMIT_BREAK			,
		SKILL				,
		SKILL_SP			,
		SKILL_SP_M
	}
	private string[] m_cautionString = { "表示可能なユニットがいません。",
		"レベルアップが可能なユニットがいません。",
		"進化可能なユニットがいません。",
		"限界突破が可能なユニットがいません。",
		"スキル覚醒可能なユニットがいません。",
		"必殺技覚醒可能なユニットがいません。",
		"必殺技強化の素材として\n利用可能なユニットがいません。"
	};
}
