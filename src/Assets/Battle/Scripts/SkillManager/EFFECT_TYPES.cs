namespace Battle.Script.Skills
{
	/// <summary>
	/// アクティブスキルの効果種別 (サーバーのスキルデータの値のまま使う)
	/// </summary>
	public enum EFFECT_TYPES
	{
	}
}
