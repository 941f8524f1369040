/*
 * Fills the event main panel from EventData whenever EventMain opens it, and routes the panel's
 * buttons. The quest, gacha and shop buttons leave the scene, while the reward and ranking buttons
 * ask EventMain to switch panels.
 */
using UnityEngine;
using UnityEngine.UI;
// uGUI manager sample
public class EventMainMng : MonoBehaviour
{
	public EventMain m_eventMain;
	public EventData m_eventData;

	public Image m_eventLogo;
	public Text m_eventStart;
	public Text m_eventEnd;
	public Text m_eventRank;
	public Text m_eventPoint;
	public Text m_nextRewardPoint;

	public GameObject m_eventQuestBtn;
	public GameObject m_eventGachaBtn;
	public GameObject m_eventShopBtn;
	public GameObject m_eventRewardBtn;
	public GameObject m_eventRankBtn;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OpenUI()
	{
		m_eventStart.text = m_eventData.m_eventDataGroup.event_data.start_time;
		m_eventEnd.text = m_eventData.m_eventDataGroup.event_data.end_time;
		// A rank of 0 is shown as dashes instead of a number.
		m_eventRank.text = (m_eventData.m_eventDataGroup.event_data.rank == 0) ? "----" : m_eventData.m_eventDataGroup.event_data.rank.ToString();
		m_eventPoint.text = m_eventData.m_eventDataGroup.event_data.event_point.ToString();
		// Shows 0 when no further total reward is left to reach (see EventData.GetNextPoint).
		m_nextRewardPoint.text = m_eventData.GetNextPoint().ToString();
		// Each button shows only when its flag is exactly 1; any other value hides it.
		m_eventGachaBtn.SetActive((m_eventData.m_eventDataGroup.event_data.gacha_flg == 1));
		m_eventShopBtn.SetActive((m_eventData.m_eventDataGroup.event_data.shop_flg == 1));
		m_eventRankBtn.SetActive((m_eventData.m_eventDataGroup.event_data.rank_flg == 1));
	}

	public void ClickQuestBtn()
    {
		// Scene changes are ignored while a server request is running or the scene manager does
		// not exist yet. The BGM fade check happens before SetScene, and the same guard pattern
		// repeats for the gacha and shop buttons.
		if (ServerData.ServerAccess) return;
		if (!SceneManager.IsCreateInstance()) return;
		AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.QUEST);
		SceneManager.SetScene(SceneManager.GAME_SCENE.QUEST, SceneManager.TRANS_EFFECT.LOADING);
	}

	public void ClickGachaBtn()
	{
		if (ServerData.ServerAccess) return;
		if (!SceneManager.IsCreateInstance()) return;
		AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.GACHA);
		SceneManager.SetScene(SceneManager.GAME_SCENE.GACHA, SceneManager.TRANS_EFFECT.LOADING);
	}

	public void ClickShopBtn()
	{
		if (ServerData.ServerAccess) return;
		if (!SceneManager.IsCreateInstance()) return;
		AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SHOP);
		SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);
	}
	
	/// <summary>
	/// The panel switch and state change happen in EventMain.
	/// </summary>
	public void ClickRewardBtn()
	{
		m_eventMain.OpenEventReward();
	}

	public void ClickRankBtn()
	{
		m_eventMain.OpenEventRank();
	}
}
