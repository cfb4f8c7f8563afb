/*
 * Runs a team browsing screen with two tabs: a list of teams from the server that can be filtered
 * and sorted, and a form for creating a team. Button handlers and window events update the filter,
 * sort and form state, then send requests through TeamSystem or PlayerSystem. The matching
 * response callbacks hide the loading or waiting indicators, store the results and redraw the list
 * from a pooled item prefab. A second window shows one team's details and offers join or
 * cancel-application actions. Fields such as _requestingTeam, _join_TeamInfo, _cancelJoin and
 * _waitingID carry state from a request to its response, so each callback depends on the send that
 * set them.
 */
using Ark;
using static Ark.LandeTo;
using ValriZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TeamListUIHandler : MonoBehaviour
    {
        [SerializeField] WindowHandler _window;
        [SerializeField] ArkTweenPlayer _showAnim;
        [SerializeField] PageTitleUI _pageTitleUI;
        [SerializeField] GameObject _topMenuObj;
        [SerializeField] Toggle _teamListToggle;
        [SerializeField] ArkTweenPlayer _tween_TeamList;
        [SerializeField] Toggle _createTeamToggle;
        [SerializeField] ArkTweenPlayer _tween_CreateTeam;
        [SerializeField] SoundPlayer _soundPlayer_Toggle;
        [SerializeField] LayoutElement _layoutElement_FilterMask;
        [SerializeField] LoadingUI _loadingUI;
        [SerializeField] InputField _inputField_Search;
        [SerializeField] LocalizationText _text_Filter_Status_Title;
        [SerializeField] LocalizationText _text_Filter_Status_Value;
        [SerializeField] LocalizationText _text_Filter_Location_Title;
        [SerializeField] LocalizationText _text_Filter_Location_Value;
        [SerializeField] LocalizationText _text_NoDataInfo;
        [SerializeField] GamePool _gamePool_ListObj;
        [SerializeField] Button _btn_SortByLevel;
        [SerializeField] Text _btnText_SortByActived;
        [SerializeField] Text _btnText_SortByLevel;
        [SerializeField] Text _btnText_SortByMemberCount;
        [SerializeField] Color _sortBtnTextColor_Enable;
        [SerializeField] Color _sortBtnTextColor_Disable;
        [SerializeField] ScrollRect _listContentScrollRect;
        [SerializeField] Transform _trans_Arrow_SortByActived;
        [SerializeField] Transform _trans_Arrow_SortByMemberCount;
        [SerializeField] Transform _trans_Arrow_SortByLevel;
        [SerializeField] ScrollRect _createContentScrollRect;
        [SerializeField] LocalizationTextForTMP _createNote;
        [SerializeField] InputField _inputField_Create_TeamName;
        [SerializeField] LocalizationText _text_Create_Location_Title;
        [SerializeField] LocalizationText _text_Create_Location_Value;
        [SerializeField] InputField _inputField_Create_Introduction;
        [SerializeField] InputFieldCharacterNum InputFieldCharacterNum;

        // join window
        [SerializeField] WindowHandler _join_Window;
        [SerializeField] Canvas _join_Canvas;
        [SerializeField] TeamLogoUIObj _join_Logo;
        [SerializeField] Text _join_TeamName;
        [SerializeField] Text _join_TeamLevel;
        [SerializeField] LocalizationText _join_Location;
        [SerializeField] Text _join_LeaderName;
        [SerializeField] Text _join_Introduction;
        [SerializeField] Button _join_JoinBtn;
        [SerializeField] CommonButtonUI _join_JoinBtnUI;

        // refresh CD
        [SerializeField] CommonButtonUI _refresh_BtnUI;
        /// <summary>
        /// This is not an elapsed time but a deadline in Time.realtimeSinceStartup seconds while
        /// the refresh cooldown runs, and 0 otherwise. CheckUIData treats any positive value as a
        /// running cooldown.
        /// </summary>
        float _refreshCD_Elapsed;
        /// <summary>
        /// Cooldown length in seconds, added to the current realtime to form the deadline in
        /// CR_Refresh_CD.
        /// </summary>
        const float _refreshCD_Limit = 3;
        /// <summary>
        /// Handle of the running cooldown coroutine, or null when none runs. It is kept so a new
        /// cooldown can stop the old one first.
        /// </summary>
        Coroutine CRRefresh;

        TeamSystem _teamSystem;
        PlayerSystem _playerSystem;
        /// <summary>
        /// Its ShouldRefresh flag decides whether the location list must be fetched before a
        /// location picker may open. OnGetLocationListResponse clears the flag after a successful
        /// fetch.
        /// </summary>
        DataTimer _locationDataTimer;

        /// <summary>
        /// Id of the most recently shown waiting indicator. Every request overwrites it and every
        /// response hides by it, so only the latest outstanding request's indicator is tracked.
        /// </summary>
        int _waitingID = -1;
        /// <summary>
        /// Maximum team name length. For example, ten typed characters are cut back to the first
        /// seven when editing ends.
        /// </summary>
        int _inputField_Create_TeamName_Limit = 7;
        /// <summary>
        /// Maximum introduction length, also passed to InputFieldCharacterNum in OnShowBefore so
        /// its counter matches the truncation.
        /// </summary>
        int _inputField_Create_Introduction_Limit = 80;

        /// <summary>
        /// Its int value doubles as the row index in the status picker and as the index into
        /// _localizationID_FilterStatus, so the values used here must stay within 0 to 2.
        /// </summary>
        TeamJoinSetting _filter_Status;
        /// <summary>
        /// An index into DataMgr.Inst.LocationData rather than a location value, with -1 meaning no
        /// filter. CheckUIData converts it to the value before sending.
        /// </summary>
        int _filter_Location = -1;
        const string _localizationID_FilterNoLimit = "list_5";
        /// <summary>
        /// Labels for the three status picker rows, in row order. Row 0 reuses the same ID as the
        /// no-limit location label.
        /// </summary>
        readonly string[] _localizationID_FilterStatus = { "list_5", "list_6", "list_7" };
        /// <summary>
        /// Last array received from the server. SortTeamList reorders it in place. It stays null
        /// until the first response arrives.
        /// </summary>
        TeamInfo[] _teamInfoList;
        /// <summary>
        /// Derived from the IsRequesting flags of each list response. A non-null value followed by
        /// a response with no requesting team is read as an accepted application.
        /// </summary>
        TeamInfo _requestingTeam;   // 自己有申請過的車隊

        /// <summary>
        /// A location value taken from LocationData, not an index. It is seeded from the player's
        /// profile on each show.
        /// </summary>
        int _create_Location;

        /// <summary>
        /// Team currently shown in the join window. The join and cancel sends use its TeamID, and
        /// the join response updates its IsRequesting flag.
        /// </summary>
        TeamInfo _join_TeamInfo;
        /// <summary>
        /// Tells OnCancelJoinResponse what to do after a successful cancel: only update the list,
        /// join another team, or create a team.
        /// </summary>
        enum CancelJoinState
        {
            Normal,
            JoinOther,
            Create,
        }
        CancelJoinState _cancelJoin;

        /// <summary>
        /// Only an initial value, since OnShowBefore resets the sort on every show.
        /// </summary>
        SortType _sortType = SortType.Level;
        /// <summary>
        /// In SortTeamList each base type puts larger values first, and its _Invert variant puts
        /// smaller values first.
        /// </summary>
        enum SortType
        {
            Actived,
            Actived_Invert,
            Level,
            Level_Invert,
            MemberCount,
            MemberCount_Invert,
        }
        /// <summary>
        /// Arrow rotations about z: 0 degrees for a base (descending) sort and 180 degrees for an
        /// _Invert sort.
        /// </summary>
        readonly Quaternion _quaternion_SortArrow_Down = Quaternion.Euler(0, 0, 0f);
        readonly Quaternion _quaternion_SortArrow_Up = Quaternion.Euler(0, 0, 180f);

        /// <summary>
        /// Picker opener to rerun after the location list arrives. Each opener stores itself here,
        /// so the second call finds the cache fresh and shows the list.
        /// </summary>
        System.Action _funcAfterGetLocationList;

        /// <summary>
        /// Only the location response is subscribed here. The team-system callbacks are attached in
        /// Start.
        /// </summary>
        private void Awake()
        {
            _teamSystem = new TeamSystem();
            _playerSystem = new PlayerSystem();
            _playerSystem.OnGetLocationListResponse += OnGetLocationListResponse;
        }
        void Start()
        {
            _window.OnShowBefore += OnShowBefore;
            _window.OnAfterShow += OnAfterShow;
            _window.OnHideBefore += OnHideBefore;
            // OnAfterHide is subscribed just before this hide and removes itself when it runs. As
            // a result, only a back-button hide goes on to close the TeamList UI through ArkUIMgr.
            _pageTitleUI.BackBtn.onClick.AddListener(() =>
            {
                _window.OnAfterHide += OnAfterHide;
                _window.Hide(false);
            });
            // Disabling the join canvas after the join window hides keeps it from rendering while
            // the window is closed.
            _join_Window.OnAfterHide += OnAfterHide_ForJoinWindow;

            _teamSystem.OnGetTeamListResponse += OnGetTeamListResponse;
            _teamSystem.OnGetTeamListError += OnGetTeamListError;
            _teamSystem.OnCreateTeamResponse += OnCreateTeamResponse;
            _teamSystem.OnJoinTeamResponse += OnJoinTeamResponse;
            _teamSystem.OnCancelJoinResponse += OnCancelJoinResponse;
            _teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;

            _teamInfoList = null;

            // Shared cache timer for location data, read by both location pickers.
            _locationDataTimer = DataTimerMgr.Inst.GetDataTimer(Data.Location);
        }
        /// <summary>
        /// Detaches window events and clears every system callback so no response can reach this
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (_window != null)
            {
                _window.OnShowBefore -= OnShowBefore;
                _window.OnAfterShow -= OnAfterShow;
                _window.OnHideBefore -= OnHideBefore;
                _window = null;
            }
            if (_join_Window != null)
            {
                _join_Window.OnAfterHide -= OnAfterHide_ForJoinWindow;
                _join_Window = null;
            }

            _teamSystem.ClearAllCallback();
            _teamSystem = null;
            _playerSystem.ClearAllCallback();
            _playerSystem = null;

            _teamInfoList = null;
        }

        #region InputField Edit Restriction
        /// <summary>
        /// Runs when team name editing ends. When NGWord.CheckInputChar returns true, the field
        /// takes the possibly rewritten s. Then any text over the limit is replaced by the first
        /// seven characters of s.
        /// </summary>
        void OnInputResultForCreatTeam(string s)
        {
            if (NGWord.CheckInputChar(ref s))
            {
                _inputField_Create_TeamName.text = s;
            }
            if (_inputField_Create_TeamName.text.Length > _inputField_Create_TeamName_Limit)
            {
                _inputField_Create_TeamName.text = s.Substring(0, _inputField_Create_TeamName_Limit);
            }
        }

        /// <summary>
        /// Same end-of-edit handling as the team name, with the 80-character introduction limit.
        /// </summary>
        void OnInputResultForIntroduction(string s)
        {
            if (NGWord.CheckInputChar(ref s))
            {
                _inputField_Create_Introduction.text = s;
            }
            if (_inputField_Create_Introduction.text.Length > _inputField_Create_Introduction_Limit)
            {
                _inputField_Create_Introduction.text = s.Substring(0, _inputField_Create_Introduction_Limit);
            }
        }
        #endregion

        #region ButtonClick
        /// <summary>
        /// UI calls use the default false, so CheckUIData starts the three-second cooldown. Initial
        /// loads pass true.
        /// </summary>
        public void OnClick_Refresh(bool isInit = false)
        {
            CheckUIData(isInit);
        }
        /// <summary>
        /// A non-empty search is sent by text directly and does not pass the cooldown or loading
        /// checks in CheckUIData. An empty search falls back to a normal filtered refresh.
        /// </summary>
        public void OnClick_Search(bool isInit = false)
        {
            if (!string.IsNullOrEmpty(_inputField_Search.text))
            {
                _text_NoDataInfo.Target.enabled = false;

                _gamePool_ListObj.DespawnAll();
                _loadingUI.Show();

                _teamSystem.SendGetTeamList(_inputField_Search.text);
            }
            else
            {
                OnClick_Refresh(isInit);
            }
        }
        public void OnClick_Filter_Status()
        {
            // The current status is passed as the selected row and the result goes to
            // OnEnd_SelectList_Status. The picker is shown via ArkUIMgr with UI.TeamList passed
            // alongside it.
            var dropList = ArkUIMgr.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            dropList.Setup(_text_Filter_Status_Title.Type, _text_Filter_Status_Title.ID, new string[]
                                  {
                                      UIConfigMgr.Inst.GetText(_text_Filter_Status_Value.Type, _localizationID_FilterStatus[0]),
                                      UIConfigMgr.Inst.GetText(_text_Filter_Status_Value.Type, _localizationID_FilterStatus[1]),
                                      UIConfigMgr.Inst.GetText(_text_Filter_Status_Value.Type, _localizationID_FilterStatus[2]),
                                  },
                                  (int)_filter_Status,
                                  OnEnd_SelectList_Status,
                                  null);
            ArkUIMgr.Inst.Show(UI.SelectList, UI.TeamList, false);
        }
        public void OnClick_Filter_Location()
        {
            // 檢查是否有緩存所在地列表
            if (_locationDataTimer.ShouldRefresh)
            {
                // With a stale cache, this method stores itself as the retry, requests the list
                // and returns. OnGetLocationListResponse calls it again once the data is in.
                _waitingID = WaitingUIHandler.Inst.Show("請求獲取所在地列表", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _funcAfterGetLocationList = OnClick_Filter_Location;
                _playerSystem.SendGetLocationList();
            }
            else
            {
                // The array is one longer than LocationData: row 0 is "no limit" and row i+1 is
                // LocationData[i]. The preselected row is _filter_Location + 1, so -1 maps to row
                // 0 and index 2 maps to row 3.
                var listTextList = new string[DataMgr.Inst.LocationData.Length + 1];
                listTextList[0] = UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, _localizationID_FilterNoLimit);
                for (int i = 0; i < DataMgr.Inst.LocationData.Length; ++i)
                {
                    listTextList[i + 1] = UIConfigMgr.Inst.GetText(UIConfigType.LocationConfig, DataMgr.Inst.LocationData[i].ToString());
                }

                var dropList = ArkUIMgr.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
                dropList.Setup(_text_Filter_Location_Title.Type, _text_Filter_Location_Title.ID, listTextList, _filter_Location + 1, OnEnd_SelectList_Location, null);
                ArkUIMgr.Inst.Show(UI.SelectList, UI.TeamList, false);
            }
        }
        public void OnClick_Create_Location()
        {
            // 檢查是否有緩存所在地列表
            if (_locationDataTimer.ShouldRefresh)
            {
                _waitingID = WaitingUIHandler.Inst.Show("請求獲取所在地列表", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _funcAfterGetLocationList = OnClick_Create_Location;
                _playerSystem.SendGetLocationList();
            }
            else
            {
                // This picker uses LocationTextList with no "no limit" row. The preselected row is
                // the position of the stored value in LocationData, which is -1 when the value is
                // absent.
                var dropList = ArkUIMgr.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
                dropList.Setup(_text_Create_Location_Title.Type, _text_Create_Location_Title.ID, DataMgr.Inst.LocationTextList, Array.IndexOf(DataMgr.Inst.LocationData, _create_Location), OnEnd_Create_Location, null);
                ArkUIMgr.Inst.Show(UI.SelectList, UI.TeamList, false);
            }
        }
        /// <summary>
        /// Checks run in order. An empty name shows a message. A name or non-empty introduction
        /// that fails NGWord.Check returns without a dialog. Otherwise a confirmation dialog shows
        /// the price, with DoCreateTeam as its callback.
        /// </summary>
        public void OnClick_CreateTeam()
        {
            if (string.IsNullOrEmpty(_inputField_Create_TeamName.text))
            {
                PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "create_11"));
            }
            else if (!NGWord.Check(_inputField_Create_TeamName.text))
            {
                return;
            }
            else if (!string.IsNullOrEmpty(_inputField_Create_Introduction.text) &&
                     !NGWord.Check(_inputField_Create_Introduction.text))
            {
                return;
            }
            else
            {
                // The price is read here only for the dialog text. DoCreateTeam reads it again for
                // the diamond check.
                int createPrice = DataMgr.Inst.TeamConfig.Cost_CreateTeam;
                string content = string.Format(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "create_5"), _inputField_Create_TeamName.text);
                string title = UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "create_4");
                string cancel = UIConfigMgr.Inst.GetText_Confirm;
                string confirm = UIConfigMgr.Inst.GetPayDiamondStr(createPrice);

                PopMsgUIHandler.Inst.Show(content, title, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red,
                                          null, true, "app_check",
                                          cancel, BtnBGColor.Green, DoCreateTeam, false, "app_check", true,
                                          null, 0, false, null,
                                          CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, confirm);
            }
        }

        /// <summary>
        /// Clicking the active column flips it to Actived_Invert with the arrow up. From any other
        /// state it returns to Actived with the arrow down and this column's text highlighted. For
        /// example: Actived, then Actived_Invert, then Actived. The invert branch needs no recolor
        /// because the column is already highlighted.
        /// </summary>
        public void OnClick_SortByActived()
        {
            if (_sortType == SortType.Actived)
            {
                _sortType = SortType.Actived_Invert;
                _trans_Arrow_SortByActived.localRotation = _quaternion_SortArrow_Up;
            }
            else
            {
                _sortType = SortType.Actived;
                _trans_Arrow_SortByActived.localRotation = _quaternion_SortArrow_Down;
                _btnText_SortByActived.color = _sortBtnTextColor_Enable;
                _btnText_SortByLevel.color = _sortBtnTextColor_Disable;
                _btnText_SortByMemberCount.color = _sortBtnTextColor_Disable;
            }
            SetupTeamListObj();
        }
        /// <summary>
        /// Same toggle scheme as the Actived column: Level flips to Level_Invert, and any other
        /// state moves to Level with highlight.
        /// </summary>
        public void OnClick_SortByLevel()
        {
            if (_sortType == SortType.Level)
            {
                _sortType = SortType.Level_Invert;
                _trans_Arrow_SortByLevel.localRotation = _quaternion_SortArrow_Up;
            }
            else
            {
                _sortType = SortType.Level;
                _trans_Arrow_SortByLevel.localRotation = _quaternion_SortArrow_Down;
                _btnText_SortByActived.color = _sortBtnTextColor_Disable;
                _btnText_SortByLevel.color = _sortBtnTextColor_Enable;
                _btnText_SortByMemberCount.color = _sortBtnTextColor_Disable;
            }
            SetupTeamListObj();
        }
        /// <summary>
        /// Same toggle scheme for member count: MemberCount and MemberCount_Invert alternate, and
        /// the list is redrawn after each click.
        /// </summary>
        public void OnClick_SortByMemberCount()
        {
            if (_sortType == SortType.MemberCount)
            {
                _sortType = SortType.MemberCount_Invert;
                _trans_Arrow_SortByMemberCount.localRotation = _quaternion_SortArrow_Up;
            }
            else
            {
                _sortType = SortType.MemberCount;
                _trans_Arrow_SortByMemberCount.localRotation = _quaternion_SortArrow_Down;
                _btnText_SortByActived.color = _sortBtnTextColor_Disable;
                _btnText_SortByLevel.color = _sortBtnTextColor_Disable;
                _btnText_SortByMemberCount.color = _sortBtnTextColor_Enable;
            }
            SetupTeamListObj();
        }
        #endregion

        #region Window
        /// <summary>
        /// Resets the whole screen on each show, before the listeners in OnAfterShow are attached.
        /// </summary>
        void OnShowBefore()
        {
            ArkUIMgr.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).SetTeamGoBackBtnOn();

            // True when the player already has valid member info. This choice drives the window
            // animation and which navigation is visible.
            bool doTween = DataMgr.Inst.MyTeamMemberInfo != null && DataMgr.Inst.MyTeamMemberInfo.IsValid();
            if (doTween)
            {
                _window.ShowAnimType = WindowAnimType.Tween;
                _window.HideAnimType = WindowAnimType.ReverseShowTween;
            }
            else
            {
                _window.ShowAnimType = WindowAnimType.None;
                _window.HideAnimType = WindowAnimType.None;
                // With no show animation, _showAnim is reset via ResetViewToTo so the view appears
                // in its finished state.
                _showAnim.ResetViewToTo();
            }


            // Members see the back button. Everyone else sees the top menu instead.
            _pageTitleUI.BackBtn.gameObject.SetActive(doTween);
            _topMenuObj.SetActive(!doTween);

            // Toggles and tweens are set while no sound or tween listeners are attached, so these
            // changes play nothing.
            _createTeamToggle.isOn = false;
            _tween_CreateTeam.ResetViewToFrom();
            _teamListToggle.isOn = true;
            _tween_TeamList.ResetViewToTo();

            _inputField_Search.text = string.Empty;
            // Each handler returns early when its filter already sits at row 0. Otherwise it sets
            // the filter and calls OnClick_Refresh, which sends a request and starts the cooldown.
            // On a first show both defaults already match, so nothing is sent.
            OnEnd_SelectList_Location(0);
            OnEnd_SelectList_Status(0);

            _inputField_Create_TeamName.text = string.Empty;

            // int.Parse throws if the profile location is not an integer string. The parsed value
            // is stored as a location value, not an index.
            _create_Location = int.Parse(DataMgr.Inst.PlayerProfile.Location);
            _text_Create_Location_Value.ID = DataMgr.Inst.PlayerProfile.Location;
            _text_Create_Location_Value.Refresh();

            _inputField_Create_Introduction.text = string.Empty;

            _text_NoDataInfo.Target.enabled = false;

            _gamePool_ListObj.DespawnAll();
            // Setting a type other than Level first means that, if the button runs
            // OnClick_SortByLevel, it takes the else branch: descending Level, arrow down, Level
            // text highlighted.
            _sortType = SortType.MemberCount_Invert;
            _btn_SortByLevel.onClick.Invoke();

            _createContentScrollRect.verticalNormalizedPosition = 1;

            // Fills the note's format slots with the create cost and the rename cost.
            _createNote.SetFormatValue(DataMgr.Inst.TeamConfig.Cost_CreateTeam, DataMgr.Inst.TeamConfig.Cost_ModifyTeamName);

            // Cleared so the first response after showing cannot read an application from an
            // earlier visit as accepted.
            _requestingTeam = null;

            this.InputFieldCharacterNum.SetCharacterLimit(_inputField_Create_Introduction_Limit);
        }
        /// <summary>
        /// Listeners added here are removed in OnHideBefore, so repeated shows do not stack
        /// duplicate handlers.
        /// </summary>
        void OnAfterShow()
        {
            _teamListToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _createTeamToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _btn_SortByLevel.onClick.AddListener(_soundPlayer_Toggle.Play);
            _createTeamToggle.onValueChanged.AddListener(_tween_CreateTeam.Play);
            _teamListToggle.onValueChanged.AddListener(_tween_TeamList.Play);
            _inputField_Create_TeamName.onEndEdit.AddListener(OnInputResultForCreatTeam);
            _inputField_Create_Introduction.onEndEdit.AddListener(OnInputResultForIntroduction);

            // A pending QR team id is searched for with isInit true. OnGetTeamListResponse then
            // opens the join window for the matching team.
            if (!string.IsNullOrEmpty(DataMgr.Inst.TeamIDByQRCode))
            {
                _inputField_Search.text = DataMgr.Inst.TeamIDByQRCode;
                OnClick_Search(true);
            }
            else
            {
                // Otherwise the list loads only when none is cached, so reopening keeps the
                // previous results. isInit true avoids the cooldown.
                if (_teamInfoList == null || _teamInfoList.Length == 0)
                    CheckUIData(true);
            }
        }
        void OnHideBefore()
        {
            _teamListToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _createTeamToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _btn_SortByLevel.onClick.RemoveListener(_soundPlayer_Toggle.Play);
            _createTeamToggle.onValueChanged.RemoveListener(_tween_CreateTeam.Play);
            _teamListToggle.onValueChanged.RemoveListener(_tween_TeamList.Play);
            _inputField_Create_TeamName.onEndEdit.RemoveListener(OnInputResultForCreatTeam);
            _inputField_Create_Introduction.onEndEdit.RemoveListener(OnInputResultForIntroduction);
        }
        /// <summary>
        /// Removes itself so that later hides of _window, not started by the back button, do not
        /// also close the TeamList UI.
        /// </summary>
        void OnAfterHide()
        {
            _window.OnAfterHide -= OnAfterHide;
            ArkUIMgr.Inst.Hide(UI.TeamList);
        }
        void OnAfterHide_ForJoinWindow()
        {
            _join_Canvas.enabled = false;
        }
        /// <summary>
        /// Copies the value straight into the mask's minimum height, for example 120 becomes a
        /// minHeight of 120.
        /// </summary>
        void OnValueChanged_FilterMask(float value)
        {
            _layoutElement_FilterMask.minHeight = value;
        }
        #endregion

        #region CheckUIData
        void CheckUIData(bool isInit = false)
        {
            // Requests made while the cooldown deadline is set or the loading UI is visible are
            // dropped silently.
            if (_refreshCD_Elapsed > 0) return;
            if (_loadingUI.IsShow()) return;
            // Initial loads skip the cooldown, so the refresh button stays green after opening.
            // Any earlier cooldown coroutine is stopped before a new one starts.
            if (!isInit)
            {
                if (CRRefresh != null) StopCoroutine(CRRefresh);
                CRRefresh = StartCoroutine(CR_Refresh_CD());
            }

            _text_NoDataInfo.Target.enabled = false;

            _gamePool_ListObj.DespawnAll();
            _loadingUI.Show();

            // Converts the index to a location value, for example index 2 sends LocationData[2].
            // The value -1 is sent unchanged.
            int filter_Location = _filter_Location;
            if (filter_Location >= 0)
                filter_Location = DataMgr.Inst.LocationData[filter_Location];

            _teamSystem.SendGetTeamList(filter_Location, _filter_Status);
        }

        /// <summary>
        /// Greys the refresh button and sets the deadline. For example, at a realtime of 100.0 it
        /// becomes 103.0. It yields each frame until that time passes, then clears the handle and
        /// the deadline and turns the button green. Realtime is used, so Time.timeScale does not
        /// stretch the wait.
        /// </summary>
        IEnumerator CR_Refresh_CD()
        {
            _refresh_BtnUI.SetColor(BtnBGColor.Grey);

            _refreshCD_Elapsed = _refreshCD_Limit + Time.realtimeSinceStartup;
            while (_refreshCD_Elapsed > Time.realtimeSinceStartup) yield return null;

            CRRefresh = null;
            _refreshCD_Elapsed = 0;

            _refresh_BtnUI.SetColor(BtnBGColor.Green);
        }

        /// <summary>
        /// Hides the loading UI and stores the array. An empty or null result shows the no-data
        /// text, with one ID on success and another on failure. Otherwise the list is drawn and the
        /// first team flagged IsRequesting is picked out.
        /// </summary>
        void OnGetTeamListResponse(bool isSuccess, TeamInfo[] teamInfoArray)
        {
            _loadingUI.Hide();

            _teamInfoList = teamInfoArray;
            TeamInfo requestingTeam = null;
            if (_teamInfoList == null || _teamInfoList.Length == 0)
            {
                _text_NoDataInfo.Target.enabled = true;
                _text_NoDataInfo.ID = isSuccess ? "list_17" : "list_31";
                _text_NoDataInfo.Refresh();
            }
            else
            {
                SetupTeamListObj();
                // 找自己申請過的車隊
                for (int i = 0; i < _teamInfoList.Length; ++i)
                {
                    if (!_teamInfoList[i].IsRequesting) continue;

                    requestingTeam = _teamInfoList[i];
                    break;
                }
            }

            // 檢查自己的車隊狀態是否改變了
            if (_requestingTeam != null && requestingTeam == null)
            {
                // 取得自己車隊資料成功並且自己沒有申請中的車隊 => 表示加入成功了
                _waitingID = WaitingUIHandler.Inst.Show("取得自己車隊資料", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                // The method returns before _requestingTeam is overwritten, so
                // OnGetMemberInfoResponse can still read the applied team's name. The QR lookup
                // below is skipped for this response.
                _teamSystem.SendGetMyMemberInfo();
                return;
            }
            // Stores the first requesting team found, or null, for comparison with the next
            // response.
            _requestingTeam = requestingTeam;


            // 檢查是否有指定id
            if (!string.IsNullOrEmpty(DataMgr.Inst.TeamIDByQRCode))
            {
                // The loop guards against a null list. The QR id is cleared after this one
                // response, whether or not a match opened the join window, so later refreshes do
                // not reopen it.
                for (int i = 0; _teamInfoList != null && i < _teamInfoList.Length; ++i)
                {
                    if (_teamInfoList[i].TeamID != DataMgr.Inst.TeamIDByQRCode) continue;

                    ShowJoinWindow(_teamInfoList[i]);
                    break;
                }
                DataMgr.Inst.TeamIDByQRCode = null;
            }
        }
        /// <summary>
        /// Shows the error variant of the no-data text. The list items were already despawned by
        /// the send path.
        /// </summary>
        void OnGetTeamListError(ResultStatus status)
        {
            _text_NoDataInfo.Target.enabled = true;
            _text_NoDataInfo.ID = "list_19";
            _text_NoDataInfo.Refresh();

            _loadingUI.Hide();
        }
        private void OnCreateTeamResponse(bool isSuccess)
        {
            // A failed create only hides the waiting indicator and leaves the form as it is.
            WaitingUIHandler.Inst.Hide(_waitingID);
            if (isSuccess)
            {
                // The open popup is hidden before the success message, which then leads to the
                // Team screen over the Lobby.
                PopMsgUIHandler.Inst.HideCurrent();

                // 檢查車隊資訊
                DataMgr.Inst.MyTeamMemberInfo = null;

                // 顯示系統訊息
                PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "create_6"), onConfirm: () =>
                {
                    ArkUIMgr.Inst.Show(UI.Team, UI.Lobby, false);
                });
            }
        }
        /// <summary>
        /// The join window is hidden for every result. Check means the application is pending: the
        /// team is flagged and the list is redrawn so it sorts to the top. Directly means the
        /// player is now a member: the cached member and team data are cleared, a message is shown,
        /// and the Team screen opens.
        /// </summary>
        private void OnJoinTeamResponse(bool isSuccess, TeamJoinSetting joinState, JSON json)
        {
            WaitingUIHandler.Inst.Hide(_waitingID);
            _join_Window.Hide(false);
            if (isSuccess)
            {
                if (joinState == TeamJoinSetting.Check)
                {
                    _join_Window.Hide(false);
                    _join_TeamInfo.IsRequesting = true;
                    _requestingTeam = _join_TeamInfo;
                    SetupTeamListObj();
                }
                else if (joinState == TeamJoinSetting.Directly)
                {
                    // 檢查車隊資訊
                    DataMgr.Inst.MyTeamMemberInfo = null;
                    DataMgr.Inst.MyTeam = null;

                    // 顯示系統訊息
                    PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_22"), onConfirm: () =>
                    {
                        ArkUIMgr.Inst.Show(UI.Team, UI.Lobby, false);
                    });
                }
            }
        }
        void OnCancelJoinResponse(bool isSuccess, JSON json)
        {
            WaitingUIHandler.Inst.Hide(_waitingID);
            if (isSuccess)
            {
                // Normal means the cancel came from the join window: the flag and the stored
                // application are cleared, the window closes, and the list is redrawn.
                if (_cancelJoin == CancelJoinState.Normal)
                {
                    _join_TeamInfo.IsRequesting = false;
                    _requestingTeam = null;
                    _join_Window.Hide(false);
                    SetupTeamListObj();
                }
                else if (_cancelJoin == CancelJoinState.JoinOther)
                {
                    // After clearing the old application, OnClick_JoinTeam runs again. It now sees
                    // no requesting team and sends the join for _join_TeamInfo.
                    _requestingTeam.IsRequesting = false;
                    _requestingTeam = null;
                    OnClick_JoinTeam();
                }
                else if (_cancelJoin == CancelJoinState.Create)
                {
                    // The list is redrawn with the flag cleared, then the reference is dropped so
                    // the DoCreateTeam call sends the create. That call repeats the diamond check.
                    _requestingTeam.IsRequesting = false;
                    SetupTeamListObj();
                    _requestingTeam = null;
                    DoCreateTeam();
                }
            }
            else
            {
                // On failure the join window is hidden. On the special error code the message
                // names _requestingTeam, and its confirm action opens the Team screen over the
                // Lobby. Any other error goes to GameManager.GameCmdError.
                _join_Window.Hide(false);
                // 檢查錯誤碼, 有可能取消申請完成但伺服器那邊已經不是申請中的狀態(1100932)
                if (json.ToJSON("error").ToString("code") == "1100932")
                {
                    string title = string.Format(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_21"), _requestingTeam.TeamName);
                    PopMsgUIHandler.Inst.Show(title, null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red,
                                              null, true, "app_check",
                                              null, BtnBGColor.Green, null, true, "app_check", false,
                                              PopMsgUIHandler.Inst.HideCurrent, 0, true, () =>
                                              {
                                                  ArkUIMgr.Inst.Show(UI.Team, UI.Lobby, false);
                                              },
                                              CommonMsgPopUIHandler.InputText.None, UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty, null, null, null,
                                              TextAnchor.MiddleCenter, null, true);
                    return;
                }


                GameManager.Inst.GameCmdError(json);
            }
        }

        /// <summary>
        /// The decision is based on the member info stored in DataMgr. When it is valid, the cached
        /// team is cleared and an accepted-application message leads to the Team screen.
        /// _requestingTeam is cleared in both cases.
        /// </summary>
        void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {
            WaitingUIHandler.Inst.Hide(_waitingID);
            if (DataMgr.Inst.MyTeamMemberInfo != null && DataMgr.Inst.MyTeamMemberInfo.IsValid())
            {
                DataMgr.Inst.MyTeam = null;

                // 顯示系統訊息
                PopMsgUIHandler.Inst.Show(string.Format(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_21"), _requestingTeam.TeamName),
                                         onConfirm: () =>
                                         {
                                             ArkUIMgr.Inst.Show(UI.Team, UI.Lobby, false);
                                         });
            }
            _requestingTeam = null;
        }

        /// <summary>
        /// On success the cache is marked fresh and the stored picker opener runs again. On failure
        /// only the waiting indicator hides and no picker opens.
        /// </summary>
        void OnGetLocationListResponse(bool isSuccess, int[] data)
        {
            WaitingUIHandler.Inst.Hide(_waitingID);
            if (isSuccess)
            {
                _locationDataTimer.ShouldRefresh = false;
                _funcAfterGetLocationList();
            }
        }
        /// <summary>
        /// Reselecting the current status does nothing. A new status updates the label and requests
        /// a refresh.
        /// </summary>
        void OnEnd_SelectList_Status(int selectedIdx)
        {
            if (_filter_Status == (TeamJoinSetting)selectedIdx) return;

            SetFilter_Status(selectedIdx);
            OnClick_Refresh();
        }
        /// <summary>
        /// selectedIdx must be 0 to 2, since it indexes the three-entry label array.
        /// </summary>
        void SetFilter_Status(int selectedIdx)
        {
            _filter_Status = (TeamJoinSetting)selectedIdx;
            _text_Filter_Status_Value.ID = _localizationID_FilterStatus[selectedIdx];
            _text_Filter_Status_Value.Refresh();
        }
        /// <summary>
        /// Row 0 is "no limit", so row r maps to filter index r - 1. For example, row 0 compares
        /// against -1.
        /// </summary>
        void OnEnd_SelectList_Location(int selectedIdx)
        {
            if (_filter_Location == selectedIdx - 1) return;

            SetFilter_Location(selectedIdx);
            OnClick_Refresh();
        }
        /// <summary>
        /// An index of -1 shows the no-limit label from TeamConfig. Otherwise the label is keyed by
        /// the location value, for example row 3 gives index 2 and the ID
        /// LocationData[2].ToString().
        /// </summary>
        void SetFilter_Location(int selectedIdx)
        {
            _filter_Location = selectedIdx - 1;

            if (_filter_Location < 0)
            {
                _text_Filter_Location_Value.Type = UIConfigType.TeamConfig;
                _text_Filter_Location_Value.ID = _localizationID_FilterNoLimit;
            }
            else
            {
                _text_Filter_Location_Value.Type = UIConfigType.LocationConfig;
                _text_Filter_Location_Value.ID = DataMgr.Inst.LocationData[_filter_Location].ToString();
            }

            _text_Filter_Location_Value.Refresh();
        }
        void OnEnd_Create_Location(int selectedIdx)
        {
            // The create picker has no "no limit" row, so the row indexes LocationData directly.
            // The stored result is the location value.
            _create_Location = DataMgr.Inst.LocationData[selectedIdx];
            _text_Create_Location_Value.ID = _create_Location.ToString();
            _text_Create_Location_Value.Refresh();
        }
        void SetupTeamListObj()
        {
            // Items are despawned first, so an empty or null list leaves nothing shown.
            _gamePool_ListObj.DespawnAll();
            if (_teamInfoList == null || _teamInfoList.Length == 0) return;

            SortTeamList();

            // New items are spawned under the prefab's own parent, so they land in the same layout
            // container.
            Transform listParent = _gamePool_ListObj.Prefab.transform.parent;
            for (int i = 0; i < _teamInfoList.Length; ++i)
            {
                var go = _gamePool_ListObj.Spawn(listParent);
                var listItem = go.GetComponent<TeamListUIObj>();
                listItem.Setup(this, _teamInfoList[i]);
            }

            // A normalized position of 1 scrolls to the top, so every redraw starts at the first
            // team.
            _listContentScrollRect.verticalNormalizedPosition = 1;
        }
        /// <summary>
        /// An in-place exchange sort. Each slot is compared with every later slot and swapped
        /// whenever the later team should come first. For example, with a Level sort, [3,5,4]
        /// becomes [5,3,4] and then [5,4,3].
        /// </summary>
        void SortTeamList()
        {
            for (int targetIndex = 0; targetIndex < _teamInfoList.Length - 1; ++targetIndex)
            {
                for (int compareIndex = targetIndex + 1; compareIndex < _teamInfoList.Length; ++compareIndex)
                {
                    TeamInfo targetTeam = _teamInfoList[targetIndex];
                    TeamInfo compareTeam = _teamInfoList[compareIndex];

                    // A requesting team already in the target slot stays there. A requesting team
                    // found later is swapped into the slot, so the application sorts to the front.
                    if (targetTeam.IsRequesting) continue;
                    if (compareTeam.IsRequesting)
                    {
                        SwapTeamListPos(targetIndex, compareIndex);
                        continue;
                    }
                    // 排序車隊
                    switch (_sortType)
                    {
                        // Ties break out of the switch and fall through to the time keys. A
                        // strictly better or worse primary key ends the comparison with continue.
                        case SortType.Actived:
                            if (targetTeam.ActivePoint > compareTeam.ActivePoint) continue;
                            if (targetTeam.ActivePoint < compareTeam.ActivePoint)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                        case SortType.Actived_Invert:
                            if (targetTeam.ActivePoint < compareTeam.ActivePoint) continue;
                            if (targetTeam.ActivePoint > compareTeam.ActivePoint)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                        case SortType.Level:
                            if (targetTeam.Level > compareTeam.Level) continue;
                            if (targetTeam.Level < compareTeam.Level)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                        case SortType.Level_Invert:
                            if (targetTeam.Level < compareTeam.Level) continue;
                            if (targetTeam.Level > compareTeam.Level)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                        case SortType.MemberCount:
                            if (targetTeam.MemberCount > compareTeam.MemberCount) continue;
                            if (targetTeam.MemberCount < compareTeam.MemberCount)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                        case SortType.MemberCount_Invert:
                            if (targetTeam.MemberCount < compareTeam.MemberCount) continue;
                            if (targetTeam.MemberCount > compareTeam.MemberCount)
                            {
                                SwapTeamListPos(targetIndex, compareIndex);
                                continue;
                            }
                            break;
                    }
                    // 找不到結果則用時間排序
                    if (targetTeam.ActiveTime > compareTeam.ActiveTime) continue;
                    // ActiveTime breaks primary ties with larger values first. This applies even
                    // for _Invert sorts, since only the primary key flips.
                    if (targetTeam.ActiveTime < compareTeam.ActiveTime)
                    {
                        SwapTeamListPos(targetIndex, compareIndex);
                        continue;
                    }

                    // CreateTime is the last key, larger first. Teams equal on every key are not
                    // swapped.
                    if (targetTeam.CreateTime > compareTeam.CreateTime) continue;
                    if (targetTeam.CreateTime < compareTeam.CreateTime)
                    {
                        SwapTeamListPos(targetIndex, compareIndex);
                        continue;
                    }
                }
            }
        }
        void SwapTeamListPos(int i, int j)
        {
            TeamInfo tempTeam = _teamInfoList[i];
            _teamInfoList[i] = _teamInfoList[j];
            _teamInfoList[j] = tempTeam;
        }
        #endregion

        #region JoinTeam Window
        /// <summary>
        /// Fills the detail texts with white rich-text titles, then configures the join button by
        /// state and shows the window.
        /// </summary>
        public void ShowJoinWindow(TeamInfo teamInfo)
        {
            _join_TeamInfo = teamInfo;
            _join_Logo.Setup(teamInfo.Logo);
            _join_TeamName.text = GetJoinWindowInfoStr(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_11"), teamInfo.TeamName);
            _join_TeamLevel.text = GetJoinWindowInfoStr(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "common_3"), teamInfo.Level.ToString());
            _join_Location.ID = teamInfo.Location.ToString();
            _join_Location.Refresh();
            _join_LeaderName.text = GetJoinWindowInfoStr(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "member_28"), teamInfo.LeaderName);
            _join_Introduction.text = teamInfo.Introduction;

            // All listeners are cleared first, so each show leaves exactly one handler, or none,
            // on the button.
            _join_JoinBtn.onClick.RemoveAllListeners();
            // The branch order matters. Membership hides the button first. A pending application
            // shows cancel even if the team is closed or full. Only after those does the closed or
            // full check apply.
            if (DataMgr.Inst.MyTeamMemberInfo != null && DataMgr.Inst.MyTeamMemberInfo.IsValid())
            {
                // 已經是其他車隊的成員
                _join_JoinBtn.gameObject.SetActive(false);
            }
            else if (teamInfo.IsRequesting)
            {
                // 是目前正在申請的車隊
                _join_JoinBtn.gameObject.SetActive(true);
                _join_JoinBtn.onClick.AddListener(OnClick_CancelJoin);
                _join_JoinBtnUI.Set(UIConfigType.TeamConfig, "list_16", BtnBGColor.Red);

            }
            else if (teamInfo.JoinSetting == TeamJoinSetting.NotAllowed ||
                     teamInfo.MemberCount >= teamInfo.MemberCountMax)
            {
                // 關閉/達最大成員數
                _join_JoinBtn.gameObject.SetActive(false);
            }
            else
            {
                // Both open settings send the same join. Check teams get one button label and
                // Directly teams get another.
                _join_JoinBtn.gameObject.SetActive(true);
                _join_JoinBtn.onClick.AddListener(OnClick_JoinTeam);
                if (teamInfo.JoinSetting == TeamJoinSetting.Check)
                {
                    _join_JoinBtnUI.Set(UIConfigType.TeamConfig, "list_14", BtnBGColor.Green);
                }
                else
                {
                    _join_JoinBtnUI.Set(UIConfigType.TeamConfig, "list_15", BtnBGColor.Green);
                }
            }

            _join_Window.Show();
        }
        /// <summary>
        /// Marked Normal so the cancel response only updates this team and the list.
        /// </summary>
        void OnClick_CancelJoin()
        {
            _waitingID = WaitingUIHandler.Inst.Show("取消申請加入車隊",
                                                GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _cancelJoin = CancelJoinState.Normal;
            _teamSystem.SendCancelJoin(_join_TeamInfo.TeamID);
        }
        /// <summary>
        /// A second application is not sent while one is pending. The player confirms first, and
        /// the cancel-then-join chain continues in OnCancelJoinResponse.
        /// </summary>
        void OnClick_JoinTeam()
        {
            if (_requestingTeam != null)
            {
                // 取消目前申請的車隊
                PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_24"),
                                          UIConfigMgr.Inst.GetText(UIConfigType.TeamConfig, "list_23"),
                                          TextAnchor.MiddleCenter, null,
                                          UIConfigMgr.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                                          UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_CancelJoinThenJoinOther, true, "app_check", false,
                                          null, 0, false, null);
            }
            else
            {
                _waitingID = WaitingUIHandler.Inst.Show("申請加入車隊",
                                                    GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _teamSystem.SendJoinTeam(_join_TeamInfo.TeamID);
            }
        }
        /// <summary>
        /// Cancels the stored application, not the shown team, and marks JoinOther so the response
        /// resends the join.
        /// </summary>
        void OnClick_CancelJoinThenJoinOther()
        {
            _waitingID = WaitingUIHandler.Inst.Show("申請加入新車隊前先取消原本的申請",
                                                GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
            _cancelJoin = CancelJoinState.JoinOther;
            _teamSystem.SendCancelJoin(_requestingTeam.TeamID);
        }
        /// <summary>
        /// Reached from the create dialog and again after a Create cancel. The diamond check runs
        /// each time before anything is sent.
        /// </summary>
        void DoCreateTeam()
        {
            // 檢查鑽石
            int price = DataMgr.Inst.TeamConfig.Cost_CreateTeam;
            int diamond = DataMgr.Inst.PlayerProfile.Diamond;
            if (diamond < price)
            {
                PopMsgUIHandler.Inst.Show_NotEnoughDiamond();
                return;
            }

            // 檢查是否有申請中的車隊, 有的話先取消 再建立新的車隊
            if (_requestingTeam != null)
            {
                _waitingID = WaitingUIHandler.Inst.Show("建立車隊前先取消原本的申請",
                                                    GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _cancelJoin = CancelJoinState.Create;
                _teamSystem.SendCancelJoin(_requestingTeam.TeamID);
            }
            else
            {
                _waitingID = WaitingUIHandler.Inst.Show("建立車隊",
                                                    GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration);
                _teamSystem.SendCreateTeam(_inputField_Create_TeamName.text, _create_Location, _inputField_Create_Introduction.text);
            }

        }
        /// <summary>
        /// Wraps only the title in a white color tag. For example, "Level" and "5" give
        /// "&lt;color=white&gt;Level&lt;/color&gt; 5".
        /// </summary>
        string GetJoinWindowInfoStr(string title, string value)
        {
            return "<color=white>" + title + "</color> " + value;
        }
        #endregion
    }
}
