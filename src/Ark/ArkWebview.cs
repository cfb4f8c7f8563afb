using System;
using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// Opens the SDK's pay page. There is no in-app web view here, so the page opens in the system
/// browser through Application.OpenURL and the app goes to the background. When the player comes
/// back to the app (OnApplicationPause(false)), the page counts as closed without reaching the
/// fail-callback scheme: TwPay reports the purchase, whose receipt the client then has the server
/// check (receive_receipt), and onClose is called.
/// </summary>
public class ArkWebview : ArkSingletonBehavior<ArkWebview>
{
	string openUrl;
	Action<string> onClose;

	public void LoadWithActivity(string url, string failCallbackUrl, Action<string> onClose)
	{
		ArkDebug.Log("ArkWebview.LoadWithActivity: " + url);
		openUrl = url;
		this.onClose = onClose;
		Application.OpenURL(url);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused || openUrl == null)
			return;
		string url = openUrl;
		openUrl = null;
		JSON result = new JSON();
		result["pay_type"] = "TwPay";
		result["pay_url"] = url;
		ArkPay.TwPay.Inst.PurchaseSuccessCallback(result.serialized);
		if (onClose != null)
			onClose(url);
	}
}
// ============================================================================
} // end of namespace Ark
