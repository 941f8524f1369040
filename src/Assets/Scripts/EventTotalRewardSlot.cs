/*
 * Fills one point-reward row from a TotalRewardData: the required points with a "pt" suffix, the
 * item name, and an achieved icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventTotalRewardSlot : MonoBehaviour
{
    private EventRewardListMng m_rewardListMng;
    public Text m_pointText;
    public Text m_itemName;
    public Image m_achieveIcon;
    public EventData.TotalRewardData m_totalRewardData;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void SetData(EventRewardListMng mng, EventData.TotalRewardData data)
    {
        m_rewardListMng = mng;
        m_totalRewardData = data;
        m_pointText.text = m_totalRewardData.event_point.ToString() + "pt";
        m_itemName.text = m_totalRewardData.name;
        // Only achieve == 1 shows the icon; 0, 2 or any other value hides it.
        m_achieveIcon.enabled = (m_totalRewardData.achieve == 1);
    }
}
