// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the lifecycle messages found by name
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause,
// OnApplicationQuit; never the editor-only Reset), coroutines and Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_EnableCalled;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_StartQueued;
		[NonSerialized] internal bool m_TornDown;
		[NonSerialized] internal bool m_Registered;
		[NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal EngineMessages Messages
		{
			get { return EngineMessages.For(GetType()); }
		}

		internal object Send(MethodInfo method, params object[] args)
		{
			if (method == null)
				return null;
			try
			{
				return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, this);
				return null;
			}
		}

		internal void Activate()
		{
			if (m_Destroyed || m_TornDown || m_GameObject == null || !m_GameObject.activeInHierarchy || EngineWorld.s_DeferActivation > 0)
				return;
			if (!m_Awoken)
			{
				m_Awoken = true;
				Send(Messages.Awake);
				if (m_Destroyed || m_TornDown || !m_GameObject.activeInHierarchy)
					return;
			}
			if (enabled && !m_EnableCalled)
			{
				m_EnableCalled = true;
				Send(Messages.OnEnable);
				if (!m_Started)
					EngineLoop.QueueStart(this);
			}
		}

		internal void DisableOnly()
		{
			if (!m_EnableCalled)
				return;
			m_EnableCalled = false;
			Send(Messages.OnDisable);
		}

		internal void Deactivate()
		{
			DisableOnly();
			StopAllCoroutines();
		}

		internal void Teardown()
		{
			if (m_TornDown)
				return;
			m_TornDown = true;
			StopAllCoroutines();
			CancelInvoke();
			if (m_Awoken)
				Send(Messages.OnDestroy);
			EngineWorld.Unregister(this);
		}

		internal void RunStart()
		{
			m_Started = true;
			IEnumerator routine = Send(Messages.Start) as IEnumerator;
			if (routine != null && !m_Destroyed && isActiveAndEnabled)
				StartCoroutine(routine);
		}

		// ---------------------------------------------------------------- coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (m_GameObject == null ? "" : m_GameObject.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			EngineLoop.AddCoroutine(co);
			co.Resume();
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineMessages.FindMethod(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Send(m, value) as IEnumerator;
			if (routine == null)
				return null;
			Coroutine co = StartCoroutine(routine);
			if (co != null)
				co.m_MethodName = methodName;
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this)
				routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
			{
				if (co.m_Routine == routine)
					co.Stop();
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
			{
				if (co.m_MethodName == methodName)
					co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
				co.Stop();
		}

		// ---------------------------------------------------------------- invoke by name

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (repeatRate <= 0.00001f && repeatRate != 0f)
				throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// The message methods of one MonoBehaviour class, found by name on it and its bases.
	internal sealed class EngineMessages
	{
		static readonly Dictionary<Type, EngineMessages> s_Cache = new Dictionary<Type, EngineMessages>();

		/// <summary>
		/// Only these messages are looked up here. Unity also sends others, such as physics,
		/// rendering and OnGUI callbacks, and those never run in this stub.
		/// </summary>
		public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy,
			OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

		public static EngineMessages For(Type type)
		{
			EngineMessages m;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(type, out m))
					return m;
			}
			m = new EngineMessages();
			m.Awake = Find(type, "Awake");
			m.OnEnable = Find(type, "OnEnable");
			m.Start = Find(type, "Start");
			m.Update = Find(type, "Update");
			m.LateUpdate = Find(type, "LateUpdate");
			m.FixedUpdate = Find(type, "FixedUpdate");
			m.OnDisable = Find(type, "OnDisable");
			m.OnDestroy = Find(type, "OnDestroy");
			m.OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool));
			m.OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool));
			m.OnApplicationQuit = Find(type, "OnApplicationQuit");
			lock (s_Cache)
				s_Cache[type] = m;
			return m;
		}

		static MethodInfo Find(Type type, string name, params Type[] args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters)
					return m;
			}
			return null;
		}

		// Awake/OnEnable of a ScriptableObject.
		internal static void SendToAsset(Object asset, string message)
		{
			MethodInfo m = null;
			for (Type t = asset.GetType(); m == null && t != null && t != typeof(ScriptableObject); t = t.BaseType)
				m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null)
				return;
			try
			{
				m.Invoke(asset, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// A method called by name (Invoke, StartCoroutine(string)): no parameter, or one when a value is passed.
		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0) && !m.ContainsGenericParameters)
						return m;
				}
			}
			return null;
		}
	}
}
