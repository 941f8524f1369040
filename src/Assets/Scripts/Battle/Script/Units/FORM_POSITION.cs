namespace Battle.Script.Units
{
	/// <summary>
	/// 陣形の位置
	/// </summary>
	public enum FORM_POSITION
	{
		NONE = 0,	// 戦場にいない
		FORWARD = 1,	// 前衛
		REARGUARD = 2,	// 後衛
		ALL = 3,	// 前衛と後衛
	}
}
