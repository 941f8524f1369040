/*
 * Drives the event scene as a state machine over four panels: select, main, ranking and reward
 * list. Only one panel is shown at a time. Active enters Init, which hides every panel, and
 * LoadWait then polls EventData until it reports finished, fills the ranking and reward panels and
 * opens the select panel. Update runs whatever GetUpdater returns each frame, and each SetState
 * call pairs the method to run with a STATE number. OpenEventMain, OpenEventRank and
 * OpenEventReward switch panels through a LOAD_* state, and ClickReturnBtn uses the current state
 * to decide where to step back to.
 */
using UnityEngine;
using Battle;
using Battle.Script;

// main class sample
public class EventMain : BaseMain
{
	#region Enum
	public enum STATE
	{
		NONE,
		INIT,
		LOAD_WAIT,
		LOAD_EVENT_SELECT_WAIT,
		EVENT_SELECT_WAIT,
		LOAD_EVENT_MAIN_WAIT,
		EVENT_MAIN_WAIT,
		LOAD_EVENT_RANKING_WAIT,
		EVENT_RANKING_WAIT,
		LOAD_EVENT_REWARD_LIST_WAIT,
		EVENT_REWARD_LIST_WAIT,
	}
	#endregion

	public EventData m_eventData;

    [SerializeField]
    private GameObject m_eventSelectUI;
    [SerializeField]
	private GameObject m_eventMainUI;
	[SerializeField]
	private GameObject m_eventRankingUI;
	[SerializeField]
	private GameObject m_eventRewardUI;

	/// <summary>
	/// A byte outside the enum's range comes back as its number, because that is how Enum.ToString
	/// handles undefined values.
	/// </summary>
	protected override string GetStateName(byte state)
	{
		return ((STATE)state).ToString();
	}

	void Start()
	{
		AudioMain.PlayBGM(AudioMain.BGM.EVENT, true);
	}

	void Update()
	{
		// updater
		if (GetUpdater != null)
		{
			GetUpdater();
		}
	}

	/// <summary>
	/// 処理開始
	/// </summary>
	public override void Active()
	{
		// The first step, entered from outside the scene through the base class.
		SetState(Init, (int)STATE.INIT);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// The ranking and reward managers are initialised here, before any data has arrived. Their
		// SetData call comes later, in LoadWait.
		m_eventRankingUI.GetComponent<EventRankingMng>().Init();
		m_eventRewardUI.GetComponent<EventRewardListMng>().Init();
        m_eventSelectUI.SetActive(false);
		m_eventMainUI.SetActive(false);
		m_eventRankingUI.SetActive(false);
		m_eventRewardUI.SetActive(false);

		SetState(LoadWait, (int)STATE.LOAD_WAIT);
	}

    /// <summary>
    /// データロード完了待ち
    /// </summary>
    private void LoadWait()
    {
		// m_eventData is a public field. While it is unassigned, this state keeps returning every
		// frame and never advances.
		if (m_eventData == null)
		{
			return;
		}
		if (m_eventData.IsFinish())
		{
			// Ranking and reward panels get their data now, while they are hidden, so they are
			// ready when OpenEventRank or OpenEventReward shows them.
			m_eventRankingUI.GetComponent<EventRankingMng>().SetData();
			m_eventRewardUI.GetComponent<EventRewardListMng>().SetData();
			m_eventMainUI.SetActive(false);
			m_eventRankingUI.SetActive(false);
			m_eventRewardUI.SetActive(false);
			m_eventSelectUI.SetActive(true);
			m_eventSelectUI.GetComponent<EventSelectMng>().OpenUI();
			SetState(LoadEventSelectWait, (int)STATE.LOAD_EVENT_SELECT_WAIT);
		}
    }

	/// <summary>
	/// EventSelectデータロード待ち
	/// </summary>
	private void LoadEventSelectWait()
    {
		// Every LOAD_* state hops to its matching *_WAIT state on its next run. The *_WAIT methods
		// are empty, so the only way forward is a button handler calling Open* or ClickReturnBtn.
		SetState(EventSelectWait, (int)STATE.EVENT_SELECT_WAIT);
	}

