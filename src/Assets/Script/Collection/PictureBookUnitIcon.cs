/*
 * A unit icon in the picture book. Init turns off the images and number displays, clears both
 * flags and disables the button. SetData fills the name, portrait, frame, weapon and background
 * from a PictureBookUnit, or clears them for null. It then enables the button only if the shared
 * picture book list marks that card as owned. Clicks and long presses only raise the IsSelect and
 * IsTap flags.
 */
using UnityEngine;
using Battle.Script.Units;

public class PictureBookUnitIcon : MonoBehaviour
{
	public ButtonExtention m_iconBtn;
	public UnityEngine.UI.Image m_unitImg;
	public UnityEngine.UI.Image m_frameImg;
	public UnityEngine.UI.Image m_weaponImg;
	public UnityEngine.UI.Image m_limitBreakLv;
	public UnityEngine.UI.Text m_CardName;

	public GameObject m_mask;

	public DisplayNumbers2D m_lvDisplay;
	public UnityEngine.UI.Image m_lvMax;

	public UnityEngine.UI.Image m_skillSpLvBase;
	public DisplayNumbers2D m_skillSpLvDisplay;

	public UnityEngine.UI.Image m_equipBase;
	public DisplayNumbers2D m_equipNumDisplay;

	public UnityEngine.UI.Image m_lockIcon;

	/// <summary>
	/// IsTap is raised by a long press and IsSelect by a click. Init is the only place in this
	/// class that clears them.
	/// </summary>
	public bool IsTap;
	public bool IsSelect;

	public UnityEngine.UI.Image m_bg;

	public CollectionData.PictureBookUnit m_unitData = null;

	public Sprite[] m_limitBreakLvSprite;
	public Sprite m_skillEnhancementSprite;
	public Sprite m_skillWeakening;
	public Sprite m_skillRecovery;
	public Sprite m_skillAttack;
	public Sprite m_skillSP;

	public enum INFO_TYPE
	{
		NORMAL,
		EQUIPMENT,
		SKILL,
		SKILL_SP,
	}

	// Use this for initialization
	void Start ()
	{
		// The listeners are added in Start, so the flags can only be raised once the object has
		// started.
		m_iconBtn.onClick.AddListener(()=>this.IconClick());
		m_iconBtn.onLongPress.AddListener(()=>this.IconPress());
	}

	public void Init()
	{
		m_unitData = null;
		m_unitImg.enabled = false;
		m_frameImg.enabled = false;
		m_weaponImg.enabled = false;
		m_limitBreakLv.enabled = false;
		m_bg.enabled = false;
		m_lvDisplay.gameObject.SetActive(false);
		m_lvMax.enabled = false;
		m_skillSpLvBase.enabled = false;
		m_skillSpLvDisplay.gameObject.SetActive(false);
		m_equipBase.enabled = false;
		m_equipNumDisplay.gameObject.SetActive(false);
		m_lockIcon.enabled = false;
		IsSelect = false;
		IsTap = false;

		m_iconBtn.interactable = false;
	}

	public void SetData(CollectionData.PictureBookUnit data, INFO_TYPE info_type = INFO_TYPE.NORMAL)
	{
		m_unitData = data;
		if (m_unitData != null)
		{
			m_CardName.text = m_unitData.name;
			m_CardName.enabled = true;
		// Rarity above 5 is clamped, so rare 7 asks for the rank-5 icon, while values up to 5 pass
		// through unchanged.
		byte rank = (byte)m_unitData.rare;
		if(m_unitData.rare > 5) rank = 5;
			m_unitImg.sprite = GlobalData.GetUnitIconSprite(m_unitData.card_id, rank);
			m_frameImg.sprite = CollectionUIDatas.Instance._PictureBookFlame;
			m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(data.weapon);
			m_bg.sprite = GlobalData.GetUnitIconBgSprite(1);
			m_skillSpLvBase.enabled = false;
			m_skillSpLvDisplay.gameObject.SetActive(false);
			m_equipBase.enabled = false;
			m_equipNumDisplay.gameObject.SetActive(false);
		}
		else
		{
			m_unitImg.sprite = null;
			m_frameImg.sprite = null;
			m_weaponImg.sprite = null;
			m_bg.sprite = null;
			m_limitBreakLv.sprite = null;
			m_lvMax.enabled = false;
			m_lvDisplay.gameObject.SetActive(false);
			// For an empty icon the level display is reset to 0 as well as hidden.
			m_lvDisplay.EnterNumbers(0);
			m_skillSpLvBase.enabled = false;
			m_skillSpLvDisplay.gameObject.SetActive(false);
			m_equipBase.enabled = false;
			m_equipNumDisplay.gameObject.SetActive(false);
			m_lockIcon.enabled = false;
			m_CardName.enabled = false;
		}
		// These enable flags follow sprite presence, so null data, or a lookup that returns null,
		// hides that image.
		m_unitImg.enabled = m_unitImg.sprite != null;
		m_frameImg.enabled = m_frameImg.sprite != null;
		m_bg.enabled = m_bg.sprite != null;
		m_mask.SetActive(false);

		// The button is only turned on here and never turned off. Call Init before reusing an
		// icon, or a previously owned unit leaves it interactable.
		if (m_unitData != null)
		{
			for(int i = 0; i<CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList.Count; i++)
			{
				// A unit counts as owned when any list entry with the same card_id has
				// possession_unit 1.
				if(CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].card_id == m_unitData.card_id
				   &&CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].possession_unit == 1)
				{
					m_iconBtn.interactable = true;
					break;
				}
			}
		}
	}

	public void IconClick()
	{
		IsSelect = true;
	}

	public void IconPress()
	{
		IsTap = true;
	}
}
