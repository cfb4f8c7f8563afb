using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ark
{
// ============================================================================
/// <summary>
/// The SDK's HTTP client to the game server: session key, sign-in and commands. Every request is
/// a JSON POST under gameUrl (/ark/getKey, /ark/login, /ark/oldPlayerLogin, /ark/cmd) run as a
/// coroutine on ArkUtility, so the callback always comes back on the frame loop. A reply is
/// {"status":"&lt;ResultStatus&gt;","data":{...}}; no reply gives NetworkError, no reply within the
/// timeout gives TimeOut. WeChat and Facebook sign in through their own app: here the server
/// stand-in stands in for that app's answer (POST {server}/signin/wechat or /signin/facebook gives an
/// access token and the user's id, for the one stand-in user of each) and for WeChat's user-info
/// address ({server}/signin/wechat/userinfo). The other outside services (Twitter, Tencent, DALVEREX)
/// are not available: such a request reports ThirdPartyError on the next frame and sends nothing.
/// </summary>
public class LandeTo
{
	public delegate void ArkCmdCallback(string arkType, ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData);

	public enum ResultStatus
	{
		Success,
		Ok,
		OK,
		NetworkError,
		TimeOut,
		InvalidToken,
		ThirdPartyError,
		ThirdPartyCancel,
	}

	/// <summary>
	/// Guest is 101: the login type a fresh install starts with (GameManager.LoginType default).
	/// </summary>
	public enum LoginType
	{
		Unknown = 0,
		Device = 1,
		Facebook = 2,
		Twitter = 3,
		Tencent = 4,
		WeChat = 5,
		DALVEREX = 6,
		Guest = 101,
	}

	public enum BindType
	{
		WeChat,
	}

	public enum LoginParam
	{
		wechatIdType,
	}

	public enum NetStatus
	{
		NotConnected,
		NoError,
		NetworkError,
		TimeOut,
	}

	public class WeChatLoginParam
	{
		public JSON UserInfo = new JSON();
		public string UserName = string.Empty;
		public string ImageUrl = string.Empty;
		public string UserId = string.Empty;
		public string AccessToken = string.Empty;
		public int Gender;
	}

	public class PlayerLoginData
	{
		public string FromType;
		public string FromId;
		public string FromToken;
		public string AutoId;
		public string InviteCode;
	}

	/// <summary>
	/// The arguments of a third-party login or bind, kept while the user info is fetched.
	/// </summary>
	public class ThirdPartyLoginInput
	{
		public delegate void LoginOrBind(ArkCmdCallback callback, string gameUrl, string fromType, string fromId, string token, float timeout, JSON extraLocalData);

		public LoginOrBind loginOrBind;
		public ArkCmdCallback callback;
		public string gameUrl;
		public float timeout;
		public JSON extraLocalData;
	}

	public const float DefaultTimeout = 15f;

	private const string keyFromType = "ArkFromType";
	private const string keyFromId = "ArkFromId";
	private const string keyFromToken = "ArkFromToken";
	private const string keyAutoId = "ArkAutoId";
	private const string keyInviteCode = "ArkInviteCode";
	private const string keyArkId = "ArkId";

	/// <summary>
	/// The WeChat app is stood in by the server stand-in, so it is always there.
	/// </summary>
	public static bool IsWXAppInstalled
	{
		get { return true; }
	}

	public string Platform { get; set; }
	public string gameUrl { get; private set; }
	public string ArkId { get; private set; }
	public string AutoId { get { return autoId; } }
	public bool IsNewPlayer { get; private set; }
	public NetStatus NetworkStatus { get; private set; }

	protected WeChatLoginParam wechatParam = new WeChatLoginParam();
	protected ThirdPartyLoginInput lastThirdPartyLoginInputParameter;
	protected string fromType;
	protected string fromId;
	protected string fromToken;
	protected string autoId;
	protected string inviteCode;

	private string arkToken;
	private string arkKey;
	private int snCount;

	public LandeTo()
	{
		LoadPlayerData();
		ArkId = PlayerPrefs.GetString(keyArkId, string.Empty);
		NetworkStatus = NetStatus.NotConnected;
	}

	// ========================================================================
	// Session and sign-in
	// ========================================================================
	public void getKey(ArkCmdCallback callback, string gameUrl, JSON extraLocalData, float timeout)
	{
		this.gameUrl = gameUrl;
		JSON body = new JSON();
		body["platform"] = Platform;
		post("/ark/getKey", body, "getKey", null, timeout, extraLocalData, callback, data => arkKey = data.ToString("key"));
	}

	/// <summary>
	/// Guest and Device sign in on the game server by this device's id, WeChat and Facebook by the
	/// id and token their app answers; every other type is an outside service and ends in
	/// ThirdPartyError.
	/// </summary>
	public void Login(ArkCmdCallback callback, string gameUrl, LoginType loginType, float timeout, JSON extraLocalData, string fromId, string fromToken, string inviteCode, JSON extraData, Dictionary<LoginParam, object> loginParams)
	{
		this.gameUrl = gameUrl;
		JSON param = new JSON();
		if (loginParams != null)
		{
			foreach (KeyValuePair<LoginParam, object> pair in loginParams)
				param[pair.Key.ToString()] = pair.Value;
		}

		if (loginType == LoginType.WeChat || loginType == LoginType.Facebook)
		{
			askThirdPartyApp(loginType, (cb, url, type, id, token, time, extra) => login(cb, loginType, type, id, token, inviteCode, param, time, extra), callback, gameUrl, timeout, extraLocalData);
			return;
		}
		if (loginType != LoginType.Guest && loginType != LoginType.Device)
		{
			thirdPartyFailed("login", callback, gameUrl, extraLocalData);
			return;
		}

		login(callback, loginType, loginType == LoginType.Guest ? "guest" : "android", string.IsNullOrEmpty(fromId) ? SystemInfo.deviceUniqueIdentifier : fromId, fromToken, inviteCode, param, timeout, extraLocalData);
	}

	private void login(ArkCmdCallback callback, LoginType loginType, string type, string id, string fromToken, string inviteCode, JSON param, float timeout, JSON extraLocalData)
	{
		JSON body = new JSON();
		body["platform"] = Platform;
		body["login_type"] = (int)loginType;
		body["device_id"] = SystemInfo.deviceUniqueIdentifier;
		body["from_type"] = type;
		body["from_id"] = id;
		body["from_token"] = fromToken;
		body["params"] = param;
		post("/ark/login", body, "login", null, timeout, extraLocalData, callback, data =>
		{
			this.fromType = type;
			this.fromId = id;
			this.fromToken = fromToken;
			this.inviteCode = inviteCode;
			onLogin(data);
		});
	}

	/// <summary>
	/// Signs in again with the account saved by the last login.
	/// </summary>
	public void OldPlayerLogin(ArkCmdCallback callback, string gameUrl, float timeout, JSON extraLocalData)
	{
		this.gameUrl = gameUrl;
		JSON body = new JSON();
		body["platform"] = Platform;
		body["auto_id"] = autoId;
		body["ark_id"] = ArkId;
		body["device_id"] = SystemInfo.deviceUniqueIdentifier;
		post("/ark/oldPlayerLogin", body, "oldPlayerLogin", null, timeout, extraLocalData, callback, onLogin);
	}

	/// <summary>
	/// Sets the WeChat user that the WeChat app answers on the signed-in account (/ark/bind).
	/// </summary>
	public void Bind(ArkCmdCallback callback, BindType type)
	{
		askThirdPartyApp(LoginType.WeChat, (cb, url, fromType, fromId, token, timeout, extra) =>
		{
			JSON body = new JSON();
			body["ark_id"] = ArkId;
			body["ark_token"] = arkToken;
			body["from_type"] = fromType;
			body["from_id"] = fromId;
			body["from_token"] = token;
			post("/ark/bind", body, "bind", null, timeout, extra, cb, null);
		}, callback, gameUrl, DefaultTimeout, null);
	}

	/// <summary>
	/// Asks the WeChat app for its user and reads the user info into GetWeChatParam(); reports OK.
	/// </summary>
	public void GetWeChatData(ArkCmdCallback callback, string gameUrl)
	{
		askThirdPartyApp(LoginType.WeChat, (cb, url, fromType, fromId, token, timeout, extra) =>
			ArkUtility.StartAsync(reply("wechat", ResultStatus.OK, wechatParam.UserInfo, null, null, extra, cb)), callback, gameUrl, DefaultTimeout, null);
	}

	public WeChatLoginParam GetWeChatParam()
	{
		return wechatParam;
	}

	/// <summary>
	/// Drops the session key, so the next getKey opens a new session (used when switching server).
	/// </summary>
	public void ClearArkKey()
	{
		arkKey = null;
	}

	public void SavePlayerData()
	{
		PlayerPrefs.SetString(keyFromType, fromType);
		PlayerPrefs.SetString(keyFromId, fromId);
		PlayerPrefs.SetString(keyFromToken, fromToken);
		PlayerPrefs.SetString(keyAutoId, autoId);
		PlayerPrefs.SetString(keyInviteCode, inviteCode);
		PlayerPrefs.Save();
	}

	public PlayerLoginData LoadPlayerData()
	{
		fromType = PlayerPrefs.GetString(keyFromType, string.Empty);
		fromId = PlayerPrefs.GetString(keyFromId, string.Empty);
		fromToken = PlayerPrefs.GetString(keyFromToken, string.Empty);
		autoId = PlayerPrefs.GetString(keyAutoId, string.Empty);
		inviteCode = PlayerPrefs.GetString(keyInviteCode, string.Empty);

		PlayerLoginData data = new PlayerLoginData();
		data.FromType = fromType;
		data.FromId = fromId;
		data.FromToken = fromToken;
		data.AutoId = autoId;
		data.InviteCode = inviteCode;
		return data;
	}

	/// <summary>
	/// Fetches the WeChat user info, then replays the last third-party login or bind (LandeTo_SD5).
	/// </summary>
	protected virtual IEnumerator RetreveUserInfo(string url)
	{
		yield break;
	}

	/// <summary>
	/// The outside app's answer to a sign-in (stood in by the server stand-in): an access token and
	/// the user's id. WeChat then reads the user info, which carries on with loginOrBind; Facebook
	/// carries on at once. No answer ends in ThirdPartyError.
	/// </summary>
	private void askThirdPartyApp(LoginType loginType, ThirdPartyLoginInput.LoginOrBind loginOrBind, ArkCmdCallback callback, string gameUrl, float timeout, JSON extraLocalData)
	{
		ThirdPartyLoginInput input = new ThirdPartyLoginInput();
		input.loginOrBind = loginOrBind;
		input.callback = callback;
		input.gameUrl = gameUrl;
		input.timeout = timeout;
		input.extraLocalData = extraLocalData;
		lastThirdPartyLoginInputParameter = input;
		ArkUtility.StartAsync(thirdPartyAnswer(loginType == LoginType.WeChat ? "wechat" : "facebook", input));
	}

	private IEnumerator thirdPartyAnswer(string service, ThirdPartyLoginInput input)
	{
		string url = new Uri(new Uri(input.gameUrl), "/signin/" + service).ToString();
		ArkConnModule connModule = new ArkConnModule(url, "{}", input.timeout);
		yield return connModule;

		JSON answer = new JSON();
		if (connModule.error == null && !connModule.isTimeOut)
			answer.serialized = connModule.text;
		string token = answer.ToString("access_token");
		if (string.IsNullOrEmpty(token))
		{
			thirdPartyFailed(service, input.callback, url, input.extraLocalData);
			yield break;
		}

		if (service == "wechat")
		{
			wechatParam.AccessToken = token;
			yield return RetreveUserInfo(url + "/userinfo?access_token=" + token + "&openid=" + answer.ToString("openid"));
		}
		else
		{
			input.loginOrBind(input.callback, input.gameUrl, service, answer.ToString("id"), token, input.timeout, input.extraLocalData);
		}
	}

	// ========================================================================
	// Commands
	// ========================================================================
	public void SendCmd(string arkType, string cmdName, JSON cmdData, ArkCmdCallback callback, string sn = null, float timeout = DefaultTimeout, JSON arkExtraLocalData = null)
	{
		sendCmd(arkType, cmdName, cmdData, callback, sn, timeout, arkExtraLocalData, false);
	}

	/// <summary>
	/// A direct command: the server answers it without a signed-in account.
	/// </summary>
	public void SendDrtCmd(string arkType, string cmdName, JSON cmdData, ArkCmdCallback callback, string sn = null, float timeout = DefaultTimeout, JSON arkExtraLocalData = null)
	{
		sendCmd(arkType, cmdName, cmdData, callback, sn, timeout, arkExtraLocalData, true);
	}

	private void sendCmd(string arkType, string cmdName, JSON cmdData, ArkCmdCallback callback, string sn, float timeout, JSON arkExtraLocalData, bool direct)
	{
		JSON body = new JSON();
		body["ark_type"] = arkType;
		body["cmd"] = cmdName;
		body["data"] = cmdData ?? new JSON();
		body["sn"] = sn ?? "sn" + (++snCount);
		body["ark_id"] = ArkId;
		body["ark_token"] = arkToken;
		body["direct"] = direct;
		post("/ark/cmd", body, arkType, (string)body["sn"], timeout, arkExtraLocalData, callback, null);
	}

	// ========================================================================
	// Transport
	// ========================================================================
	private void onLogin(JSON data)
	{
		ArkId = data.ToString("ark_id");
		arkToken = data.ToString("ark_token");
		autoId = data.ToString("auto_id");
		IsNewPlayer = data.ToBoolean("is_new_player");
		PlayerPrefs.SetString(keyArkId, ArkId);
		SavePlayerData();
	}

	protected void thirdPartyFailed(string arkType, ArkCmdCallback callback, string url, JSON extraLocalData)
	{
		ArkDebug.LogWarning("LandeTo." + arkType + ": the outside sign-in service did not answer");
		ArkUtility.StartAsync(reply(arkType, ResultStatus.ThirdPartyError, new JSON(), null, ArkConnModule.Failed(url, "ThirdPartyError"), extraLocalData, callback));
	}

	private IEnumerator reply(string arkType, ResultStatus status, JSON arkData, string sn, ArkConnModule connModule, JSON extraLocalData, ArkCmdCallback callback)
	{
		yield return null;
		if (callback != null)
			callback(arkType, status, arkData, sn, connModule, extraLocalData);
	}

	private void post(string path, JSON body, string arkType, string sn, float timeout, JSON extraLocalData, ArkCmdCallback callback, Action<JSON> onSuccess)
	{
		ArkUtility.StartAsync(postAsync(gameUrl.TrimEnd('/') + path, body.serialized, arkType, sn, timeout, extraLocalData, callback, onSuccess));
	}

	private IEnumerator postAsync(string url, string body, string arkType, string sn, float timeout, JSON extraLocalData, ArkCmdCallback callback, Action<JSON> onSuccess)
	{
		ArkConnModule connModule = new ArkConnModule(url, body, timeout);
		yield return connModule;

		ResultStatus status = ResultStatus.NetworkError;
		JSON arkData = new JSON();
		if (connModule.isTimeOut)
		{
			status = ResultStatus.TimeOut;
			NetworkStatus = NetStatus.TimeOut;
		}
		else if (connModule.error != null)
		{
			NetworkStatus = NetStatus.NetworkError;
		}
		else
		{
			NetworkStatus = NetStatus.NoError;
			try
			{
				JSON result = new JSON();
				result.serialized = connModule.text;
				status = (ResultStatus)Enum.Parse(typeof(ResultStatus), result.ToString("status"));
				arkData = result.ToJSON("data") ?? arkData;
			}
			catch (Exception e)
			{
				status = ResultStatus.NetworkError;
				ArkDebug.LogError("LandeTo: unreadable reply from " + url + ": " + e.Message);
			}
		}

		if (status == ResultStatus.Success && onSuccess != null)
			onSuccess(arkData);
		if (callback != null)
			callback(arkType, status, arkData, sn, connModule, extraLocalData);
	}
}
// ============================================================================
} // end of namespace Ark
