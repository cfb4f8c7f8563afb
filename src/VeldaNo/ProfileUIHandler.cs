/*
 * Drives the player profile window: it fills name, car, VIP time, location, title, team, mileage,
 * win counts and ghost-car cups from the shared DataMgr, and routes the window's buttons to other
 * screens and popups. Each time the window is about to show, data whose DataTimer says
 * ShouldRefresh is requested in one CmdHandler batch, and the batch callback picks between the
 * full and placeholder layouts. Server replies come back through events on the PlayerSystem,
 * TeamSystem, GhostCarSystem, MailSystem and StoreSystem objects created in Awake; each successful
 * reply clears its timer's ShouldRefresh so the next show skips that request. Location changes and
 * renames are two-step flows: an optional data request under a waiting overlay, then a select list
 * or an input popup whose callbacks send the change.
 */
using System;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using static Ark.LandeTo;
using UnityEngine.Events;

namespace VeldaNo {
    /// <summary>
    /// 個人資訊
    /// </summary>
    public class ProfileUIHandler : MonoBehaviour {
        /// <summary>
        /// Inspector-assigned references; Start, OnDestroy and the refresh methods dereference them
        /// without null checks, so each one must be set in the scene or prefab.
        /// </summary>
        [SerializeField]
        WindowHandler _window;
        [SerializeField]
        PlayerAvatarUI _playerAvatar;
        [SerializeField]
        Text _nameText;
        [SerializeField]
        Text _carText;
        [SerializeField]
        Text _idText;
        [SerializeField]
        Text _vipDateText;
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _locationText;
        [SerializeField]
        Text _teamText;
        [SerializeField]
        Text _mileText;
        [SerializeField]
        Text _localWinsText;
        [SerializeField]
        Text _globalWinsText;
        [SerializeField]
        Text _ghostScoreText;
        [SerializeField]
        Text _ghostCrownText;
        [SerializeField]
        Text _ghostGoldText;
        [SerializeField]
        Text _ghostSilverText;
        [SerializeField]
        Text _ghostCopperText;
        [SerializeField]
        Button _menuButton;
        [SerializeField]
        Button _locationButton;
        [SerializeField]
        Button _titleButton;
        [SerializeField]
        Button _buffButton;
        [SerializeField]
        Button _timeButton;
        [SerializeField]
        Button _itemButton;
        [SerializeField]
        Button _partnerButton;
        [SerializeField]
        Button _nameEditButton;
        [SerializeField]
        Button _idCopyButton;
        [SerializeField]
        Button _ghostCarTipButton;
        [SerializeField]
        GameObject _remindIcon;

        /// <summary>
        /// Written from PlayerProfile.ArkId in RefreshUI; nothing else in this class reads it.
        /// </summary>
        string _arkID;

        /// <summary>
        /// Request objects created in Awake so they exist before Start subscribes to their response
        /// events.
        /// </summary>
        TeamSystem _teamSystem;
        MailSystem _mailSystem;
        PlayerSystem _playerSystem;
        GhostCarSystem _ghostCarSystem;
        StoreSystem _storeSystem;

        /// <summary>
        /// Shared per-data-kind timers fetched from DataTimerMgr in Start. ShouldRefresh decides
        /// whether a request is sent; this class clears it after a successful reply, and the rename
        /// flow sets it back to true for profile and consumable items.
        /// </summary>
        DataTimer _profilerDataTimer;
        DataTimer _myTeamInfoDataTimer;
        DataTimer _ghostCarDataTimer;
        DataTimer _mailDataTimer;
        DataTimer _locationDataTimer;
        DataTimer _itemDataTimer;
        DataTimer _vipDataTimer;
        //indicator
        List<int> _waitingIdList = new List<int>();

        /// <summary>
        /// Button handlers assigned in init(); Start passes each field's current value to
        /// AddListener, so reassigning a field afterwards would not change what the button calls.
        /// </summary>
        UnityAction _onMenuAction;
        UnityAction _onLocationAction;
        UnityAction _onTitleAction;
        UnityAction _onBuffAction;
        UnityAction _onTimeAction;
        UnityAction _onItemAction;
        UnityAction _onPartnerAction;
        UnityAction _onNameEditAction;
        UnityAction _onIDCopyAction;
        UnityAction _onGhostCarTipAction;

