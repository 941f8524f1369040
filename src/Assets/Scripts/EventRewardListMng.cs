/*
 * Builds and switches the event reward list, which mixes two slot kinds under one parent:
 * EventTotalRewardSlot rows for point rewards and EventRankRewardSlot rows for rank rewards. The
 * visibility handlers tell the rows apart by which component each child carries. OpenUI and
 * ClickTotalRewardBtn show the point rows, and ClickRankRewardBtn shows the rank rows. SetData
 * must run before these handlers, and Init removes the children for a rebuild.
 */
using UnityEngine;

public class EventRewardListMng : MonoBehaviour
{
    public EventData m_eventData;
    public GameObject m_rewardSlotParent;
    public GameObject m_totalRewardSlotPrefab;
    public GameObject m_rankRewardSlotPrefab;
    public GameObject m_totalRewardBtn;
    public GameObject m_rankRewardBtn;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Init()
    {
        for (int i = 0; i < m_rewardSlotParent.transform.childCount; i++)
        {
            Destroy(m_rewardSlotParent.GetChild(i));
        }
    }

    public void SetData()
    {
        // Point-reward rows are created only when rank_flg is exactly 1. Otherwise only rank rows
        // exist, and OpenUI then hides every row that SetData built.
        if (m_eventData.m_eventDataGroup.event_data.total_reward != null && m_eventData.m_eventDataGroup.event_data.rank_flg == 1)
        {
            for (int i = 0; i < m_eventData.m_eventDataGroup.event_data.total_reward.Length; i++)
            {
                GameObject obj = Instantiate(m_totalRewardSlotPrefab);
                obj.GetComponent<EventTotalRewardSlot>().SetData(this, m_eventData.m_eventDataGroup.event_data.total_reward[i]);
                obj.SetParent(m_rewardSlotParent, false);
            }
        }

        // Rank rows do not depend on rank_flg. They are skipped only when rank_reward is null.
        if (m_eventData.m_eventDataGroup.event_data.rank_reward != null)
        {
            for (int i = 0; i < m_eventData.m_eventDataGroup.event_data.rank_reward.Length; i++)
            {
                GameObject obj = Instantiate(m_rankRewardSlotPrefab);
                obj.GetComponent<EventRankRewardSlot>().SetData(this, m_eventData.m_eventDataGroup.event_data.rank_reward[i]);
                obj.SetParent(m_rewardSlotParent, false);
            }
        }

        // The two tab buttons appear only when rank_flg is 1. With any other value the user cannot
        // switch views.
        m_totalRewardBtn.SetActive(m_eventData.m_eventDataGroup.event_data.rank_flg == 1);
        m_rankRewardBtn.SetActive(m_eventData.m_eventDataGroup.event_data.rank_flg == 1);
    }

    public void OpenUI()
    {
        for (int i = 0; i < m_rewardSlotParent.transform.childCount; i++)
        {
            m_rewardSlotParent.GetChild(i).SetActive(m_rewardSlotParent.GetChild(i).GetComponent<EventTotalRewardSlot>() != null);
        }
    }

    public void ClickTotalRewardBtn()
    {
        for (int i = 0; i < m_rewardSlotParent.transform.childCount; i++)
        {
            m_rewardSlotParent.GetChild(i).SetActive(m_rewardSlotParent.GetChild(i).GetComponent<EventTotalRewardSlot>() != null);
        }
    }

    public void ClickRankRewardBtn()
    {
        for (int i = 0; i < m_rewardSlotParent.transform.childCount; i++)
        {
            m_rewardSlotParent.GetChild(i).SetActive(m_rewardSlotParent.GetChild(i).GetComponent<EventRankRewardSlot>() != null);
        }
    }
}
