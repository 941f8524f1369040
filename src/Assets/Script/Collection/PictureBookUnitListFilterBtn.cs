/*
 * Toggle button for one filter state in the unit list sort/filter dialog. It swaps between its
 * normal and selected sprites. Only a click reports the new state to the dialog through SetFilter.
 */
using UnityEngine;

public class PictureBookUnitListFilterBtn : MonoBehaviour {

	public CollectionUnitListSortFirterDlg m_dlg = null;
	public CollectionUnitListSortFirterDlg.FILTER_STATE m_state;
	public Sprite m_normalSprite = null;
	public Sprite m_selectSprite = null;
	public bool m_isSelected = false;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnClick()
	{
		// The click flips the flag, so each click alternates between selected and not selected.
		m_isSelected = !m_isSelected;
		if(m_isSelected)
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_selectSprite;
		}
		else
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_normalSprite;
		}

		m_dlg.SetFilter(m_state, m_isSelected);
	}

	/// <summary>
	/// SetSelected changes only the flag and the sprite, without notifying the dialog.
	/// </summary>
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

	/// <summary>
	/// The button is selected if its state appears anywhere in the array, and null or empty leaves
	/// it unselected. For example, an array holding A and C selects the A and C buttons.
	/// </summary>
	public void CheckSelected(CollectionUnitListSortFirterDlg.FILTER_STATE[] filter)
	{
		m_isSelected = false;

		if(filter != null)
		{
			for(int i = 0; i<filter.Length; i++)
			{
				if(filter[i]==m_state)
				{
					m_isSelected = true;
					break;
				}
			}
		}

		if(m_isSelected)
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_selectSprite;
		}
		else
		{
			GetComponent<UnityEngine.UI.Image>().sprite = m_normalSprite;
		}
	}
}
