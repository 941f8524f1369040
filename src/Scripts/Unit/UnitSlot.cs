/*
 * Shows one unit in a formation slot: its icon, background, frame, weapon icon, level digits,
 * limit-break badge, stats and name. SetData fills everything from a unit record. While a record
 * is assigned, the slot listens to that record's lock and costume events, and it detaches before
 * switching records and again in OnDestroy. Clicks and long presses are passed to the owning
 * FormationSlotGroup. Update keeps retrying the icon sprite for as long as it is still empty.
 */
using UnityEngine;

public class UnitSlot : MonoBehaviour {

	public FormationSlotGroup m_formationSlotGroup;
	public ButtonExtention m_slotBtn;
	public GameObject m_unitSlotObj;
	public GameObject m_unitStatusObj;
	public UnityEngine.UI.Image m_friendImg;
	public Sprite[] m_lvSprite;

	public Sprite[] m_limitBreakSprite;

	/// <summary>
	/// A null value means the slot is empty. This is also the object whose events the handlers are
	/// attached to.
	/// </summary>
	GlobalData.UnitData m_unitData = null;
	/// <summary>
	/// Stays -1 until Init is called. This is the value passed to SlotClick.
	/// </summary>
	int m_cardIndex = -1;
	UnityEngine.UI.Image m_slotImage;
	UnityEngine.UI.Image m_slotFrameImage;
	Animator m_slotFrameAnimator;
	/// <summary>
	/// These two flags record whether handlers are attached, so unregistering only removes from
	/// m_unitData what was actually added.
	/// </summary>
	bool LockSpriteRegistered = false;
    bool SpriteCheckRegistered = false;

	/// <summary>
	/// Lazily caches the Image on child 0 of the slot object, which is the unit icon.
	/// </summary>
	UnityEngine.UI.Image SlotImage {
		get {
			if (m_slotImage == null) {
				m_slotImage = m_unitSlotObj.GetChild(0).GetComponent<UnityEngine.UI.Image> ();
			}
			return m_slotImage;
		}
	}

	/// <summary>
	/// Child 1 carries both the frame Image and the frame Animator, and each is cached separately.
	/// </summary>
	UnityEngine.UI.Image SlotFrameImage {
		get {
			if (m_slotFrameImage == null) {
				m_slotFrameImage = m_unitSlotObj.GetChild(1).GetComponent<UnityEngine.UI.Image> ();
			}
			return m_slotFrameImage;
		}
	}

	Animator SlotFrameAnimator {
		get {
			if (m_slotFrameAnimator == null) {
				m_slotFrameAnimator = m_unitSlotObj.GetChild(1).GetComponent<Animator> ();
			}
			return m_slotFrameAnimator;
		}
	}

	// Use this for initialization
	void Start()
    {
        m_slotBtn.onClick.AddListener(ClickSlot);
        m_slotBtn.onLongPress.AddListener(IconPress);
    }

