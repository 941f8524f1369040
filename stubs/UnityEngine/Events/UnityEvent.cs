// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners, called in the order they were added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// The listeners are added at run time and are not serialized: a copy made by Instantiate starts without them, as in Unity.
	[Serializable]
	public abstract class UnityEventBase
	{
		// the same event without listeners
		internal abstract UnityEventBase CloneEmpty();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }

		public void Invoke()
		{
			// a listener may add or remove listeners while being called
			foreach (UnityAction call in m_Calls.ToArray())
			{
				call();
			}
		}

		internal override UnityEventBase CloneEmpty() { return (UnityEventBase)Activator.CreateInstance(GetType()); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_Calls.ToArray())
			{
				call(arg0);
			}
		}

		internal override UnityEventBase CloneEmpty() { return (UnityEventBase)Activator.CreateInstance(GetType()); }
	}
}
