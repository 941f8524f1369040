namespace Battle.Script.Cameras
{
	/// <summary>
	/// カメラワーク (値は BattleCamera.m_AnimNames の添字)
	/// </summary>
	public enum CAMERA_ANIM
	{
		NONE,	// None
		DMG_LENGTH,	// Damage_Length
		DMG_SIDE,	// Damage_Side
		MOVEATK,	// MoveAtk
	}
}
