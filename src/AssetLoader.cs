/*
 * Static facade over the AssetBundleManager singleton. It resolves a category and asset name to a
 * bundle name through Settings.Assets, loads that bundle, fetches the asset, and optionally
 * unloads the bundle right away. BundleLinked keeps an asset together with its bundle name, so
 * disposing it releases the bundle later; this suits assets that are used over time. Variant
 * helpers rebuild the manager's active variant array. The scene loader runs as a coroutine started
 * on a caller-supplied handler. Text helpers write UTF-8 files, force them to disk, and read them
 * back.
 */
using AssetBundles.Manager;
using Newtonsoft.Json;
using SD5;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using VariableDataType = System.Collections.Generic.Dictionary<string, string>;

/// <summary>
/// Pairs a loaded asset with the bundle it came from. Dispose asks the manager to unload that
/// bundle without destroying loaded objects or clearing its ref count. It does nothing when the
/// bundle name is null or the manager is gone.
/// </summary>
public class BundleLinked<T> :IDisposable
{
    T _asset;
    string _bundleName;
    public BundleLinked(T asset,string bundleName)
    {
        _asset = asset;
        _bundleName = bundleName;
    }

    public T Asset
    {
        get
        {
            return _asset;
        }
    }

    public void Dispose()
    {
        var manager = MonoSingleton<AssetBundleManager>.One;
        if (_bundleName != null && manager != null)
        {
            manager.UnloadAssetBundle(_bundleName, false, false);
        }
    }
}

public class AssetLoader {

    /// <summary>
    /// Win32 call imported from kernel32, so it is available only on Windows. SaveTextFile uses it
    /// to commit written bytes to the storage device.
    /// </summary>
    [DllImport("kernel32", SetLastError = true)]
    private static extern bool FlushFileBuffers(IntPtr handle);
    public class RefObject<T> where T : UnityEngine.Object {
        public T Obj;
    }

    public delegate bool AssetNameFilter(string assetName);
    public delegate void LoadAssetCompleteHandler<T>(T assets, string assetName);

    #region  Variants management
    public static string IndexFileName = "index.txt";
    
    /// <summary>
    /// Reads and replaces the manager's array directly. AddVariants and RemoveVariants assign a
    /// newly built array through this same manager property.
    /// </summary>
    public static string[] ActiveVariants
    {
        get { return MonoSingleton<AssetBundleManager>.One.ActiveVariants; }
        set { MonoSingleton<AssetBundleManager>.One.ActiveVariants = value; }
    }

    /// <summary>
    /// Appends only variants that are not already active and keeps the existing order. Each added
    /// variant is visible to the next Contains check, so repeats among the arguments are dropped
    /// too. For example, active {"hd"} plus ("sd", "hd", "sd") gives {"hd", "sd"}.
    /// </summary>
    public static void AddVariants(params string[] variants)
    {
        var variantlist = new List<string>();
        variantlist.AddRange(MonoSingleton<AssetBundleManager>.One.ActiveVariants);

        for (var i = 0; i < variants.Length; i++)
        {
            if (variantlist.Contains(variants[i]))
            {
                continue;
            }
            variantlist.Add(variants[i]);
        }

        MonoSingleton<AssetBundleManager>.One.ActiveVariants = variantlist.ToArray();
    }

    /// <summary>
    /// Removes every active entry that equals any argument. After RemoveAt, vi steps back, so the
    /// element shifted into that slot is checked as well. For example, active {"a", "b", "b"} minus
    /// ("b") becomes {"a"}.
    /// </summary>
    public static void RemoveVariants(params string[] variants)
    {
        var variantlist = new List<string>();
        variantlist.AddRange(MonoSingleton<AssetBundleManager>.One.ActiveVariants);

        for (var vi = 0; vi < variantlist.Count; vi++)
        {
            for (var vri = 0; vri < variants.Length; vri++)
            {
                if (variantlist[vi] == variants[vri])
                {
                    variantlist.RemoveAt(vi);
                    vi--;
                    break;
                }
            }
        }

        MonoSingleton<AssetBundleManager>.One.ActiveVariants = variantlist.ToArray();
    }
    #endregion