	/// <summary>
	/// EventSelectデータ完了待ち
	/// </summary>
	private void EventSelectWait()
    {
		
	}

	/// <summary>
	/// EventMainデータロード待ち
	/// </summary>
	private void LoadEventMainWait()
	{
		SetState(EventMainWait, (int)STATE.EVENT_MAIN_WAIT);
	}

	/// <summary>
	/// EventMainデータ完了待ち
	/// </summary>
	private void EventMainWait()
	{
	
	}

	/// <summary>
	/// EventRankingデータロード待ち
	/// </summary>
	private void LoadEventRankingWait()
	{
		SetState(EventRankingWait, (int)STATE.EVENT_RANKING_WAIT);

	}

	/// <summary>
	/// EventRankingデータ完了待ち
	/// </summary>
	private void EventRankingWait()
	{

	}

	/// <summary>
	/// EventRewardデータロード待ち
	/// </summary>
	private void LoadEventRewardWait()
	{
		SetState(EventRewardWait, (int)STATE.EVENT_REWARD_LIST_WAIT);
	}

	/// <summary>
	/// EventRewardデータ完了待ち
	/// </summary>
	private void EventRewardWait()
	{

    }

    /// <summary>
    /// The panel's OpenUI is called after SetActive(true), so the main panel is refreshed from
    /// m_eventData each time it opens.
    /// </summary>
    public void OpenEventMain()
	{
		m_eventSelectUI.SetActive(false);
		m_eventMainUI.SetActive(true);
		m_eventRankingUI.SetActive(false);
		m_eventRewardUI.SetActive(false);
		m_eventMainUI.GetComponent<EventMainMng>().OpenUI();
		SetState(LoadEventMainWait, (int)STATE.LOAD_EVENT_MAIN_WAIT);
	}

	public void OpenEventRank()
	{
		m_eventSelectUI.SetActive(false);
		m_eventMainUI.SetActive(false);
		m_eventRankingUI.SetActive(true);
		m_eventRewardUI.SetActive(false);
		m_eventRankingUI.GetComponent<EventRankingMng>().OpenUI();
		SetState(LoadEventRankingWait, (int)STATE.LOAD_EVENT_RANKING_WAIT);
	}

	public void OpenEventReward()
	{
		m_eventSelectUI.SetActive(false);
		m_eventMainUI.SetActive(false);
		m_eventRankingUI.SetActive(false);
		m_eventRewardUI.SetActive(true);
		m_eventRewardUI.GetComponent<EventRewardListMng>().OpenUI();
		SetState(LoadEventRewardWait, (int)STATE.LOAD_EVENT_REWARD_LIST_WAIT);
	}

	public void ClickReturnBtn()
    {
		// States not listed, such as the LOAD_* states, ignore the click.
		switch((STATE)GetState())
        {
			case STATE.EVENT_SELECT_WAIT:
				// Leaving for the home scene is skipped while a server request is running or the
				// scene manager does not exist yet. The BGM fade is checked before the scene
				// switch starts.
				if (ServerData.ServerAccess) return;
				if (!SceneManager.IsCreateInstance()) return;
				AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);
				SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
				break;
			case STATE.EVENT_MAIN_WAIT:
				m_eventMainUI.SetActive(false);
				m_eventRankingUI.SetActive(false);
				m_eventRewardUI.SetActive(false);
				m_eventSelectUI.SetActive(true);
				// Returning to select only toggles the panels; EventSelectMng.OpenUI is not called
				// again.
				SetState(EventSelectWait, (int)STATE.EVENT_SELECT_WAIT);
				break;
			case STATE.EVENT_RANKING_WAIT:
			case STATE.EVENT_REWARD_LIST_WAIT:
				// Both ranking and reward lists go back to the main panel without calling
				// EventMainMng.OpenUI again, so its texts keep the values set when it was last
				// opened.
				m_eventMainUI.SetActive(true);
				m_eventRankingUI.SetActive(false);
				m_eventRewardUI.SetActive(false);
				m_eventSelectUI.SetActive(false);
				SetState(EventMainWait, (int)STATE.EVENT_MAIN_WAIT);
				break;
        }
    }
}
