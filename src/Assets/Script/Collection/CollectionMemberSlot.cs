/*
 * Displays one collection member entry: plate background, name and description, reward button, a
 * claimed stamp and a row of card icons. Text colors are assigned only when the member is not
 * collected. Card icons show the weapon icon and real name only for collected cards; an
 * uncollected card gets a black portrait, the open frame and "???". ClickRewardBtn passes the
 * member id to the group manager and marks the slot as claimed in place.
 */
using UnityEngine;
using Battle.Script.Units;

public class CollectionMemberSlot : MonoBehaviour
{

	private CollectionGroupMng m_MemberMng;
	
	public UnityEngine.UI.Text m_MemberName;
	public UnityEngine.UI.Text m_Information;

	public GameObject m_unitIconParent;

	public UnityEngine.UI.Button m_rewardBtn;
	public UnityEngine.UI.Text m_rewardValue;
	public UnityEngine.UI.Image m_rewardIcon;

	public UnityEngine.UI.Image m_stamp;	//報酬引換 済

	private CollectionData.MemberData m_MemberData;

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

	public void SetData(CollectionGroupMng mng,CollectionData.MemberData Member)
	{
		GameObjectEx.Find(this,"Plate").GetComponent<UnityEngine.UI.Image>().sprite = Member.is_collect == 1 ?m_collectBg:m_normalBg;

		m_MemberMng = mng;
		m_MemberData = Member;

		//	未達成しの文字は白
		//	未達成しの説明文は青
		if ( Member.is_collect == 0 )
		{
			m_MemberName.color = new Color( 1.0f,1.0f,1.0f );
			m_Information.color = new Color( 0.1f,0.2f,0.6f );
		}

		m_MemberName.text = m_MemberData.Member_name;
		m_Information.text = m_MemberData.information;

		m_rewardBtn.interactable = (m_MemberData.is_collect == 1 && m_MemberData.is_reward ==0);
		m_stamp.enabled = (m_MemberData.is_collect == 1 && m_MemberData.is_reward ==1);
		m_rewardValue.text = m_MemberData.reward_item_num.ToString(); 

		// Layout of each card slot's children: 0 is the portrait, 1 the frame, 2 the weapon icon
		// and 3 the name text. Slots past card.Length are hidden.
		for(int i = 0; i<m_unitIconParent.transform.childCount; i++)
		{
			m_unitIconParent.GetChild(i).SetActive(m_MemberData.card.Length>i);

			if(m_unitIconParent.GetChild(i).activeInHierarchy)
			{
				// The portrait and the name are filled in first, and the uncollected branch below
				// overwrites them.
				m_unitIconParent.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetUnitIconSprite(m_MemberData.card[i].card_id, 1);
				m_unitIconParent.GetChild(i).GetChild(3).GetComponent<UnityEngine.UI.Text>().text = m_MemberData.card[i].card_name;
				if(m_MemberData.card[i].collect == 1)
				{
					//武器アイコン
					m_unitIconParent.GetChild(i).GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetUnitCardWeaponIconSprite((WEAPON_KIND)m_MemberData.card[i].weapon);
					m_unitIconParent.GetChild(i).GetChild(2).SetActive(true); 
					// The frame depends on the member, not the card: a collected card shows the
					// reward frame only when the whole member is collected.
					if(m_MemberData.is_collect == 1)
					{
						m_unitIconParent.GetChild(i).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameReward;
					}
					else
					{
						m_unitIconParent.GetChild(i).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameCollect;
					}
				}
				else
				{
					//武器アイコン
					m_unitIconParent.GetChild(i).GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetUnitCardWeaponIconSprite((WEAPON_KIND)m_MemberData.card[i].weapon);
					// The weapon sprite is still assigned, but its icon is turned off, so an
					// uncollected card shows no weapon.
					m_unitIconParent.GetChild(i).GetChild(2).SetActive(false);  
					m_unitIconParent.GetChild(i).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = m_iconFrameOpen;
					m_unitIconParent.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(0,0,0); 
					m_unitIconParent.GetChild(i).GetChild(3).GetComponent<UnityEngine.UI.Text>().text = "???"; 
					// Any single uncollected card greys the reward icon for the whole slot, and
					// nothing in SetData sets it back to another color.
					m_rewardIcon.color = new Color(0.3f,0.3f,0.3f);
				}
			}
		}
	}

	public void ClickRewardBtn()
	{
		if(m_MemberData.is_collect == 1 && m_MemberData.is_reward == 0)
		{
			m_MemberMng.ClickReward(m_MemberData.Member_id);
			// The flag and controls are updated locally, so repeated clicks fail the guard above
			// and the stamp appears at once.
			m_MemberData.is_reward = 1;
			m_rewardBtn.interactable = false;
			m_stamp.enabled = true;
		}
	}
}
