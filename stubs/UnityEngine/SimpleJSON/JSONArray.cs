// Stand-in for SimpleJSON's JSONArray: a JSON array.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return (index >= 0 && index < m_List.Count) ? m_List[index] : new JSONNull(); }
		}
		public override int Count { get { return m_List.Count; } }
		public override string Value { get { return ""; } }

		// the key is not kept: an array only appends
		public override void Add(string key, JSONNode item)
		{
			m_List.Add(item == null ? new JSONNull() : item);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				m_List[i].WriteTo(sb);
			}
			sb.Append(']');
		}
	}
}
