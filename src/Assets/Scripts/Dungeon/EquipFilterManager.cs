/*
 * Keeps the on/off flags of two filter dialogs, one for equipment and one for element items, and
 * shows each flag as an on or off sprite on its button. An open call hides both dialogs, allocates
 * fresh flag arrays, shows the wanted dialog and copies the caller's flags in. Each click handler
 * then flips one flag and redraws every button image. The apply, cancel and reset handlers hand
 * control to EquipSortFilterManager, which can read the live arrays through the two properties.
 * The click handlers and the image refresh need an open call first, because the arrays are only
 * allocated there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EquipFilterManager : MonoBehaviour {

	/// <summary>
	/// Flag identifiers for the equipment filter. NONE is 0 and is never stored, so flag N sits at
	/// array index N - 1; for example, SHAPE_CIRCLE (10) is at index 9.
	/// </summary>
	public enum EquipFilterState
	{
		NONE = 0,
		RARITY_N,
		RARITY_HN,
		RARITY_R,
		RARITY_SR,
		RARITY_SSR,
		KIND_ATK,
		KIND_GUARD,
		KIND_ACCEL,
		KIND_STAMINA,
		SHAPE_CIRCLE,
		SHAPE_SQUARE,
		SHAPE_HEXAGONAL,
		SUB_HP,
		SUB_ATK,
		SUB_DEF,
		SUB_SPEED,
		SUB_LUCK,
		SUB_CRITICAL,
		/// <summary>
		/// FilterCount reuses the last value, 18, which is also the array length, so indices 0 to
		/// 17 cover RARITY_N through SUB_CRITICAL. A flag added after SUB_CRITICAL gets no slot
		/// unless this alias moves with it.
		/// </summary>
		FilterCount = SUB_CRITICAL,
	}
	/// <summary>
	/// Same layout for element items, limited to rarity and kind. FilterCount is KIND_STAMINA, 9,
	/// so the indices run from 0 to 8.
	/// </summary>
	public enum ElementFilterState
	{
		NONE = 0,
		RARITY_N,
		RARITY_HN,
		RARITY_R,
		RARITY_SR,
		RARITY_SSR,
		KIND_ATK,
		KIND_GUARD,
		KIND_ACCEL,
		KIND_STAMINA,
		FilterCount = KIND_STAMINA,
	}
	public GameObject m_equipFilterDlg;
	public GameObject m_elementFilterDlg;

	/// <summary>
	/// Indexed by enum value minus one. It stays null until an open call allocates it through Init.
	/// </summary>
	private bool[] m_equipFilterState;
	private bool[] m_elementFilterState;

	/// <summary>
	/// These arrays run parallel to m_equipFilterState: entry i of the image, on-sprite and
	/// off-sprite arrays belongs to flag i, so each needs at least 18 entries.
	/// </summary>
	public Image[]	m_equipFilterImg;
	public Sprite[]	m_equipFilterSpriteOn;
	public Sprite[]	m_equipFilterSpriteOff;

	/// <summary>
	/// These run parallel to m_elementFilterState. The redraw loop runs over this image array's
	/// length and reads the flag at the same index, so it may hold at most the 9 flags' worth of
	/// entries.
	/// </summary>
	public Image[] m_elementFilterImg;
	public Sprite[] m_elementFilterSpriteOn;
	public Sprite[] m_elementFilterSpriteOff;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Both properties hand out the field's array itself. A caller therefore sees later clicks and
	/// resets, and any writes by the caller land here.
	/// </summary>
	public bool[] EquipFilter{ get{ return m_equipFilterState; } }
	public bool[] ElementFilter{ get{ return m_elementFilterState; } }

	/// <summary>
	/// Hides both dialogs and replaces both flag arrays with new all-false arrays, discarding the
	/// flags of whichever dialog was open before.
	/// </summary>
	private void Init()
	{
		m_elementFilterDlg.SetActive(false);
		m_equipFilterDlg.SetActive(false);

		m_equipFilterState = new bool[(int)EquipFilterState.FilterCount];
		m_elementFilterState = new bool[(int)ElementFilterState.FilterCount];
	}

	/// <summary>
	/// Resets through Init, then shows only the equipment dialog and loads the given flags. CopyTo
	/// throws if preFilterState is null or longer than 18; a shorter array leaves the remaining
	/// flags false. Both arrays exist after Init, so the redraw can safely touch the element images
	/// too.
	/// </summary>
	public void OpenEquipFilterDlg(bool[] preFilterState)
	{
		Init ();

		m_elementFilterDlg.SetActive(false);
		m_equipFilterDlg.SetActive(true);
		preFilterState.CopyTo(m_equipFilterState, 0);
		SetFilterBtnImg();
	}

	/// <summary>
	/// Mirror of OpenEquipFilterDlg for the element dialog, so preFilterState may hold at most 9
	/// flags. Init leaves the equipment flags all false.
	/// </summary>
	public void OpenElementFilterDlg(bool[] preFilterState)
	{
		Init ();

		m_elementFilterDlg.SetActive(true);
		m_equipFilterDlg.SetActive(false);
		preFilterState.CopyTo(m_elementFilterState, 0);
		SetFilterBtnImg();
	}

	/// <summary>
	/// Each click handler flips one flag at its enum value minus one (RARITY_N, 1, toggles index
	/// 0). It then redraws all buttons so the sprite follows the new state.
	/// </summary>
	public void ClickEquipRarityNBtn()
	{
		m_equipFilterState[(int)EquipFilterState.RARITY_N - 1] = !m_equipFilterState[(int)EquipFilterState.RARITY_N - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipRarityHNBtn()
	{
		m_equipFilterState[(int)EquipFilterState.RARITY_HN - 1] = !m_equipFilterState[(int)EquipFilterState.RARITY_HN - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipRarityRBtn()
	{
		m_equipFilterState[(int)EquipFilterState.RARITY_R - 1] = !m_equipFilterState[(int)EquipFilterState.RARITY_R - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipRaritySRBtn()
	{
		m_equipFilterState[(int)EquipFilterState.RARITY_SR - 1] = !m_equipFilterState[(int)EquipFilterState.RARITY_SR - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipRaritySSRBtn()
	{
		m_equipFilterState[(int)EquipFilterState.RARITY_SSR - 1] = !m_equipFilterState[(int)EquipFilterState.RARITY_SSR - 1];		
		SetFilterBtnImg();
	}


	/// <summary>
	/// Kind flags occupy indices 5 to 8, from KIND_ATK (6) through KIND_STAMINA (9).
	/// </summary>
	public void ClickEquipKindAtkBtn()
	{
		m_equipFilterState[(int)EquipFilterState.KIND_ATK - 1] = !m_equipFilterState[(int)EquipFilterState.KIND_ATK - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipKindGuardBtn()
	{
		m_equipFilterState[(int)EquipFilterState.KIND_GUARD - 1] = !m_equipFilterState[(int)EquipFilterState.KIND_GUARD - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipKindAccelBtn()
	{
		m_equipFilterState[(int)EquipFilterState.KIND_ACCEL - 1] = !m_equipFilterState[(int)EquipFilterState.KIND_ACCEL - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipKindStaminaBtn()
	{
		m_equipFilterState[(int)EquipFilterState.KIND_STAMINA - 1] = !m_equipFilterState[(int)EquipFilterState.KIND_STAMINA - 1];		
		SetFilterBtnImg();
	}


	/// <summary>
	/// Shape flags occupy indices 9 to 11.
	/// </summary>
	public void ClickEquipShapeCircleBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SHAPE_CIRCLE - 1] = !m_equipFilterState[(int)EquipFilterState.SHAPE_CIRCLE - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipShapeSquareBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SHAPE_SQUARE - 1] = !m_equipFilterState[(int)EquipFilterState.SHAPE_SQUARE - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipShapeHexagonalBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SHAPE_HEXAGONAL - 1] = !m_equipFilterState[(int)EquipFilterState.SHAPE_HEXAGONAL - 1];		
		SetFilterBtnImg();
	}

	/// <summary>
	/// Sub flags occupy indices 12 to 17, which is the end of the array.
	/// </summary>
	public void ClickEquipSubHPBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_HP - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_HP - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipSubAtkBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_ATK - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_ATK - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipSubDefBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_DEF - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_DEF - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipSubSpeedBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_SPEED - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_SPEED - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipSubLuckBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_LUCK - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_LUCK - 1];		
		SetFilterBtnImg();
	}
	public void ClickEquipSubCriticalBtn()
	{
		m_equipFilterState[(int)EquipFilterState.SUB_CRITICAL - 1] = !m_equipFilterState[(int)EquipFilterState.SUB_CRITICAL - 1];		
		SetFilterBtnImg();
	}

	//熟練度追加

	public void ClickElementRarityNBtn()
	{
		// The element handlers use the same minus-one rule on the shorter element array, so
		// RARITY_N through KIND_STAMINA map to indices 0 to 8.
		m_elementFilterState[(int)ElementFilterState.RARITY_N - 1] = !m_elementFilterState[(int)ElementFilterState.RARITY_N - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementRarityHNBtn()
	{
		m_elementFilterState[(int)ElementFilterState.RARITY_HN - 1] = !m_elementFilterState[(int)ElementFilterState.RARITY_HN - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementRarityRBtn()
	{
		m_elementFilterState[(int)ElementFilterState.RARITY_R - 1] = !m_elementFilterState[(int)ElementFilterState.RARITY_R - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementRaritySRBtn()
	{
		m_elementFilterState[(int)ElementFilterState.RARITY_SR - 1] = !m_elementFilterState[(int)ElementFilterState.RARITY_SR - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementRaritySSRBtn()
	{
		m_elementFilterState[(int)ElementFilterState.RARITY_SSR - 1] = !m_elementFilterState[(int)ElementFilterState.RARITY_SSR - 1];		
		SetFilterBtnImg();
	}


	public void ClickElementKindAtkBtn()
	{
		m_elementFilterState[(int)ElementFilterState.KIND_ATK - 1] = !m_elementFilterState[(int)ElementFilterState.KIND_ATK - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementKindGuardBtn()
	{
		m_elementFilterState[(int)ElementFilterState.KIND_GUARD - 1] = !m_elementFilterState[(int)ElementFilterState.KIND_GUARD - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementKindAccelBtn()
	{
		m_elementFilterState[(int)ElementFilterState.KIND_ACCEL - 1] = !m_elementFilterState[(int)ElementFilterState.KIND_ACCEL - 1];		
		SetFilterBtnImg();
	}
	public void ClickElementKindStaminaBtn()
	{
		m_elementFilterState[(int)ElementFilterState.KIND_STAMINA - 1] = !m_elementFilterState[(int)ElementFilterState.KIND_STAMINA - 1];		
		SetFilterBtnImg();
	}

	// アップデートボタン
	public void ClickFilterUpdate()
	{
		// Applying is delegated to EquipSortFilterManager. The flags stay in this component's
		// arrays, reachable through the two properties.
		EquipSortFilterManager.FilterUpdate();
	}
	// キャンセルボタン
	public void ClickFilterCansel()
	{
		// Passes false to the shared manager's close. No flag is touched here.
		EquipSortFilterManager.CloseDlg(false);
	}

	// リセットボタン
	public void ClickFilterReset()
	{
		// 装備リセット
		if (m_equipFilterState != null) 
		{
			// Clears every flag in both arrays. The null checks let reset run even when no open
			// call has allocated the arrays yet.
			for(int i = 0; i < m_equipFilterState.Length; i++)	
			{
				m_equipFilterState[i] = false;
			}
		}

		// 熟練度リセット
		if (m_elementFilterState != null) 
		{
			for(int i = 0; i < m_elementFilterState.Length; i++)	
			{
				m_elementFilterState[i] = false;
			}
		}
		// The cleared flags are applied at once, through the same call the update button uses.
		EquipSortFilterManager.FilterUpdate();
	}

	// ボタン画像設定
	private void SetFilterBtnImg()
	{
		// Both flag arrays must already exist; a call made before any open throws on the null
		// array.
		for (int i = 0; i < m_equipFilterState.Length; i++) 
		{
			if (m_equipFilterState [i]) 
			{
				m_equipFilterImg [i].sprite = m_equipFilterSpriteOn [i];
			} 
			else 
			{
				m_equipFilterImg [i].sprite = m_equipFilterSpriteOff [i];
			}
		}

		// The loop bound is the image count, not the flag count; with 9 element images, i runs
		// from 0 to 8.
		for (int i = 0; i < m_elementFilterImg.Length; i++) 
		{
			if (m_elementFilterState [i]) 
			{
				m_elementFilterImg [i].sprite = m_elementFilterSpriteOn [i];
			} 
			else 
			{
				m_elementFilterImg [i].sprite = m_elementFilterSpriteOff [i];
			}
		}
	}
}
