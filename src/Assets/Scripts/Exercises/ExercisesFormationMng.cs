/*
 * Manages editing of the exercises formation. A slot tap opens the unit list, and a pick from that
 * list places, swaps or removes a unit before the change is sent to the server. Update polls
 * static flags set by FormationSlotGroup and UnitIconGroupManager, sending slot taps to
 * MemberChange and list picks to SetMember or MemberDischarge. m_selectMember carries the chosen
 * slot index between those steps and is reset to 268435455 when no slot is being edited. Each edit
 * snapshots the old slot array first, so SendFormationData can restore it if the server rejects
 * the change. A successful send redraws the slots and the SD models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExercisesFormationMng : MonoBehaviour
{
	public ExercisesData m_exercisesData;

	public ExercisesMain m_exercisesMain;

	public FormationSlotGroup m_formationSlotGroup;

	public GameObject m_unitListDlg;

	private const string SORT_KEY_NAME = "SortStateExercises";

	private const string ORDER_KEY_NAME = "isAscendingOrderExercises";

	private const string FILTER_KEY_NAME = "FilterStateExercises";

	public GameObject m_sdModelGroup;

	/// <summary>
	/// Index of the slot being edited; 268435455 marks no slot, and the list filter and the
	/// discharge path both check for it.
	/// </summary>
	private int m_selectMember = 268435455;

	private void Start()
	{
	}

	private void Update()
	{
		// Each flag is cleared before acting on it, so a press or selection is handled only once,
		// in the frame it is seen.
		if (this.m_unitListDlg.activeInHierarchy)
		{
			if (UnitIconGroupManager.IconPressed)
			{
				UnitIconGroupManager.IconPressed = false;
				this.OpenCharInfoDlg(UnitIconGroupManager.PressUnit, UnitIconGroupManager.PressUnitIcon);
			}
			else if (UnitIconGroupManager.IconSelected)
			{
				// Only the first selected unit is used, and the selection is then cleared for the
				// next pick.
				this.SetMember(UnitIconGroupManager.SelectUnit[0].pcard_id);
				UnitIconGroupManager.SelectClear();
			}
		}
		else if (this.m_formationSlotGroup.m_isSlotSelected)
		{
			this.m_formationSlotGroup.m_isSlotSelected = false;
			this.MemberChange(this.m_formationSlotGroup.m_memberIndex);
		}
	}

	private void OnDestroy()
	{
		// Sort order, direction and filter live in static fields shared by unit lists, so they are
		// written back here under exercises-specific keys and restored in Init.
		PlayerPrefs.SetInt("SortStateExercises", (int)UnitListSortFilterDlgManager.SortState);
		PlayerPrefs.Save();
		PlayerPrefs.SetInt("isAscendingOrderExercises", UnitListSortFilterDlgManager.s_isAscendingOrder ? 1 : 0);
		PlayerPrefs.Save();
		UnitListSortFilterDlgManager.SaveFilter("FilterStateExercises");
	}

	public void Init()
	{
		// Each setting falls back to a default (descending, NEW sort, no filter) and writes that
		// default back, so later reads find a stored key.
		if (!PlayerPrefs.HasKey("isAscendingOrderExercises"))
		{
			UnitListSortFilterDlgManager.s_isAscendingOrder = false;
			PlayerPrefs.SetInt("isAscendingOrderExercises", 0);
			PlayerPrefs.Save();
		}
		else
		{
			UnitListSortFilterDlgManager.s_isAscendingOrder = (PlayerPrefs.GetInt("isAscendingOrderExercises") == 1);
		}
		if (!PlayerPrefs.HasKey("SortStateExercises"))
		{
			UnitListSortFilterDlgManager.SortState = UnitListSortFirterDlg.SORT_STATE.NEW;
			PlayerPrefs.SetInt("SortStateExercises", (int)UnitListSortFilterDlgManager.SortState);
			PlayerPrefs.Save();
		}
		else
		{
			UnitListSortFilterDlgManager.SortState = (UnitListSortFirterDlg.SORT_STATE)PlayerPrefs.GetInt("SortStateExercises");
		}
		if (UnitListSortFilterDlgManager.IsSaveFilter("FilterStateExercises"))
		{
			UnitListSortFilterDlgManager.LoadFilter("FilterStateExercises");
		}
		else
		{
			UnitListSortFilterDlgManager.FilterState = null;
			UnitListSortFilterDlgManager.SaveFilter("FilterStateExercises");
		}
		this.m_unitListDlg.SetActive(false);
		this.m_formationSlotGroup.Init(false, true);
	}

	public void SetData()
	{
		this.m_formationSlotGroup.Init(false, true);
		this.m_formationSlotGroup.SetData(true);
		this.SDModelUpdate();
	}

	private void MemberChange(int memberIndex)
	{
		this.m_selectMember = memberIndex;
		this.m_unitListDlg.SetActive(true);
		this.SetUnitList();
	}

	private void SetMember(ulong pcard_id)
	{
		GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
		// Copy of the slots taken before any change and handed to SendFormationData, so a rejected
		// send can restore it.
		ulong[] array = new ulong[userFormationExercisesData.pcard_id.Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = userFormationExercisesData.pcard_id[i];
		}
		// Picking the unit already in the edited slot acts as a remove request rather than a
		// reassignment.
		if (pcard_id == userFormationExercisesData.pcard_id[this.m_selectMember])
		{
			this.MemberDischarge();
			return;
		}
		UnitIconGroupManager.CloseUnitIconGroup();
		this.m_unitListDlg.SetActive(false);
		int num = -1;
		for (int j = 0; j < userFormationExercisesData.pcard_id.Length; j++)
		{
			if (userFormationExercisesData.pcard_id[j] == pcard_id)
			{
				num = j;
				break;
			}
		}
		// If the unit sits in another slot, that slot takes the edited slot's old occupant, so the
		// units are swapped; e.g. slots [5,7,0], editing index 2 and picking 5 gives [0,7,5].
		if (num != -1)
		{
			userFormationExercisesData.pcard_id[num] = userFormationExercisesData.pcard_id[this.m_selectMember];
		}
		userFormationExercisesData.pcard_id[this.m_selectMember] = pcard_id;
		// The local formation is updated before the server call, and 268435455 is restored so no
		// slot stays selected while the send is in flight.
		GlobalData.UpdateFormation(GlobalData.GetUserFormationExercisesData(), 6);
		this.m_selectMember = 268435455;
		base.StartCoroutine(this.SendFormationData(array));
		GlobalData.UnitData unitData = GlobalData.GetUnitData(pcard_id);
		GlobalData.GetSDModel(unitData.card_id, unitData.rare, unitData.equip_pcostume_id, 0U);
		base.StartCoroutine(GlobalData.UpdateSDModel());
	}

	private void MemberDischarge()
	{
		GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
		ulong[] array = new ulong[userFormationExercisesData.pcard_id.Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = userFormationExercisesData.pcard_id[i];
		}
		// Counts filled slots (non-zero pcard_id); removal goes ahead only when at least two are
		// filled, so the formation never becomes empty; e.g. [5,0,0] refuses and shows a message
		// instead.
		int num = 0;
		for (int j = 0; j < userFormationExercisesData.pcard_id.Length; j++)
		{
			if (userFormationExercisesData.pcard_id[j] != 0UL)
			{
				num++;
			}
		}
		if (num > 1)
		{
			UnitIconGroupManager.CloseUnitIconGroup();
			this.m_unitListDlg.SetActive(false);
			if (this.m_selectMember == 268435455)
			{
				return;
			}
			List<GlobalData.UnitData> unitListData = GlobalData.GetUnitListData();
			// A zero pcard_id marks the slot as empty.
			userFormationExercisesData.pcard_id[this.m_selectMember] = 0UL;
			GlobalData.UpdateFormation(GlobalData.GetUserFormationExercisesData(), 6);
			this.m_selectMember = 268435455;
			base.StartCoroutine(this.SendFormationData(array));
		}
		else
		{
			UnitIconGroupManager.SelectClear();
			base.StartCoroutine(MessageDlg.ViewMessage("ユニットを１体以上配置してください。"));
		}
	}

	public void SetUnitList()
	{
		// Sorts the global unit list in place before it is walked, so the shown order follows the
		// saved sort settings.
		GlobalData.UnitListSort(UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.s_isAscendingOrder);
		List<GlobalData.UnitData> unitListData = GlobalData.GetUnitListData();
		List<GlobalData.UnitData> list = new List<GlobalData.UnitData>();
		List<ulong> list2 = new List<ulong>();
		GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
		for (int i = 0; i < unitListData.Count; i++)
		{
			if (this.CheckUnitListEnableFilter(unitListData[i]))
			{
				// The unit currently in the edited slot is inserted at the front so it appears
				// first in the list.
				if (this.m_selectMember != 268435455)
				{
					if (unitListData[i].pcard_id != userFormationExercisesData.pcard_id[this.m_selectMember])
					{
						list.Add(unitListData[i]);
					}
					else
					{
						list.Insert(0, unitListData[i]);
					}
				}
				else
				{
					list.Add(unitListData[i]);
				}
			}
			else
			{
				// Units failing the filter are still listed, but their pcard ids are also
				// collected in list2 and passed separately to the icon group.
				list.Add(unitListData[i]);
				list2.Add(unitListData[i].pcard_id);
			}
		}
		UnitIconGroupManager.OpenUnitIconGroup(list, 1, true, UnitIcon.INFO_TYPE.NORMAL, UnitListSortFilterDlgManager.SortState, UnitListSortFilterDlgManager.FilterState, UnitIconGroup.LIST_TYPE.NORMAL, list2);
	}

	public void ClickListDlgClose()
	{
		UnitIconGroupManager.CloseUnitIconGroup();
		this.m_unitListDlg.SetActive(false);
	}

	public void OpenCharInfoDlg(GlobalData.UnitData data, UnitIcon icon)
	{
		CharInformationDlgManager.OpenCharInformationDlg(data, icon, false, null);
	}

	public System.Collections.IEnumerator SendFormationData(ulong[] oldFormation)
	{
		IEnumerator async = ServerData.SendExercisesFormationData();
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		yield return async;
		// Any returned status other than OK rolls back to the snapshot, closes the loading dialog
		// and cancels the exercises; a result that is not a status falls to the success branch.
		if (async.Current is ExercisesData.ServerStatuses && (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.OK)
		{
			if (oldFormation != null && oldFormation.Length > 0)
			{
				GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
				for (int i = 0; i < oldFormation.Length; i++)
				{
					userFormationExercisesData.pcard_id[i] = oldFormation[i];
				}
				GlobalData.UpdateFormation(GlobalData.GetUserFormationExercisesData(), 6);
			}
			LoadWaitDlgManager.LoadEnd();
			ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
		}
		else
		{
			// Slot sprites are refreshed before SetData redraws the slots from them.
			yield return GlobalData.UpdateUnitSlotPartsSprite();
			yield return GlobalData.UpdateUnitSlotSprite();
			LoadWaitDlgManager.LoadEnd();
			this.SetData();
			this.SDModelUpdate();
		}
		yield break;
	}

	/// <summary>
	/// Returns false for a unit that is a different copy of a character already placed in another
	/// slot, so one character cannot fill two slots. With slots [A1,B,empty], where A1 and A2 share
	/// a card_id, editing slot 1 rejects A2 but accepts A1, which would then be swapped. Only the
	/// first slot with a matching card_id is checked, and with no slot selected every unit passes.
	/// </summary>
	public bool CheckUnitListEnableFilter(GlobalData.UnitData unit)
	{
		bool result = true;
		if (this.m_selectMember != 268435455)
		{
			GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
			for (int i = 0; i < userFormationExercisesData.pcard_id.Length; i++)
			{
				if (userFormationExercisesData.pcard_id[i] != 0UL)
				{
					GlobalData.UnitData unitData = GlobalData.GetUnitData(userFormationExercisesData.pcard_id[i]);
					if (unitData.card_id == unit.card_id)
					{
						if (i != this.m_selectMember && unitData.pcard_id != unit.pcard_id)
						{
							result = false;
							break;
						}
						result = true;
						break;
					}
				}
			}
			// The edited slot's current occupant is always allowed, so it can be picked again to
			// remove it.
			if (unit.pcard_id == userFormationExercisesData.pcard_id[this.m_selectMember])
			{
				result = true;
			}
		}
		return result;
	}

	private void SDModelUpdate()
	{
		// Clears the models placed under each slot anchor, not the anchors themselves.
		for (int i = 0; i < this.m_sdModelGroup.transform.childCount; i++)
		{
			GameObjectEx.DestroyChildObject(GameObjectEx.GetChild(this.m_sdModelGroup, i));
		}
		GlobalData.UserFormationData userFormationExercisesData = GlobalData.GetUserFormationExercisesData();
		if (userFormationExercisesData != null)
		{
			// Slot j's model is parented under the j-th child of m_sdModelGroup, so the group
			// needs one child per formation slot.
			for (int j = 0; j < userFormationExercisesData.pcard_id.Length; j++)
			{
				GlobalData.UnitData unitData = GlobalData.GetUnitData(userFormationExercisesData.pcard_id[j]);
				if (unitData != null && unitData.card_id != 0U && GlobalData.GetSDModel(unitData.card_id, unitData.rare, unitData.equip_pcostume_id, 0U) != null)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(GlobalData.GetSDModel(unitData.card_id, unitData.rare, unitData.equip_pcostume_id, 0U));
					GameObjectEx.SetLayerRecursively(gameObject, "Unit3D");
					Renderer[] componentsInChildren = gameObject.GetComponentsInChildren<Renderer>();
					for (int k = 0; k < componentsInChildren.Length; k++)
					{
						if (k == 0)
						{
							// Reading material gives the first renderer its own instance with the
							// unlit shader, and the remaining renderers then reuse that same
							// material.
							componentsInChildren[k].material.shader = Shader.Find("Unlit/Texture");
						}
						else
						{
							componentsInChildren[k].sharedMaterial = componentsInChildren[0].sharedMaterial;
						}
					}
					GameObjectEx.SetParent(gameObject, GameObjectEx.GetChild(this.m_sdModelGroup, j), false);
				}
			}
		}
	}
}
