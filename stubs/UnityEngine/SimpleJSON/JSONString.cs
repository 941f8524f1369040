// Stand-in for SimpleJSON's JSONString: a JSON string; the As* readers parse its text.
using System.Text;

namespace SimpleJSON
{
	public class JSONString : JSONNode
	{
		readonly string m_Data;

		public JSONString(string data) { m_Data = data ?? ""; }

		public override string Value { get { return m_Data; } }

		internal override void WriteTo(StringBuilder sb) { WriteString(sb, m_Data); }
	}
}
