// Stand-in for SimpleJSON's JSONBool: JSON true / false.
using System.Text;

namespace SimpleJSON
{
	public class JSONBool : JSONNode
	{
		readonly bool m_Data;

		public JSONBool(bool data) { m_Data = data; }

		public override string Value { get { return m_Data ? "true" : "false"; } }
		public override bool AsBool { get { return m_Data; } }

		internal override void WriteTo(StringBuilder sb) { sb.Append(Value); }
	}
}
