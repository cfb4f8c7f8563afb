// Stand-in for UnityEngine.GameObject (Unity engine): components, activation with OnEnable/OnDisable
// on the subtree, component searches by base class and interface, GameObject.Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal SceneData m_Scene;
		[NonSerialized] internal bool m_Destroying;
		[SerializeField] internal bool m_IsActive = true;
		[SerializeField] int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			AttachTransform(new Transform());
			MoveToScene(SceneManager.SceneForNewObjects);
			foreach (Type t in components)
				AddComponent(t);
		}

		// An object outside every scene (prefab templates and clones under construction): no lifecycle.
		internal GameObject(string name, bool rectTransform)
		{
			this.name = name;
			AttachTransform(rectTransform ? new RectTransform() : new Transform());
		}

		internal void AttachTransform(Transform t)
		{
			t.m_GameObject = this;
			if (m_Transform == null)
				m_Components.Insert(0, t);
			else
				m_Components[0] = t;
			m_Transform = t;
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_Layer; }
			// The setter stores any value, while Unity logs an error when the layer is outside 0
			// to 31.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_IsActive; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_IsActive || m_Scene == null || m_Destroyed)
					return false;
				Transform p = m_Transform.m_Parent;
				return p == null || p.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_IsActive == value)
				return;
			bool was = activeInHierarchy;
			m_IsActive = value;
			bool now = activeInHierarchy;
			if (was != now)
				EngineWorld.Propagate(this, now);
		}

		internal void MoveToScene(SceneData scene)
		{
			if (m_Transform.m_Parent == null)
			{
				if (m_Scene != null)
					m_Scene.roots.Remove(this);
				if (scene != null)
					scene.roots.Add(this);
			}
			SetSceneRecursive(scene);
		}

		internal void SetSceneRecursive(SceneData scene)
		{
			if (m_Scene == null && scene != null)
			{
				foreach (Component c in m_Components)
				{
					if (c is MonoBehaviour)
						EngineWorld.Register((MonoBehaviour)c);
				}
			}
			m_Scene = scene;
			foreach (Transform c in m_Transform.m_Children)
				c.m_GameObject.SetSceneRecursive(scene);
		}

		// ---------------------------------------------------------------- components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed || componentType == null)
				return null;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					m_Transform.ConvertToRectTransform();
				return m_Transform;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
				return null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
				return null;
			}
			// Only the first type named by each RequireComponent is read here, while Unity also
			// adds the second and third types the attribute can name.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AddCreatedComponent(c);
			return c;
		}

		internal void AddCreatedComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && m_Scene != null)
			{
				EngineWorld.Register(mb);
				if (activeInHierarchy)
					mb.Activate();
			}
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (c is T)
					results.Add((T)(object)c);
			}
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return null;
			Component found = GetComponent(type);
			if (found != null)
				return found;
			foreach (Transform child in m_Transform.m_Children)
			{
				found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (found != null)
					return found;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		internal void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (c is T)
					list.Add((T)(object)c);
			}
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(list, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}


		// ---------------------------------------------------------------- destroy

		internal override void DestroyNow()
		{
			if (m_Destroyed || m_Destroying)
				return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree)
				go.m_Destroying = true;
			if (activeInHierarchy)
				EngineWorld.Propagate(this, false);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
						mb.Teardown();
				}
			}
			Transform p = m_Transform.m_Parent;
			if (p != null)
				p.m_Children.Remove(m_Transform);
			else if (m_Scene != null)
				m_Scene.roots.Remove(this);
			m_Transform.m_Parent = null;
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
		}

		internal void CollectTree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform c in m_Transform.m_Children)
				c.m_GameObject.CollectTree(list);
		}

		// ---------------------------------------------------------------- find

		public static GameObject Find(string name)
		{
			foreach (Object o in EngineWorld.FindAll(typeof(GameObject), false))
			{
				GameObject go = (GameObject)o;
				if (name.IndexOf('/') < 0 ? go.name == name : EngineWorld.PathMatches(go.transform, name))
					return go;
			}
			return null;
		}
	}
}
