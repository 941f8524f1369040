using UnityEngine;

/// <summary>
/// 乱数
/// </summary>
public static class RandManager
{
	/// <summary>
	/// 0 ～ max-1 の乱数(maxが1以下なら0)
	/// </summary>
	public static int RandVal(int max)
	{
		return (max <= 1) ? 0 : Random.Range(0, max);
	}

	/// <summary>
	/// min ～ max の乱数(maxを含む)
	/// </summary>
	public static int RandVal(int min, int max)
	{
		return (max <= min) ? min : Random.Range(min, max + 1);
	}

	/// <summary>
	/// スクリプト(ADV)用の乱数コールバック、0 ～ max-1
	/// </summary>
	public static int RandInt(int max)
	{
		return RandVal(max);
	}
}
