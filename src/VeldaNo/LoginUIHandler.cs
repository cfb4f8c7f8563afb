/*
 * Drives a Unity login screen, from its first connection to the server through to entering the
 * lobby or the arcade login view. When the window is about to show, onShowBefore resets the
 * connection state and calls getServerUrlProcess. That method is a step machine that each async
 * callback re-enters, in this order: plain connect, ask for the server URL, connect to that URL
 * (probing a game and a proxy server for delay), then fetch the login methods and draw the
 * buttons. Each button handler adds a one-shot LobbyClient.OnLogin callback and calls login. On
 * success, SendUpdateAppInfo runs, and its callback uses the _enterLobby and _enterArcadeLogin
 * flags to pick where to go next. Every callback removes itself first and hides the waiting UI
 * stored in waitingID.
 */
using ValriZo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using static Ark.LandeTo;
using VeldaNo;

namespace VeldaNo
{
    /// <summary>
    /// Component on the login window; it holds its own LoginSystem, BackendLogSystem and
    /// PlayerSystem, created in Awake and released in OnDestroy.
    /// </summary>
    public class LoginUIHandler : MonoBehaviour
    {
        //UI
        [SerializeField]
        private WindowHandler window = null;

        [SerializeField]
        private GameObject logoutBtn;

        [SerializeField]
        private GameObject enterArcadeLoginBtn;

        [SerializeField]
        private GameObject guestLoginBtn;

        [SerializeField]
        private GameObject wechatLoginBtn;

        [SerializeField]
        private GameObject fbLoginBtn;

        [SerializeField]
        private GameObject enterLobbyBtn;

        [SerializeField]
        private Text appPlayerIDText;

        [SerializeField]
        private Text versionText;


        //邏輯
        private int onlyConnectTimes = 0;
        /// <summary>
        /// Set once the first plain connection succeeds; getServerUrlProcess uses it to decide
        /// whether to connect before asking for the server URL.
        /// </summary>
        private bool isConnect = false;
        /// <summary>
        /// Failed connects to the chosen server URL, counted against LoginRetryTimes in
        /// onOnlyConnectAfterCheckServer.
        /// </summary>
        private int onlyConnectRealServerTimes = 0;
        /// <summary>
        /// True once the chosen server URL is connected and accepted; until then
        /// getServerUrlProcess keeps calling Init and OnlyConnect on GameManager.ServerUrl.
        /// </summary>
        private bool isConnectRealServer = false;
        private int getServerUrlTimes = 0;
        /// <summary>
        /// Login methods sent by the server. Null means they have not been fetched yet, and
        /// getServerUrlProcess reads null as "request them next". Their order matters, because
        /// element 0 becomes the default LoginType.
        /// </summary>
        private LoginMethod[] curLoginMethods;
        /// <summary>
        /// Failed login attempts since the last button press; the press, or a confirm on the
        /// give-up popup, sets it back to 0.
        /// </summary>
        private int loginTimes = 0;
        private bool isLogin = false;
        /// <summary>
        /// Handle of the most recent waiting UI. Each Show overwrites it, so each callback hides
        /// only the last one shown.
        /// </summary>
        private int waitingID = -1;
        /// <summary>
        /// Cached across PlayerPrefs.DeleteAll in DeleteData so these two PlayerPrefs-backed flags
        /// can be written back after the wipe.
        /// </summary>
        private bool _isStoreExist = false;
        private bool _isFirstAccess = false;
        private LoginSystem _loginSystem;
        private BackendLogSystem _backendLogSystem;
        private PlayerSystem _playerSystem;


