// Part of the Unity engine stand-in: the live MonoBehaviours, activation propagation over a subtree
// and the object searches behind FindObjectOfType / GameObject.Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class EngineWorld
	{
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static int s_DeferActivation;

		internal static void Register(MonoBehaviour mb)
		{
			if (mb.m_Registered || mb.m_TornDown)
				return;
			mb.m_Registered = true;
			s_Behaviours.Add(mb);
		}

		internal static void Unregister(MonoBehaviour mb)
		{
			if (!mb.m_Registered)
				return;
			mb.m_Registered = false;
			s_Behaviours.Remove(mb);
		}

		internal static void Propagate(GameObject go, bool active)
		{
			if (active)
				Activate(go);
			else
				Deactivate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					mb.Activate();
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				if (t.m_Parent == go.m_Transform && t.m_GameObject.m_IsActive)
					Activate(t.m_GameObject);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					mb.Deactivate();
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
			{
				if (t.m_GameObject.m_IsActive)
					Deactivate(t.m_GameObject);
			}
		}

		// Objects of the type in every loaded scene (and the DontDestroyOnLoad one), in hierarchy order.
		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			// Results come in hierarchy order, scene by scene. Unity does not promise any order
			// for these searches.
			List<Object> found = new List<Object>();
			foreach (SceneData s in SceneManager.AllScenes())
			{
				foreach (GameObject root in s.roots.ToArray())
					Walk(root, type, includeInactive, found);
			}
			return found;
		}

		static void Walk(GameObject go, Type type, bool includeInactive, List<Object> found)
		{
			if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			if (type.IsInstanceOfType(go))
				found.Add(go);
			else
			{
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			foreach (Transform t in go.m_Transform.m_Children)
				Walk(t.m_GameObject, type, includeInactive, found);
		}

		internal static bool PathMatches(Transform t, string path)
		{
			string[] parts = path.Trim('/').Split('/');
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i])
					return false;
				t = t.m_Parent;
			}
			return !path.StartsWith("/") || t == null;
		}
	}
}
