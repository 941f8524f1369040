/*
 * Drives a three-step equipment screen (pick a unit, then an equipment type, then an item), with
 * m_state recording the current step. Update polls the shared EquipListMng list and the left panel
 * each frame while the parent EquipMultiUIMng is in CHANGE state, and passes any selection to
 * SelectUnit, SelectType or SelectEquip. SelectEquip starts ConfirmationDlgWait, which asks the
 * player, writes the slot into GlobalData, sends all four slots to the server and then returns to
 * type selection through UpdateUnit. ClickReturnBtn walks the steps backwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EquipSetMng : MonoBehaviour {

    public GlobalData.UnitData m_selectUnitData = null;
    public GlobalData.EQUIP_TYPE m_selectType = GlobalData.EQUIP_TYPE.NONE;
    
    public GameObject m_listObj = null;
    public GameObject m_setObj = null;

    public Image m_preItemIcon = null;
    public Text m_preItemName = null;
    public GameObject m_preMainStatusObj = null;
    public GameObject m_preSubStatusObj1 = null;
    public GameObject m_preSubStatusObj2 = null;
    public GameObject m_preSubStatusObj3 = null;

    public Image m_postItemIcon = null;
    public Text m_postItemName = null;
    public GameObject m_postMainStatusObj = null;
    public GameObject m_postSubStatusObj1 = null;
    public GameObject m_postSubStatusObj2 = null;
    public GameObject m_postSubStatusObj3 = null;

    public EquipLeftObjMng m_equipLeftObjMng = null;

    public enum STATE {
        NONE = 0,
        SELECT_UNIT,
        SELECT_TYPE,
        SELECT_EQUIP,
        SET_EQUIP,
    }
    /// <summary>
    /// Current step. It is NONE after Init, and in that state Update acts on nothing.
    /// </summary>
    private STATE m_state = STATE.NONE;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
        // Nothing is polled unless the parent component is in CHANGE state, so selections made
        // meanwhile stay in the list until then.
        if (this.transform.gameObject.GetComponent<EquipMultiUIMng>().State != EquipMultiUIMng.STATE.CHANGE) {
            return;
        }

        if (m_state == STATE.SELECT_UNIT) { 
            if (m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList.Count > 0) {
                GlobalData.UnitData selectUnit = GlobalData.GetUnitData(m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList[0]);
                if(selectUnit != null) {
                    SelectUnit(selectUnit);
                }
                // The selection is cleared after each consumed pick, even when the id gives no
                // unit, so the same selection is not handled again on the next frame.
                m_listObj.GetComponent<EquipListMng>().SelectClear();
            }
        }
        else if(m_state == STATE.SELECT_EQUIP) {
            // A type change on the left panel takes priority over an item picked in the list
            // during the same frame.
            if(m_equipLeftObjMng.m_selectType != m_selectType) {
                SelectType(m_equipLeftObjMng.m_selectType);
            }
            else {
                if (m_listObj.GetComponent<EquipListMng>().m_selectItemIdList.Count > 0) {
                    SelectEquip(m_listObj.GetComponent<EquipListMng>().m_selectItemIdList[0]);
                    m_listObj.GetComponent<EquipListMng>().SelectClear();
                }
            }
        }
        else if(m_state == STATE.SELECT_TYPE) {
            if(m_equipLeftObjMng.m_selectType != GlobalData.EQUIP_TYPE.NONE) {
                SelectType(m_equipLeftObjMng.m_selectType);
            }
            else {
                // With no type chosen yet, picking another unit in the list switches the selected
                // unit and stays at the type step.
                if (m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList.Count > 0) {
                    GlobalData.UnitData selectUnit = GlobalData.GetUnitData(m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList[0]);
                    if (selectUnit != null) {
                        SelectUnit(selectUnit);
                    }
                    m_listObj.GetComponent<EquipListMng>().SelectClear();
                }
            }
        }
	}

    /// <summary>
    /// Full reset to NONE. Unlike OpenUI, it leaves the list without units, so Update has nothing
    /// to react to.
    /// </summary>
    public void Init() {
        m_listObj.GetComponent<EquipListMng>().Init();
        m_state = STATE.NONE;
        m_selectUnitData = null;
        m_selectType = GlobalData.EQUIP_TYPE.NONE;

        m_equipLeftObjMng.Init(false);
    }

    /// <summary>
    /// Starts at the unit step with the full unit list and no unit or type selected.
    /// </summary>
    public void OpenUI() {
        m_state = STATE.SELECT_UNIT;
        m_listObj.GetComponent<EquipListMng>().Init();
        m_listObj.GetComponent<EquipListMng>().SetUnitList(GlobalData.GetUnitListData());
        m_equipLeftObjMng.Init(false);
        m_selectUnitData = null;
        m_selectType = GlobalData.EQUIP_TYPE.NONE;
    }

    public void SelectUnit(GlobalData.UnitData unit) {
        m_selectUnitData = unit;

        m_state = STATE.SELECT_TYPE;
        // Shows the unit's equipment on the left panel. The list still holds units, so another
        // unit can be picked at this step.
        m_equipLeftObjMng.SetData(unit, false);
    }

    /// <summary>
    /// Requires m_selectUnitData to be set, since the filter compares each item's owner with its
    /// pcard_id.
    /// </summary>
    public void SelectType(GlobalData.EQUIP_TYPE type) {
        m_selectType = type;
        m_state = STATE.SELECT_EQUIP;

        ulong equipNow = 0;
        List<GlobalData.EquipItemData> list = GlobalData.GetEquipListData();
        List<GlobalData.EquipItemData> setList = new List<GlobalData.EquipItemData>();
        for (int i = 0; i < list.Count; ++i) {
            if(list[i].type == type) {
                // Keeps items of this type that are either free or worn by the selected unit.
                // Items worn by other units are left out.
                if (!(GlobalData.IsEquipItem(list[i].pitem_id)) || GlobalData.GetEquipUnit(list[i].pitem_id) == m_selectUnitData.pcard_id) {
                    setList.Add(list[i]);
                    if(GlobalData.IsEquipItem(list[i].pitem_id)) {
                        // Remembers the item this unit already wears so the list can mark it. If
                        // several items match, the last one wins.
                        equipNow = list[i].pitem_id;
                    }
                }
            }
        }

        m_listObj.GetComponent<EquipListMng>().Init();
        m_listObj.GetComponent<EquipListMng>().SetEquipList(setList, 1, equipNow);

        m_equipLeftObjMng.SetEquipSelected(type);
    }

    /// <summary>
    /// Ignores ids that resolve to no item, or to an item whose type differs from the current step.
    /// </summary>
    public void SelectEquip(ulong pitemId) {
        GlobalData.EquipItemData setData = GlobalData.GetEquipData(pitemId);
        if(setData != null &&  setData.type == m_selectType) {
            // isChange is true only when the unit's slot for this type is occupied. Example: an
            // ATK slot holding 0 gives an equip prompt. A slot holding 42 with item 42 picked
            // gives a removal prompt. A slot holding 42 with item 57 picked gives a replace
            // prompt.
            bool isChange = false;
            // Each type maps to one slot: ATK to pitem_id0, GUARD to pitem_id1, BOOST to pitem_id2
            // and LIFE to pitem_id3. Any other type leaves isChange false.
            switch(m_selectType) {
                case GlobalData.EQUIP_TYPE.ATK:
                    isChange = (m_selectUnitData.pitem_id0 != 0) ? true : false;
                    break;
                case GlobalData.EQUIP_TYPE.GUARD:
                    isChange = (m_selectUnitData.pitem_id1 != 0) ? true : false;
                    break;
                case GlobalData.EQUIP_TYPE.BOOST:
                    isChange = (m_selectUnitData.pitem_id2 != 0) ? true : false;
                    break;
                case GlobalData.EQUIP_TYPE.LIFE:
                    isChange = (m_selectUnitData.pitem_id3 != 0) ? true : false;
                    break;
            }

            if(!isChange) {
                StartCoroutine(ConfirmationDlgWait(pitemId, false));
            }
            else {
                if(GlobalData.GetEquipUnit(pitemId) == m_selectUnitData.pcard_id) {
                    StartCoroutine(ConfirmationDlgWait(pitemId, false));
                }
                else {
                    StartCoroutine(ConfirmationDlgWait(pitemId, true));
                }
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine so frames keep running while the dialog is open. The item and its type
    /// are checked again here.
    /// </summary>
    public IEnumerator ConfirmationDlgWait(ulong pitemId, bool isChange) {
        GlobalData.EquipItemData data = GlobalData.GetEquipData(pitemId);
        if (data != null && data.type == m_selectType) {
            if (isChange) {
                ConfirmationDlg.OpenConfirmationDlg(data.name + "に入れ替えますか？");
            }
            else {
                // Picking the item the unit already wears toggles it off, so the prompt asks about
                // removal instead.
                if(GlobalData.GetEquipUnit(pitemId) != m_selectUnitData.pcard_id) {
                    ConfirmationDlg.OpenConfirmationDlg(data.name + "を装着します。\nよろしいですか？");
                }
                else {
                    ConfirmationDlg.OpenConfirmationDlg(data.name + "を外しますか？");
                }
            }

            // Polls once per frame until the dialog reports either confirm or cancel.
            while (!(ConfirmationDlg.IsComplete || ConfirmationDlg.IsCancel)) {
                yield return null;
            }

            if (ConfirmationDlg.IsComplete) {
                LoadWaitDlgManager.LoadStart(true, 0.5f);
                // The owner is read again after the dialog. An item not on this unit is put into
                // the type's slot; otherwise the slot is cleared by writing 0.
                if(GlobalData.GetEquipUnit(pitemId) != m_selectUnitData.pcard_id) {
                    GlobalData.UpdateUnitEquip(m_selectUnitData.pcard_id, pitemId, m_selectType);
                    GlobalData.UnitData unit = GlobalData.GetUnitData(m_selectUnitData.pcard_id);
                    // The unit is fetched again so the four slots sent to the server include the
                    // local update just made.
                    yield return ServerData.UnitEquip(unit.pcard_id, unit.pitem_id0, unit.pitem_id1, unit.pitem_id2, unit.pitem_id3);
                }
                else {
                    GlobalData.UpdateUnitEquip(m_selectUnitData.pcard_id, 0, m_selectType);
                    GlobalData.UnitData unit = GlobalData.GetUnitData(m_selectUnitData.pcard_id);
                    yield return ServerData.UnitEquip(unit.pcard_id, unit.pitem_id0, unit.pitem_id1, unit.pitem_id2, unit.pitem_id3);
                }
                // The loading overlay stays up until the server call has been waited on.
                LoadWaitDlgManager.LoadEnd();
            }
            else {
                if (m_state == STATE.SELECT_EQUIP) {
                    m_listObj.GetComponent<EquipListMng>().SelectClear();
                }
            }

            // Closes the dialog and returns to the type step for the same unit, whether the player
            // confirmed or cancelled.
            ConfirmationDlg.CloseConfirmationDlg();
            UpdateUnit();
        }
    }

    /// <summary>
    /// Returns true only from the unit step, after a full reset. From the type and item steps it
    /// goes back one step and returns false.
    /// </summary>
    public bool ClickReturnBtn() {
        if(m_state == STATE.SELECT_UNIT) {
            Init();
            return true;
        }
        else if(m_state == STATE.SELECT_TYPE) {
            m_state = STATE.SELECT_UNIT;
            m_listObj.GetComponent<EquipListMng>().Init();
            m_listObj.GetComponent<EquipListMng>().SetUnitList(GlobalData.GetUnitListData());
            m_equipLeftObjMng.Init(false);
            m_selectUnitData = null;
            m_selectType = GlobalData.EQUIP_TYPE.NONE;
        }
        else if(m_state == STATE.SELECT_EQUIP) {
            m_state = STATE.SELECT_TYPE;
            m_equipLeftObjMng.Init(false);
            // Back to the type step for the same unit, with the list showing units again as it
            // does after SelectUnit.
            m_equipLeftObjMng.SetData(m_selectUnitData, false);

            m_listObj.GetComponent<EquipListMng>().Init();
            m_listObj.GetComponent<EquipListMng>().SetUnitList(GlobalData.GetUnitListData());
        }
        else if(m_state == STATE.SET_EQUIP) {
            m_state = STATE.SELECT_EQUIP;
            ulong equipNow = 0;
            List<GlobalData.EquipItemData> list = GlobalData.GetEquipListData();
            List<GlobalData.EquipItemData> setList = new List<GlobalData.EquipItemData>();
            for (int i = 0; i < list.Count; ++i) {
                if (list[i].type != m_selectType) {
                    if (!(GlobalData.IsEquipItem(list[i].pitem_id)) || GlobalData.GetEquipUnit(list[i].pitem_id) == m_selectUnitData.pcard_id) {
                        setList.Add(list[i]);
                        if (GlobalData.IsEquipItem(list[i].pitem_id)) {
                            equipNow = list[i].pitem_id;
                        }
                    }
                }
            }

            m_listObj.GetComponent<EquipListMng>().Init();
            m_listObj.GetComponent<EquipListMng>().SetEquipList(setList, 1, equipNow);
        }

        return false;
    }

    /// <summary>
    /// Reloads the unit list and the left panel from GlobalData and drops the type choice, keeping
    /// the same unit selected.
    /// </summary>
    public void UpdateUnit() {
        m_listObj.GetComponent<EquipListMng>().Init();
        m_listObj.GetComponent<EquipListMng>().SetUnitList(GlobalData.GetUnitListData());
        m_equipLeftObjMng.Init(false);
        m_selectType = GlobalData.EQUIP_TYPE.NONE;
        m_state = STATE.SELECT_TYPE;
        m_equipLeftObjMng.SetData(m_selectUnitData, false);
    }
}
