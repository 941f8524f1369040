/*
 * Manages the pages of formation slots. Each entry of m_formationGroupParent is one formation page
 * whose children are UnitSlots. SetData must run before UpdateData, because it allocates the
 * m_currentFormation snapshot of pcard_ids. UpdateData compares that snapshot with GlobalData and
 * logs an event for each slot that changed. Update watches the page scroller; when the shown page
 * differs from the stored forward formation, SetIndex writes the new index to GlobalData and calls
 * UpdateData. m_unitSlot caches the forward formation's slots for GetUnitSlot. Exercises mode
 * shows formation 6 on the first page only.
 */
using Battle.Script.Units;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FormationSlotGroup : MonoBehaviour
{
	/// <summary>
	/// Same size as the literal 5 used for m_unitSlot and the snapshot arrays.
	/// </summary>
	public const int SLOT_MAX = 5;

	public int m_memberIndex;

	/// <summary>
	/// Set together with m_memberIndex by SlotClick. Cleared by Init and by SetIndex when the page
	/// changes.
	/// </summary>
	public bool m_isSlotSelected;

	/// <summary>
	/// Only ever set to true in this class, after SetIndex or UpdateFormation refreshes the view.
	/// </summary>
	public bool m_isChangeForward;

	public Text m_formationName;

	public PageScrollRect m_pageScrollRect;

	public GameObject[] m_formationGroupParent;

	public GameObject m_indexIconParent;

	public Sprite m_normalIndexIcon;

	public Sprite m_selectIndexIcon;

	public Image m_formationNoImg;

	public Sprite[] m_formationSprite;

	public FormationScore m_formationScore;

	public Image m_bg;

	public Sprite m_bg1;

	public Sprite m_bg2;

	/// <summary>
	/// Enables Update's page tracking. Set by UpdateData and by the non-exercise SetData, and
	/// cleared by Init.
	/// </summary>
	private bool m_isSetData;

	/// <summary>
	/// Set true after every refresh and cleared by Init. Exposed through IsChangeTeam.
	/// </summary>
	private bool m_isChangeTeam;

	private UnitSlot[] m_unitSlot;

	/// <summary>
	/// Indexed [formation, slot], holding the pcard_id last seen in each slot. UpdateData uses it
	/// to detect changes worth logging.
	/// </summary>
	private ulong[,] m_currentFormation;

	/// <summary>
	/// Created on the first exercises SetData and kept across calls, so later calls can log slot
	/// changes against it.
	/// </summary>
	private ulong[] m_currentExerciseFormation;

	public GameObject[] m_normalFormationObj;

	/// <summary>
	/// Defaults to -1 and is only reached through SelSlotNo.
	/// </summary>
	private int m_selSlotNo = -1;

	public bool IsChangeTeam
	{
		get
		{
			return this.m_isChangeTeam;
		}
		set
		{
			this.m_isChangeTeam = value;
		}
	}

	public int SelSlotNo
	{
		get
		{
			return this.m_selSlotNo;
		}
		set
		{
			this.m_selSlotNo = value;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (this.m_isSetData)
		{
			byte userFormationForward = GlobalData.GetUserFormationForward();
			// Example: the user swipes from page 0 to page 2 while the stored forward index is 0.
			// GetPageIndex returns 2, which is not 0, so SetIndex(2) stores 2. On the next frame
			// the two match and nothing repeats.
			if (this.m_pageScrollRect.GetPageIndex != (int)userFormationForward)
			{
				this.SetIndex(this.m_pageScrollRect.GetPageIndex);
			}
			// Scrolling is allowed only when tutorial_step is 0.
			this.m_pageScrollRect.enabled = (GlobalData.GetUserData().tutorial_step == 0);
		}
	}

	public void Init(bool isFormationScene, bool isExercisesScene = false)
	{
		this.m_bg.sprite = ((!isFormationScene) ? this.m_bg2 : this.m_bg1);
		if (isExercisesScene)
		{
			this.m_bg.sprite = this.m_bg1;
		}
		// A fresh array of five nulls. GetUnitSlot returns null entries until SetData or
		// UpdateData fills it.
		this.m_unitSlot = new UnitSlot[5];
		for (int i = 0; i < this.m_unitSlot.Length; i++)
		{
			this.m_unitSlot[i] = null;
		}
		this.m_isSlotSelected = false;
		for (int j = 0; j < this.m_formationGroupParent.Length; j++)
		{
			int childCount = this.m_formationGroupParent[j].transform.childCount;
			for (int k = 0; k < childCount; k++)
			{
				// Each slot is initialised with its child index, which becomes its slot number.
				this.m_formationGroupParent[j].transform.GetChild(k).GetComponent<UnitSlot>().Init(k);
			}
		}
		this.m_isSetData = false;
		this.m_isChangeTeam = false;
	}

	public void UpdateData()
	{
		this.m_isSetData = true;
		// Requires m_currentFormation from SetData, because the indexer below throws on a null
		// array. Each page may have at most five children, or the second index runs past the
		// array.
		this.m_pageScrollRect.SetIndex((int)GlobalData.GetUserFormationForward());
		this.m_formationName.text = GlobalData.GetFormationName(GlobalData.GetUserFormationForward());
		// Indexed by the forward formation, so m_formationSprite needs one sprite per formation.
		this.m_formationNoImg.sprite = this.m_formationSprite[(int)GlobalData.GetUserFormationForward()];
		for (int i = 0; i < this.m_indexIconParent.transform.childCount; i++)
		{
			if (i == (int)GlobalData.GetUserFormationForward())
			{
				this.m_indexIconParent.transform.GetChild(i).GetComponent<Image>().sprite = this.m_selectIndexIcon;
			}
			else
			{
				this.m_indexIconParent.transform.GetChild(i).GetComponent<Image>().sprite = this.m_normalIndexIcon;
			}
		}
		for (int j = 0; j < this.m_formationGroupParent.Length; j++)
		{
			int childCount = this.m_formationGroupParent[j].transform.childCount;
			for (int k = 0; k < childCount; k++)
			{
				this.m_formationGroupParent[j].transform.GetChild(k).GetComponent<UnitSlot>().Init(k);
				GlobalData.UnitData formationMember = GlobalData.GetFormationMember(j, k);
				// Example: slot index 2 of formation 0 held pcard 100, and GlobalData now reports
				// 205. The event logs Formation 1 and Slot 3 (both 1-based) with the old and new
				// units. The snapshot is then set to 205 so the change is logged only once.
				if (this.m_currentFormation[j, k] != formationMember.pcard_id)
				{
					GlobalData.UnitData unitData = GlobalData.GetUnitData(this.m_currentFormation[j, k]);
					string name = "FormationUnitUpdated";
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("Formation", j + 1);
					dictionary.Add("Slot", k + 1);
					dictionary.Add("OldUnitPcardId", unitData.pcard_id);
					// An empty name marks an empty slot, which is logged with name "*" and level
					// 0.
					dictionary.Add("OldUnitName", (!string.IsNullOrEmpty(unitData.name)) ? unitData.name : "*");
					dictionary.Add("OldUnitRare", unitData.rare);
					dictionary.Add("OldUnitLevel", (!string.IsNullOrEmpty(unitData.name)) ? ((int)GlobalData.GetUnitLv(unitData.exp)) : 0);
					dictionary.Add("NewUnitPcardId", formationMember.pcard_id);
					dictionary.Add("NewUnitName", (!string.IsNullOrEmpty(formationMember.name)) ? formationMember.name : "*");
					dictionary.Add("NewUnitRare", formationMember.rare);
					dictionary.Add("NewUnitLevel", (!string.IsNullOrEmpty(formationMember.name)) ? ((int)GlobalData.GetUnitLv(formationMember.exp)) : 0);
					EventLog.Log(name, dictionary);
					this.m_currentFormation[j, k] = formationMember.pcard_id;
				}
				this.m_formationGroupParent[j].transform.GetChild(k).GetComponent<UnitSlot>().SetData(formationMember, true, false);
				// Only the forward formation's slots are cached for GetUnitSlot.
				if (GlobalData.GetUserFormationForward() == (byte)j)
				{
					this.m_unitSlot[k] = this.m_formationGroupParent[j].transform.GetChild(k).GetComponent<UnitSlot>();
				}
			}
		}
		this.m_formationScore.SetScore(-1, null);
		this.m_isChangeTeam = true;
	}

	public void SetData(bool isExercises = false)
	{
		// Reallocated on every call with formations × SLOT_MAX entries. The non-exercise branch
		// refills it from GlobalData.
		this.m_currentFormation = new ulong[this.m_formationGroupParent.Length, 5];
		if (isExercises)
		{
			bool flag = true;
			// On the first exercises call there is no earlier state, so pcard_ids are only
			// recorded and nothing is logged.
			if (this.m_currentExerciseFormation == null)
			{
				this.m_currentExerciseFormation = new ulong[5];
				flag = false;
			}
			for (int i = 0; i < this.m_normalFormationObj.Length; i++)
			{
				this.m_normalFormationObj[i].SetActive(false);
			}
			this.m_pageScrollRect.enabled = false;
			// Exercises mode uses only the first page, hides the normal formation objects and
			// turns scrolling off.
			int childCount = this.m_formationGroupParent[0].transform.childCount;
			for (int j = 0; j < childCount; j++)
			{
				this.m_formationGroupParent[0].transform.GetChild(j).GetComponent<UnitSlot>().Init(j);
				// Formation index 6 holds the exercises lineup.
				GlobalData.UnitData formationMember = GlobalData.GetFormationMember(6, j);
				if (flag)
				{
					if (this.m_currentExerciseFormation[j] != formationMember.pcard_id)
					{
						GlobalData.UnitData unitData = GlobalData.GetUnitData(this.m_currentExerciseFormation[j]);
						string name = "PVPFormationUnitUpdated";
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("Slot", j + 1);
						dictionary.Add("OldUnitPcardId", unitData.pcard_id);
						dictionary.Add("OldUnitName", (!string.IsNullOrEmpty(unitData.name)) ? unitData.name : "*");
						dictionary.Add("OldUnitRare", unitData.rare);
						dictionary.Add("OldUnitLevel", (!string.IsNullOrEmpty(unitData.name)) ? ((int)GlobalData.GetUnitLv(unitData.exp)) : 0);
						dictionary.Add("NewUnitPcardId", formationMember.pcard_id);
						dictionary.Add("NewUnitName", (!string.IsNullOrEmpty(formationMember.name)) ? formationMember.name : "*");
						dictionary.Add("NewUnitRare", formationMember.rare);
						dictionary.Add("NewUnitLevel", (!string.IsNullOrEmpty(formationMember.name)) ? ((int)GlobalData.GetUnitLv(formationMember.exp)) : 0);
						EventLog.Log(name, dictionary);
						this.m_currentExerciseFormation[j] = formationMember.pcard_id;
					}
				}
				else
				{
					this.m_currentExerciseFormation[j] = formationMember.pcard_id;
				}
				if (formationMember != null && formationMember.card_id != 0u)
				{
					this.m_formationGroupParent[0].transform.GetChild(j).GetComponent<UnitSlot>().SetData(formationMember, true, false);
				}
				else
				{
					this.m_formationGroupParent[0].transform.GetChild(j).GetComponent<UnitSlot>().SetData(formationMember, true, false);
				}
				if (GlobalData.GetUserFormationForward() == (byte)j)
				{
					this.m_unitSlot[j] = this.m_formationGroupParent[0].transform.GetChild(j).GetComponent<UnitSlot>();
				}
			}
			this.m_formationScore.SetExercisesFormationScore();
			this.m_isChangeTeam = true;
		}
		else
		{
			if (EventLog.CurrentBattle != null)
			{
				// Records the 1-based forward formation number on the current battle's log entry,
				// if there is one.
				EventLog.CurrentBattle.FormationUsed = (int)(GlobalData.GetUserFormationForward() + 1);
			}
			this.m_isSetData = true;
			this.m_pageScrollRect.SetIndex((int)GlobalData.GetUserFormationForward());
			this.m_formationName.text = GlobalData.GetFormationName(GlobalData.GetUserFormationForward());
			this.m_formationNoImg.sprite = this.m_formationSprite[(int)GlobalData.GetUserFormationForward()];
			for (int k = 0; k < this.m_indexIconParent.transform.childCount; k++)
			{
				if (k == (int)GlobalData.GetUserFormationForward())
				{
					this.m_indexIconParent.transform.GetChild(k).GetComponent<Image>().sprite = this.m_selectIndexIcon;
				}
				else
				{
					this.m_indexIconParent.transform.GetChild(k).GetComponent<Image>().sprite = this.m_normalIndexIcon;
				}
			}
			for (int l = 0; l < this.m_formationGroupParent.Length; l++)
			{
				int childCount2 = this.m_formationGroupParent[l].transform.childCount;
				for (int m = 0; m < childCount2; m++)
				{
					this.m_formationGroupParent[l].transform.GetChild(m).GetComponent<UnitSlot>().Init(m);
					GlobalData.UnitData formationMember2 = GlobalData.GetFormationMember(l, m);
					// Resets the snapshot to the current lineup without logging, so UpdateData
					// logs only changes made after this call.
					this.m_currentFormation[l, m] = formationMember2.pcard_id;
					if (formationMember2 != null && formationMember2.card_id != 0u)
					{
						this.m_formationGroupParent[l].transform.GetChild(m).GetComponent<UnitSlot>().SetData(formationMember2, true, false);
					}
					else
					{
						this.m_formationGroupParent[l].transform.GetChild(m).GetComponent<UnitSlot>().SetData(formationMember2, true, false);
					}
					if (GlobalData.GetUserFormationForward() == (byte)l)
					{
						this.m_unitSlot[m] = this.m_formationGroupParent[l].transform.GetChild(m).GetComponent<UnitSlot>();
					}
				}
			}
			this.m_formationScore.SetScore(-1, null);
			this.m_isChangeTeam = true;
		}
	}

	/// <summary>
	/// The forward index must be stored in GlobalData before UpdateData runs, since UpdateData
	/// reads it back to choose the sprite, name and cached slots.
	/// </summary>
	private void SetIndex(int index)
	{
		this.m_isSlotSelected = false;
		this.m_pageScrollRect.SetIndex(index);
		for (int i = 0; i < this.m_indexIconParent.transform.childCount; i++)
		{
			if (i == index)
			{
				this.m_indexIconParent.transform.GetChild(i).GetComponent<Image>().sprite = this.m_selectIndexIcon;
			}
			else
			{
				this.m_indexIconParent.transform.GetChild(i).GetComponent<Image>().sprite = this.m_normalIndexIcon;
			}
		}
		GlobalData.UpdateFormationForwardIndex((byte)index);
		this.m_formationScore.SetScore(-1, null);
		this.m_isChangeTeam = true;
		this.UpdateData();
		this.m_isChangeForward = true;
	}

	/// <summary>
	/// Coroutine that shows the wait dialog, yields until ServerData.SendFormationData finishes,
	/// refreshes the view and then closes the dialog.
	/// </summary>
	private IEnumerator UpdateFormation()
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		yield return ServerData.SendFormationData();
		this.UpdateData();
		this.m_isChangeForward = true;
		LoadWaitDlgManager.LoadEnd();
		yield break;
	}

	public void SlotClick(int index)
	{
		this.m_memberIndex = index;
		this.m_isSlotSelected = true;
	}

	/// <summary>
	/// Returns null before Init or for slotNo 5 and above. An entry can also be null when the
	/// forward page has fewer than five children.
	/// </summary>
	public UnitSlot GetUnitSlot(byte slotNo)
	{
		if (this.m_unitSlot == null)
		{
			return null;
		}
		if ((int)slotNo >= this.m_unitSlot.Length)
		{
			return null;
		}
		return this.m_unitSlot[(int)slotNo];
	}

	/// <summary>
	/// Rebuilds only the forward page from GlobalData. It leaves the snapshot and m_unitSlot
	/// untouched and logs nothing.
	/// </summary>
	public void ResetSlots()
	{
		int childCount = this.m_formationGroupParent[(int)GlobalData.GetUserFormationForward()].transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			this.m_formationGroupParent[(int)GlobalData.GetUserFormationForward()].transform.GetChild(i).GetComponent<UnitSlot>().Init(i);
			GlobalData.UnitData formationMember = GlobalData.GetFormationMember(GlobalData.GetUserFormationForward(), i);
			if (formationMember != null && formationMember.card_id != 0u)
			{
				this.m_formationGroupParent[(int)GlobalData.GetUserFormationForward()].transform.GetChild(i).GetComponent<UnitSlot>().SetData(formationMember, true, false);
			}
			else
			{
				this.m_formationGroupParent[(int)GlobalData.GetUserFormationForward()].transform.GetChild(i).GetComponent<UnitSlot>().SetData(formationMember, true, false);
			}
		}
	}

	public void IconPress(GlobalData.UnitData data, UnitIcon icon = null)
	{
		this.OpenCharInfoDlg(data, icon);
	}

	/// <summary>
	/// Button handler that takes the same path as a swipe.
	/// </summary>
	public void ClickFormationNumberBtn(int index)
	{
		this.SetIndex(index);
	}

	public void OpenCharInfoDlg(GlobalData.UnitData data, UnitIcon icon)
	{
		CharInformationDlgManager.OpenCharInformationDlg(data, icon, false, null);
	}
}
