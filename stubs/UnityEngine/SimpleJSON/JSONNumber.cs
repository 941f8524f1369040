// Stand-in for SimpleJSON's JSONNumber: a JSON number, kept as the text it was written with so that
// 64-bit ids read back exactly.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNumber : JSONNode
	{
		readonly string m_Text;

		public JSONNumber(string text) { m_Text = text; }
		public JSONNumber(double value) { m_Text = value.ToString("R", CultureInfo.InvariantCulture); }
		public JSONNumber(long value) { m_Text = value.ToString(CultureInfo.InvariantCulture); }

		public override string Value { get { return m_Text; } }

		internal override void WriteTo(StringBuilder sb) { sb.Append(m_Text); }
	}
}
