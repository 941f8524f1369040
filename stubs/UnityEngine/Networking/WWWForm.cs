// Stand-in for UnityEngine.WWWForm: form fields posted with WWW, sent URL-encoded (application/x-www-form-urlencoded) in UTF-8.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// A null value is kept as an empty string in this stub, whereas Unity's WWWForm throws.
		/// </summary>
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		// name=value pairs joined by '&'
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in m_fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
