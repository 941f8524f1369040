namespace Battle.Script.Anims
{
	/// <summary>
	/// バトルの Spine 演出 (値は SpineAnimData.TYPE_SPINE_NAMES の添字)
	/// </summary>
	public enum SPINE_TYPE
	{
		DEFEAT,	// Defeat
		COMBAT,	// Startcutin_title
		VICTORY,	// Victory
		SPECIAL_SKILL,	// attack_cutin
		SKILL,	// skill_cutin
		BOSS,	// boss
		COMBAT_CHARA,	// Combat_cutin
		DMG_CUT,	// DmgCut
	}
}
