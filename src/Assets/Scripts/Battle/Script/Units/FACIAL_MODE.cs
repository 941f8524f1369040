namespace Battle.Script.Units
{
	/// <summary>
	/// 表情 (値は Unit3DModel.m_FacialOffsets の添字)
	/// </summary>
	public enum FACIAL_MODE
	{
		NORMAL = 0,	// Normal
		SMILIING = 1,	// Smile
		CRY = 6,	// closed angry (被弾時の目を閉じた顔)
	}
}
