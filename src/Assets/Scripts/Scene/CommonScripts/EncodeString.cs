/// <summary>
/// Shift-JISのバイト列（NUL埋めのバッファ）を文字列にします
/// 変換は ShiftJisEncode に任せ、最初のNULまでを返します
/// </summary>
public static class EncodeString
{
	/// <summary>
	/// Created on the first call and reused afterwards.
	/// </summary>
	private static ShiftJisEncode s_encode = null;

	public static string Encode(byte[] bytes)
	{
		if (s_encode == null)
		{
			s_encode = new ShiftJisEncode();
		}

		// The text ends at the first zero byte; with none, the whole array is converted.
		int length = System.Array.IndexOf(bytes, (byte)0);
		if (length < 0)
		{
			length = bytes.Length;
		}
		byte[] sjis = new byte[length];
		System.Array.Copy(bytes, sjis, length);

		return s_encode.ToUnicode(sjis);
	}
}
