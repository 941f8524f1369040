/*
 * Builds the unit picker for the remodel screen and reacts to taps on it. Init restores the sort
 * order, sort state and filter from PlayerPrefs, writing defaults when a key is absent, and
 * OnDestroy writes them back, so these settings carry over between visits. SetUnitList sorts the
 * global unit list, keeps the units that CheckUnitListEnableFilter accepts for RemodelMain's
 * current state, and opens the shared icon group with a pick limit and display type chosen from
 * that same state. Update polls static flags on UnitIconGroupManager every frame: a press opens
 * the character info dialog, and a selection is passed on to RemodelMain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RemodelUnitListMng : MonoBehaviour {

    public RemodelMain m_remodelMain;
    public RemodelUnitMng m_unitMng;
    public GameObject m_unitSelectMng;
    
    /// <summary>
    /// In the code here this is only ever set to NORMAL, in Init and OpenMainList.
    /// </summary>
    public LIST_TYPE m_listType;

    public GameObject m_multiSelectObj;
    public Text m_multiSelectNumText;
    public Button m_multiSelectBtn;

    /// <summary>　一時的に止めた状態の保存　ソートフラグをuintにして保存　</summary>
    private const string SORT_KEY_NAME = "SortStateRemodel";/// <summary>　一時的に止めた状態の保存　ソート順をint型で保存　</summary>
	  private const string ORDER_KEY_NAME = "isAscendingOrderRemodel";/// <summary>　一時的に止めた状態の保存　絞込みフラグをulongで保存 </summary>
	  private const string FILTER_KEY_NAME = "FilterStateRemodel";

    public enum LIST_TYPE
    {
        NORMAL,
    }
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        //アイコンをタッチしたとき
        if (UnitIconGroupManager.IconPressed)
        {
            // The press flag is cleared before the dialog opens, so one press is not handled again
            // on the next frame.
            UnitIconGroupManager.IconPressed = false;

            OpenCharInfoDlg(UnitIconGroupManager.PressUnit, UnitIconGroupManager.PressUnitIcon);
        }
        else if (UnitIconGroupManager.IconSelected)
        {
            // IconSelected is not reset here; in its default branch SelectUnit calls
            // UnitIconGroupManager.SelectClear instead.
            SelectUnit();
        }
	}

    void OnDestroy()
    {
        // The sort state is stored as its enum value cast to int, and Init casts it back. The
        // order is stored as 1 for ascending and 0 for descending.
        PlayerPrefs.SetInt(SORT_KEY_NAME, (int)UnitListSortFilterDlgManager.SortState);
        PlayerPrefs.Save();
        PlayerPrefs.SetInt(ORDER_KEY_NAME, UnitListSortFilterDlgManager.s_isAscendingOrder ? 1 : 0);
        PlayerPrefs.Save();
        UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
    }


    public void Init()
    {
        // With no stored order, the list defaults to descending, and 0 is written at once so the
        // next Init finds the key.
        if (!PlayerPrefs.HasKey(ORDER_KEY_NAME))
        {
            UnitListSortFilterDlgManager.s_isAscendingOrder = false;
            PlayerPrefs.SetInt(ORDER_KEY_NAME, 0);
            PlayerPrefs.Save();
        }
        else
        {
            // Any stored value other than 1 reads as descending.
            UnitListSortFilterDlgManager.s_isAscendingOrder = (PlayerPrefs.GetInt(ORDER_KEY_NAME) == 1) ? true : false;
        }

        // The list container stays hidden until OpenUnitListUI or OpenMainList shows it.
        m_unitSelectMng.SetActive(false);
        if (!PlayerPrefs.HasKey(SORT_KEY_NAME))
        {
            // With no stored sort, the state defaults to NEW and is saved straight away.
            UnitListSortFilterDlgManager.SortState = UnitListSortFirterDlg.SORT_STATE.NEW;
            PlayerPrefs.SetInt(SORT_KEY_NAME, (int)UnitListSortFilterDlgManager.SortState);
            PlayerPrefs.Save();
        }
        else
        {
            UnitListSortFilterDlgManager.SortState = (UnitListSortFirterDlg.SORT_STATE)PlayerPrefs.GetInt(SORT_KEY_NAME);
        }
        //フィルターの状態を読み込む、または保存
        if (!UnitListSortFilterDlgManager.IsSaveFilter(FILTER_KEY_NAME))
        {
            // With no saved filter, a null filter state is stored under the key so that later
            // calls load it.
            UnitListSortFilterDlgManager.FilterState = null;
            UnitListSortFilterDlgManager.SaveFilter(FILTER_KEY_NAME);
        }
        else
        {
            UnitListSortFilterDlgManager.LoadFilter(FILTER_KEY_NAME);
        }       

        m_listType = LIST_TYPE.NORMAL;

        m_multiSelectObj.SetActive(false);
    }

    public void SetData()
    {

    }

    public void SetUnitList()
    {
        // Sorting is requested before the list is read, so the icons appear in the current sort
        // order.
        GlobalData.UnitListSort(UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.s_isAscendingOrder);

        List<GlobalData.UnitData> list = GlobalData.GetUnitListData();

        // selectMax ends up equal to select_units.Count.
        int selectMax = 0;
        int i = 0;
        List<GlobalData.UnitData> select_units = new List<GlobalData.UnitData>();

        for (i = 0; i < list.Count; i++)
        {
            if (CheckUnitListEnableFilter(list[i]))
            {
                select_units.Add(list[i]);
                selectMax++;
            }
        }

        // Picking training materials allows up to 10 units at once, and every other state allows
        // 1.
        int selMaxNum = (m_remodelMain.RemodelState() == RemodelMain.STATE.UNIT_SELECT_TRAINING_MATERIALS) ? 10 : 1;
        UnitIcon.INFO_TYPE infoType = UnitIcon.INFO_TYPE.NORMAL;

        // Skill selection shows skill info on the icons, both SP states show SP skill info, and
        // every other state keeps NORMAL.
        if (m_remodelMain.RemodelState() == RemodelMain.STATE.UNIT_SELECT_SKILL)
        {
            infoType = UnitIcon.INFO_TYPE.SKILL;
        }
        if (m_remodelMain.RemodelState() == RemodelMain.STATE.UNIT_SELECT_SKILL_SP || m_remodelMain.RemodelState() == RemodelMain.STATE.UNIT_SELECT_SKILL_SP_MATERIAL)
        {
            infoType = UnitIcon.INFO_TYPE.SKILL_SP;
        }

        UnitIconGroup.LIST_TYPE listType = UnitIconGroup.LIST_TYPE.NORMAL;
        // States without a case, such as the two material-picking states for training and limit
        // break, keep the NORMAL list type.
        switch (m_remodelMain.RemodelState())
        {
            case RemodelMain.STATE.UNIT_SELECT_TRAINING:
                listType = UnitIconGroup.LIST_TYPE.TRINING;
                break;
            case RemodelMain.STATE.UNIT_SELECT_EVOLUTION:
                listType = UnitIconGroup.LIST_TYPE.EVOLUTION;
                break;
            case RemodelMain.STATE.UNIT_SELECT_LIMIT_BREAK:
                listType = UnitIconGroup.LIST_TYPE.LIMIT_BREAK;
                break;
            case RemodelMain.STATE.UNIT_SELECT_SKILL:
                listType = UnitIconGroup.LIST_TYPE.SKILL;
                break;
            case RemodelMain.STATE.UNIT_SELECT_SKILL_SP:
                listType = UnitIconGroup.LIST_TYPE.SKILL_SP;
                break;
            case RemodelMain.STATE.UNIT_SELECT_SKILL_SP_MATERIAL:
                listType = UnitIconGroup.LIST_TYPE.SKILL_SP_M;
                break;
        }
        UnitIconGroupManager.OpenUnitIconGroup(select_units, selMaxNum, false, infoType, UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.FilterState, listType, null);
    }

    public void ListUpdate()
    {

    }

    public void OpenUnitListUI(RemodelMain.STATE state)
    {
		// What the list contains depends on the state that SetUnitList reads from m_remodelMain.
		m_unitSelectMng.SetActive(true);
		SetUnitList();
    }


    /// <summary>
    /// キャラを選択した時の処理
    /// </summary>
    public void SelectUnit()
    {

        // When picking SP materials, RemodelMain reads the picked units itself. In every other
        // state the first picked unit's pcard_id is passed on, so SelectUnit needs at least one
        // picked unit, and the pick is then cleared.
        RemodelMain.STATE param = m_remodelMain.RemodelState();

        switch(param)
        {

            case RemodelMain.STATE.UNIT_SELECT_SKILL_SP_MATERIAL:
                m_remodelMain.SelectMaterialUnit();
                break;
            default:
                m_remodelMain.SelectUnit(UnitIconGroupManager.SelectUnit[0].pcard_id);
                UnitIconGroupManager.SelectClear();
                break;
        }
    }

    public void OpenMainList()
    {
        m_unitSelectMng.SetActive(true);

        m_listType = LIST_TYPE.NORMAL;

        SetUnitList();
    }

    public void CloseListUI()
    {
        // The icon group is closed before its container is hidden.
        UnitIconGroupManager.CloseUnitIconGroup();
        m_unitSelectMng.SetActive(false);
    }

    /// <summary>
    /// Decides, for RemodelMain's current state, whether a unit may appear in the list. States
    /// without a case leave it true. The material states read m_unitMng.m_selectUnit, so a target
    /// unit has to be chosen first. For example, when picking limit-break materials, a candidate
    /// must be unlocked, must not be the target, must not be a team member, and must share the
    /// target's card_id and rare.
    /// </summary>
    public bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
    {
        bool enable = true;

        // This full list is used only by the SP skill case.
        List<GlobalData.UnitData> unit_list = GlobalData.GetUnitListData();
        if (enable)
        {
            switch (m_remodelMain.GetRemodelState())
            {
                case RemodelMain.STATE.UNIT_SELECT_TRAINING:
                    // Only units below their level cap for their current limit_break_lv can be
                    // trained; a unit at 40 with a cap of 40 is left out.
                    enable = GlobalData.GetUnitLv(unit.exp) < GlobalData.GetUnitLvMax(unit.limit_break_lv);
                    break;
                case RemodelMain.STATE.UNIT_SELECT_LIMIT_BREAK:
                    // Limit break levels 0 to 3 pass, and the unit must also have reached the
                    // level cap for its current limit break.
                    enable = unit.limit_break_lv < 4;
                    if (enable)
                    {
                        UInt16 nowlevel = GlobalData.GetUnitLv(unit.exp);
                        int maxlevel = GlobalData.GetUnitLvMax(unit.limit_break_lv);
                        enable = nowlevel >= maxlevel;
                    }
                    break;
                case RemodelMain.STATE.UNIT_SELECT_TRAINING_MATERIALS:
                    enable = unit.lock_flg == 0
                        && unit.pcard_id != m_unitMng.m_selectUnit.pcard_id
                        && !GlobalData.IsUnitMember(unit.pcard_id);
                    break;
                case RemodelMain.STATE.UNIT_SELECT_LIMITBREAK_MATERIALS:
                    enable = unit.lock_flg == 0
                        && unit.pcard_id != m_unitMng.m_selectUnit.pcard_id
                        && !GlobalData.IsUnitMember(unit.pcard_id)
                        && unit.card_id == m_unitMng.m_selectUnit.card_id
                        && unit.rare == m_unitMng.m_selectUnit.rare;
                    break;
                case RemodelMain.STATE.UNIT_SELECT_EVOLUTION:
                    enable = unit.evo_id != 0;
                    if (enable)
                    {
                        // Units with an evolution target pass, but at rare 5 they also have to
                        // pass the hyper-evolution check.
                        if (unit.rare == 5)
                        {
                            enable = GlobalData.IsUnitEnableHyperEvo(unit);
                        }
                    }
                    break;
                case RemodelMain.STATE.UNIT_SELECT_SKILL:
                    // A unit needs a skill (id not 0) whose level is below 9.
                    enable = unit.skill_lv0 < 9 && unit.skill_id0 != 0;
                    break;
                case RemodelMain.STATE.UNIT_SELECT_SKILL_SP:
                    enable = unit.skill_lv_sp < 4 && unit.rare >= 5;
                    if (enable)
                    {
                        enable = false;
                        // A unit qualifies as an SP target only if at least one unit in the full
                        // list could serve as its material. The search stops at the first match.
                        // The unit never matches itself, because the material check rejects an
                        // equal pcard_id.
                        for (int i = 0; i < unit_list.Count; ++i)
                        {
                            enable = IsEnableSkillSPMaterial(unit_list[i], unit);
                            if (enable)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case RemodelMain.STATE.UNIT_SELECT_SKILL_SP_MATERIAL:
                    enable = IsEnableSkillSPMaterial(unit, m_unitMng.m_selectUnit);
                    break;

            }
        }

        return enable;
    }

    public void OpenCharInfoDlg(GlobalData.UnitData data, UnitIcon icon)
    {
        CharInformationDlgManager.OpenCharInformationDlg(data, icon, false, null);
    }

    /// <summary>
    /// A unit can be consumed for sel_unit's SP skill when it is unlocked, is a different unit of
    /// the same card, is not a team member, is rare 5 or higher, and has SP skill level below 4.
    /// </summary>
    private bool IsEnableSkillSPMaterial(GlobalData.UnitData unit, GlobalData.UnitData sel_unit)
    {
        bool enable = unit.lock_flg == 0
                        && unit.pcard_id != sel_unit.pcard_id
                        && !GlobalData.IsUnitMember(unit.pcard_id)
                        && unit.card_id == sel_unit.card_id
                        && unit.rare >= 5
                        && unit.skill_lv_sp < 4;
        return enable;
    }

}
