using UnityEngine;

/// <summary>
/// シーン切り替え中にボタンを押せなくする(全画面の入力ブロック)
/// </summary>
public class ButtonControlOnOff : MonoBehaviour
{
	// 画面全体を覆って入力を受け止めるオブジェクト
	public GameObject m_blockObj;

	/// <summary>
	/// ボタン操作の可否
	/// </summary>
	public void SetButtonControlOnOff(bool isOn)
	{
		m_blockObj.SetActive(!isOn);
	}
}
