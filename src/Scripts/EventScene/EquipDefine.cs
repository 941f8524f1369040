/// <summary>
/// 装備(素材)の定義
/// </summary>
public static class EquipDefine
{
	// レアリティ(ItemData.rare)
	public const byte RARE_N	= 1;
	public const byte RARE_HN	= 2;
	public const byte RARE_R	= 3;
	public const byte RARE_SR	= 4;
	/// <summary>
	/// The five ranks run consecutively from 1 to 5, so 0 is none of them.
	/// </summary>
	public const byte RARE_SSR	= 5;
}
