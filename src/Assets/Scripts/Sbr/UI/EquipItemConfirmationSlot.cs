/*
 * Renders one side of the comparison: an icon, the name, the main stat derived from the item's
 * type and limit-break level, and up to three bonus rows. Set fills every element and wires the
 * icon's long press to open item details. The completion callback for those details refreshes the
 * manager's character items and raises m_refreshContentOnClose for the confirmation screen to read
 * on close. With isPostEnhanced, values are previewed one limit-break level higher, and low or
 * absent bonuses are masked with placeholders. ShowEmpty swaps the whole panel for an empty
 * placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipItemConfirmationSlot : MonoBehaviour {
	/// <summary>
	/// Placeholder for a masked bonus; the percent sign matches how percentage stats are shown,
	/// while speed uses UNKNOWN_VALUE_SPD without it.
	/// </summary>
	private const string UNKNOWN_VALUE = "?%";
	private const string UNKNOWN_VALUE_SPD = "?";

	[SerializeField]
	private GameObject m_main;
	[SerializeField]
	private GameObject m_empty;

	[Space]
	[SerializeField]
	private EquipListIcon m_icon;
	[SerializeField]
	private ButtonExtention m_iconButton;
	[SerializeField]
	private Text m_name;
	[Space]
	[SerializeField]
	private Image m_mainImg;
	[SerializeField]
	private Text m_mainTxt;
	[SerializeField]
	private GameObject m_sub1Obj;
	[SerializeField]
	private Image m_sub1Img;
	[SerializeField]
	private Text m_sub1Txt;
	[SerializeField]
	private GameObject m_sub2Obj;
	[SerializeField]
	private Image m_sub2Img;
	[SerializeField]
	private Text m_sub2Txt;
	[SerializeField]
	private GameObject m_sub3Obj;
	[SerializeField]
	private Image m_sub3Img;
	[SerializeField]
	private Text m_sub3Txt;

	[Space]
	[SerializeField]
	private Sprite[] m_statusSprites;
	[SerializeField]
	private Sprite m_secretStatusSprite;

	/// <summary>
	/// Raised by the long-press detail callback and reset by each Set; EquipItemConfirmation reads
	/// it when closing.
	/// </summary>
	[HideInInspector]
	public bool m_refreshContentOnClose;
	private GlobalData.EquipItemData m_item;
	/// <summary>
	/// Kept so UpdateIcon can redraw later in the same mode, choosing SetDrillingData when
	/// previewing and SetData otherwise.
	/// </summary>
	private bool m_isPostEnhanced;

	/// <summary>
	/// アイテムをセットして表示
	/// </summary>
	public void Set(EquipItemManager manager, GlobalData.EquipItemData item, bool isPostEnhanced = false, System.Action OnIconUpdate = null) {
		m_main.SetActive(true);
		m_empty.SetActive(false);
		m_refreshContentOnClose = false;
		m_item = item;
		m_isPostEnhanced = isPostEnhanced;

		UpdateIcon();
		// Listeners are cleared first so repeated Set calls don't stack handlers that would open
		// the details several times.
		m_iconButton.onLongPress.RemoveAllListeners();
		m_iconButton.onLongPress.AddListener(() => {
			// Looks the item up by the icon's current pitem_id rather than the captured item, so
			// it follows whatever the icon now holds.
			manager.OnItemDetail(GlobalData.GetEquipData(m_icon.m_equipItemData.pitem_id), m_icon, () => {
				manager.RefreshCharacterItems();
				m_refreshContentOnClose = true;
				if(OnIconUpdate != null) OnIconUpdate();
			});
		});

		m_name.text = item.name;

		// Sprite index per type is LIFE 0, ATK 1, GUARD 2 and BOOST 3. The level passed is
		// limit_break_lv, or one more when previewing, so level 2 previews as 3; BOOST alone is
		// shown without a percent sign.
		switch(item.type) {
		case GlobalData.EQUIP_TYPE.ATK:
			m_mainImg.sprite = m_statusSprites[1];
			m_mainTxt.text = GlobalData.GetEquipLvStatus(item.status, isPostEnhanced ? item.limit_break_lv + 1 : item.limit_break_lv, true, GlobalData.EQUIP_STATUS.ATK).ToString() + "%";
			break;
		case GlobalData.EQUIP_TYPE.GUARD:
			m_mainImg.sprite = m_statusSprites[2];
			m_mainTxt.text = GlobalData.GetEquipLvStatus(item.status, isPostEnhanced ? item.limit_break_lv + 1 : item.limit_break_lv, true, GlobalData.EQUIP_STATUS.DEF).ToString() + "%";
			break;
		case GlobalData.EQUIP_TYPE.BOOST:
			m_mainImg.sprite = m_statusSprites[3];
			m_mainTxt.text = GlobalData.GetEquipLvStatus(item.status, isPostEnhanced ? item.limit_break_lv + 1 : item.limit_break_lv, true, GlobalData.EQUIP_STATUS.SPEED).ToString();
			break;
		case GlobalData.EQUIP_TYPE.LIFE:
			m_mainImg.sprite = m_statusSprites[0];
			m_mainTxt.text = GlobalData.GetEquipLvStatus(item.status, isPostEnhanced ? item.limit_break_lv + 1 : item.limit_break_lv, true, GlobalData.EQUIP_STATUS.HP).ToString() + "%";
			break;
		}

		GlobalData.EquipBonusData bonus = GlobalData.GetEquipBonusData(item.bonus_id);
		if(item.bonus0 != 0) {
			m_sub1Obj.SetActive(true);
			// The bonus sprite index is the status enum value minus one.
			m_sub1Img.sprite = m_statusSprites[(int)bonus.status0 - 1];
			// When previewing, a bonus level under 5 is masked; e.g. bonus0 = 3 shows "?%" (or "?"
			// for speed), while bonus0 = 5 shows the real value.
			if(isPostEnhanced && item.bonus0 < 5)
				m_sub1Txt.text = bonus.status0 == GlobalData.EQUIP_STATUS.SPEED ? UNKNOWN_VALUE_SPD: UNKNOWN_VALUE;
			else
				m_sub1Txt.text = GlobalData.GetEquipLvStatusStr(bonus.status0_param, item.bonus0, false, bonus.status0);
		}
		else {
			// When previewing, an empty first row still appears as a secret placeholder.
			if(isPostEnhanced) {
				m_sub1Obj.SetActive(true);
				m_sub1Img.sprite = m_secretStatusSprite;
				m_sub1Txt.text = UNKNOWN_VALUE;
			}
			else {
				m_sub1Obj.SetActive(false);
			}
		}

		if(item.bonus1 != 0) {
			m_sub2Obj.SetActive(true);
			m_sub2Img.sprite = m_statusSprites[(int)bonus.status1 - 1];
			if(isPostEnhanced && item.bonus1 < 5)
				m_sub2Txt.text = bonus.status1 == GlobalData.EQUIP_STATUS.SPEED ? UNKNOWN_VALUE_SPD: UNKNOWN_VALUE;
			else
				m_sub2Txt.text = GlobalData.GetEquipLvStatusStr(bonus.status1_param, item.bonus1, false, bonus.status1);
		}
		else {
			// A later empty row appears as a placeholder only if the previous bonus level is above
			// 0; e.g. previewing bonus0=4, bonus1=0, bonus2=0 shows row 1 masked, row 2 as a
			// placeholder and row 3 hidden.
			if(isPostEnhanced && item.bonus0 > 0) {
				m_sub2Obj.SetActive(true);
				m_sub2Img.sprite = m_secretStatusSprite;
				m_sub2Txt.text = UNKNOWN_VALUE;
			}
			else {
				m_sub2Obj.SetActive(false);
			}
		}

		if(item.bonus2 != 0) {
			m_sub3Obj.SetActive(true);
			m_sub3Img.sprite = m_statusSprites[(int)bonus.status2 - 1];
			if(isPostEnhanced && item.bonus2 < 5)
				m_sub3Txt.text = bonus.status2 == GlobalData.EQUIP_STATUS.SPEED ? UNKNOWN_VALUE_SPD: UNKNOWN_VALUE;
			else
				m_sub3Txt.text = GlobalData.GetEquipLvStatusStr(bonus.status2_param, item.bonus2, false, bonus.status2);
		}
		else {
			if(isPostEnhanced && item.bonus1 > 0) {
				m_sub3Obj.SetActive(true);
				m_sub3Img.sprite = m_secretStatusSprite;
				m_sub3Txt.text = UNKNOWN_VALUE;
			}
			else {
				m_sub3Obj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Can be called after the item data changes, to redraw the icon in the mode stored by the last
	/// Set.
	/// </summary>
	public void UpdateIcon() {
		if(m_isPostEnhanced)
			m_icon.SetDrillingData(m_item);
		else
			m_icon.SetData(m_item);
	}

	/// <summary>
	/// アイテムを外した状態として表示
	/// </summary>
	public void ShowEmpty() {
		// Only toggles the panels; the previous item and the refresh flag remain until the next
		// Set.
		m_main.SetActive(false);
		m_empty.SetActive(true);
	}
}
