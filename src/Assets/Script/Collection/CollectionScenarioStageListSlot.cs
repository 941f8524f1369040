/*
 * Stage entry in the scenario viewer. SetData copies map fields from a QuestMapData and labels the
 * slot with its map_id. Clicking narrows map_id to a ushort and loads with it: the coroutine
 * fetches a scenario view group from the server and keeps the entry whose ScenarioView_id matches.
 */
using UnityEngine;
using System.Collections;

public class CollectionScenarioStageListSlot : MonoBehaviour 
{
	public CollectionData.ScenarioViewDataGroup m_ScenarioViewDataGroup;
	public CollectionData.ScenarioViewData m_ScenarioViewData = default;
	public ServerData.QuestStageData m_ScenarioStageData = null;

	public ulong map_id;
	public ushort country_id;
	public uint stage_id;

	public ushort map_no;
	public string map_name;

	public CollectionScenarioViewMng m_ScenarioViewMng;

	public UnityEngine.UI.Text m_scenarioName;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	

	}

	public void SetData(CollectionScenarioViewMng mng, ServerData.QuestMapData data)
	{
		m_ScenarioViewMng = mng;

		m_scenarioName.text = "シナリオ " + data.map_id;

		country_id = data.country_id;
		stage_id = data.stage_id;
		map_id = data.map_id;
		map_no = data.map_no;
		map_name = data.map_name;
	}

	public void OnClick()
	{
		// The cast keeps only the low 16 bits, so map_id 70000 becomes 4464.
		ushort reminiscenceId = (ushort)map_id;
		StartCoroutine(LoadScenario(reminiscenceId));
	}

	public IEnumerator LoadScenario(ushort reminiscenceId)
	{
		//鎮魂歌情報取得

	{
		IEnumerator async = ServerData.ReadScenario(reminiscenceId);
		yield return async;
		// The group is replaced only when the result has the expected type; otherwise the previous
		// group stays in place.
		if( async.Current is CollectionData.ScenarioViewDataGroup ){
			m_ScenarioViewDataGroup = (CollectionData.ScenarioViewDataGroup)async.Current;
		}}

		//鎮魂歌リストデータから選択された鎮魂歌IDのデータを保存
		for (int i = 0; i < m_ScenarioViewDataGroup.ScenarioView_data.Length; i++)
		{
			if (m_ScenarioViewDataGroup.ScenarioView_data[i].ScenarioView_id == reminiscenceId)
				m_ScenarioViewData = m_ScenarioViewDataGroup.ScenarioView_data[i];
		}
	}
}
