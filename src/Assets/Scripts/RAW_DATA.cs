/// <summary>
/// サーバーから受け取る生データの値の定義
/// </summary>
public static class RAW_DATA
{
	/// <summary>
	/// プレゼント(PresentData.received)の受け取り状態
	/// </summary>
	public enum ENVELOPE_RECEIVE_STATE
	{
		NO = 0,				// 未受け取り
		IMPOSSIBLE = 1,		// 受け取り済み(もう受け取れない)
	}
}
