// Stand-in for UnityEngine.SceneManagement (Unity engine). A scene is a named set of root objects; no
// scene file exists, so loading a scene makes an empty one and runs the builder the host registered
// for that name (SceneManager.SceneBuilders). Loads take effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	internal sealed class SceneData
	{
		static int s_NextHandle;

		public readonly string name;
		public readonly int handle = ++s_NextHandle;
		public bool isLoaded;
		public readonly List<GameObject> roots = new List<GameObject>();

		public SceneData(string name)
		{
			this.name = name;
		}
	}

	public struct Scene
	{
		internal readonly SceneData m_Data;

		internal Scene(SceneData data)
		{
			m_Data = data;
		}

		public string name
		{
			get { return m_Data == null ? null : m_Data.name; }
		}

		public bool isLoaded
		{
			get { return m_Data != null && m_Data.isLoaded; }
		}

		public bool IsValid()
		{
			return m_Data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.m_Data == rhs.m_Data;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs.m_Data != rhs.m_Data;
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other).m_Data == m_Data;
		}

		public override int GetHashCode()
		{
			return m_Data == null ? 0 : m_Data.handle;
		}
	}

	public static class SceneManager
	{
		sealed class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
		}

		public const string FirstSceneName = "MainScene";

		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static SceneData s_Active;
		static SceneData s_DontDestroy;
		static SceneData s_Building;

		/// <summary>Called when the scene of that name loads, with the new scene active: it creates the scene's objects. Awake/OnEnable of what it creates run after it returns.</summary>
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();


		static SceneManager()
		{
			ResetAll();
		}

		internal static void ResetAll()
		{
			s_Loaded.Clear();
			s_Pending.Clear();
			s_DontDestroy = new SceneData("DontDestroyOnLoad") { isLoaded = true };
			s_Active = new SceneData(FirstSceneName) { isLoaded = true };
			s_Loaded.Add(s_Active);
			s_Building = null;
		}

		internal static SceneData DontDestroyScene
		{
			get { return s_DontDestroy; }
		}

		internal static SceneData SceneForNewObjects
		{
			get { return s_Building ?? s_Active; }
		}

		internal static IEnumerable<SceneData> AllScenes()
		{
			List<SceneData> all = new List<SceneData>(s_Loaded);
			all.Add(s_DontDestroy);
			return all;
		}

		public static int sceneCount
		{
			get { return s_Loaded.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(s_Active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.m_Data == null || !scene.m_Data.isLoaded || !s_Loaded.Contains(scene.m_Data))
				return false;
			s_Active = scene.m_Data;
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= s_Loaded.Count)
				throw new ArgumentException("Invalid scene index");
			return new Scene(s_Loaded[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in s_Loaded)
			{
				if (s.name == name)
					return new Scene(s);
			}
			return new Scene(null);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_Pending.Add(new PendingLoad { name = sceneName, mode = mode });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op });
			return op;
		}

		static void Unload(SceneData s)
		{
			foreach (GameObject go in s.roots.ToArray())
				go.DestroyNow();
			s.isLoaded = false;
			s_Loaded.Remove(s);
		}

		// Runs at the end of the frame (EngineLoop).
		internal static void ProcessPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				PendingLoad p = s_Pending[0];
				s_Pending.RemoveAt(0);
				SceneData s = new SceneData(p.name) { isLoaded = true };
				if (p.mode == LoadSceneMode.Single)
				{
					foreach (SceneData old in s_Loaded.ToArray())
						Unload(old);
					s_Active = s;
				}
				s_Loaded.Add(s);
				Action builder;
				if (SceneBuilders.TryGetValue(p.name, out builder) && builder != null)
				{
					// As when Unity loads a scene file: every object exists, with its fields set, before
					// the first Awake/OnEnable, which then run in hierarchy order.
					s_Building = s;
					EngineWorld.s_DeferActivation++;
					try
					{
						builder();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					finally
					{
						s_Building = null;
						EngineWorld.s_DeferActivation--;
					}
					foreach (SceneData loaded in AllScenes())
					{
						foreach (GameObject root in loaded.roots.ToArray())
						{
							if (root.activeInHierarchy)
								EngineWorld.Propagate(root, true);
						}
					}
				}
				if (p.op != null)
					p.op.SetDone();
			}
		}
	}
}
