using System;
using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// Opens the SDK's pay page. There is no in-app web view here, so the page opens in the system
/// browser through Application.OpenURL; the fail-callback scheme and onClose are never reached.
/// </summary>
public class ArkWebview : ArkSingletonBehavior<ArkWebview>
{
	public void LoadWithActivity(string url, string failCallbackUrl, Action<string> onClose)
	{
		ArkDebug.Log("ArkWebview.LoadWithActivity: " + url);
		Application.OpenURL(url);
	}
}
// ============================================================================
} // end of namespace Ark
