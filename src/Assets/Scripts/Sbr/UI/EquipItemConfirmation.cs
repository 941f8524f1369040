/*
 * Shows the currently equipped item beside a candidate item, and previews the unit's stats with
 * that swap applied. Show copies the manager's current unit, replaces or clears the affected item
 * slot, and publishes the copy as the manager's NewStatsUnit. It then fills the two slot views.
 * While the screen is open, OpenConfirmation hides the sort bars and the scroll list;
 * CloseConfirmation restores them and clears the preview. Confirming only runs the callback, while
 * cancelling runs its callback and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EquipItemConfirmation : MonoBehaviour {
	[SerializeField]
	private EquipItemConfirmationSlot m_itemSlotOld;
	[SerializeField]
	private EquipItemConfirmationSlot m_itemSlotNew;

	[Space]
	[SerializeField]
	private GameObject m_unitSortContainer;
	[SerializeField]
	private GameObject m_itemSortContainer;
	[SerializeField]
	private GameObject m_scrollList;

	private EquipItemManager m_manager;
	private System.Action m_confirmedCallback;
	private System.Action m_cancelledCallback;
	/// <summary>
	/// Visibility each hidden object had before opening, keyed by the object; filled by
	/// OpenConfirmation and read back by CloseConfirmation.
	/// </summary>
	private Dictionary<GameObject, bool> m_objectStates;

	/// <summary>
	/// 確認画面の表示
	/// </summary>
	public void Show(EquipItemManager manager, GlobalData.EquipItemData itemOld, GlobalData.EquipItemData itemNew,  System.Action confirmedCallback, System.Action cancelledCallback = null) {
		// With nothing to compare, the screen is never opened and only the cancel callback runs.
		if(itemOld == null && itemNew == null) {
			if(cancelledCallback != null) cancelledCallback();
			return;
		}

		OpenConfirmation();
		m_manager = manager;
		m_confirmedCallback = confirmedCallback;
		m_cancelledCallback = cancelledCallback;

		// The same item on both sides is treated as unequipping, so the new side shows as empty
		// and the stat preview clears that slot.
		if(itemOld == itemNew) {
			itemNew = null;
		}

		// Copies the unit field by field, so the preview can change item ids without touching the
		// manager's CurrentUnit.
		GlobalData.UnitData newStatsUnit = new GlobalData.UnitData() {
			pcard_id = manager.CurrentUnit.pcard_id,
			exp = manager.CurrentUnit.exp,
			grow_id = manager.CurrentUnit.grow_id,
			base_atk = manager.CurrentUnit.base_atk,
			base_avoid = manager.CurrentUnit.base_avoid,
			base_def = manager.CurrentUnit.base_def,
			base_hp = manager.CurrentUnit.base_hp,
			base_luck = manager.CurrentUnit.base_luck,
			pitem_id0 = manager.CurrentUnit.pitem_id0,
			pitem_id1 = manager.CurrentUnit.pitem_id1,
			pitem_id2 = manager.CurrentUnit.pitem_id2,
			pitem_id3 = manager.CurrentUnit.pitem_id3,
		};
		// Each equipment type maps to one id field: ATK to pitem_id0, GUARD to pitem_id1, BOOST to
		// pitem_id2 and LIFE to pitem_id3; e.g. a new GUARD item replaces only pitem_id1.
		if(itemNew != null) {
			switch(itemNew.type) {
			case GlobalData.EQUIP_TYPE.ATK:
				newStatsUnit.pitem_id0 = itemNew.pitem_id;
				break;
			case GlobalData.EQUIP_TYPE.GUARD:
				newStatsUnit.pitem_id1 = itemNew.pitem_id;
				break;
			case GlobalData.EQUIP_TYPE.BOOST:
				newStatsUnit.pitem_id2 = itemNew.pitem_id;
				break;
			case GlobalData.EQUIP_TYPE.LIFE:
				newStatsUnit.pitem_id3 = itemNew.pitem_id;
				break;
			}
		}
		else {
			// itemOld is non-null here because the both-null case returned early; setting its slot
			// to 0 previews the unit with that item removed.
			switch(itemOld.type) {
			case GlobalData.EQUIP_TYPE.ATK:
				newStatsUnit.pitem_id0 = 0;
				break;
			case GlobalData.EQUIP_TYPE.GUARD:
				newStatsUnit.pitem_id1 = 0;
				break;
			case GlobalData.EQUIP_TYPE.BOOST:
				newStatsUnit.pitem_id2 = 0;
				break;
			case GlobalData.EQUIP_TYPE.LIFE:
				newStatsUnit.pitem_id3 = 0;
				break;
			}
		}
		m_manager.NewStatsUnit = newStatsUnit;

		if(itemOld == null) {
			m_itemSlotOld.ShowEmpty();
		}
		else {
			m_itemSlotOld.Set(manager, itemOld);
		}

		if(itemNew == null) {
			m_itemSlotNew.ShowEmpty();
		}
		else {
			m_itemSlotNew.Set(manager, itemNew);
		}
	}

	/// <summary>
	/// 確認画面を開く
	/// </summary>
	private void OpenConfirmation() {
		// Records each object's visibility before hiding it, so closing restores whatever was
		// showing rather than forcing everything on.
		m_objectStates = new Dictionary<GameObject, bool>();
		m_objectStates.Add(m_unitSortContainer, m_unitSortContainer.activeSelf);
		m_objectStates.Add(m_itemSortContainer, m_itemSortContainer.activeSelf);
		m_objectStates.Add(m_scrollList, m_scrollList.activeSelf);

		m_unitSortContainer.SetActive(false);
		m_itemSortContainer.SetActive(false);
		m_scrollList.SetActive(false);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 確認画面を閉じる
	/// </summary>
	public void CloseConfirmation() {
		m_confirmedCallback = null;
		m_cancelledCallback = null;
		// Clears the preview unit so the manager no longer holds the changed stats.
		m_manager.NewStatsUnit = null;
		gameObject.SetActive(false);

		m_unitSortContainer.SetActive(m_objectStates[m_unitSortContainer]);
		m_itemSortContainer.SetActive(m_objectStates[m_itemSortContainer]);
		m_scrollList.SetActive(m_objectStates[m_scrollList]);

		// Either slot raises this flag when an item was changed through its icon's long-press
		// details; only then is the content panel rebuilt.
		if(m_itemSlotOld.m_refreshContentOnClose || m_itemSlotNew.m_refreshContentOnClose) {
			m_manager.RefreshContentPanel();
		}
	}

	/// <summary>
	/// 確認ボタン押下コールバック
	/// </summary>
	public void OnConfirm() {
		// The screen stays open here; closing is left to the confirm callback or a later
		// CloseConfirmation call.
		if(m_confirmedCallback != null) m_confirmedCallback();
	}

	/// <summary>
	/// キャンセルボタン押下コールバック
	/// </summary>
	public void OnCancel() {
		if(m_cancelledCallback != null) m_cancelledCallback();
		// The callback runs before closing, because CloseConfirmation nulls the callbacks and
		// clears NewStatsUnit.
		CloseConfirmation();
	}
}