        /// <summary>
        /// Mirrors the active state of _remindIcon and is only changed inside RefreshRemindIcon.
        /// </summary>
        bool _isShowRemindIcon = false;
        public bool IsShowRemindIcon => _isShowRemindIcon;

        /// <summary>
        /// Holds the latest text typed in the rename popup; cleared when the popup opens and read
        /// both when the user confirms and when the server answers the rename.
        /// </summary>
        string _changeName;

        /// <summary>
        /// Becomes true only after the first batch in checkUIData succeeds; until then each show
        /// blanks the avatar and passes true as the last argument to MultiCmdAddEnd.
        /// </summary>
        bool _firstUIDataChecked;

        /// <summary>
        /// Placeholder text for fields with no value, used by RefreshUI and DefaultInfoUI.
        /// </summary>
        public static string NoneString = "---";

        void Awake() {
            _playerSystem = new PlayerSystem();
            _ghostCarSystem = new GhostCarSystem();
            _teamSystem = new TeamSystem();
            _mailSystem = new MailSystem();
            _storeSystem = new StoreSystem();
        }
        /// <summary>
        /// init() must run before the AddListener calls below, otherwise every action field would
        /// still be null when handed to the buttons.
        /// </summary>
        void Start() {
            init();

            _window.OnShowBefore += onShowBefore;
            _window.OnAfterShow += onAfterShow;
            _window.OnHideBefore += onHideBefore;

            _playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
            _playerSystem.OnGetAppPlayerIDResponse += onGetAppPlayerIDResponse;
            _playerSystem.OnGetLocationListResponse += onGetLocationListResponse;
            _playerSystem.OnGetVIPInfoResponse += onGetVIPInfoResponse;
            _teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;
            _mailSystem.OnGetUnReadCountResponse += OnGetUnReadCountResponse;
            _ghostCarSystem.onGetPlayInfoResponse += OnGhostCarGetPlayInfoResponse;

            _storeSystem.OnGetConsumeItem += OnGetConsumeItem;
            _storeSystem.OnUseConsumeItem += OnUseConsumeItem;

            _profilerDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile);
            _myTeamInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamInfo);
            _ghostCarDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.GhostCar);
            _mailDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Mail);
            _locationDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Location);
            _itemDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem);
            _vipDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.VipInfo);

            // Each button gets the delegate stored in its matching action field at this moment.
            _menuButton.onClick.AddListener(_onMenuAction);
            _locationButton.onClick.AddListener(_onLocationAction);
            _titleButton.onClick.AddListener(_onTitleAction);
            _buffButton.onClick.AddListener(_onBuffAction);
            _timeButton.onClick.AddListener(_onTimeAction);
            _itemButton.onClick.AddListener(_onItemAction);
            _partnerButton.onClick.AddListener(_onPartnerAction);
            _nameEditButton.onClick.AddListener(_onNameEditAction);
            _idCopyButton.onClick.AddListener(_onIDCopyAction);
            _ghostCarTipButton.onClick.AddListener(_onGhostCarTipAction);
        }
        /// <summary>
        /// Undoes the window subscriptions and drops the callbacks of the player, team and
        /// ghost-car systems so no response handler runs on a destroyed component.
        /// </summary>
        void OnDestroy() {
            _window.OnShowBefore -= onShowBefore;
            _window.OnAfterShow -= onAfterShow;
            _window.OnHideBefore -= onHideBefore;

            _playerSystem.ClearAllCallback();
            _playerSystem = null;
            _teamSystem.ClearAllCallback();
            _teamSystem = null;
            _ghostCarSystem.ClearAllCallback();
            _ghostCarSystem = null;
        }
        void init() {
            _onMenuAction = () => { ISingletonMono<ArkUIMgr>.Inst.Show(UI.HomeMenu, UI.Profile); };
            // Location flow: with no active account CheckIsActiveAcc shows the not-logged-in popup
            // and nothing else happens. With stale location data a waiting overlay is shown and
            // the list is requested, and onGetLocationListResponse later opens the list; with
            // fresh data the list opens at once.
            _onLocationAction = () => {
                if (CheckIsActiveAcc()) {
                    if (ISingleton<DataMgr>.Inst.PlayerProfile != null && ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc) {
                        if (_locationDataTimer.ShouldRefresh) {
                            // The overlay id is kept so the response handler can hide exactly the
                            // overlays this window opened.
                            _waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求獲取所在地列表", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
                            _playerSystem.SendGetLocationList();
                        } else {
                            ShowLocationListUI();
                        }
                    } else {
                        ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgType.NotAcc).ToString()), null, null);
                    }
                }
            };

            _onTitleAction = () => {
                if (CheckIsActiveAcc()) {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.Title, UI.Profile);
                }
            };
            _onBuffAction = () => {
                if (CheckIsActiveAcc()) {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.Buff, UI.Profile);
                }
            };
            _onTimeAction = () => {
                if (CheckIsActiveAcc()) {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.TimingGrade, UI.Profile);
                }
            };
            _onItemAction = () => {
                if (CheckIsActiveAcc()) {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.Item, UI.Profile);
                }
            };
            _onPartnerAction = () => {
                if (CheckIsActiveAcc()) {
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.Partner, UI.Profile);
                }
            };
            // Rename flow: the rename item count must be current before the popup can show it, so
            // with stale item data the popup opens from OnGetConsumeItem after the reply instead.
            _onNameEditAction = () => {
                if (CheckIsActiveAcc()) {
                    if (_itemDataTimer.ShouldRefresh) {
                        _waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求持有道具資訊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
                        _storeSystem.SendGetConsumeItem();
                    } else {
                        ShowChangeNameUI();
                    }
                }
            };
            _onIDCopyAction = () => {
                // Copies the visible text of the ID label, which is whatever form the last ID
                // update wrote into it.
                ClipboardHelper.ClipBoard = _idText.text;

                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    PopMsgUIHandler.PopType.NoBtnMsg,
                    ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "45"),
                    null,
                    null
                    );
            };
            // Informational popup about ghost cars; no confirm or cancel callback is attached.
            _onGhostCarTipAction = () => {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("98"),
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("97"),
                    TextAnchor.MiddleLeft,
                    null,
                    null,
                    BtnBGColor.Red,
                    null,
                    true,
                    "app_check",
                    null,
                    BtnBGColor.Green,
                    null,
                    true,
                    "app_check",
                    false,
                    null,
                    0
                    );
            };
        }

        /// <summary>
        /// 顯示修改玩家名稱UI
        /// </summary>
        public void ShowChangeNameUI() {
            // Cleared first so a confirm press with nothing typed is ignored by
            // OnChangeNameConfirm instead of reusing an earlier name.
            _changeName = string.Empty;

            // Without a rename item, or with a count of zero, the else branch shows message "86"
            // in place of the input popup.
            var t = ISingleton<DataMgr>.Inst.ConsumeItemList.Find((ConsumeItem c) => c.ID == ConsumeItem.Special_PlayerRename);
            if (t != null && t.Count > 0) {
                UIConfigMgr config = ISingleton<UIConfigMgr>.Inst;
                PopMsgUIHandler popMsg = ISingletonMono<PopMsgUIHandler>.Inst;

                string title = config.ProfileConfig.GetText("47");
                string preHightlightMsg = config.ProfileConfig.GetText("48");
                // The count shown is the locally cached one, for example text "48" followed by
                // "：3" when three rename items are held.
                string highlightMsg = preHightlightMsg + "：" + t.Count;
                string ChangeNamePlaceHolder = config.ProfileConfig.GetText("49");
                string confirmMsg = config.ProfileConfig.GetText("54"); //使用

                // Confirm calls OnChangeNameConfirm, and the input field reports each change of
                // text to OnChangeName, which stores it in _changeName.
                popMsg.Show(
                    highlightMsg,
                    title,
                    TextAnchor.MiddleCenter,
                    null,
                    null,
                    BtnBGColor.Red,
                    null,
                    true,
                    "app_check",
                    confirmMsg,
                    BtnBGColor.Green,
                    OnChangeNameConfirm,
                    false,
                    "app_check",
                    true,
                    null,
                    0,
                    false,
                    null,
                    CommonMsgPopUIHandler.InputText.SingleLine,
                    InputField.ContentType.Standard,
                    7,
                    string.Empty,
                    ChangeNamePlaceHolder,
                    OnChangeName
                    );
            } else {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("86")
                    );
            }
        }

        /// <summary>
        /// Before the first successful data check the avatar is blanked so no stale avatar shows
        /// while the batch is loading.
        /// </summary>
        void onShowBefore() {
            if (!_firstUIDataChecked) {
                _playerAvatar.SetEmpty();
            }

            checkUIData();
        }

        /// <summary>
        /// Profile-change updates are only listened to while the window is shown; onHideBefore
        /// removes the same handler, keeping one subscription per show.
        /// </summary>
        void onAfterShow() {
            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged += onPlayerProfileChanged;
        }

        void onHideBefore() {
            ISingleton<DataMgr>.Inst.OnPlayerProfileChanged -= onPlayerProfileChanged;
        }

        /// <summary>
        /// Requests are grouped between MultiCmdAddStart and MultiCmdAddEnd so onCheckUIDataOver
        /// runs once after the whole batch. Team info is requested only when its timer is stale and
        /// no team is cached in DataMgr.
        /// </summary>
        void checkUIData() {
            ISingleton<CmdHandler>.Inst.MultiCmdAddStart();
            if (_profilerDataTimer.ShouldRefresh) {
                _playerSystem.SendGetPlayerProfile();
            }
            if (_vipDataTimer.ShouldRefresh) {
                _playerSystem.SendGetVIPInfo();
            }
            if (_myTeamInfoDataTimer.ShouldRefresh && ISingleton<DataMgr>.Inst.MyTeam == null) {
                _teamSystem.SendGetMyTeamInfo();
            }
            if (_ghostCarDataTimer.ShouldRefresh) {
                _ghostCarSystem.SendGetPlayInfo();
            }
            ISingleton<CmdHandler>.Inst.MultiCmdAddEnd(onCheckUIDataOver, null, !_firstUIDataChecked);
        }

        /// <summary>
        /// Nothing happens when the batch fails, and _firstUIDataChecked stays false, so the next
        /// show retries with the avatar blanked again.
        /// </summary>
        void onCheckUIDataOver(bool isSuccess) {
            if (isSuccess) {
                //Profile
                if (ISingleton<DataMgr>.Inst.PlayerProfile != null && ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc)
            {
                    RefreshUI();
                } else {
                    DefaultInfoUI();
                }
                //AppPlayerID
                if (ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID != string.Empty) {
                    _idText.text = ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID;
                } else {
                    _playerSystem.SendGetAppPlayerID();
                }

                // Also asks for the unread mail count on every successful check;
                // OnGetUnReadCountResponse turns it into the remind icon state.
                ISingletonMonoDynamic<GameManager>.Inst.LobbyUI.PreloadData();

                //郵件
                _mailSystem.SendGetUnReadCount();

                // Signals the lobby that profile data has been loaded.
                LobbyUIHandler.PlayerProfileUpdated = true;
                // A team id scanned on the login page opens the team search once the data is in.
                if (!string.IsNullOrEmpty(ISingleton<DataMgr>.Inst.TeamIDByQRCode))
                    ISingletonMonoDynamic<GameManager>.Inst.LobbyUI.GoToJoinTeamByQRCode();
                // Set only here, at the end of the success branch.
                _firstUIDataChecked = true;
            }
        }

        /// <summary>
        /// Only clears the timer; the UI is filled from DataMgr in onCheckUIDataOver, not from the
        /// profile argument.
        /// </summary>
        void onGetPlayerProfileResponse(bool isSuccess, bool isActive, PlayerProfile profile) {
            if (isSuccess) {
                _profilerDataTimer.ShouldRefresh = false;
            } else {
                Debug.Log("獲取車手資料失敗");
            }
        }

        /// <summary>
        /// Besides clearing the timer, a successful reply starts the lobby's VIP info update
        /// process.
        /// </summary>
        void onGetVIPInfoResponse(bool success) {
            if (success) {
                _vipDataTimer.ShouldRefresh = false;
                ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).StartVIPInfoUpdateProcess();
            } else {
                Debug.Log("請求VIP資訊失敗");
            }
        }

        /// <summary>
        /// The timer is cleared even when the request fails, while the icon only changes on
        /// success: a count of 0 hides it and any positive count shows it.
        /// </summary>
        void OnGetUnReadCountResponse(bool success, int count) {
            if (success) {
                RefreshRemindIcon(count > 0);
            }
            _mailDataTimer.ShouldRefresh = false;
        }

        /// <summary>
        /// Reads the ID back from GameManager, not from the id argument, and prefixes it with
        /// "ID:".
        /// </summary>
        void onGetAppPlayerIDResponse(bool success, string id) {
            if (success) {
                _idText.text = "ID:" + ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID;
            } else {
                Debug.Log("獲取玩家ID失敗");
            }
        }

        /// <summary>
        /// The overlays are hidden and the id list emptied before the result is checked, so a
        /// failed request does not leave the waiting screen up.
        /// </summary>
        void onGetLocationListResponse(bool success, int[] data) {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingIdList);
            _waitingIdList.Clear();

            if (success) {
                _locationDataTimer.ShouldRefresh = false;
                ShowLocationListUI();
            } else {
                Debug.Log("獲取所在地清單失敗");
            }
        }

        /// <summary>
        /// Called by the popup's input field; keeps the latest text for confirm.
        /// </summary>
        void OnChangeName(string name) {
            Debug.Log("OnChangeName Name: " + name);
            _changeName = name;
        }

        /// <summary>
        /// Empty input returns with the popup still open. The request is only sent when
        /// NGWord.Check returns true, after closing the popup and showing a waiting overlay.
        /// </summary>
        void OnChangeNameConfirm() {
            if (string.IsNullOrEmpty(_changeName)) {
                return;
            }
            Debug.Log("OnChangeNameConfirm Name: " + _changeName);

            if (NGWord.Check(_changeName)) {
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
                _waitingIdList.Add(ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("修改玩家名稱", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration));
                _storeSystem.SendUseConsumeItem(ConsumeItem.Special_PlayerRename, string.Empty, string.Empty, _changeName);
            }
        }

        /// <summary>
        /// Reply to the rename item use; the waiting overlays are hidden first in both outcomes.
        /// </summary>
        void OnUseConsumeItem(bool isSuccess, int count) {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingIdList);
            _waitingIdList.Clear();
            if (isSuccess) {
                // On success the local profile name and item count are updated right away so the
                // UI changes without waiting for a reload, for example a count of 2 becomes 1.
                ISingleton<DataMgr>.Inst.PlayerProfile.raw_name = _changeName;
                ISingleton<DataMgr>.Inst.ConsumeItemList.Find((ConsumeItem c) => c.ID == ConsumeItem.Special_PlayerRename).Count -= 1;
                RefreshUI();
                // The item window, if present, is refreshed so it also shows the new count.
                ItemUIHandler itemUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ItemUIHandler>(UI.Item);
                if (itemUI) {
                    itemUI.RefreshUI();
                }

                // Both timers are marked stale so the next show fetches the server's own profile
                // and item data over the local edits.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;

                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("51"), // '修改玩家名稱成功'
                    null,
                    TextAnchor.MiddleCenter,
                    null,
                    null,
                    BtnBGColor.Red,
                    null,
                    true,
                    "app_check",
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                    BtnBGColor.Green,
                    null,
                    true,
                    "app_check",
                    false,
                    null,
                    0,
                    false
                    );
            } else {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText("52"),
                    null,
                    TextAnchor.MiddleCenter,
                    null,
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                    BtnBGColor.Red,
                    null,
                    true,
                    "app_check",
                    null,
                    BtnBGColor.Green,
                    null,
                    true,
                    "app_check",
                    false,
                    null,
                    0,
                    false
                    );
            }
        }

        /// <summary>
        /// Only clears the timer; the cup counts are read from DataMgr.GhostCarData in RefreshUI.
        /// </summary>
        void OnGhostCarGetPlayInfoResponse(bool isSuccess) {
            if (isSuccess) {
                _ghostCarDataTimer.ShouldRefresh = false;
            } else {
                Debug.Log("獲取鬼車資料失敗");
            }
        }

        /// <summary>
        /// On failure the overlay is hidden and no popup opens; the timer stays stale so the next
        /// press asks again.
        /// </summary>
        void OnGetConsumeItem(bool isSuccess) {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingIdList);
            _waitingIdList.Clear();

            if (isSuccess) {
                _itemDataTimer.ShouldRefresh = false;
                ShowChangeNameUI();
            }
        }

        /// <summary>
        /// Called while the user moves through the select list; it only previews the chosen
        /// location in the label. An index of -1 means no row is chosen.
        /// </summary>
        void OnModifyLocation(int selectedIdx) {
            if (selectedIdx == -1) {
                return;
            }

            setLocation(ISingleton<DataMgr>.Inst.LocationData[selectedIdx].ToString());
        }

        /// <summary>
        /// Called when selection ends. The choice is written into the cached profile and sent to
        /// the server only when it differs from the current location.
        /// </summary>
        void OnModifyLocationEnd(int selectedIdx) {
            if (selectedIdx == -1) {
                return;
            }

            // Indices from the list map into DataMgr.LocationData, which holds the numeric
            // location ids in the same order as LocationTextList.
            int selectedLocation = ISingleton<DataMgr>.Inst.LocationData[selectedIdx];

            if (selectedLocation.ToString() == ISingleton<DataMgr>.Inst.PlayerProfile.Location) {
                return;
            }

            ISingleton<DataMgr>.Inst.PlayerProfile.Location = selectedLocation.ToString();
            _playerSystem.SendSetLoaction(selectedLocation);
        }

        /// <summary>
        /// Opens the shared select list with the current location preselected and this window's
        /// preview and commit callbacks.
        /// </summary>
        void ShowLocationListUI() {
            SelectListUIHandler selectListUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            int currentLocation;
            // The stored location is a string id; for example "5" with LocationData {3, 5, 7}
            // gives index 1. A non-numeric or unknown id gives -1.
            int currentIdx = int.TryParse(ISingleton<DataMgr>.Inst.PlayerProfile.Location, out currentLocation)
                ? Array.IndexOf(ISingleton<DataMgr>.Inst.LocationData, currentLocation)
                : -1;
            selectListUI.Setup(
                UIConfigType.ProfileConfig,
                "44",
                ISingleton<DataMgr>.Inst.LocationTextList,
                currentIdx,
                OnModifyLocation,
                OnModifyLocationEnd
            );
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.Profile);
        }

        /// <summary>
        /// The reply is cached in DataMgr so later checks skip the team request while a team is
        /// cached; a null reply leaves MyTeam null.
        /// </summary>
        void OnGetTeamInfoResponse(TeamInfo playerTeam) {
            _myTeamInfoDataTimer.ShouldRefresh = false;
            ISingleton<DataMgr>.Inst.MyTeam = playerTeam;
        }

        /// <summary>
        /// 重新整理個人頁面內容
        /// </summary>
        void RefreshUI() {
            // Requires a non-null profile and is only called once onCheckUIDataOver or
            // OnUseConsumeItem has one.
            PlayerProfile profile = ISingleton<DataMgr>.Inst.PlayerProfile;
            // ID
            _arkID = profile.ArkId;
            // 頭像
            _playerAvatar.Set(profile.Avatar, profile.Ranking);
            // 玩家名稱
            string name = profile.raw_name;
            // Guest logins get "(Guest)" appended to the displayed name.
            if (ISingletonMonoDynamic<GameManager>.Inst.LoginType == LoginType.Guest)
                name += "(Guest)";
            _nameText.text = name;
            // 座駕
            if (profile.RaceListCar != null && profile.RaceListCar.Count > 0) {
                // Only the first car of RaceListCar is shown; a null or empty list falls back to
                // NoneString.
                _carText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(profile.RaceListCar[0]);
            } else {
                _carText.text = NoneString;
            }
            // VIP效期
            if (ISingleton<DataMgr>.Inst.VIPInfoData.VipTime > 0) {
                _vipDateText.text = ISingleton<DataMgr>.Inst.VIPInfoData.GetLeftTimeStr(ISingleton<DataMgr>.Inst.VIPInfoData.VipTime);
            } else {
                _vipDateText.text = NoneString;
            }
            // 所在地
            setLocation(profile.Location);
            // 稱號
            setTitle(profile.TitleCurrent);
            // 所屬車隊
            if (ISingleton<DataMgr>.Inst.MyTeam != null && !string.IsNullOrEmpty(ISingleton<DataMgr>.Inst.MyTeam.TeamName)) {
                _teamText.text = ISingleton<DataMgr>.Inst.MyTeam.TeamName;
            } else {
                _teamText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "43");
            }
            // 行駛總里程
            _mileText.text = profile.Milage.ToString();
            // 本地聯機獲勝次數
            _localWinsText.text = (profile.DefeatLocalRace + profile.SD4DefeatLocal).ToString();
            // 全球聯機獲勝次數
            _globalWinsText.text = (profile.DefeatGlobalRace + profile.SD4DefeatGlobal).ToString();
            // 鬼車
            GhostCarInfo ghostCarData = ISingleton<DataMgr>.Inst.GhostCarData;
            // Reads GhostCarData from DataMgr without a null check.
            _ghostScoreText.text = ghostCarData.Score.ToString();
            _ghostCrownText.text = "0";
            _ghostGoldText.text = ghostCarData.GoldCup.ToString();
            _ghostSilverText.text = ghostCarData.SilverCup.ToString();
            _ghostCopperText.text = ghostCarData.CopperCup.ToString();
        }

        /// <summary>
        /// 重設UI內容意思意思就好
        /// </summary>
        void DefaultInfoUI() {
            PlayerProfile profile = ISingleton<DataMgr>.Inst.PlayerProfile;
            // 頭像
            _playerAvatar.SetNoData();
            // 玩家名稱
            _nameText.text = NoneString;
            // 座駕
            _carText.text = NoneString;
            // VIP效期
            _vipDateText.text = NoneString;
            // 稱號
            _titleText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "42"); // 尚未登入
            // 所在地
            _locationText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "42");
            // 所屬車隊
            _teamText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "43");
            // 行駛總里程
            _mileText.text = NoneString;
            // 本地聯機獲勝次數
            _localWinsText.text = NoneString;
            // 全球聯機獲勝次數
            _globalWinsText.text = NoneString;
            // 鬼車
            _ghostScoreText.text = NoneString;
            _ghostCrownText.text = NoneString;
            _ghostGoldText.text = NoneString;
            _ghostSilverText.text = NoneString;
            _ghostCopperText.text = NoneString;
        }

        /// <summary>
        /// Profile更新時重新設定部分細項
        /// </summary>
        /// <param name="profile"></param>
        void onPlayerProfileChanged(PlayerProfile profile) {
            // 所在地
            setLocation(profile.Location);
            // 稱號
            setTitle(profile.TitleCurrent);
        }

        /// <summary>
        /// 設定所在地資訊
        /// </summary>
        /// <param name="id"></param>
        void setLocation(string id) {
            if (!string.IsNullOrEmpty(id)) {
                _locationText.text = ISingleton<UIConfigMgr>.Inst.LocationConfig.GetText(id);
            }
        }

        /// <summary>
        /// 設定稱號資訊
        /// </summary>
        /// <param name="id"></param>
        void setTitle(string id) {
            if (!string.IsNullOrEmpty(id)) {
                _titleText.text = ISingleton<UIConfigMgr>.Inst.TitleConfig.GetText(id);
            }
        }

        /// <summary>
        /// Keeps the icon and IsShowRemindIcon in step.
        /// </summary>
        public void RefreshRemindIcon(bool show) {
            _remindIcon.SetActive(show);
            _isShowRemindIcon = show;
        }

        /// <summary>
        /// 檢查帳號是否已經登入
        /// </summary>
        /// <returns></returns>
        public bool CheckIsActiveAcc() {
            if (ISingleton<DataMgr>.Inst.PlayerProfile != null && ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc) {
                return true;
            } else {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgType.NotAcc).ToString()), null, null);
                return false;
            }
        }
    }
}
