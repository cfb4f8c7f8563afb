/*
 * Runs the team settings window. Before it shows, every control is rebuilt from DataMgr's team and
 * own member data, and the team ID's QR code is encoded or taken from a static cache. After it
 * shows, toggle listeners are attached, and they are detached before it hides. Each edit shows a
 * waiting indicator, sends a request through the TeamSystem made in Awake, and stores the
 * indicator in _waitingID for the response to hide. Successful updates copy the pending _temp_
 * values into DataMgr; failures rebuild the controls from stored data, and two error codes trigger
 * a re-fetch of the player's own member info.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class TeamSettingUIHandler : MonoBehaviour
    {

        #region Valuables

        [SerializeField] private WindowHandler _window;
        [SerializeField] private ScrollRect _contentScrollRect;

        // 車隊ID
        [SerializeField] private Text _teamID;

        // 加入設定
        [SerializeField] private Text _joinSetting_NeedCheck_Text;
        [SerializeField] private Toggle _joinSetting_NeedCheck_Toggle;
        [SerializeField] private VariableImage _joinSetting_NeedCheck_ToggleIcon;
        /// <summary>
        /// Activated instead of an interactive toggle when the player cannot edit join settings;
        /// see SetupUIByTeamInfo.
        /// </summary>
        [SerializeField] private GameObject _joinSetting_NeedCheck_NoOperatingBtn;

        [SerializeField] private Text _joinSetting_DirectlyJoin_Text;
        [SerializeField] private Toggle _joinSetting_DirectlyJoin_Toggle;
        [SerializeField] private VariableImage _joinSetting_DirectlyJoin_ToggleIcon;
        [SerializeField] private GameObject _joinSetting_DirectlyJoin_NoOperatingBtn;

        [SerializeField] private Text _joinSetting_NoJoin_Text;
        [SerializeField] private Toggle _joinSetting_NoJoin_Toggle;
        [SerializeField] private VariableImage _joinSetting_NoJoin_ToggleIcon;
        [SerializeField] private GameObject _joinSetting_NoJoin_NoOperatingBtn;

        [SerializeField] private SoundPlayer _soundPlayer_Toggle;

        // 車隊公告
        [SerializeField] private Text _teamIntroduction;
        [SerializeField] private Button _introductionEditBtn1;
        [SerializeField] private Button _introductionEditBtn2;
        /// <summary>
        /// Shown only while the introduction edit buttons are interactable.
        /// </summary>
        [SerializeField] private GameObject _introductionEditIcon;

        // QRCODE
        [SerializeField] private WindowHandler _bigQRCodeWindow;
        [SerializeField] private QRCodeEncodeController _qrCodeEncodeController;
        [SerializeField] private RawImage _bigQRCode;

        private TeamSystem _teamSystem;

        /// <summary>
        /// Pending values for the latest update request. OnUpdateTeamInfoResponse writes both into
        /// DataMgr on success, whatever kind of update was sent, so a request that changes one of
        /// them must leave the other equal to the current value.
        /// </summary>
        private TeamJoinSetting _temp_TeamJoinSetting;
        private string _temp_TeamIntroduction;

        /// <summary>
        /// Handle returned by WaitingUIHandler.Show for the latest request, which responses pass to
        /// Hide. One field serves every request, so a newer request replaces the older handle.
        /// </summary>
        private int _waitingID = -1;

        /// <summary>
        /// Static, so the encoded texture outlives this component and is shared by all instances;
        /// _qrCodeTexture_TeamID records which team ID it encodes.
        /// </summary>
        private static Texture2D _qrCodeTexture;
        private static string _qrCodeTexture_TeamID = null;

        #endregion


        #region System

        private void Awake()
        {
            // 初始化系統
            _teamSystem = new TeamSystem();
            // Response handlers are hooked up in Awake, before any request can be sent, and
            // released in OnDestroy through ClearAllCallback.
            _teamSystem.OnUpdateTeamInfoResponse += OnUpdateTeamInfoResponse;
            _teamSystem.OnLeaveTeamResponse += OnLeaveTeamResponse;
            _teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;
        }

        private void Start()
        {

            // Window events drive the show and hide cycle: OnShowBefore fills the controls,
            // OnAfterShow attaches listeners, and OnHideBefore detaches them.
            _window.OnShowBefore += OnShowBefore;
            _window.OnAfterShow += OnAfterShow;
            _window.OnHideBefore += OnHideBefore;

        }

        private void OnDestroy()
        {

            _window.OnShowBefore -= OnShowBefore;
            _window.OnAfterShow -= OnAfterShow;
            _window.OnHideBefore -= OnHideBefore;

            _teamSystem.ClearAllCallback();
            _teamSystem = null;
        }


        private void OnShowBefore()
        {
            // A normalized vertical position of 1 scrolls the content back to the top each time
            // the window opens.
            _contentScrollRect.verticalNormalizedPosition = 1;

            SetupUIByTeamInfo();

            TeamInfo team = ISingleton<DataMgr>.Inst.MyTeam;
            // Encodes again when nothing is cached or when the cache holds another team's ID. For
            // example, a cache for team A with current team B re-encodes, while a second opening
            // for team A reuses the texture. The result is delivered through onQREncodeFinished.
            if (_qrCodeTexture == null || (team.TeamID == _qrCodeTexture_TeamID) == false) {
                _qrCodeTexture_TeamID = team.TeamID;
                // The handler is subscribed per encode and removes itself when called, so repeated
                // openings do not stack handlers once each encode finishes.
                _qrCodeEncodeController.onQREncodeFinished += onQREncodeFinished;
                _qrCodeEncodeController.Encode(_qrCodeTexture_TeamID);
            } else {
                _bigQRCode.texture = _qrCodeTexture;
            }
        }

        /// <summary>
        /// Resets every control from DataMgr.MyTeam and MyTeamMemberInfo. It is called on show,
        /// after a failed update and after a member-info refresh, so it must overwrite everything
        /// the handlers change.
        /// </summary>
        private void SetupUIByTeamInfo()
        {
            // 獲取隊伍資訊
            TeamInfo teamInfo = ISingleton<DataMgr>.Inst.MyTeam;
            TeamMemberInfo memberInfo = ISingleton<DataMgr>.Inst.MyTeamMemberInfo;

            // 設置車隊ID
            _teamID.text = teamInfo.TeamID;

            // 設置簡介
            _teamIntroduction.text = teamInfo.Introduction;
            // The pending introduction starts equal to the displayed one, so
            // OnClick_ModifyIntroductionConfirm can detect an unchanged edit.
            _temp_TeamIntroduction = _teamIntroduction.text;

            // 設置車隊加入條件
            _temp_TeamJoinSetting = teamInfo.JoinSetting;

            // Each toggle is on only when the stored setting matches it. Setting isOn here sends
            // no request, because the listeners are attached later, in OnAfterShow.
            _joinSetting_NeedCheck_Toggle.isOn = teamInfo.JoinSetting == TeamJoinSetting.Check;

            _joinSetting_DirectlyJoin_Toggle.isOn = teamInfo.JoinSetting == TeamJoinSetting.Directly;

            _joinSetting_NoJoin_Toggle.isOn = teamInfo.JoinSetting == TeamJoinSetting.No_Or_NoLimit;

            // 如果位階夠高，開啟車隊加入條件可編輯(之前如果被關閉editBtn可能會被關掉)
            if (memberInfo.CanEditJoinSetting())
            {
                // The toggle that is on is made non-interactable so it cannot be clicked off. For
                // example, with Check stored, NeedCheck is locked and the other two can be chosen.
                // Sprite index 0 is used in this editable state and index 1 in the locked one.
                _joinSetting_NeedCheck_Toggle.interactable = !(_joinSetting_NeedCheck_Toggle.isOn);
                _joinSetting_NeedCheck_ToggleIcon.ChangeSprite(0);
                _joinSetting_NeedCheck_NoOperatingBtn.SetActive(false);

                _joinSetting_DirectlyJoin_Toggle.interactable = !(_joinSetting_DirectlyJoin_Toggle.isOn);
                _joinSetting_DirectlyJoin_ToggleIcon.ChangeSprite(0);
                _joinSetting_DirectlyJoin_NoOperatingBtn.SetActive(false);

                _joinSetting_NoJoin_Toggle.interactable = !(_joinSetting_NoJoin_Toggle.isOn);
                _joinSetting_NoJoin_ToggleIcon.ChangeSprite(0);
                _joinSetting_NoJoin_NoOperatingBtn.SetActive(false);
            }
            // 反之，變為不可編輯
            else
            {
                // Without rights, every toggle is locked and the overlay objects are activated.
                _joinSetting_NeedCheck_Toggle.interactable = false;
                _joinSetting_NeedCheck_ToggleIcon.ChangeSprite(1);
                _joinSetting_NeedCheck_NoOperatingBtn.SetActive(true);

                _joinSetting_DirectlyJoin_Toggle.interactable = false;
                _joinSetting_DirectlyJoin_ToggleIcon.ChangeSprite(1);
                _joinSetting_DirectlyJoin_NoOperatingBtn.SetActive(true);

                _joinSetting_NoJoin_Toggle.interactable = false;
                _joinSetting_NoJoin_ToggleIcon.ChangeSprite(1);
                _joinSetting_NoJoin_NoOperatingBtn.SetActive(true);
            }

            // 如果位階夠高，開啟車隊編輯簡介按鈕
            _introductionEditBtn1.interactable = memberInfo.CanEditIntroduction();
            // Both edit buttons and the icon follow CanEditIntroduction through the first button's
            // state.
            _introductionEditBtn2.interactable = _introductionEditBtn1.interactable;

            _introductionEditIcon.SetActive(_introductionEditBtn1.interactable);
        }

        private void OnAfterShow()
        {
            // Listeners are attached only after the window has shown, so toggle changes made
            // during setup neither play the sound nor send requests.
            _joinSetting_NeedCheck_Toggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _joinSetting_DirectlyJoin_Toggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _joinSetting_NoJoin_Toggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);

            _joinSetting_NeedCheck_Toggle.onValueChanged.AddListener(OnClick_JoinSetting_NeedCheck);
            _joinSetting_DirectlyJoin_Toggle.onValueChanged.AddListener(OnClick_JoinSetting_DirectlyJoin);
            _joinSetting_NoJoin_Toggle.onValueChanged.AddListener(OnClick_JoinSetting_NoJoin);
        }

        private void OnHideBefore()
        {
            // RemoveListener needs the same method groups that OnAfterShow added. This also lets
            // the failure path detach, rebuild and reattach without adding duplicates.
            _joinSetting_NeedCheck_Toggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _joinSetting_DirectlyJoin_Toggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _joinSetting_NoJoin_Toggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);

            _joinSetting_NeedCheck_Toggle.onValueChanged.RemoveListener(OnClick_JoinSetting_NeedCheck);
            _joinSetting_DirectlyJoin_Toggle.onValueChanged.RemoveListener(OnClick_JoinSetting_DirectlyJoin);
            _joinSetting_NoJoin_Toggle.onValueChanged.RemoveListener(OnClick_JoinSetting_NoJoin);
        }

        #endregion


        #region Button Methods

        public void OnClick_Back()
        {
            // 離開畫面
            ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
        }

        public void OnClick_CopyTeamID()
        {
            // Copies the displayed team ID, not DataMgr's value, then shows a confirmation text.
            ClipboardHelper.ClipBoard = _teamID.text;
            ISingletonMono<PopMsgUIHandler>.Inst.Show
            (
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "setting_10"),
                null, 
                TextAnchor.MiddleCenter,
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
                0f,
                true,
                null,
                CommonMsgPopUIHandler.InputText.None,
                UnityEngine.UI.InputField.ContentType.Standard, 10, string.Empty,
                null, 
                null,
                null, 
                TextAnchor.MiddleCenter, 
                null,
                false

            );
        }


        public void OnClick_SmallQRCode()
        {
            // Opens the large QR window, whose texture was set in OnShowBefore or
            // onQREncodeFinished.
            _bigQRCodeWindow.Show();
        }

        public void OnClick_SmallQRCodeInfo()
        {
            
            // Shows the QR explanation title and body from TeamConfig text, with no callbacks
            // attached.
            ISingletonMono<PopMsgUIHandler>.Inst.Show
            (
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "setting_9"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "setting_8"),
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
                true,
                null,
                0f,
                true,
                null,
                CommonMsgPopUIHandler.InputText.None,
                UnityEngine.UI.InputField.ContentType.Standard, 
                10,
                string.Empty,
                null, 
                null,
                null, 
                TextAnchor.MiddleCenter,
                null,
                false
            );
            
        }

        public void OnClick_ModifyIntroduction()
        {
            // Opens a multi-line input popup of up to 80 characters, prefilled with the pending
            // introduction. OnInputResult stores the typed text, and the confirm button calls
            // OnClick_ModifyIntroductionConfirm.
            ISingletonMono<PopMsgUIHandler>.Inst.Show
            (
                string.Empty,
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "editAnnoun_1"),
                TextAnchor.MiddleCenter,
                null,
                null,
                BtnBGColor.Red,
                null,
                true, 
                "app_check", 
                ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                BtnBGColor.Green,
                OnClick_ModifyIntroductionConfirm, 
                false,
                "app_check",
                true, 
                null, 
                0f,
                false,
                null,
                CommonMsgPopUIHandler.InputText.MultiLine, //多行输入框
                UnityEngine.UI.InputField.ContentType.Standard,
                80, //最大长度
                _temp_TeamIntroduction, //预設字段
                null, 
                OnInputResult, //输入后的结果回调
                null, 
                TextAnchor.MiddleCenter, 
                null,
                false
            );
        }

        public void OnClick_NoOperating()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show
            (
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_13"),
                null,
                TextAnchor.MiddleCenter,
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
                0f,
                true,
                null,
                CommonMsgPopUIHandler.InputText.None,
                UnityEngine.UI.InputField.ContentType.Standard,
                10,
                string.Empty,
                null,
                null,
                null,
                TextAnchor.MiddleCenter,
                null,
                false
            );
        }


        /// <summary>
        /// The three join-setting handlers share one pattern: act only when their toggle turns on,
        /// lock that toggle and unlock the other two, store the pending setting, show a waiting
        /// indicator and send the join-setting update.
        /// </summary>
        private void OnClick_JoinSetting_NeedCheck(bool isOn)
        {

            // Turning a toggle off also fires onValueChanged; ignoring it keeps to one request per
            // change.
            if (isOn == false)
                return;

            // 設置互動
            _joinSetting_NeedCheck_Toggle.interactable = false;
            _joinSetting_DirectlyJoin_Toggle.interactable = true;
            _joinSetting_NoJoin_Toggle.interactable = true;

            // 設置加入條件
            _temp_TeamJoinSetting = TeamJoinSetting.Check;
            // Resets the pending introduction to the displayed text, so a successful response
            // writes the current introduction back unchanged.
            _temp_TeamIntroduction = _teamIntroduction.text;

            // 顯示訊息
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                        "修改車隊加入為需審查", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            // 發送訊息
            _teamSystem.SendUpdateTeamInfo_JoinSetting(_temp_TeamJoinSetting);

        }

        private void OnClick_JoinSetting_DirectlyJoin(bool isOn)
        {

            if (isOn == false)
                return;

            // 設置互動
            _joinSetting_NeedCheck_Toggle.interactable = true;
            _joinSetting_DirectlyJoin_Toggle.interactable = false;
            _joinSetting_NoJoin_Toggle.interactable = true;

            // 設置加入條件
            _temp_TeamJoinSetting = TeamJoinSetting.Directly;
            // Same introduction reset as in the other join handlers, for the same reason.
            _temp_TeamIntroduction = _teamIntroduction.text;

            // 顯示訊息
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                        "修改車隊加入為直接加入", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            // 發送訊息
            _teamSystem.SendUpdateTeamInfo_JoinSetting(_temp_TeamJoinSetting);

        }

        private void OnClick_JoinSetting_NoJoin(bool isOn)
        {

            if (isOn == false)
                return;

            // 設置互動
            _joinSetting_NeedCheck_Toggle.interactable = true;
            _joinSetting_DirectlyJoin_Toggle.interactable = true;
            _joinSetting_NoJoin_Toggle.interactable = false;

            // 設置加入條件
            _temp_TeamJoinSetting = TeamJoinSetting.No_Or_NoLimit;
            // Same introduction reset, keeping the introduction unchanged when the response
            // commits both pending values.
            _temp_TeamIntroduction = _teamIntroduction.text;

            // 顯示訊息
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                        "修改車隊加入為不可加入", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            // 發送訊息
            _teamSystem.SendUpdateTeamInfo_JoinSetting(_temp_TeamJoinSetting);

        }


        /// <summary>
        /// Compares the displayed introduction with the text OnInputResult last stored. If they are
        /// equal, the popup just closes and no request goes out.
        /// </summary>
        private void OnClick_ModifyIntroductionConfirm()
        {

            // 如果字串沒變，就直接關閉彈出窗
            if (_teamIntroduction.text == _temp_TeamIntroduction)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
                return;
            }

            // An empty or null introduction skips the word check and is sent as it is.
            if (string.IsNullOrEmpty(_temp_TeamIntroduction) == false)
            {
                // NGWord檢查，違規則不送出
                if (NGWord.Check(_temp_TeamIntroduction) == false)
                {
                    // A failed check returns with the popup still open and nothing sent.
                    return;
                }
            }

            // 顯示訊息
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                        "修改車隊介紹", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _teamSystem.SendUpdateTeamInfo_Introduction(_temp_TeamIntroduction);
        }

        /// <summary>
        /// Runs from the confirm button of the popup opened in OnClick_QuitTeam.
        /// </summary>
        private void OnClick_QuitTeamConfirm()
        {
            // 顯示訊息
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                        "退出車隊", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _teamSystem.SendLeaveTeam();
        }

        private void OnInputResult(string s)
        {
            // Only records the input; nothing is sent until the confirm button runs
            // OnClick_ModifyIntroductionConfirm.
            _temp_TeamIntroduction = s;
        }

        #endregion


        public void OnClick_QuitTeam()
        {

            // Asks for confirmation with cancel and confirm buttons; only confirm sends the leave
            // request, through OnClick_QuitTeamConfirm.
            ISingletonMono<PopMsgUIHandler>.Inst.Show
            (
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "setting_7"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_26"),
                TextAnchor.MiddleCenter, 
                null, 
                ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                BtnBGColor.Red,
                null,
                true,
                "app_check", 
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_26"),
                BtnBGColor.Green,
                OnClick_QuitTeamConfirm,
                false,
                "app_check",
                false, 
                null, 
                0f,
                false,
                null,
                CommonMsgPopUIHandler.InputText.None,
                UnityEngine.UI.InputField.ContentType.Standard,
                10,
                string.Empty, 
                null, 
                null,
                null, 
                TextAnchor.MiddleCenter, 
                null, 
                false);
        }


        /// <summary>
        /// Handles both join-setting and introduction updates, which share this response.
        /// </summary>
        private void OnUpdateTeamInfoResponse(bool isSuccess, string errorCode)
        {

            // 關閉等待中
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            if (isSuccess == true)
            {
                // 關閉彈跳視窗
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

                // Both pending values are committed, which is why each request path keeps the
                // value it does not change current; the displayed introduction is then updated
                // from the pending one.
                ISingleton<DataMgr>.Inst.MyTeam.JoinSetting = _temp_TeamJoinSetting;
                ISingleton<DataMgr>.Inst.MyTeam.Introduction = _temp_TeamIntroduction;
                _teamIntroduction.text = _temp_TeamIntroduction;
            }
            else
            {
                // On failure the screen is rebuilt from the stored team data, which resets the
                // toggles and pending values; listeners are detached meanwhile so no request is sent.
                OnHideBefore();
                SetupUIByTeamInfo();
                OnAfterShow();

                // For these two codes, the open popup is also closed and a local message is shown,
                // with RefreshMyMemberInfo passed as a callback so the player's member info is
                // fetched again.
                if (errorCode == "1100342" ||
                    errorCode == "1100310")
                {
                    // 關閉彈跳視窗
                    ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

                    ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                        null,
                        TextAnchor.MiddleCenter,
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
                        RefreshMyMemberInfo,
                        0f,
                        true,
                        null,
                        CommonMsgPopUIHandler.InputText.None,
                        UnityEngine.UI.InputField.ContentType.Standard,
                        10,
                        string.Empty,
                        null,
                        null,
                        null,
                        TextAnchor.MiddleCenter,
                        null,
                        false
                    );
                }
            }


        }

        /// <summary>
        /// The popup is closed whether or not leaving succeeded.
        /// </summary>
        private void OnLeaveTeamResponse(bool isSuccess)
        {

            // 關閉等待中
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            // 關閉視窗
            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            if (isSuccess == true)
            {
                // 清除資料
                ISingleton<DataMgr>.Inst.MyTeam = null;
                // On success, both team records are cleared before the UI switches with UI.Team
                // and UI.Lobby, so DataMgr no longer holds a team.
                ISingleton<DataMgr>.Inst.MyTeamMemberInfo = null;

                // 離開車隊，回首頁
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby);
            }
            else
            {
                // 顯示訊息
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    PopMsgUIHandler.PopType.NoBtnMsg,
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()),
                    null,
                    null,
                    0f
                );
            }

        }

        private void onQREncodeFinished(Texture2D tex)
        {
            // Unsubscribes first, so the handler runs once per subscription. A null texture leaves
            // the cache empty, so the next opening encodes again.
            _qrCodeEncodeController.onQREncodeFinished -= onQREncodeFinished;
            if (tex == null)
                return;

            _qrCodeTexture = tex;
            _bigQRCode.texture = tex;
        }

        /// <summary>
        /// Sends a request for the player's own member info; the answer comes back in
        /// OnGetMemberInfoResponse.
        /// </summary>
        private void RefreshMyMemberInfo()
        {
            // 發送資料
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                    "更新自己的隊員資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _teamSystem.SendGetMyMemberInfo();
        }

        /// <summary>
        /// A missing or invalid member record clears the team and switches the UI with UI.Team and
        /// UI.Lobby. Otherwise, this window and the team main screen's position-dependent controls
        /// are rebuilt.
        /// </summary>
        private void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {

            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            // 如果沒有自己的成員資訊，代表被踢出
            if(myMemberInfo == null || myMemberInfo.IsValid() == false)
            {
                ISingleton<DataMgr>.Inst.MyTeam = null;
                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby);
            }
            // 反之。刷新UI資料
            else
            {
                SetupUIByTeamInfo();
                // TeamMainUIHandler is looked up through ArkUIMgr, so its position-based controls
                // are rebuilt along with this window.
                ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
            }

        }

    }
}
