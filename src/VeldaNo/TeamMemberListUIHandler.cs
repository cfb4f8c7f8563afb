/*
 * Drives a team screen with two tabbed lists, the team's members and the players asking to join,
 * plus two small child windows for position info and a pending applicant's details. Each time the
 * window opens, both lists are seeded from DataMgr, and turning a tab on calls a CheckUIData
 * method. That method either rebuilds rows from the cached array or, when that list's DataTimer
 * flag asks for a refresh, shows a loading indicator and sends a TeamSystem request. TeamSystem's
 * response callbacks copy the returned arrays, clear the matching flag and respawn pooled rows.
 * Agree, reject and buy actions raise those flags before sending, so the following response
 * reloads fresh data. Every request that opens the waiting overlay stores its handle in one shared
 * _waitingID, which the response handlers use to hide it.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace VeldaNo
{
    public class TeamMemberListUIHandler : MonoBehaviour
    {
        /// <summary>
        /// Pairs a WindowHandler with the Canvas that renders it. The canvas is switched on before
        /// the show animation and off only once the hide has finished, so the window stays visible
        /// while it animates out.
        /// </summary>
        [Serializable]
        abstract class BaseWindow
        {
            [SerializeField]
            WindowHandler _window;
            [SerializeField]
            Canvas _canvas;

            /// <summary>
            /// Must run before the first Show; without this subscription the canvas is never
            /// disabled after a hide.
            /// </summary>
            public void Init()
            {
                _window.OnAfterHide += OnAfterHide;
            }

            public void Hide() => _window.Hide(immediate: false);

            /// <summary>
            /// Unsubscribes before dropping the handler reference so the handler no longer calls
            /// back into a window that is being torn down; the null check lets this run even if the
            /// handler is already gone.
            /// </summary>
            public void Destroy()
            {
                if (_window != null)
                {
                    _window.OnAfterHide -= OnAfterHide;
                    _window = null;
                }
                _canvas = null;
            }

            protected void ShowWindow()
            {
                _canvas.enabled = true;
                _window.Show();
            }

            /// <summary>
            /// Called by the WindowHandler after its hide completes, which is why the canvas is not
            /// disabled directly in Hide.
            /// </summary>
            void OnAfterHide()
            {
                _canvas.enabled = false;
            }
        }

        [Serializable]
        class Window : BaseWindow
        {
            public void Show() => ShowWindow();
        }

        /// <summary>
        /// Detail popup for one join applicant; whatever it last showed is what the Agree and
        /// Reject buttons act on.
        /// </summary>
        [Serializable]
        class PendingInfoWindow : BaseWindow
        {
            [SerializeField]
            PlayerAvatarUI _playerAvatarUI;
            [SerializeField]
            Text _name;
            [SerializeField]
            LocalizationText _location;
            [SerializeField]
            LocalizationText _title;
            [SerializeField]
            Text _mileage;
            [SerializeField]
            Text _localWins;
            [SerializeField]
            Text _globalWins;
            [SerializeField]
            Text _trophyGoldNum;
            [SerializeField]
            Text _trophySilverNum;
            [SerializeField]
            Text _trophyCopperNum;

            /// <summary>
            /// Read by OnClick_Agree and OnClick_Reject to get the target PlayerID, so Show must
            /// have been called before those buttons can work.
            /// </summary>
            public TeamPendingInfo CurrentPendingInfo;

            public virtual void Show(TeamPendingInfo pendingInfo)
            {
                CurrentPendingInfo = pendingInfo;
                _playerAvatarUI.Set(pendingInfo.Avatar, pendingInfo.Ranking);
                _name.text = pendingInfo.PlayerName;
                // Location and title are shown through localization IDs built from the values'
                // ToString, and Refresh re-resolves the text after each ID change.
                _location.ID = pendingInfo.Location.ToString();
                _location.Refresh();
                _title.ID = pendingInfo.TitleCurrent.ToString();
                _title.Refresh();
                _mileage.text = pendingInfo.Mileage.ToString();
                _localWins.text = pendingInfo.LocalWins.ToString();
                _globalWins.text = pendingInfo.GlobalWins.ToString();
                _trophyGoldNum.text = pendingInfo.TrophyGold.ToString();
                _trophySilverNum.text = pendingInfo.TrophySilver.ToString();
                _trophyCopperNum.text = pendingInfo.TrophyCopper.ToString();

                ShowWindow();
            }
        }

        enum ProcessPending : byte
        {
            Reject = 0,
            Agree = 1,
        }

        [SerializeField]
        WindowHandler _window;
        [SerializeField]
        PageTitleUI _pageTitleUI;
        [SerializeField]
        GameObject _topMenuObj;
        [SerializeField]
        Toggle _memberToggle;
        [SerializeField]
        ArkTweenPlayer _tween_MemberList;
        [SerializeField]
        Toggle _pendingToggle;
        [SerializeField]
        ArkTweenPlayer _tween_PendingList;
        [SerializeField]
        SoundPlayer _soundPlayer_Toggle;
        [SerializeField]
        LoadingUI _loadingUI_Member;
        [SerializeField]
        Text _memberCount;
        [SerializeField]
        GameObject _buyMemberMaxBtnRoot;
        [SerializeField]
        LocalizationText _text_Sort_Title;
        [SerializeField]
        LocalizationText _text_Sort_Value;
        [SerializeField]
        LocalizationText _text_SortListItem;
        [SerializeField]
        GamePool _gamePool_MemberListObj;
        [SerializeField]
        ScrollRect _memberListScrollRect;
        [SerializeField]
        LoadingUI _loadingUI_Pending;
        [SerializeField]
        GamePool _gamePool_PendingListObj;
        [SerializeField]
        ScrollRect _pendingListScrollRect;
        [SerializeField]
        GameObject _pendingListNoDataText;
        [SerializeField]
        Window _positionInfoWindow;
        [SerializeField]
        PendingInfoWindow _pendingInfoWindow;

        /// <summary>
        /// Created in Awake so it exists before Start subscribes its response events; OnDestroy
        /// clears its callbacks.
        /// </summary>
        TeamSystem _teamSystem;
        private ProcessPending _processPending;

        /// <summary>
        /// Holds the handle returned by WaitingUIHandler.Show; -1 until the first request, and
        /// overwritten by each new one, so only the latest overlay can be hidden by a response.
        /// </summary>
        int _waitingID = -1;
        TeamMemberListSortType _memberSortType;
        /// <summary>
        /// Private copies of the lists, sorted in place by SortMemberList; null stands for an empty
        /// list.
        /// </summary>
        TeamMemberInfo[] _memberList;
        TeamPendingInfo[] _pendingList;

        /// <summary>
        /// Shared DataTimers whose ShouldRefresh flag decides whether a list is fetched from the
        /// server or redrawn from the cached array.
        /// </summary>
        DataTimer _memberListDataTimer;
        DataTimer _pendingListDataTimer;
        DataTimer _myTeamInfoDataTimer;

        /// <summary>
        /// Maps each sort type to a selector returning the value to compare; SortMemberList looks
        /// up the current type here, so a type missing from this map throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<TeamMemberListSortType, System.Func<TeamMemberInfo, IComparable>> _getSortValueMap = new Dictionary<TeamMemberListSortType, System.Func<TeamMemberInfo, IComparable>>()
        {
            { TeamMemberListSortType.LastPlayTime, m => m.LastPlayTime },
            { TeamMemberListSortType.LocalWins, m => m.LocalWins },
            { TeamMemberListSortType.GlobalWins, m => m.GlobalWins },
            { TeamMemberListSortType.Mileage, m => m.Mileage },
            { TeamMemberListSortType.Donate_Point, m => m.Donate_Point },
            { TeamMemberListSortType.Donate_SDCoin, m => m.Donate_SDCoin },
            { TeamMemberListSortType.Donate_Exp, m => m.Donate_Exp },
        };
        /// <summary>
        /// Indexed by the sort type's integer value in OnEnd_SelectList_Sort and by list position
        /// in OnClick_SortType, so entry i must match the sort type whose value is i.
        /// </summary>
        readonly string[] _localizationID_SortType = new string[]
        {
            "member_11",
            "member_12",
            "member_13",
            "member_14",
            "member_15",
            "member_16",
            "member_17",
        };

        void Awake()
        {
            _teamSystem = new TeamSystem();
        }

        void Start()
        {
            _window.OnShowBefore += OnShowBefore;
            _window.OnAfterShow += OnAfterShow;
            _window.OnHideBefore += OnHideBefore;
            // OnAfterHide is attached only here, so only a back-button hide also closes the screen
            // through ArkUIMgr; OnAfterHide removes itself again.
            _pageTitleUI.BackBtn.onClick.AddListener(() =>
            {
                _window.OnAfterHide += OnAfterHide;
                _window.Hide(immediate: false);
            });

            _positionInfoWindow.Init();
            _pendingInfoWindow.Init();

            // Timers are fetched by data key from the DataTimerMgr singleton, so flags set here
            // are seen by any other code that uses the same keys.
            _memberListDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TeamMemberList);
            _pendingListDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TeamPendingList);
            _myTeamInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamInfo);

            _teamSystem.OnGetMemberListResponse += OnGetMemberListResponse;
            _teamSystem.OnGetRequestListResponse += OnGetRequestListResponse;
            _teamSystem.OnCheckRequestResponse += OnCheckRequestResponse;
            _teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;
            _teamSystem.OnBuyMemberMaxResponse += OnBuyMemberMaxResponse;
            _teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;

            // These listeners stay attached for the component's lifetime; unlike the sound and
            // tween listeners, they also fire when OnShowBefore sets isOn from code.
            _memberToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn) CheckUIData_MemberList();
            });
            _pendingToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn) CheckUIData_PendingList();
            });
        }

        void OnDestroy()
        {
            if (_window != null)
            {
                _window.OnShowBefore -= OnShowBefore;
                _window.OnAfterShow -= OnAfterShow;
                _window.OnHideBefore -= OnHideBefore;
                _window = null;
            }
            // The child windows are released after the main window's events are detached.
            _positionInfoWindow.Destroy();
            _positionInfoWindow = null;
            _pendingInfoWindow.Destroy();
            _pendingInfoWindow = null;

            // Drops every TeamSystem callback so no late server response reaches this destroyed
            // component.
            _teamSystem.ClearAllCallback();
            _teamSystem = null;
        }

        public void OnClick_ShowPositionInfo()
        {
            _positionInfoWindow.Show();
        }

        public void OnClick_BuyMemberMax()
        {
            // Example: MemberCountMax 20 and AddCount[Times] 5 give a prompt from 20 to 25; Times
            // picks the next purchase step in both config arrays.
            int prevMax = ISingleton<DataMgr>.Inst.MyTeam.MemberCountMax;
            // AddCount is indexed with the same counter as Cost, so it must be at least as long as
            // Cost, which bounds the button's visibility.
            int nextMax = prevMax + ISingleton<DataMgr>.Inst.TeamConfig.BuyMemberCountMax_AddCount[ISingleton<DataMgr>.Inst.MyTeam.BuyMemberCountMax_Times];
            int costDiamondCount = ISingleton<DataMgr>.Inst.TeamConfig.BuyMemberCountMax_Cost[ISingleton<DataMgr>.Inst.MyTeam.BuyMemberCountMax_Times];
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "list_28"), prevMax, nextMax),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "list_27"),
                TextAnchor.MiddleCenter,
                btn1Text: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                btn1Color: BtnBGColor.Red,
                hideOnClickBtn1BG: true,
                iconName: "app_check",
                btn2Text: ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                btn2Color: BtnBGColor.Green,
                btn2Event: OnClick_BuyMemberMax_Confirm,
                subMsg: ISingleton<UIConfigMgr>.Inst.GetPayDiamondStr(costDiamondCount));
        }

        /// <summary>
        /// Runs from the confirm button, checking the diamond balance locally against the same Cost
        /// entry that the prompt showed before any request is sent.
        /// </summary>
        void OnClick_BuyMemberMax_Confirm()
        {
            if (ISingleton<DataMgr>.Inst.PlayerProfile.Diamond < ISingleton<DataMgr>.Inst.TeamConfig.BuyMemberCountMax_Cost[ISingleton<DataMgr>.Inst.MyTeam.BuyMemberCountMax_Times])
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                return;
            }

            // The buy request has no DataTimer; OnBuyMemberMaxResponse hides the overlay and
            // refreshes the count.
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("購買車隊人數上限", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendBuyMemberMax();
        }

        public void OnClick_SortType()
        {
            SelectListUIHandler selectListUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            // Builds display strings in the order of _localizationID_SortType, so the returned
            // index can be cast straight back to a sort type.
            string[] list = new string[_localizationID_SortType.Length];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, _localizationID_SortType[i]);
            }
            // The current sort type is passed as the preselected index, and OnEnd_SelectList_Sort
            // receives the choice.
            selectListUIHandler.Setup(
                _text_Sort_Title.Type,
                _text_Sort_Title.ID,
                list,
                (int)_memberSortType,
                OnEnd_SelectList_Sort);
            // hidePrevious false keeps this list visible underneath the selection popup.
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamMemberList, hidePrevious: false);
        }

        public void OnClick_Reject()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("拒絕玩家加入車隊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            // Reject only flags the pending list; membership does not change, so the member list
            // keeps its cache.
            _pendingListDataTimer.ShouldRefresh = true;
            _teamSystem.SendCheckRequest(_pendingInfoWindow.CurrentPendingInfo.PlayerID, false);
        }

        public void OnClick_RejectAll()
        {
            // The confirm popup is skipped when there is nothing to reject.
            if (_pendingList == null || _pendingList.Length == 0) return;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_60"),
                btn1Text: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                btn1Color: BtnBGColor.Red,
                hideOnClickBtn1BG: true,
                iconName: "app_check",
                btn2Text: ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_59"),
                btn2Color: BtnBGColor.Green,
                btn2Event: RejectAll);
        }

        void RejectAll()
        {
            // Rechecked because the list may have emptied between opening the popup and
            // confirming.
            if (_pendingList == null || _pendingList.Length == 0) return;
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("拒絕所有玩家加入車隊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _pendingListDataTimer.ShouldRefresh = true;
            _teamSystem.SendCheckRequestAll(false);
        }

        public void OnClick_Agree()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("同意玩家加入車隊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            // Agree flags both lists, since an accepted applicant leaves the pending list and
            // joins the members.
            _memberListDataTimer.ShouldRefresh = true;
            _pendingListDataTimer.ShouldRefresh = true;
            _teamSystem.SendCheckRequest(_pendingInfoWindow.CurrentPendingInfo.PlayerID, true);
        }

        public void OnClick_AgreeAll()
        {
            if (_pendingList == null || _pendingList.Length == 0) return;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_61"),
                btn1Text: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                btn1Color: BtnBGColor.Red,
                hideOnClickBtn1BG: true,
                iconName: "app_check",
                btn2Text: ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_59"),
                btn2Color: BtnBGColor.Green,
                btn2Event: AgreeAll);
        }

        void AgreeAll()
        {
            if (_pendingList == null || _pendingList.Length == 0) return;
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("同意所有玩家加入車隊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _memberListDataTimer.ShouldRefresh = true;
            _pendingListDataTimer.ShouldRefresh = true;
            _teamSystem.SendCheckRequestAll(true);
        }

        public void ShowMemberInfoWindow(TeamMemberInfo memberInfo)
        {
            // The target is set on the member info screen before it is shown, and hidePrevious
            // false keeps this list beneath it.
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberInfoUIHandler>(UI.TeamMemberInfo).SetTarget(memberInfo);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamMemberInfo, UI.TeamMemberList, hidePrevious: false);
        }

        public void ShowPendingInfoWindow(TeamPendingInfo pendingInfo)
        {
            _pendingInfoWindow.Show(pendingInfo);
        }

        /// <summary>
        /// 重新整理自己的隊員資料
        /// </summary>
        public void RefreshMyMemberInfo()
        {
            // OnGetMemberInfoResponse handles the answer, and may leave the team screens if the
            // info is no longer valid.
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新自己的隊員資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendGetMyMemberInfo();
        }

        /// <summary>
        /// 重新整理車隊資料
        /// </summary>
        public void RefreshMyTeamInfo()
        {
            // OnGetTeamInfoResponse stores the result in DataMgr.MyTeam and updates the count and
            // main UI.
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新車隊資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _teamSystem.SendGetMyTeamInfo();
        }

        /// <summary>
        /// 重新整理隊員清單
        /// </summary>
        public void RefreshMemberList()
        {
            // Forces a server fetch even if the cached list looks current.
            _memberListDataTimer.ShouldRefresh = true;
            CheckUIData_MemberList();
        }

        void OnShowBefore()
        {
            {
                // The top menu (the tab toggles) is shown only when the player's member info
                // allows handling requests.
                _topMenuObj.SetActive(ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanCheckRequest());

                // Pending is turned off before member is turned on, and the tweens are reset
                // directly because the tween listeners are not attached until OnAfterShow.
                _pendingToggle.isOn = false;
                _tween_PendingList.ResetViewToFrom();

                _memberToggle.isOn = true;
                _tween_MemberList.ResetViewToTo();

                if (ISingleton<DataMgr>.Inst.MyTeamMemberList != null &&
                    ISingleton<DataMgr>.Inst.MyTeamMemberList.Length > 0)
                {
                    // Copying into a new array means SortMemberList's in-place swaps reorder only
                    // this handler's array, not DataMgr's.
                    _memberList = new TeamMemberInfo[ISingleton<DataMgr>.Inst.MyTeamMemberList.Length];
                    Array.Copy(ISingleton<DataMgr>.Inst.MyTeamMemberList, _memberList, _memberList.Length);
                }
                else
                    _memberList = null;
                if (ISingleton<DataMgr>.Inst.MyTeamPendingList != null &&
                    ISingleton<DataMgr>.Inst.MyTeamPendingList.Length > 0)
                {
                    _pendingList = new TeamPendingInfo[ISingleton<DataMgr>.Inst.MyTeamPendingList.Length];
                    Array.Copy(ISingleton<DataMgr>.Inst.MyTeamPendingList, _pendingList, _pendingList.Length);
                }
                else
                    _pendingList = null;

                // Clears rows from the previous visit before anything is redrawn.
                _gamePool_MemberListObj.DespawnAll();
                _gamePool_PendingListObj.DespawnAll();

                // A vertical normalized position of 1 is the top of a ScrollRect.
                _memberListScrollRect.verticalNormalizedPosition = 1;
                _pendingListScrollRect.verticalNormalizedPosition = 1;
                // Resets the sort to the first option and draws the member rows from the cached
                // copy.
                OnEnd_SelectList_Sort(0);
                // The empty-list text is shown by default, and SetupPendingListObj or
                // CheckUIData_PendingList changes it later.
                _pendingListNoDataText.SetActive(true);

                // If setting isOn above already started a fetch, the loading check makes this call
                // return without sending a second request.
                CheckUIData_MemberList();
            }
        }

        void OnAfterShow()
        {
            // Attached only after the show completes, so the isOn changes in OnShowBefore play no
            // toggle sound or tween; OnHideBefore removes the same four listeners.
            _memberToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _pendingToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _memberToggle.onValueChanged.AddListener(_tween_MemberList.Play);
            _pendingToggle.onValueChanged.AddListener(_tween_PendingList.Play);

            UpdateMemberCountUI();
        }

        void OnHideBefore()
        {
            _memberToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _pendingToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _memberToggle.onValueChanged.RemoveListener(_tween_MemberList.Play);
            _pendingToggle.onValueChanged.RemoveListener(_tween_PendingList.Play);
        }

        void OnAfterHide()
        {
            // Removes itself so that hides not started by the back button do not close the screen
            // through ArkUIMgr.
            _window.OnAfterHide -= OnAfterHide;
            ISingletonMono<ArkUIMgr>.Inst.Hide(UI.TeamMemberList);
        }

        void CheckUIData()
        {
            CheckUIData_MemberList();
            CheckUIData_PendingList();
        }

        void CheckUIData_MemberList()
        {
            // A visible loading indicator means a request is already in flight, so this call does
            // nothing.
            if (_loadingUI_Member.IsShow())
                return;
            // With no refresh needed, the rows are rebuilt from the cached _memberList without
            // contacting the server.
            if (!_memberListDataTimer.ShouldRefresh)
            {
                SetupMemberListObj();
                return;
            }
            // Old rows are cleared while loading, and OnGetMemberListResponse hides the indicator
            // and fills the list again.
            _gamePool_MemberListObj.DespawnAll();
            _loadingUI_Member.Show(0);
            _teamSystem.SendGetMemberList();
        }

        void CheckUIData_PendingList()
        {
            if (_loadingUI_Pending.IsShow())
                return;
            if (!_pendingListDataTimer.ShouldRefresh)
            {
                SetupPendingListObj();
                return;
            }

            _gamePool_PendingListObj.DespawnAll();
            _loadingUI_Pending.Show(0);
            _teamSystem.SendGetRequestList();
            // Hidden during loading, and OnGetRequestListResponse or SetupPendingListObj sets it
            // again.
            _pendingListNoDataText.SetActive(false);
        }

        void OnEnd_SelectList_Sort(int selectedIdx)
        {
            // The index is cast directly to the sort type, so list order must match the enum
            // values.
            _memberSortType = (TeamMemberListSortType)selectedIdx;
            _text_Sort_Value.ID = _localizationID_SortType[selectedIdx];
            _text_Sort_Value.Refresh();
            // The sort value text and the selected list item show the same localization ID.
            _text_SortListItem.ID = _text_Sort_Value.ID;
            _text_SortListItem.Refresh();
            // Re-sorts and respawns the rows from the cache, with no server request.
            SetupMemberListObj();
        }

        void OnGetMemberListResponse(TeamMemberInfo[] memberList)
        {
            _loadingUI_Member.Hide();
            // Cleared before the empty check, so an empty reply still counts as fetched.
            _memberListDataTimer.ShouldRefresh = false;
            // A stale team info is refreshed here, and that request opens the waiting overlay.
            if (_myTeamInfoDataTimer.ShouldRefresh)
            {
                RefreshMyTeamInfo();
            }
            // The count comes from DataMgr.MyTeam, not from this response.
            UpdateMemberCountUI();

            // An empty or missing member list is treated as an unknown error, and the player is
            // prompted to restart.
            if (memberList == null || memberList.Length == 0)
            {
                _memberList = null;
                ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
                return;
            }

            _memberList = new TeamMemberInfo[memberList.Length];
            Array.Copy(memberList, _memberList, _memberList.Length);

            SetupMemberListObj();
        }

        void OnGetRequestListResponse(bool isSuccess, TeamPendingInfo[] pendingList)
        {
            _loadingUI_Pending.Hide();

            if (isSuccess)
            {
                // On failure the flag stays set, so the next time the pending tab is turned on the
                // request is sent again.
                _pendingListDataTimer.ShouldRefresh = false;
            }
            else
            {
                // The popup's close action hides the applicant window, and its second close action
                // re-requests the player's own member info; the returned list below is still
                // applied.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                    onCloseBtnClick: _pendingInfoWindow.Hide,
                    hideOnClickBtn1BG: true,
                    iconName: "app_check",
                    hideOnClickBtn2BG: true,
                    isTopmost: true,
                    onCloseBtnClick_1: RefreshMyMemberInfo);
            }

            // An empty reply clears the cache and shows the no-data text instead of rows.
            if (pendingList == null || pendingList.Length == 0)
            {
                _pendingList = null;
                _pendingListNoDataText.SetActive(true);
                return;
            }

            _pendingList = new TeamPendingInfo[pendingList.Length];
            Array.Copy(pendingList, _pendingList, _pendingList.Length);

            SetupPendingListObj();
        }

        /// <summary>
        /// Handles both single and all-at-once agree or reject; any confirm popup still open is
        /// closed first.
        /// </summary>
        void OnCheckRequestResponse(bool isSuccess, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            if (isSuccess)
            {
                _pendingInfoWindow.Hide();
                // CheckUIData reloads the pending list, and also the member list if an agree had
                // flagged it.
                _pendingListDataTimer.ShouldRefresh = true;
                CheckUIData();
            }
            else
            {
                // The error code picks which reload the popup's second close action runs: the
                // pending list again, or the player's own member info.
                switch (errorCode)
                {
                    case "1101156":
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                            ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_62"),
                            onCloseBtnClick: _pendingInfoWindow.Hide,
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            isTopmost: true,
                            onCloseBtnClick_1: CheckUIData_PendingList);
                        break;
                    case "1101110":
                    case "1101142":
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                            onCloseBtnClick: _pendingInfoWindow.Hide,
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            isTopmost: true,
                            onCloseBtnClick_1: RefreshMyMemberInfo);
                        break;
                    default:
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                            onCloseBtnClick: _pendingInfoWindow.Hide,
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            isTopmost: true,
                            onCloseBtnClick_1: CheckUIData_PendingList);
                        break;
                }
            }
        }

        void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            // An invalid own member info clears MyTeam and shows the Team screen over the Lobby,
            // leaving this screen's flow.
            if (myMemberInfo == null || !myMemberInfo.IsValid())
            {
                ISingleton<DataMgr>.Inst.MyTeam = null;
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby, hidePrevious: false);
                return;
            }
            // If the player may no longer handle requests, the member tab is forced on and the tab
            // menu is hidden.
            if (!myMemberInfo.CanCheckRequest())
            {
                _memberToggle.isOn = true;
                _topMenuObj.SetActive(false);
            }
            // The member list is always re-fetched, and the main team UI is updated for the
            // player's position.
            _memberListDataTimer.ShouldRefresh = true;
            CheckUIData_MemberList();
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
        }

        void OnBuyMemberMaxResponse(bool isSuccess, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            if (isSuccess)
            {
                // Closes the buy confirmation still on screen; UpdateMemberCountUI reads the count
                // and purchase counter from DataMgr.MyTeam.
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
                UpdateMemberCountUI();
            }
            else
            {
                // Each failure code chooses the follow-up: refresh own member info, show the
                // not-enough-diamond popup, refresh team info, or show just a message.
                switch (errorCode)
                {
                    case "1102410":
                    case "1102442":
                        ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(
                            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            onCloseBtnClick: ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent,
                            isTopmost: true,
                            onCloseBtnClick_1: RefreshMyMemberInfo);
                        break;
                    case "1102435":
                        ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                        break;
                    case "1102469":
                    case "1102470":
                        ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(
                            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            onCloseBtnClick: ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent,
                            isTopmost: true,
                            onCloseBtnClick_1: RefreshMyTeamInfo);
                        break;
                    default:
                        ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(
                            ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                            hideOnClickBtn1BG: true,
                            iconName: "app_check",
                            hideOnClickBtn2BG: true,
                            isTopmost: true);
                        break;
                }
            }
        }

        void OnGetTeamInfoResponse(TeamInfo playerTeam)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            // Invalid team info is handled as an unknown error with a restart prompt, and MyTeam
            // is left unchanged.
            if (playerTeam == null || !playerTeam.IsValid())
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
                return;
            }

            // Stored globally and the team-info flag is cleared so OnGetMemberListResponse stops
            // requesting it.
            ISingleton<DataMgr>.Inst.MyTeam = playerTeam;
            _myTeamInfoDataTimer.ShouldRefresh = false;
            UpdateMemberCountUI();
            ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByTeamInfo();
        }

        void SetupMemberListObj()
        {
            // Rows are always despawned first, so an empty list leaves the view blank.
            _gamePool_MemberListObj.DespawnAll();

            if (_memberList == null || _memberList.Length == 0)
                return;

            SortMemberList();

            for (int i = 0; i < _memberList.Length; i++)
            {
                // The player's own row is found by comparing each PlayerID with the app's player
                // ID.
                bool isMyInfo = _memberList[i].PlayerID == ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID;
                // Rank shown is i + 1, so after sorting the first row is rank 1.
                _gamePool_MemberListObj.Spawn(_gamePool_MemberListObj.Prefab.transform.parent).GetComponent<TeamMemberListUIObj>().Setup(i + 1, this, _memberList[i], _memberSortType, isMyInfo);
                if (isMyInfo)
                {
                    // When the server list reports a different position for the player, DataMgr is
                    // updated and the tab menu and main UI are redrawn to match the new rights.
                    if (_memberList[i].Position != ISingleton<DataMgr>.Inst.MyTeamMemberInfo.Position)
                    {
                        // 更新自己的 Position 資訊
                        ISingleton<DataMgr>.Inst.MyTeamMemberInfo.Position = _memberList[i].Position;
                        _topMenuObj.SetActive(ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanCheckRequest());
                        ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
                    }
                }
            }

            _memberListScrollRect.verticalNormalizedPosition = 1;
        }

        void SetupPendingListObj()
        {
            _gamePool_PendingListObj.DespawnAll();

            // With nothing pending, only the no-data text is shown.
            if (_pendingList == null || _pendingList.Length == 0)
            {
                _pendingListNoDataText.SetActive(true);
                return;
            }

            for (int i = 0; i < _pendingList.Length; i++)
            {
                // Rows are spawned under the prefab's parent in server order, and each gets this
                // handler so its click can open ShowPendingInfoWindow.
                _gamePool_PendingListObj.Spawn(_gamePool_PendingListObj.Prefab.transform.parent).GetComponent<TeamPendingListUIObj>().Setup(this, _pendingList[i]);
            }

            _pendingListScrollRect.verticalNormalizedPosition = 1;
            _pendingListNoDataText.SetActive(false);
        }

        /// <summary>
        /// 從 0（最上面）往下排到底
        /// </summary>
        void SortMemberList()
        {
            for (int i = 0; i < _memberList.Length - 1; i++)
            {
                for (int j = i + 1; j < _memberList.Length; j++)
                {
                    TeamMemberInfo memberInfo_i = _memberList[i];
                    TeamMemberInfo memberInfo_j = _memberList[j];

                    // CompareTo on the boxed IComparable values expects both selectors to return
                    // the same type, which holds because one selector is used for both sides.
                    if (_getSortValueMap[_memberSortType].Invoke(memberInfo_i).CompareTo(_getSortValueMap[_memberSortType].Invoke(memberInfo_j)) < 0)
                    {
                        SwapTeamListPos(i, j);
                    }
                }
            }
        }

        /// <summary>
        /// 置換位置
        /// </summary>
        void SwapTeamListPos(int i, int j)
        {
            TeamMemberInfo tempTeamInfo = _memberList[i];
            _memberList[i] = _memberList[j];
            _memberList[j] = tempTeamInfo;
        }

        void UpdateMemberCountUI()
        {
            _memberCount.text = ISingleton<DataMgr>.Inst.MyTeam.GetMemberCountStr();
            // Forces an immediate layout pass so the container fits the new count text this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_memberCount.rectTransform);

            // The buy button needs the player's right to buy and a purchase step left. Example:
            // with three Cost entries, Times 3 hides the button, which keeps
            // OnClick_BuyMemberMax's indexing in range.
            _buyMemberMaxBtnRoot.SetActive(ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanBuyMemberMax() &&
                ISingleton<DataMgr>.Inst.MyTeam.BuyMemberCountMax_Times < ISingleton<DataMgr>.Inst.TeamConfig.BuyMemberCountMax_Cost.Length);
        }
    }
}
