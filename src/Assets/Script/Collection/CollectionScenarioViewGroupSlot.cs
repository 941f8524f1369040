/*
 * Button for one scenario view group. SetData stores the manager and the group and shows the group
 * name. OnClick hands the stored group to the manager's SelectScenarioViewGroup, so SetData must
 * run before any click.
 */
using UnityEngine;

public class CollectionScenarioViewGroupSlot : MonoBehaviour
{

	public UnityEngine.UI.Text m_groupName;

	public CollectionData.ScenarioViewDataGroup m_dataGroup;
	private CollectionScenarioViewMng m_ScenarioViewMng;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionScenarioViewMng mng, CollectionData.ScenarioViewDataGroup data)
	{
		m_ScenarioViewMng = mng;
		m_dataGroup = data;
		m_groupName.text = m_dataGroup.name;
	}

	public void OnClick()
	{
		m_ScenarioViewMng.SelectScenarioViewGroup(m_dataGroup);
	}
}
