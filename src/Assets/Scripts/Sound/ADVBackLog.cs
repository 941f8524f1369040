/*
 * Shows past script lines in a fixed set of log window slots that scroll over the script history,
 * and replays a line's voice on request. LogOpen hides the main window, sizes the scroll steps
 * from the history count and fills the slots; Update refills them whenever the scroll step
 * changes. m_currentIndex is the offset that SetLog and PlayVoice both use to map a slot to a
 * history entry. SetADVScriptObject must supply the audio manager before PlayVoice is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADVBackLog : MonoBehaviour
{
	[SerializeField]
	public ADVScrollState m_scrollState;

	[SerializeField]
	public ADVMain m_main;

	[SerializeField]
	public string m_scrollHandleName;

	[SerializeField]
	public GameObject[] m_logWindows;

	[SerializeField]
	public Button m_closeBtn;

	private const int MAX_LOG_NUM = 200;

	private script.MES_HISTORY m_histSub;

	private ADVAudioManager m_advSound;

	private string m_shareString;

	private int m_currentIndex;

	private void Start()
	{
		m_shareString = string.Empty;
		// Starts hidden with the main window shown, so the backlog only appears through LogOpen.
		LogClose();
		m_currentIndex = 0;
	}

	private void Update()
	{
		// Refills only when the scroll step actually changes; negative steps are ignored.
		if (m_currentIndex != m_scrollState.currentStep && m_scrollState.currentStep >= 0)
		{
			m_currentIndex = m_scrollState.currentStep;
			// One step or fewer means the whole history fits, so only as many slots as there are
			// entries are shown.
			if (1 >= m_scrollState.GetNumberOfSteps())
			{
				SetLog(ScriptManager.GetScriptHistorySize());
			}
			else
			{
				SetLog(m_logWindows.Length);
			}
		}
	}

	public void SetScrollInteractable(GameObject me, bool val)
	{
		// Walks the whole hierarchy recursively, toggling every Button and the Image on the object
		// named m_scrollHandleName.
		for (int i = 0; i < me.transform.childCount; i++)
		{
			SetScrollInteractable(me.transform.GetChild(i).gameObject, val);
		}
		if (me.GetComponent<Button>() != null)
		{
			me.GetComponent<Button>().interactable = val;
		}
		if (me.name == m_scrollHandleName && me.GetComponent<Image>() != null)
		{
			me.GetComponent<Image>().enabled = val;
		}
	}

	public void LogClose()
	{
		m_main.SetWindowVisible(true);
		base.gameObject.SetActive(false);
	}

	public void LogOpen()
	{
		m_main.SetWindowVisible(false);
		base.gameObject.SetActive(true);
		m_scrollState.sliderValue = 1f;
		m_scrollState.scrollValue = 1f;
		// Clamps the offset at zero: with 30 entries and 5 slots it is 25, with 3 entries it is 0.
		m_currentIndex = ((ScriptManager.GetScriptHistorySize() - m_logWindows.Length >= 0) ? (ScriptManager.GetScriptHistorySize() - m_logWindows.Length) : 0);
		m_scrollState.SetNumberOfSteps(ScriptManager.GetScriptHistorySize(), m_logWindows.Length);
		if (1 >= m_scrollState.GetNumberOfSteps())
		{
			SetScrollInteractable(m_scrollState.gameObject, false);
			SetLog(ScriptManager.GetScriptHistorySize());
		}
		else
		{
			SetScrollInteractable(m_scrollState.gameObject, true);
			SetLog(m_logWindows.Length);
		}
		m_closeBtn.interactable = true;
	}

	private void SetLog(int enableNum)
	{
		for (int i = 0; i < m_logWindows.Length; i++)
		{
			m_logWindows[i].SetActive(i < enableNum);
			if (i < enableNum)
			{
				// Slot i shows entry size - (offset + i) - 1. For example, with size 30 and offset
				// 0, slot 0 shows entry 29.
				int index = ScriptManager.GetScriptHistorySize() - (m_currentIndex + i) - 1;
				m_histSub = ScriptManager.GetScriptHistory(index);
				m_logWindows[i].transform.GetChild(0).GetComponent<Text>().text = m_histSub.name;
				m_logWindows[i].transform.GetChild(1).GetComponent<Text>().text = m_histSub.line;
				// The voice button is active only when the voice file's first character is not
				// '\0'.
				m_logWindows[i].transform.GetChild(2).GetComponent<Button>().interactable = m_histSub.voice.file[0] != '\0';
				m_logWindows[i].transform.GetChild(2).GetComponent<Image>().enabled = m_histSub.voice.file[0] != '\0';
			}
		}
	}

	public void PlayVoice(int slotNo)
	{
		m_advSound.m_advVoice.Stop();
		m_advSound.m_advVoiceWoman.Stop();
		// Uses the same slot-to-entry mapping as SetLog.
		int index = ScriptManager.GetScriptHistorySize() - (m_currentIndex + slotNo) - 1;
		script.SOUND_STRUCT voice = ScriptManager.GetScriptHistory(index).voice;
		if (voice.char_sw != 0)
		{
			m_advSound.m_advVoiceWoman.loop = false;
			// The stored pan is divided by 320 to get Unity's panStereo value.
			m_advSound.m_advVoiceWoman.panStereo = (float)voice.pan / 320f;
			m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE_WOMAN, voice.file.ToString(), true, 0u, false, 0f, false, true, false);
		}
		else
		{
			m_advSound.m_advVoice.loop = false;
			m_advSound.m_advVoice.panStereo = (float)voice.pan / 320f;
			m_advSound.SoundLoad(ADVAudioManager.SOUND_TYPE.ADV_VOICE, voice.file.ToString(), true, 0u, false, 0f, false, true, false);
		}
	}

	public void SetADVScriptObject(ADVAudioManager Sound)
	{
		m_advSound = Sound;
	}
}
