/*
 * Renders one mission row: title, clear mark, progress text and slider, and one reward icon with
 * its amount drawn from per-digit sprites. MissionMng calls Init and then SetData with its own
 * reference and the mission id, and the receive button hands that id back to MissionMng.GetReward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionSlotPrefab : MonoBehaviour
{
	private MissionMng m_missionMng;

	public Text m_tite;

	public Button m_receiveBtn;

	public Image m_rewardItemIcon;

	public Text m_acieveText;

	public Image m_clearIcon;

	private ulong m_missionId;

	public ulong MissionId { get { return m_missionId; } }

	public Slider m_acieveSlider;

	public GameObject m_NumberObjParent;

	public Sprite[] m_NumberSprite;

	public void Init()
	{
		m_tite.text = string.Empty;
		m_clearIcon.enabled = false;
		m_receiveBtn.interactable = false;
		m_rewardItemIcon.transform.gameObject.SetActive(false);
	}

	public void SetData(MissionMng mng, ulong missionId)
	{
		m_missionMng = mng;
		m_missionId = missionId;
		ServerData.MissionStatusData data = m_missionMng.m_homeData.GetMissionData(missionId);

		m_tite.text = data.name;
		m_clearIcon.enabled = (data.state == ServerData.MISSION_STATE.CLEAR);
		m_receiveBtn.interactable = (data.state == ServerData.MISSION_STATE.CLEAR);

		// A maximum of zero hides both the progress slider and its text.
		if (data.clear_count_max == 0)
		{
			// ボーナス初心提督などの対応
			m_acieveSlider.gameObject.SetActive(false);
			m_acieveText.text = string.Empty;
		}
		//任務年齢進行度レベル　
		//レベル上がって変える方針。
		else if (missionId >= 23 && missionId <= 34)
		{
			// Missions 23 to 34 track user level instead of clear_count. The text shows the level
			// capped at clear_count_max, and the slider spans clear_count to clear_count_max. With
			// clear_count 10, max 20 and level 15, the text reads 15 / 20 and the slider 5 of 10.
			// At level 25 it reads 20 / 20 and 10 of 10; at level 5 the text reads 5 / 20 but the
			// slider clamps to 0.
			int sliderFirst = (int)data.clear_count;
			int sliderEnd = (int)data.clear_count_max;

			int NowLvClear = (int)GlobalData.GetUserLv(GlobalData.GetUserData().exp);
			if (NowLvClear > sliderEnd)
			{
				NowLvClear = sliderEnd;
			}
			m_acieveText.text = string.Format("{0} / {1}", NowLvClear, sliderEnd);
			m_acieveSlider.maxValue = sliderEnd - sliderFirst;
			m_acieveSlider.value = Mathf.Clamp(NowLvClear, sliderFirst, sliderEnd) - sliderFirst;
		}
		else
		{
			//進行度ここ

			//進行度表示の上限。
			ulong NowClear = data.clear_count;
			if (NowClear > data.clear_count_max)
			{
				NowClear = data.clear_count_max;
			}
			//進行度と達成数
			m_acieveText.text = NowClear.ToString() + " / " + data.clear_count_max.ToString();
			m_acieveSlider.maxValue = data.clear_count_max;
			// Only the text is capped; the slider gets the raw count, and a Unity Slider clamps
			// its value to maxValue.
			m_acieveSlider.value = data.clear_count;

			if (data.mission_type == ServerData.MISSION_TYPE.DAILY)
			{
				// A cleared daily mission always displays as full, whatever clear_count holds.
				if (data.state == ServerData.MISSION_STATE.CLEAR)
				{
					m_acieveText.text = data.clear_count_max.ToString() + " / " + data.clear_count_max.ToString();
					m_acieveSlider.value = data.clear_count_max;
				}
			}
		}

		//画像や数字表示 
		m_rewardItemIcon.transform.gameObject.SetActive(false);
		if (data.exp > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = m_missionMng.m_expIcon;
			NumberSet(data.name, data.exp);

		}
		if (data.money > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = GlobalData.GetMoneyIconSprite(true);
			NumberSet(data.name, data.money);
		}
		if (data.gold > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = GlobalData.GetGoldIconSprite(true);
			NumberSet(data.name, data.gold);

		}
		if (data.iron > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = GlobalData.GetIronIconSprite(true);
			NumberSet(data.name, data.iron);

		}
		if (data.item_id > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = GlobalData.GetItemIconSprite(data.item_id, true);
			NumberSet(data.name, data.item_num);

		}
		if (data.card_id > 0 && !m_rewardItemIcon.transform.gameObject.activeSelf)
		{
			m_rewardItemIcon.transform.gameObject.SetActive(true);
			m_rewardItemIcon.sprite = GlobalData.GetUnitIconSprite(data.card_id, data.card_rare);
			NumberSet(data.name, data.card_num);

		}
	}

	/// <summary>
	/// Child i of m_NumberObjParent shows digit i counted from the ones place, computed as Number
	/// mod 10^(i+1) divided by 10^i. A child is shown when its digit is nonzero or Number exceeds
	/// 10^i, and m_NumberSprite is indexed by the digit value. For 305: 5 is shown, 0 is shown
	/// since 305 &gt; 10, 3 is shown, and a fourth child is hidden; 0 hides every child.
	/// </summary>
	public void NumberSet(string name, uint Number)
	{
		//いったん消す
		for (int i = 0; i < m_NumberObjParent.transform.childCount; i++)
		{
			m_NumberObjParent.GetChild(i).SetActive(false);
		}
		// 設定
		for (int i = 0; i < m_NumberObjParent.transform.childCount; i++)
		{
			m_NumberObjParent.GetChild(i).SetActive
				((int)(Number % Math.Pow(10, i + 1) / Math.Pow(10, i)) > 0 || Number > Math.Pow(10, i));
			if (m_NumberObjParent.GetChild(i).activeSelf)
			{
				m_NumberObjParent.GetChild(i).GetComponent<Image>().sprite =
					m_NumberSprite[(int)(Number % Math.Pow(10, i + 1) / Math.Pow(10, i))];

			}
		}
	}
	public void ClickRewardBtn()
	{
		StartCoroutine(m_missionMng.GetReward(m_missionId));
	}

	public Sprite GetReward1()
	{
		return m_rewardItemIcon.sprite;
	}


	/// <summary>
	/// Always returns null.
	/// </summary>
	public Sprite GetReward2()
	{
		return null;
	}


}
