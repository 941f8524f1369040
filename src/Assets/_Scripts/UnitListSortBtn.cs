/*
 * Toggle for one SORT_STATE in the sort dialog. OnClick flips the flag and sprite and tells the
 * dialog, while SetSelected changes only the flag and sprite.
 */
using UnityEngine;

public class UnitListSortBtn : MonoBehaviour {

	public UnitListSortFirterDlg m_dlg;
	public UnitListSortFirterDlg.SORT_STATE m_state;

	public Sprite m_normalSprite;
	public Sprite m_selectSprite;

	public bool m_isSelected;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetSelected (bool selected) {
		m_isSelected = selected;
		if (m_isSelected) {
			GetComponent<UnityEngine.UI.Image> ().sprite = m_selectSprite;
		}
		else {
			GetComponent<UnityEngine.UI.Image> ().sprite = m_normalSprite;
		}
	}

	public void OnClick () {
		m_isSelected = !m_isSelected;
		if (m_isSelected) {
			GetComponent<UnityEngine.UI.Image> ().sprite = m_selectSprite;
		}
		else {
			GetComponent<UnityEngine.UI.Image> ().sprite = m_normalSprite;
		}

		m_dlg.SetSort (m_state, m_isSelected);
	}
}
