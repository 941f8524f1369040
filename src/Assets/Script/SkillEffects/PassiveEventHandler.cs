namespace Battle.Script.SkillEffects
{
	/// <summary>
	/// パッシブ効果のイベントを受け取る (OpenEffects.OnPassiveEvent)
	/// </summary>
	public delegate void PassiveEventHandler(PassiveEventArgs e);
}
