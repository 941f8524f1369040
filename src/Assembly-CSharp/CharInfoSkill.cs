/*
 * Shows the skill tab of the character encyclopedia for the unit held by the parent dialog. Init
 * hides the four skill panels. SetData first shows each panel whose skill id is nonzero, then
 * fills its child texts from the passive or active skill data, and hides it again when the lookup
 * gives no skill. A cover object is shown over the tab for units below rarity 5.
 */
using UnityEngine;
using Battle.Script.Skills;
using Battle.Script.Units;

/// <summary>
/// キャラクター図鑑スキル管理
/// </summary>
public class CharInfoSkill : MonoBehaviour
{
	/// <summary>
	/// 親
	/// </summary>
	public CharInformationDlg m_charInformationDlg;
	/// <summary>
	/// 固有スキル用オブジェクト
	/// </summary>
	public GameObject m_skillPassive0Obj;
	/// <summary>
	/// 特性スキル用オブジェクト
	/// </summary>
	public GameObject m_skillPassive1Obj;
	/// <summary>
	/// アクティブスキル用オブジェクト
	/// </summary>
	public GameObject m_skillActiveObj;
	/// <summary>
	/// 追加スキル用オブジェクト
	/// </summary>
	public GameObject m_skillSPObj;
	/// <summary>
	/// 隠す用オブジェクト
	/// </summary>
	public GameObject m_coverObj;

	/// <summary>
	/// 初期処理
	/// </summary>
	void Start()
	{
		
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public	void	Init()
	{
		m_skillPassive0Obj.SetActive(false);
		m_skillPassive1Obj.SetActive(false);
		m_skillActiveObj.SetActive(false);
		m_skillSPObj.SetActive(false);
	}

	/// <summary>
	/// データ設定
	/// </summary>
	public	void SetData()
	{
		// 固有
		m_skillPassive0Obj.SetActive(m_charInformationDlg.m_infomationData.unit.passive_skill_id0 != 0);

		// 特性
		m_skillPassive1Obj.SetActive(m_charInformationDlg.m_infomationData.unit.passive_skill_id1 != 0);

		// アクティブ
		m_skillActiveObj.SetActive(m_charInformationDlg.m_infomationData.unit.skill_id0 != 0);

		// 追加
		m_skillSPObj.SetActive(m_charInformationDlg.m_infomationData.unit.skill_id_sp != 0);

		// A panel shown above is filled here. A passive record with skill_id 0 is treated as no
		// skill, so the panel is hidden again.
		if (m_skillPassive0Obj.activeSelf == true)
		{
			PassiveSkillData passive = GlobalData.GetPassiveSkillData(m_charInformationDlg.m_infomationData.unit.passive_skill_id0);
			if (passive.skill_id != 0)
			{
				// Children are read by position: 0 is the name text and 1 is the detail text.
				GameObjectEx.GetChild(m_skillPassive0Obj, 0).GetComponent<UnityEngine.UI.Text>().text = passive.skill_name;
				GameObjectEx.GetChild(m_skillPassive0Obj, 1).GetComponent<UnityEngine.UI.Text>().text = passive.skill_detail;
			}
			else
			{
				m_skillPassive0Obj.SetActive(false);
			}
		}

		if (m_skillPassive1Obj.activeSelf == true)
		{
			PassiveSkillData passive = GlobalData.GetPassiveSkillData(m_charInformationDlg.m_infomationData.unit.passive_skill_id1);
			if (passive.skill_id != 0)
			{
				GameObjectEx.GetChild(m_skillPassive1Obj, 0).GetComponent<UnityEngine.UI.Text>().text = passive.skill_name;
				GameObjectEx.GetChild(m_skillPassive1Obj, 1).GetComponent<UnityEngine.UI.Text>().text = passive.skill_detail;
			}
			else
			{
				m_skillPassive1Obj.SetActive(false);
			}
		}

		if (m_skillActiveObj.activeSelf == true)
		{
			ActiveSkillData active = GlobalData.GetSkillData(m_charInformationDlg.m_infomationData.unit.skill_id0);
			// The active panel uses four children: the name, the wording for the current level,
			// the level and the turn count.
			if (active != null && active.skill_id != 0)
			{
				GameObjectEx.GetChild(m_skillActiveObj, 0).GetComponent<UnityEngine.UI.Text>().text = active.skill_name;
				GameObjectEx.GetChild(m_skillActiveObj, 1).GetComponent<UnityEngine.UI.Text>().text = GlobalData.GetSkillWording(m_charInformationDlg.m_infomationData.unit.skill_id0, m_charInformationDlg.m_infomationData.unit.skill_lv0);
				// Levels are stored from 0 and shown from 1, e.g. a skill_lv0 of 2 is shown as 3.
				GameObjectEx.GetChild(m_skillActiveObj, 2).GetComponent<UnityEngine.UI.Text>().text = (m_charInformationDlg.m_infomationData.unit.skill_lv0 + 1).ToString();
				GameObjectEx.GetChild(m_skillActiveObj, 3).GetComponent<UnityEngine.UI.Text>().text = GlobalData.GetSkillTurn(active.skill_id).ToString();
			}
			else
			{
				m_skillActiveObj.SetActive(false);
			}
		}

		// The extra skill panel fills the same first three children but no turn count.
		if (m_skillSPObj.activeSelf == true)
		{
			ActiveSkillData _sp = GlobalData.GetSkillData(m_charInformationDlg.m_infomationData.unit.skill_id_sp);
			if (_sp != null && _sp.skill_id != 0)
			{
				GameObjectEx.GetChild(m_skillSPObj, 0).GetComponent<UnityEngine.UI.Text>().text = _sp.skill_name;
				GameObjectEx.GetChild(m_skillSPObj, 1).GetComponent<UnityEngine.UI.Text>().text = GlobalData.GetSkillWording(m_charInformationDlg.m_infomationData.unit.skill_id_sp, m_charInformationDlg.m_infomationData.unit.skill_lv_sp);
				GameObjectEx.GetChild(m_skillSPObj, 2).GetComponent<UnityEngine.UI.Text>().text = (m_charInformationDlg.m_infomationData.unit.skill_lv_sp + 1).ToString();
			}
			else
			{
				m_skillSPObj.SetActive(false);
			}
		}

		// Example: a unit with rare 4 gets the cover, while rare 5 or higher does not; Init leaves
		// the cover unchanged.
		m_coverObj.SetActive(m_charInformationDlg.m_infomationData.unit.rare < 5);
	}
}
