using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// The SDK's coroutine host and device information. StartAsync runs a routine on the SDK's
/// own GameObject, so it keeps running across scene loads and outside any MonoBehaviour.
/// </summary>
public class ArkUtility : ArkSingletonBehavior<ArkUtility>
{
	public static Coroutine StartAsync(IEnumerator routine)
	{
		return Inst.StartCoroutine(routine);
	}

	/// <summary>
	/// Round-trips the text through UTF-8, so any unpaired surrogate becomes U+FFFD and the
	/// value always encodes cleanly. null stays null.
	/// </summary>
	public static string StringToUTF8(string s)
	{
		return s == null ? null : Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(s));
	}

	public static string DeviceModel
	{
		get { return SystemInfo.deviceModel; }
	}

	public static string MacIDFV
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string Language
	{
		get { return Application.systemLanguage.ToString(); }
	}

	/// <summary>
	/// "Unknown" without a connection, "Wifi" on a local network, "4G" on a carrier network.
	/// </summary>
	public static string Network
	{
		get
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					return "Wifi";
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					return "4G";
				default:
					return "Unknown";
			}
		}
	}

	public static string BundleId
	{
		get { return Application.identifier; }
	}

	public static string GetTruncatedDeviceId(int length)
	{
		string id = SystemInfo.deviceUniqueIdentifier;
		return id.Length > length ? id.Substring(0, length) : id;
	}

	/// <summary>
	/// One "key: value" line per entry, for logging.
	/// </summary>
	public static string GetDictionaryString<K, V>(Dictionary<K, V> dict)
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<K, V> pair in dict)
			sb.Append(pair.Key).Append(": ").Append(pair.Value).Append('\n');
		return sb.ToString();
	}
}

/// <summary>
/// Lets a routine start itself on the SDK's host: routine.StartAsync().
/// </summary>
public static class ArkUtilityExtensions
{
	public static Coroutine StartAsync(this IEnumerator routine)
	{
		return ArkUtility.StartAsync(routine);
	}
}
// ============================================================================
} // end of namespace Ark
