// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime listeners.
// AddListener appends (adding twice invokes twice), Invoke calls them in order, RemoveListener removes every
// listener with the same target and method, as Unity's InvokableCallList does. No persistent (Inspector) listeners exist here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call != null)
				m_Calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			if (call == null)
				return;
			m_Calls.RemoveAll(d => d.Target == call.Target && d.Method.Equals(call.Method));
		}

		// The listeners as they are when the invocation starts; changes made by a listener apply to the next Invoke.
		protected Delegate[] GetCalls() { return m_Calls.ToArray(); }

		public void RemoveAllListeners() { m_Calls.Clear(); }

	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke()
		{
			foreach (Delegate d in GetCalls())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in GetCalls())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
