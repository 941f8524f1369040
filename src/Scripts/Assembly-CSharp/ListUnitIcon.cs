/*
 * One row of the unit list. Init must run first: it links the row to its UnitIconGroup and spawns
 * the UnitIcon the other methods use. Update forwards taps to IconPress and selections to
 * IconSelect, clearing each flag first. SetData fills the icon, marks the unit's slot number if it
 * is in the active formation, and shows the value that matches the current sort mode in m_sortNum.
 */
using Battle.Script.Units;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class ListUnitIcon : MonoBehaviour
{
	/// <summary>
	/// Set only by Init and used by Update to forward touches.
	/// </summary>
	private UnitIconGroup m_unitIconGroup;

	public GameObject m_unitIconPrefab;

	public GameObject m_unitIconParent;

	private GameObject m_unitIcon;

	public Text m_sortText;

	public Text m_sortNum;

	public Font m_mPlusFont;

	public Font m_glFont;

	public Font m_popFont;

	public Image m_troopImage;

	public Image m_troopIcon;

	public Image m_selectIcon;

	public DisplayNumbers2D m_troopNum;

	public GlobalData.UnitData m_unitData;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.m_unitIcon != null)
		{
			if (this.m_unitIcon.GetComponent<UnitIcon>() != null && this.m_unitIcon.GetComponent<UnitIcon>().IsTap)
			{
				this.m_unitIcon.GetComponent<UnitIcon>().IsTap = false;
				this.m_unitIconGroup.IconPress(this.m_unitIcon.GetComponent<UnitIcon>().m_unitData, this.m_unitIcon.GetComponent<UnitIcon>());
			}
			else if (this.m_unitIcon.GetComponent<UnitIcon>() != null && this.m_unitIcon.GetComponent<UnitIcon>().IsSelect)
			{
				this.m_unitIcon.GetComponent<UnitIcon>().IsSelect = false;
				this.m_unitIconGroup.IconSelect(this.m_unitIcon.GetComponent<UnitIcon>().m_unitData, this.m_unitIcon.GetComponent<UnitIcon>());
			}
		}
	}

	public void Init(UnitIconGroup iconGroup)
	{
		this.m_unitIconGroup = iconGroup;
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.m_unitIconPrefab);
		this.m_unitIcon = gameObject;
		this.m_unitIcon.transform.SetParent(this.m_unitIconParent.transform, false);
		this.m_unitIcon.GetComponent<UnitIcon>().Init();
		this.m_selectIcon.enabled = false;
		this.m_troopImage.enabled = false;
		this.m_troopIcon.enabled = false;
		this.m_troopNum.gameObject.SetActive(false);
	}

	public void SetData(GlobalData.UnitData data, bool isSelect, bool isForm, UnitIcon.INFO_TYPE info_type, UnitListSortFirterDlg.SORT_STATE sort_state, bool is_form)
	{
		// Clears pending flags so a touch registered before this call is not forwarded against the
		// new data.
		this.m_unitIcon.GetComponent<UnitIcon>().IsSelect = false;
		this.m_unitIcon.GetComponent<UnitIcon>().IsTap = false;
		this.m_unitData = data;
		this.m_selectIcon.enabled = isSelect;
		// isForm drives the troop marker here, while is_form is only passed on to
		// UnitIcon.SetData.
		if (isForm)
		{
			GlobalData.UserFormationData userFormationData = GlobalData.GetUserFormationForwardData();
			// The exercises scene checks its own lineup; every other scene checks the forward
			// formation.
			if (SceneManager.IsScene(SceneManager.GAME_SCENE.EXERCISES))
			{
				userFormationData = GlobalData.GetUserFormationExercisesData();
			}
			this.m_troopImage.enabled = false;
			this.m_troopIcon.enabled = false;
			this.m_troopNum.gameObject.SetActive(false);
			for (int i = 0; i < userFormationData.pcard_id.Length; i++)
			{
				if (data.pcard_id == userFormationData.pcard_id[i])
				{
					this.m_troopImage.enabled = true;
					this.m_troopIcon.enabled = true;
					this.m_troopNum.gameObject.SetActive(true);
					// Shows the 1-based slot position. Example: a match at index 2 displays 3. The
					// loop stops at the first match, and the markers stay hidden when there is
					// none.
					this.m_troopNum.EnterNumbers((ulong)(i + 1), false);
					break;
				}
			}
		}
		if (this.m_unitIcon != null && this.m_unitIcon.GetComponent<UnitIcon>() != null)
		{
			this.m_unitIcon.GetComponent<UnitIcon>().SetData(data, info_type, false, false, is_form);
		}
		// The label comes from SORT_STATE_STRING indexed by the enum value, with SORT_STRING
		// removed.
		string text = UnitListSortFirterDlg.SORT_STATE_STRING[(int)sort_state].Replace(UnitListSortFirterDlg.SORT_STRING, string.Empty);
		this.m_sortText.text = text;
		this.m_sortText.font = this.m_mPlusFont;
		// Every stat is computed up front whatever the sort mode. HP, attack, defence and luck are
		// computed from the derived level.
		ushort unitLv = GlobalData.GetUnitLv(data.exp);
		ushort unitHp = GlobalData.GetUnitHp(data, unitLv, false);
		ushort unitAtk = GlobalData.GetUnitAtk(data, unitLv, false);
		ushort unitDef = GlobalData.GetUnitDef(data, unitLv, false);
		ushort unitSpeed = GlobalData.GetUnitSpeed(data, false);
		ushort unitLuck = GlobalData.GetUnitLuck(data, unitLv, false);
		ushort unitCritical = GlobalData.GetUnitCritical(data, false);
		switch (sort_state)
		{
		// The unsorted and NEW modes show the unit's name instead of a number.
		case UnitListSortFirterDlg.SORT_STATE.NONE:
		case UnitListSortFirterDlg.SORT_STATE.NEW:
			this.m_sortText.text = string.Empty;
			this.m_sortNum.font = this.m_mPlusFont;
			this.m_sortNum.text = data.name;
			break;
		case UnitListSortFirterDlg.SORT_STATE.HIT:
		// These modes show no value.
		case UnitListSortFirterDlg.SORT_STATE.AVOID:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = string.Empty;
			break;
		case UnitListSortFirterDlg.SORT_STATE.LV:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitLv.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.HP:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitHp.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.ATK:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitAtk.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.DEF:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitDef.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.ATK_SPEED:
		case UnitListSortFirterDlg.SORT_STATE.ACT_SPEED:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitSpeed.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.LUCK:
		case UnitListSortFirterDlg.SORT_STATE.CRITICAL_PER:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitLuck.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.CRITICAL_DAMAGE:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = unitCritical.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.RARITY:
			this.m_sortNum.font = this.m_mPlusFont;
			// Maps rarity 1 through 6 to a fixed label. Any other value matches no case and leaves
			// m_sortNum.text unchanged.
			switch (data.rare)
			{
			case 1:
				this.m_sortNum.text = "N";
				break;
			case 2:
				this.m_sortNum.text = "HN";
				break;
			case 3:
				this.m_sortNum.text = "R";
				break;
			case 4:
				this.m_sortNum.text = "SR";
				break;
			case 5:
				this.m_sortNum.text = "SSR";
				break;
			case 6:
				this.m_sortNum.text = "超進化";
				break;
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.WEAPON_KIND:
			this.m_sortNum.font = this.m_mPlusFont;
			// Maps each weapon kind to a label, with NONE showing nothing. A value with no case
			// leaves the previous text in place.
			switch (data.weapon)
			{
			case WEAPON_KIND.NONE:
				this.m_sortNum.text = string.Empty;
				break;
			case WEAPON_KIND.SENTOKI:
				this.m_sortNum.text = "戦闘機";
				break;
			case WEAPON_KIND.BAKUGEKIKI:
				this.m_sortNum.text = "爆撃機";
				break;
			case WEAPON_KIND.SENSYA:
				this.m_sortNum.text = "戦車";
				break;
			case WEAPON_KIND.TAIKUSENSYA:
				this.m_sortNum.text = "対空戦車";
				break;
			case WEAPON_KIND.KUTHIKUKAN:
				this.m_sortNum.text = "駆逐艦";
				break;
			case WEAPON_KIND.SENKAN:
				this.m_sortNum.text = "戦艦";
				break;
			case WEAPON_KIND.KUBO:
				this.m_sortNum.text = "空母";
				break;
			case WEAPON_KIND.SENSUIKAN:
				this.m_sortNum.text = "潜水艦";
				break;
			case WEAPON_KIND.HOKYUKAN:
				this.m_sortNum.text = "補給艦";
				break;
			}
			break;
		case UnitListSortFirterDlg.SORT_STATE.LIMIT_BREAK:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = data.limit_break_lv.ToString();
			break;
		case UnitListSortFirterDlg.SORT_STATE.ID:
			this.m_sortNum.font = this.m_glFont;
			this.m_sortNum.text = data.card_id.ToString();
			break;
		default:
			this.m_sortNum.text = string.Empty;
			break;
		}
	}

	/// <summary>
	/// Throws before Init, because m_unitIcon is still null.
	/// </summary>
	public UnitIcon GetUnitIcon()
	{
		return this.m_unitIcon.GetComponent<UnitIcon>();
	}
}