        /// <summary>
        /// Popup shown at the end of the step chain when the server returned activity entries;
        /// OnPopWindowHide closes it.
        /// </summary>
        [SerializeField]
        private LoginPopUIHandler PopWindow = null;
        [SerializeField]
        private ScrollViewSnap activityScrollRect = null;
        [SerializeField]
        private Transform activityRoot = null;
        [SerializeField]
        private GamePool activityPool = null;
        /// <summary>
        /// Activity entries from the check-server reply; each non-empty string becomes one pooled
        /// ActivityUI.
        /// </summary>
        private List<string> curActivityData;
        /// <summary>
        /// Activity UIs already spawned. onCheckServer builds them only while this is empty, so
        /// showing the window again does not add duplicates.
        /// </summary>
        private List<ActivityUI> curActivityUIs = new List<ActivityUI>();

        //檢查伺服器延遲參數
        private bool needConnectCheck = false;
        /// <summary>
        /// Set once the delay probe has reached a decision; after that, connect results take the
        /// plain success-or-retry path.
        /// </summary>
        private bool ConnectChecked = false;
        private string gameServerUrl = string.Empty;
        private string proxyServerUrl = string.Empty;
        /// <summary>
        /// False until the first slow probe, which swaps GameManager.ServerUrl to the other server;
        /// the second slow probe then compares the two recorded times.
        /// </summary>
        private bool changeServer = false;
        /// <summary>
        /// Timestamp taken just before OnlyConnect on the chosen server;
        /// onOnlyConnectAfterCheckServer subtracts it to get the connect delay.
        /// </summary>
        private double cmdSendTime = 0f;
        /// <summary>
        /// Recorded delay for each server. The probe compares them to choose between the two when
        /// both are slower than the threshold.
        /// </summary>
        private float gameServerConnectTime;
        private float proxyServerConnectTime;

        /// <summary>
        /// Where onUpdateAppInfo should go after a successful login; only one is set per login
        /// path, and both are cleared once the app-info reply arrives.
        /// </summary>
        private bool _enterLobby = false;
        private bool _enterArcadeLogin = false;

        //function
        //=====================================================================================================
        private void Awake()
        {
            // The systems are created here, not in Start, so they exist before any window event or
            // button handler can use them.
            _loginSystem = new LoginSystem();
            _backendLogSystem = new BackendLogSystem();
            _playerSystem = new PlayerSystem();
        }

        /// <summary>
        /// Subscribing in Start means the step chain begins each time the window raises
        /// OnShowBefore; the scroll view is set up before any activity page is added.
        /// </summary>
        private void Start()
        {
            window.OnShowBefore += onShowBefore;
            window.OnHideBefore += onHideBefore;

            activityScrollRect.Init();
        }

        /// <summary>
        /// Unsubscribes from the window and clears every callback on the three systems, so a reply
        /// arriving later cannot reach this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnHideBefore -= onHideBefore;
            _loginSystem.ClearAllCallback();
            _loginSystem = null;
            _backendLogSystem.ClearAllCallback();
            _backendLogSystem = null;
            _playerSystem.ClearAllCallback();
            _playerSystem = null;
        }

        /// <summary>
        /// Reads the two flags that must survive a PlayerPrefs wipe; it has to run before
        /// DeleteAll.
        /// </summary>
        private void CachePlayerPref()
        {
            _isStoreExist = ValriZoFlow.Inst.IsStoreBundleCheck();
            _isFirstAccess = ValriZoFlow.Inst.IsFirstTimeDownload();
        }

        /// <summary>
        /// Writes the cached flags back after the wipe. The first-download marker is set only when
        /// the cached value was false, and the store-bundle key only when the cached value was
        /// true.
        /// </summary>
        private void RewritePlayerPref()
        {
            if (!_isFirstAccess)
            {
                ValriZoFlow.Inst.SetFirstTimeDownload();
            }
            if (_isStoreExist)
            {
                ValriZoFlow.Inst.SetStoreBundleKey();
            }
        }

        /// <summary>
        /// Logs out by wiping PlayerPrefs while keeping the current language and the two cached
        /// flags, then redraws the buttons and restarts through GameManager. The order matters:
        /// caching comes before DeleteAll, and the language is set back after it.
        /// </summary>
        public void DeleteData()
        {
            Language curLang = ISingletonMonoDynamic<GameManager>.Inst.CurLanguage;
            CachePlayerPref();
            PlayerPrefs.DeleteAll();
            RewritePlayerPref();
            ISingletonMonoDynamic<GameManager>.Inst.CurLanguage = curLang;
            refreshUI();
            ISingletonMonoDynamic<GameManager>.Inst.ReStart();
        }

