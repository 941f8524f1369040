/// <summary>
/// Builds a 65536-entry map from a Shift-JIS code value to one UTF-16 unit by decoding with code
/// page 932: values below 0x100 as one byte, others as high then low byte, keeping the first
/// decoded char.
/// </summary>
public class ShiftJisEncodeTable
{
	// ===========================================================================
	// プロパティ

	public ushort[] Table
	{
		get
		{
			return m_table;
		}
	}

	// ===========================================================================

	/// <summary>Shift-JISの文字コード(1バイトまたは2バイト)からUnicodeへの表を作る</summary>
	public ShiftJisEncodeTable()
	{
		System.Text.Encoding sjis = System.Text.Encoding.GetEncoding(932);
		m_table = new ushort[0x10000];
		for (int code = 0; code < m_table.Length; code++)
		{
			byte[] bytes = (code < 0x100) ? new byte[] { (byte)code } : new byte[] { (byte)(code >> 8), (byte)code };
			m_table[code] = sjis.GetString(bytes)[0];
		}
	}

	private ushort[] m_table;
}
