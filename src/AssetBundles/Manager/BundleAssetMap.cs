/*
 * Maps each bundle name to the list of asset paths it contains. Adding to a known bundle appends
 * to its list, and the first add for a bundle creates the list. Looking up an unknown bundle logs
 * an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles.Manager
{
    public class BundleAssetMap : Dictionary<string, List<string>>
    {
        public List<string> GetAllAssetsFullPath(string bundleName)
        {
            List<string> assetFullPaths = null;
            if (TryGetValue(bundleName, out assetFullPaths))
            {
                return assetFullPaths;
            }

            Debug.LogErrorFormat("AssetBundle \"{0}\" does not exist", bundleName);
            return null;
        }

        /// <summary>
        /// Duplicate paths are not filtered out, so adding the same path twice stores it twice in
        /// that bundle's list.
        /// </summary>
        public void Add(string bundleName, string assetFullPath)
        {
            List<string> assetFullPaths = null;
            if (TryGetValue(bundleName, out assetFullPaths))
            {
                assetFullPaths.Add(assetFullPath);
            }
            else
            {
                assetFullPaths = new List<string>() { assetFullPath };
                // This binds to the dictionary's own Add, because the value is a list rather than
                // a string.
                Add(bundleName, assetFullPaths);
            }
        }
    }
}
