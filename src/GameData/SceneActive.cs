using UnityEngine;

/// <summary>
/// バックグラウンドロードしたシーンでも非表示にしないシーンルートに付ける印
/// </summary>
public class SceneActive : MonoBehaviour
{
}
