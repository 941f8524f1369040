/*
 * Fills one received-present history row: dateActive toggles the date header, the date is written
 * as yyyy-MM-dd, and the count gets a × prefix.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePresentLogSlot : MonoBehaviour
{
	public GameObject m_dateObj;

	public Text m_receiveDateText;

	public Text m_itemNameText;
	public Text m_itemCountText;
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData( GlobalData.PresentData data, bool dateActive )
	{
		m_dateObj.SetActive( dateActive );
		m_receiveDateText.text = data.upd.ToString( "yyyy-MM-dd" );
		m_itemNameText.text = data.name;
		m_itemCountText.text = "×" + data.num.ToString();
	}
}
