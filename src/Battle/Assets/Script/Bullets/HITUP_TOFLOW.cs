namespace Battle.Script.Bullets
{
	/// <summary>
	/// 弾の状態
	/// </summary>
	public enum HITUP_TOFLOW
	{
		NONE,	// 待機
		MOVE,	// 飛行中
		HIT,	// 着弾
	}
}
