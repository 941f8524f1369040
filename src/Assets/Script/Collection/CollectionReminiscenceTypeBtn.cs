using UnityEngine;

public class CollectionReminiscenceTypeBtn : MonoBehaviour
{

	public CollectionData.REMINISCENCE_TYPE m_reminiscenceType;

	public CollectionReminiscenceMng m_reminiscenceMng;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// The type is set in the Inspector and passed as is to the manager.
	/// </summary>
	public void OnClick()
	{
		m_reminiscenceMng.SelectReminiscenceType(m_reminiscenceType);
	}
}
