// Stand-in for SimpleJSON's JSONNull: JSON null, and what a missing key or index reads as.
// Its Value is "", its As* readers give 0/false, and it is `== null`.
using System.Text;

namespace SimpleJSON
{
	public class JSONNull : JSONNode
	{
		public override string Value { get { return ""; } }

		internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
	}
}
