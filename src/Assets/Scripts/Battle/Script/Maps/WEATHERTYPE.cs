namespace Battle.Script.Maps
{
	/// <summary>
	/// 天候
	/// </summary>
	public enum WEATHERTYPE
	{
		/// <summary>
		/// The only value. As the first member it is also the default of 0.
		/// </summary>
		SEITEN,	// 晴天
	}
}
