// Stands in for Unity's AssetBundleManifest: the list of bundles a bundle build holds.
namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		private readonly string[] _bundles;

		public AssetBundleManifest(string[] assetBundleNames)
		{
			_bundles = (string[])assetBundleNames.Clone();
		}

		public string[] GetAllAssetBundles()
		{
			return (string[])_bundles.Clone();
		}
	}
}
