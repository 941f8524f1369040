/// <summary>
/// シーンデータの先読み1件分(SceneDataBase が完了を待つ)
/// </summary>
public abstract class PreLoadBase
{
	// 読み込みが終わったか
	public abstract bool Is_Loaded();
}
