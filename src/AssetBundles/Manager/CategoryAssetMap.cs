/*
 * Indexes assets by category and then by bare file name, recording the bundle that holds each one.
 * A file name registered twice in one category gets an empty bundle name, so it no longer resolves
 * to either bundle. A lookup returns an empty string when the category is missing and null when
 * the category exists but the name does not.
 */
using System.Collections.Generic;
using System.IO;

namespace AssetBundles.Manager
{
    public class CategoryAssetMap : Dictionary<string, Dictionary<string, string>>
    {
        public string GetAssetBundleName(string category, string assetFullName)
        {
            Dictionary<string, string> assetBundleMap = null;
            if (TryGetValue(category, out assetBundleMap))
            {
                string bundleName = null;
                var found = assetBundleMap.TryGetValue(assetFullName, out bundleName);
                // bundleName stays null when the file name is absent, which differs from the empty
                // string returned for an unknown category.
                return bundleName;
            }
            return string.Empty;
        }

        /// <summary>
        /// The category is ignored and the name comes back unchanged.
        /// </summary>
        public string GetAssetFullPath(string category, string assetFullName)
        {
            return assetFullName;
        }

        public void Add(string category, string fullPath, string bundleName)
        {
            Dictionary<string, string> assetBundleMap = null;
            // Only the file name is kept, so "Art/UI/Main.prefab" is stored as "Main.prefab", and
            // lookups must use that form.
            var fileName = Path.GetFileName(fullPath);

            if (!TryGetValue(category, out assetBundleMap))
            {
                assetBundleMap = new Dictionary<string, string>();
                Add(category, assetBundleMap);
            }
            //at now we will not support asset overriding.
            if (assetBundleMap.ContainsKey(fileName))
            {
                // The second registration of a name clears its entry instead of overwriting it. A
                // third finds the key and sets it empty again.
                assetBundleMap[fileName] = string.Empty;
            }
            else
            {
                assetBundleMap[fileName] = bundleName;
            }
        }



    }
}
