/// <summary>
/// プロジェクトのデバッグ出力です（UnityEngine.Debug の代わりに使われます）
/// </summary>
public static class Debug
{
	/// <summary>
	/// Each method forwards straight to the matching UnityEngine.Debug call, so project code that
	/// names Debug still reaches Unity's console.
	/// </summary>
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	/// <summary>
	/// スクリプトのエラーメッセージを出力します
	/// </summary>
	public static void err_mes(string message)
	{
		// Logs at error level exactly like LogError, but accepts only a string rather than any
		// object.
		UnityEngine.Debug.LogError(message);
	}
}
