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
/// timeout gives TimeOut. Outside sign-in services (WeChat, Facebook, Twitter, Tencent, DALVEREX)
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

	public static bool IsWXAppInstalled
	{
		get { return false; }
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
	/// Guest and Device sign in on the game server by this device's id; every other type is an
	/// outside service and ends in ThirdPartyError.
	/// </summary>
	public void Login(ArkCmdCallback callback, string gameUrl, LoginType loginType, float timeout, JSON extraLocalData, string fromId, string fromToken, string inviteCode, JSON extraData, Dictionary<LoginParam, object> loginParams)
	{
		this.gameUrl = gameUrl;
		if (loginType != LoginType.Guest && loginType != LoginType.Device)
		{
			thirdPartyFailed("login", callback, gameUrl, extraLocalData);
			return;
		}

		string type = loginType == LoginType.Guest ? "guest" : "android";
		string id = string.IsNullOrEmpty(fromId) ? SystemInfo.deviceUniqueIdentifier : fromId;
		JSON param = new JSON();
		if (loginParams != null)
		{
			foreach (KeyValuePair<LoginParam, object> pair in loginParams)
				param[pair.Key.ToString()] = pair.Value;
		}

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

	public void Bind(ArkCmdCallback callback, BindType type)
	{
		thirdPartyFailed("bind", callback, gameUrl, null);
	}

	public void GetWeChatData(ArkCmdCallback callback, string gameUrl)
	{
		thirdPartyFailed("wechat", callback, gameUrl, null);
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
	/// Fetches the WeChat user info; never reached here, because WeChat sign-in is not available.
	/// </summary>
	protected virtual IEnumerator RetreveUserInfo(string url)
	{
		yield break;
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

	private void thirdPartyFailed(string arkType, ArkCmdCallback callback, string url, JSON extraLocalData)
	{
		ArkDebug.LogWarning("LandeTo." + arkType + ": outside sign-in services are not available");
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
