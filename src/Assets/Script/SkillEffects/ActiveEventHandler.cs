namespace Battle.Script.SkillEffects
{
	/// <summary>
	/// アクティブ効果のイベントを受け取る (OpenEffects.OnActiveEvent)
	/// </summary>
	public delegate void ActiveEventHandler(ActiveEventArgs e);
}
