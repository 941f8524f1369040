/*
 * Chapter entry in the scenario viewer. SetData shows scenario_name2 as the label and keeps the
 * company id, map id and scenario name. Clicking stops the BGM and makes the main script jump to
 * the stored scenario_name.
 */
using UnityEngine;

public class CollectionScenarioChapterListSlot : MonoBehaviour 
{
	public CollectionData.ScenarioViewData m_ScenarioViewData = default;

	public ServerData.QuestStageData m_ScenarioChapterData = null;

	public ushort country_id;
	public uint stage_id;
	public string stage_name;

	public ushort company_id;
	public uint map_id;
	public string scenario_name;

	public CollectionScenarioViewMng m_ScenarioViewMng;

	public GameObject m_ScenarioStageSlotList;
	public GameObject m_ScenarioStageSlotParent;
	public GameObject m_ScenarioStageSlot;


	public UnityEngine.UI.Text m_scenarioName;

	public GameObject m_AudioMainObj;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	

	}

	public void SetData(CollectionScenarioViewMng mng,CollectionData.ScenarioData data)
	{
		m_ScenarioViewMng = mng;

		m_scenarioName.text = data.scenario_name2;

		company_id = data.company_id;
		map_id = data.map_id;
		// scenario_name, not the displayed scenario_name2, is the key OnClick later jumps to.
		scenario_name = data.scenario_name;
	}

	public void OnClick()
	{
		// The BGM is stopped before the jump, so the current track does not carry on into the
		// scenario.
		AudioMain.StopBGM();
		ScriptManager.ScriptJump(ScriptManager.SCROPT_NO.MAIN, scenario_name);
	}
}
