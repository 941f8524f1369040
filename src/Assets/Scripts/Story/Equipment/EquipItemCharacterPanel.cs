/*
 * Shows one selected unit on the equipment screen with its four equipment slots, two rows of stat
 * values and the shape-set bonus texts, and routes taps on the unit and slots back to
 * EquipItemManager. Init must run first because the refresh paths read the manager's screen type.
 * SetCharacter stores the unit, rebinds its button and calls UpdateItems, which redraws the slots
 * and then the stats and bonus texts; the NewStatsUnit setter only redraws the stats, to preview a
 * second unit against the current one. SetItemForChar toggles an item on or off the current unit
 * through a coroutine that updates GlobalData, waits for the server call, logs an event and
 * refreshes both this panel and the manager's content panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EquipItemCharacterPanel : MonoBehaviour
{
	/// <summary>
	/// Bonus labels chosen by SetSillouet: the SMALL text is used when two or three equipped items
	/// share a shape, and the BIG text when all four do.
	/// </summary>
	private const string CIRCLE_BONUS_SMALL = "速度＋5";
	private const string CIRCLE_BONUS_BIG = "速度＋15";

	private const string HEX_BONUS_SMALL = "会心ダメ＋15%";
	private const string HEX_BONUS_BIG = "会心ダメ＋40%";

	private const string SQUARE_BONUS_SMALL = "会心率＋10%";
	private const string SQUARE_BONUS_BIG = "会心率＋25%";

	[Header("Character")]
	[SerializeField] private UnitIcon       m_unitIcon;
	[SerializeField] private Text           m_unitNameText;
	[SerializeField] private ButtonExtention m_characterButton;

	[Header("Stats")]
	[SerializeField] private Text m_statAtkBase;
	[SerializeField] private Text m_statAtkEquip;
	[SerializeField] private Text m_statGrdBase;
	[SerializeField] private Text m_statGrdEquip;
	[SerializeField] private Text m_statSpdBase;
	[SerializeField] private Text m_statSpdEquip;
	[SerializeField] private Text m_statLifeBase;
	[SerializeField] private Text m_statLifeEquip;
	[SerializeField] private Text m_statLckBase;
	[SerializeField] private Text m_statLckEquip;
	[SerializeField] private Text m_statCrtBase;
	[SerializeField] private Text m_statCrtEquip;

	[Space]
	[SerializeField] private Text m_bonusText1;
	[SerializeField] private Text m_bonusText2;

	[Header("Items")]
	[SerializeField] private Image               m_atkImg;
	[SerializeField] private EquipListIcon       m_atkIcon;
	[SerializeField] private GameObject          m_atkSelection;
	[SerializeField] private ButtonExtention     m_atkButton;

	[Space]
	[SerializeField] private Image           m_grdImg;
	[SerializeField] private EquipListIcon   m_grdIcon;
	[SerializeField] private GameObject      m_grdSelection;
	[SerializeField] private ButtonExtention m_grdButton;

	[Space]
	[SerializeField] private Image           m_spdImg;
	[SerializeField] private EquipListIcon   m_spdIcon;
	[SerializeField] private GameObject      m_spdSelection;
	[SerializeField] private ButtonExtention m_spdButton;

	[Space]
	[SerializeField] private Image           m_lifeImg;
	[SerializeField] private EquipListIcon   m_lifeIcon;
	[SerializeField] private GameObject      m_lifeSelection;
	[SerializeField] private ButtonExtention m_lifeButton;


	[Header("Sprites")]
	[SerializeField] private Sprite m_installAttackSprite;
	[SerializeField] private Sprite m_enhanchementAttackSprite;

	[Space]
	[SerializeField] private Sprite m_installGuardSprite;
	[SerializeField] private Sprite m_enhanchementGuardSprite;

	[Space]
	[SerializeField] private Sprite m_installSpeedSprite;
	[SerializeField] private Sprite m_enhanchementSpeedSprite;

	[Space]
	[SerializeField] private Sprite m_installLifeSprite;
	[SerializeField] private Sprite m_enhanchementLifeSprite;

	// store
	private EquipItemManager m_manager;
	/// <summary>
	/// Unit whose slots and stats are shown. When it is null, the stats read "0", the character
	/// button opens the equipped list and empty slots react to taps only on the enhancement screen.
	/// </summary>
	private GlobalData.UnitData m_currentUnit;
	/// <summary>
	/// Optional second unit read only by SetStats, to show its equipment bonus in place of the
	/// current unit's and colour each value against the current one.
	/// </summary>
	private GlobalData.UnitData m_newStatsUnit;

	// accesors
	public GlobalData.UnitData CurrentUnit { get { return m_currentUnit; } }

	/// <summary>
	/// Comparison is by reference, so assigning the same instance again does not redraw. Any other
	/// value, null included, redraws the stats at once; null returns the Equip texts to the current
	/// unit's values in the default colour.
	/// </summary>
	public GlobalData.UnitData NewStatsUnit {
		get { return m_newStatsUnit; }
		set {
			if (value != m_newStatsUnit) {
				m_newStatsUnit = value;
				SetStats();
			}
		}
	}

	// init
	public void Init(EquipItemManager manager) {
		// The manager has to be stored before SetCharacter(null) and SetItemSprites run, because
		// the empty-slot setters and the sprite switch read its CurrentScreenType even when no
		// unit is selected.
		m_manager = manager;
		SetCharacter(null);
		// Sprites are picked only here, from the screen type at the time of Init, since
		// SetItemSprites has no other caller.
		SetItemSprites();
	}

	// character
	public void SetCharacter(GlobalData.UnitData unitData) {
		m_currentUnit = unitData;

		if (m_currentUnit == null) {
			if (m_unitIcon.gameObject.activeSelf) {
				m_unitIcon.gameObject.SetActive(false);
			}
			
			m_unitNameText.text = string.Empty;
		}
		else {
			if (!m_unitIcon.gameObject.activeSelf) {
				m_unitIcon.gameObject.SetActive(true);
			}

			m_unitIcon.SetData(unitData, UnitIcon.INFO_TYPE.EQUIPMENT, false, false, false);
			m_unitNameText.text = unitData.name;
		}

		// Listeners are removed before they are added again because SetCharacter runs on every
		// unit change. The click side goes through the manager helper and the long-press side is
		// cleared directly.
		EquipItemManager.RemoveListenersAudioSafe(m_characterButton);
		m_characterButton.onLongPress.RemoveAllListeners();

		m_characterButton.onClick.AddListener(OnCharacterClicked);
		m_characterButton.onLongPress.AddListener(OnCharacterLongPressed);

		// UpdateItems redraws the slots, stats and bonus texts for the new unit. NewStatsUnit is
		// not cleared here, so a preview set earlier still affects SetStats.
		UpdateItems();
	}

	/// <summary>
	/// Redraws only the icon and name from the stored unit, with the same show and hide rules as
	/// SetCharacter, and leaves the buttons, slots and stats untouched.
	/// </summary>
	public void RefreshCharacterIcon() {
		if (CurrentUnit == null) {
			if (m_unitIcon.gameObject.activeSelf) {
				m_unitIcon.gameObject.SetActive(false);
			}

			m_unitNameText.text = string.Empty;
		}
		else {
			if (!m_unitIcon.gameObject.activeSelf) {
				m_unitIcon.gameObject.SetActive(true);
			}

			m_unitIcon.SetData(CurrentUnit, UnitIcon.INFO_TYPE.EQUIPMENT, false, false, false);
			m_unitNameText.text = CurrentUnit.name;
		}
	}

	// stats
	private void SetStats() {
		// Level is derived from exp on each call. The Base text uses the flag-true result and the
		// Equip text uses flag-false minus flag-true. For example, if the getter returns 120 with
		// true and 150 with false, the row shows 120 and 30.
		if (CurrentUnit != null) {
			// base props
			m_statAtkBase.text = GlobalData.GetUnitAtk(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true).ToString();
			m_statGrdBase.text = GlobalData.GetUnitDef(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true).ToString();
			m_statLifeBase.text = GlobalData.GetUnitHp(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true).ToString();
			m_statLckBase.text = GlobalData.GetUnitLuck(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true).ToString();
			m_statCrtBase.text = GlobalData.GetUnitCritical(CurrentUnit, true).ToString();
			m_statSpdBase.text = GlobalData.GetUnitSpeed(CurrentUnit, true).ToString();

			// equip props
			int atk = GlobalData.GetUnitAtk(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), false) - GlobalData.GetUnitAtk(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true);
			int grd = GlobalData.GetUnitDef(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), false) - GlobalData.GetUnitDef(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true);
			int hp = GlobalData.GetUnitHp(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), false) - GlobalData.GetUnitHp(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true);;
			int luck = GlobalData.GetUnitLuck(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), false) - GlobalData.GetUnitLuck(CurrentUnit, GlobalData.GetUnitLv(CurrentUnit.exp), true);;
			int crt = GlobalData.GetUnitCritical(CurrentUnit, false) - GlobalData.GetUnitCritical(CurrentUnit, true);
			int spd = GlobalData.GetUnitSpeed(CurrentUnit, false) - GlobalData.GetUnitSpeed(CurrentUnit, true);

			// With no preview, the current unit's own difference is shown in the manager's default
			// colour.
			if (NewStatsUnit == null) {
				m_statAtkEquip.text = atk.ToString();
				m_statGrdEquip.text = grd.ToString();
				m_statLifeEquip.text = hp.ToString();
				m_statLckEquip.text = luck.ToString();
				m_statCrtEquip.text = crt.ToString();
				m_statSpdEquip.text = spd.ToString();

				m_statAtkEquip.color = m_manager.StatColorDefault;
				m_statGrdEquip.color = m_manager.StatColorDefault;
				m_statLifeEquip.color = m_manager.StatColorDefault;
				m_statLckEquip.color = m_manager.StatColorDefault;
				m_statCrtEquip.color = m_manager.StatColorDefault;
				m_statSpdEquip.color = m_manager.StatColorDefault;
			}
			else {
				// new equip props
				int atkNew = GlobalData.GetUnitAtk(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), false) - GlobalData.GetUnitAtk(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), true);
				int grdNew = GlobalData.GetUnitDef(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), false) - GlobalData.GetUnitDef(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), true);
				int hpNew = GlobalData.GetUnitHp(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), false) - GlobalData.GetUnitHp(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), true);;
				int luckNew = GlobalData.GetUnitLuck(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), false) - GlobalData.GetUnitLuck(NewStatsUnit, GlobalData.GetUnitLv(NewStatsUnit.exp), true);;
				int crtNew = GlobalData.GetUnitCritical(NewStatsUnit, false) - GlobalData.GetUnitCritical(NewStatsUnit, true);
				int spdNew = GlobalData.GetUnitSpeed(NewStatsUnit, false) - GlobalData.GetUnitSpeed(NewStatsUnit, true);

				// set stats
				m_statAtkEquip.text = atkNew.ToString();
				m_statGrdEquip.text = grdNew.ToString();
				m_statLifeEquip.text = hpNew.ToString();
				m_statLckEquip.text = luckNew.ToString();
				m_statCrtEquip.text = crtNew.ToString();
				m_statSpdEquip.text = spdNew.ToString();

				// set stats colors
				m_statAtkEquip.color = m_manager.GetColor(atk, atkNew);
				m_statGrdEquip.color = m_manager.GetColor(grd, grdNew);
				m_statLifeEquip.color = m_manager.GetColor(hp, hpNew);
				m_statLckEquip.color = m_manager.GetColor(luck, luckNew);
				m_statCrtEquip.color = m_manager.GetColor(crt, crtNew);
				m_statSpdEquip.color = m_manager.GetColor(spd, spdNew);
			}
		}
		else {
			// base props
			m_statAtkBase.text = "0";
			m_statGrdBase.text = "0";
			m_statLifeBase.text = "0";
			m_statLckBase.text = "0";
			m_statCrtBase.text = "0";
			m_statSpdBase.text = "0";

			// equip props
			m_statAtkEquip.text = "0";
			m_statGrdEquip.text = "0";
			m_statLifeEquip.text = "0";
			m_statLckEquip.text = "0";
			m_statCrtEquip.text = "0";
			m_statSpdEquip.text = "0";
		}
	}

	// sillouet bonus
	private void SetSillouet() {
		// Both texts are cleared first, so a unit with no matching pair of shapes, or no unit at
		// all, shows no bonus.
		m_bonusText1.text = string.Empty;
		m_bonusText2.text = string.Empty;

		if (CurrentUnit != null) {
			// Counts the shapes of the equipped items. Only slot ids above zero are looked up, so
			// empty slots add nothing.
			int circle = 0;
			int hexagonal = 0;
			int square = 0;

			if (CurrentUnit.pitem_id0 > 0) {
				switch (GlobalData.GetEquipData(CurrentUnit.pitem_id0).shape) {
				case GlobalData.EQUIP_SHAPE.CIRCLE:
					circle++;
					break;
				case GlobalData.EQUIP_SHAPE.HEXAGONAL:
					hexagonal++;
					break;
				case GlobalData.EQUIP_SHAPE.SQUARE:
					square++;
					break;
				}
			}

			if (CurrentUnit.pitem_id1 > 0) {
				switch (GlobalData.GetEquipData(CurrentUnit.pitem_id1).shape) {
				case GlobalData.EQUIP_SHAPE.CIRCLE:
					circle++;
					break;
				case GlobalData.EQUIP_SHAPE.HEXAGONAL:
					hexagonal++;
					break;
				case GlobalData.EQUIP_SHAPE.SQUARE:
					square++;
					break;
				}
			}

			if (CurrentUnit.pitem_id2 > 0) {
				switch (GlobalData.GetEquipData(CurrentUnit.pitem_id2).shape) {
				case GlobalData.EQUIP_SHAPE.CIRCLE:
					circle++;
					break;
				case GlobalData.EQUIP_SHAPE.HEXAGONAL:
					hexagonal++;
					break;
				case GlobalData.EQUIP_SHAPE.SQUARE:
					square++;
					break;
				}
			}

			if (CurrentUnit.pitem_id3 > 0) {
				switch (GlobalData.GetEquipData(CurrentUnit.pitem_id3).shape) {
				case GlobalData.EQUIP_SHAPE.CIRCLE:
					circle++;
					break;
				case GlobalData.EQUIP_SHAPE.HEXAGONAL:
					hexagonal++;
					break;
				case GlobalData.EQUIP_SHAPE.SQUARE:
					square++;
					break;
				}
			}

			// circle
			if (circle >= 2) {
				if (circle >= 4) {
					m_bonusText1.text = CIRCLE_BONUS_BIG;
				}
				else if (square >= 2) {
					m_bonusText1.text = CIRCLE_BONUS_SMALL;
					m_bonusText2.text = SQUARE_BONUS_SMALL;
				}
				else if (hexagonal >= 2) {
					m_bonusText1.text = CIRCLE_BONUS_SMALL;
					m_bonusText2.text = HEX_BONUS_SMALL;
				}
				else {
					m_bonusText1.text = CIRCLE_BONUS_SMALL;
				}
			}
			// hexagonal
			else if (hexagonal >= 2) {
				if (hexagonal >= 4) {
					m_bonusText1.text = HEX_BONUS_BIG;
				}
				else if (square >= 2) {
					m_bonusText1.text = SQUARE_BONUS_SMALL;
					m_bonusText2.text = HEX_BONUS_SMALL;
				}
				else {
					m_bonusText1.text = HEX_BONUS_SMALL;
				}
			}
			// square
			else if (square >= 2) {
				if (square >= 4) {
					m_bonusText1.text = SQUARE_BONUS_BIG;
				}
				else {
					m_bonusText1.text = SQUARE_BONUS_SMALL;
				}
			}
		}
	}

	// item sprites
	private void SetItemSprites() {
		// Any other screen type leaves the image sprites as they are.
		switch (m_manager.CurrentScreenType) {
		case EquipItemManager.ScreenTypes.ItemInstall:
			m_atkImg.sprite = m_installAttackSprite;
			m_grdImg.sprite = m_installGuardSprite;
			m_spdImg.sprite = m_installSpeedSprite;
			m_lifeImg.sprite = m_installLifeSprite;
			break;
		case EquipItemManager.ScreenTypes.ItemEnhancement:
			m_atkImg.sprite = m_enhanchementAttackSprite;
			m_grdImg.sprite = m_enhanchementGuardSprite;
			m_spdImg.sprite = m_enhanchementSpeedSprite;
			m_lifeImg.sprite = m_enhanchementLifeSprite;
			break;
		}
	}

	// item methods
	public void SetItemForChar(ulong pitemId,Action callback=null)
	{
		// Returns before starting the coroutine when there is no unit or the id has no equip data,
		// so the loading dialog is not opened in those cases.
		if (m_currentUnit == null) return;
		GlobalData.EquipItemData item = GlobalData.GetEquipData(pitemId);
		if (item == null) return;
		StartCoroutine(UpdateUnitEquipment(item,callback));
	}

	private System.Collections.IEnumerator UpdateUnitEquipment(GlobalData.EquipItemData item,Action callback)
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		bool isEquipped = true;
		// If the item is not on this unit, it is equipped with UpdateUnitEquip and the item's
		// type. If it already is, the same call with id 0 removes it. Either way the unit is read
		// back from GlobalData and all four slot ids are sent, so the server gets the full slot
		// set, not a single change.
		if (GlobalData.GetEquipUnit(item.pitem_id) != m_currentUnit.pcard_id)
		{
			GlobalData.UpdateUnitEquip(m_currentUnit.pcard_id, item.pitem_id, item.type);
			GlobalData.UnitData card = GlobalData.GetUnitData(m_currentUnit.pcard_id);
			// The coroutine resumes only after ServerData.UnitEquip finishes, so the log and the
			// redraw below see the updated slots.
			yield return ServerData.UnitEquip(card.pcard_id, card.pitem_id0, card.pitem_id1, card.pitem_id2, card.pitem_id3);
		}
		else
		{
			isEquipped = false;
			GlobalData.UpdateUnitEquip(m_currentUnit.pcard_id,0, item.type);
			GlobalData.UnitData card = GlobalData.GetUnitData(m_currentUnit.pcard_id);
			yield return ServerData.UnitEquip(card.pcard_id, card.pitem_id0, card.pitem_id1, card.pitem_id2, card.pitem_id3);
		}
		
		{
			// Logs the unit and the item, with Action set to Equipped or Removed according to the
			// branch taken above.
			string eventName = "EquipItem";
			var paramDict = new System.Collections.Generic.Dictionary<string, object>();
			paramDict.Add("UnitName", m_currentUnit.name);
			paramDict.Add("UnitRare", m_currentUnit.rare);
			paramDict.Add("UnitLevel", GlobalData.GetUnitLv(m_currentUnit.exp));
			paramDict.Add("Action", isEquipped ? "Equipped" : "Removed");
			paramDict.Add("ItemName", item.name);
			paramDict.Add("ItemRare", item.rare);
			paramDict.Add("ItemType", item.type);
			paramDict.Add("ItemShape", item.shape);
			paramDict.Add("ItemLevel", item.limit_break_lv);
			EventLog.Log(eventName, paramDict);
		}

		// The order is: redraw this panel, run the caller's callback, refresh the manager's
		// content panel, and only then close the loading dialog opened at the start.
		UpdateItems();
		if(callback != null) callback();
		m_manager.RefreshContentPanel();
		LoadWaitDlgManager.LoadEnd();
	}

	/// <summary>
	/// Reports whether any of the four slots holds an item. Returns false when no unit is selected.
	/// </summary>
	public bool HasItems() {
		if (m_currentUnit == null) {
			return false;
		}

		return m_currentUnit.pitem_id0 > 0 || m_currentUnit.pitem_id1 > 0 || m_currentUnit.pitem_id2 > 0 || m_currentUnit.pitem_id3 != 0;
	}

	/// <summary>
	/// Slots are redrawn first and stats and bonus texts follow, all read from m_currentUnit.
	/// </summary>
	public void UpdateItems() {
		if (m_currentUnit == null) {
			SetAtk(null);
			SetGrd(null);
			SetSpd(null);
			SetLife(null);
		}
		else {
			SetAtk(GlobalData.GetEquipData(m_currentUnit.pitem_id0));
			SetGrd(GlobalData.GetEquipData(m_currentUnit.pitem_id1));
			SetSpd(GlobalData.GetEquipData(m_currentUnit.pitem_id2));
			SetLife(GlobalData.GetEquipData(m_currentUnit.pitem_id3));
		}

		SetStats();
		SetSillouet();
	}

	/// <summary>
	/// Rebinds the attack slot button on every call. An empty slot hides its icon and highlight,
	/// and gets handlers only when a unit is selected or the screen is ItemEnhancement, so on the
	/// install screen with no unit it ignores taps. A filled slot shows the icon and always gets
	/// both handlers.
	/// </summary>
	private void SetAtk(GlobalData.EquipItemData itemData) {
		EquipItemManager.RemoveListenersAudioSafe(m_atkButton);
		m_atkButton.onLongPress.RemoveAllListeners();

		if (itemData == null) {
			if (m_atkIcon.gameObject.activeSelf) {
				m_atkIcon.gameObject.SetActive(false);
			}

			if (m_atkSelection.activeSelf) {
				m_atkSelection.SetActive(false);
			}

			if (m_currentUnit != null || m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
				m_atkButton.onClick.AddListener(OnAttackIconClicked);
				m_atkButton.onLongPress.AddListener(OnAttackIconLongPressed);
			}
		}
		else {
			if (!m_atkIcon.gameObject.activeSelf) {
				m_atkIcon.gameObject.SetActive(true);
			}

			// The highlight is hidden on each redraw, and SetItemSelection turns it back on.
			m_atkIcon.SetData(itemData, false, false, false, false);
			
			if (m_atkSelection.activeSelf) {
				m_atkSelection.SetActive(false);
			}

			m_atkButton.onClick.AddListener(OnAttackIconClicked);
			m_atkButton.onLongPress.AddListener(OnAttackIconLongPressed);
		}
	}

	/// <summary>
	/// Same pattern as SetAtk, applied to the guard slot and its handlers.
	/// </summary>
	private void SetGrd(GlobalData.EquipItemData itemData) {
		EquipItemManager.RemoveListenersAudioSafe(m_grdButton);
		m_grdButton.onLongPress.RemoveAllListeners();

		if (itemData == null) {
			if (m_grdIcon.gameObject.activeSelf) {
				m_grdIcon.gameObject.SetActive(false);
			}

			if (m_grdSelection.activeSelf) {
				m_grdSelection.SetActive(false);
			}

			if (m_currentUnit != null || m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
				m_grdButton.onClick.AddListener(OnGuardIconClicked);
				m_grdButton.onLongPress.AddListener(OnGuardIconLongPressed);
			}
		}
		else {
			if (!m_grdIcon.gameObject.activeSelf) {
				m_grdIcon.gameObject.SetActive(true);
			}

			m_grdIcon.SetData(itemData, false, false, false, false);

			if (m_grdSelection.activeSelf) {
				m_grdSelection.SetActive(false);
			}

			m_grdButton.onClick.AddListener(OnGuardIconClicked);
			m_grdButton.onLongPress.AddListener(OnGuardIconLongPressed);
		}
	}

	/// <summary>
	/// Same pattern as SetAtk, applied to the speed slot and its handlers.
	/// </summary>
	private void SetSpd(GlobalData.EquipItemData itemData) {
		EquipItemManager.RemoveListenersAudioSafe(m_spdButton);
		m_spdButton.onLongPress.RemoveAllListeners();

		if (itemData == null) {
			if (m_spdIcon.gameObject.activeSelf) {
				m_spdIcon.gameObject.SetActive(false);
			}

			if (m_spdSelection.activeSelf) {
				m_spdSelection.SetActive(false);
			}

			if (m_currentUnit != null || m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
				m_spdButton.onClick.AddListener(OnSpeedIconClicked);
				m_spdButton.onLongPress.AddListener(OnSpeedIconLongPressed);
			}
		}
		else {
			if (!m_spdIcon.gameObject.activeSelf) {
				m_spdIcon.gameObject.SetActive(true);
			}

			m_spdIcon.SetData(itemData, false, false, false, false);

			if (m_spdSelection.activeSelf) {
				m_spdSelection.SetActive(false);
			}

			m_spdButton.onClick.AddListener(OnSpeedIconClicked);
			m_spdButton.onLongPress.AddListener(OnSpeedIconLongPressed);
		}
	}

	/// <summary>
	/// Same pattern as SetAtk, applied to the life slot and its handlers.
	/// </summary>
	private void SetLife(GlobalData.EquipItemData itemData) {
		EquipItemManager.RemoveListenersAudioSafe(m_lifeButton);
		m_lifeButton.onLongPress.RemoveAllListeners();

		if (itemData == null) {
			if (m_lifeIcon.gameObject.activeSelf) {
				m_lifeIcon.gameObject.SetActive(false);
			}

			if (m_lifeSelection.activeSelf) {
				m_lifeSelection.SetActive(false);
			}

			if (m_currentUnit != null || m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
				m_lifeButton.onClick.AddListener(OnLifeIconClicked);
				m_lifeButton.onLongPress.AddListener(OnLifeIconLongPressed);
			}
		}
		else {
			if (!m_lifeIcon.gameObject.activeSelf) {
				m_lifeIcon.gameObject.SetActive(true);
			}

			m_lifeIcon.SetData(itemData, false, false, false, false);

			if (m_lifeSelection.activeSelf) {
				m_lifeSelection.SetActive(false);
			}

			m_lifeButton.onClick.AddListener(OnLifeIconClicked);
			m_lifeButton.onLongPress.AddListener(OnLifeIconLongPressed);
		}
	}

	/// <summary>
	/// Highlights only the slot whose item list matches the content type. Any other content type,
	/// such as a character list, turns all four off.
	/// </summary>
	public void SetItemSelection(EquipItemContentPanel.ContentTypes type) {
		m_atkSelection.SetActive(type == EquipItemContentPanel.ContentTypes.ItemsAttack);
		m_grdSelection.SetActive(type == EquipItemContentPanel.ContentTypes.ItemsGuard);
		m_spdSelection.SetActive(type == EquipItemContentPanel.ContentTypes.ItemsSpeed);
		m_lifeSelection.SetActive(type == EquipItemContentPanel.ContentTypes.ItemsLife);
	}

	public void ClearItemSelection() {
		m_atkSelection.SetActive(false);
		m_grdSelection.SetActive(false);
		m_spdSelection.SetActive(false);
		m_lifeSelection.SetActive(false);
	}

	// events
	public void OnCharacterClicked() {
		// With no unit, or with at least one slot filled, the equipped character list opens. Only
		// a unit whose four slots are all empty gets the unequipped list.
		if (m_currentUnit == null || m_currentUnit.pitem_id0 > 0 || m_currentUnit.pitem_id1 > 0 || m_currentUnit.pitem_id2 > 0 || m_currentUnit.pitem_id3 > 0) {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersEquipped);
		}
		else {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
		}
	}

	public void OnAttackIconClicked() {
		// On the install screen a tap opens the attack item list. On the enhancement screen it
		// selects the equipped item, or opens the unequipped character list when there is no unit
		// or the slot is empty.
		if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemInstall) {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.ItemsAttack);
		}
		else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
			if (CurrentUnit == null || CurrentUnit.pitem_id0 <= 0) m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
			else m_manager.OnItemSelected(CurrentUnit.pitem_id0);
		}
	}

	/// <summary>
	/// Same routing as OnAttackIconClicked, using the guard list and pitem_id1.
	/// </summary>
	public void OnGuardIconClicked() {
		if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemInstall) {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.ItemsGuard);
		}
		else if(m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
			if (CurrentUnit == null || CurrentUnit.pitem_id1 <= 0) m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
			else m_manager.OnItemSelected(CurrentUnit.pitem_id1);
		}
	}

	/// <summary>
	/// Same routing as OnAttackIconClicked, using the speed list and pitem_id2.
	/// </summary>
	public void OnSpeedIconClicked() {
		if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemInstall) {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.ItemsSpeed);
		}
		else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
			if (CurrentUnit == null || CurrentUnit.pitem_id2 <= 0) m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
			else m_manager.OnItemSelected(CurrentUnit.pitem_id2);
		}
	}

	/// <summary>
	/// Same routing as OnAttackIconClicked, using the life list and pitem_id3.
	/// </summary>
	public void OnLifeIconClicked() {
		if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemInstall) {
			m_manager.ShowContent(EquipItemContentPanel.ContentTypes.ItemsLife);
		}
		else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement) {
			if (CurrentUnit == null || CurrentUnit.pitem_id3 <= 0) m_manager.ShowContent(EquipItemContentPanel.ContentTypes.CharactersUnequipped);
			else m_manager.OnItemSelected(CurrentUnit.pitem_id3);
		}
	}

	/// <summary>
	/// Opens the unit detail view for the shown icon and passes a callback that refreshes the
	/// manager's content panel.
	/// </summary>
	public void OnCharacterLongPressed() {
		if (m_currentUnit == null) {
			return;
		}

		m_manager.OnUnitDetail(CurrentUnit, m_unitIcon, () => {
			m_manager.RefreshContentPanel();
		});
	}

	/// <summary>
	/// Ignored when there is no unit or the slot is empty. Otherwise opens the item's detail view,
	/// with a callback that refreshes the content panel.
	/// </summary>
	public void OnAttackIconLongPressed() {
		if (m_currentUnit == null || m_currentUnit.pitem_id0 <= 0) {
			return;
		}

		m_manager.OnItemDetail(GlobalData.GetEquipData(CurrentUnit.pitem_id0), m_atkIcon, () => {
			m_manager.RefreshContentPanel();
		});
	}

	/// <summary>
	/// Same as OnAttackIconLongPressed, for the guard slot.
	/// </summary>
	public void OnGuardIconLongPressed() {
		if (m_currentUnit == null || m_currentUnit.pitem_id1 <= 0) {
			return;
		}

		m_manager.OnItemDetail(GlobalData.GetEquipData(CurrentUnit.pitem_id1), m_grdIcon, () => {
			m_manager.RefreshContentPanel();
		});
	}

	/// <summary>
	/// Same as OnAttackIconLongPressed, for the speed slot.
	/// </summary>
	public void OnSpeedIconLongPressed() {
		if (m_currentUnit == null || m_currentUnit.pitem_id2 <= 0) {
			return;
		}

		m_manager.OnItemDetail(GlobalData.GetEquipData(CurrentUnit.pitem_id2), m_spdIcon, () => {
			m_manager.RefreshContentPanel();
		});
	}

	/// <summary>
	/// Same as OnAttackIconLongPressed, for the life slot.
	/// </summary>
	public void OnLifeIconLongPressed() {
		if (m_currentUnit == null || m_currentUnit.pitem_id3 <= 0) {
			return;
		}

		m_manager.OnItemDetail(GlobalData.GetEquipData(CurrentUnit.pitem_id3), m_lifeIcon, () => {
			m_manager.RefreshContentPanel();
		});
	}
}
