/*
 * Drives the team challenge screen, which has a settings page for opening or ending a challenge
 * and a rank page for the current and previous challenge results. The settings page keeps its
 * choices in the _temp_ fields until the player confirms. Selections come back through the shared
 * select-list and pop-message callbacks. Network work goes through one TeamSystem instance whose
 * response events are wired in Awake. The data timer decides whether showing the window redraws
 * from cached DataMgr data or first fetches the challenge and its ranking. Every successful
 * response writes back to DataMgr and then calls SetupUI, so both pages always redraw from that
 * shared state.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Attached to the team challenge window; the WindowHandler show and hide events drive the page
    /// lifecycle, and the public OnClick_ and OnValueChanged_ methods are the targets of UI events.
    /// </summary>
    public class TeamChallengeUIHandler : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField]
        private WindowHandler _window = null;

        [SerializeField]
        private PageTitleUI _pageTitleUI = null;
        [SerializeField]
        private Toggle _settingToggle = null;
        [SerializeField]
        private ArkTweenPlayer _tween_Setting = null;
        [SerializeField]
        private Toggle _rankToggle = null;
        [SerializeField]
        private ArkTweenPlayer _tween_Rank = null;
        [SerializeField]
        private SoundPlayer _soundPlayer_Toggle = null;
        [SerializeField]
        private LoadingUI _loadingUI = null;

        [Header("Setting")]
        [SerializeField]
        private Text _setting_TeamSDCoin = null;
        [SerializeField]
        private Text _setting_LeftTimeText = null;
        [SerializeField]
        private Text _setting_LeftTimeNum = null;
        [SerializeField]
        private LocalizationText _setting_CarTitle = null;
        [SerializeField]
        private Text _setting_Car = null;
        [SerializeField]
        private Button _setting_CarBtn = null;
        [SerializeField]
        private LocalizationText _setting_StageTitle = null;
        [SerializeField]
        private Text _setting_Stage = null;
        [SerializeField]
        private Button _setting_StageBtn = null;
        [SerializeField]
        private LocalizationText _setting_DurationTitle = null;
        [SerializeField]
        private Text _setting_Duration = null;
        [SerializeField]
        private Button _setting_DurationBtn = null;
        [SerializeField]
        private SwitchUI _setting_EvaluateSwitch = null;
        [SerializeField]
        private VariableImage _setting_EvaluateBG = null;
        [SerializeField]
        private LocalizationText _setting_GoalTimeTitle = null;
        [SerializeField]
        private ArkColorTween _setting_GoalTimeTitleTween = null;
        [SerializeField]
        private Text _setting_GoalTime = null;
        [SerializeField]
        private Button _setting_GoalTimeBtn = null;
        [SerializeField]
        private LocalizationText _setting_RewardRankTitle = null;
        [SerializeField]
        private ArkColorTween _setting_RewardRankTitleTween = null;
        [SerializeField]
        private Text _setting_RewardRank = null;
        [SerializeField]
        private Button _setting_RewardRankBtn = null;
        [SerializeField]
        private LocalizationText _setting_RewardTitle = null;
        [SerializeField]
        private ArkColorTween _setting_RewardTitleTween = null;
        [SerializeField]
        private Text _setting_Reward = null;
        [SerializeField]
        private Button _setting_RewardBtn = null;
        [SerializeField]
        private CommonButtonUI _setting_StartBtn = null;

        [Header("Rank")]
        [SerializeField]
        private RankObj _rank_Current = null;
        [SerializeField]
        private RankObj _rank_Last = null;
        [SerializeField]
        private ArkFloatTween _rank_Tween = null;
        [SerializeField]
        private RectTransform _rank_RootTrans = null;
        [SerializeField]
        private CommonButtonUI _rank_GoLastRankBtn = null;

        [Header("GoalTime Window")]
        [SerializeField]
        private WindowHandler _goalTime_Window = null;
        [SerializeField]
        private Canvas _goalTime_Canvas = null;
        [SerializeField]
        private InputField _goalTimeInput_Min = null;
        [SerializeField]
        private InputField _goalTimeInput_Sec = null;
        [SerializeField]
        private Text _goalTime_Min = null;
        [SerializeField]
        private Text _goalTime_Sec = null;

        /// <summary>
        /// Goal time bounds in seconds, inclusive on both ends; the goal time popup also caps input
        /// at 3 characters, which is enough for the 300 maximum.
        /// </summary>
        private const int _GoalTime_Setting_Minimum = 60;
        private const int _GoalTime_Setting_Maximum = 300;

        /// <summary>
        /// Created in Awake and cleared in OnDestroy; every request this screen sends goes through
        /// it, and its responses arrive through the handlers subscribed in Awake.
        /// </summary>
        private TeamSystem _teamSystem = null;

        /// <summary>
        /// Shared refresh flag for team challenge data; when ShouldRefresh is true, showing the
        /// window fetches from the server instead of drawing from DataMgr, and failed set or close
        /// requests raise it again.
        /// </summary>
        private DataTimer _teamChallengeDataTimer = null;

        /// <summary>
        /// Handle returned by WaitingUIHandler.Show for the request in flight; each response
        /// handler hides this handle, so a later Show overwrites an earlier handle that has not
        /// been hidden yet.
        /// </summary>
        private int _waitingID = -1;

        /// <summary>
        /// Index into the config list for the car, stage and day-count choices, with -1 meaning not
        /// chosen; CanStartChallengeBySetting requires all three to be 0 or more.
        /// </summary>
        private int _temp_CarIdx = -1;
        private int _temp_StageIdx = -1;
        private int _temp_DurationDaysIdx = -1;

        /// <summary>
        /// Goal time in seconds, with -1 meaning none set; a set value is always between the two
        /// bounds above because only the confirm handler assigns it after checking them.
        /// </summary>
        private int _temp_GoalTime = -1;
        /// <summary>
        /// Minute and second values parsed from the separate goal time input fields; the minute
        /// value is clamped to 0..5 and the second value to 0..59 (30..59 when minutes are 0).
        /// </summary>
        private int _temp_GoalTimeForInput_Min = 0;
        private int _temp_GoalTimeForInput_Sec = 0;
        /// <summary>
        /// Latest raw text from the goal time popup input, updated on every input callback and
        /// parsed only when Confirm is pressed.
        /// </summary>
        private string _temp_GoalTimeForInput;

        /// <summary>
        /// Index picked from the reward rank list; 0 counts as no reward rank, which disables the
        /// reward button and sends a challenge without evaluation when no goal time is set either.
        /// </summary>
        private int _temp_RewardRank = 0;
        private int _temp_Reward = 0;
        /// <summary>
        /// Raw text from the reward popup input, seeded from _temp_Reward when the popup opens and
        /// parsed on Confirm.
        /// </summary>
        private string _temp_RewardForInput;

        /// <summary>
        /// Challenge built when the start request is sent and kept until the response arrives,
        /// where it receives the server ID and becomes the DataMgr challenge.
        /// </summary>
        private TeamChallengeInfo _temp_ChallengeInfoForStart = null;

        /// <summary>
        /// True while the matching goal time input field is selected; OnValueChanged only swaps the
        /// overlay label for the input's own text while this is set.
        /// </summary>
        private bool _goalTimeEditFlag_Min = false;
        private bool _goalTimeEditFlag_Sec = false;

        #region Unity Methods
        private void Awake()
        {
            // The instance has to exist before Start and any show event, because the subscriptions
            // below and every Send call use it.
            _teamSystem = new TeamSystem();

            _teamSystem.OnGetChallengeResponse += OnGetChallengeResponse;
            _teamSystem.OnGetChallengeRankResponse += OnGetChallengeRankResponse;
            _teamSystem.OnSetChallengeResponse += OnSetChallengeResponse;
            _teamSystem.OnCloseChallengeResponse += OnCloseChallengeResponse;
            _teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;
            _teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;
        }

        private void Start()
        {
            // Window lifecycle: OnShowBefore resets the view, OnAfterShow attaches toggle
            // listeners and requests data, and OnHideBefore removes those listeners so each show
            // adds them exactly once.
            _window.OnShowBefore += OnShowBefore;
            _window.OnAfterShow += OnAfterShow;
            _window.OnHideBefore += OnHideBefore;

            // Back uses a two-phase hide: the first Hide(false) runs the hide animation, and the
            // one-shot OnAfterHide subscription then finishes with Hide(true).
            _pageTitleUI.BackBtn.onClick.AddListener(() =>
                {
                    _window.OnAfterHide += OnAfterHide;
                    _window.Hide(false);//先執行畫面隱藏的流程
                });

            _goalTime_Window.OnAfterHide += OnAfterHide_ForGoalTimeWindow;

            // Fetched here rather than in Awake, so the timer is available before the first
            // OnShowBefore reads ShouldRefresh.
            _teamChallengeDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.TeamChallenge);

            // The rank pages slide horizontally by feeding each tween value into the root's
            // anchored X position.
            _rank_Tween.OnValueChanged += OnValueChanged_RankTween;
        }

        private void OnDestroy()
        {
            // The null checks cover fields already cleared or destroyed at teardown; _teamSystem
            // is created unconditionally in Awake, so it is cleared without a check.
            if (_window != null)
            {
                _window.OnShowBefore -= OnShowBefore;
                _window.OnAfterShow -= OnAfterShow;
                _window.OnHideBefore -= OnHideBefore;
                _window = null;
            }
            if (_goalTime_Window != null)
            {
                _goalTime_Window.OnAfterHide -= OnAfterHide_ForGoalTimeWindow;
                _goalTime_Window = null;
            }
            if (_rank_Tween != null)
            {
                _rank_Tween.OnValueChanged -= OnValueChanged_RankTween;
            }
            _teamSystem.ClearAllCallback();
            _teamSystem = null;
        }
        #endregion


        #region UI Event Methods
        /// <summary>
        /// 按下"返回大廳"按鈕
        /// </summary>
        public void OnClick_Back()
        {
            // Also used as the close callback of the network error popups, so a failed load
            // returns the player to the previous UI.
            ISingletonMono<ArkUIMgr>.Inst.BackPreUI(false, null);
        }

        /// <summary>
        /// 按下"?"按鈕
        /// </summary>
        public void OnClick_Info()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_21"),
                null,
                TextAnchor.MiddleLeft, null,
                null,
                BtnBGColor.Red);
        }

        /// <summary>
        /// 按下選擇挑戰賽車的按鈕
        /// </summary>
        public void OnClick_SelectCar()
        {
            // Each entry is a tuple whose Item1 is compared with the team level as the unlock
            // level, whose Item2 is the car ID and whose Item3 is a style key shown as the
            // subtitle.
            var l_CarList = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeCarList;

            TeamInfo l_TeamInfo = ISingleton<DataMgr>.Inst.MyTeam;
            HashSet<string> l_MyChallengeCarSet = l_TeamInfo.ChallengeCar;

            string limitMsgTemplate = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_14");
            BaseUIConfigHandler l_CarStyleConfig = ISingleton<UIConfigMgr>.Inst.CarStyleConfig;
            BaseUIConfigHandler l_CarUIConfig = ISingleton<UIConfigMgr>.Inst.CarUIConfig;
            SelectListUIHandler.ListContentData[] contents = new SelectListUIHandler.ListContentData[l_CarList.Length];
            for (int i = 0; i < contents.Length; i++)
            {
                var l_CarData = l_CarList[i];
                string l_CarID = l_CarData.Item2;
                string l_DisableMsg = null;
                // Cars already in the team's challenge car set get a null disable message.
                // Otherwise the message reports the level requirement if the team is below Item1,
                // or the extra unlock condition if the level is met.
                if (!l_MyChallengeCarSet.Contains(l_CarID))
                {
                    if (l_TeamInfo.Level < l_CarData.Item1)
                    {
                        l_DisableMsg = string.Format(limitMsgTemplate, l_CarData.Item1);
                    }
                    else
                    {
                        // When no condition is configured for this level and ID, this returns
                        // null, so the car is listed the same way as an owned one.
                        l_DisableMsg = GetTeamLevelUnlockConditionMsg(ISingleton<DataMgr>.Inst.TeamConfig.ChallengeCar_Condition, l_CarData.Item1, l_CarID);
                    }
                }
                // The list index i is used as the entry ID, and OnEnd_SelectCar uses it to index
                // back into ChallengeCarList.
                contents[i] = new SelectListUIHandler.ListContentData(i, l_CarUIConfig.GetName(l_CarID), l_DisableMsg, l_CarStyleConfig.GetName(l_CarData.Item3));
            }

            SelectListUIHandler l_SelectListUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            // The current _temp_CarIdx is passed in so the list opens with the previous choice, or
            // -1 if none was made.
            l_SelectListUIHandler.Setup(_setting_CarTitle.Type, _setting_CarTitle.ID, contents, _temp_CarIdx, OnEnd_SelectCar);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamChallenge, false);
        }

        /// <summary>
        /// A negative index is still stored, so the car counts as unchosen for
        /// CanStartChallengeBySetting, but the method returns before the label and start button
        /// colour are updated.
        /// </summary>
        private void OnEnd_SelectCar(int idx)
        {
            _temp_CarIdx = idx;
            if (_temp_CarIdx < 0)
            {
                return;
            }
            _setting_Car.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(ISingleton<DataMgr>.Inst.TeamConfig.ChallengeCarList[_temp_CarIdx].Item2);

            // Recolours the start button now that one of the three required settings may have
            // become complete.
            CheckAfterModifySetting();
        }

        /// <summary>
        /// 按下選擇挑戰賽地圖的按鈕
        /// </summary>
        public void OnClick_SelectStage()
        {
            // Same shape as the car list: Item1 is the unlock level checked against the team level
            // and Item2 is the stage ID.
            var l_StageList = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeStageList;

            TeamInfo l_TeamInfo = ISingleton<DataMgr>.Inst.MyTeam;
            HashSet<string> l_MyChallengeStageSet = l_TeamInfo.ChallengeStage;

            string limitMsgTemplate = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_14");
            StageConfigHandler l_StageConfig = ISingleton<UIConfigMgr>.Inst.StageConfig;
            SelectListUIHandler.ListContentData[] contents = new SelectListUIHandler.ListContentData[l_StageList.Length];
            for (int i = 0; i < contents.Length; i++)
            {
                var l_StageData = l_StageList[i];
                string l_StageID = l_StageData.Item2;
                string l_DisableMsg = null;
                if (!l_MyChallengeStageSet.Contains(l_StageID))
                {
                    if (l_TeamInfo.Level < l_StageData.Item1)
                    {
                        l_DisableMsg = string.Format(limitMsgTemplate, l_StageData.Item1);
                    }
                    else
                    {
                        l_DisableMsg = GetTeamLevelUnlockConditionMsg(ISingleton<DataMgr>.Inst.TeamConfig.ChallengeStage_Condition, l_StageData.Item1, l_StageID);
                    }
                }
                // The stage's UI info supplies both the list title (Track) and the subtitle
                // (Scene).
                BattleSiteUIInfo l_UIInfo = l_StageConfig.GetUIInfo(l_StageID);
                contents[i] = new SelectListUIHandler.ListContentData(i, l_UIInfo.Track, l_DisableMsg, l_UIInfo.Scene);
            }

            SelectListUIHandler l_SelectListUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            l_SelectListUIHandler.Setup(_setting_StageTitle.Type, _setting_StageTitle.ID, contents, _temp_StageIdx, OnEnd_SelectStage);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamChallenge, false);
        }

        /// <summary>
        /// As with the car, a negative index clears the choice for the start check but leaves the
        /// displayed stage and the button colour unchanged.
        /// </summary>
        private void OnEnd_SelectStage(int idx)
        {
            _temp_StageIdx = idx;
            if (_temp_StageIdx < 0)
            {
                return;
            }
            _setting_Stage.text = ISingleton<UIConfigMgr>.Inst.StageConfig.GetUIInfo(ISingleton<DataMgr>.Inst.TeamConfig.ChallengeStageList[_temp_StageIdx].Item2).Track;

            CheckAfterModifySetting();
        }

        /// <summary>
        /// 按下選擇挑戰持續天數的按鈕
        /// </summary>
        public void OnClick_SelectDurationDays()
        {
            // The day template is formatted once per ChallengeDayList entry; for example, a list
            // of 3 and 7 gives two entries whose indices 0 and 1 are stored in
            // _temp_DurationDaysIdx.
            string l_DurationTemplate = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_13");
            string[] DurationList = new string[ISingleton<DataMgr>.Inst.TeamConfig.ChallengeDayList.Length];
            for (int i = 0; i < DurationList.Length; i++)
            {
                DurationList[i] = string.Format(l_DurationTemplate, ISingleton<DataMgr>.Inst.TeamConfig.ChallengeDayList[i]);
            }

            SelectListUIHandler l_SelectListUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            l_SelectListUIHandler.Setup(_setting_DurationTitle.Type, _setting_DurationTitle.ID, DurationList, _temp_DurationDaysIdx, OnEnd_SelectDurationDays);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamChallenge, false);
        }

        private void OnEnd_SelectDurationDays(int idx)
        {
            _temp_DurationDaysIdx = idx;
            if (_temp_DurationDaysIdx < 0)
            {
                return;
            }
            // The label uses the same template as the list entries, so the shown text matches what
            // was picked.
            _setting_Duration.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_13"), ISingleton<DataMgr>.Inst.TeamConfig.ChallengeDayList[_temp_DurationDaysIdx]);

            CheckAfterModifySetting();
        }

        /// <summary>
        /// 按下訂定目標用時的按鈕
        /// </summary>
        public void OnClick_SetGoalTime()
        {
            // With no goal time yet, the input is prefilled with the 60-second minimum; otherwise
            // the check below overwrites it with the current goal time.
            if (_temp_GoalTime < 0)//若是還沒訂定過目標用時要預先設定為最小值
            {
                _temp_GoalTimeForInput = _GoalTime_Setting_Minimum.ToString();
            }

            string l_Msg = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_38")//請設定目標用時。
                        + "\n" + string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_39"), _GoalTime_Setting_Minimum)//* 目標用時至少須設定為1分鐘以上
                        + "\n" + string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_40"), _GoalTime_Setting_Maximum);//* 目標用時至多可設定到300秒

            string l_SubMsg = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_8");//(秒)

            if (_temp_GoalTime >= 0)
            {
                _temp_GoalTimeForInput = _temp_GoalTime.ToString();
            }

            // The left button resets the goal time and the right button confirms it; the input
            // callback keeps _temp_GoalTimeForInput in step with the typed text, limited to 3
            // integer digits.
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                l_Msg, l_SubMsg,
                TextAnchor.MiddleCenter, null,
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "editLogo_5"), BtnBGColor.Red, OnClick_SetGoalTime_Reset, true, "app_check",
                ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_SetGoalTime_Confirm, false, "app_check",
                true, null, 0f, false,
                input: CommonMsgPopUIHandler.InputText.SingleLine,
                inputType: InputField.ContentType.IntegerNumber,
                inputCharLimit: 3,
                inputDefaultText: _temp_GoalTimeForInput,
                inputCB: OnInputResult_SetGoalTime);
        }

        /// <summary>
        /// 按下目標用時輸入視窗的確認按鈕
        /// </summary>
        public void OnClick_SetGoalTime_Confirm()
        {
            // Empty or unparseable input closes the popup and leaves _temp_GoalTime as it was.
            int l_Result = 0;
            if (!int.TryParse(_temp_GoalTimeForInput, out l_Result))
            {
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
                return;
            }

            // Out-of-range values keep the popup open with the matching hint; for example, 45
            // shows the 60-second hint, 301 shows the 300-second hint, and 120 is accepted and
            // displayed through GetGoalTimeStr.
            if (l_Result < _GoalTime_Setting_Minimum)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_39"), _GoalTime_Setting_Minimum));
                return;
            }

            if (l_Result > _GoalTime_Setting_Maximum)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_40"), _GoalTime_Setting_Maximum));
                return;
            }

            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            _temp_GoalTime = l_Result;
            _setting_GoalTime.text = TeamChallengeInfo.GetGoalTimeStr(_temp_GoalTime);
        }

        /// <summary>
        /// 按下目標用時輸入視窗的重設按鈕
        /// </summary>
        public void OnClick_SetGoalTime_Reset()
        {
            // Back to the unset state: the start request then omits the goal time unless a reward
            // rank is chosen.
            _temp_GoalTime = -1;
            _setting_GoalTime.text = ProfileUIHandler.NoneString;
            _goalTime_Window.Hide(false);
        }

        /// <summary>
        /// 按下選擇目標排名的按鈕
        /// </summary>
        public void OnClick_SelectRewardRank()
        {
            // Choosing a reward rank is blocked outright when the team's SD coins are below the
            // minimum reward, because no valid reward could then be entered.
            if (ISingleton<DataMgr>.Inst.MyTeam.SDCoin < ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_35"), ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin));
                return;
            }

            // One more entry than the member count, so indices run from 0 to MemberCount; for
            // example, a 4-member team gets 5 entries, 0 through 4, each labelled by
            // GetRewardRankStr.
            string[] l_RankList = new string[ISingleton<DataMgr>.Inst.MyTeam.MemberCount + 1];
            for (int i = 0; i < l_RankList.Length; i++)
            {
                l_RankList[i] = TeamChallengeInfo.GetRewardRankStr(i);
            }

            SelectListUIHandler l_SelectListUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList);
            l_SelectListUIHandler.Setup(_setting_RewardRankTitle.Type, _setting_RewardRankTitle.ID, l_RankList, _temp_RewardRank, OnEnd_SelectRewardRank);
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamChallenge, false);
        }

        /// <summary>
        /// A negative index is stored as is; it is not above 0, so a later
        /// UpdateRewardUIByRewardRank treats it as no reward rank.
        /// </summary>
        private void OnEnd_SelectRewardRank(int idx)
        {
            _temp_RewardRank = idx;

            if (_temp_RewardRank < 0)
            {
                return;
            }

            _setting_RewardRank.text = TeamChallengeInfo.GetRewardRankStr(_temp_RewardRank);

            // Pulls the carried-over reward back inside the current limits; for example, with a
            // minimum of 100 and 500 team coins, a stored 800 becomes 500 and a stored 50 becomes
            // 100.
            _temp_Reward = Mathf.Clamp(_temp_Reward, ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin, ISingleton<DataMgr>.Inst.MyTeam.SDCoin);

            UpdateRewardUIByRewardRank();
        }

        /// <summary>
        /// 按下訂定目標獎勵的按鈕
        /// </summary>
        public void OnClick_SetReward()
        {
            // The popup states the minimum and that amounts above the team's holdings are
            // adjusted; the confirm handler rejects such amounts with a hint rather than adjusting
            // them.
            string l_Msg = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_27"), ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin)//最低挑戰獎勵為x SD幣。
                        + "\n" + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_26");//超過車隊SD幣持有量，會自動調整。

            string l_SubMsg = ISingleton<UIConfigMgr>.Inst.GetText(_setting_RewardTitle.Type, _setting_RewardTitle.ID);

            // The popup opens showing the current reward, which ResetTempValue initialises to
            // ChallengeRewardMin.
            _temp_RewardForInput = _temp_Reward.ToString();

            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                l_Msg, l_SubMsg,
                TextAnchor.MiddleCenter, null,
                ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_SetReward_Confirm, false, "app_check",
                true, null, 0f, false,
                input: CommonMsgPopUIHandler.InputText.SingleLine,
                inputType: InputField.ContentType.IntegerNumber,
                inputCharLimit: ISingleton<DataMgr>.Inst.MyTeam.SDCoin.ToString().Length,
                inputDefaultText: _temp_RewardForInput,
                inputCB: OnInputResult_SetReward);
        }

        /// <summary>
        /// 按下訂定目標獎勵視窗的確認按鈕
        /// </summary>
        private void OnClick_SetReward_Confirm()
        {
            int l_Result = 0;
            // The same pattern as the goal time confirm: unparseable input closes the popup with
            // no change, and out-of-range input keeps it open with a hint.
            if (!int.TryParse(_temp_RewardForInput, out l_Result))
            {
                ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
                return;
            }

            if (l_Result < ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_27"), ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin));
                return;
            }

            // The upper bound is the team's SD coin balance at the time Confirm is pressed, not a
            // fixed config value.
            if (l_Result > ISingleton<DataMgr>.Inst.MyTeam.SDCoin)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_26"));
                return;
            }

            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            _temp_Reward = l_Result;
            _setting_Reward.text = _temp_Reward.ToString();
        }

        /// <summary>
        /// 按下開啟/解除車隊挑戰的按鈕
        /// </summary>
        public void OnClick_StartChallenge()
        {
            // A null DataMgr challenge means none is running, so the button asks to open one;
            // otherwise it asks to end the running one and shows the diamond cost of ending it
            // early.
            if (ISingleton<DataMgr>.Inst.TeamChallenge == null)//尚無開啟中的車隊挑戰
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_17"),//開啟車隊挑戰
                    ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_16"),//你確認要開啟車隊挑戰？
                    TextAnchor.MiddleCenter, null,
                    ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_StartChallenge_Confirm, false, "app_check",
                    false, null, 0f, false);
            }
            else//已開啟車隊挑戰
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_19"),//解除車隊挑戰
                    ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_18"),//你確認要解除車隊挑戰？
                    TextAnchor.MiddleCenter, null,
                    ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
                    ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_CloseChallenge_Confirm, false, "app_check",
                    false, null, 0f, false,
                    subMsg: ISingleton<UIConfigMgr>.Inst.GetPayDiamondStr(ISingleton<DataMgr>.Inst.TeamConfig.Cost_ForceEndChallenge));
            }
        }

        /// <summary>
        /// A second guard after the confirmation popup; the start button is only recoloured, not
        /// disabled, so the popup can be confirmed with settings still missing.
        /// </summary>
        private void OnClick_StartChallenge_Confirm()
        {
            if (!CanStartChallengeBySetting())
            {
                return;
            }
            string l_CarID = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeCarList[_temp_CarIdx].Item2;
            string l_StageID = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeStageList[_temp_StageIdx].Item2;
            int l_DurationDays = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeDayList[_temp_DurationDaysIdx];
            // Goal time and reward are sent only when the evaluation switch is on and at least one
            // of them is set; a rank of 0 with goal time -1 falls back to the basic request
            // without them.
            if (_setting_EvaluateSwitch.IsOn)
            {
                if (_temp_GoalTime >= 0 || _temp_RewardRank > 0)
                {
                    // The challenge ID is null here and is filled in by OnSetChallengeResponse
                    // from the server's reply.
                    _temp_ChallengeInfoForStart = new TeamChallengeInfo(null, l_CarID, l_StageID, l_DurationDays, _temp_GoalTime, _temp_RewardRank, _temp_Reward);

                    _teamSystem.SendSetChallenge(l_CarID, l_StageID, l_DurationDays, _temp_GoalTime, _temp_RewardRank, _temp_Reward);
                }
                else
                {
                    _temp_ChallengeInfoForStart = new TeamChallengeInfo(null, l_CarID, l_StageID, l_DurationDays);

                    _teamSystem.SendSetChallenge(l_CarID, l_StageID, l_DurationDays);
                }
            }
            else
            {
                _temp_ChallengeInfoForStart = new TeamChallengeInfo(null, l_CarID, l_StageID, l_DurationDays);

                _teamSystem.SendSetChallenge(l_CarID, l_StageID, l_DurationDays);
            }
            // Shows a blocking wait indicator whose handle the response handler hides.
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("開啟車隊挑戰", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
        }

        private void OnClick_CloseChallenge_Confirm()
        {
            // Diamonds are checked on the client before sending; the server can still reject for
            // the same reason, which the close response handles separately.
            if (ISingleton<DataMgr>.Inst.PlayerProfile.Diamond < ISingleton<DataMgr>.Inst.TeamConfig.Cost_ForceEndChallenge)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                return;
            }
            _teamSystem.SendCloseChallenge(ISingleton<DataMgr>.Inst.TeamChallenge.ID);
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("中止車隊挑戰", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
        }

        /// <summary>
        /// Called on every change of the popup input, so Confirm always parses the latest text.
        /// </summary>
        private void OnInputResult_SetGoalTime(string s)
        {
            _temp_GoalTimeForInput = s;
        }

        private void OnInputResult_SetReward(string s)
        {
            _temp_RewardForInput = s;
        }

        /// <summary>
        /// Shows or hides the optional goal time and reward block. The numbered groups pair each
        /// field's text, button and title tween: 1 is goal time, 2 is reward rank and 3 is reward.
        /// </summary>
        public void OnValueChanged_EvaluateSwitch(bool isOn)
        {
            if (isOn)//打開
            {
                _setting_EvaluateBG.ChangeSprite(1);

                _setting_GoalTime.text = TeamChallengeInfo.GetGoalTimeStr(_temp_GoalTime);//1

                _setting_RewardRank.text = TeamChallengeInfo.GetRewardRankStr(_temp_RewardRank);//2
                // Turning the switch on does not enable the reward button directly; it is enabled
                // here only when a reward rank above 0 is chosen.
                UpdateRewardUIByRewardRank();//3

                _setting_GoalTimeBtn.interactable = true;//1
                _setting_GoalTimeBtn.targetGraphic.enabled = true;
                _setting_RewardRankBtn.interactable = true;//2
                _setting_RewardRankBtn.targetGraphic.enabled = true;

                _setting_GoalTimeTitleTween.Play(true);//1
                _setting_RewardRankTitleTween.Play(true);//2
                _setting_RewardTitleTween.Play(true);//3
            }
            else//關閉
            {
                _setting_EvaluateBG.ChangeSprite(0);

                _setting_GoalTime.text = ProfileUIHandler.NoneString;//1

                _setting_RewardRank.text = ProfileUIHandler.NoneString;//2
                _setting_Reward.text = ProfileUIHandler.NoneString;//3

                _setting_GoalTimeBtn.interactable = false;//1
                _setting_GoalTimeBtn.targetGraphic.enabled = false;
                _setting_RewardRankBtn.interactable = false;//2
                _setting_RewardRankBtn.targetGraphic.enabled = false;
                // The reward button is disabled explicitly only on the off path; on the on path
                // UpdateRewardUIByRewardRank decides.
                _setting_RewardBtn.interactable = false;//3
                _setting_RewardBtn.targetGraphic.enabled = false;

                _setting_GoalTimeTitleTween.Play(false);//1
                _setting_RewardRankTitleTween.Play(false);//2
                _setting_RewardTitleTween.Play(false);//3
            }
        }

        public void OnSelect_GoalTimeInput_Min()
        {
            _goalTimeEditFlag_Min = true;
        }

        public void OnDeselect_GoalTimeInput_Min()
        {
            _goalTimeEditFlag_Min = false;
        }

        public void OnSelect_GoalTimeInput_Sec()
        {
            _goalTimeEditFlag_Sec = true;
        }

        public void OnDeselect_GoalTimeInput_Sec()
        {
            _goalTimeEditFlag_Sec = false;
        }

        /// <summary>
        /// The first value change while a field is selected swaps the static label for the input's
        /// own text so typing is visible; the enabled check makes the swap run once per edit.
        /// </summary>
        public void OnValueChanged_GoalTimeInput_Min()
        {
            if (_goalTimeEditFlag_Min && _goalTime_Min.enabled)
            {
                _goalTimeInput_Min.textComponent.enabled = true;
                _goalTime_Min.enabled = false;
            }
        }

        public void OnValueChanged_GoalTimeInput_Sec()
        {
            if (_goalTimeEditFlag_Sec && _goalTime_Sec.enabled)
            {
                _goalTimeInput_Sec.textComponent.enabled = true;
                _goalTime_Sec.enabled = false;
            }
        }

        /// <summary>
        /// Ending an edit restores the label. Empty input leaves the previous value, and a number
        /// is clamped to 0..5 minutes; for example, typing 7 shows 5.
        /// </summary>
        public void OnEndEdit_GoalTimeInput_Min(string s)
        {
            _goalTimeInput_Min.textComponent.enabled = false;
            _goalTime_Min.enabled = true;

            _goalTimeEditFlag_Min = false;

            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            int.TryParse(s, out _temp_GoalTimeForInput_Min);
            _temp_GoalTimeForInput_Min = Mathf.Clamp(_temp_GoalTimeForInput_Min, 0, 5);
            _goalTime_Min.text = _temp_GoalTimeForInput_Min.ToString();
            // Clears the input so only the label shows the value on the next view.
            _goalTimeInput_Min.text = string.Empty;

            // With zero minutes the seconds floor rises to 30, so the current seconds label is run
            // through the seconds handler again; for example, a shown 15 becomes 30.
            if (_temp_GoalTimeForInput_Min == 0)
            {
                OnEndEdit_GoalTimeInput_Sec(_goalTime_Sec.text);
            }
        }

        public void OnEndEdit_GoalTimeInput_Sec(string s)
        {
            _goalTimeInput_Sec.textComponent.enabled = false;
            _goalTime_Sec.enabled = true;

            _goalTimeEditFlag_Sec = false;

            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            int.TryParse(s, out _temp_GoalTimeForInput_Sec);
            // The lower bound depends on the minutes already entered: 0 minutes gives 30..59,
            // anything else gives 0..59. The result is shown with two digits, so 5 appears as 05.
            _temp_GoalTimeForInput_Sec = Mathf.Clamp(_temp_GoalTimeForInput_Sec, (_temp_GoalTimeForInput_Min == 0) ? 30 : 0, 59);
            _goalTime_Sec.text = _temp_GoalTimeForInput_Sec.ToString("00");
            _goalTimeInput_Sec.text = string.Empty;
        }

        /// <summary>
        /// 按下"前次挑戰Rank"按鈕
        /// </summary>
        public void OnClick_GoToLastRank()
        {
            // Playing the rank tween forward slides to the previous challenge's rank, and playing
            // it backward returns to the current one.
            _rank_Tween.Play(true);
        }

        /// <summary>
        /// 按下"本次挑戰Rank"按鈕
        /// </summary>
        public void OnClick_GoToCurrentRank()
        {
            _rank_Tween.Play(false);
        }
        #endregion


        #region Event Methods
        /// <summary>
        /// Runs before the window appears, while toggle listeners are still detached, so setting
        /// isOn here plays no sound or tween; the tween views are reset directly so the settings
        /// page shows first.
        /// </summary>
        private void OnShowBefore()
        {
            _rankToggle.isOn = false;
            _tween_Rank.ResetViewToFrom();

            _settingToggle.isOn = true;
            _tween_Setting.ResetViewToTo();

            _rank_Tween.ResetViewToFrom();

            _setting_TeamSDCoin.text = ISingleton<DataMgr>.Inst.MyTeam.SDCoin.ToString();
            // Discards any unconfirmed choices from an earlier visit.
            ResetTempValue();

            // With stale data every field is blanked and disabled, and the start button is hidden
            // until the fetch in OnAfterShow completes and SetupUI fills them in.
            if (_teamChallengeDataTimer.ShouldRefresh)
            {
                _setting_LeftTimeText.text = string.Empty;
                _setting_LeftTimeNum.text = string.Empty;
                _setting_Car.text = string.Empty;
                _setting_CarBtn.interactable = false;
                _setting_CarBtn.targetGraphic.enabled = false;
                _setting_Stage.text = string.Empty;
                _setting_StageBtn.interactable = false;
                _setting_StageBtn.targetGraphic.enabled = false;
                _setting_Duration.text = string.Empty;
                _setting_DurationBtn.interactable = false;
                _setting_DurationBtn.targetGraphic.enabled = false;

                _setting_EvaluateSwitch.gameObject.SetActive(false);
                _setting_EvaluateBG.ChangeSprite(0);
                _setting_GoalTime.text = string.Empty;
                _setting_GoalTimeBtn.interactable = false;
                _setting_GoalTimeBtn.targetGraphic.enabled = false;
                _setting_RewardRank.text = string.Empty;
                _setting_RewardRankBtn.interactable = false;
                _setting_RewardRankBtn.targetGraphic.enabled = false;
                _setting_Reward.text = string.Empty;
                _setting_RewardBtn.interactable = false;
                _setting_RewardBtn.targetGraphic.enabled = false;

                _setting_GoalTimeTitleTween.ResetViewToFrom();
                _setting_RewardRankTitleTween.ResetViewToFrom();
                _setting_RewardTitleTween.ResetViewToFrom();

                _setting_StartBtn.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                // With fresh data the page is drawn from DataMgr now; OnAfterShow then calls
                // CheckUIData, which draws it again.
                SetupUI();
            }
        }

        private void OnAfterShow()
        {
            // The listeners are added after the show and removed in OnHideBefore; this pairing
            // keeps them from piling up across repeated shows.
            _settingToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);
            _rankToggle.onValueChanged.AddListener(_soundPlayer_Toggle.Play);

            _settingToggle.onValueChanged.AddListener(_tween_Setting.Play);
            _rankToggle.onValueChanged.AddListener(_tween_Rank.Play);

            //請求網路資料
            CheckUIData();
        }

        private void OnHideBefore()
        {
            _settingToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);
            _rankToggle.onValueChanged.RemoveListener(_soundPlayer_Toggle.Play);

            _settingToggle.onValueChanged.RemoveListener(_tween_Setting.Play);
            _rankToggle.onValueChanged.RemoveListener(_tween_Rank.Play);
        }

        /// <summary>
        /// One-shot handler added by the back button and removed here before the final hide, so
        /// later hides that do not come from Back skip this step.
        /// </summary>
        private void OnAfterHide()
        {
            _window.OnAfterHide -= OnAfterHide;
            _window.Hide(true);//上面視窗已經畫面完全隱藏，這邊只要物件隱藏以及呼叫後面的動作
        }

        /// <summary>
        /// Disables the goal time canvas after its window finishes hiding.
        /// </summary>
        private void OnAfterHide_ForGoalTimeWindow()
        {
            _goalTime_Canvas.enabled = false;
        }
        #endregion


        #region Common Functions
        /// <summary>
        /// The shown loading indicator doubles as an in-flight flag: a second call during a fetch
        /// returns at once.
        /// </summary>
        private void CheckUIData()
        {
            if (_loadingUI.IsShow())
            {
                return;
            }
            if (!_teamChallengeDataTimer.ShouldRefresh)
            {
                SetupUI();
                return;
            }
            // Loading slots 0 and 1 track the challenge request and the rank request; each
            // response hides only its own slot.
            _loadingUI.Show(0);

            _teamSystem.SendGetChallenge();
            _loadingUI.Show(1);

            _teamSystem.SendGetChallengeRank();
        }

        /// <summary>
        /// The response is ignored once no loading indicator is shown, for example after a failed
        /// sibling request already hid both.
        /// </summary>
        private void OnGetChallengeResponse(bool isSuccess, TeamChallengeInfo challengeInfo, string errorCode)
        {
            if (!_loadingUI.IsShow())
            {
                return;
            }
            OnGetChallengeData(isSuccess, 0);
        }

        private void OnGetChallengeRankResponse(bool isSuccess, string errorCode)
        {
            if (!_loadingUI.IsShow())
            {
                return;
            }
            OnGetChallengeData(isSuccess, 1);
        }

        /// <summary>
        /// Data is applied only when both slots have cleared: the first success hides its slot and
        /// waits, and the second clears the refresh flag and draws the UI. Any failure hides both,
        /// so the other response is then ignored.
        /// </summary>
        private void OnGetChallengeData(bool isSuccess, int loadingIdx)
        {
            _loadingUI.Hide(loadingIdx);

            if (isSuccess)
            {
                if (!_loadingUI.IsShow())
                {
                    _teamChallengeDataTimer.ShouldRefresh = false;

                    SetupUI();
                }
                return;
            }
            _loadingUI.Hide();//失敗時要兩個讀取圖示都隱藏

            // The failure popup's close button leaves the screen, and its hide callback asks the
            // team main screen to refresh member info.
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null,
                closeBtn: true,
                closeBtnCB: OnClick_Back,
                hideCurrentCB: ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).RefreshMyMemberInfo);
        }
        
        /// <summary>
        /// Closes the wait indicator and the confirmation popup before branching on the outcome.
        /// </summary>
        private void OnSetChallengeResponse(bool isSuccess, string challengeID, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            if (isSuccess)
            {
                TeamChallengeRank l_RankRecord = ISingleton<DataMgr>.Inst.TeamChallengeRank;
                
                // On success the previous current ranking becomes the last ranking and a new empty
                // ranking is started for the chosen car and stage.
                l_RankRecord.LastRank = l_RankRecord.CurrentRank;
                l_RankRecord.CurrentRank = new TeamChallengeRank.RankData(_temp_ChallengeInfoForStart.Car, _temp_ChallengeInfoForStart.Stage);

                _temp_ChallengeInfoForStart.ID = challengeID;

                // The stored challenge is the one built when the request was sent, now with the
                // server's ID, so SetupUI below shows it as running.
                ISingleton<DataMgr>.Inst.TeamChallenge = _temp_ChallengeInfoForStart;

                ResetTempValue();

                //要更新會隨車隊變動的資訊
                SetupUI();
                // The team main screen also shows challenge-dependent information, so it is
                // redrawn as well.
                ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByTeamInfo();

                return;
            }
            //請求失敗

            if (errorCode == "1101942")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null,
                    closeBtn: true,
                    closeBtnCB: OnClick_Back,
                    hideCurrentCB: ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).RefreshMyMemberInfo);

                return;
            }
            if (errorCode == "1101910")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null, closeBtn: true, closeBtnCB: RefreshMyMemberInfo);
                return;
            }
            if (errorCode == "1101931" || errorCode == "1101959")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null, closeBtn: true, closeBtnCB: RefreshTeamInfo);
                return;
            }

            // Any other failure marks the data as stale, and closing the popup reruns CheckUIData
            // to refetch it.
            _teamChallengeDataTimer.ShouldRefresh = true;//這邊請求失敗時需要重拿車隊挑戰資訊，以保持是最新的狀態
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null,
                closeBtn: true,
                closeBtnCB: CheckUIData);
        }

        /// <summary>
        /// Mirrors the start response, with different error codes and a dedicated
        /// not-enough-diamonds case.
        /// </summary>
        private void OnCloseChallengeResponse(bool isSuccess, string errorCode)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
            ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();

            if (isSuccess)
            {
                TeamChallengeRank l_RankRecord = ISingleton<DataMgr>.Inst.TeamChallengeRank;

                // Ending a challenge moves the current ranking into the last ranking, clears its
                // rewards, and leaves no current ranking.
                l_RankRecord.LastRank = l_RankRecord.CurrentRank;
                l_RankRecord.LastRank.ClearAllReward();
                l_RankRecord.CurrentRank = null;

                ISingleton<DataMgr>.Inst.TeamChallenge = null;

                ResetTempValue();

                //要更新會隨車隊變動的資訊
                SetupUI();
                ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByTeamInfo();

                return;
            }
            //請求失敗

            if (errorCode == "1102342")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null,
                    closeBtn: true,
                    closeBtnCB: OnClick_Back,
                    hideCurrentCB: ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).RefreshMyMemberInfo);

                return;
            }
            if (errorCode == "1102310")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null, closeBtn: true, closeBtnCB: RefreshMyMemberInfo);
                return;
            }
            if (errorCode == "1102335")
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                return;
            }

            // Unhandled failures again force a refetch through the popup's close button.
            _teamChallengeDataTimer.ShouldRefresh = true;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)ErrorCode.NetworkError).ToString()), null,
                closeBtn: true,
                closeBtnCB: CheckUIData);
        }

        /// <summary>
        /// Reached through RefreshMyMemberInfo. A missing or invalid member record clears the
        /// stored team and shows the Team UI over the Lobby; otherwise the page is redrawn with the
        /// refreshed permissions.
        /// </summary>
        private void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            if (myMemberInfo == null || !myMemberInfo.IsValid())
            {
                ISingleton<DataMgr>.Inst.MyTeam = null;

                ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby);
            }
            else
            {
                SetupUI();
                ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
            }
        }

        /// <summary>
        /// Reached through RefreshTeamInfo; an invalid reply is treated as an unknown error that
        /// restarts the app, and a valid one replaces the stored team before redrawing.
        /// </summary>
        private void OnGetTeamInfoResponse(TeamInfo playerTeam)
        {
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);

            if (playerTeam == null || !playerTeam.IsValid())
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
                return;
            }

            ISingleton<DataMgr>.Inst.MyTeam = playerTeam;

            SetupUI();
        }
        #endregion


        #region Page Common Functions
        /// <summary>
        /// The single redraw point used after every successful load or change; it refreshes the
        /// coin count and then both pages.
        /// </summary>
        private void SetupUI()
        {
            _setting_TeamSDCoin.text = ISingleton<DataMgr>.Inst.MyTeam.SDCoin.ToString();

            SetupUI_SettingPage();
            SetupUI_RankPage();
        }

        /// <summary>
        /// 設定"挑戰賽設定"頁面要顯示的資訊
        /// </summary>
        private void SetupUI_SettingPage()
        {
            // The settings page has two modes: an editable form when no challenge is running, and
            // a read-only summary of the running or ended challenge otherwise.
            TeamChallengeInfo l_Challenge = ISingleton<DataMgr>.Inst.TeamChallenge;
            if (l_Challenge == null)//尚無開啟中的車隊挑戰
            {
                ResetTempValue();

                // Member permission decides whether the form can be edited and whether the
                // evaluation switch and start button are shown at all.
                bool l_CanBuyChallenge = ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanBuyChallenge();

                _setting_LeftTimeText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_33");
                _setting_LeftTimeNum.text = string.Empty;
                _setting_Car.text = ProfileUIHandler.NoneString;
                _setting_CarBtn.interactable = l_CanBuyChallenge;
                _setting_CarBtn.targetGraphic.enabled = l_CanBuyChallenge;
                _setting_Stage.text = ProfileUIHandler.NoneString;
                _setting_StageBtn.interactable = l_CanBuyChallenge;
                _setting_StageBtn.targetGraphic.enabled = l_CanBuyChallenge;
                _setting_Duration.text = ProfileUIHandler.NoneString;
                _setting_DurationBtn.interactable = l_CanBuyChallenge;
                _setting_DurationBtn.targetGraphic.enabled = l_CanBuyChallenge;

                // The switch is reset without its callback, so the off-state handler is called
                // directly to match the fields and tweens.
                _setting_EvaluateSwitch.ResetToOff();
                OnValueChanged_EvaluateSwitch(false);

                if (l_CanBuyChallenge)
                {
                    _setting_EvaluateSwitch.gameObject.SetActive(true);
                    _setting_StartBtn.transform.parent.gameObject.SetActive(true);
                    // The start button begins grey because no car, stage or duration is chosen
                    // yet; CheckAfterModifySetting turns it green once all three are set.
                    _setting_StartBtn.Set(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_14"), BtnBGColor.Grey);
                }
                else
                {
                    _setting_EvaluateSwitch.gameObject.SetActive(false);
                    _setting_StartBtn.transform.parent.gameObject.SetActive(false);
                }
            }
            else//開啟中的車隊挑戰
            {
                UIConfigMgr l_UIConfigMgr = ISingleton<UIConfigMgr>.Inst;
                // ExpireTime is compared with UTC now; once it has passed, the page says the round
                // has ended instead of showing a countdown.
                if (l_Challenge.ExpireTime > DateTime.UtcNow)
                {
                    _setting_LeftTimeText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_3");//挑戰賽剩餘時間
                    _setting_LeftTimeNum.text = l_Challenge.GetLeftTimeStr();
                }
                else
                {
                    _setting_LeftTimeText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_34");//本輪挑戰賽已結束。
                    _setting_LeftTimeNum.text = string.Empty;
                }
                _setting_Car.text = l_UIConfigMgr.CarUIConfig.GetName(l_Challenge.Car);
                _setting_CarBtn.interactable = false;
                _setting_CarBtn.targetGraphic.enabled = false;

                _setting_Stage.text = l_UIConfigMgr.StageConfig.GetUIInfo(l_Challenge.Stage).Track;
                _setting_StageBtn.interactable = false;
                _setting_StageBtn.targetGraphic.enabled = false;

                _setting_Duration.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_13"), l_Challenge.DurationDays);
                _setting_DurationBtn.interactable = false;
                _setting_DurationBtn.targetGraphic.enabled = false;

                _setting_EvaluateSwitch.gameObject.SetActive(false);
                // The evaluation block is shown when either value is 0 or above; a reward rank of
                // 0 or below still shows the reward fields as none.
                if (l_Challenge.GoalTime >= 0 || l_Challenge.RewardRank >= 0)
                {
                    _setting_EvaluateBG.ChangeSprite(1);

                    _setting_GoalTime.text = l_Challenge.GetGoalTimeStr();
                    if (l_Challenge.RewardRank <= 0)
                    {
                        _setting_RewardRank.text = ProfileUIHandler.NoneString;
                        _setting_Reward.text = ProfileUIHandler.NoneString;
                    }
                    else
                    {
                        _setting_RewardRank.text = l_Challenge.GetRewardRankStr();
                        _setting_Reward.text = l_Challenge.Reward.ToString();
                    }
                    _setting_GoalTimeBtn.interactable = false;
                    _setting_GoalTimeBtn.targetGraphic.enabled = false;
                    _setting_RewardRankBtn.interactable = false;
                    _setting_RewardRankBtn.targetGraphic.enabled = false;
                    _setting_RewardBtn.interactable = false;
                    _setting_RewardBtn.targetGraphic.enabled = false;

                    // The title tweens jump straight to their end state rather than animating,
                    // since this is a static summary.
                    _setting_GoalTimeTitleTween.ResetViewToTo();
                    _setting_RewardRankTitleTween.ResetViewToTo();
                    _setting_RewardTitleTween.ResetViewToTo();
                }
                else
                {
                    OnValueChanged_EvaluateSwitch(false);
                }

                // Members allowed to close the challenge see the button with the end label: red
                // while the challenge is running and grey after it has expired.
                if (ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanCloseChallenge())
                {
                    _setting_StartBtn.transform.parent.gameObject.SetActive(true);
                    _setting_StartBtn.SetText(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "challenge_15"));
                    if (l_Challenge.ExpireTime > DateTime.UtcNow)
                    {
                        _setting_StartBtn.SetColor(BtnBGColor.Red);
                    }
                    else
                    {
                        _setting_StartBtn.SetColor(BtnBGColor.Grey);
                    }
                }
                else
                {
                    _setting_StartBtn.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 設定"車隊Rank"頁面要顯示的資訊
        /// </summary>
        private void SetupUI_RankPage()
        {
            // The rank page always reopens on the current ranking.
            _rank_Tween.ResetViewToFrom();

            _rank_Current.Set(ISingleton<DataMgr>.Inst.TeamChallengeRank.CurrentRank);
            _rank_Last.Set(ISingleton<DataMgr>.Inst.TeamChallengeRank.LastRank);

            // Only the colour reflects whether a previous ranking exists; the button stays
            // clickable either way.
            _rank_GoLastRankBtn.SetColor(ISingleton<DataMgr>.Inst.TeamChallengeRank.LastRank != null ? BtnBGColor.OrangeRed : BtnBGColor.Grey);
        }

        public void OnValueChanged_RankTween(float value)
        {
            _rank_RootTrans.anchoredPosition = new Vector2(value, 0);
        }
        
        /// <summary>
        /// The colour is set only when it changes: green when car, stage and duration are all
        /// chosen, grey otherwise.
        /// </summary>
        private void CheckAfterModifySetting()
        {
            if (CanStartChallengeBySetting())
            {
                if (_setting_StartBtn.GetColor() != BtnBGColor.Green)
                {
                    _setting_StartBtn.SetColor(BtnBGColor.Green);
                }
            }
            else if (_setting_StartBtn.GetColor() != BtnBGColor.Grey)
            {
                _setting_StartBtn.SetColor(BtnBGColor.Grey);
            }
        }

        private bool CanStartChallengeBySetting()
        {
            // Only the three required indices are checked; goal time and reward are optional.
            return !(_temp_CarIdx < 0 || _temp_StageIdx < 0 || _temp_DurationDaysIdx < 0);
        }

        /// <summary>
        /// A reward amount is shown and editable only when a reward rank above 0 is chosen.
        /// </summary>
        private void UpdateRewardUIByRewardRank()
        {
            if (_temp_RewardRank > 0)
            {
                _setting_Reward.text = _temp_Reward.ToString();
                _setting_RewardBtn.interactable = true;
                _setting_RewardBtn.targetGraphic.enabled = true;
            }
            else
            {
                _setting_Reward.text = ProfileUIHandler.NoneString;
                _setting_RewardBtn.interactable = false;
                _setting_RewardBtn.targetGraphic.enabled = false;
            }
        }

        /// <summary>
        /// Recovery path for some server errors; its reply arrives in OnGetMemberInfoResponse.
        /// </summary>
        private void RefreshMyMemberInfo()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新自己的隊員資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _teamSystem.SendGetMyMemberInfo();
        }

        /// <summary>
        /// Recovery path for some server errors; its reply arrives in OnGetTeamInfoResponse.
        /// </summary>
        private void RefreshTeamInfo()
        {
            _waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新車隊資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

            _teamSystem.SendGetMyTeamInfo();
        }

        /// <summary>
        /// Returns every choice to its unset value: -1 indices and goal time, rank 0, and the
        /// reward at the configured minimum. The raw input strings are left as they are.
        /// </summary>
        private void ResetTempValue()
        {
            _temp_CarIdx = -1;
            _temp_StageIdx = -1;
            _temp_DurationDaysIdx = -1;

            _temp_GoalTime = -1;
            _temp_GoalTimeForInput_Min = 0;
            _temp_GoalTimeForInput_Sec = 0;

            _temp_RewardRank = 0;
            _temp_Reward = ISingleton<DataMgr>.Inst.TeamConfig.ChallengeRewardMin;

            _temp_ChallengeInfoForStart = null;
        }
        #endregion

        /// <summary>
        /// Resets the rank slide to the current ranking whenever the toggle is switched on, so the
        /// rank page never opens part-way through.
        /// </summary>
        public void ResetRankSwtich(bool isOn)
        {
            if (isOn)
            {
                _rank_Tween.ResetViewToFrom();
            }
        }

        /// <summary>
        /// Two-level lookup, first by unlock level and then by item ID; a miss at either level
        /// returns null, which the select list receives as no disable message.
        /// </summary>
        private string GetTeamLevelUnlockConditionMsg(Dictionary<int, Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>>> conditionData, int level, string id)
        {
            Dictionary<string, Tuple<TeamLevelUnlockData.UnlockCondition, int>> l_ConditionSet = null;
            if (!conditionData.TryGetValue(level, out l_ConditionSet))
            {
                return null;
            }
            Tuple<TeamLevelUnlockData.UnlockCondition, int> l_Condition;
            if (l_ConditionSet.TryGetValue(id, out l_Condition))
            {
                return string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_16"), ISingleton<UIConfigMgr>.Inst.GetText_TeamChallengeUnlockCondition(l_Condition.Item1, l_Condition.Item2));
            }

            return null;
        }

        #region Rank Obj
        /// <summary>
        /// Serialized so each ranking panel's widgets can be assigned in the inspector; Set redraws
        /// one panel from a RankData, with null meaning there is no ranking to show.
        /// </summary>
        [Serializable]
        private class RankObj
        {
            [HideInInspector]
            public TeamChallengeRank.RankData TargetRank;

            [SerializeField]
            private Text _noDataText = null;
            [SerializeField]
            private Text _car = null;
            [SerializeField]
            private Text _stage = null;
            [SerializeField]
            private GamePool _gamePool = null;
            [SerializeField]
            private ScrollRect _scrollRect = null;

            public void Set(TeamChallengeRank.RankData targetRank)
            {
                TargetRank = targetRank;

                // Pooled rows are returned first so a redraw never adds to the rows of the
                // previous one.
                _gamePool.DespawnAll();
                if (TargetRank == null)
                {
                    _noDataText.gameObject.SetActive(true);
                    _car.text = ProfileUIHandler.NoneString;
                    _stage.text = ProfileUIHandler.NoneString;
                    return;
                }

                _car.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(TargetRank.CarID);
                _stage.text = ISingleton<UIConfigMgr>.Inst.StageConfig.GetUIInfo(TargetRank.StageID).Track;

                // A ranking with car and stage but no entries still shows their names along with
                // the no-data text.
                if (TargetRank.Data == null || TargetRank.Data.Length == 0)
                {
                    _noDataText.gameObject.SetActive(true);
                    return;
                }
                _noDataText.gameObject.SetActive(false);

                // A single separator row is inserted before the first entry whose isPass is false.
                // If the first entry has no isPass value, no separator is drawn at all. If the
                // first entry fails, the separator goes at the top.
                bool l_FirstSeparatorFound = true;
                if (TargetRank.Data[0].isPass.HasValue)
                {
                    if (TargetRank.Data[0].isPass.Value)
                    {
                        l_FirstSeparatorFound = false;
                    }
                    else
                    {
                        _gamePool.Spawn(_gamePool.Prefab.transform.parent).GetComponent<TeamChallengeRankUIObj>().SetupSeparator();
                    }
                }
                // For example, with pass, pass, fail the rows are 1, 2, separator, 3. Row numbers
                // are the list index plus 1, so Data is drawn in the order it is stored.
                for (int i = 0; i < TargetRank.Data.Length; i++)
                {
                    if (!l_FirstSeparatorFound && !TargetRank.Data[i].isPass.Value)
                    {
                        _gamePool.Spawn(_gamePool.Prefab.transform.parent).GetComponent<TeamChallengeRankUIObj>().SetupSeparator();
                        l_FirstSeparatorFound = true;
                    }
                    _gamePool.Spawn(_gamePool.Prefab.transform.parent).GetComponent<TeamChallengeRankUIObj>().Setup(i + 1, TargetRank.Data[i]);
                }
                // If every entry passed, the separator is placed after the last row.
                if (!l_FirstSeparatorFound)
                {
                    _gamePool.Spawn(_gamePool.Prefab.transform.parent).GetComponent<TeamChallengeRankUIObj>().SetupSeparator();
                }
                // A value of 1 scrolls the list back to the top after it is rebuilt.
                _scrollRect.verticalNormalizedPosition = 1;
            }
        }
        #endregion
    }
}
