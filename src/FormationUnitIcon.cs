/*
 * Shows one formation slot's unit icon and relays touches on it to the owning FormationSlotGroup.
 * Init clears the icon parent, spawns a fresh UnitIcon from the prefab and resets the level label,
 * overlay and selectable flag. SetData then fills the icon and switches the level label and
 * disabled overlay. Update polls the icon's tap and select flags each frame and forwards them to
 * the group.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FormationUnitIcon : MonoBehaviour
{
	public FormationSlotGroup m_formationSlotGroup;

	public GameObject m_unitIconPrefab;

	public GameObject m_unitIconParent;

	public GameObject m_unitIcon;

	public GameObject m_lvObj;

	public Text m_LvText;

	/// <summary>
	/// Slot index handed to SlotClick. It stays -1 until Init assigns it.
	/// </summary>
	public int m_cardIndex = -1;

	/// <summary>
	/// Gates both SlotClick paths. SetData sets it and Init clears it.
	/// </summary>
	private bool m_isSelect;

	public Image m_disableImg;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.m_unitIcon != null)
		{
			// Tap wins over select in the same frame. Each flag is cleared before forwarding so a
			// press is handled once. A select is cleared even when the slot is not selectable, so
			// it is dropped rather than kept.
			if (this.m_unitIcon.GetComponent<UnitIcon>() != null && this.m_unitIcon.GetComponent<UnitIcon>().IsTap)
			{
				this.m_unitIcon.GetComponent<UnitIcon>().IsTap = false;
				this.m_formationSlotGroup.IconPress(this.m_unitIcon.GetComponent<UnitIcon>().m_unitData, this.m_unitIcon.GetComponent<UnitIcon>());
			}
			else if (this.m_unitIcon.GetComponent<UnitIcon>() != null && this.m_unitIcon.GetComponent<UnitIcon>().IsSelect)
			{
				this.m_unitIcon.GetComponent<UnitIcon>().IsSelect = false;
				if (this.m_isSelect)
				{
					this.m_formationSlotGroup.SlotClick(this.m_cardIndex);
				}
			}
		}
	}

	public void Init(int index)
	{
		for (int i = 0; i < this.m_unitIconParent.transform.childCount; i++)
		{
			// Destroy is deferred to the end of the frame, so childCount stays stable during this
			// loop. The loop removes icons left by earlier Init calls.
			UnityEngine.Object.Destroy(this.m_unitIconParent.transform.GetChild(i).gameObject);
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.m_unitIconPrefab);
		this.m_unitIcon = gameObject;
		// Passing false keeps the prefab's local transform instead of its world pose. The position
		// is then zeroed to sit on the parent.
		this.m_unitIcon.transform.SetParent(this.m_unitIconParent.transform, false);
		this.m_unitIcon.transform.localPosition = Vector3.zero;
		this.m_unitIcon.GetComponent<UnitIcon>().Init();
		this.m_lvObj.SetActive(false);
		this.m_isSelect = false;
		this.m_cardIndex = index;
		this.m_disableImg.enabled = false;
	}

	public void SetData(GlobalData.UnitData data, bool isSelect)
	{
		this.m_isSelect = isSelect;
		// The button's interactable state and the disabled overlay are always opposites, both
		// driven by isSelect.
		base.transform.GetComponent<Button>().interactable = isSelect;
		this.m_lvObj.SetActive(data != null && data.card_id != 0u);
		// Tests the hierarchy rather than the flag set just above, so the text is refreshed only
		// when the whole hierarchy is visible. Because the label is off for null data, this also
		// keeps data.exp from being read on null.
		if (this.m_lvObj.activeInHierarchy)
		{
			ushort unitLv = GlobalData.GetUnitLv(data.exp);
			this.m_LvText.text = "Lv:" + unitLv.ToString();
		}
		this.m_disableImg.enabled = !isSelect;
		if (this.m_unitIcon != null && this.m_unitIcon.GetComponent<UnitIcon>() != null)
		{
			this.m_unitIcon.GetComponent<UnitIcon>().SetData(data, UnitIcon.INFO_TYPE.NORMAL, false, false, false);
		}
	}

	public void ClickIcon()
	{
		if (this.m_isSelect)
		{
			this.m_formationSlotGroup.SlotClick(this.m_cardIndex);
		}
	}
}
