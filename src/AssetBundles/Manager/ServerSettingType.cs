/*
 * Three server settings, Local, Remote and StreamingAssets, with values 0 to 2.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles.Manager
{
    public enum ServerSettingType
    {
        Local,
        Remote,
        StreamingAssets
    }
}
