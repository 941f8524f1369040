/*
 * Shows the speaker's name in the attached Text component; it is blank at start and whenever
 * SetName receives null.
 */
using UnityEngine;
using UnityEngine.UI;

//---------------------------
// 名前文切り替えクラス
//---------------------------
public class ADVSwitchName : MonoBehaviour {

	//---------------------------
	// 初期化/解放
	//---------------------------

	void Start () {
		GetComponent<Text>().text = string.Empty;
	}

	//---------------------------
	// 更新
	//---------------------------
	void Update () {
	}

	//---------------------------
	// 名前の設定
	//---------------------------
	public void SetName( string pTalker ) {
		if (pTalker != null){
			GetComponent<Text>().text = pTalker;
		}else{
			GetComponent<Text>().text = string.Empty;
		}
	}
}
