/*
 * Drives the mission dialog. It fetches mission status through HomeData and builds one slot for
 * each mission whose reward_flg is 0, then shows only the slots whose mission type matches the
 * selected tab. Cleared missions are moved to the top of the list. A badge on each tab marks types
 * that have cleared missions still waiting for their reward. Slots call back into GetReward, which
 * requests the reward, logs it, shows the receive dialog and rebuilds the list the same way.
 * m_tabType is the shared state: each tab method sets it, filters the existing slots by it and
 * greys out its own button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MissionMng : MonoBehaviour
{
	public HomeData m_homeData;
	public HomeMain m_homeMain;
	public GameObject m_missionDlg;
	public GameObject m_rewardReceiveDlg;
	public GameObject m_rewardReceiveDlgBG;

	public GameObject m_tabMng;
	public float m_tabPosYDefault;

	public Button m_dailyTabBtn;
	public Button m_normalTabBtn;
	public Button m_specialTabBtn;
	public Button m_weeklyTabBtn;
	public Button m_montylyTabBtn;
	public Button m_event1TabBtn;
	public Button m_event2TabBtn;

	public GameObject m_missionSlotParent;
	public GameObject m_missionSlotPrefab;

	[SerializeField]
	private ScrollRect m_scrollRect;

	/// <summary>
	/// Selected tab. The slot visibility filter and the tab button states read it, and GetReward
	/// leaves it unchanged, so the list stays on the same tab after a reward.
	/// </summary>
	public ServerData.MISSION_TYPE m_tabType;

	public Sprite m_expIcon;
	public Sprite m_moneyIcon;
	public Sprite m_goldIcon;
	public Sprite m_oilIcon;
	public Sprite m_ironIcon;

	/// <summary>
	/// Returns the dialog to a closed state; the NORMAL tab set here is replaced with DAILY
	/// whenever OpenMissionDlg runs.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			Object.Destroy(m_missionSlotParent.GetChild(i));
		}
		m_missionDlg.SetActive(false);
		m_rewardReceiveDlg.SetActive(false);
		m_rewardReceiveDlgBG.SetActive(false);
		m_tabType = ServerData.MISSION_TYPE.NORMAL;
	}

	public IEnumerator OpenMissionDlg()
	{
		// The request is yielded before anything is shown, so the slots are built from the mission
		// data it returns.
		IEnumerator async = m_homeData.GetMissionData();
		yield return async;

		m_missionDlg.SetActive(true);
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			Object.Destroy(m_missionSlotParent.GetChild(i));
		}
		m_tabType = ServerData.MISSION_TYPE.DAILY;
		SetTabBtnEnable();

		if (m_homeData.m_homeUserData.mission == null)
		{
			yield break;
		}

		int clear_count = 0;
		for (int index = 0; index < m_homeData.m_homeUserData.mission.Length; index++)
		{
			// Missions with a nonzero reward_flg get no slot; the rest keep the order of the
			// mission array.
			if (m_homeData.m_homeUserData.mission[index].reward_flg != 0)
			{
				continue;
			}
			GameObject slot = Instantiate(m_missionSlotPrefab);
			slot.GetComponent<MissionSlotPrefab>().Init();
			slot.GetComponent<MissionSlotPrefab>().SetData(this, m_homeData.m_homeUserData.mission[index].mission_id);
			slot.SetParent(m_missionSlotParent, false);

			if (m_homeData.m_homeUserData.mission[index].state == ServerData.MISSION_STATE.CLEAR)
			{
				// Each cleared slot is moved to position clear_count, so cleared missions gather
				// at the top in array order. For A (open), B (cleared), C (cleared), the list goes
				// A, then B A, then B A C reordered to B C A.
				slot.transform.SetSiblingIndex(clear_count);
				++clear_count;
			}
		}
		// Slots of other mission types stay in the hierarchy but inactive, so switching tabs only
		// toggles them instead of rebuilding.
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		ChangeRecieveIcon();
		ResetScrollWindow();
	}

	public void CloseDlg()
	{
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			Object.Destroy(m_missionSlotParent.GetChild(i));
		}
		m_homeMain.SetNewMissionObjActive();
		m_missionDlg.SetActive(false);
		m_rewardReceiveDlg.SetActive(false);
		m_rewardReceiveDlgBG.SetActive(false);
	}

	public IEnumerator GetReward(ulong missionId)
	{
		// The record is fetched before the reward request is awaited. Its name, type and id feed
		// the event log, and its reward fields fill the receive dialog.
		ServerData.MissionStatusData data = m_homeData.GetMissionData(missionId);
		IEnumerator async = m_homeData.GetMissionReward(missionId);
		yield return async;

		const string eventName = "MissionRewardReceived";
		var eventParams = new Dictionary<string, object>
		{
			{ "Name", data.name },
			{ "Type", data.mission_type.ToString() },
			{ "Id", data.mission_id },
		};
		EventLog.Log(eventName, eventParams);

		m_rewardReceiveDlg.SetActive(true);
		m_rewardReceiveDlgBG.SetActive(true);
		m_rewardReceiveDlg.GetComponent<MissionReceiveDlg>().Init();
		m_rewardReceiveDlg.GetComponent<MissionReceiveDlg>().SetData(data);

		// Slots are rebuilt from the mission data with the same skip, ordering and tab filter as
		// OpenMissionDlg, but the tab and scroll position are left as they were.
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			Object.Destroy(m_missionSlotParent.GetChild(i));
		}
		if (m_homeData.m_homeUserData.mission == null)
		{
			yield break;
		}

		int clear_count = 0;
		for (int index = 0; index < m_homeData.m_homeUserData.mission.Length; index++)
		{
			if (m_homeData.m_homeUserData.mission[index].reward_flg != 0)
			{
				continue;
			}
			GameObject slot = Instantiate(m_missionSlotPrefab);
			slot.GetComponent<MissionSlotPrefab>().Init();
			slot.GetComponent<MissionSlotPrefab>().SetData(this, m_homeData.m_homeUserData.mission[index].mission_id);
			slot.SetParent(m_missionSlotParent, false);

			if (m_homeData.m_homeUserData.mission[index].state == ServerData.MISSION_STATE.CLEAR)
			{
				slot.transform.SetSiblingIndex(clear_count);
				++clear_count;
			}
		}
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
				m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		ChangeRecieveIcon();

	}

	/// <summary>
	/// Each Open...Tab method logs its own event, scrolls to the top, switches m_tabType and
	/// re-filters the existing slots without refetching data; the five differ only in the event
	/// name and the type.
	/// </summary>
	public void OpenNormalTab()
	{
		EventLog.Log("MissionDialogNormalTab");

		ResetScrollWindow();
		m_tabType = ServerData.MISSION_TYPE.NORMAL;
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
				m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		SetTabBtnEnable();
	}
	public void OpenDailyTab()
	{
		EventLog.Log("MissionDialogDailyTab");

		ResetScrollWindow();
		m_tabType = ServerData.MISSION_TYPE.DAILY;
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
				m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		SetTabBtnEnable();
	}
	public void OpenSpecialTab()
	{
		EventLog.Log("MissionDialogSpecialTab");

		ResetScrollWindow();
		m_tabType = ServerData.MISSION_TYPE.SPECIAL;
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
				m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		SetTabBtnEnable();
	}
	public void OpenWeeklyTab()
	{
		EventLog.Log("MissionDialogWeeklyTab");

		ResetScrollWindow();
		m_tabType = ServerData.MISSION_TYPE.WEEKLY;
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
				m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		SetTabBtnEnable();
	}
	public void OpenMonthlyTab()
	{
		EventLog.Log("MissionDialogMonthlyTab");

		ResetScrollWindow();
		m_tabType = ServerData.MISSION_TYPE.MONTHLY;
		for (int i = 0; i < m_missionSlotParent.transform.childCount; i++)
		{
			m_missionSlotParent.GetChild(i).SetActive(m_homeData.GetMissionData(m_missionSlotParent.GetChild(i).GetComponent<MissionSlotPrefab>().MissionId).mission_type == m_tabType);
		}
		SetTabBtnEnable();
	}

	/// <summary>
	/// The button of the current tab is made non-interactable so it reads as the selected one. Only
	/// these five buttons are set here; the event tab buttons keep whatever state they have.
	/// </summary>
	public void SetTabBtnEnable()
	{
		m_dailyTabBtn.interactable = m_tabType != ServerData.MISSION_TYPE.DAILY;
		m_normalTabBtn.interactable = m_tabType != ServerData.MISSION_TYPE.NORMAL;
		m_weeklyTabBtn.interactable = m_tabType != ServerData.MISSION_TYPE.WEEKLY;
		m_montylyTabBtn.interactable = m_tabType != ServerData.MISSION_TYPE.MONTHLY;
		m_specialTabBtn.interactable = m_tabType != ServerData.MISSION_TYPE.SPECIAL;
	}

	public void CloseReceiveDlg()
	{
		m_rewardReceiveDlg.SetActive(false);
		m_rewardReceiveDlgBG.SetActive(false);
	}

	/// <summary>
	/// Child 0 of each tab button acts as its badge. All five badges are hidden first, then each
	/// cleared mission whose reward_flg is 0 turns on the badge of its type; types outside the five
	/// cases set none. With no mission array the badges keep their previous state.
	/// </summary>
	private void ChangeRecieveIcon()
	{
		if (m_homeData.m_homeUserData.mission == null)
		{
			return;
		}
		m_dailyTabBtn.transform.GetChild(0).gameObject.SetActive(false);
		m_normalTabBtn.transform.GetChild(0).gameObject.SetActive(false);
		m_specialTabBtn.transform.GetChild(0).gameObject.SetActive(false);
		m_weeklyTabBtn.transform.GetChild(0).gameObject.SetActive(false);
		m_montylyTabBtn.transform.GetChild(0).gameObject.SetActive(false);
		for (int index = 0; index < m_homeData.m_homeUserData.mission.Length; index++)
		{
			if (m_homeData.m_homeUserData.mission[index].state == ServerData.MISSION_STATE.CLEAR && m_homeData.m_homeUserData.mission[index].reward_flg == 0)
			{
				switch ((ServerData.MISSION_TYPE)m_homeData.m_homeUserData.mission[index].mission_type)
				{
					case ServerData.MISSION_TYPE.DAILY:
						m_dailyTabBtn.transform.GetChild(0).gameObject.SetActive(true);
						break;
					case ServerData.MISSION_TYPE.NORMAL:
						m_normalTabBtn.transform.GetChild(0).gameObject.SetActive(true);
						break;
					case ServerData.MISSION_TYPE.SPECIAL:
						m_specialTabBtn.transform.GetChild(0).gameObject.SetActive(true);
						break;
					case ServerData.MISSION_TYPE.WEEKLY:
						m_weeklyTabBtn.transform.GetChild(0).gameObject.SetActive(true);
						break;
					case ServerData.MISSION_TYPE.MONTHLY:
						m_montylyTabBtn.transform.GetChild(0).gameObject.SetActive(true);
						break;
				}
			}
		}
	}

	private void ResetScrollWindow()
	{
		// In a ScrollRect, a vertical normalized position of 1 is the top of the content.
		m_scrollRect.verticalNormalizedPosition = 1;
	}
}
