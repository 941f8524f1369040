/*
 * Fills the reward receive dialog for one mission with its title and a single reward. The reward
 * is picked in the order money, gold, iron, item, then card, and the first with a positive amount
 * or nonzero id wins.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionReceiveDlg : MonoBehaviour {

	public Text m_title;

	public Image	m_item;
	public Image	m_itemFrame;
	public Image	m_itemBg;

	public Text		m_itemName;
	public Text		m_itemNum;

	public void Init()
	{
		m_title.text = string.Empty;
	}

	public void SetData(ServerData.MissionStatusData data)
	{
		m_title.text = data.name;

		// All three sprites are cleared first, and images left without a sprite are disabled at
		// the end. A non-card reward therefore leaves the frame and background hidden instead of
		// drawing empty boxes.
		m_item.sprite = null;
		m_itemFrame.sprite = null;
		m_itemBg.sprite = null;
		if (data.money > 0)
		{
			m_item.sprite = GlobalData.GetMoneyIconSprite(true);
			m_itemName.text = "萌えコイン";
			m_itemNum.text = data.money.ToString();
		}
		else if (data.gold > 0)
		{
			m_item.sprite = GlobalData.GetGoldIconSprite(true);
			m_itemName.text = "ゴールド";
			m_itemNum.text = data.gold.ToString();
		}
		else if (data.iron > 0)
		{
			m_item.sprite = GlobalData.GetIronIconSprite(true);
			m_itemName.text = "萌えポイント";
			m_itemNum.text = data.iron.ToString();
		}
		else if (data.item_id != 0)
		{
			m_item.sprite = GlobalData.GetItemIconSprite(data.item_id, true);
			m_itemNum.text = data.item_num.ToString();
			m_itemName.text = data.item_name;
		}
		else if (data.card_id != 0)
		{
			m_item.sprite = GlobalData.GetUnitIconSprite(data.card_id, data.card_rare);
			m_itemBg.sprite = GlobalData.GetUnitIconBgSprite(data.card_rare);
			m_itemFrame.sprite = GlobalData.GetUnitIconFrameSprite(data.card_rare);
			m_itemNum.text = data.card_num.ToString();
			m_itemName.text = data.card_name;
		}
		m_item.enabled = (m_item.sprite != null);
		m_itemFrame.enabled = (m_itemFrame.sprite != null);
		m_itemBg.enabled = (m_itemBg.sprite != null);
	}
}
