/*
 * Drives a character-change page that shows the player's units and opens a character info dialog
 * for the one tapped. Start plays the formation music and calls Active, which installs Init as the
 * current state; Update runs whatever updater BaseMain currently holds. ClickListBtn shows the
 * unit selector, builds a sorted and filtered list, and switches to UnitListWait. That state polls
 * UnitIconGroupManager for a pressed or selected icon. ClickReturnBtn closes the list, reloads the
 * home unit's standing image, and hides the selector.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクター変更ページ
/// </summary>
public class ChangeStandChara : BaseMain
{
    public StandCharacter m_standCharMng; //.. 立ち絵の使用
    public GameObject m_unitSelectMng;

    private bool                            m_isAscendingOrder; //.. デフォは false
    public UnitListSortFirterDlg.SORT_STATE m_unitListSortState;

    public UnitListSortFirterDlg.FILTER_STATE[] m_unitListFilterState;

    /// <summary>
    /// This value marks "no formation slot chosen"; SetUnitList and CheckUnitListEnableFilter skip
    /// all slot logic while the field equals it.
    /// </summary>
    private int m_selectMember = (int)((uint)~(uint)0 >> 4); //.. デフォ値は 0xFFFFFFF

	protected enum STATE
	{
		NONE = 0,
		INIT,
		LOAD_WAIT,
        MENU_WAIT,
        PLAYER_CONTROL_WAIT,
		UNIT_LIST_WAIT,
        CHECK_FORMATION_EFFECT,
	}
    void Start()
    {
        AudioMain.PlayBGM(AudioMain.BGM.FORMATION, true, 0, true, 0, false, false, false);
        Active();
    }

	// Update is called once per frame
    void Update()
    {
        if (GetUpdater != null)
        {
            GetUpdater();
        }
	}

    public override void Active()
    {
        // Init is paired with STATE.INIT here, and Update then reaches it through GetUpdater.
        SetState(Init, (int)STATE.INIT);


    }

    private void Init()
    {
        // Each Active call resets sorting to ascending by NEW, clears the slot choice and drops
        // all filters, so the list always opens from these defaults.
        m_isAscendingOrder = true;
        m_selectMember = (int)((uint)~(uint)0 >> 4);
        m_unitListSortState = UnitListSortFirterDlg.SORT_STATE.NEW;
        m_unitListFilterState = null;
    }
    
    void MenuWait()
    {


    }
    
    void UnitListWait()
    {
        // A press wins over a selection in the same frame. The press flag is cleared by hand,
        // while a selection opens only its first unit and is then cleared with SelectClear.
        if (UnitIconGroupManager.IconPressed)
        {
            UnitIconGroupManager.IconPressed = false;
            OpenCharInfoDlg(UnitIconGroupManager.PressUnit, UnitIconGroupManager.PressUnitIcon);
        }
        else if (UnitIconGroupManager.IconSelected)
        {
            OpenCharInfoDlg(UnitIconGroupManager.SelectUnit[0], UnitIconGroupManager.SelectUnitIcon[0]);
            UnitIconGroupManager.SelectClear();
            
        }
    }

    /// <summary>
    /// キャラ情報を表示する
    /// </summary>
    public void OpenCharInfoDlg(GlobalData.UnitData data, UnitIcon icon)
    {
        CharInformationDlgManager.OpenCharInformationDlg(data, icon, false, null);
    }

    public void SetUnitList()
    {
        // The global list is sorted in place first, so GetUnitListData returns it already ordered
        // and the loop below keeps that order.
        GlobalData.UnitListSort(m_unitListSortState, m_isAscendingOrder);

        List<GlobalData.UnitData> targetList = GlobalData.GetUnitListData();
        List<GlobalData.UnitData> viewList = new List<GlobalData.UnitData>(); //.. 選択しているキャラを最初に出し、その後重複のないキャラを表示する
        int viewCount = 0;
        GlobalData.UserFormationData userFormation = GlobalData.GetUserFormationForwardData();
        for (int i = 0; i < targetList.Count; i++)
        {
            if (CheckUnitListEnableFilter(targetList[i]))
            {
                // When a slot is chosen, the unit now in that slot is inserted at index 0 so it is
                // shown first; every other passing unit keeps its sorted position.
                if (m_selectMember != (int)((uint)~(uint)0 >> 4))
                {
                    if (targetList[i].pcard_id != userFormation.pcard_id[m_selectMember])
                    {
                        viewList.Add(targetList[i]);
                    }
                    else
                    {
                        viewList.Insert(0, targetList[i]);
                    }
                }
                else
                {
                    viewList.Add(targetList[i]);
                }
                viewCount++;
            }
        }

        UnitIconGroupManager.OpenUnitIconGroup(viewList, 1, true, UnitIcon.INFO_TYPE.NORMAL, m_unitListSortState, m_unitListFilterState, UnitIconGroup.LIST_TYPE.NORMAL, null);
    }
	
    public void ClickReturnBtn()
    {
        UnitIconGroupManager.CloseUnitIconGroup();

        {
            {
                GlobalData.UnitData unit = GlobalData.GetUserHomeUnit();
                if (unit != null)
                {
                    // Reloads the home unit's standing image together with its equipped costume,
                    // so the page shows the home character again after the list closes.
                    StartCoroutine(m_standCharMng.StartLoadData(
                        unit.stand_img
                        ,0
                        ,GlobalData.GetCostumeStandImageName(unit.equip_pcostume_id)
                    ));
                }
            }
        }

        m_unitSelectMng.SetActive(false);
    }

    public void ClickListBtn()
    {
        m_unitSelectMng.SetActive(true);
            {
                List<GlobalData.UnitData> unit_list = GlobalData.GetUnitListData();
                // ユニットリスト設定
                SetUnitList();
            }


        // Only after the list is built does the updater switch to UnitListWait, which then watches
        // the icons.
        SetState(UnitListWait, (int)STATE.UNIT_LIST_WAIT);
    }
    
    /// <summary>
    /// Returns true for every unit when no slot is chosen. Otherwise it returns false for any unit
    /// whose card_id matches a formation member (slots holding pcard_id 0 are skipped), except the
    /// unit in the chosen slot itself. Example: formation {12, 0, 30} with slot 0 chosen: pcard 12
    /// matches its own card_id but is let back in, while another copy of the same card is hidden.
    /// </summary>
    public bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
    {
        bool ret = true;
        if (m_selectMember != (int)((uint)~(uint)0 >> 4))
        {
            GlobalData.UserFormationData userFormation = GlobalData.GetUserFormationForwardData();
            for (int j = 0; j < userFormation.pcard_id.Length; j++)
            {
                if (userFormation.pcard_id[j] != 0)
                {
                    GlobalData.UnitData checkunit = GlobalData.GetUnitData(userFormation.pcard_id[j]);
                    if (checkunit.card_id == unit.card_id)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            // This check comes after the loop so it overrides the duplicate test for the slot's
            // current occupant.
            if (unit.pcard_id == userFormation.pcard_id[m_selectMember])
            {
                ret = true;
            }
        }

        return ret;
    }
}
