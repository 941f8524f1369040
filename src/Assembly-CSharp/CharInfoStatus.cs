/*
 * Shows the status tab of the character encyclopedia: the current and maximum level, the
 * limit-break marks, six stats, the difference between the two forms of each stat calculation, and
 * the terrain. SetData derives the level from the unit's experience and reads every figure through
 * GlobalData; Start, Update and Init do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharInfoStatus : UnityEngine.MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init()
	{
	}

	public void SetData()
	{
		GlobalData.UnitData unitData = m_charinformationDlg.m_infomationData.unit;
		ushort unitLv = GlobalData.GetUnitLv( unitData.exp );

		m_lvDisplay.EnterNumbers(unitLv, false);

		ulong iLB = unitData.limit_break_lv;
		// The maximum level rises by 5 per limit break from a base of 40, e.g. a limit_break_lv of
		// 3 gives 55.
		ulong iLBMaxLv = 40 + (iLB * 5);

		m_lvMaxDisplay.EnterNumbers(iLBMaxLv, false);

		for (int i = 0; i < m_limitBreakParent.transform.childCount; ++i)
		{
			// Child i is shown when the limit-break level is above i, so level 3 shows the first
			// three marks.
			GameObjectEx.GetChild(m_limitBreakParent, i).SetActive(iLB > (uint)i);
		}

		m_hp.text = GlobalData.GetUnitHp( unitData, unitLv ).ToString();
		m_atk.text = GlobalData.GetUnitAtk( unitData, unitLv ).ToString();
		m_def.text = GlobalData.GetUnitDef( unitData, unitLv ).ToString();
		// m_avoid receives the critical value and m_atkSpeed the speed value; neither of these two
		// calls takes the level.
		m_avoid.text = GlobalData.GetUnitCritical( unitData ).ToString();
		m_luck.text = GlobalData.GetUnitLuck( unitData, unitLv ).ToString();
		m_atkSpeed.text = GlobalData.GetUnitSpeed( unitData ).ToString();

		// Each plus value is the stat computed with the last argument false, minus the same stat
		// computed with it true.
		m_hpPlus.text = ( GlobalData.GetUnitHp(unitData, GlobalData.GetUnitLv(unitData.exp), false ) - GlobalData.GetUnitHp(unitData, GlobalData.GetUnitLv(unitData.exp), true) ).ToString();
		m_atkPlus.text = ( GlobalData.GetUnitAtk(unitData, GlobalData.GetUnitLv(unitData.exp), false ) - GlobalData.GetUnitAtk(unitData, GlobalData.GetUnitLv(unitData.exp), true) ).ToString();
		m_defPlus.text = ( GlobalData.GetUnitDef(unitData, GlobalData.GetUnitLv(unitData.exp), false ) - GlobalData.GetUnitDef(unitData, GlobalData.GetUnitLv(unitData.exp), true) ).ToString();
		m_avoidPlus.text = ( GlobalData.GetUnitCritical(unitData, false ) - GlobalData.GetUnitCritical(unitData, true) ).ToString();
		m_luckPlus.text = ( GlobalData.GetUnitLuck(unitData, GlobalData.GetUnitLv(unitData.exp), false ) - GlobalData.GetUnitLuck(unitData, GlobalData.GetUnitLv(unitData.exp), true) ).ToString();
		m_atkSpeedPlus.text = ( GlobalData.GetUnitSpeed(unitData, false ) - GlobalData.GetUnitSpeed(unitData, true) ).ToString();

		switch ( m_charinformationDlg.m_infomationData.unit.terrain )
		{
		case Battle.Script.Units.TERRAIN.LAND:
			m_terrainText.text = "陸";
			break;
		case Battle.Script.Units.TERRAIN.OCEAN:
			m_terrainText.text = "海";
			break;
		case Battle.Script.Units.TERRAIN.SKY:
			m_terrainText.text = "空";
			break;
		// Any other terrain returns without setting the text, so it keeps whatever it showed
		// before.
		default:
			return;
		}
	}

	public CharInformationDlg m_charinformationDlg;

	public Sprite[] m_lvSprite;

	public Sprite[] m_lvSpriteMax;

	public DisplayNumbers2D m_lvDisplay;

	public DisplayNumbers2D m_lvMaxDisplay;

	public GameObject m_limitBreakParent;

	public Sprite m_limitBreakOnSPrite;

	public Sprite m_limitBreakOffSPrite;

	public Text m_hp;

	public Text m_atk;

	public Text m_def;

	public Text m_avoid;

	public Text m_luck;

	public Text m_atkSpeed;

	public Text m_hpPlus;

	public Text m_atkPlus;

	public Text m_defPlus;

	public Text m_avoidPlus;

	public Text m_luckPlus;

	public Text m_atkSpeedPlus;

	public Text m_terrainText;
}
