/*
 * Lends one reusable StringBuilder per thread: Use takes the cached builder or makes a new one,
 * and Dispose empties it and puts it back. While a builder is lent the cache is null, so a nested
 * Use gets a fresh builder, and whichever is disposed last becomes the cache.
 */
using System;
using System.Text;

namespace RodUtility
{
	/// <summary>
	/// StringBuilder の使い回し
	/// using (var sb = StringBuilderCache.Use()) { sb.Append(...); str = sb.ToString(); }
	/// </summary>
	public static class StringBuilderCache
	{
		[ThreadStatic]
		private static StringBuilder s_cache;

		/// <summary>
		/// 使用中のStringBuilder、Disposeでキャッシュに戻す
		/// </summary>
		public class Inst : IDisposable
		{
			private StringBuilder m_builder;

			public Inst(StringBuilder builder)
			{
				m_builder = builder;
			}

			public int Length
			{
				get { return m_builder.Length; }
			}

			public Inst Append(string value)
			{
				m_builder.Append(value);
				return this;
			}

			public override string ToString()
			{
				return m_builder.ToString();
			}

			public void Dispose()
			{
				// A second Dispose does nothing.
				if (m_builder != null) {
					m_builder.Length = 0;
					s_cache = m_builder;
					m_builder = null;
				}
			}
		}

		/// <summary>
		/// 空のStringBuilderを借りる
		/// </summary>
		public static Inst Use()
		{
			StringBuilder builder = s_cache ?? new StringBuilder();
			s_cache = null;
			return new Inst(builder);
		}
	}
}
