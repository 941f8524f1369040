/*
 * Keeps one scene instance that hosts a UnitIconGroup as its first child and reaches it through
 * static methods. OpenUnitIconGroup clears earlier state and children, instantiates the group
 * prefab and passes it the data. The group then calls IconSelect and IconPress here, which copy
 * its selection and press fields into static fields for other code to read. Until Start has set
 * s_instance, every static call does nothing or returns false, and each one acts only on child 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitIconGroupManager : MonoBehaviour {
	/// <summary>
	/// The first instance to run Start is kept; any later ones are ignored.
	/// </summary>
	public static UnitIconGroupManager s_instance = null;

	public GameObject m_unitIconGroup;

	public static bool IconSelected;
	public static bool IconPressed;

	public static GlobalData.UnitData PressUnit;
	public static UnitIcon PressUnitIcon;

	/// <summary>
	/// After IconSelect these hold references to the group's own lists, so they change with the
	/// group until the next Init replaces them.
	/// </summary>
	public static List<GlobalData.UnitData> SelectUnit;
	public static List<UnitIcon> SelectUnitIcon;

	/// <summary>
	/// Set by ClickReturnBtn and cleared only by Init when a group opens.
	/// </summary>
	public static bool IsReturn;

	// Use this for initialization
	void Start () {
		if (s_instance == null) {
			s_instance = this;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Destroys any open group and resets every static field, giving a fresh start for
	/// OpenUnitIconGroup.
	/// </summary>
	void Init () {
		GameObjectEx.DestroyChildObject (gameObject);

		IconPressed = false;
		IconSelected = false;

		IsReturn = false;

		SelectUnit = null;
		SelectUnit = new List<GlobalData.UnitData> ();
		SelectUnitIcon = null;
		SelectUnitIcon = new List<UnitIcon> ();
	}

	public static void OpenUnitIconGroup (List<GlobalData.UnitData> data, int selectMax, bool isForm, UnitIcon.INFO_TYPE info_type
										  , UnitListSortFirterDlg.SORT_STATE sort_state, UnitListSortFirterDlg.FILTER_STATE[] filter
										  , UnitIconGroup.LIST_TYPE list_type = UnitIconGroup.LIST_TYPE.NORMAL, List<ulong> disable_pcard_id = null) {

		if (s_instance == null) {
			return;
		}
		s_instance.Init ();

		GameObject obj = Instantiate (s_instance.m_unitIconGroup) as GameObject;
		GameObjectEx.SetParent (obj, s_instance.gameObject, false);
		obj.GetComponent<UnitIconGroup> ().SetData (data, selectMax, isForm, info_type, sort_state, filter, list_type, disable_pcard_id);

		// Resets the pinned top unit so that SetSort stops moving it to the front.
		UnitListSortFilterDlgManager.m_topPcard_id = 0;

		// The filter button shows as on if any stored entry is not NONE; for example, an array
		// holding NONE plus one other state counts as on.
		if (UnitListSortFilterDlgManager.FilterState != null) {
			bool isSelect = false;
			for (int i = 0; i < UnitListSortFilterDlgManager.FilterState.Length; i++) {
				if (UnitListSortFilterDlgManager.FilterState[i] != UnitListSortFirterDlg.FILTER_STATE.NONE) {
					isSelect = true;
					break;
				}
			}
			ChangeFilterBtnSprite (isSelect);
		}
		else {
			ChangeFilterBtnSprite (false);
		}
	}

	public static void CloseUnitIconGroup () {
		if (s_instance == null) {
			return;
		}

		// Destroys the icons first, then the group object itself.
		if (s_instance.gameObject.transform.childCount > 0) {
			s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().DestoryUnitIcon();
			GameObjectEx.DestroyChildObject (s_instance.gameObject);
		}
	}

	public static void SelectClear () {
		if (s_instance == null) {
			return;
		}

		if (s_instance.gameObject.transform.childCount > 0) {
			IconSelected = false;
			s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().SelectReset();
		}
	}

	public static void ChangeFilterBtnSprite (bool on) {
		if (s_instance == null) {
			return;
		}

		if (s_instance.gameObject.transform.childCount > 0) {
			s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().ChangeFilterBtnSprite(on);
		}
	}

	public static void IconSelect () {
		if (s_instance == null) {
			return;
		}

		if (s_instance.gameObject.transform.childCount > 0) {
			// Copies the group's flag and list references after each selection toggle.
			IconSelected = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_iconSelected;
			SelectUnit = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_selectUnit;
			SelectUnitIcon = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_selectUnitIcon;
		}
	}

	public static void IconPress () {
		if (s_instance == null) {
			return;
		}

		if (s_instance.gameObject.transform.childCount > 0) {
			IconPressed = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_iconPressed;
			PressUnit = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_pressUnit;
			PressUnitIcon = s_instance.gameObject.transform.GetChild(0).gameObject.GetComponent<UnitIconGroup>().m_pressUnitIcon;
		}
	}

	public static bool IsUnitIconGroupActive () {
		if (s_instance == null) {
			return false;
		}

		if (s_instance.gameObject.transform.childCount > 0) {
			return true;
		}

		return false;
	}

	public static void ClickReturnBtn() {
		if (s_instance == null) {
			return;
		}
		IsReturn = true;
	}
}