    #region Asset bundle manager Wrapping
    /// <summary>
    /// The extension is appended to form the lookup key, so ("ui", "Main", ".prefab") asks for
    /// "Main.prefab".
    /// </summary>
    public static string GetAssetBundleName(string category, string assetName, string extension)
    {
        return Settings.Assets.GetAssetBundleName(category, assetName + extension);
    }

    public static string GetAssetBundleName(string category, string assetFullName)
    {
        return Settings.Assets.GetAssetBundleName(category, assetFullName);
    }

    public static string GetAssetFullPath(string category, string assetFullName)
    {
        return Settings.Assets.GetAssetFullPath(category, assetFullName);
    }

    /// <summary>
    /// Treats the first name from GetAllAssetNames as the main asset. Nothing here unloads the
    /// bundle afterwards, so it stays loaded after the call.
    /// </summary>
    public static T LoadMainAsset<T>(string assetBundleName) where T : UnityEngine.Object
    {
        var manager = MonoSingleton<AssetBundleManager>.One;
        if (manager == null)
        {
            return null;
        }

        // Bundle names are lower-cased before every manager call in the entry points that take a
        // bundle name directly.
        assetBundleName = assetBundleName.ToLower();
        manager.LoadAssetBundle(assetBundleName, true);

        string baseName;
        var loadedAssetBundle = manager.GetLoadedAssetBundle(assetBundleName, out baseName);
        if (loadedAssetBundle != null)
        {
            return loadedAssetBundle.m_AssetBundle.LoadAsset<T>(loadedAssetBundle.m_AssetBundle.GetAllAssetNames()[0]);
        }
        else
        {
            AssetBundleManager.LogError("[AssetLoader] LoadMainAsset Fail. assetBundleName: " + assetBundleName);
        }

        return null;
    }

    /// <summary>
    /// Assets that fail to load are skipped, so the result can be shorter than assetNames, and
    /// positions need not line up. Null is returned, with an error logged, only when none of the
    /// assets loaded.
    /// </summary>
    public static T[] LoadAssetFromBundle<T>(string assetBundleName, string[] assetNames, bool fromResourceIfFailed = true, bool unloadBundleAfterLoaded = false) where T : UnityEngine.Object
    {
        assetBundleName = assetBundleName.ToLower();
        var loadedAssets = new List<T>();
        var manager = MonoSingleton<AssetBundleManager>.One;
        manager.LoadAssetBundle(assetBundleName, true);
        string baseName;
        var loadedAssetBundle = manager.GetLoadedAssetBundle(assetBundleName, out baseName);
        if (loadedAssetBundle != null)
        {
            foreach (var assetName in assetNames)
            {
                var loadedAsset = manager.GetLoadedAsset<T>(assetBundleName, assetName);
                if (loadedAsset != null)
                {
                    loadedAssets.Add(loadedAsset);                    
                }
            }
        }

        // Unloading happens before the count check, so the bundle is released even when nothing
        // was found.
        if (unloadBundleAfterLoaded)
        {
            UnloadAssetBundle(assetBundleName, false, false);
        }

        if (loadedAssets.Count > 0)
        {
            return loadedAssets.ToArray();
        }
        else
        {
            AssetBundleManager.LogError("[AssetLoader] LoadAll Fail. assetBundleName: " + assetBundleName);
        }

        return null;
    }

    /// <summary>
    /// Passes true for unloading, so the bundle is released as soon as the asset has been fetched.
    /// </summary>
    public static T Load<T>(string category, string assetName, string extension) where T : UnityEngine.Object
    {
        string bundleName;
        return LoadInternal<T>(category, assetName + extension, true, out bundleName);
    }

    public static T Load<T>(string category, string assetFullName) where T : UnityEngine.Object
    {
        string bundleName;
        return LoadInternal<T>(category, assetFullName, true, out bundleName);
    }

