// Stand-in for Unity's coroutine types (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile,
// CustomYieldInstruction and AsyncOperation. EngineLoop resumes the routines each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { None, NextFrame, Seconds, EndOfFrame, Routine, Async }

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal WaitKind m_Kind;
		internal int m_WaitFrame;
		internal float m_WaitUntil;
		internal AsyncOperation m_WaitOp;
		List<Coroutine> m_Waiters;
		bool m_Running;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
		}

		// Runs the routine up to its next yield.
		internal void Resume()
		{
			if (m_Done || m_Running)
				return;
			m_Running = true;
			m_Kind = WaitKind.None;
			try
			{
				while (true)
				{
					if (m_Stack.Count == 0)
					{
						Finish();
						return;
					}
					IEnumerator top = m_Stack.Peek();
					bool more;
					try
					{
						more = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e, m_Owner);
						Stop();
						return;
					}
					if (m_Done)
						return;
					if (!more)
					{
						m_Stack.Pop();
						continue;
					}
					object y = top.Current;
					IEnumerator nested = y as IEnumerator;
					if (nested != null)
					{
						m_Stack.Push(nested);
						continue;
					}
					Wait(y);
					return;
				}
			}
			finally
			{
				m_Running = false;
			}
		}

		void Wait(object y)
		{
			Coroutine other = y as Coroutine;
			AsyncOperation op = y as AsyncOperation;
			WaitForSeconds seconds = y as WaitForSeconds;
			if (seconds != null)
			{
				m_Kind = WaitKind.Seconds;
				m_WaitUntil = Time.time + seconds.m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				m_Kind = WaitKind.EndOfFrame;
			}
			else if (other != null && !other.m_Done)
			{
				m_Kind = WaitKind.Routine;
				if (other.m_Waiters == null)
					other.m_Waiters = new List<Coroutine>();
				other.m_Waiters.Add(this);
			}
			else if (op != null)
			{
				m_Kind = WaitKind.Async;
				m_WaitOp = op;
			}
			else
			{
				m_Kind = WaitKind.NextFrame;
				m_WaitFrame = Time.frameCount;
			}
		}

		void Finish()
		{
			Stop();
			if (m_Waiters == null)
				return;
			foreach (Coroutine w in m_Waiters)
			{
				if (!w.m_Done && w.m_Kind == WaitKind.Routine)
					w.Resume();
			}
			m_Waiters = null;
		}

		internal void Stop()
		{
			if (m_Done)
				return;
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f)
					m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntil;
				if (!wait)
					m_WaitUntil = -1f;
				return wait;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	// An operation that completes later. Whoever runs it calls SetDone (on the main thread; from another
	// thread go through EngineLoop.Post); a coroutine yielding it resumes once isDone.
	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_IsDone;
		Action<AsyncOperation> m_Completed;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
					value(this);
				else
					m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		internal void SetDone()
		{
			if (m_IsDone)
				return;
			m_IsDone = true;
			Action<AsyncOperation> done = m_Completed;
			m_Completed = null;
			if (done != null)
				done(this);
		}
	}
}
