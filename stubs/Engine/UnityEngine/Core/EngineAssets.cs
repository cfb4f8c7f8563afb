// Part of the Unity engine stand-in: turns asset files into engine objects (no scene, prefab or art file
// exists). Text files become TextAssets, ".asset" JSON files ScriptableObjects filled field by field,
// prefabs come from the host's PrefabResolver, missing art is a blank placeholder of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class EngineAssets
	{
		/// <summary>Folder Resources.Load reads (default: Resources next to the program).</summary>
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Asset name (path without extension) -> prefab template, or null. Set by the host.</summary>
		public static Func<string, GameObject> PrefabResolver;

		/// <summary>Entries BuildPrefab makes for an empty array/List field (owner type, field name); null or a negative result means 1.</summary>
		public static Func<Type, string, int> CollectionCount;

		const int MaxDepth = 4;

		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md", ".cfg", ".lua" };

		static bool IsText(string ext)
		{
			return Array.IndexOf(s_TextExtensions, ext) >= 0;
		}

		/// <summary>Makes the asset of the requested type from a file's name and bytes (null when it cannot).</summary>
		public static Object Create(string assetName, byte[] data, Type requestedType)
		{
			Type t = requestedType ?? typeof(Object);
			string ext = Path.GetExtension(assetName).ToLowerInvariant();
			string baseName = Path.GetFileNameWithoutExtension(assetName);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || ext == ".prefab")
			{
				GameObject go = PrefabResolver == null ? null : PrefabResolver(baseName);
				if (go == null)
					return null;
				return typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : go;
			}
			if (t == typeof(TextAsset) || (t == typeof(Object) && IsText(ext)))
				return new TextAsset(data) { name = baseName };
			if (typeof(ScriptableObject).IsAssignableFrom(t) || (t == typeof(Object) && ext == ".asset"))
			{
				string json = data == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
				Type st = t;
				if (st.IsAbstract || st == typeof(Object) || st == typeof(ScriptableObject))
					st = TypeNamedIn(json);
				if (st == null || !typeof(ScriptableObject).IsAssignableFrom(st))
					return null;
				ScriptableObject so = ScriptableObject.CreateInstance(st);
				if (json.Trim().Length > 0)
					JsonUtility.FromJsonOverwrite(json, so);
				EngineClone.Normalize(so, 0);
				so.name = baseName;
				return so;
			}
			if (t == typeof(Object))
			{
				if (ext == ".png" || ext == ".jpg" || ext == ".tga" || ext == ".psd")
					t = typeof(Texture2D);
				else if (ext == ".mat")
					t = typeof(Material);
				else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg")
					t = typeof(AudioClip);
				else
					return new TextAsset(data) { name = baseName };
			}
			return Placeholder(t, baseName);
		}

		// The class named by a "$type" (or "m_Script") entry of an asset's JSON.
		static Type TypeNamedIn(string json)
		{
			try
			{
				Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(json);
				string n = (string)(o["$type"] ?? o["m_Script"]);
				return n == null ? null : FindType(n);
			}
			catch (Newtonsoft.Json.JsonException)
			{
				return null;
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null)
					return t;
				foreach (Type x in a.GetTypes())
				{
					if (x.Name == name)
						return x;
				}
			}
			return null;
		}

		/// <summary>A blank object of an art type (Sprite, Texture2D, Material, AudioClip, Mesh, ...).</summary>
		public static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			Object o = null;
			if (type == typeof(Sprite))
			{
				Texture2D tex = new Texture2D(2, 2);
				o = Sprite.Create(tex, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
			}
			else
			{
				List<ConstructorInfo> ctors = new List<ConstructorInfo>(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
				ctors.Sort((a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
				foreach (ConstructorInfo c in ctors)
				{
					ParameterInfo[] ps = c.GetParameters();
					object[] args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						args[i] = ps[i].ParameterType == typeof(int) ? 2 : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
					try
					{
						o = (Object)c.Invoke(args);
						break;
					}
					catch (Exception)
					{
					}
				}
			}
			if (o == null)
				return null;
			o.name = name;
			return o;
		}

		// ---------------------------------------------------------------- prefab templates

		/// <summary>
		/// A prefab template (outside every scene, no lifecycle calls) with these components; its serialized
		/// references to GameObjects/Transforms/components (and arrays/Lists of them) are filled with fresh
		/// child objects named after the field, art fields with placeholders, plain [Serializable] fields with
		/// instances, recursively. Instantiate clones it into the scene and runs the lifecycle.
		/// </summary>
		public static GameObject BuildPrefab(string name, params Type[] components)
		{
			GameObject root = new GameObject(name, true);
			foreach (Type t in components)
				root.AddComponent(t);
			FillComponents(root, 0, new List<Type>());
			return root;
		}

		static void FillComponents(GameObject go, int depth, List<Type> path)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is Transform))
					Fill(c, go, depth, path);
			}
		}

		static bool IsHierarchyType(Type t)
		{
			return t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		static void Fill(object target, GameObject owner, int depth, List<Type> path, string prefix = "")
		{
			Type type = target.GetType();
			path.Add(type);
			foreach (FieldInfo f in EngineClone.SerializedFields(type))
			{
				Type ft = f.FieldType;
				Type et = EngineClone.ElementType(ft);
				bool engine = EngineClone.IsEngineType(f.DeclaringType);
				if (engine && !IsHierarchyType(et ?? ft))
					continue;
				string fieldName = prefix + FieldName(f);
				object cur = f.GetValue(target);
				if (et != null)
				{
					if (cur != null && ((IList)cur).Count > 0)
						continue;
					int n = 0;
					bool plain = !typeof(Object).IsAssignableFrom(et);
					if (!plain)
					{
						n = CollectionCount == null ? -1 : CollectionCount(type, f.Name);
						if (n < 0)
							n = 1;
					}
					else if (EngineClone.IsSerializableClass(et) && !EngineClone.IsEngineType(et) && CollectionCount != null)
						n = Math.Max(0, CollectionCount(type, f.Name));
					IList items = ft.IsArray ? (IList)Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < n; i++)
					{
						// Entries of plain [Serializable] classes (counted by the asset's maker) are
						// filled like a plain field.
						object item = plain ? EngineClone.CreateInstance(et) : MakeRef(et, owner, fieldName + "_" + i, depth, path);
						if (plain)
							Fill(item, owner, depth + 1, path, fieldName + "_" + i + "_");
						if (ft.IsArray)
							items[i] = item;
						else
							items.Add(item);
					}
					f.SetValue(target, items);
					continue;
				}
				if (typeof(Object).IsAssignableFrom(ft))
				{
					if ((Object)cur == null)
						f.SetValue(target, MakeRef(ft, owner, fieldName, depth, path));
				}
				else if (ft == typeof(string))
				{
					if (cur == null)
						f.SetValue(target, "");
				}
				else if (!ft.IsValueType && EngineClone.IsSerializableClass(ft) && !EngineClone.IsEngineType(ft) && depth < MaxDepth && !path.Contains(ft))
				{
					if (cur == null)
					{
						cur = EngineClone.CreateInstance(ft);
						f.SetValue(target, cur);
					}
					Fill(cur, owner, depth + 1, path, fieldName + "_");
				}
				else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && EngineClone.IsSerializableClass(ft) && !EngineClone.IsEngineType(ft) && depth < MaxDepth)
				{
					// A [Serializable] struct is filled like a class: in its box, then stored back.
					Fill(cur, owner, depth + 1, path, fieldName + "_");
					f.SetValue(target, cur);
				}
				else if (!ft.IsValueType && cur == null && EngineClone.IsEngineType(ft) && !ft.IsAbstract)
				{
					f.SetValue(target, EngineClone.CreateInstance(ft));
				}
			}
			path.RemoveAt(path.Count - 1);
		}

		static string FieldName(FieldInfo f)
		{
			string n = f.Name;
			if (n.StartsWith("<"))
				n = n.Substring(1, n.IndexOf('>') - 1);
			return n;
		}

		static Object MakeRef(Type t, GameObject owner, string childName, int depth, List<Type> path)
		{
			if (IsHierarchyType(t))
			{
				GameObject child = NewChild(owner, childName);
				if (t == typeof(RectTransform))
					child.AddComponent(typeof(RectTransform));
				return t == typeof(GameObject) ? (Object)child : child.transform;
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || depth >= MaxDepth || path.Contains(t))
					return null;
				GameObject child = NewChild(owner, childName);
				Component c = child.AddComponent(t);
				UnityEngine.UI.DefaultControlParts.Add(c);
				FillComponents(child, depth + 1, path);
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				if (t.IsAbstract)
					return null;
				ScriptableObject so = ScriptableObject.CreateInstance(t);
				EngineClone.Normalize(so, 0);
				so.name = childName;
				return so;
			}
			return t == typeof(Object) ? null : Placeholder(t, childName);
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject child = new GameObject(name, owner.transform is RectTransform);
			child.m_Transform.m_Parent = owner.m_Transform;
			owner.m_Transform.m_Children.Add(child.m_Transform);
			return child;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static void ClearCache()
		{
			s_Cache.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached != null)
				return cached;
			Object asset = null;
			string file = FindFile(path);
			if (file != null)
				asset = EngineAssets.Create(Path.GetFileName(file), File.ReadAllBytes(file), systemTypeInstance);
			else if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
				asset = EngineAssets.Create(Path.GetFileName(path) + ".prefab", null, systemTypeInstance);
			else if (systemTypeInstance != typeof(Object) && !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(TextAsset))
				asset = EngineAssets.Placeholder(systemTypeInstance, Path.GetFileName(path));
			if (asset != null && !systemTypeInstance.IsInstanceOfType(asset))
				asset = null;
			if (asset != null)
				s_Cache[key] = asset;
			return asset;
		}

		// <root>/<path>.<ext>, or a file named exactly <path>.
		static string FindFile(string path)
		{
			string full = Path.Combine(EngineAssets.ResourcesRoot, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string fileName = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(f) == fileName || Path.GetFileName(f) == fileName)
					return f;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string dir = Path.Combine(EngineAssets.ResourcesRoot, path);
			if (Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir))
				{
					T a = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) as T;
					if (a != null)
						list.Add(a);
				}
			}
			return list.ToArray();
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll<Object>(path);
		}

		/// <summary>As Unity's, it runs a full garbage collection; here the finalizers of what the game dropped run before the call returns.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(s_Cache))
			{
				if (ReferenceEquals(p.Value, assetToUnload))
					s_Cache.Remove(p.Key);
			}
		}
	}
}
