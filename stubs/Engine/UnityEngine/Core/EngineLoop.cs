// Part of the Unity engine stand-in: the player loop the host drives. One Step is one frame:
// posted actions, Time, FixedUpdate, pending Start, Update, Invoke timers, coroutines, LateUpdate,
// end-of-frame coroutines, deferred destroys, pending scene loads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();

		/// <summary>Frame length RunFor/RunUntil use.</summary>
		public static float DefaultFrameTime = 1f / 30f;

		/// <summary>Set by Application.Quit; the loop then quits at the end of that frame.</summary>
		public static bool QuitRequested { get; internal set; }

		public static bool HasQuit { get; private set; }

		/// <summary>Runs the action on the loop's thread at the start of the next Step (safe from any thread).</summary>
		public static void Post(Action action)
		{
			s_Posted.Enqueue(action);
		}

		public static void Step(float deltaSeconds)
		{
			if (deltaSeconds < 0f)
				deltaSeconds = 0f;
			RunPosted();
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaSeconds;
			Time.unscaledTime += deltaSeconds;
			Time.realtimeSinceStartup += deltaSeconds;
			Time.deltaTime = deltaSeconds * Time.timeScale;
			Time.time += Time.deltaTime;

			FixedPhase();
			RunStarts();
			Broadcast(m => m.Update);
			RunInvokes();
			RunCoroutines(false);
			Broadcast(m => m.LateUpdate);
			RunCoroutines(true);
			RunDestroys();
			SceneManager.ProcessPendingLoads();
			if (QuitRequested && !HasQuit)
				Quit();
		}

		public static void RunFor(float seconds)
		{
			float left = seconds;
			while (left > 1e-6f)
			{
				float dt = Math.Min(DefaultFrameTime, left);
				Step(dt);
				left -= dt;
			}
		}

		/// <summary>Steps frames until the condition holds (true) or maxSeconds of loop time pass (false).</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float spent = 0f;
			while (!condition())
			{
				if (spent >= maxSeconds)
					return false;
				Step(DefaultFrameTime);
				spent += DefaultFrameTime;
			}
			return true;
		}

		/// <summary>Sends OnApplicationPause(paused) to the active behaviours.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in EngineWorld.s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy)
					mb.Send(mb.Messages.OnApplicationPause, paused);
			}
		}

		/// <summary>The application ends: OnApplicationQuit, every object destroyed, PlayerPrefs saved.</summary>
		public static void Quit()
		{
			if (HasQuit)
				return;
			HasQuit = true;
			foreach (MonoBehaviour mb in EngineWorld.s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy)
					mb.Send(mb.Messages.OnApplicationQuit);
			}
			DestroyEverything();
			PlayerPrefs.Save();
			Application.isPlaying = false;
		}

		/// <summary>Tears the whole world down (every object, routine, timer, scene, cache and Time value) for a fresh boot in the same process. Unsaved PlayerPrefs are dropped, as on a killed process.</summary>
		public static void Reset()
		{
			DestroyEverything();
			EngineWorld.s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			EngineWorld.s_DeferActivation = 0;
			Action ignored;
			while (s_Posted.TryDequeue(out ignored))
			{
			}
			SceneManager.ResetAll();
			Time.ResetAll();
			PlayerPrefs.Reload();
			Resources.ClearCache();
			Application.OpenedURLs.Clear();
			QuitRequested = false;
			HasQuit = false;
			Application.isPlaying = true;
		}

		static void DestroyEverything()
		{
			// Each scene's objects go newest first, so the pages (under the UI root) go before the
			// managers placed ahead of them, which their OnDestroy hooks still call.
			foreach (SceneData s in SceneManager.AllScenes())
			{
				GameObject[] roots = s.roots.ToArray();
				for (int i = roots.Length - 1; i >= 0; i--)
					roots[i].DestroyNow();
			}
		}

		static void RunPosted()
		{
			Action a;
			while (s_Posted.TryDequeue(out a))
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---------------------------------------------------------------- phases

		static void FixedPhase()
		{
			int steps = 0;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				if (++steps > 20)
				{
					Time.fixedTime = Time.time;
					break;
				}
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast(m => m.FixedUpdate);
				Time.deltaTime = dt;
			}
		}

		internal static void QueueStart(MonoBehaviour mb)
		{
			if (mb.m_StartQueued)
				return;
			mb.m_StartQueued = true;
			s_StartQueue.Add(mb);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Started || mb.m_Destroyed || mb.m_TornDown || !mb.m_EnableCalled)
						continue;
					mb.RunStart();
				}
			}
		}

		static void Broadcast(Func<EngineMessages, MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in EngineWorld.s_Behaviours.ToArray())
			{
				if (!mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed || mb.m_TornDown)
					continue;
				MethodInfo m = pick(mb.Messages);
				if (m != null)
					mb.Send(m);
			}
		}

		// ---------------------------------------------------------------- coroutines

		internal static void AddCoroutine(Coroutine co)
		{
			s_Coroutines.Add(co);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done)
					continue;
				bool due;
				switch (co.m_Kind)
				{
					case Coroutine.WaitKind.EndOfFrame:
						due = endOfFrame;
						break;
					case Coroutine.WaitKind.NextFrame:
						due = !endOfFrame && Time.frameCount > co.m_WaitFrame;
						break;
					case Coroutine.WaitKind.Seconds:
						due = !endOfFrame && Time.time >= co.m_WaitUntil;
						break;
					case Coroutine.WaitKind.Async:
						due = !endOfFrame && co.m_WaitOp.isDone;
						break;
					default:
						due = false;
						break;
				}
				if (due)
					co.Resume();
			}
		}

		// ---------------------------------------------------------------- invoke by name

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return s_Invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e))
					continue;
				if (e.target.m_Destroyed || e.target.m_TornDown)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (Time.time < e.time)
					continue;
				if (e.repeat > 0f)
					e.time += e.repeat;
				else
					s_Invokes.Remove(e);
				MethodInfo m = EngineMessages.FindMethod(e.target.GetType(), e.method, false);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
				else
					e.target.Send(m);
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<Object> due = new List<Object>();
				s_Destroys.RemoveAll(p =>
				{
					if (p.Value > Time.time)
						return false;
					due.Add(p.Key);
					return true;
				});
				if (due.Count == 0)
					return;
				foreach (Object o in due)
				{
					if (!o.m_Destroyed)
						o.DestroyNow();
				}
			}
		}
	}
}
