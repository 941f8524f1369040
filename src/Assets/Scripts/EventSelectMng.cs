/*
 * Drives the event select screen. OpenUI enables the event button only while the event data
 * reports a session. The daily button moves to the quest scene, and the event button hands control
 * to EventMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventSelectMng : MonoBehaviour
{
    public EventMain m_eventMain;
    public EventData m_eventData;
    public Button m_dailyQuestBtn;
    public Button m_eventBtn;
    public Button m_battleBtn;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OpenUI()
    {
        // Any nonzero is_session makes the button clickable, and 0 disables it.
        m_eventBtn.interactable = (m_eventData.m_eventDataGroup.is_session == 0) ? false : true;
    }

    public void ClickDailyBtn()
    {
        // The scene change is skipped while a server access is in progress or when no SceneManager
        // instance exists. The BGM fade check runs before the transition starts.
        if (ServerData.ServerAccess)
        {
            return;
        }
        if (!SceneManager.IsCreateInstance())
        {
            return;
        }
        AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.QUEST);
        SceneManager.SetScene(SceneManager.GAME_SCENE.QUEST, SceneManager.TRANS_EFFECT.LOADING);
    }
    public void ClickEventBtn()
    {
        m_eventMain.OpenEventMain();
    }

    public void ClickBattleBtn()
    {

    }
}
