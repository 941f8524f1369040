namespace Battle.Script.Units
{
	/// <summary>
	/// 陣営 (スキルデータの target は 0:相手、1:自分)
	/// </summary>
	public enum SIDE
	{
		ENEM = 0,	// 敵 (相手)
		ALLY = 1,	// 味方 (自分)
		NONE,	// どちらでもない
	}
}
