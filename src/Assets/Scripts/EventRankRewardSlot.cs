/*
 * Fills one rank-reward row from a RankRewardData, showing a rank range label and the reward name,
 * and keeps a reference to the list manager that created the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRankRewardSlot : MonoBehaviour
{
    private EventRewardListMng m_rewardListMng;
    public Text m_rankText;
    public Text m_itemName;
    public EventData.RankRewardData m_rankRewardData;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void SetData(EventRewardListMng mng,EventData.RankRewardData data)
    {
        m_rewardListMng = mng;

        m_rankRewardData = data;
        m_rankText.text = m_rankRewardData.top_rank.ToString() + "　～　";
        if (m_rankRewardData.under_rank > 0)
        {
            m_rankText.text += m_rankRewardData.under_rank.ToString();
        }
        m_itemName.text = m_rankRewardData.name;
    }
}
