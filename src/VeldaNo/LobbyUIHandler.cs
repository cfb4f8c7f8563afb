/*
 * Drives the lobby screen: bottom-bar tabs that open the profile, game-setting, team, store and QR
 * pages, a top bar with currency balances, and background refreshes of player, car, team, store
 * and banner data. The attached window's events set the lifecycle: onShowBefore subscribes to
 * responses and selects the home tab, onAfterShow attaches the tab and button listeners, and
 * onAfterHide detaches them. Freshness is tracked by DataTimer flags from DataTimerMgr; requests
 * go out while a flag is set and responses clear it. checkUIData waits until no waiting indicator
 * is pending, then updates balances, may request the daily reward and opens the QR team flow or
 * the profile page.
 */
using Ark;
using ValriZo;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Keeps one service object per data area, created in Awake, and routes tab changes through
    /// preBotBarToggle so a page is shown only when its tab really changes.
    /// </summary>
    public class LobbyUIHandler : MonoBehaviour
    {
        public bool testBtn = false;
        [SerializeField]
        ValriZo.WindowHandler window;
        [SerializeField]
        Image photoImg;
        [SerializeField]
        Text coinText;
        [SerializeField]
        Text diamondText;
        [SerializeField]
        Text ddCoinText;

        [SerializeField]
        GameObject coinObj;
        [SerializeField]
        GameObject ddCoinObj;
        /// <summary>
        /// Tab toggles wrapped with a remind widget; the inner Toggle is reached through their
        /// Toggle property.
        /// </summary>
        [SerializeField]
        ToggleRemind goToHomePageToggle;
        [SerializeField]
        ToggleRemind goToSDHelperPageToggle;
        [SerializeField]
        Toggle goToTeamPageToggle;
        [SerializeField]
        ToggleRemind goToStorePageToggle;
        [SerializeField]
        Toggle goToQRCodePageBtn;
        [SerializeField]
        ButtonRemind goToDriverInfoPageBtn;
        [SerializeField]
        Button goToBuyDiamondPageBtn;
        [SerializeField]
        BGMPlayer bgmPlayerMain;
        [SerializeField]
        Car3DModelDLConfirmUIHandler downloadConfirmPanel;

        //TopBar
        [SerializeField] GameObject HelperOnSelect;
        [SerializeField] GameObject storeOnSelect;
        [SerializeField] GameObject TopBar;

        /// <summary>
        /// Indexed by GoBackThisPageFirstPageState, so the inspector order must be Profile,
        /// GameSetting, Team, Store (indices 0 to 3).
        /// </summary>
        [SerializeField] Button[] GoBackThisPageFirstPageBtns;

        public enum GoBackThisPageFirstPageState
        {
            Profile, GameSetting, Team, Store
        }
        /// <summary>
        /// Built once in init and reused, so the same delegate instances can be removed again in
        /// onAfterHide.
        /// </summary>
        UnityAction<bool> onGoToHomePage;
        UnityAction<bool> onGoToSDHelperPage;
        UnityAction<bool> onGoTeamPage;
        UnityAction<bool> onGoToStorePage;
        UnityAction<bool> onGoToQRCodePage;
        UnityAction onGoToDriverInfoPage;
        UnityAction onGoToBuyDiamondPage;

        PlayerSystem playerSystem;
        CarSystem carSystem;
        StoreSystem storeSystem;
        TeamSystem teamSystem;
        AchSystem achSystem;
        BannerSystem bannerSystem;

        UnityAction<PlayerProfile> onProfileValueChange;


        /// <summary>
        /// While false, CheckAccountIsActived refuses the guarded tabs and turns the previous tab
        /// back on without a message.
        /// </summary>
        public static bool PlayerProfileUpdated = false;

        DataTimer profileDataTimer;
        DataTimer carDataTimer;
        DataTimer teamConfigDataTimer;
        DataTimer myTeamMemberInfoDataTimer;
        DataTimer pendingListDataTimer;
        DataTimer storeInfoDataTimer;
        DataTimer bannerDataTimer;

        /// <summary>
        /// Maps a data kind to the id returned by WaitingUIHandler.Show, so the matching indicator
        /// can be hidden when the response arrives; a non-empty map makes checkUIData return early.
        /// </summary>
        Dictionary<Data, int> waitingDataIDMap = new Dictionary<Data, int>();
        /// <summary>
        /// Last bottom-bar toggle whose page was shown; guard failures turn it back on to undo a
        /// tab switch.
        /// </summary>
        Toggle preBotBarToggle;
        Sprite photoSp;
        /// <summary>
        /// Set once the QR login page closes without a team id; from then on a resume no longer
        /// requests the profile directly.
        /// </summary>
        bool resetAllDataTimerShouldRefresh;
        /// <summary>
        /// True from onShowBefore until checkUIData first completes; on that first pass the profile
        /// is not requested and the profile page is opened instead.
        /// </summary>
        bool checkUIDataByEnterLobby;
        bool _isDownloadingAB = false;

        /// <summary>
        /// Services are created here so they already exist when onShowBefore subscribes to their
        /// response events.
        /// </summary>
        private void Awake()
        {
            playerSystem = new PlayerSystem();
            carSystem = new CarSystem();
            storeSystem = new StoreSystem();
            teamSystem = new TeamSystem();
            achSystem = new AchSystem();
            bannerSystem = new BannerSystem();
        }

        private void Start()
        {
            // init must run before the window events are hooked, because onAfterShow adds the
            // delegates it builds.
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnAfterHide += onAfterHide;
            CheckBar();
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnAfterHide -= onAfterHide;

            // Each service drops its callbacks before its reference is released.
            playerSystem.ClearAllCallback();
            playerSystem = null;
            carSystem.ClearAllCallback();
            carSystem = null;
            storeSystem.ClearAllCallback();
            storeSystem = null;
            teamSystem.ClearAllCallback();
            teamSystem = null;
            achSystem.ClearAllCallback();
            achSystem = null;
        }

        #region 該不該有白框
        [SerializeField] float Height_Standard = 94f;
        [SerializeField] float Height_WithTopBlank = 167f;
        [SerializeField] LayoutElement _layoutElement_Root;
        const int _standardRatio = 17;

        /// <summary>
        /// Ten times the height-to-width ratio is truncated to an int and compared with 17. A
        /// 1080x2340 screen gives 21.67, truncated to 21, so the root gets 167; a 1080x1920 screen
        /// gives 17.77, truncated to 17, which is not above 17, so it keeps 94.
        /// </summary>
        void CheckBar()
        {
            int _curRatio = (int)(((float)Screen.height / (float)Screen.width) * 10);

            if (_curRatio > _standardRatio)
                _layoutElement_Root.minHeight = Height_WithTopBlank;
            else
                _layoutElement_Root.minHeight = Height_Standard;

        }
        #endregion

        /// <summary>
        /// Marks every data timer stale before rechecking, though with checkUIDataByEnterLobby
        /// false only the profile is requested here.
        /// </summary>
        public void CheckToUpdateUI()
        {
            ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
            checkUIData();
        }

        /// <summary>
        /// Setting isOn to a value it already has raises no onValueChanged, so when the team tab is
        /// already on, the team UI is hidden and shown again one frame later instead.
        /// </summary>
        public void GoToJoinTeamByQRCode()
        {
            if (goToTeamPageToggle.isOn == true)
            {
                ISingletonMono<ArkUIMgr>.Inst.Hide(UI.Team);
                StartCoroutine(DelayShowTeamUI());
            }
            else
            {
                goToTeamPageToggle.isOn = true;
            }
        }

        public void OnToggle_GoToTeamPage(bool isOn)
        {
            // The selected tab is made non-interactable so it can't be clicked off, and its
            // go-back button is hidden when it is deselected.
            goToTeamPageToggle.interactable = !isOn;

            if (!isOn)
            {
                GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.Team].gameObject.SetActive(false);
            }

            // A failing guard has already turned the previous tab back on, so nothing is shown
            // here.
            if (isOn == false || CheckAccountIsActived() == false || CheckGameSettingIsSaveQuerying() == true)
            {
                return;
            }

            if (isOn && preBotBarToggle != goToTeamPageToggle)
            {
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby, false);
                preBotBarToggle = goToTeamPageToggle;
            }
        }

        /// <summary>
        /// All tab handlers follow one pattern: lock the selected tab, show its go-back button,
        /// check guards, then show the page only when the tab differs from preBotBarToggle.
        /// </summary>
        void init()
        {
            onGoToHomePage = (isOn) =>
            {
                goToHomePageToggle.Toggle.interactable = !isOn;
                // The go-back button is visible exactly while the tab is selected, since
                // interactable was just set to !isOn.
                GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.Profile].gameObject.SetActive(!goToHomePageToggle.Toggle.interactable);

                if (isOn == false || CheckGameSettingIsSaveQuerying() == true)
                {
                    return;
                }

                if (isOn && preBotBarToggle != goToHomePageToggle.Toggle)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.Profile, UI.Lobby, false);
                    preBotBarToggle = goToHomePageToggle.Toggle;
                }
            };
            onGoToSDHelperPage = (isOn) =>
            {
                goToSDHelperPageToggle.Toggle.interactable = !isOn;
                GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.GameSetting].gameObject.SetActive(!goToSDHelperPageToggle.Toggle.interactable);

                // Unlike the other guarded tabs, the game-setting tab skips the pending-save
                // check, so it can still be opened while settings wait to be saved.
                if (isOn == false || CheckAccountIsActived() == false)
                {
                    return;
                }
                if (isOn && preBotBarToggle != goToSDHelperPageToggle.Toggle)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.GameSetting, UI.Lobby, false);
                    preBotBarToggle = goToSDHelperPageToggle.Toggle;
                }
            };
            onGoTeamPage = (isOn) =>
            {
                OnToggle_GoToTeamPage(isOn);
            };
            onGoToStorePage = (isOn) =>
            {
                goToStorePageToggle.Toggle.interactable = !isOn;
                GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.Store].gameObject.SetActive(!goToStorePageToggle.Toggle.interactable);

                if (isOn == false || CheckAccountIsActived() == false || CheckGameSettingIsSaveQuerying() == true)
                {
                    return;
                }

                if (isOn && preBotBarToggle != goToStorePageToggle.Toggle)
                {
                    ShowStorePage();
                }
            };
            // The QR tab needs no active account and has no go-back button.
            onGoToQRCodePage = (isOn) =>
            {
                goToQRCodePageBtn.interactable = !isOn;

                if (isOn == false || CheckGameSettingIsSaveQuerying() == true)
                {
                    return;
                }

                if (isOn && preBotBarToggle != goToQRCodePageBtn)
                {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ArcadeLogin, UI.Lobby, false);
                    preBotBarToggle = goToQRCodePageBtn;
                }
            };
            // Opens the profile over whatever UI is current rather than over the lobby.
            onGoToDriverInfoPage = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Profile, ISingletonMono<ArkUIMgr>.Inst.CurUIName, false);
            };
            onGoToBuyDiamondPage = () =>
            {
                // Selecting the store tab first runs its listener, which may show the store entry
                // page, before the diamond store is shown on top; when the store is closed only a
                // message appears.
                if (ISingleton<DataMgr>.Inst.IsDiamondStoreOpen)
                {
                    goToStorePageToggle.Toggle.isOn = true;
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.DiamondStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                }
                else
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgConfig.ID.StoreIsClosed).ToString()));
                }
            };
        }
        /// <summary>
        /// Also records the store tab as the current one so a repeated selection does not reopen
        /// the page.
        /// </summary>
        void ShowStorePage()
        {
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.StoreEntry, UI.Lobby, false);
            preBotBarToggle = goToStorePageToggle.Toggle;
        }

        #region DailyReward 	
        /// <summary>
        /// -1 means no next check time is known, so CheckSendDailyReward allows a request.
        /// </summary>
        float _dailyReward_CheckTime = -1f;
        /// <summary>
        /// True while a daily-reward request is in flight, blocking further sends until the
        /// response arrives.
        /// </summary>
        bool _dailyReward_SendFlag = false;
        #endregion

        private void onShowBefore()
        {
            // Each showing of the lobby starts with no throttling and no request in flight.
            _dailyReward_CheckTime = -1f;
            _dailyReward_SendFlag = false;

            ISingletonMonoDynamic<GameManager>.Inst.OnAppPause += onAppPause;
            ISingletonMono<ArkUIMgr>.Inst.OnChangeUI += OnChangeUI;
            ISingletonMono<ArkUIMgr>.Inst.OnHideUI += onUIMgrHideUI;

            playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
            teamSystem.OnGetTeamConfigResponse += onGetTeamConfigResponse;
            teamSystem.OnGetRequestListResponse += onGetRequestListResponse;
            teamSystem.OnGetMemberInfoResponse += OnGetMyMemberInfoResponse;
            storeSystem.OnGetInfoResponse += onGetInfoResponse;
            carSystem.OnGetPlayerAllCarResponse += OnGetPlayerAllCarResponse;
            bannerSystem.OnGetBannerDataResponse += onGetBannerDataResponse;

            profileDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
            carDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars);
            pendingListDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TeamPendingList);
            teamConfigDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TeamConfig);
            myTeamMemberInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamMemberInfo);
            storeInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo);
            bannerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.BannerByStore);

            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged += updatePlayerProperty;

            // The home tab is selected before onAfterShow adds the listeners, so this switch
            // triggers no page show; the profile page is opened later by checkUIData.
            goToHomePageToggle.Toggle.isOn = true;
            goToHomePageToggle.Toggle.interactable = false;
            preBotBarToggle = goToHomePageToggle.Toggle;
            GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.Profile].gameObject.SetActive(!goToHomePageToggle.Toggle.interactable);

            checkUIDataByEnterLobby = true;
            playerSystem.SendGetAppPlayerID();

            // Indicators left over from an earlier showing are hidden and forgotten so checkUIData
            // is not blocked by them.
            foreach (int waitingDataID in waitingDataIDMap.Values)
            {
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingDataID);
            }
            waitingDataIDMap.Clear();

            checkUIData();
        }

        /// <summary>
        /// The name comes from a go-back button; it acts only when that page's tab is the selected
        /// one, and unknown names do nothing.
        /// </summary>
        public void GoBackThisPageFirstPage(string pageName)
        {
            switch (pageName)
            {
                case "Profile":
                    if (!goToHomePageToggle.Toggle.interactable)
                        CloseUntilFirstPage(UI.Profile);
                    break;
                case "GameSetting":
                    if (!goToSDHelperPageToggle.Toggle.interactable)
                        CloseUntilFirstPage(UI.GameSetting);
                    break;
                case "Team":
                    if (!goToTeamPageToggle.interactable)
                    {
                        // The team tab's first page depends on membership: TeamMain for a valid
                        // team, otherwise TeamList.
                        bool hasTeam = ISingleton<DataMgr>.Inst.MyTeam != null && ISingleton<DataMgr>.Inst.MyTeam.IsValid();
                        if (hasTeam)
                        {
                            CloseUntilFirstPage(UI.TeamMain);
                        }
                        else
                        {
                            CloseUntilFirstPage(UI.TeamList);
                        }
                    }
                   break;
                case "Store":
                    if (!goToStorePageToggle.Toggle.interactable)
                        CloseUntilFirstPage(UI.StoreEntry);
                    break;
            }
        }

        /// <summary>
        /// Steps back through the UI history in a single frame until the target page is current;
        /// the 3-second real-time cap ends the loop if the target is never reached.
        /// </summary>
        void CloseUntilFirstPage(UI fristPage)
        {
            float showTime = Time.realtimeSinceStartup;
            while (ISingletonMono<ArkUIMgr>.Inst.CurUIName != fristPage)
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true, null);
                if (Time.realtimeSinceStartup - showTime > 3f)
                {
                    break;
                }
            }
        }

        void UpdateStoreButtonUI(bool isSuccess = false)
        {
        }

        /// <summary>
        /// Listeners are attached only after the window is fully shown, so the setup in
        /// onShowBefore does not fire them.
        /// </summary>
        private void onAfterShow()
        {
            goToHomePageToggle.Toggle.onValueChanged.AddListener(onGoToHomePage);
            goToSDHelperPageToggle.Toggle.onValueChanged.AddListener(onGoToSDHelperPage);
            goToTeamPageToggle.onValueChanged.AddListener(onGoTeamPage);
            goToStorePageToggle.Toggle.onValueChanged.AddListener(onGoToStorePage);
            goToQRCodePageBtn.onValueChanged.AddListener(onGoToQRCodePage);
            UpdateStoreButtonUI();

            goToDriverInfoPageBtn.Button.onClick.AddListener(onGoToDriverInfoPage);
            goToBuyDiamondPageBtn.onClick.AddListener(onGoToBuyDiamondPage);
        }

        private void onAfterHide()
        {
            goToHomePageToggle.Toggle.onValueChanged.RemoveListener(onGoToHomePage);
            goToSDHelperPageToggle.Toggle.onValueChanged.RemoveListener(onGoToSDHelperPage);
            goToTeamPageToggle.onValueChanged.RemoveListener(onGoTeamPage);
            goToStorePageToggle.Toggle.onValueChanged.RemoveListener(onGoToStorePage);
            goToQRCodePageBtn.onValueChanged.RemoveListener(onGoToQRCodePage);
            goToDriverInfoPageBtn.Button.onClick.RemoveListener(onGoToDriverInfoPage);
            goToBuyDiamondPageBtn.onClick.RemoveListener(onGoToBuyDiamondPage);
            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged -= updatePlayerProperty;

            ISingletonMonoDynamic<GameManager>.Inst.OnAppPause -= onAppPause;
            ISingletonMono<ArkUIMgr>.Inst.OnChangeUI -= OnChangeUI;
            ISingletonMono<ArkUIMgr>.Inst.OnHideUI -= onUIMgrHideUI;

            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            teamSystem.OnGetTeamConfigResponse -= onGetTeamConfigResponse;
            teamSystem.OnGetRequestListResponse -= onGetRequestListResponse;
            storeSystem.OnGetInfoResponse -= onGetInfoResponse;
            carSystem.OnGetPlayerAllCarResponse -= OnGetPlayerAllCarResponse;
        }

        /// <summary>
        /// Pause events are ignored during an in-app purchase or while the WeChat activity is open.
        /// A pause only marks the profile stale; the resume branch sends the request.
        /// </summary>
        private void onAppPause(bool pause)
        {
            if (ISingletonMonoDynamic<IAPMgr>.Inst.InBuyProcess || BindWechatChecker.IsOpenWechatActivity)
            {
                return;
            }

            if (pause)
            {
                profileDataTimer.ShouldRefresh = true;
            }
            else
            {
                //resume game needs to resend player profile, while resetting all data timer
                //will lead to 2 api call, so the playerSys will auto resend player profile
                if (!resetAllDataTimerShouldRefresh)
                {
                    playerSystem.SendGetPlayerProfile();
                    // Runs the daily-reward check as if the UI had changed, since time may have
                    // passed while paused.
                    OnChangeUI();
                }
            }
        }

        void OnChangeUI()
        {
            if (CheckSendDailyReward())
                SendDailyReward();
        }

        /// <summary>
        /// Returns false while a request is in flight or before the scheduled time. With a next
        /// check of 3600 seconds received at real time 100, any call before 3700 returns false.
        /// </summary>
        public bool CheckSendDailyReward()
        {
            if (_dailyReward_SendFlag || (_dailyReward_CheckTime > 0f && Time.realtimeSinceStartup < _dailyReward_CheckTime))
                return false;
            else
                return true;
        }

        /// <summary>
        /// The flag is set before sending so a second UI change cannot send a duplicate request.
        /// </summary>
        void SendDailyReward()
        {
            _dailyReward_SendFlag = true;

            achSystem.OnDailyRewardResponse += OnDailyRewardResponse;
            achSystem.SendDailyReward();
        }

        /// <summary>
        /// Only the QR login page closing without a team id from a QR code causes a full recheck.
        /// </summary>
        private void onUIMgrHideUI(UI uiName)
        {
            if (uiName == UI.ArcadeLogin && string.IsNullOrEmpty(ISingleton<DataMgr>.Inst.TeamIDByQRCode))
            {
                resetAllDataTimerShouldRefresh = true;
                checkUIData();
            }
        }

        /// <summary>
        /// Works as a gate: it sends the profile request and records a waiting indicator, then
        /// returns until onGetPlayerProfileResponse removes the entry and calls it again.
        /// </summary>
        private void checkUIData()
        {
            if (checkUIDataByEnterLobby == false)
            {
                // The ContainsKey check keeps a second indicator and request from being started
                // while one is pending.
                if (profileDataTimer.ShouldRefresh && waitingDataIDMap.ContainsKey(Data.PlayerProfile) == false)
                {
                    waitingDataIDMap.Add(Data.PlayerProfile, ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求獲取車手檔案", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
                    playerSystem.SendGetPlayerProfile();
                }
            }

            if (waitingDataIDMap.Count > 0) //loading
            {
                return;
            }

            updatePlayerProperty(ISingleton<DataMgr>.Inst.PlayerProfile);

            if (CheckSendDailyReward())
                SendDailyReward();

            // A pending QR team id takes priority over opening the profile page, but not on the
            // first entry: there the profile page loads the player's data first and then opens
            // the team page (ProfileUIHandler.onCheckUIDataOver), once the tabs listen.
            if (checkUIDataByEnterLobby == false && string.IsNullOrEmpty(ISingleton<DataMgr>.Inst.TeamIDByQRCode) == false)
            {
                GoToJoinTeamByQRCode();
                return;
            }

            if (checkUIDataByEnterLobby)
            {
                checkUIDataByEnterLobby = false;
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Profile, UI.Lobby, false);
            }
        }


        /// <summary>
        /// The indicator is removed whether or not the request succeeded; only success clears the
        /// stale flag and reruns checkUIData, so a failure leaves the lobby waiting for the next
        /// trigger.
        /// </summary>
        private void onGetPlayerProfileResponse(bool isSuccess, bool isActive, PlayerProfile profile)
        {
            if (waitingDataIDMap.ContainsKey(Data.PlayerProfile))
            {
                ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingDataIDMap[Data.PlayerProfile]);
                waitingDataIDMap.Remove(Data.PlayerProfile);
            }

            if (isSuccess)
            {
                profileDataTimer.ShouldRefresh = false;
                checkUIData();
            }
            else
            {
                Debug.Log("獲取車手資料失敗");
            }
        }

        /// <summary>
        /// Team config and the player's member info are fetched in sequence: the member info
        /// request is sent only after config arrives, and only if it is stale.
        /// </summary>
        private void onGetTeamConfigResponse(TeamConfig config)
        {
            teamConfigDataTimer.ShouldRefresh = false;

            if (myTeamMemberInfoDataTimer.ShouldRefresh)
            {
                teamSystem.SendGetMyMemberInfo();
            }
        }

        void OnGetMyMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {
            myTeamMemberInfoDataTimer.ShouldRefresh = false;
        }

        private void onGetRequestListResponse(bool isSuccess, TeamPendingInfo[] pendingList)
        {
            if (isSuccess)
            {
                pendingListDataTimer.ShouldRefresh = false;
            }
        }

        /// <summary>
        /// Set by PreloadData when it requests store info and cleared by any response, success or
        /// failure.
        /// </summary>
        static public bool StoreInfoPreloading = false;
        private void onGetInfoResponse(bool success)
        {
            StoreInfoPreloading = false;
            if (success)
            {
                storeInfoDataTimer.ShouldRefresh = false;
            }
        }

        private void OnGetPlayerAllCarResponse(bool success, List<CarProfile> carList)
        {
            if (success)
            {
                carDataTimer.ShouldRefresh = false;
            }
        }

        private void onGetBannerDataResponse(bool success, List<BannerInfo> data)
        {
            if (success)
            {
                bannerDataTimer.ShouldRefresh = false;
            }
        }

        /// <summary>
        /// A null profile leaves the displayed balances and the remind marker unchanged.
        /// </summary>
        private void updatePlayerProperty(PlayerProfile profile)
        {
            if (profile != null)
            {
                coinText.text = profile.SDCoin.ToString();
                diamondText.text = profile.Diamond.ToString();
                ddCoinText.text = profile.DD_coin.ToString();

                checkRedRemind();
            }
        }

        /// <summary>
        /// Guest logins get a remind marker on the driver info button; other login types have it
        /// hidden.
        /// </summary>
        private void checkRedRemind()
        {
            if (ISingletonMonoDynamic<GameManager>.Inst.LoginType == Ark.LandeTo.LoginType.Guest)
            {
                goToDriverInfoPageBtn.RemindUI.ShowRemind();
            }
            else
            {
                goToDriverInfoPageBtn.RemindUI.HideRemind();
            }
        }

        /// <summary>
        /// Three outcomes: before the profile is marked updated, a silent refusal; with a profile
        /// and an active account, success; otherwise a refusal with a message. The last case also
        /// drops any pending QR team id so checkUIData stops redirecting to the team flow.
        /// </summary>
        bool CheckAccountIsActived()
        {
            if (!PlayerProfileUpdated)
            {
                if (preBotBarToggle != null) preBotBarToggle.isOn = true;
                return false;
            }
            if (ISingleton<DataMgr>.Inst.PlayerProfile != null && ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc == true)
            {
                return true;
            }
            else
            {
                if (preBotBarToggle != null) preBotBarToggle.isOn = true;
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgConfig.ID.QR_NoActiveAcc).ToString()));
                ISingleton<DataMgr>.Inst.TeamIDByQRCode = null;
                return false;
            }
        }

        /// <summary>
        /// A pending unsaved game-setting change blocks tab switches and turns the previous tab
        /// back on; returns false when the setting UI is not found.
        /// </summary>
        private bool CheckGameSettingIsSaveQuerying()
        {
            var gameSettingUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<GameSettingUIHandler>(UI.GameSetting);
            if (gameSettingUIHandler != null && gameSettingUIHandler.CheckNeedSave() == true)
            {
                if (preBotBarToggle != null) preBotBarToggle.isOn = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waiting one frame lets the hide take effect before the team UI is shown again.
        /// </summary>
        IEnumerator DelayShowTeamUI()
        {
            yield return null;
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby, false);
        }

        /// <summary>
        /// The currency slots are exclusive: the DD coin slot is shown only when asked, otherwise
        /// the coin slot. Only TopBar is null-checked.
        /// </summary>
        public void OpenTopBar(bool isopen = true, bool isShowDDCoin = false)
        {
            if (TopBar != null)
            {
                TopBar.SetActive(isopen);
            }

            if (isShowDDCoin)
            {
                ddCoinObj.SetActive(true);
                coinObj.SetActive(false);
            }
            else
            {
                ddCoinObj.SetActive(false);
                coinObj.SetActive(true);
            }
        }

        void OnDailyRewardResponse
            (   bool isSuccess
            ,   ItemInfo[] itmeList_Normal, ItemInfo[] itemList_Converted    //數量不同
            ,   ItemInfo[] itemList_Full, int nextCheckTime
            )
        {
            // The handler is removed on every response so each send pairs with one handling, and
            // the in-flight flag is cleared even on failure so the next UI change can retry.
            achSystem.OnDailyRewardResponse -= OnDailyRewardResponse;
            _dailyReward_SendFlag = false;

            if (isSuccess == false) return;

            // The next check time is in seconds from now; an answer of 600 received at real time
            // 50 blocks sends until 650.
            _dailyReward_CheckTime = Time.realtimeSinceStartup + nextCheckTime;

            ISingletonMono<DailyRewardMsgUIHandler>.Inst.Show(itmeList_Normal, itemList_Converted, itemList_Full);

            // When normal or converted items were granted, all data is marked stale and the
            // profile refetched so balances refresh; full items alone trigger no refetch.
            if (itmeList_Normal.Length > 0 || itemList_Converted.Length > 0)
            {
                ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
                playerSystem.SendGetPlayerProfile();
            }
        }

        /// <summary>
        /// Needs the timers fetched in onShowBefore. Only stale data is requested, and each
        /// response handler clears its own flag.
        /// </summary>
        public void PreloadData()
        {
            if (storeInfoDataTimer.ShouldRefresh)
            {
                StoreInfoPreloading = true;
                storeSystem.SendGetInfo();
            }

            if (bannerDataTimer.ShouldRefresh)
            {
                bannerSystem.SendGetBannerData(BannerType.Store, ISingletonMonoDynamic<GameManager>.Inst.CurLanguage);
            }

            if (carDataTimer.ShouldRefresh)
            {
                carSystem.SendGetPlayerAllCar();
            }

            if (teamConfigDataTimer.ShouldRefresh)
            {
                teamSystem.SendGetTeamConfig();
            }

            if (pendingListDataTimer.ShouldRefresh)
            {
                teamSystem.SendGetRequestList();
            }
        }

        Coroutine _vipInfoUpdateProcess;
        /// <summary>
        /// Restarting stops any running loop first, so at most one polling loop runs.
        /// </summary>
        public void StartVIPInfoUpdateProcess()
        {
            if (_vipInfoUpdateProcess != null)
            {
                StopCoroutine(_vipInfoUpdateProcess);
                _vipInfoUpdateProcess = null;
            }
            _vipInfoUpdateProcess = StartCoroutine(VIPInfoUpdateProcess());
        }
        /// <summary>
        /// The condition is checked before each wait, so the first request comes 60 seconds after
        /// start; the loop ends once the VIP data is null or VipTime is no longer positive.
        /// </summary>
        IEnumerator VIPInfoUpdateProcess()
        {
            while (ISingleton<DataMgr>.Inst.VIPInfoData != null && ISingleton<DataMgr>.Inst.VIPInfoData.VipTime > 0)
            {
                yield return new WaitForSeconds(60f);
                playerSystem.SendGetVIPInfo();
            }
            _vipInfoUpdateProcess = null;
        }
        /// <summary>
        /// The Team go-back button is shown only while the team tab is the selected one.
        /// </summary>
        public void SetTeamGoBackBtnOn()
        {
            if (!goToTeamPageToggle.interactable)
            {
                GoBackThisPageFirstPageBtns[(int)GoBackThisPageFirstPageState.Team].gameObject.SetActive(true);
            }
        }
    }
}
