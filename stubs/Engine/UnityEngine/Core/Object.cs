// Stand-in for UnityEngine.Object (Unity engine): the null rule for destroyed objects, Destroy at the
// end of the frame, DestroyImmediate, Instantiate as a deep clone, DontDestroyOnLoad and the Find calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		[SerializeField] string m_Name = "";
		[NonSerialized] int m_InstanceID;
		[NonSerialized] internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = --s_NextInstanceID;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				return !ReferenceEquals(c, null) && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.name : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (!ReferenceEquals(c, null) && !ReferenceEquals(c.m_GameObject, null))
					c.m_GameObject.name = value;
				else
					m_Name = value ?? "";
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return CompareBaseObjects(this, other as Object);
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// ---------------------------------------------------------------- destroy

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset with an
		/// error unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (IsNull(go))
			{
				Component c = target as Component;
				go = IsNull(c) ? null : c.gameObject;
			}
			if (IsNull(go))
				return;
			Transform root = go.transform.root;
			if (root != go.transform)
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else
				root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		// ---------------------------------------------------------------- instantiate

		public static Object Instantiate(Object original)
		{
			return EngineClone.Instantiate(original, null, false);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return EngineClone.Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return EngineClone.Instantiate(original, parent, instantiateInWorldSpace);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineClone.Instantiate(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return EngineClone.Instantiate(original, parent, false, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineClone.Instantiate(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)EngineClone.Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)EngineClone.Instantiate(original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)EngineClone.Instantiate(original, null, false, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)EngineClone.Instantiate(original, parent, false, position, rotation);
		}

		// ---------------------------------------------------------------- find

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineWorld.FindAll(type, false))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineWorld.FindAll(typeof(T), false))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineWorld.FindAll(type, false)).ToArray();
		}
	}
}
