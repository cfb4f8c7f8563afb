using System.Collections.Generic;

/// <summary>
/// Keeps the assets it loads, so each category/asset pair is read out of its bundle once.
/// </summary>
public static class AssetBundleCache
{
    private static Dictionary<string, UnityEngine.Object> _assets = new Dictionary<string, UnityEngine.Object>();

    public static T Load<T>(string category, string assetName) where T : UnityEngine.Object
    {
        var key = category + "/" + assetName;
        UnityEngine.Object asset;
        if (_assets.TryGetValue(key, out asset) && asset != null && asset is T)
        {
            return (T)asset;
        }

        var loaded = AssetLoader.Load<T>(category, assetName);
        if (loaded != null)
        {
            _assets[key] = loaded;
        }
        return loaded;
    }
}
