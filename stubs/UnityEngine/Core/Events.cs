// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_calls = new List<Delegate>();
		internal void Add(Delegate d) => m_calls.Add(d);
		public void RemoveAllListeners() => m_calls.Clear();
		internal Delegate[] Calls => m_calls.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void Invoke() { foreach (UnityAction c in Calls) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls) c(arg0); }
	}
}