        /// <summary>
        /// Public entry that behaves exactly like pressing the enter-lobby button.
        /// </summary>
        public void EnterLobby()
        {
            OnClick_EnterLobby();
        }

        #region keyevent
        /// <summary>
        /// Asks for confirmation; only the confirm button calls DeleteData, and cancel does
        /// nothing.
        /// </summary>
        public void OnClick_Logout()
        {
            string content = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LoginConfig, 7.ToString());//是否確定登出？
            string cancelMsg = ISingleton<UIConfigMgr>.Inst.GetText_Cancel;
            string confirmMsg = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;

            ISingletonMono<PopMsgUIHandler>.Inst.Show(content, showName: false, giveUpText: cancelMsg, giveUpBtnType: BtnBGColor.Red,
                okText: confirmMsg, OkBtnType: BtnBGColor.Green, OkCallback: DeleteData);
        }

        /// <summary>
        /// Login that opens the arcade login view on success. A returning player reuses the stored
        /// login. A new player gets LoginType set from the first server-provided method; with an
        /// empty list, the current LoginType stays as it is.
        /// </summary>
        public void OnClick_EnterArcadeLogin()
        {
            loginTimes = 0;
            isLogin = false;
            ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndShowArcadeLogin;

            // IsLoginBefore is set to true by a successful login in either login callback and to
            // false by the third-party-error popup.
            if (ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore)
            {
                login(true, false);
            }
            else
            {
                if (curLoginMethods.Length > 0)
                {
                    switch (curLoginMethods[0])
                    {
                        case LoginMethod.guest:
                            ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Guest;
                            break;
                        case LoginMethod.wechat:
                            ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.WeChat;
                            break;
                        case LoginMethod.facebook:
                            ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Facebook;
                            break;
                    }
                }

                login(false, false);
            }
        }

        /// <summary>
        /// Each provider button resets the attempt counter, fixes LoginType and subscribes
        /// onLoginAndEnterLobby before logging in as a new player.
        /// </summary>
        public void OnClick_GuestLogin()
        {
            loginTimes = 0;
            isLogin = false;
            ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Guest;

            ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndEnterLobby;

            login(false, false);
        }

        public void OnClick_WechatLogin()
        {
            // WeChat login starts only when the WeChat app is reported installed; otherwise a
            // config message is shown and nothing is subscribed.
            if (Ark.LandeTo.IsWXAppInstalled)
            {
                loginTimes = 0;
                isLogin = false;
                ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.WeChat;

                ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndEnterLobby;

                login(false, false);
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(5.ToString()));
            }
        }

        public void OnClick_FbLogin()
        {
            loginTimes = 0;
            isLogin = false;
            ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Facebook;

            ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndEnterLobby;

            login(false, false);
        }

        /// <summary>
        /// Reuses the stored login (oldPlayer true). login still falls back to a full Login when
        /// LobbyClient reports a new player.
        /// </summary>
        public void OnClick_EnterLobby()
        {
            loginTimes = 0;
            isLogin = false;
            ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndEnterLobby;

            login(true, false);
        }
        #endregion

        #region step
        /// <summary>
        /// Resets the connection state so the whole step chain runs again each time the window
        /// opens. Clearing ServerUrl and curLoginMethods forces a new server-URL request and a new
        /// login-method fetch.
        /// </summary>
        private void onShowBefore()
        {
            onlyConnectTimes = 0;
            onlyConnectRealServerTimes = 0;
            isConnect = false;
            ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = string.Empty;
            isConnectRealServer = false;
            curLoginMethods = null;

            logoutBtn.SetActive(false);

            getServerUrlProcess();
        }

        /// <summary>
        /// Swaps the login background for the normal background as the window hides.
        /// </summary>
        private void onHideBefore()
        {
            ISingletonMonoDynamic<GameManager>.Inst.Background.SetActive(true);
            ISingletonMonoDynamic<GameManager>.Inst.Background_Login.SetActive(false);
        }

        /// <summary>
        /// Shows a waiting UI and then picks one of three calls. If the previous login data is to
        /// be deleted, PlayerPrefs is wiped (LoginType is restored only for an old player) and a
        /// full Login follows. An old player whom LobbyClient does not mark as new uses
        /// OldPlayerLogin. Everything else uses Login with the current LoginType. The result
        /// arrives through whichever OnLogin callback the caller subscribed.
        /// </summary>
        private void login(bool oldPlayer, bool deletePreviousLoginData)
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線登入", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);

            if (deletePreviousLoginData)
            {
                LoginType loginType = ISingletonMonoDynamic<GameManager>.Inst.LoginType;
                PlayerPrefs.DeleteAll();

                if(oldPlayer)
                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = loginType;

                ISingleton<LobbyClient>.Inst.Login(ISingletonMonoDynamic<GameManager>.Inst.LoginType, ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);
            }
            else if (oldPlayer && !ISingleton<LobbyClient>.Inst.IsNewPlayer)
            {
                ISingleton<LobbyClient>.Inst.OldPlayerLogin(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);
            }
            else
            {
                ISingleton<LobbyClient>.Inst.Login(ISingletonMonoDynamic<GameManager>.Inst.LoginType, ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);
            }
        }

        /// <summary>
        /// Shows the logout, arcade and lobby buttons for a returning player; otherwise it shows
        /// one provider button per entry in curLoginMethods. It reads curLoginMethods only on the
        /// not-logged-in branch.
        /// </summary>
        private void refreshUI()
        {
            //無條件先顯示
            enterArcadeLoginBtn.SetActive(true);

            // All provider buttons start hidden so that only methods in the current list end up
            // visible; a repeated method just activates the same button again.
            guestLoginBtn.SetActive(false);
            wechatLoginBtn.SetActive(false);
            fbLoginBtn.SetActive(false);

            versionText.text = "ver " + ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.Version;

            if (ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore)
            {
                logoutBtn.SetActive(true);
                enterArcadeLoginBtn.SetActive(true);
                enterLobbyBtn.SetActive(true);
                // An empty AppPlayerID leaves the ID label blank instead of showing a bare "ID:".
                if (ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID != string.Empty)
                {
                    appPlayerIDText.text = "ID:" + ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID;
                }
                else
                {
                    appPlayerIDText.text = string.Empty;
                }
            }
            else
            {
                logoutBtn.SetActive(false);
                enterArcadeLoginBtn.SetActive(false);
                enterLobbyBtn.SetActive(false);

                for (int i = 0; i < curLoginMethods.Length; i++)
                {
                    switch (curLoginMethods[i])
                    {
                        case LoginMethod.guest:
                            guestLoginBtn.SetActive(true);
                            break;
                        case LoginMethod.wechat:
                            wechatLoginBtn.SetActive(true);
                            break;
                        case LoginMethod.facebook:
                            fbLoginBtn.SetActive(true);
                            break;
                    }
                }

                appPlayerIDText.text = string.Empty;
            }
        }

        /// <summary>
        /// Performs the first unfinished step and returns; each step's callback updates its state
        /// and calls this method again. Order: isConnect, then ServerUrl, then isConnectRealServer,
        /// then curLoginMethods, and finally the UI.
        /// </summary>
        private void getServerUrlProcess()
        {
            if (!isConnect)
            {
                // The handler is added before OnlyConnect so that even an immediate result is
                // delivered to it.
                ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnect;
                ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
            }
            else if (string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.ServerUrl))
            {
                _loginSystem.OnCheckServer += onCheckServer;
                _loginSystem.SendDrtCheckServer(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.Version);

                waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取ServerlUrl", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            }
            else if (!isConnectRealServer)
            {
                // Points LobbyClient at the URL chosen by the check-server step or by the delay
                // probe, and records the send time used to measure the delay.
                ISingleton<LobbyClient>.Inst.Init(ISingletonMonoDynamic<GameManager>.Inst.ServerUrl);

                cmdSendTime = DateTimeTools.GetUtc8CurrentTimestamp();
                //Send cmd
                ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnectAfterCheckServer;
                ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
            }
            else if (curLoginMethods == null)
            {
                _loginSystem.OnGetLoginMethod += onGetLoginMethod;
                _loginSystem.SendDrtGetLoginMethod();

                waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取得登入方式", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            }
            else
            {
                refreshUI();
                // The activity popup opens only when the check-server reply carried at least one
                // entry.
                if (curActivityData != null && curActivityData.Count > 0)
                {
                    PopWindow.Show();
                }
            }
        }

        /// <summary>
        /// Result of the first plain connect. On success it moves the chain on. On failure it
        /// retries or shows a popup whose confirm starts a fresh round of retries.
        /// </summary>
        private void onOnlyConnect(bool isSuccess, ResultStatus status)
        {
            //將剛剛註冊的event移除已免Login掛Event導致錯誤呼叫
            ISingleton<LobbyClient>.Inst.OnLogin -= onOnlyConnect;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            if (isSuccess)
            {
                isConnect = true;
                getServerUrlProcess();
            }
            else
            {
                onlyConnectTimes++;

                //Retry機制
                if (ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes <= 0 || onlyConnectTimes < ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes)
                {
                    ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnect;
                    ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                    waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                        onlyConnectTimes = 0;
                        ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnect;
                        ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                        waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
                    });
                }
            }
        }

        /// <summary>
        /// Stores the server URL, the activity list and the server map in GameManager. If the map
        /// contains the game-server and proxy-server keys, their URLs are kept and the delay probe
        /// is turned on. A failure always offers to resend the request.
        /// </summary>
        private void onCheckServer(bool success, string url, List<string> noticeUrl, Dictionary<string, string> serverUrlDic)
        {
            //移除事件呼叫
            _loginSystem.OnCheckServer -= onCheckServer;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            if (success)
            {
                ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = url;
                curActivityData = noticeUrl;
                ISingletonMonoDynamic<GameManager>.Inst.ServerUrlDic = serverUrlDic;
                // With an empty or null map there is nothing to compare, so the probe stays off
                // and the first connect result is taken as it is.
                if (serverUrlDic != null && serverUrlDic.Count > 0)
                {
                    string key = ISingletonMonoDynamic<GameManager>.Inst.GameServerKey;
                    if (serverUrlDic.ContainsKey(key))
                    {
                        gameServerUrl = serverUrlDic[key];
                    }
                    key = ISingletonMonoDynamic<GameManager>.Inst.ProxyServerKey;
                    if (serverUrlDic.ContainsKey(key))
                    {
                        proxyServerUrl = serverUrlDic[key];
                    }
                    needConnectCheck = true;
                }
                else
                {
                    needConnectCheck = false;
                }

                // The chain continues before the activity UI is built; building it only touches
                // the scroll view, not the connection state.
                getServerUrlProcess();
                if (curActivityUIs.Count == 0)
                {
                    updateActivityUI();
                }
                activityScrollRect.SetPage(0);
            }
            else
            {
                string content = ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(39.ToString());//取得服務列表狀態錯誤，是否重試。
                //不管任何屬性都重試，沒收到訊息會卡在連線中畫面
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, content, () => { _loginSystem.OnCheckServer += onCheckServer; _loginSystem.SendDrtCheckServer(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.Version); waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取ServerlUrl", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration); });
            }
        }

        /// <summary>
        /// Result of connecting to the chosen server URL. The measured delay becomes ServerPing.
        /// While the probe is active, it decides whether to stay on this URL or switch to the other
        /// server, and it re-enters getServerUrlProcess so the new URL is connected.
        /// </summary>
        private void onOnlyConnectAfterCheckServer(bool isSuccess, ResultStatus status)
        {
            //將剛剛註冊的event移除已免Login掛Event導致錯誤呼叫
            ISingleton<LobbyClient>.Inst.OnLogin -= onOnlyConnectAfterCheckServer;

            //关闭等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            // The delay is the timestamp difference cast to float, in the same unit DateTimeTools
            // returns.
            float serverConnectTimeDelta = (float)(DateTimeTools.GetUtc8CurrentTimestamp() - cmdSendTime);
            // A failed connect is given a delay of 100, well above the 0.5 threshold, so a failure
            // always counts as too slow.
            if (!isSuccess)
            {
                //視去異常延遲過高
                serverConnectTimeDelta = 100f;
            }

            Debug.Log("connet server time = " + serverConnectTimeDelta + "    server : " + ISingletonMonoDynamic<GameManager>.Inst.ServerUrl);
            ISingletonMonoDynamic<GameManager>.Inst.ServerPing = serverConnectTimeDelta;

            // Example: the game server answers in 0.8, so the URL switches to the proxy,
            // changeServer is set and the chain reconnects. Next the proxy answers in 1.2; since
            // 1.2 > 0.8, ServerUrl goes back to the game server with ServerPing 0.8 and
            // ConnectChecked is set. One more connect then lands in the plain branch below.
            if (needConnectCheck && !ConnectChecked)
            {
                // At or under the threshold, the current server is accepted at once and the probe
                // ends.
                if (serverConnectTimeDelta > 0.5f)
                {
                    if (ISingletonMonoDynamic<GameManager>.Inst.ServerUrl == gameServerUrl)
                    {
                        gameServerConnectTime = serverConnectTimeDelta;
                    }
                    else if (ISingletonMonoDynamic<GameManager>.Inst.ServerUrl == proxyServerUrl)
                    {
                        proxyServerConnectTime = serverConnectTimeDelta;
                    }

                    if (!changeServer)
                    {
                        if (ISingletonMonoDynamic<GameManager>.Inst.ServerUrl == gameServerUrl)
                        {
                            ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = proxyServerUrl;
                        }
                        else if (ISingletonMonoDynamic<GameManager>.Inst.ServerUrl == proxyServerUrl)
                        {
                            ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = gameServerUrl;
                        }

                        gameServerConnectTime = serverConnectTimeDelta;
                        //ArkKey
                        ISingleton<LobbyClient>.Inst.LandeTo.ClearArkKey();
                        changeServer = true;
                    }
                    else
                    {
                        //若兩者都不行則連現有的Server
                        if (proxyServerConnectTime <= gameServerConnectTime)
                        {
                            if (proxyServerUrl != string.Empty)
                            {
                                ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = proxyServerUrl;
                                ISingletonMonoDynamic<GameManager>.Inst.ServerPing = proxyServerConnectTime;
                            }
                        }
                        else
                        {
                            if (gameServerUrl != string.Empty)
                            {
                                ISingletonMonoDynamic<GameManager>.Inst.ServerUrl = gameServerUrl;
                                ISingletonMonoDynamic<GameManager>.Inst.ServerPing = gameServerConnectTime;
                            }
                        }
                        //ArkKey
                        ISingleton<LobbyClient>.Inst.LandeTo.ClearArkKey();
                        ConnectChecked = true;
                    }
                }
                else
                {
                    // Both flags are set, so the next getServerUrlProcess call moves on to
                    // fetching login methods.
                    isConnectRealServer = true;
                    ConnectChecked = true;
                }
                getServerUrlProcess();
            }
            else
            {
                // Plain path once the probe is off or finished: success advances the chain, and
                // failure uses the same retry rule as onOnlyConnect with its own counter.
                if (isSuccess)
                {
                    isConnectRealServer = true;
                    getServerUrlProcess();
                }
                else
                {
                    onlyConnectRealServerTimes++;

                    //Retry機制
                    if (ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes <= 0 || onlyConnectRealServerTimes < ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes)
                    {
                        ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnectAfterCheckServer;
                        ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                        waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
                    }
                    else
                    {
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                            onlyConnectRealServerTimes = 0;
                            ISingleton<LobbyClient>.Inst.OnLogin += onOnlyConnectAfterCheckServer;
                            ISingleton<LobbyClient>.Inst.OnlyConnect(ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginTimeout);

                            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("連線", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginWaitingUIDuration);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Stores the login methods both here and in DataMgr as a list, then re-enters the chain,
        /// which now reaches refreshUI. On failure it only logs, so the chain stops at this step.
        /// </summary>
        private void onGetLoginMethod(bool success, LoginMethod[] loginMethods)
        {
            //移除刚才所加的Event避免Login Timeout後又註冊Event
            _loginSystem.OnGetLoginMethod -= onGetLoginMethod;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            if (success)
            {
                curLoginMethods = loginMethods;
                ISingleton<DataMgr>.Inst.LoginMethods = loginMethods.ToList();

                getServerUrlProcess();
            }
            else
            {
                Debug.Log("取不到登入方式");
            }
        }

        /// <summary>
        /// Login callback for the arcade path. Success marks the player as logged in and sends app
        /// info, with the arcade flag set. A timeout offers a restart. A third-party error clears
        /// IsLoginBefore and redraws the provider buttons with LoginType reset to the first method.
        /// Other failures retry as an old player under the usual retry limit.
        /// </summary>
        private void onLoginAndShowArcadeLogin(bool isSuccess, ResultStatus status)
        {
            //將剛剛註冊的event移除已免Login掛Event導致錯誤呼叫
            ISingleton<LobbyClient>.Inst.OnLogin -= onLoginAndShowArcadeLogin;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            // Any leftover waiting handle was hidden above, before SendUpdateAppInfo shows its
            // own.
            if (isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore = true;
                isLogin = true;

                _enterArcadeLogin = true;
                SendUpdateAppInfo();
            }
            else
            {
                loginTimes++;

                if (status == ResultStatus.TimeOut)
                {
                    //跳出訊息框,重開遊戲
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                        loginTimes = 0;
                        ISingletonMonoDynamic<GameManager>.Inst.ReStart();
                    });
                }
                else if (status == ResultStatus.ThirdPartyError)
                {
                    //跳出訊息框,重登
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(4.ToString()), () => {
                        ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore = false;

                        if (curLoginMethods.Length > 0)
                        {
                            switch (curLoginMethods[0])
                            {
                                case LoginMethod.guest:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Guest;
                                    break;
                                case LoginMethod.wechat:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.WeChat;
                                    break;
                                case LoginMethod.facebook:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Facebook;
                                    break;
                            }
                        }

                        refreshUI();
                    });
                }
                else
                {


                    //Retry機制
                    if (ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes <= 0 || loginTimes < ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes)
                    {
                        // The callback is added again before login, because it removed itself at
                        // the top of this method.
                        ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndShowArcadeLogin;
                        login(true, false);
                    }
                    else
                    {
                        // After the retry limit, confirming only resets the counter; the player
                        // has to press a button again to retry.
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                            loginTimes = 0;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Same handling as onLoginAndShowArcadeLogin, except that success sets _enterLobby, so the
        /// app-info reply leads into the lobby.
        /// </summary>
        private void onLoginAndEnterLobby(bool isSuccess, ResultStatus status)
        {
            //將剛剛註冊的event移除已免Login掛Event導致錯誤呼叫
            ISingleton<LobbyClient>.Inst.OnLogin -= onLoginAndEnterLobby;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            if (isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore = true;
                isLogin = true;

                _enterLobby = true;
                SendUpdateAppInfo();
            }
            else
            {
                loginTimes++;

                if (status == ResultStatus.TimeOut)
                {
                    //跳出訊息框,重開遊戲
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                        loginTimes = 0;
                        ISingletonMonoDynamic<GameManager>.Inst.ReStart();
                    });
                }
                else if (status == ResultStatus.ThirdPartyError)
                {
                    //跳出訊息框,重登
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(4.ToString()), () => {
                        ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore = false;

                        if (curLoginMethods.Length > 0)
                        {
                            switch (curLoginMethods[0])
                            {
                                case LoginMethod.guest:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Guest;
                                    break;
                                case LoginMethod.wechat:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.WeChat;
                                    break;
                                case LoginMethod.facebook:
                                    ISingletonMonoDynamic<GameManager>.Inst.LoginType = LoginType.Facebook;
                                    break;
                            }
                        }

                        refreshUI();
                    });

                }
                else
                {
                    //Retry機制
                    if (ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes <= 0 || loginTimes < ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.LoginRetryTimes)
                    {
                        ISingleton<LobbyClient>.Inst.OnLogin += onLoginAndEnterLobby;
                        login(true, false);
                    }
                    else
                    {
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(3.ToString()), () => {
                            loginTimes = 0;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Public step that uploads app info; its reply, in onUpdateAppInfo, decides where to go
        /// based on the flags set by the login callback.
        /// </summary>
        public void SendUpdateAppInfo()
        {
            waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("上傳App資訊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _playerSystem.OnUpdateAppInfo += onUpdateAppInfo;
            _playerSystem.SendUpdateAppInfo();
        }

        /// <summary>
        /// On success it sends the session and login logs, plus a bind log when IsLoginBefore is
        /// false and the login type is WeChat or Facebook, and then opens the lobby or the arcade
        /// login view. On failure it only clears the flags, so the player stays on this screen.
        /// </summary>
        private void onUpdateAppInfo(bool success)
        {
            _playerSystem.OnUpdateAppInfo -= onUpdateAppInfo;

            //關閉等待UI
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingID);

            if (success)
            {
                //App登入記錄
                if (!ISingletonMonoDynamic<GameManager>.Inst.IsLoginBefore)
                {
                    if (ISingletonMonoDynamic<GameManager>.Inst.LoginType == LoginType.WeChat || ISingletonMonoDynamic<GameManager>.Inst.LoginType == LoginType.Facebook)
                    {
                        _backendLogSystem.SendBind();
                    }
                }
                ISingletonMonoDynamic<GameManager>.Inst.SessionLengthLog.CheckSessionDataAndSendData();
                _backendLogSystem.SendLoginLog();

                if(_enterLobby)
                    ISingletonMonoDynamic<GameManager>.Inst.EnterLobby();
                else if(_enterArcadeLogin)
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ArcadeLogin, UI.LoginMenu, false);
            }

            // Both flags are cleared whatever the result, so a later app-info reply cannot act on
            // a stale destination.
            _enterLobby = false;
            _enterArcadeLogin = false;
        }

        #endregion

        #region bilboardUI

        /// <summary>
        /// Spawns one pooled ActivityUI per non-empty activity entry under activityRoot, resetting
        /// its scale, then refreshes the scroll view to its start and shows the root. Blank entries
        /// are skipped, so the page count can be lower than the number of entries.
        /// </summary>
        private void updateActivityUI()
        {
            //此處處理URL的活動
            if (curActivityData != null && curActivityData.Count > 0)
            {
                //加上URL
                for (int i = 0; i < curActivityData.Count; i++)
                {
                    if (!string.IsNullOrEmpty(curActivityData[i]))
                    {
                        ActivityUI ui = activityPool.Spawn(activityRoot).GetComponent<ActivityUI>();
                        ui.transform.localScale = new Vector3(1f, 1f, 1f);
                        ui.RefreshUI(curActivityData[i], this);
                        curActivityUIs.Add(ui);
                    }
                }
            }

            activityScrollRect.Refresh(resetNormalizedPos: true);
            activityRoot.gameObject.SetActive(true);
        }

        #endregion

        /// <summary>
        /// Public hook that closes the activity popup; ActivityUI receives this handler through
        /// RefreshUI.
        /// </summary>
        public void OnPopWindowHide()
        {
            PopWindow.Hide();
        }
    }
}
