namespace Battle.Script.GameManager
{
	/// <summary>
	/// バトルの速度 (TimeManager.SetTimeSpeed)
	/// </summary>
	public enum TIME_SPEED
	{
		SPEED1,	// ×1.0
		SPEED2,	// ×1.4
		SPEED3,	// ×1.8
	}
}
