/// <summary>
/// バイト配列の簡易暗号化(アカウントファイル、リソースのテキストデータ)
/// 位置ごとに変わる鍵とのXORなので、Encode と Decode は同じ変換
/// </summary>
public static class code
{
	private static readonly byte[] KEY = { 0x4D, 0x6F, 0x65, 0x53, 0x74, 0x65, 0x65, 0x6C };	// "MoeSteel"

	/// <summary>
	/// 先頭から length バイトを暗号化する
	/// </summary>
	public static void Encode(byte[] buffer, int length)
	{
		for (int i = 0; i < length; i++) {
			buffer[i] ^= (byte)(KEY[i % KEY.Length] + i / KEY.Length);
		}
	}

	/// <summary>
	/// 先頭から length バイトを復号する
	/// </summary>
	public static void Decode(byte[] buffer, int length)
	{
		Encode(buffer, length);
	}
}
