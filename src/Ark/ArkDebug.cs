using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// The SDK's log facade: every message goes to UnityEngine.Debug. GuiText is the optional
/// on-screen log text that ArkDebugMover moves and scales; PosX/PosY/FontSize are its reset values.
/// </summary>
public static class ArkDebug
{
	public const float PosX = 0.01f;
	public const float PosY = 0.99f;
	public const int FontSize = 14;

	public static GUIText GuiText;

	public static void Log(object msg)
	{
		Debug.Log(msg);
	}

	public static void LogWarning(object msg)
	{
		Debug.LogWarning(msg);
	}

	public static void LogError(object msg)
	{
		Debug.LogError(msg);
	}
}
// ============================================================================
} // end of namespace Ark
