/*
 * Holds app-wide state for the lobby client as a dynamic singleton: login data persisted in
 * PlayerPrefs, lazily fetched UI handlers, the local Config and the LobbyConfig downloaded at
 * startup. DownloadLobbyConfig must report success before IsNeedForceUpdate, OpenDownloadAppUrl or
 * GetAssetBundleUrl read lobbyConfig. GameCmdError turns server error codes into popups, several
 * of which call ReStart. Update shows a quit confirmation on Escape. The Unity pause and quit
 * callbacks forward pause events and close the session length log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using Ark;
using AssetBundles.Manager;
using VeldaNo;

namespace VeldaNo
{
    public class GameManager : ValriZo.ISingletonMonoDynamic<GameManager>
    {
        /// <summary>
        /// Raised from OnApplicationPause with Unity's paused flag: true when the app goes to the
        /// background, false when it resumes.
        /// </summary>
        public event Action<bool> OnAppPause;

        // Log紀錄
        private SessionLengthLog sessionLengthLog;

        /// <summary>
        /// Maps server keys to URLs; GetServerType compares ServerUrl with its values and reads the
        /// matching key.
        /// </summary>
        public Dictionary<string, string> ServerUrlDic;

        [SerializeField]
        private Config localConfig;
        public Config LocalConfig { get { return localConfig; } }
        public DebugUI DebugUI;

        [SerializeField]
        private Reporter reporterPrefab;

        /// <summary>
        /// Null until downloadLobbyConfig succeeds; IsNeedForceUpdate, OpenDownloadAppUrl and
        /// GetAssetBundleUrl dereference it, so DownloadLobbyConfig must have reported true first.
        /// </summary>
        private LobbyConfig lobbyConfig;
        public LobbyConfig LobbyConfig { get { return lobbyConfig; } }

        private StoreShortcutHandler storeShortcut = null;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public StoreShortcutHandler StoreShortcut
        {
            get
            {
                if (storeShortcut == null)
                {
                    storeShortcut = new StoreShortcutHandler();
                }
                return storeShortcut;
            }
        }

        private InputMgr inputMgr;
        /// <summary>
        /// True while the quit confirmation from Update is open, so repeated Escape presses do not
        /// open another one; both popup buttons reset it.
        /// </summary>
        private bool isAskEscaping = false;

        // ------ Save for the next time login -------
        private const string SD5_PLAYER_ID = "SD5PlayerID";
        /// <summary>
        /// Each setter in this block writes PlayerPrefs and calls Save at once, so the value
        /// survives an abrupt exit; getters return the given default when the key was never
        /// written.
        /// </summary>
        public string AppPlayerID
        {
            get
            {
                return PlayerPrefs.GetString(SD5_PLAYER_ID, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(SD5_PLAYER_ID, value);
                PlayerPrefs.Save();
            }
        }

        private const string IS_LOGIN_BEFORE = "SD5IsLoginBefore";
        public bool IsLoginBefore
        {
            get
            {
                return PlayerPrefs.GetInt(IS_LOGIN_BEFORE, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(IS_LOGIN_BEFORE, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        private const string CURRENT_LOGIN_TYPE = "SD5LoginType";
        /// <summary>
        /// The getter casts the stored int, defaulting to 101 when nothing was saved.
        /// </summary>
        public LandeTo.LoginType LoginType
        {
            get
            {
                return (LandeTo.LoginType)PlayerPrefs.GetInt(CURRENT_LOGIN_TYPE, 101);
            }
            set
            {
                // Only a value equal to a defined LoginType member is written; an out-of-range
                // cast value leaves the previously stored type untouched, though Save still runs.
                foreach (LandeTo.LoginType item in Enum.GetValues(typeof(LandeTo.LoginType)))
                {
                    if (value == item)
                    {
                        PlayerPrefs.SetInt(CURRENT_LOGIN_TYPE, (int)item);
                    }
                }

                PlayerPrefs.Save();
            }
        }

        private const string IS_ACC_ACTIVED = "SD5IsAccActived";
        public bool IsActiveAcc
        {
            get
            {
                return PlayerPrefs.GetInt(IS_ACC_ACTIVED, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(IS_ACC_ACTIVED, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        private const string CURRENT_LANGUAGE = "SD5CurLanguage";
        private Language curLanguage;
        private bool isLanguageChanged = true;
        /// <summary>
        /// Cached: isLanguageChanged starts true so the first get parses PlayerPrefs, and every set
        /// marks it again so the next get re-reads the saved name.
        /// </summary>
        public Language CurLanguage
        {
            get
            {
                if (isLanguageChanged)
                {
                    isLanguageChanged = false;
                    // The stored text must be a Language member name, because Enum.Parse throws
                    // otherwise; with no key saved it parses Language.none.
                    curLanguage = (Language)Enum.Parse(typeof(Language), PlayerPrefs.GetString(CURRENT_LANGUAGE, Language.none.ToString()));
                }

                return curLanguage;
            }
            set
            {
                isLanguageChanged = true;
                PlayerPrefs.SetString(CURRENT_LANGUAGE, value.ToString());
                PlayerPrefs.Save();
            }
        }

        private const string LAST_TIME_LOGIN_SERVER_URL = "SD5LastTimeLoginServerURL";
        public string LastTimeLoginServerURL
        {
            get
            {
                return PlayerPrefs.GetString(LAST_TIME_LOGIN_SERVER_URL, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(LAST_TIME_LOGIN_SERVER_URL, value);
                PlayerPrefs.Save();
            }
        }
        // -------- Save for the next time login ---------


        // ------ UI handle ---------
        private LobbyUIHandler _lobbyUI;
        /// <summary>
        /// Fetched from ArkUIMgr on first access and cached for later calls; LoginUI below works
        /// the same way.
        /// </summary>
        public LobbyUIHandler LobbyUI
        {
            get
            {
                if (_lobbyUI == null)
                {
                    _lobbyUI = ValriZo.ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby);
                }

                return _lobbyUI;
            }
        }

        private LoginUIHandler _LoginUI;
        public LoginUIHandler LoginUI
        {
            get
            {
                if (_LoginUI == null)
                {
                    _LoginUI = ValriZo.ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LoginUIHandler>(UI.LoginMenu);
                }

                return _LoginUI;
            }
        }
        // ------ UI handle ---------


        public SessionLengthLog SessionLengthLog
        {
            // Created lazily, so OnApplicationPause and OnApplicationQuit can call SetEndTime even
            // if nothing else has touched the log.
            get
            {
                if (sessionLengthLog == null)
                {
                    sessionLengthLog = new SessionLengthLog();
                }

                return sessionLengthLog;
            }
        }

        //server URL
        public string ServerUrl { get; set; }
        public float ServerPing { get; set; }

        private string gameServerKey = "game";
        /// <summary>
        /// Key looked up in ServerUrlDic by GetServerType; an entry under this key makes the type
        /// 1, and one under ProxyServerKey makes it 2.
        /// </summary>
        public string GameServerKey
        {
            get { return gameServerKey; }
        }

        private string proxyServerKey = "proxy";
        public string ProxyServerKey
        {
            get { return proxyServerKey; }
        }

        public bool IsInLobby { get; set; }

        public GameObject Background;
        public GameObject Background_Login;

        private void Start()
        {
            // DebugUI must be assigned in the inspector, since Start dereferences it to hide it.
            DebugUI.gameObject.SetActive(false);
        }

        private void Update()
        {
            // isInputMgrExist also fetches the InputMgr singleton lazily, so the Escape check is
            // skipped until one exists.
            if (isInputMgrExist() && inputMgr.IsEscape && !isAskEscaping)
            {
                // BackPreUI receives the prompt as a callback; the flag is set inside it, so it
                // stays false when the callback does not run.
                ValriZo.ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, () =>
                {
                    isAskEscaping = true;

                    // Long positional argument list: the first button (cancel, red) only clears
                    // the flag, and the second (confirm, green) clears it and quits.
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(12.ToString())
                        , null
                        , TextAnchor.MiddleCenter
                        , null
                        // 取消
                        , ValriZo.ISingleton<UIConfigMgr>.Inst.GetText_Cancel
                        , BtnBGColor.Red
                        , () =>
                        {
                            isAskEscaping = false;
                        }
                        , true
                        , "app_check"
                        // 確定
                        , ValriZo.ISingleton<UIConfigMgr>.Inst.GetText_Confirm
                        , BtnBGColor.Green
                        , () =>
                        {
                            isAskEscaping = false;
                            Application.Quit();
                        }
                        , true
                        , "app_check"
                        , false
                        , null
                        , 0f
                        , false
                        , null
                        , CommonMsgPopUIHandler.InputText.None
                        , InputField.ContentType.Standard
                        , 10
                        , string.Empty
                        , null
                        , null
                        , null
                        , TextAnchor.MiddleCenter
                        , null
                        , false
                    );
                });
            }
        }

        /// <summary>
        /// Unity calls this with true on backgrounding; only that case closes the session length,
        /// while resuming only forwards the event.
        /// </summary>
        private void OnApplicationPause(bool Paused)
        {
            if (OnAppPause != null)
                OnAppPause(Paused);
            
            // Log App Session Length
            if(Paused)
            {
                SessionLengthLog.SetEndTime();
            }
        }

        private void OnApplicationQuit()
        {
            // Records the end time again on quit, which also covers quitting without a prior
            // pause.
            SessionLengthLog.SetEndTime();
        }
        
        /// <summary>
        /// Polls the asset bundle operation once per frame in a coroutine; onFinished receives
        /// IsError(), so true means the load failed, the opposite of DownloadLobbyConfig's flag.
        /// </summary>
        public void WaitForABMgr(AssetBundleLoadAssetOperationFull operation, Action<bool> onFinished)
        {
            StartCoroutine(waitForABMgr(operation, onFinished));
        }

        // Lobby Config
        private int _lobbyConfigURLAryIndex;
        public void DownloadLobbyConfig(Action<bool> onFinished)
        {
            // Each call restarts from the first URL with a zero failure count.
            int curGetTimes = 0;
            _lobbyConfigURLAryIndex = 0;
            StartCoroutine(downloadLobbyConfig(curGetTimes, onFinished));
        }

        // 重載遊戲
        public void ReStart()
        {
            ValriZoFlow.Inst.GoTo<ValriZoFlow.WaitReset>();
        }

        // 離開遊戲
        public void Quit()
        {
            Application.Quit();
        }
        
        // 進遊戲大廳
        public void EnterLobby()
        {
            ValriZoFlow.Inst.GoTo<ValriZoFlow.Lobby>();
        }
        
        // 判斷當前版號是否低於設定值
        // return : True =  需要強制更新
        public bool IsNeedForceUpdate()
        {
            // Compares against the channel's minimum version from lobbyConfig; unlisted channels
            // use LastForceUpdateVersion. True means the local version is below that minimum.
            switch (localConfig.Channel)
            {
                case Channel.IOS:
                    return !isVersionGreater(localConfig.Version, lobbyConfig.IOSLastForceUpdateVersion);
                case Channel.AndroidWechat:
                case Channel.AndroidOfficailWebsite:
                    return !isVersionGreater(localConfig.Version, lobbyConfig.AndroidLastForceUpdateVersion);
				case Channel.GooglePlay:
					return !isVersionGreater(localConfig.Version, lobbyConfig.GooglePlayLastForceUpdateVersion);
                default:
                    return !isVersionGreater(localConfig.Version, lobbyConfig.LastForceUpdateVersion);
            }
        }

        /// <summary>
        /// Set while the popup for codes ending in 82 is shown, so repeats of that code show only
        /// one popup; its confirm handler clears it.
        /// </summary>
        private bool isShowPlayingInfo;
        // return : True-Error為Game指令錯誤
        public bool GameCmdError(JSON json, bool unKnowErrorRestart = true)
        {
            // Only the last two characters of error.code are compared, so for example "1082" and
            // "82" both take the first branch; codes of one character or less, and unmatched ones,
            // fall through to the unKnowErrorRestart handling.
            JSON errorJson = json.ToJSON("error");
            string errorCodeStr = errorJson.ToString("code");
            char[] errorCodeOfChars = errorCodeStr.ToCharArray();

            if (errorCodeOfChars.Length > 1)
            {
                char errorCodeDecimalDigits = errorCodeOfChars[errorCodeOfChars.Length - 1];
                char errorCodeTensDigits = errorCodeOfChars[errorCodeOfChars.Length - 2];

                if (errorCodeTensDigits == '8' && errorCodeDecimalDigits == '2')
                {
                    // Repeated codes ending in 82 while the popup is open still return true but
                    // show nothing new; on confirm the game restarts only when IsInLobby is set.
                    if (!isShowPlayingInfo)
                    {
                        isShowPlayingInfo = true;
                        ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(27.ToString())
                        , () =>
                        {
                            isShowPlayingInfo = false;
                            if (this.IsInLobby == true)
                            {
                                ReStart();
                            }
                        }
                        , null);
                    }
                    return true;
                }
                else if (errorCodeTensDigits == '9' && errorCodeDecimalDigits == '0')//維修30分鐘中
                {
                    ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.HideAll();
                    // Appends the raw code in brackets to the message.
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg
                        , ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(41.ToString()) + "\n[" + errorCodeStr + "]"
                        , () =>
                        {
                            ReStart();
                        }
                        , null);
                    return true;
                }
                else if (errorCodeTensDigits == '9' && errorCodeDecimalDigits == '1')//版本需要更新
                {
                    ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.HideAll();
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(11.ToString())
                        , () =>
                        {
                            // Opens the store page for this channel before restarting; for
                            // channels that OpenDownloadAppUrl does not list, only the restart
                            // happens.
                            OpenDownloadAppUrl();
                            ReStart();
                        }
                        , null);
                    return true;
                }
                else if (errorCodeTensDigits == '9' && errorCodeDecimalDigits == '6')
                {
                    ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.HideAll();
                    // Passes null text and a null action for the first button slot, so only the
                    // confirm slot restarts the game.
                    ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ValriZo.ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(106.ToString())
                        , null
                        , TextAnchor.MiddleCenter
                        , null
                        , null
                        , BtnBGColor.Red
                        , null
                        , true
                        , "app_check"
                        // 確定
                        , ValriZo.ISingleton<UIConfigMgr>.Inst.GetText_Confirm
                        , BtnBGColor.Green
                        , () =>
                        {
                            ReStart();
                        }
                        , true
                        , "app_check"
                        , false
                        , null
                        , 0f
                        , false
                        , null
                        , CommonMsgPopUIHandler.InputText.None
                        , InputField.ContentType.Standard
                        , 10
                        , string.Empty
                        , null
                        , null
                        , null
                        , TextAnchor.MiddleCenter
                        , null
                        , false
                    );
                    return true;
                }

            }

            // Handled codes return true regardless of this flag; it only decides whether an
            // unrecognised code shows the generic restart popup (true) or is left to the caller
            // (false).
            if (unKnowErrorRestart)
            {
                ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.HideAll();
                ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Subscribe and unsubscribe in pairs: a C# event keeps one entry per +=, so registering
        /// twice would show the popup twice on a timeout.
        /// </summary>
        public void RegisterWaitingUITimeout()
        {
            ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.OnTimeout += waitingUITimeout;
        }

        public void UnRegisterWaitingUITimeout()
        {
            ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.OnTimeout -= waitingUITimeout;
        }

        /// <summary>
        /// Returns true when local is greater than or equal to target, comparing major, then minor,
        /// then hotfix, with local major 0 treated as a development build that always passes.
        /// Example: local 1.2.3 against target 1.2.5 has equal majors and minors and 3 &lt; 5, so
        /// it returns false and IsNeedForceUpdate returns true; 1.3.0 against 1.2.5 returns true at
        /// the minor step.
        /// </summary>
        private bool isVersionGreater(string localVer, string targetVer)
        {
            string[] localArray = localVer.Split(new char[] { '.' });
            string[] targetArray = targetVer.Split(new char[] { '.' });

            int localVersionNumber = 0;
            int targetVersionNumber = 0;
            // Each string needs at least three dot-separated parts or the index reads throw; a
            // part that is not an integer counts as 0 through TryParse.
            int.TryParse(localArray[0], out localVersionNumber);
            int.TryParse(targetArray[0], out targetVersionNumber);

            int localAppTypeNumber = 0;
            int targetAppTypeNumber = 0;
            int.TryParse(localArray[1], out localAppTypeNumber);
            int.TryParse(targetArray[1], out targetAppTypeNumber);

            int localHotfixNumber = 0;
            int targetHotfixNumber = 0;
            int.TryParse(localArray[2], out localHotfixNumber);
            int.TryParse(targetArray[2], out targetHotfixNumber);

            if (localVersionNumber == 0)
            {
                Debug.Log("此為開發版本");
                return true;
            }
            else if (localVersionNumber > targetVersionNumber)
            {
                Debug.Log("版本超前");
                return true;
            }
            else if (localVersionNumber == targetVersionNumber)
            {
                if (localAppTypeNumber > targetAppTypeNumber)
                {
                    Debug.Log("版本超前");
                    return true;
                }
                else if (localAppTypeNumber == targetAppTypeNumber)
                {
                    if (localHotfixNumber >= targetHotfixNumber)
                    {
                        Debug.Log("版本超前或符合");
                        return true;
                    }
                    else
                    {
                        Debug.Log("修正錯誤版本落後");
                        return false;
                    }
                }
                else
                {
                    Debug.Log("小更新版本落後");
                    return false;
                }
            }
            else
            {
                Debug.Log("大更新版本落後");
                return false;
            }
        }

        /// <summary>
        /// Each listed channel opens its download URL from lobbyConfig; unlisted channels open
        /// nothing.
        /// </summary>
        public void OpenDownloadAppUrl()
        {
            switch (localConfig.Channel)
            {
                case Channel.IOS:
                    Application.OpenURL(lobbyConfig.IOSDownloadURL);
                    break;
                case Channel.AndroidWechat:
                case Channel.AndroidOfficailWebsite:
                    Application.OpenURL(lobbyConfig.AndroidDownloadURL);
                    break;
                case Channel.GooglePlay:
                    Application.OpenURL(lobbyConfig.GooglePlayDownloadURL);
                    break;
                default:
                    break;
            }
        }

        private IEnumerator waitForABMgr(AssetBundleLoadAssetOperationFull operation, Action<bool> onFinished)
        {
            while (!operation.IsDone())
            {
                yield return null;
            }
            
            onFinished(operation.IsError());
        }

        private IEnumerator downloadLobbyConfig(int curGetTimes, Action<bool> onFinished)
        {
            // With no network the attempt ends at once with false, and no retry is counted.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onFinished(false);
            }
            else if (localConfig.GetConfigRetryTimes == 0 || curGetTimes < localConfig.GetConfigRetryTimes)
            {
                string url = localConfig.LobbyConfigURLAry[_lobbyConfigURLAryIndex];
                Debug.Log("LobbyConfigURL : " + url);
                WWW www = new WWW(url);
                // Yielding the WWW waits until the request finishes.
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    JSON json = new JSON();
                    json.serialized = www.text;
                    // lobbyConfig is replaced only here, and onFinished(true) runs after it is
                    // set, so callers can read it straight away.
                    lobbyConfig = SD5.Serializer.Deserialize<LobbyConfig>(json.serialized, null);
                    onFinished(true);

                    Debug.Log(www.text);
                }
                else
                {
                    curGetTimes++;
                    Debug.LogWarningFormat("[Error:{0}]下載Config失敗次數{1},等待{2}秒後嘗試重新下載", www.error, curGetTimes, localConfig.GetConfigTimeout);

                    // After waiting GetConfigTimeout seconds, the index moves to the next URL,
                    // wrapping to 0 after the last, and a fresh coroutine carries the incremented
                    // count while this one ends.
                    yield return new WaitForSeconds(localConfig.GetConfigTimeout);

                    _lobbyConfigURLAryIndex++;
                    if(_lobbyConfigURLAryIndex >= localConfig.LobbyConfigURLAry.Length)
                    {
                        _lobbyConfigURLAryIndex = 0;
                    }
                    StartCoroutine(downloadLobbyConfig(curGetTimes, onFinished));
                }
            }
            else
            {
                onFinished(false);
            }
        }

        private bool isInputMgrExist()
        {
            bool isExist = true;
            if (inputMgr == null)
            {
                // The fetch is retried on each call while inputMgr is null.
                inputMgr = MonoSingleton<InputMgr>.One;
            }
            return (bool)inputMgr == isExist;
        }

        private void waitingUITimeout(int id)
        {
            // The timeout id is ignored; every timeout shows the same unknown error popup.
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
        }

        public string GetAssetBundleUrl()
        {
            string assetbundleURL = string.Empty;
            // Keyed by the local Config version; with no entry, TryGetValue leaves the string
            // null, and null is returned.
            lobbyConfig.AssetBundleUrlDic.TryGetValue(LocalConfig.Version, out assetbundleURL);
            
            Debug.Log("AssetBundle URL = " + assetbundleURL);
            
            return assetbundleURL;
        }

        public CashType GetCashType()
        {
            // WeChat and Guest logins use CNY; every other login type uses USD.
            if (LoginType == Ark.LandeTo.LoginType.WeChat || LoginType == Ark.LandeTo.LoginType.Guest)
            {
                return CashType.CNY;
            }
            else
            {
                return CashType.USD;
            }
        }

        //server type
        public int GetServerType()
        {
            // With no server map the type is 1. Otherwise the entry whose value equals ServerUrl
            // decides: key game gives 1 and proxy gives 2; a match under another key is skipped
            // and the search goes on, and no usable match gives 0.
            if (ServerUrlDic != null && ServerUrlDic.Count > 0)
            {
                foreach(KeyValuePair<string,string> item in ServerUrlDic)
                {
                    if(ServerUrl == item.Value)
                    {
                        if (item.Key == gameServerKey)
                        {
                            return 1;
                        }
                        else if (item.Key == proxyServerKey)
                        {
                            return 2;
                        }
                    }
                }

                return 0;
            }
            else
            {
                return 1;
            }
        }

        public string ChangeSpecialWord(string text)
        {
            // Only Facebook logins with simplified Chinese get the replacement, which replaces
            // every occurrence; any other combination returns text unchanged.
            if (LoginType == Ark.LandeTo.LoginType.Facebook && CurLanguage == Language.zh_Hans)
            {
                return text.Replace("全国", "全球");
            }

            return text;
        }
    }
}
