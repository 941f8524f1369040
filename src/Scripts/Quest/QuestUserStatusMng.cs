using UnityEngine;
using UnityEngine.UI;

public class QuestUserStatusMng : MonoBehaviour
{

	public Text				m_oil;
	public Slider			m_expGauge;
	public QuestData		m_questData;
	public Sprite[]			m_lvnoSprite;
	public Image[]			m_lvNoImg;
	private bool			isInit;

	void Start ()
	{
		if( isInit == false)
		{
			m_lvNoImg[0].enabled = false;
			m_lvNoImg[1].enabled = false;
			m_lvNoImg[2].enabled = false;
			m_oil.text = "0 / 0";
			isInit = true;
			m_expGauge.maxValue = 0;
			m_expGauge.value = 0;
		}
	}
	
	void Update ()
	{

	}

	public void SetUserStatus()
	{
		GlobalData.UserData		userData = GlobalData.GetUserData();

		// Lvの更新
		m_lvNoImg[0].enabled = (GlobalData.GetUserLv(userData.exp) / 100) != 0;
		m_lvNoImg[1].enabled = (GlobalData.GetUserLv(userData.exp) / 10) != 0;
		m_lvNoImg[2].enabled = (GlobalData.GetUserLv(userData.exp) != 0);
		if(m_lvNoImg[0].enabled == true)
		{
			m_lvNoImg[0].sprite = m_lvnoSprite[GlobalData.GetUserLv(userData.exp) / 100];
		}
		if(m_lvNoImg[1].enabled == true)
		{
			m_lvNoImg[1].sprite = m_lvnoSprite[(GlobalData.GetUserLv(userData.exp) %100)/ 10];
		}
		if(m_lvNoImg[2].enabled == true)
		{
			m_lvNoImg[2].sprite = m_lvnoSprite[GlobalData.GetUserLv(userData.exp) % 10];
		}
		
		m_oil.text = userData.oil.ToString() + " / " + GlobalData.GetUserOilMax(userData.exp).ToString();

		SetExp();
		isInit = true;
	}

	private void SetExp()
	{
		uint		nextLimit = 0;
		uint		upperLimit = 0;
		GlobalData.UserData		data = GlobalData.GetUserData();
		GlobalData.UserGrowData[]	growData = GlobalData.GetUserGrowData();

		for (int i = 0; i < growData.Length; i++) {
			if (growData[i].exp > data.exp) {
				upperLimit = (i > 0) ? growData[i-1].exp : 0;
				nextLimit = growData[i].exp;
				break;
			}
		}
		if (nextLimit > 0) {
			m_expGauge.minValue = upperLimit;
			m_expGauge.maxValue = nextLimit;
			m_expGauge.value = data.exp;
		}
		else if (data.exp >= growData[growData.Length-1].exp) {
			m_expGauge.minValue = 0;
			m_expGauge.maxValue = 1;
			m_expGauge.value = 1;
		}
	}
}
