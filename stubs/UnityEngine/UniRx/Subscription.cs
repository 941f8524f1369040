// Part of the UniRx stand-in: what Subscribe returns; disposing it runs its undo action once.
using System;

namespace UniRx
{
	internal sealed class Subscription : IDisposable
	{
		Action m_Undo;

		public Subscription(Action undo) { m_Undo = undo; }

		public bool IsDisposed { get { return m_Undo == null; } }

		public void Dispose()
		{
			Action undo = m_Undo;
			m_Undo = null;
			if (undo != null) undo();
		}
	}
}
