/*
 * Button for one reminiscence scenario. It is interactable only when is_open is 1. Clicking it
 * marks the scenario as read and starts the manager's ReadScenario coroutine with this scenario's
 * reminiscence_id.
 */
using UnityEngine;

public class CollectionReminiscenceScenarioSlot : MonoBehaviour
{

	public CollectionData.ReminiscenceData m_reminiscenceData = default;
	private CollectionReminiscenceMng m_reminiscenceMng;
	
	public UnityEngine.UI.Text m_scenarioName;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionReminiscenceMng mng,CollectionData.ReminiscenceData data)
	{
		m_reminiscenceMng = mng;
		m_reminiscenceData = data;
		m_scenarioName.text = m_reminiscenceData.name;

		// Interactable only for is_open 1; other values such as 0 leave the button disabled.
		GetComponent<UnityEngine.UI.Button>().interactable = (m_reminiscenceData.is_open == 1);
	}

	public void OnClick()
	{
		//思い出開放かどうか
		if (m_reminiscenceData.is_open == 0)
			return;
		
		m_reminiscenceData.is_read = 1;

		StartCoroutine(m_reminiscenceMng.ReadScenario(m_reminiscenceData.reminiscence_id));
	}
}
