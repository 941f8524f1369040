/*
 * Decodes Shift-JIS bytes by mapping each one- or two-byte code through a table built once per
 * instance, then rebuilding the UTF-16 units as little-endian bytes for code page 1200.
 */
using System.Collections.Generic;
using System.Text;

public class ShiftJisEncode
{
	public ShiftJisEncode()
	{
		m_encodeTable = null;
		m_encodeTable = new ShiftJisEncodeTable();
	}

	public string ToUnicode(byte[] sjis_bytes)
	{
		var lcSjisBytes = new List<byte>();

		for (int i = 0; i < sjis_bytes.Length; ++i)
		{
			ushort szCode;
			// Bytes in these two ranges are read as lead bytes and joined with the next byte, e.g.
			// 0x82, 0xA0 gives 0x82A0; a lead byte at the very end keeps just lead << 8.
			if ((sjis_bytes[i] >= 0x81 && sjis_bytes[i] <= 0x9F)
				|| (sjis_bytes[i] >= 0xE0 && sjis_bytes[i] <= 0xEA))
			{
				szCode = (ushort)(sjis_bytes[i] << 8);
				if (sjis_bytes.Length > i + 1)
				{
					szCode += sjis_bytes[++i];
				}
			}
			else
			{
				szCode = (ushort)sjis_bytes[i];
			}

			ushort ucs2Code = GetCode(szCode);

			byte hi = (byte)(ucs2Code >> 8);
			byte lo = (byte)(ucs2Code & 0xFF);

			// Low byte first, because code page 1200 is UTF-16 little-endian.
			lcSjisBytes.Add(lo);
			lcSjisBytes.Add(hi);
		}

		return Encoding.GetEncoding(1200).GetString(lcSjisBytes.ToArray());
	}
	public ushort GetCode(ushort sjis_code)
	{
		return m_encodeTable.Table[sjis_code];
	}
	ShiftJisEncodeTable m_encodeTable;
}
