/*
 * Builds and manages the scrolling list of friend slots on the quest screen. SetData instantiates
 * one slot prefab per friend that has a unit, sizes the parent to fit and places the slots in a
 * single column. UpdateLisSortFilter reorders the slots by card id, applies the filter, then hides
 * slots outside the scroll view. Selection and dialog actions are passed on to QuestMain.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class QuestFriendSelectMng : MonoBehaviour
{

    public QuestMain m_questMain;

    public GameObject m_friendSlotParent;

    public GameObject m_friendSlotPrefab;

    public GameObject m_unitSortFilterDlg;

    public UnitListSortFirterDlg.SORT_STATE m_unitListSortState = UnitListSortFirterDlg.SORT_STATE.NEW;

    public UnitListSortFirterDlg.FILTER_STATE[] m_unitListFilterState;
    public GameObject m_scrollView;


    const int ICON_SPACE = 12;
    const int ICON_NUM_ROW = 1;

    void Start() {
    }

    void Update() {

    }

    public void Init() {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and every index remains valid.
        for( int i=0; i<m_friendSlotParent.transform.childCount; i++ ) {
            Destroy(GameObjectEx.GetChild(m_friendSlotParent, i));
        }
        m_unitSortFilterDlg.SetActive(false);
    }

    public void SetData( GlobalData.FriendData[] data ) {
        if (data == null) {
            return;
        }
        int row_num=0;
        for(int i=0;i<data.Length;i++) {
            if (data[i].unit != null) {
                row_num++;
            }
        }

        // Rounds the slot count up to whole rows; with ICON_NUM_ROW at 1 this equals the slot
        // count.
        row_num = (row_num / ICON_NUM_ROW) + (row_num % ICON_NUM_ROW != 0 ? 1 : 0);
	
		// E.g. five friends with units and a 100-high prefab give 5*100 + 5*12 = 560 for the
		// parent height.
		int height = row_num * (int)(m_friendSlotPrefab.GetComponent<RectTransform>().sizeDelta.y);
        height += row_num * ICON_SPACE;

        Vector2 sizeDelta = m_friendSlotParent.GetComponent<RectTransform>().sizeDelta;
		sizeDelta.y = height;
        m_friendSlotParent.GetComponent<RectTransform>().sizeDelta = sizeDelta;


        // slot_idx counts only placed slots, so friends without a unit leave no gap in the layout.
        int slot_idx = 0;
        for( int i=0; i<data.Length; i++ ) {
            if (data[i].unit == null) {
                continue;
            }
            var item = Instantiate( m_friendSlotPrefab );
			item.GetComponent<QuestFriendSlot>().Init();
            item.GetComponent<QuestFriendSlot>().SetData(this, data[i], true);

            GameObjectEx.SetParent(item, m_friendSlotParent, false);

			Vector2 anchoredPosition;
            // E.g. slot_idx 2 gives column 0 and row 2, so for a 100-high slot x is 0 and y is
            // -(2*100 + 2*12) = -224.
            int icon_num_row = slot_idx % ICON_NUM_ROW;
            int icon_row = slot_idx / ICON_NUM_ROW;
            anchoredPosition.x = item.GetComponent<RectTransform>().sizeDelta.x * icon_num_row + ICON_SPACE * icon_num_row;
			anchoredPosition.y = - item.GetComponent<RectTransform>().sizeDelta.y * icon_row - ICON_SPACE * icon_row;
            slot_idx++;
            
			item.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }
    }

    public void OpenFriendList() {
        // Resets sorting to NEW and clears the filter before refreshing the list.
        m_unitListSortState = UnitListSortFirterDlg.SORT_STATE.NEW;
        m_unitListFilterState = null;
        UpdateLisSortFilter();
    }

    public void CloseFriendList() {
        m_questMain.CloseFriendList();
    }

    public void SelectFriend( GlobalData.FriendData data ) {
        m_questMain.SelectFriend( data );
    }

    public void OpenFriendCharInfoDlg( GlobalData.FriendData data ) {
        m_questMain.OpenFriendCharInfoDlg( data );
    }

    public void OpenUnitListSortFilterDlg() {
        m_unitSortFilterDlg.SetActive(true);
        m_unitSortFilterDlg.GetComponent<UnitListSortFirterDlg>().OpenSortDlg(this.m_unitListSortState);
    }

    public void CloseUnitListSortFilterDlg() {
        m_unitSortFilterDlg.SetActive(false);
        // Copies the dialog's chosen sort and filter states back after hiding it, then refreshes
        // the list.
        m_unitListSortState = m_unitSortFilterDlg.GetComponent<UnitListSortFirterDlg>().m_sortState;
        m_unitListFilterState = m_unitSortFilterDlg.GetComponent<UnitListSortFirterDlg>().m_filterState;
        UpdateLisSortFilter();
    }


    /// <summary>
    /// Every child must carry a QuestFriendSlot whose FriendData has a unit; SetData only creates
    /// slots for such friends.
    /// </summary>
    public void UpdateLisSortFilter() {
        if (m_friendSlotParent.transform.childCount > 0) {
            List<Transform> list = new List<Transform>();
            int listSize = m_friendSlotParent.transform.childCount;
            for (int i = 0; i < m_friendSlotParent.transform.childCount; i++) {
                list.Add(m_friendSlotParent.transform.GetChild(i));
            }
            // Sorts ascending by card_id, e.g. cards 30, 10, 20 become 10, 20, 30.
            list.Sort(
            delegate (Transform x, Transform y) {
                    return (int)(x.GetComponent<QuestFriendSlot>().FriendData.unit.card_id - y.GetComponent<QuestFriendSlot>().FriendData.unit.card_id);
            }
            );
            

            // Moving each transform to the last index, in sorted order, leaves the children in
            // that order.
            foreach (Transform t in list) {
                t.SetSiblingIndex(listSize - 1);
            }

            // CheckUnitListEnableFilter returns true for every unit, so this loop activates all
            // slots.
            for (int i = 0; i < m_friendSlotParent.transform.childCount; i++) {
                GameObjectEx.GetChild(m_friendSlotParent, i).SetActive(
                    CheckUnitListEnableFilter(GameObjectEx.GetChild(m_friendSlotParent, i).GetComponent<QuestFriendSlot>().FriendData.unit));
            }

        }
        // WaightSaving then replaces the active state set above with visibility inside the scroll
        // view.
        WaightSaving();
    }

    public bool CheckUnitListEnableFilter(GlobalData.UnitData unit) {
        bool ret = true;

        return ret;
    }

    public void WaightSaving () {
        for( int i=0; i<m_friendSlotParent.transform.childCount; i++ ) {
            GameObject gObj = GameObjectEx.GetChild(m_friendSlotParent, i);
            // A slot stays active only while its rect is visible within the scroll view's world
            // rect, and its icons are switched to match.
            Rect rect = m_scrollView.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            gObj.SetActive( gObj.GetComponent<RectTransform>().IsVisibleFrom(rect) );
            gObj.GetComponent<QuestFriendSlot>().SetActiveIcon(gObj.activeSelf);
        }
    }

}
