namespace Battle.Script.Anims
{
	/// <summary>
	/// バトルの演出 (値は StagingData.TYPE_NAMES の添字)
	/// </summary>
	public enum STAGING_TYPE
	{
		BATTLE_START,	// battle_start
		WIN,	// win
		WAVE,	// wave
		WARNING,	// warning
		MISS,	// miss
		ESCAPE,	// escape
		COUNTER,	// counter
		SKILL_CUTIN,	// skill_cutin
		ENEMY_SKILL_CUTIN,	// enemy_skill_cutin
		CUTIN,	// cutin
		LOSE,	// lose
		DMG_CUTIN,	// DmgCutIn
		DMG_CUTIN2,	// DmgCutIn2
	}
}
