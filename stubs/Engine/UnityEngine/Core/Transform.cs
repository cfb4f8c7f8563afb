// Stand-in for UnityEngine.Transform / RectTransform (Unity engine): the hierarchy (parent, ordered
// children, Find by path incl. inactive, sibling order) and position/rotation/scale as stored values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World values are never cached: position, rotation, lossyScale and localToWorldMatrix walk
	/// the parent chain on every read, and every setter stores only local values. Hierarchy changes
	/// go through SetParent, which moves the object between its parent's child list and its scene's
	/// root list and re-propagates activation when activeInHierarchy changes.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_Children = new List<Transform>();
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;

		protected internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion r = m_LocalRotation;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					r = t.m_LocalRotation * r;
				return r;
			}
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 v = m_LocalScale;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					v = Vector3.Scale(t.m_LocalScale, v);
				return v;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				point = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, point);
			return point;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			List<Transform> chain = new List<Transform>();
			for (Transform t = this; t != null; t = t.m_Parent)
				chain.Add(t);
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				Transform t = chain[i];
				Vector3 s = t.m_LocalScale;
				Vector3 p = Quaternion.Inverse(t.m_LocalRotation) * (point - t.m_LocalPosition);
				point = new Vector3(s.x == 0f ? 0f : p.x / s.x, s.y == 0f ? 0f : p.y / s.y, s.z == 0f ? 0f : p.z / s.z);
			}
			return point;
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// ---------------------------------------------------------------- hierarchy

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent || m_GameObject.m_Destroyed)
				return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
				return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			else if (go.m_Scene != null)
				go.m_Scene.roots.Remove(go);
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
				go.SetSceneRecursive(p.m_GameObject.m_Scene);
			}
			else if (go.m_Scene != null)
			{
				go.m_Scene.roots.Add(go);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y, ps.z == 0f ? 0f : ws.z / ps.z);
			}
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive)
				EngineWorld.Propagate(go, nowActive);
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			if (n == null)
				throw new ArgumentNullException("name");
			return FindPath(n.Trim('/').Split('/'), 0);
		}

		// Every child with the matching name is tried in turn, as Unity does.
		Transform FindPath(string[] parts, int i)
		{
			foreach (Transform c in m_Children)
			{
				if (c.name != parts[i])
					continue;
				Transform found = i == parts.Length - 1 ? c : c.FindPath(parts, i + 1);
				if (found != null)
					return found;
			}
			return null;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == p)
					return true;
			}
			return false;
		}

		List<Transform> Siblings
		{
			get
			{
				if (m_Parent != null)
					return m_Parent.m_Children;
				if (m_GameObject.m_Scene == null)
					return null;
				List<Transform> list = new List<Transform>();
				foreach (GameObject g in m_GameObject.m_Scene.roots)
					list.Add(g.transform);
				return list;
			}
		}

		public int GetSiblingIndex()
		{
			List<Transform> s = Siblings;
			return s == null ? 0 : s.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
				m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
			}
			else if (m_GameObject.m_Scene != null)
			{
				List<GameObject> roots = m_GameObject.m_Scene.roots;
				roots.Remove(m_GameObject);
				roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), m_GameObject);
			}
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
				yield return m_Children[i];
		}

		// Swaps this Transform for a RectTransform in place (what Unity does when a UI component needs one).
		internal RectTransform ConvertToRectTransform()
		{
			RectTransform rt = new RectTransform();
			rt.m_LocalPosition = m_LocalPosition;
			rt.m_LocalRotation = m_LocalRotation;
			rt.m_LocalScale = m_LocalScale;
			rt.name = name;
			rt.m_Parent = m_Parent;
			if (m_Parent != null)
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
			rt.m_Children = m_Children;
			foreach (Transform c in m_Children)
				c.m_Parent = rt;
			m_Children = new List<Transform>();
			m_Parent = null;
			m_GameObject.AttachTransform(rt);
			m_Destroyed = true;
			return rt;
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		// Kept equal to localPosition's x and y (Unity's result for centred anchors).
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		Vector2 ParentSize
		{
			get
			{
				RectTransform p = parent as RectTransform;
				return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize;
				Vector2 size = new Vector2(m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x, m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}
	}
}
