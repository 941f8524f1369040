using UnityEngine;

/// <summary>
/// Set bonus dlg.
/// </summary>
public class SetBonusDlg : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