    /// <summary>
    /// Unlike Load, this keeps the bundle loaded and wraps the asset, so disposing the wrapper
    /// releases the bundle. It returns null when the asset could not be loaded.
    /// </summary>
    public static BundleLinked<T> LoadInstantiatable<T>(string category, string assetName, string extension) where T : UnityEngine.Object
    {
        string bundleName;

        var obj = LoadInternal<T>(category, assetName + extension, false, out bundleName);
        return obj == null ? null : new BundleLinked<T>(obj, bundleName);
    }
    public static BundleLinked<T> LoadInstantiatable<T>(string category, string assetFullName) where T : UnityEngine.Object
    {
        string bundleName;

        var obj = LoadInternal<T>(category, assetFullName, false, out bundleName);
        return obj == null ? null : new BundleLinked<T>(obj,bundleName);
    }

    /// <summary>
    /// Returns at once. The outcome arrives later through OnSceneLoaded or OnSceneError on the
    /// handler.
    /// </summary>
    public static void LoadSceneAsync(ISceneEventHandler handler, string category, string sceneName, bool isAdditive = true, bool clearUnused = false)
    {
        handler.StartCoroutine(LoadSceneCoroutine(handler, category, sceneName, isAdditive, clearUnused));
    }

    static IEnumerator LoadSceneCoroutine(ISceneEventHandler handler, string category, string sceneName, bool isAdditive, bool clearUnused)
    {
        // Optional cleanup before loading. It unloads unreferenced assets, then collects twice
        // with a wait for finalizers in between, so objects freed by finalizers are reclaimed by
        // the second pass.
        if (clearUnused)
        {
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        var abMgr = MonoSingleton<AssetBundleManager>.One;
        if (abMgr == null)
        {
            // error
            handler.OnSceneError(sceneName);
            yield break;
        }
        // Scenes are looked up by file name with the .unity extension, so "Town" becomes
        // "Town.unity".
        var bundleName = GetAssetBundleName(category, sceneName, ".unity");
        var operation = abMgr.LoadLevelAsync(bundleName, sceneName, isAdditive);
        if (operation == null || operation.IsError())
        {
            // error
            handler.OnSceneError(sceneName);
            yield break;
        }

        // Waits for the level load by running the operation as a nested coroutine on the handler.
        yield return handler.StartCoroutine(operation);

        if (!string.IsNullOrEmpty(bundleName))
        {
            // The scene bundle is unloaded with its ref count cleared whether or not loading
            // succeeded. Loaded objects are destroyed only when the operation reported an error.
            UnloadAssetBundle(bundleName, operation.IsError(), true);

            if (clearUnused)
            {
                yield return Resources.UnloadUnusedAssets();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
        if (operation.IsError())
        {
            handler.OnSceneError(sceneName);
        }
        else
        {
            handler.OnSceneLoaded(sceneName);
        }
    }
    /// <summary>
    /// Shared core of Load and LoadInstantiatable. When the manager is missing, it returns null and
    /// leaves bundleName null. Otherwise bundleName holds whatever the lookup produced, even if the
    /// asset then fails to load, which is why callers test the object before wrapping it. An empty
    /// bundle name skips loading and logs two errors.
    /// </summary>
    private static T LoadInternal<T>(string category, string assetFullName, bool unloadBundleAfterLoaded, out string bundleName) where T : UnityEngine.Object
    {
        bundleName = null;
        var manager = MonoSingleton<AssetBundleManager>.One;
        if (manager == null)
        {
            return null;
        }

        bundleName = GetAssetBundleName(category, assetFullName);

        //-- 에셋번들에서 리턴받은 에셋객체
        T assetInstance = null;

        if (!string.IsNullOrEmpty(bundleName))
        {
            manager.LoadAssetBundle(bundleName, true);
            assetInstance = manager.GetLoadedAsset<T>(bundleName, assetFullName);

            // Load passes true here. LoadInstantiatable passes false and leaves the release to the
            // BundleLinked it returns.
            if (unloadBundleAfterLoaded)
            {
                UnloadAssetBundle(bundleName, false, false);
            }
        }
        else
        {
            AssetBundleManager.LogError("[AssetLoder] assetBundleName is Empty. category : " + category + " assetName : " + assetFullName);
        }
        if (assetInstance != null)
        {
            return assetInstance;
        }

        AssetBundleManager.LogError("[AssetLoader] Load Fail. categoroy: " + category + " assetName: " + assetFullName);
        return null;
    }

    public static void LoadAssetBundle(string assetBundleName)
    {
        var manager = MonoSingleton<AssetBundleManager>.One;
        if (manager == null)
        {
            return;
        }

        manager.LoadAssetBundle(assetBundleName.ToLower(), true);
    }

    public static UnityEngine.Object[] LoadAll(string assetBundleName,bool unloadBundleAfterLoaded = true)
    {
        return LoadAll<UnityEngine.Object>(assetBundleName,unloadBundleAfterLoaded);
    }

    /// <summary>
    /// Defaults to releasing the bundle right after LoadAllAssets. It returns null when the manager
    /// or the loaded bundle cannot be found.
    /// </summary>
    public static UnityEngine.Object[] LoadAll<T>(string assetBundleName,bool unloadBundleAfterLoaded = true) where T : UnityEngine.Object
    {
        UnityEngine.Object[] assets = null;
        var manager = MonoSingleton<AssetBundleManager>.One;
        if (manager == null)
        {
            return null;
        }

        assetBundleName = assetBundleName.ToLower();
        manager.LoadAssetBundle(assetBundleName, true);
        string baseName;
        var loadedAssetBundle = manager.GetLoadedAssetBundle(assetBundleName, out baseName);
        if (loadedAssetBundle != null)
        {
            assets = loadedAssetBundle.m_AssetBundle.LoadAllAssets<T>();

            if (unloadBundleAfterLoaded)
            {
                manager.UnloadAssetBundle(assetBundleName, false, false);
            }
        }
        return assets;
    }

    /// <summary>
    /// Frees only this asset through Resources.UnloadAsset; the bundle it came from is not unloaded
    /// here.
    /// </summary>
    public static void Unload(UnityEngine.Object asset)
    {
        Resources.UnloadAsset(asset);
    }

    /// <summary>
    /// Does nothing when the manager is gone. Otherwise it lower-cases the name, as the other
    /// bundle-name entry points do, and forwards both flags.
    /// </summary>
    public static void UnloadAssetBundle(string assetBundleName, bool destroyLoadedObjects = false, bool clearRefCount = false)
    {
        if (MonoSingleton<AssetBundleManager>.One == null)
        {
            return;
        }

        MonoSingleton<AssetBundleManager>.One.UnloadAssetBundle(assetBundleName.ToLower(), destroyLoadedObjects, clearRefCount);
    }

    #endregion

    /// <summary>
    /// Serializes config with Serializer.SerializeAllPublic, using indented Newtonsoft formatting,
    /// then writes the text through the string overload.
    /// </summary>
    public static void SaveTextFile<T>(string path, T config)
    {
        var temp = Serializer.SerializeAllPublic(config,null,Formatting.Indented);
        SaveTextFile(path, temp);
    }

    public static void SaveTextFile(string path, string text)
    {
        // GetBytes never emits the byte-order mark, even with this flag set, so the file is
        // written without one. File.Create below truncates any existing file.
        var bytes = new UTF8Encoding(true).GetBytes(text);
        using (FileStream fs = System.IO.File.Create(path))
        {
            fs.Write(bytes, 0, bytes.Length);
            // Flush hands the stream's buffer to the operating system. FlushFileBuffers then
            // commits it to the device, and a failure surfaces as a Win32Exception carrying the
            // last error code.
            fs.Flush();
            if (!FlushFileBuffers(fs.Handle))
            {
                var err = Marshal.GetLastWin32Error();
                throw new System.ComponentModel.Win32Exception(err, $"Win32 FlushFileBuffers returned error for {fs.Name}");
            }
        }
    }

    /// <summary>
    /// Returns an empty string for a missing file and for any read error alike, so callers cannot
    /// tell either case from an empty file.
    /// </summary>
    public static string LoadTextFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path);
                if (null != reader)
                {
                    var loaded = reader.ReadToEnd();
                    reader.Close();
                    return loaded;
                }
            }
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
