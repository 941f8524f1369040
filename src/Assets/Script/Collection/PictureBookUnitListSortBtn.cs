/*
 * Toggle button for one sort state in the sort/filter dialog. A click flips m_isSelected, swaps
 * the sprite and passes the new value to SetSort. SetSelected updates only the flag and the
 * sprite, without telling the dialog.
 */
using UnityEngine;

public class PictureBookUnitListSortBtn : MonoBehaviour {

	public CollectionUnitListSortFirterDlg m_dlg = null;
	public CollectionUnitListSortFirterDlg.SORT_STATE m_state;
	public Sprite m_normalSprite = null;
	public Sprite m_selectSprite = null;
	public bool m_isSelected = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetSelected(bool selected)
	{
		m_isSelected = selected;
		if(m_isSelected)
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_selectSprite;
		}
		else
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_normalSprite;
		}
	}

	public void OnClick()
	{
		m_isSelected = !m_isSelected;
		if(m_isSelected)
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_selectSprite;
		}
		else
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_normalSprite;
		}

		// The dialog is told only after the flag and sprite have changed, so it receives the new
		// selection value.
		m_dlg.SetSort(m_state, m_isSelected);
	}
}
