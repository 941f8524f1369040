/*
 * Country and type buttons for the scenario viewer. Each button writes its choice into the static
 * CollectionData.SCENARIO_COUNTRY or SCENARIO_TYPE and then has the manager rebuild the list
 * through SetData.
 */
using UnityEngine;

public class CollectionScenarioViewTypeBtn : MonoBehaviour
{

	public CollectionData.SCENARIOVIEW_TYPE m_ScenarioViewType;
	public CollectionData.COLLECTION_COUNTRY m_ScenarioViewCountry;

	public CollectionScenarioViewMng m_ScenarioViewMng;

	// Use this for initialization
	void Start ()
	{
	
	}

	void OnEnable()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnClickCountry()
	{
		CollectionData.SCENARIO_COUNTRY = (uint)m_ScenarioViewCountry;
		// Choosing a country resets the type to 0, so the new country's list starts from type 0.
		CollectionData.SCENARIO_TYPE = 0;
		OnClick();
	}

	public void OnClickType()
	{
		CollectionData.SCENARIO_TYPE = (uint)m_ScenarioViewType;
		OnClick();
	}

	public void OnClick()
	{
		//マップシナリオのリストを表示
		m_ScenarioViewMng.SetData();
	}
}
