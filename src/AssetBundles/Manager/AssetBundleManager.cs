/*
 * Keeps a download cache under persistentDataPath in step with a JSON manifest fetched from
 * BaseDownloadingURL, and loads bundles from that cache or from the built-in copy. Awake reads the
 * cached manifest and fills Settings.Assets; InitializeAsync resets a pass; StartDownloadManifest
 * must succeed before HasNewAB or StartDownloadMultiAB find any work. Each bundle is fetched to a
 * temporary file, checked against its hash, then moved into the cache, and the cached manifest is
 * rewritten after every bundle. Loaded bundles are reference counted by lowercase name, and load
 * or download failures are kept per name for GetLoadedAssetBundle to report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using VeldaNo;

namespace AssetBundles.Manager
{
    /// <summary>
    /// Downloads the bundle manifest and the bundles from BaseDownloadingURL into a cache under
    /// persistentDataPath, and loads bundles and their assets. A bundle is loaded from the cache
    /// when it was downloaded, otherwise from the copy built into the app (streamingAssetsPath).
    /// The download callbacks pass true when the step failed.
    /// </summary>
    public class AssetBundleManager : MonoSingleton<AssetBundleManager>
    {
        /// <summary>
        /// The same name is used for the remote file, for the cached copy in CacheFolder and, with
        /// ".download" added, for the temporary file.
        /// </summary>
        public const string ManifestFileName = "manifest.json";
        private const string FolderName = "AssetBundles";

        /// <summary>
        /// One bundle in a manifest: its content hash (SHA-256 of the bundle file), size in bytes,
        /// download group (a ValriZoFlow.AssetbundleGroup name) and asset paths ("Category/File.ext").
        /// </summary>
        public class BundleInfo
        {
            public string hash;
            public long size;
            public string group;
            public List<string> assets = new List<string>();
        }

        public class ManifestData
        {
            public Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();
        }

        public string BaseDownloadingURL { get; set; }

        public string[] ActiveVariants { get; set; } = new string[0];

        /// <summary>
        /// The manifest downloaded in this update pass; null until StartDownloadManifest succeeds.
        /// </summary>
        public AssetBundleManifest AssetBundleManifestObject { get; set; }

        /// <summary>
        /// Set only by a successful downloadManifest and cleared by InitializeAsync; while it is
        /// null, getNewBundles returns an empty list and downloadMultiAB fails at once.
        /// </summary>
        private ManifestData _remoteManifest;
        /// <summary>
        /// Mirrors manifest.json in the cache; an entry is added only after its bundle file passed
        /// the hash check and was copied into place.
        /// </summary>
        private ManifestData _cachedManifest = new ManifestData();
        /// <summary>
        /// Keyed by lowercase bundle name; every public method lowercases the name before looking
        /// it up.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle> _loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        /// <summary>
        /// Holds the last load or download error per bundle name; an entry hides a loaded bundle
        /// from GetLoadedAssetBundle until LoadAssetBundle, UnloadAll or InitializeAsync clears it.
        /// </summary>
        private Dictionary<string, string> _downloadingErrors = new Dictionary<string, string>();

        private static string CacheFolder
        {
            get { return Path.Combine(Application.persistentDataPath, FolderName); }
        }

        private static string BuiltInFolder
        {
            get { return Path.Combine(Application.streamingAssetsPath, FolderName); }
        }

        public override void Awake()
        {
            base.Awake();
            // When One is another instance, this one skips reading the cache and building the
            // asset map.
            if (One != this)
            {
                return;
            }

            var path = Path.Combine(CacheFolder, ManifestFileName);
            if (File.Exists(path))
            {
                try
                {
                    // The ?? covers a file whose JSON is the literal null; on a parse error the
                    // empty manifest from the field initializer stays, so every bundle counts as
                    // new.
                    _cachedManifest = JsonConvert.DeserializeObject<ManifestData>(File.ReadAllText(path)) ?? new ManifestData();
                }
                catch (JsonException e)
                {
                    LogError("Cached manifest unreadable: " + e.Message);
                }
            }
            // Runs even without a cached manifest, so the built-in bundles are still mapped.
            rebuildAssetMap();
        }

        public static void LogError(string text)
        {
            Debug.LogError("[AssetBundleManager] " + text);
        }

        /// <summary>
        /// Starts a new update pass: the previous manifest and load errors are forgotten.
        /// </summary>
        public void InitializeAsync(bool unloadLoadedBundles)
        {
            // Dropping both manifests means HasNewAB returns false until the manifest is
            // downloaded again.
            AssetBundleManifestObject = null;
            _remoteManifest = null;
            _downloadingErrors.Clear();
            if (unloadLoadedBundles)
            {
                UnloadAll(false);
            }
        }

        public void StartDownloadManifest(Action<bool> onFinished)
        {
            StartCoroutine(downloadManifest(onFinished));
        }

        /// <summary>
        /// Whether the manifest lists a bundle of the group (All: every group) that the cache lacks
        /// or holds with another hash.
        /// </summary>
        public bool HasNewAB(int group)
        {
            // Returns false before a manifest was downloaded, since getNewBundles then returns an
            // empty list.
            return getNewBundles(group).Count > 0;
        }

        /// <summary>
        /// Downloads the new bundles of the group one after another. onProgress gets the fraction of
        /// bytes done, onFileProgress the number of bundles done and their total.
        /// </summary>
        public void StartDownloadMultiAB(int group, Action<bool> onFinished, Action<float> onProgress = null, Action<int, int> onFileProgress = null)
        {
            StartCoroutine(downloadMultiAB(group, onFinished, onProgress, onFileProgress));
        }

        public void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            assetBundleName = assetBundleName.ToLowerInvariant();
            LoadedAssetBundle loaded;
            if (_loadedAssetBundles.TryGetValue(assetBundleName, out loaded))
            {
                // A second load of the same name only raises the count; each load needs a matching
                // UnloadAssetBundle before the bundle is unloaded.
                loaded.m_ReferencedCount++;
                return;
            }

            // A stale error is cleared so a retry that succeeds is no longer reported as failed.
            _downloadingErrors.Remove(assetBundleName);
            string path = null;
            // The cache copy is used only when the cached manifest lists the bundle and its file
            // is present; otherwise the built-in path is tried.
            if (_cachedManifest.bundles.ContainsKey(assetBundleName) && File.Exists(cachePath(assetBundleName)))
            {
                path = cachePath(assetBundleName);
            }
            else if (Directory.Exists(Path.Combine(BuiltInFolder, assetBundleName)))
            {
                path = Path.Combine(BuiltInFolder, assetBundleName);
            }

            var bundle = path == null ? null : AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                // With no source found or a failed load, the error is recorded instead of an
                // entry, so GetLoadedAssetBundle returns null with this message.
                _downloadingErrors[assetBundleName] = "AssetBundle " + assetBundleName + " can not be loaded";
                return;
            }
            _loadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
        }

        /// <summary>
        /// Null with an error when the bundle failed to load, null without one when it is not loaded.
        /// </summary>
        public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            assetBundleName = assetBundleName.ToLowerInvariant();
            // The error table is checked first, so a failed bundle reports its error even if an
            // older entry of the same name is loaded.
            if (_downloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            LoadedAssetBundle loaded;
            _loadedAssetBundles.TryGetValue(assetBundleName, out loaded);
            return loaded;
        }

        public T GetLoadedAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            string error;
            var loaded = GetLoadedAssetBundle(assetBundleName, out error);
            if (loaded == null)
            {
                return null;
            }
            // Returns null both when the bundle is missing and when it holds no asset of that name
            // and type; the caller cannot tell the two apart.
            return loaded.m_AssetBundle.LoadAsset<T>(assetName);
        }

        public AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            string error = null;
            // With any error the level operation starts no scene load and reports done and failed
            // on its first check.
            if (string.IsNullOrEmpty(assetBundleName))
            {
                error = "No AssetBundle holds scene " + levelName;
            }
            else
            {
                LoadAssetBundle(assetBundleName, false);
                // An error from the failed load comes back through the out parameter; the fallback
                // message is used only when there is no entry and no error.
                if (GetLoadedAssetBundle(assetBundleName, out error) == null && string.IsNullOrEmpty(error))
                {
                    error = "AssetBundle " + assetBundleName + " is not loaded";
                }
            }
            return new AssetBundleLoadLevelOperation(levelName, isAdditive, error);
        }

        /// <summary>
        /// Drops one reference (all of them with clearRefCount); the bundle is unloaded when none is left.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName, bool destroyLoadedObjects, bool clearRefCount)
        {
            assetBundleName = assetBundleName.ToLowerInvariant();
            LoadedAssetBundle loaded;
            if (!_loadedAssetBundles.TryGetValue(assetBundleName, out loaded))
            {
                return;
            }

            // With clearRefCount every reference is dropped at once; otherwise a count of 3
            // becomes 2 and the bundle stays loaded, while a count of 1 becomes 0 and it is
            // unloaded.
            loaded.m_ReferencedCount = clearRefCount ? 0 : loaded.m_ReferencedCount - 1;
            if (loaded.m_ReferencedCount <= 0)
            {
                loaded.m_AssetBundle.Unload(destroyLoadedObjects);
                _loadedAssetBundles.Remove(assetBundleName);
            }
        }

        public void UnloadAll(bool unloadAllLoadedObjects)
        {
            foreach (var loaded in _loadedAssetBundles.Values)
            {
                loaded.m_AssetBundle.Unload(unloadAllLoadedObjects);
            }
            // Errors are cleared too, so a later GetLoadedAssetBundle reports neither bundle nor
            // error for any name.
            _loadedAssetBundles.Clear();
            _downloadingErrors.Clear();
        }

        private IEnumerator downloadManifest(Action<bool> onFinished)
        {
            Directory.CreateDirectory(CacheFolder);
            // The manifest is written to a temporary file first, so a failed download never
            // overwrites the cached manifest.json.
            var tempPath = Path.Combine(CacheFolder, ManifestFileName + ".download");
            string error = null;
            yield return download(ManifestFileName, tempPath, (string e) => error = e);

            ManifestData manifest = null;
            if (error == null)
            {
                try
                {
                    manifest = JsonConvert.DeserializeObject<ManifestData>(File.ReadAllText(tempPath));
                }
                catch (JsonException e)
                {
                    error = e.Message;
                }
            }
            // Deleted whether or not the download or parse succeeded.
            File.Delete(tempPath);

            // A body that parses to nothing or has no bundles table counts as a failure, and the
            // callback gets true.
            if (manifest == null || manifest.bundles == null)
            {
                LogError("Manifest download failed: " + (error ?? "empty manifest"));
                onFinished(true);
                yield break;
            }

            _remoteManifest = manifest;
            // The AssetBundleManifestObject is built from the bundle names only; hashes, sizes and
            // groups stay in _remoteManifest.
            AssetBundleManifestObject = new AssetBundleManifest(new List<string>(manifest.bundles.Keys).ToArray());
            onFinished(false);
        }

        private IEnumerator downloadMultiAB(int group, Action<bool> onFinished, Action<float> onProgress, Action<int, int> onFileProgress)
        {
            if (_remoteManifest == null)
            {
                LogError("No manifest downloaded");
                onFinished(true);
                yield break;
            }

            // Only bundles of the group that are missing from the cache or differ from it are
            // fetched, so a repeated call after success finds nothing.
            var names = getNewBundles(group);
            // Progress is weighted by manifest sizes: bundles of 300 and 700 bytes report 0.3
            // after the first and 1.0 after the second.
            long totalSize = 0;
            foreach (var name in names)
            {
                totalSize += _remoteManifest.bundles[name].size;
            }

            long doneSize = 0;
            if (onFileProgress != null)
            {
                onFileProgress(0, names.Count);
            }
            for (int i = 0; i < names.Count; i++)
            {
                var name = names[i];
                var info = _remoteManifest.bundles[name];
                // Each bundle is downloaded beside its cache file under a ".download" name, so the
                // cached copy stays usable until the new one is verified.
                var tempPath = cachePath(name) + ".download";
                string error = null;
                yield return download(name, tempPath, (string e) => error = e);

                // The hash is compared without regard to case, since fileHash returns lowercase
                // hex and the manifest may use either case.
                if (error == null && !string.Equals(fileHash(tempPath), info.hash, StringComparison.OrdinalIgnoreCase))
                {
                    error = "hash mismatch";
                }
                // The pass stops at the first failure; bundles finished before it stay cached and
                // recorded, and the asset map is not rebuilt.
                if (error != null)
                {
                    File.Delete(tempPath);
                    _downloadingErrors[name] = error;
                    LogError("Download of " + name + " failed: " + error);
                    onFinished(true);
                    yield break;
                }

                // A loaded old copy is dropped so the next load reads the new file.
                UnloadAssetBundle(name, false, true);
                // The cached manifest is saved after each bundle, so an interrupted pass keeps the
                // bundles it finished.
                File.Copy(tempPath, cachePath(name), true);
                File.Delete(tempPath);
                _cachedManifest.bundles[name] = info;
                File.WriteAllText(Path.Combine(CacheFolder, ManifestFileName), JsonConvert.SerializeObject(_cachedManifest, Formatting.Indented));

                doneSize += info.size;
                if (onProgress != null)
                {
                    // An empty batch or one with zero listed sizes reports 1 instead of dividing
                    // by zero.
                    onProgress(totalSize > 0 ? (float)doneSize / totalSize : 1f);
                }
                if (onFileProgress != null)
                {
                    onFileProgress(i + 1, names.Count);
                }
            }

            // The asset map is rebuilt once, after the whole batch succeeded, so new bundles
            // become visible together.
            rebuildAssetMap();
            onFinished(false);
        }

        /// <summary>
        /// GETs BaseDownloadingURL + fileName into savePath; onError gets the error, if any.
        /// </summary>
        private IEnumerator download(string fileName, string savePath, Action<string> onError)
        {
            if (string.IsNullOrEmpty(BaseDownloadingURL))
            {
                onError("BaseDownloadingURL is not set");
                yield break;
            }

            // A slash is added only when missing: a base ending in "ab" with "manifest.json"
            // yields "ab/manifest.json", and a base ending in "ab/" gives the same.
            var url = BaseDownloadingURL.EndsWith("/") ? BaseDownloadingURL + fileName : BaseDownloadingURL + "/" + fileName;
            var uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
            // UnityWebRequest timeout is in seconds, so a transfer still running after 30 seconds
            // is aborted and reported as an error.
            uwr.timeout = 30;
            // DownloadHandlerFile streams the body straight to savePath instead of holding it in
            // memory.
            uwr.downloadHandler = new DownloadHandlerFile(savePath);
            yield return uwr.SendWebRequest();

            // Network and HTTP failures give the same message; the status code is not passed on.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                onError("download of " + url + " failed");
            }
            else if (!File.Exists(savePath))
            {
                onError("nothing received from " + url);
            }
        }

        private List<string> getNewBundles(int group)
        {
            var names = new List<string>();
            if (_remoteManifest == null)
            {
                return names;
            }

            foreach (var pair in _remoteManifest.bundles)
            {
                if (!isInGroup(pair.Value, group))
                {
                    continue;
                }
                BundleInfo cached;
                // A bundle counts as new when the cache has no entry for it, its hash differs
                // (this check is case sensitive), or its file was removed from disk.
                if (!_cachedManifest.bundles.TryGetValue(pair.Key, out cached) || cached.hash != pair.Value.hash || !File.Exists(cachePath(pair.Key)))
                {
                    names.Add(pair.Key);
                }
            }
            return names;
        }

        private static bool isInGroup(BundleInfo info, int group)
        {
            // The All value matches every bundle, including ones whose group string names no enum
            // member.
            if (group == (int)ValriZoFlow.AssetbundleGroup.All)
            {
                return true;
            }
            ValriZoFlow.AssetbundleGroup bundleGroup;
            // The group string must parse to an AssetbundleGroup member whose value equals the
            // requested int; an empty or unknown string never matches.
            return Enum.TryParse(info.group, out bundleGroup) && (int)bundleGroup == group;
        }

        /// <summary>
        /// Settings.Assets lists the assets of every downloaded bundle, then those of the built-in
        /// bundles that were not downloaded.
        /// </summary>
        private void rebuildAssetMap()
        {
            // The map is rebuilt from scratch, so assets of bundles whose cache file was deleted
            // drop out.
            Settings.Assets.Clear();
            var mapped = new HashSet<string>();
            foreach (var pair in _cachedManifest.bundles)
            {
                if (!File.Exists(cachePath(pair.Key)))
                {
                    continue;
                }
                mapped.Add(pair.Key);
                foreach (var asset in pair.Value.assets)
                {
                    addAsset(asset, pair.Key);
                }
            }

            if (!Directory.Exists(BuiltInFolder))
            {
                return;
            }
            foreach (var folder in Directory.GetDirectories(BuiltInFolder))
            {
                // Folder names are lowercased so they match the cache keys recorded in mapped; a
                // downloaded bundle hides the built-in folder of the same name.
                var bundleName = Path.GetFileName(folder).ToLowerInvariant();
                if (mapped.Contains(bundleName))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    // Paths are made relative to the bundle folder with forward slashes, so
                    // "Textures\Hero.png" becomes "Textures/Hero.png", the same form the manifest
                    // uses.
                    addAsset(Path.GetRelativePath(folder, file).Replace('\\', '/'), bundleName);
                }
            }
        }

        private static void addAsset(string assetPath, string bundleName)
        {
            var slash = assetPath.IndexOf('/');
            // The text before the first slash is the category: "Textures/Hero.png" goes under
            // "Textures", while a path with no slash or a leading slash is skipped.
            if (slash > 0)
            {
                Settings.Assets.Add(assetPath.Substring(0, slash), assetPath, bundleName);
            }
        }

        private static string cachePath(string assetBundleName)
        {
            return Path.Combine(CacheFolder, assetBundleName);
        }

        private static string fileHash(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                // BitConverter gives "AB-01" style text; removing dashes and lowercasing turns it
                // into "ab01", the form compared with the manifest hash.
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
