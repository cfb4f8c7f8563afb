// Stands in for Unity's AssetBundle. A bundle here is a zip archive of asset files (or an unpacked
// folder of them); each entry becomes an asset through EngineAssets.Create when it is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		// entry path inside the bundle ('/' separated) -> file bytes
		private readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		// entry path -> asset made from it, so loading the same asset twice gives the same object
		private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromFile(string path)
		{
			if (Directory.Exists(path))
			{
				var bundle = new AssetBundle();
				bundle.name = Path.GetFileName(path.TrimEnd('/', '\\'));
				foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				{
					bundle._entries[Path.GetRelativePath(path, file).Replace('\\', '/')] = File.ReadAllBytes(file);
				}
				return bundle;
			}
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			var loaded = LoadFromMemory(File.ReadAllBytes(path));
			if (loaded != null)
			{
				loaded.name = Path.GetFileName(path);
			}
			return loaded;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try
			{
				var bundle = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					foreach (var entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/"))
						{
							continue;
						}
						using (var stream = entry.Open())
						using (var ms = new MemoryStream())
						{
							stream.CopyTo(ms);
							bundle._entries[entry.FullName] = ms.ToArray();
						}
					}
				}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle");
				return null;
			}
		}

		/// <summary>
		/// Lower-case entry paths, as Unity lists them.
		/// </summary>
		public string[] GetAllAssetNames()
		{
			var names = new List<string>();
			foreach (var key in _entries.Keys)
			{
				names.Add(key.ToLowerInvariant());
			}
			return names.ToArray();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		/// <summary>
		/// The name may be the entry path or the file name, with or without extension, in any case.
		/// Returns null when no entry matches or the asset is not of the requested type.
		/// </summary>
		public Object LoadAsset(string name, Type type)
		{
			var key = findEntry(name);
			if (key == null)
			{
				return null;
			}
			Object asset;
			if (!_assets.TryGetValue(key, out asset) || asset == null || !type.IsInstanceOfType(asset))
			{
				asset = EngineAssets.Create(Path.GetFileName(key), _entries[key], type);
				if (asset == null)
				{
					return null;
				}
				_assets[key] = asset;
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets<Object>();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			var result = new List<T>();
			foreach (var key in new List<string>(_entries.Keys))
			{
				var asset = LoadAsset(key, typeof(T)) as T;
				if (asset != null)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (var asset in _assets.Values)
				{
					if (asset != null)
					{
						DestroyImmediate(asset);
					}
				}
			}
			_assets.Clear();
			_entries.Clear();
		}

		private string findEntry(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			name = name.Replace('\\', '/');
			if (_entries.ContainsKey(name))
			{
				return name;
			}
			foreach (var key in _entries.Keys)
			{
				var fileName = Path.GetFileName(key);
				if (string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase)
					|| key.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase))
				{
					return key;
				}
			}
			return null;
		}
	}
}
