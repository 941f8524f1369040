/*
 * Shows reward popups for items or coins, one at a time, with a single-reward or a two-reward
 * layout. A static Show call made while no instance exists, or while a window is open, is stored
 * as a closure in s_queueList and replayed later. Awake replays one, and OnOk replays the next
 * after the current popup is dismissed. When asked to apply rewards locally, Show records
 * callbacks that change the player's data only when OK is pressed, not when the popup appears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemDialog : MonoBehaviour
{
	private const string MONEY_NAME = "萌えコイン";

	public enum DialogTypes
	{
		WeeklyRankReward,			// Weekly Ranking Reward
		WeeklyClassRewardItem,		// Weekly Class Reward, single item
		WeeklyClassRewardMoney,		// Weekly Class Reward, money
		WeeklyClassRewardMoneyAndItem,
		FirstTimeClassReward,
		RepeatClassReward,
	}
	
	private static ItemDialog s_instance;
	/// <summary>
	/// Static, so Show calls made before any dialog instance exists are kept and replayed once
	/// Awake runs.
	/// </summary>
	private static List<System.Action> s_queueList;

	/// <summary>
	/// Pending local reward grants for the popup now on screen; OnOk runs all of them and then
	/// clears the list.
	/// </summary>
	private List<System.Action> m_callbacks;

	[Header("Single Item Dialog")]
	[SerializeField] private GameObject m_mainSingleWindow;
	[SerializeField] private Image m_titleImgSingle;

	[Space]
	[SerializeField] private Image m_itemImg;
	[SerializeField] private Text m_itemName;
	[SerializeField] private Text m_itemAmount;

	[Header("Double Item Dialog")]
	[SerializeField] private GameObject m_mainDoubleWindow;
	[SerializeField] private Image m_titleImgDouble;
	[SerializeField] private Text m_test1Double;
	[SerializeField] private Text m_test2Double;

	[Space]
	[SerializeField] private Image m_itemImg1;
	[SerializeField] private Text m_itemName1;
	[SerializeField] private Text m_itemAmount1;

	[Space]
	[SerializeField] private Image m_itemImg2;
	[SerializeField] private Text m_itemName2;
	[SerializeField] private Text m_itemAmount2;

	[Header("Title Sprites")]
	[SerializeField] private Sprite m_weeklyRankRewardSprite;
	[SerializeField] private Sprite m_weeklyClassRewardSprite;
	[SerializeField] private Sprite m_firstTimeClassRewardSprite;
	[SerializeField] private Sprite m_repeatClassRewardSprite;

	/// <summary>
	/// Open means either window is active; with no instance this is false, and Show then queues the
	/// call.
	/// </summary>
	public static bool IsShowing
	{
		get
		{
			if (s_instance == null)
			{
				return false;
			}

			return s_instance.m_mainSingleWindow.activeSelf || s_instance.m_mainDoubleWindow.activeSelf;
		}
	}

	private void Awake()
	{
		s_instance = this;

		HandleQueue();
	}

	public static void Show(ushort itemId, ulong amount, DialogTypes type, bool addItemLocally = false)
	{
		if (s_instance == null || IsShowing)
		{
			if (s_queueList == null)
			{
				s_queueList = new List<System.Action>();
			}
			// The closure captures the arguments and calls Show again, so the usual checks are
			// repeated when the queue replays it.
			s_queueList.Add(() => { Show(itemId, amount, type, addItemLocally); });
			return;
		}

		GlobalData.ItemData item = GlobalData.GetDefaultItemData(itemId);

		// The coin reward types go ahead even when the id matches no item. For any other type, an
		// unknown id shows nothing and queues nothing.
		if (item != null || type == DialogTypes.WeeklyClassRewardMoney || type == DialogTypes.FirstTimeClassReward)
		{
			if (addItemLocally)
			{
				if (s_instance.m_callbacks == null)
				{
					s_instance.m_callbacks = new List<System.Action>();
				}

				if (type == DialogTypes.WeeklyClassRewardMoney || type == DialogTypes.FirstTimeClassReward)
				{
					// Coin rewards are added to money_bonus, not to the item list.
					s_instance.m_callbacks.Add(() => { GlobalData.UpdateUserMoneyBonus(GlobalData.GetUserData().money_bonus + (uint)amount); });
				}
				else
				{
					s_instance.m_callbacks.Add(() => { item.num = (uint)amount; GlobalData.AddItem(item); });
				}
			}

			if (type == DialogTypes.WeeklyClassRewardMoney || type == DialogTypes.FirstTimeClassReward)
			{
				s_instance.ShowSingle(GlobalData.GetMoneyIconSprite(true), MONEY_NAME, amount.ToString(), type);
			}
			else
			{
				s_instance.ShowSingle(GlobalData.GetItemIconSprite(item.item_id, true), item.name, amount.ToString(), type);
			}
		}
	}

	public static void Show(ushort item1Id, ulong amount1, ushort item2Id, ulong amount2, DialogTypes type, string Ranking, bool addItemsLocally = false)
	{
		if (s_instance == null || IsShowing)
		{
			if (s_queueList == null)
			{
				s_queueList = new List<System.Action>();
			}
			s_queueList.Add(() => { Show(item1Id, amount1, item2Id, amount2, type, Ranking, addItemsLocally); });
			return;
		}

		GlobalData.ItemData item1 = GlobalData.GetDefaultItemData(item1Id);
		GlobalData.ItemData item2 = GlobalData.GetDefaultItemData(item2Id);

		// In the coin-and-item type, the first id and amount are treated as coins, so only item2
		// has to be found.
		if ((item1 != null && item2 != null) || type == DialogTypes.WeeklyClassRewardMoneyAndItem)
		{
			if (type == DialogTypes.WeeklyClassRewardMoneyAndItem)
			{
				// Something went wrong, fallback on single item dialog
				if (item2 == null)
				{
					// With no second item, this becomes a single coin popup using the first
					// amount.
					Show(item1Id, amount1, DialogTypes.WeeklyClassRewardMoney, addItemsLocally);
					return;
				}

				if (addItemsLocally)
				{
					if (s_instance.m_callbacks == null)
					{
						s_instance.m_callbacks = new List<System.Action>();
					}
					s_instance.m_callbacks.Add(() => { item2.num = (uint)amount2; GlobalData.UpdateUserMoneyBonus(GlobalData.GetUserData().money_bonus + (uint)amount1); GlobalData.AddItem(item2); });
				}

				s_instance.ShowDouble(GlobalData.GetMoneyIconSprite(true), MONEY_NAME, amount1.ToString(), GlobalData.GetItemIconSprite(item2.item_id, true), item2.name, amount2.ToString(), type, Ranking);
				return;
			}

			if (addItemsLocally)
			{
				if (s_instance.m_callbacks == null)
				{
					s_instance.m_callbacks = new List<System.Action>();
				}
				s_instance.m_callbacks.Add(() => { item1.num = (uint)amount1; item2.num = (uint)amount2; GlobalData.AddItem(item1); GlobalData.AddItem(item2); });
			}

			s_instance.ShowDouble(GlobalData.GetItemIconSprite(item1.item_id, true), item1.name, amount1.ToString(), GlobalData.GetItemIconSprite(item2.item_id, true), item2.name, amount2.ToString(), type, Ranking);
		}
		else if (item1 != null || item2 != null || type == DialogTypes.WeeklyClassRewardMoneyAndItem)
		{
			if (item1 != null || type == DialogTypes.WeeklyClassRewardMoneyAndItem)
			{
				Show(item1Id, amount1, type == DialogTypes.WeeklyClassRewardMoneyAndItem ? DialogTypes.WeeklyClassRewardMoney : type, addItemsLocally);
			}

			if (item2 != null)
			{
				// If the first call has just opened a popup, IsShowing is true here, so this
				// second popup is queued and appears after OK.
				Show(item2Id, amount2, type == DialogTypes.WeeklyClassRewardMoneyAndItem ? DialogTypes.WeeklyClassRewardItem : type, addItemsLocally);
			}
		}
	}

	private void ShowSingle(Sprite sprite, string name, string amount, DialogTypes type)
	{
		switch (type)
		{
			case DialogTypes.WeeklyRankReward:
				m_titleImgSingle.sprite = m_weeklyRankRewardSprite;
				break;

			case DialogTypes.WeeklyClassRewardItem:
			case DialogTypes.WeeklyClassRewardMoney:
			case DialogTypes.WeeklyClassRewardMoneyAndItem:
				m_titleImgSingle.sprite = m_weeklyClassRewardSprite;
				break;

			case DialogTypes.FirstTimeClassReward:
				m_titleImgSingle.sprite = m_firstTimeClassRewardSprite;
				break;

			case DialogTypes.RepeatClassReward:
				m_titleImgSingle.sprite = m_repeatClassRewardSprite;
				break;
		}

		m_itemImg.sprite = sprite;
		m_itemName.text = name;
		m_itemAmount.text = amount;

		m_mainSingleWindow.SetActive(true);
	}

	private void ShowDouble(Sprite sprite1, string name1, string amount1,
							Sprite sprite2, string name2, string amount2, DialogTypes type, string Ranking)
	{
		// Only the rank and class types set the two caption texts; the first-time and repeat types
		// leave them as they are.
		switch (type)
		{
			case DialogTypes.WeeklyRankReward:
				m_titleImgDouble.sprite = m_weeklyRankRewardSprite;
				m_test1Double.text = "先週の対人戦のランキング";
				m_test2Double.text = Ranking;
				break;

			case DialogTypes.WeeklyClassRewardItem:
			case DialogTypes.WeeklyClassRewardMoney:
			case DialogTypes.WeeklyClassRewardMoneyAndItem:
				m_titleImgDouble.sprite = m_weeklyClassRewardSprite;
				m_test1Double.text = "先週の対人戦の階級";
				m_test2Double.text = Ranking;
				break;

			case DialogTypes.FirstTimeClassReward:
				m_titleImgDouble.sprite = m_firstTimeClassRewardSprite;
				break;

			case DialogTypes.RepeatClassReward:
				m_titleImgDouble.sprite = m_repeatClassRewardSprite;
				break;
		}

		m_itemImg1.sprite = sprite1;
		m_itemName1.text = name1;
		m_itemAmount1.text = amount1;

		m_itemImg2.sprite = sprite2;
		m_itemName2.text = name2;
		m_itemAmount2.text = amount2;

		m_mainDoubleWindow.SetActive(true);
	}

	private void HandleQueue()
	{
		if (s_queueList == null || s_queueList.Count == 0)
		{
			return;
		}

		// The entry runs before it is removed. If it queues itself again, the new copy goes to the
		// end of the list and is not removed by the line below.
		s_queueList[0]();
		s_queueList.RemoveAt(0);
	}

	public void OnOk()
	{
		if (m_mainSingleWindow.activeSelf)
		{
			m_mainSingleWindow.SetActive(false);
			
			m_titleImgSingle.sprite = null;

			m_itemImg.sprite = null;
			m_itemName.text = string.Empty;
			m_itemAmount.text = string.Empty;
		}

		if (m_mainDoubleWindow.activeSelf)
		{
			m_mainDoubleWindow.SetActive(false);

			m_titleImgDouble.sprite = null;

			m_itemImg1.sprite = null;
			m_itemName1.text = string.Empty;
			m_itemAmount1.text = string.Empty;

			m_itemImg2.sprite = null;
			m_itemName2.text = string.Empty;
			m_itemAmount2.text = string.Empty;
		}

		// Grants are applied only on dismissal, after both windows have been cleared.
		if (m_callbacks != null && m_callbacks.Count > 0)
		{
			for (int i = 0; i < m_callbacks.Count; i++)
			{
				m_callbacks[i]();
			}

			m_callbacks = null;
		}

		// Only one queued popup is replayed per dismissal; the rest wait for the next OK.
		HandleQueue();
	}
}
