namespace AssetBundles.Manager
{
    /// <summary>
    /// Where each asset lives: category -> file name -> bundle name. AssetBundleManager rebuilds it
    /// from the bundles it can load (the downloaded cache and the built-in copy).
    /// </summary>
    public static class Settings
    {
        public static CategoryAssetMap Assets = new CategoryAssetMap();
    }
}
