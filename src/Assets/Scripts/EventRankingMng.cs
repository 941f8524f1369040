/*
 * Builds and switches the event ranking list. SetData writes the player's own rank and points. It
 * then instantiates one EventRankSlot per top_rank entry, flagged as top, and one per user_rank
 * entry, not flagged, all under the same parent. OpenUI and the two button handlers only toggle
 * each child's visibility by that flag, so SetData must run before them, and Init clears old rows
 * before a rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRankingMng : MonoBehaviour
{
	public EventMain m_eventMain;
	public EventData m_eventData;
	public GameObject m_rankSlotParent;
	public GameObject m_rankSlotPrefab;
	public Text m_userRank;
	public Text m_userPoint;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init()
	{
        for (int i = 0; i < m_rankSlotParent.transform.childCount; i++)
        {
            Destroy(m_rankSlotParent.GetChild(i));
        }
	}

    public void SetData()
    {
        m_userRank.text = m_eventData.m_eventDataGroup.event_data.rank.ToString();
        m_userPoint.text = m_eventData.m_eventDataGroup.event_data.total_event_point.ToString() + "pt";
        // Rows are built only when both arrays are present. If either one is null, no rows appear
        // at all, not even those from the non-null array.
        if (m_eventData.m_eventDataGroup.event_data.top_rank != null && m_eventData.m_eventDataGroup.event_data.user_rank != null)
        {
            for (int i = 0; i < m_eventData.m_eventDataGroup.event_data.top_rank.Length; i++)
            {
                GameObject obj = Instantiate(m_rankSlotPrefab);
                obj.GetComponent<EventRankSlot>().SetData(this, m_eventData.m_eventDataGroup.event_data.top_rank[i],true);
                obj.SetParent(m_rankSlotParent, false);
            }

            for (int i = 0; i < m_eventData.m_eventDataGroup.event_data.user_rank.Length; i++)
            {
                GameObject obj = Instantiate(m_rankSlotPrefab);
                obj.GetComponent<EventRankSlot>().SetData(this, m_eventData.m_eventDataGroup.event_data.user_rank[i],false);
                obj.SetParent(m_rankSlotParent, false);
            }
        }
    }

    /// <summary>
    /// On opening, the nearby-rank rows are shown and the top rows hidden, the same view that
    /// ClickPlayerRankBtn produces.
    /// </summary>
    public void OpenUI()
	{
		for (int i = 0; i < m_rankSlotParent.transform.childCount; i++)
        {
            m_rankSlotParent.GetChild(i).SetActive(!m_rankSlotParent.GetChild(i).GetComponent<EventRankSlot>().m_isTop);
        }
	}

    public void ClickPlayerRankBtn()
    {
        for (int i = 0; i < m_rankSlotParent.transform.childCount; i++)
        {
            m_rankSlotParent.GetChild(i).SetActive(!m_rankSlotParent.GetChild(i).GetComponent<EventRankSlot>().m_isTop);
        }
    }

    /// <summary>
    /// Shows only the rows built from top_rank and hides the rest.
    /// </summary>
    public void ClickTopRankBtn()
    {
        for (int i = 0; i < m_rankSlotParent.transform.childCount; i++)
        {
            m_rankSlotParent.GetChild(i).SetActive(m_rankSlotParent.GetChild(i).GetComponent<EventRankSlot>().m_isTop);
        }
    }
}
