/*
 * Button for one reminiscence group. SetData stores the manager and the group and shows the group
 * name. OnClick hands the stored group to the manager's SelectReminiscenceGroup, so SetData must
 * run before any click.
 */
using UnityEngine;

public class CollectionReminiscenceGroupSlot : MonoBehaviour
{

	public UnityEngine.UI.Text m_groupName;

	public CollectionData.ReminiscenceDataGroup m_dataGroup;
	private CollectionReminiscenceMng m_reminiscenceMng;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionReminiscenceMng mng,CollectionData.ReminiscenceDataGroup data)
	{
		m_reminiscenceMng = mng;
		m_dataGroup = data;
		m_groupName.text = m_dataGroup.name;
	}

	public void OnClick()
	{
		m_reminiscenceMng.SelectReminiscenceGroup(m_dataGroup);
	}
}
