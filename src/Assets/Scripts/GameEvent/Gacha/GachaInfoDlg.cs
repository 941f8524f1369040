using UnityEngine;

/// <summary>
/// ガチャ情報ダイアログ
/// </summary>
public class GachaInfoDlg : MonoBehaviour {

	/// <summary>
	/// Empty Unity callbacks; this component has no logic of its own.
	/// </summary>
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
