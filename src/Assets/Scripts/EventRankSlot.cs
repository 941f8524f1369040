/*
 * Fills one ranking row from an EventUserData. The unit icon, frame and weapon sprites come from
 * the manager's EventData, and the rarity badge comes from this slot's own sprite array. The isTop
 * flag is stored so the manager can later switch between the top-rank and nearby-rank views
 * without rebuilding rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRankSlot : MonoBehaviour
{
    private EventRankingMng m_rankingMng;
    public Image m_cardIcon;
    public Image m_cardFrame;
    public Image m_weaponIcon;
    public Image m_rareIcon;
    public Sprite[] m_rareSprite;
    public Text m_playerRank;
    public Text m_playerName;
    public Text m_totalPoint;
    private EventData.EventUserData m_userData;
    public bool m_isTop;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void SetData(EventRankingMng mng, EventData.EventUserData data,bool isTop)
    {
        m_isTop = isTop;
        m_rankingMng = mng;

        m_userData = data;
        // m_rankingMng must be assigned first, because every sprite lookup goes through its
        // m_eventData.
        m_cardIcon.sprite = m_rankingMng.m_eventData.GetUnitIconSprite(m_userData.card_id);
        m_cardFrame.sprite = m_rankingMng.m_eventData.GetUnitFrameSprite(m_userData.rare);
        m_weaponIcon.sprite = m_rankingMng.m_eventData.GetUnitWeaponIconSprite(m_userData.weapon_type);
        // rare is 1-based, so rare 1 uses m_rareSprite[0]; a rare of 0 or above the array length
        // is out of range.
        m_rareIcon.sprite = m_rareSprite[m_userData.rare - 1];
        m_playerRank.text = m_userData.rank.ToString();
        m_playerName.text = m_userData.user_name;
        m_totalPoint.text = m_userData.event_point.ToString();
    }
}
