// Stand-in for SimpleJSON's JSONObject: a JSON object whose members keep their order; [int] reads the n-th member.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONObject : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> m_Members = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> m in m_Members)
				{
					if (m.Key == key) return m.Value;
				}
				return new JSONNull();
			}
		}
		public override JSONNode this[int index]
		{
			get { return (index >= 0 && index < m_Members.Count) ? m_Members[index].Value : new JSONNull(); }
		}
		public override int Count { get { return m_Members.Count; } }
		public override string Value { get { return ""; } }

		// a key that is there already gets the new value; an item without a key is appended under ""
		public override void Add(string key, JSONNode item)
		{
			if (item == null) item = new JSONNull();
			if (key == null)
			{
				m_Members.Add(new KeyValuePair<string, JSONNode>("", item));
				return;
			}
			for (int i = 0; i < m_Members.Count; i++)
			{
				if (m_Members[i].Key == key)
				{
					m_Members[i] = new KeyValuePair<string, JSONNode>(key, item);
					return;
				}
			}
			m_Members.Add(new KeyValuePair<string, JSONNode>(key, item));
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Members.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, m_Members[i].Key);
				sb.Append(':');
				m_Members[i].Value.WriteTo(sb);
			}
			sb.Append('}');
		}
	}
}
