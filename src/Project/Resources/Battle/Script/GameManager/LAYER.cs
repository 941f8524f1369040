namespace Battle.Script.GameManager
{
	/// <summary>
	/// レイヤーマスクの値 (Utility.Layermask_to_Layer でレイヤー番号にする)
	/// </summary>
	public enum LAYER
	{
		UNIT = 1 << 9,	// ユニット (タップ判定の Raycast も 1 << 9)
	}
}
