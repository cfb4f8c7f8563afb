/*
 * Converts the running player platform into the platform name used for asset bundles. Only
 * Android, iOS, WebGL, Windows and OSX players are covered. Every other RuntimePlatform value,
 * including the editor ones, yields null, so callers must handle that case.
 */
using UnityEngine;

namespace AssetBundles.Manager
{
    public class Utility
    {
        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        private static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";

                case RuntimePlatform.WindowsPlayer:
                    return "Windows";

                case RuntimePlatform.OSXPlayer:
                    return "OSX";

                default:
                    return null;
            }
        }
    }
}
