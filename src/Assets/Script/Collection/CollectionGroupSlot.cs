/*
 * Displays one collection group: its background, name, reward state and one icon per card, each
 * icon framed by its collection state. is_collect and is_reward work as flags. The reward button
 * is clickable only while the group is collected (is_collect 1) and not yet rewarded (is_reward
 * 0), and the reward icon shows once both are 1. ClickRewardBtn reports the claim to the group
 * manager and switches this slot to its rewarded look locally.
 */
using UnityEngine;

public class CollectionGroupSlot : MonoBehaviour
{

	private CollectionGroupMng m_groupMng;

	public UnityEngine.UI.Text m_groupName;

	public GameObject m_unitIconParent;

	public UnityEngine.UI.Button m_rewardBtn;
	public UnityEngine.UI.Text m_rewardValue;
	public UnityEngine.UI.Image m_rewardIcon;

	private CollectionData.MemberData m_groupData;

	public Sprite m_collectBg;
	public Sprite m_normalBg;

	public Sprite m_iconFrameReward;
	public Sprite m_iconFrameCollect;
	public Sprite m_iconFrameOpen;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionGroupMng mng,CollectionData.MemberData group)
	{
		GetComponent<UnityEngine.UI.Image>().sprite = group.is_collect == 1 ?m_collectBg:m_normalBg;

		m_groupMng = mng;
		m_groupData = group;

		m_groupName.text = m_groupData.Member_name;

		m_rewardBtn.interactable = (m_groupData.is_collect == 1 && m_groupData.is_reward ==0);
		m_rewardIcon.enabled = (m_groupData.is_collect == 1 && m_groupData.is_reward ==1);
		m_rewardValue.text = m_groupData.reward_item_num.ToString(); 

		// Each child under the icon parent is one card slot, and children beyond card.Length are
		// hidden. For example, 3 cards and 5 children leave the last two children off.
		for(int i = 0; i<m_unitIconParent.transform.childCount; i++)
		{
			m_unitIconParent.GetChild(i).SetActive(m_groupData.card.Length>i);

			if(m_unitIconParent.GetChild(i).activeInHierarchy)
			{
				m_unitIconParent.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite = m_groupMng.m_collectionData.GetCardIcon(m_groupData.card[i].card_id);
				// Frame choice: a collected card in a collected group gets the reward frame, a
				// collected card in an uncollected group gets the collect frame, and an
				// uncollected card gets the open frame.
				if(m_groupData.card[i].collect == 1)
				{
					if(m_groupData.is_collect == 1)
					{
						m_unitIconParent.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameReward;
					}
					else
					{
						m_unitIconParent.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameCollect;
					}
				}
				else
				{
					m_unitIconParent.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameOpen;
				}
			}
		}
	}

	public void ClickRewardBtn()
	{
		if(m_groupData.is_collect == 1 && m_groupData.is_reward == 0)
		{
			m_groupMng.ClickReward(m_groupData.Member_id);
			// The flag and controls are updated here so that a second click fails the guard above,
			// without waiting for SetData to run again.
			m_groupData.is_reward = 1;
			m_rewardBtn.interactable = false;
			m_rewardIcon.enabled = true;
		}
	}
}
