/*
 * Loads one asset synchronously in the constructor: asks AssetBundleManager.One for the bundle,
 * then reads the asset by name and type. Once built it is done, so a coroutine yielding on it does
 * not wait; IsError tells whether the bundle or the asset was missing.
 */
using UnityEngine;

namespace AssetBundles.Manager
{
    /// <summary>
    /// Loads one asset out of a bundle through the manager; failed when the bundle or the asset is missing.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadOperation
    {
        protected Object m_Asset;
        protected string m_Error;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            var manager = AssetBundleManager.One;
            manager.LoadAssetBundle(bundleName, false);
            var bundle = manager.GetLoadedAssetBundle(bundleName, out m_Error);
            if (bundle != null)
            {
                m_Asset = bundle.m_AssetBundle.LoadAsset(assetName, type);
                // A missing asset sets m_Error, which is what makes IsError true.
                if (m_Asset == null)
                {
                    m_Error = "There is no asset with name \"" + assetName + "\" in " + bundleName;
                }
            }
        }

        public override bool IsDone()
        {
            return true;
        }

        public override bool IsError()
        {
            return !string.IsNullOrEmpty(m_Error);
        }
    }
}
