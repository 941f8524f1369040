// Stand-in for SimpleJSON's JSONNode (the project's copy with AsByte/AsShort/AsUShort/AsUInt/AsULong):
// the base of every JSON value. A key or index that is not there reads as a JSONNull, whose Value is "",
// whose As* readers give 0/false, and which is `== null`.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// The As* readers parse Value in the invariant culture, smaller integer types cast from
	/// AsLong, and ToString writes through each subclass's WriteTo.
	/// </summary>
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key] { get { return new JSONNull(); } }
		public virtual JSONNode this[int index] { get { return new JSONNull(); } }
		public virtual int Count { get { return 0; } }
		public abstract string Value { get; }

		/// <summary>
		/// Here adding to a leaf throws; SimpleJSON's base Add does nothing.
		/// </summary>
		public virtual void Add(string key, JSONNode item) { throw new InvalidOperationException("JSON " + GetType().Name + " holds no children"); }
		public void Add(JSONNode item) { Add(null, item); }

		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONObject AsObject { get { return this as JSONObject; } }

		public virtual bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b)) return b;
				double d;
				// Here a number is true unless zero; SimpleJSON's AsBool has no such check, so "0"
				// reads as true there.
				if (TryNumber(out d)) return d != 0;
				return !string.IsNullOrEmpty(Value);
			}
		}
		public double AsDouble { get { double d; return TryNumber(out d) ? d : 0; } }
		public float AsFloat { get { return (float)AsDouble; } }
		public long AsLong { get { long v; return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)AsDouble; } }
		public ulong AsULong { get { ulong v; return ulong.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (ulong)AsDouble; } }
		public int AsInt { get { return (int)AsLong; } }
		public uint AsUInt { get { return (uint)AsLong; } }
		public short AsShort { get { return (short)AsLong; } }
		public ushort AsUShort { get { return (ushort)AsLong; } }
		public byte AsByte { get { return (byte)AsLong; } }

		bool TryNumber(out double d)
		{
			return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		internal abstract void WriteTo(StringBuilder sb);

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// a null-ish node (C# null, JSON null or a missing key) is `== null`; a leaf equals a string of its Value
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aNull = ReferenceEquals(a, null) || a is JSONNull;
			bool bNull = b == null || b is JSONNull;
			if (aNull || bNull) return aNull && bNull;
			return a.Equals(b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj)
		{
			string s = obj as string;
			if (s != null && !(this is JSONObject) && !(this is JSONArray)) return Value == s;
			return ReferenceEquals(this, obj);
		}
		public override int GetHashCode() { return base.GetHashCode(); }

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
	}
}
