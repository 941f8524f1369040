// Stand-in for UnityEngine.TextAsset: the bytes of a text or binary file from Resources or an asset bundle.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

		// the bytes read as UTF-8 (or as the byte-order mark says)
		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		public override string ToString() { return text; }
	}
}
