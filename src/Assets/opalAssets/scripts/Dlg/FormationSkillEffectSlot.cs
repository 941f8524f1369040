using UnityEngine;
using UnityEngine.UI;

public class FormationSkillEffectSlot : MonoBehaviour
{

    /// <summary>
    /// ユニットアイコン.
    /// </summary>
    [SerializeField]
    private global::UnitIcon m_icon;

    /// <summary>
    /// スキル名.
    /// </summary>
    [SerializeField]
    private Text m_name;

    /// <summary>
    /// スキル詳細.
    /// </summary>
    [SerializeField]
    private Text m_detail;

    /// <summary>
    /// データをセットします.
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="skillData"></param>
    public void SetData(GlobalData.UnitData unit, ref Battle.Script.Skills.PassiveSkillData skillData)
    {
        // The icon shows plain NORMAL info with every optional flag off.
        m_icon.SetData(unit, UnitIcon.INFO_TYPE.NORMAL, false, false, false);
        m_name.text     = skillData.skill_name;
        m_detail.text   = skillData.skill_detail;
    }

}