	// Update is called once per frame
	void Update()
    {
		// Runs every frame until GetUnitSlotSprite returns a sprite. This covers the case where
		// the lookup in SetData or OnSpriteUpdate produced none.
		if (m_unitData != null && SlotImage.sprite == null) {
			SlotImage.sprite = GlobalData.GetUnitSlotSprite (m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
		}
    }

	/// <summary>
	/// Detaches from the unit record so its events no longer call into a destroyed slot.
	/// </summary>
	void OnDestroy() {
		UnRegisterLockSprite ();
        UnRegisterSpriteCheck();
	}

	/// <summary>
	/// Puts the slot in an empty, non-clickable state and stores the index it reports on click.
	/// </summary>
	public void Init(int index) {
		m_slotBtn.interactable = false;
		m_unitSlotObj.SetActive(false);
		m_unitStatusObj.SetActive(false);
		m_cardIndex = index;
		m_friendImg.gameObject.SetActive(false);
	}

    public Color GetNameColor()
    {
        // Status child 1/4 is the name Text, the same one SetData writes data.name into.
        return m_unitStatusObj.GetChild(1).GetChild(4).GetComponent<UnityEngine.UI.Text>().color;
    }

    public void SetNameColor(Color color)
    {
        m_unitStatusObj.GetChild(1).GetChild(4).GetComponent<UnityEngine.UI.Text>().color = color;
    }

	public void SetData(GlobalData.UnitData data, bool isSelect, bool isFriend = false) {
        
		// Unregistering must happen before m_unitData is replaced. The handlers are attached to
		// the old record, and after the assignment the -= calls would target the new one.
		UnRegisterLockSprite();
        UnRegisterSpriteCheck();

        m_unitData = data;

		RegisterLockSprite ();
        RegisterSpriteCheck();

        m_slotBtn.interactable = isSelect;
		// A card_id of 0 counts as empty, just like null, and hides both the icon and the status
		// panels.
		m_unitSlotObj.SetActive((data != null && data.card_id != 0));
		m_unitStatusObj.SetActive((data != null && data.card_id != 0));

        if (m_unitSlotObj.activeSelf == true) {
			m_unitSlotObj.GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetUnitSlotBgSprite(data.rare, data.terrain);
			SlotImage.sprite = GlobalData.GetUnitSlotSprite(data.card_id, data.rare, data.equip_pcostume_id);
			if (SlotFrameAnimator != null) {
				// Rarity 5 plays the frame animation, rarity 6 also fires the "Evo" trigger, and
				// every other rarity stops the animator.
				switch (data.rare) {
				case 5:
					SlotFrameAnimator.enabled = true;
					break;
				case 6:
					SlotFrameAnimator.enabled = true;
					SlotFrameAnimator.SetTrigger("Evo");
					break;
				default:
					SlotFrameAnimator.enabled = false;
					break;
				}
			}
			SlotFrameImage.sprite = GlobalData.GetUnitSlotFrameSprite(data.rare);
			m_unitSlotObj.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetUnitSlotWeaponIconSprite(data.weapon);
			// Child 3 (friend marker) follows isFriend. Child 4 (plus image) always starts hidden
			// and is shown only through OnPlusImage.
			m_unitSlotObj.GetChild(3).GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(isFriend);
			m_unitSlotObj.GetChild(4).GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
		}

		if (m_unitStatusObj.activeSelf == true) {
			m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = null;
			m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = null;
			// Level is split into digit sprites. For example, lv 37 gives tens m_lvSprite[3] and
			// ones m_lvSprite[7]. For lv 7 the tens sprite stays null, so its Image is disabled
			// below. m_lvSprite needs an entry for every digit that can occur.
			ushort lv = GlobalData.GetUnitLv(data.exp);
			int lvMax = GlobalData.GetUnitLvMax(data.limit_break_lv);
			if (lv >= 10) {
				m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = m_lvSprite[lv / 10];
			}
			m_unitStatusObj.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = m_lvSprite[lv % 10];
			// Below the level cap, the digits are shown. At or above the cap, both digits are
			// hidden and the third image under status child 0 is shown in their place.
			if (lvMax > lv) {
				m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = (m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite != null);
				m_unitStatusObj.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = true;
				m_unitStatusObj.GetChild(0).GetChild(2).GetComponent<UnityEngine.UI.Image>().enabled = false;
			} else {
				m_unitStatusObj.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = false;
				m_unitStatusObj.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = false;
				m_unitStatusObj.GetChild(0).GetChild(2).GetComponent<UnityEngine.UI.Image>().enabled = true;
			}

			// The badge is hidden at limit_break_lv 0, but the sprite is still indexed.
			// m_limitBreakSprite therefore needs an entry for every level from 0 up to the highest
			// one.
			m_unitStatusObj.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = data.limit_break_lv != 0;
			m_unitStatusObj.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = m_limitBreakSprite[data.limit_break_lv];

			GameObject parent = m_unitStatusObj.GetChild(1);
			// HP, attack and defence are computed for the current level, while speed comes from
			// the data alone. Each value goes to its own number display under status child 1.
			ushort num = GlobalData.GetUnitHp(data, lv);
			m_unitStatusObj.GetChild(1).GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(num);
			num = GlobalData.GetUnitAtk(data, lv);
			m_unitStatusObj.GetChild(1).GetChild(1).GetComponent<DisplayNumbers2D>().EnterNumbers(num);
			num = GlobalData.GetUnitDef(data, lv);
			m_unitStatusObj.GetChild(1).GetChild(2).GetComponent<DisplayNumbers2D>().EnterNumbers(num);
			num = GlobalData.GetUnitSpeed(data);
			m_unitStatusObj.GetChild(1).GetChild(3).GetComponent<DisplayNumbers2D>().EnterNumbers(num);
			m_unitStatusObj.GetChild(1).GetChild(4).GetComponent<UnityEngine.UI.Text>().text = data.name;
		}
	}

	void RegisterLockSprite() {
		if (m_unitData == null) {
			return;
		}
		// Applies the current lock state at once (lock_flg 1 means locked), then follows later
		// changes through the event.
		SetLockSprite(m_unitData.lock_flg == 1);
		m_unitData.OnLockStatusChanged += SetLockSprite;
		LockSpriteRegistered = true;
	}

	void UnRegisterLockSprite() {
		if (LockSpriteRegistered) {
			m_unitData.OnLockStatusChanged -= SetLockSprite;
		}
		LockSpriteRegistered = false;
	}

	void SetLockSprite(bool isLocked) {
		m_unitStatusObj.GetChild(2).SetActive(isLocked);
	}

    void RegisterSpriteCheck()
    {
        if (m_unitData == null)
        {
            return;
        }
        m_unitData.OnCostumeChanged += OnSpriteUpdate;
        SpriteCheckRegistered = true;
    }

    void UnRegisterSpriteCheck()
    {
        if (SpriteCheckRegistered)
        {
            m_unitData.OnCostumeChanged -= OnSpriteUpdate;
        }
        SpriteCheckRegistered = false;
    }

    /// <summary>
    /// Runs on a costume change. It reloads the icon for the new costume and also asks
    /// FormationMain to refresh its models.
    /// </summary>
    void OnSpriteUpdate()
    {
        SlotImage.sprite = GlobalData.GetUnitSlotSprite(m_unitData.card_id, m_unitData.rare,
            m_unitData.equip_pcostume_id);
        FormationMain.UpdateModels();
    }

	public void OnPlusImage(bool on) {
		m_unitSlotObj.GetChild(4).GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(on);
	}

	public void ClickSlot() {
		// SlotClick receives the card index from Init, while SelSlotNo receives this slot's
		// position among its siblings. The two can differ.
		m_formationSlotGroup.SlotClick(m_cardIndex);
		m_formationSlotGroup.SelSlotNo = transform.GetSiblingIndex();
	}

	public void IconPress()
	{
		m_formationSlotGroup.IconPress(m_unitData);
	}
}
