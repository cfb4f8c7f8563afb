using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// The SDK's host GameObject: created on first use, kept across scene loads, and the place where
/// every ArkSingletonBehavior component lives.
/// </summary>
public static class ArkObject
{
	private static GameObject host;

	public static T AddComponent<T>() where T : Component
	{
		if (host == null)
		{
			host = GameObject.Find("ArkObject");
			if (host == null)
			{
				host = new GameObject("ArkObject");
				Object.DontDestroyOnLoad(host);
			}
		}
		return host.AddComponent<T>();
	}
}
// ============================================================================
} // end of namespace Ark
