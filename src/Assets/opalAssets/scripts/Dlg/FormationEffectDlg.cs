/*
 * Lists the passive skills of the units in the forward formation as slots inside a popup. OpenDlg
 * shows the popup, removes the old slots and rebuilds them through SetData and AddSlot. Init
 * clears the slots and hides the popup.
 */
using UnityEngine;

public class FormationEffectDlg : MonoBehaviour {

    public GameObject   m_dlgObj;
    public GameObject   m_effectSlotParent;
    public GameObject   m_formationSkillEffectSlot;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Init()
    {
        DestorySlot();
        m_dlgObj.SetActive(false);
    }

    /// <summary>
    /// Empty members, null or with pcard_id 0, are skipped. Every unit contributes its first
    /// passive skill, and units of rare 5 or higher also contribute their second.
    /// </summary>
    public void SetData()
    {
        GlobalData.UserFormationData formationData = GlobalData.GetUserFormationForwardData();

        if (formationData.pcard_id != null && formationData.pcard_id.Length > 0)
        {
            for (int i = 0; i < formationData.pcard_id.Length; i++)
            {
                GlobalData.UnitData unit = GlobalData.GetUnitData(formationData.pcard_id[i]);
                if(unit == null || unit.pcard_id == 0)
                {
                    continue;
                }

				Battle.Script.Skills.PassiveSkillData passiveSkill = GlobalData.GetPassiveSkillData(unit.passive_skill_id0);
                AddSlot(unit , ref passiveSkill);
                if(unit.rare >= 5)
                {
                    passiveSkill = GlobalData.GetPassiveSkillData(unit.passive_skill_id1);
                    AddSlot(unit, ref passiveSkill);
                }
            }
        }
    }

    private void AddSlot(GlobalData.UnitData unit , ref Battle.Script.Skills.PassiveSkillData skillData)
    {
        // A skill_id of 0 means no skill, so no slot is created.
        if (skillData.skill_id == 0)
        {
            return;
        }

        FormationSkillEffectSlot slot = GameObject.Instantiate(m_formationSkillEffectSlot, m_effectSlotParent.transform).GetComponent<FormationSkillEffectSlot>();
        slot.SetData(unit, ref skillData);
    }

    public void OpenDlg ()
    {
        m_dlgObj.SetActive(true);
        DestorySlot();
        SetData();
    }

    public void CloseDlg()
    {
        m_dlgObj.SetActive(false);
    }

    private void DestorySlot()
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same while this
        // loop runs.
        for(int i = 0; i < m_effectSlotParent.transform.childCount; i++)
        {
            Destroy(GameObjectEx.GetChild(m_effectSlotParent,i));
        }
    }
}
