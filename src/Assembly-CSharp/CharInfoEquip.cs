/*
 * Shows the equipment tab of the character encyclopedia: the unit's four equipment slots, the stat
 * increases they give, and a set bonus based on how many equipped items share a shape. SetData
 * resets everything through Init. It then fills each slot icon from either the player's or the
 * other-player equipment table and counts the circle, hexagonal and square items. Update polls for
 * a pending equipment change and asks the parent dialog to refresh once the equipment list dialog
 * has closed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター図鑑装備欄管理
/// </summary>
public class CharInfoEquip : MonoBehaviour
{
	/// <summary>
	/// 親
	/// </summary>
	public CharInformationDlg m_charInformationDlg;
	/// <summary>
	/// 装備が変更されたか
	/// </summary>
	bool m_isEquipChange = false;
	/// <summary>
	/// 攻撃力強化用アイコン
	/// </summary>
	[SerializeField]
	EquipListIcon	m_atkIcon;
	/// <summary>
	/// 守備力強化用アイコン
	/// </summary>
	[SerializeField]
	EquipListIcon	m_defIcon;
	/// <summary>
	/// スピード強化用アイコン
	/// </summary>
	[SerializeField]
	EquipListIcon	m_spdIcon;
	/// <summary>
	/// ライフ強化用アイコン
	/// </summary>
	[SerializeField]
	EquipListIcon	m_lifeIcon;
	/// <summary>
	/// HP上昇数
	/// </summary>
	public	Text	m_hpText;
	/// <summary>
	/// 攻撃力上昇数
	/// </summary>
	public Text m_atkText;
	/// <summary>
	/// 守備力上昇数
	/// </summary>
	public Text m_defText;
	/// <summary>
	/// 命中補正
	/// </summary>
	public Text m_luckText;
	/// <summary>
	/// 回避補正
	/// </summary>
	public Text m_criticalText;
	/// <summary>
	/// スピード補正
	/// </summary>
	public Text m_speedText;
	/// <summary>
	/// 防具ボーナス
	/// </summary>
	public Text m_bonusText1;
	public Text m_bonusText2;


	/// <summary>
	/// 初期処理
	/// </summary>
	void Start()
	{
		
	}

	/// <summary>
	/// 更新時処理
	/// </summary>
	void Update()
	{
		if(m_charInformationDlg.m_isUser == true)
		{
		}

		// Refreshes only after the equipment list dialog has closed. The flag is cleared first, so
		// UpdateEquip runs once per change.
		if ( m_isEquipChange == true && EquipListDlgManager.IsDlgOpen == false)
		{
			m_isEquipChange = false;
			m_charInformationDlg.UpdateEquip();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// Resets the pending flag, the icons and every number to 0, and empties both bonus lines;
		// these stay empty when no shape reaches two.
		m_isEquipChange = false;

		m_atkIcon.Init();
		m_defIcon.Init();
		m_spdIcon.Init();
		m_lifeIcon.Init();

		m_hpText.text = 0.ToString();
		m_atkText.text = 0.ToString();
		m_defText.text = 0.ToString();
		m_luckText.text = 0.ToString();
		m_criticalText.text = 0.ToString();
		m_speedText.text = 0.ToString();

		m_bonusText1.text = string.Empty;
		m_bonusText2.text = string.Empty;
	}

	/// <summary>
	/// データ設定
	/// </summary>
	public void SetData()
	{
		Init();

		int iCircle = 0;
		int iHex = 0;
		int iSquare = 0;

		// Slot 0 fills the attack icon. An id of 0 means the slot is empty, so the icon is hidden.
		if (m_charInformationDlg.m_infomationData.unit.pitem_id0 != 0)
		{
			// IsOther selects the other-player equipment table instead of the player's own. When
			// no item is found, the icon is hidden and no shape is counted.
			GlobalData.EquipItemData data = (m_charInformationDlg.m_infomationData.unit.IsOther == true ? GlobalData.GetOtherEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id0) : GlobalData.GetEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id0));
			if (data != null)
			{
				m_atkIcon.SetData(data);
			}
			else
			{
				m_atkIcon.gameObject.SetActive(false);
			}
			// Each found item adds one to the count for its shape; any other shape counts nothing.
			if (data != null && data.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
			{
				++iCircle;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
			{
				++iHex;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.SQUARE)
			{
				++iSquare;
			}
		}
		else
		{
			m_atkIcon.gameObject.SetActive(false);
		}

		// Slots 1, 2 and 3 repeat the same steps for the defense, speed and life icons.
		if (m_charInformationDlg.m_infomationData.unit.pitem_id1 != 0)
		{
			GlobalData.EquipItemData data = (m_charInformationDlg.m_infomationData.unit.IsOther == true ? GlobalData.GetOtherEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id1) : GlobalData.GetEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id1));
			if (data != null)
			{
				m_defIcon.SetData(data);
			}
			else
			{
				m_defIcon.gameObject.SetActive(false);
			}
			if (data != null && data.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
			{
				++iCircle;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
			{
				++iHex;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.SQUARE)
			{
				++iSquare;
			}
		}
		else
		{
			m_defIcon.gameObject.SetActive(false);
		}

		if (m_charInformationDlg.m_infomationData.unit.pitem_id2 != 0)
		{
			GlobalData.EquipItemData data = (m_charInformationDlg.m_infomationData.unit.IsOther == true ? GlobalData.GetOtherEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id2) : GlobalData.GetEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id2));
			if (data != null)
			{
				m_spdIcon.SetData(data);
			}
			else
			{
				m_spdIcon.gameObject.SetActive(false);
			}
			if (data != null && data.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
			{
				++iCircle;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
			{
				++iHex;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.SQUARE)
			{
				++iSquare;
			}
		}
		else
		{
			m_spdIcon.gameObject.SetActive(false);
		}

		if (m_charInformationDlg.m_infomationData.unit.pitem_id3 != 0)
		{
			GlobalData.EquipItemData data = (m_charInformationDlg.m_infomationData.unit.IsOther == true ? GlobalData.GetOtherEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id3) : GlobalData.GetEquipData(m_charInformationDlg.m_infomationData.unit.pitem_id3));
			if (data != null)
			{
				m_lifeIcon.SetData(data);
			}
			else
			{
				m_lifeIcon.gameObject.SetActive(false);
			}
			if (data != null && data.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
			{
				++iCircle;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
			{
				++iHex;
			}
			else if (data != null && data.shape == GlobalData.EQUIP_SHAPE.SQUARE)
			{
				++iSquare;
			}
		}
		else
		{
			m_lifeIcon.gameObject.SetActive(false);
		}

		// The status totals are taken from the whole unit, not from the per-slot data read above.
		int iHp = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.HP);
		int iAtk = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.ATK);
		int iDef = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.DEF);
		int iLuck = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.LUCK);
		int iCritical = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.CRITICAL);
		int iSpeed = GlobalData.GetEquipStatus(m_charInformationDlg.m_infomationData.unit, GlobalData.EQUIP_STATUS.SPEED);

		m_hpText.text = iHp.ToString() + "％";
		m_atkText.text = iAtk.ToString() + "％";
		m_defText.text = iDef.ToString() + "％";
		m_luckText.text = iLuck.ToString() + "％";
		m_criticalText.text = iCritical.ToString() + "％";
		// Speed is shown as a plain number, while the other five values get a percent sign.
		m_speedText.text = iSpeed.ToString();

		// With four slots, at most two shapes can reach two each. Example: circle, circle, square,
		// square gives speed +5 and critical rate +10%, while four circles give speed +15 alone.
		if(iCircle >= 2)
		{
			if(iCircle >= 4)
			{
				m_bonusText1.text = "速度＋15";
			}
			else
			{
				if(iSquare >= 2)
				{
					m_bonusText1.text = "速度＋5";
					m_bonusText2.text = "会心率＋10%";
				}
				else if(iHex >= 2)
				{
					m_bonusText1.text = "速度＋5";
					m_bonusText2.text = "会心ダメ＋15%";
				}
				else
				{
					m_bonusText1.text = "速度＋5";
				}
			}
		}
		else
		{
			// With fewer than two circles, hexagonal is checked before square. Example: hex, hex,
			// square, square gives critical rate +10% and critical damage +15%.
			if(iHex >= 2)
			{
				if(iHex >= 4)
				{
					m_bonusText1.text = "会心ダメ＋40%";
				}
				else
				{
					if(iSquare >= 2)
					{
						m_bonusText1.text = "会心率＋10%";
						m_bonusText2.text = "会心ダメ＋15%";
					}
					else
					{
						m_bonusText1.text = "会心ダメ＋15%";
					}
				}
			}
			else if(iSquare >= 2)
			{
				// Four squares give critical rate +25%, and two or three give +10%.
				if(iSquare >= 4)
				{
					m_bonusText1.text = "会心率＋25%";
				}
				else
				{
					m_bonusText1.text = "会心率＋10%";
				}
			}
		}
	}

	/// <summary>
	/// 装備アイコンボタンクリック時動作
	/// </summary>
	public void ClickEquipIcon()
	{
	}
}
