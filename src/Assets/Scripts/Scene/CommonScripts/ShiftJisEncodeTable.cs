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

	private ushort[] m_table;
}
