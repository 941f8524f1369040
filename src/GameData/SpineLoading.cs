using UnityEngine;

/// <summary>
/// シーン切り替え時のSpineのロード画面
/// </summary>
public class SpineLoading : MonoBehaviour
{
	// 出撃(クエスト開始)のロード中
	public static bool Is_InLoading = false;

	/// <summary>
	/// 表示の切り替え、消えたら出撃のロードも終わり
	/// </summary>
	public void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
		if (!isActive) {
			Is_InLoading = false;
		}
	}
}
