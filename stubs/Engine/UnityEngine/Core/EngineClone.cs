// Part of the Unity engine stand-in: Unity's serializer field rules, and Instantiate as a deep clone
// of a GameObject tree (references inside the tree re-pointed to the clone, lifecycle run on the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class EngineClone
	{
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static bool IsDelegateLike(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t))
				return true;
			Type e = ElementType(t);
			return e != null && typeof(Delegate).IsAssignableFrom(e);
		}

		// Element type of T[] or List<T>, else null.
		internal static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1)
				return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static bool IsSerializableType(Type t, bool allowCollection = true)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			Type e = ElementType(t);
			if (e != null)
				return allowCollection && IsSerializableType(e, false);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
				return false;
			if (t.IsValueType && IsEngineType(t))
				return true;
			return IsSerializableClass(t) && t.Namespace != "System" && (t.Namespace == null || !t.Namespace.StartsWith("System."));
		}

		// The fields Unity's serializer keeps: public or [SerializeField], not static/readonly/[NonSerialized],
		// of a serializable type. The engine stand-in's own classes keep all their plain fields.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				List<FieldInfo> list;
				if (s_Fields.TryGetValue(type, out list))
					return list;
				list = new List<FieldInfo>();
				for (Type x = type; x != null && x != typeof(object); x = x.BaseType)
				{
					bool engine = IsEngineType(x);
					foreach (FieldInfo f in x.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
							continue;
						if (engine)
						{
							if (!IsDelegateLike(f.FieldType))
								list.Add(f);
						}
						else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
						{
							list.Add(f);
						}
					}
				}
				s_Fields[type] = list;
				return list;
			}
		}

		// As Unity's serializer leaves a loaded asset: no null string, array, List or [Serializable] class.
		internal static void Normalize(object target, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type ft = f.FieldType;
				if (IsEngineType(f.DeclaringType) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft))
					continue;
				object cur = f.GetValue(target);
				if (ft == typeof(string))
				{
					if (cur == null)
						f.SetValue(target, "");
				}
				else if (ElementType(ft) != null)
				{
					if (cur == null)
						f.SetValue(target, ft.IsArray ? Array.CreateInstance(ElementType(ft), 0) : Activator.CreateInstance(ft));
				}
				else if (depth < 7)
				{
					if (cur == null)
					{
						cur = CreateInstance(ft);
						f.SetValue(target, cur);
					}
					Normalize(cur, depth + 1);
				}
			}
		}

		internal static object CreateInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null)
				return null;
			object mapped;
			if (v is Object)
				return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			// A [Serializable] struct of the game's own is copied field by field, so its references
			// point into the clone as a class's do.
			if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && IsSerializableClass(t) && !IsEngineType(t) && depth <= 10)
			{
				object box = CreateInstance(t);
				CopyFields(v, box, map, depth + 1);
				return box;
			}
			if (t.IsValueType || t == typeof(string))
				return v;
			Type e = ElementType(t);
			if (e != null)
			{
				IList src = (IList)v;
				if (t.IsArray)
				{
					Array arr = Array.CreateInstance(e, src.Count);
					for (int i = 0; i < src.Count; i++)
						arr.SetValue(CopyValue(src[i], map, depth), i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in src)
					list.Add(CopyValue(item, map, depth));
				return list;
			}
			if (depth > 10 || t.IsArray || !(IsSerializableClass(t) || IsEngineType(t)) || typeof(IDictionary).IsAssignableFrom(t))
				return v;
			// The copy takes the value's runtime type. Unity's serializer, without
			// [SerializeReference], keeps only the field's declared type and drops a subclass's
			// extra fields.
			object copy = CreateInstance(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			return Instantiate(original, parent, worldPositionStays, null, null);
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component)
				src = ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (src == null)
			{
				Object asset = (Object)CreateInstance(original.GetType());
				CopyFields(original, asset, map, 0);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(src, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map, 0);
			root.name = src.name + "(Clone)";
			Transform rt = root.transform;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
				root.SetSceneRecursive(parent.gameObject.m_Scene);
				if (worldPositionStays && position == null)
				{
					rt.position = src.transform.position;
					rt.rotation = src.transform.rotation;
				}
			}
			else
			{
				root.MoveToScene(SceneManagement.SceneManager.SceneForNewObjects);
			}
			if (position != null)
			{
				rt.position = position.Value;
				rt.rotation = rotation.Value;
			}
			if (root.activeInHierarchy)
				EngineWorld.Propagate(root, true);
			object result;
			return map.TryGetValue(original, out result) ? (Object)result : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, src.transform is RectTransform);
			dst.m_IsActive = src.m_IsActive;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component nc = (Component)CreateInstance(c.GetType());
				nc.m_GameObject = dst;
				dst.m_Components.Add(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cd = CloneTree(child.gameObject, map, pairs);
				cd.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(cd.m_Transform);
			}
			return dst;
		}
	}
}
