/*
 * Drives the team main screen, which shows the player's team logo, name, level, location, coin
 * count and bulletin. Members with the right permissions can edit name, location and bulletin
 * through popups. Each time the window is about to show, the fields are reset to placeholders.
 * They are then filled from the cached team in DataMgr, or, when that cache is stale or invalid,
 * once TeamSystem returns fresh team info. Every edit follows one pattern: collect input, validate
 * it, show a waiting overlay, subscribe a one-shot response handler and send the request. On
 * success the new value is written to both the cache and the label.
 */
using ValriZo;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
	public class TeamMainUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler _window;

		[SerializeField]
		private ScrollRect _contentScrollRect;

		[SerializeField]
		private TeamLogoUIObj _teamLogoUIObj;

		[SerializeField]
		private Button _teamLogoEditBtn;

		[SerializeField]
		private Text _teamName;

		[SerializeField]
		private Button _teamNameEditBtn;

		[SerializeField]
		private Text _teamLevel;

		[SerializeField]
		private LocalizationText _location;

		[SerializeField]
		private Button _locationEditBtn;

		[SerializeField]
		private LocalizationText _location_Title;

		[SerializeField]
		private Text _teamSDCoin;

		[SerializeField]
		private Text _bulletin;

		[SerializeField]
		private Button _bulletinEditBtn1;

		[SerializeField]
		private Button _bulletinEditBtn2;

		[SerializeField]
		private Image _bulletinEditIcon;

		[SerializeField]
		private Text TeamLogoEditorText;

		private TeamSystem _teamSystem;

		private PlayerSystem _playerSystem;

		/// <summary>
		/// Handle returned by the last WaitingUIHandler.Show; each response handler hides the
		/// overlay by this handle. It is -1 until the first request.
		/// </summary>
		private int _waitingID = -1;

		/// <summary>
		/// Staleness flags from DataTimerMgr. A successful response clears ShouldRefresh, so the
		/// next open uses cached data.
		/// </summary>
		private DataTimer _myTeamInfoDataTimer;

		private DataTimer _locationDataTimer;

		/// <summary>
		/// Latest popup input, written by OnInputResult. The success handlers read it when the
		/// response arrives, so its value at that moment is what gets stored.
		/// </summary>
		private string _tempInputStr;

		/// <summary>
		/// Location ID sent in the pending location update, stored on success. It is -1 until a
		/// different location is chosen.
		/// </summary>
		private int _tempLocation = -1;

		private void Awake()
		{
			// The systems are created and their events attached before any request can be sent.
			_teamSystem = new TeamSystem();
			_teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;
			_teamSystem.OnGetMemberInfoResponse += OnGetMemberInfoResponse;
			_playerSystem = new PlayerSystem();
			_playerSystem.OnGetLocationListResponse += OnGetLocationListResponse;
		}

		private void Start()
		{
			// OnShowBefore is subscribed in the same step that fetches the timers it reads, so the
			// first show already has them.
			_window.OnShowBefore += OnShowBefore;
			_myTeamInfoDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamInfo);
			_locationDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Location);
		}

		private void OnDestroy()
		{
			_window.OnShowBefore -= OnShowBefore;
			// Callbacks are cleared so that no pending response reaches this destroyed handler.
			_teamSystem.ClearAllCallback();
			_teamSystem = null;
			_playerSystem.ClearAllCallback();
			_playerSystem = null;
		}

		private void OnShowBefore()
		{
			ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).SetTeamGoBackBtnOn();
			// Scrolls back to the top each time the window opens.
			_contentScrollRect.verticalNormalizedPosition = 1f;
			CheckUIData();
		}

		private void CheckUIData()
		{
			// Placeholders go in first, so old values are not shown while a request is pending.
			SetupUIByDefault();
			// Refetches when the timer asks for it or when there is no usable cached team. In that
			// case the response handler fills the UI instead.
			if (_myTeamInfoDataTimer.ShouldRefresh || ISingleton<DataMgr>.Inst.MyTeam == null || !ISingleton<DataMgr>.Inst.MyTeam.IsValid())
			{
				_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("取得所屬車隊資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
				_teamSystem.SendGetMyTeamInfo();
				return;
			}
			SetupUIByTeamInfo();
			// A non-empty TeamIDByQRCode jumps straight to the team list after the UI is filled.
			if (!string.IsNullOrEmpty(ISingleton<DataMgr>.Inst.TeamIDByQRCode))
			{
				OnClick_GoToTeamList();
			}
		}

		private void OnGetTeamInfoResponse(TeamInfo playerTeam)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
			// The timer is cleared even when the result is invalid, and an invalid team goes to
			// Show_UnknowErrorThenRestart.
			_myTeamInfoDataTimer.ShouldRefresh = false;
			if (playerTeam == null || !playerTeam.IsValid())
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show_UnknowErrorThenRestart();
				return;
			}
			ISingleton<DataMgr>.Inst.MyTeam = playerTeam;
			SetupUIByTeamInfo();
		}

		public void SetupUIByMemberPosition()
		{
			TeamMemberInfo myTeamMemberInfo = ISingleton<DataMgr>.Inst.MyTeamMemberInfo;
			// Without valid member info, every edit control is disabled and its graphic hidden.
			if (myTeamMemberInfo == null || !myTeamMemberInfo.IsValid())
			{
				_teamLogoEditBtn.interactable = false;
				_teamLogoEditBtn.targetGraphic.enabled = false;
				_teamNameEditBtn.interactable = false;
				_teamNameEditBtn.targetGraphic.enabled = false;
				_locationEditBtn.interactable = false;
				_locationEditBtn.targetGraphic.enabled = false;
				_bulletinEditBtn1.interactable = false;
				_bulletinEditBtn2.interactable = false;
				_bulletinEditIcon.gameObject.SetActive(false);
				return;
			}
			_teamLogoEditBtn.interactable = myTeamMemberInfo.CanEditLogo();
			// A button's graphic shows only when the member may use it. Both bulletin buttons and
			// the bulletin icon follow the single bulletin permission.
			_teamLogoEditBtn.targetGraphic.enabled = _teamLogoEditBtn.interactable;
			_teamNameEditBtn.interactable = myTeamMemberInfo.CanEditName();
			_teamNameEditBtn.targetGraphic.enabled = _teamNameEditBtn.interactable;
			_locationEditBtn.interactable = myTeamMemberInfo.CanEditLocation();
			_locationEditBtn.targetGraphic.enabled = _locationEditBtn.interactable;
			_bulletinEditBtn1.interactable = myTeamMemberInfo.CanEditBulletin();
			_bulletinEditBtn2.interactable = _bulletinEditBtn1.interactable;
			_bulletinEditIcon.gameObject.SetActive(_bulletinEditBtn1.interactable);
		}

		private void SetupUIByDefault()
		{
			_teamLogoUIObj.SetupNone();
			_teamName.text = ProfileUIHandler.NoneString;
			_teamLevel.text = ProfileUIHandler.NoneString;
			_location.Target.text = ProfileUIHandler.NoneString;
			_teamSDCoin.text = ProfileUIHandler.NoneString;
			_bulletin.text = string.Empty;
			SetupUIByMemberPosition();
		}

		public void SetupUIByTeamInfo()
		{
			TeamInfo myTeam = ISingleton<DataMgr>.Inst.MyTeam;
			if (myTeam != null && myTeam.IsValid())
			{
				SetTeamLogo(myTeam.Logo);
				_teamName.text = myTeam.TeamName;
				_teamLevel.text = myTeam.Level.ToString();
				_location.ID = myTeam.Location.ToString();
				_location.Refresh();
				_teamSDCoin.text = myTeam.SDCoin.ToString();
				_bulletin.text = myTeam.Bulletin;
			}
		}

		private void SetTeamLogo(TeamLogo logo)
		{
			// An editor whose team is still in the FreeForFirst price state sees an empty logo
			// with the team_1 text in its place. Everyone else sees the actual logo.
			if (ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanEditLogo())
			{
				if (ISingleton<DataMgr>.Inst.MyTeam.ModifyLogoPriceState == ModifyTeamLogoPriceState.FreeForFirst)
				{
					_teamLogoUIObj.SetupNone();
					TeamLogoEditorText.enabled = true;
					TeamLogoEditorText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "team_1");
				}
				else
				{
					_teamLogoUIObj.Setup(logo);
					TeamLogoEditorText.enabled = false;
					TeamLogoEditorText.text = string.Empty;
				}
			}
			else
			{
				_teamLogoUIObj.Setup(logo);
				TeamLogoEditorText.enabled = false;
				TeamLogoEditorText.text = string.Empty;
			}
		}

		public void OnClick_ModifyTeamName()
		{
			// Cleared first so that confirming without typing counts as empty input. OnInputResult
			// receives the typed text.
			_tempInputStr = string.Empty;
			ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_5"), ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_11"), TextAnchor.MiddleLeft, null, null, BtnBGColor.Red, null, closeIfClickBtnL: true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_12"), BtnBGColor.Green, OnClick_ModifyTeamNameConfirm, false, "app_check", true, null, 0f, closeIfClickBlack: false, null, CommonMsgPopUIHandler.InputText.SingleLine, InputField.ContentType.Standard, 7, string.Empty, null, OnInputResult, ISingleton<UIConfigMgr>.Inst.GetPayDiamondStr(ISingleton<DataMgr>.Inst.TeamConfig.Cost_ModifyTeamName));
		}

		private void OnClick_ModifyTeamNameConfirm()
		{
			// Checks run in order: empty name, unchanged name, NGWord.Check, then diamond balance.
			// Only a name that passes all four is sent.
			if (string.IsNullOrEmpty(_tempInputStr))
			{
				ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_10"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Blue, null, closeIfClickBtnL: true, "app_check", null, BtnBGColor.Green, null, closeIfClickBtnR: true, "app_check", hasClose: false, null, closeIfClickBlack: true);
			}
			else if (_tempInputStr == ISingleton<DataMgr>.Inst.MyTeam.TeamName)
			{
				ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "editName_1"), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Blue, null, closeIfClickBtnL: true, "app_check", null, BtnBGColor.Green, null, closeIfClickBtnR: true, "app_check", hasClose: false, null, closeIfClickBlack: true);
			}
			else if (NGWord.Check(_tempInputStr))
			{
				// Example: 50 diamonds against a cost of 100 shows the not-enough-diamond popup
				// and sends nothing, while 100 against 100 proceeds.
				int diamond = ISingleton<DataMgr>.Inst.PlayerProfile.Diamond;
				int cost_ModifyTeamName = ISingleton<DataMgr>.Inst.TeamConfig.Cost_ModifyTeamName;
				if (diamond < cost_ModifyTeamName)
				{
					ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
					return;
				}
				_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("修改隊名", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
				// Subscribed for this request only; UpdateTeamInfo_TeamName removes itself, so it
				// handles just one response.
				_teamSystem.OnUpdateTeamInfoResponse += UpdateTeamInfo_TeamName;
				_teamSystem.SendUpdateTeamInfo_TeamName(_tempInputStr);
			}
		}

		public void OnClick_ModifyLocation()
		{
			// When the list is stale it is fetched first. OnGetLocationListResponse then calls
			// this method again, and this time it reaches the selector.
			if (_locationDataTimer.ShouldRefresh)
			{
				_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求獲取所在地列表", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
				_playerSystem.SendGetLocationList();
				return;
			}
			// The current location's position in LocationData becomes the preselected index.
			// Array.IndexOf yields -1 if the location is absent.
			ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<SelectListUIHandler>(UI.SelectList).Setup(_location_Title.Type, _location_Title.ID, ISingleton<DataMgr>.Inst.LocationTextList, Array.IndexOf(ISingleton<DataMgr>.Inst.LocationData, ISingleton<DataMgr>.Inst.MyTeam.Location), null, OnModifyLocationEnd);
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.SelectList, UI.TeamMain, ignoreActivitsStack: false);
		}

		public void OnClick_ShowLevelInfo()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamLevel, UI.TeamMain, ignoreActivitsStack: false);
		}

		private void OnModifyLocationEnd(int selectedIdx)
		{
			// A negative or out-of-range index, or picking the current location, sends nothing.
			if (selectedIdx >= 0 && selectedIdx < ISingleton<DataMgr>.Inst.LocationData.Length)
			{
				int num = ISingleton<DataMgr>.Inst.LocationData[selectedIdx];
				if (num != ISingleton<DataMgr>.Inst.MyTeam.Location)
				{
					_tempLocation = num;
					_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("修改車隊地區", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
					_teamSystem.OnUpdateTeamInfoResponse += UpdateTeamInfo_Location;
					_teamSystem.SendUpdateTeamInfo_Location(num);
				}
			}
		}

		public void OnClick_ModifyBulletin()
		{
			_tempInputStr = string.Empty;
			ISingletonMono<PopMsgUIHandler>.Inst.Show(string.Empty, ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "editAnnoun_1"), TextAnchor.MiddleLeft, null, null, BtnBGColor.Red, null, closeIfClickBtnL: true, "app_check", ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, OnClick_ModifyBulletinConfirm, false, "app_check", true, null, 0f, closeIfClickBlack: false, null, CommonMsgPopUIHandler.InputText.MultiLine, InputField.ContentType.Standard, 80, ISingleton<DataMgr>.Inst.MyTeam.Bulletin, null, OnInputResult);
		}

		private void OnClick_ModifyBulletinConfirm()
		{
			// Unchanged text just closes the popup with no request. An empty bulletin is sent
			// without the word filter; any other text must pass NGWord.Check.
			if (_tempInputStr == ISingleton<DataMgr>.Inst.MyTeam.Bulletin)
			{
				ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
			}
			else if (string.IsNullOrEmpty(_tempInputStr) || NGWord.Check(_tempInputStr))
			{
				_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("修改車隊公告", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
				_teamSystem.OnUpdateTeamInfoResponse += UpdateTeamInfo_Bulletin;
				_teamSystem.SendUpdateTeamInfo_Bulletin(_tempInputStr);
			}
		}

		public void OnClick_GoToMemberList()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamMemberList, UI.TeamMain, ignoreActivitsStack: false);
		}

		public void OnClick_GoToTeamList()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamList, UI.TeamMain, ignoreActivitsStack: false);
		}

		public void OnClick_GoToTeamSetting()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamSetting, UI.TeamMain, ignoreActivitsStack: false);
		}

		public void OnClick_GoToTeamChallenge()
		{
			// The challenge screen opens only at or above CanBuyChallengeLevel; otherwise the
			// common_14 text is shown, formatted with that level. Example: team level 4 against a
			// threshold of 5 shows the message.
			if (ISingleton<DataMgr>.Inst.MyTeam.Level >= ISingleton<DataMgr>.Inst.TeamConfig.CanBuyChallengeLevel)
			{
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamChallenge, UI.TeamMain, ignoreActivitsStack: false);
			}
			else
			{
				ISingletonMono<PopMsgUIHandler>.Inst.Show(string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_14"), ISingleton<DataMgr>.Inst.TeamConfig.CanBuyChallengeLevel));
			}
		}

		public void OnClick_GoToTeamBuff()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamBuff, UI.TeamMain, ignoreActivitsStack: false);
		}

		private void OnInputResult(string s)
		{
			_tempInputStr = s;
		}

		private void UpdateTeamInfo_Common(bool isSuccess, string errorCode)
		{
			// Shared first step of every update response: hides the waiting overlay and, on
			// success, the edit popup.
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
			_teamSystem.OnUpdateTeamInfoResponse -= UpdateTeamInfo_Common;
			if (isSuccess)
			{
				ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
			}
			else if (errorCode == "1100342" || errorCode == "1100310")
			{
				ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
				ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(48.ToString()), null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, closeIfClickBtnL: true, "app_check", null, BtnBGColor.Green, null, true, "app_check", false, RefreshMyMemberInfo);
			}
		}

		private void UpdateTeamInfo_TeamName(bool isSuccess, string errorCode)
		{
			UpdateTeamInfo_Common(isSuccess, errorCode);
			// Each specific handler removes itself after the shared step, so a later update of a
			// different type does not trigger it.
			_teamSystem.OnUpdateTeamInfoResponse -= UpdateTeamInfo_TeamName;
			if (isSuccess)
			{
				// The cache and label take the input that was sent, not a value read back from the
				// server.
				_teamName.text = _tempInputStr;
				ISingleton<DataMgr>.Inst.MyTeam.TeamName = _tempInputStr;
			}
		}

		private void UpdateTeamInfo_Location(bool isSuccess, string errorCode)
		{
			UpdateTeamInfo_Common(isSuccess, errorCode);
			_teamSystem.OnUpdateTeamInfoResponse -= UpdateTeamInfo_Location;
			if (isSuccess)
			{
				// The location chosen in OnModifyLocationEnd is stored and the localized label is
				// re-resolved from its ID.
				ISingleton<DataMgr>.Inst.MyTeam.Location = _tempLocation;
				_location.ID = _tempLocation.ToString();
				_location.Refresh();
			}
		}

		private void UpdateTeamInfo_Bulletin(bool isSuccess, string errorCode)
		{
			UpdateTeamInfo_Common(isSuccess, errorCode);
			_teamSystem.OnUpdateTeamInfoResponse -= UpdateTeamInfo_Bulletin;
			if (isSuccess)
			{
				ISingleton<DataMgr>.Inst.MyTeam.Bulletin = _tempInputStr;
				_bulletin.text = _tempInputStr;
			}
		}

		public void OnClick_GoToEditTeamLogo()
		{
			ISingletonMono<ArkUIMgr>.Inst.Show(UI.TeamLogo, UI.TeamMain, ignoreActivitsStack: false);
		}

		public void UpdateTeamLogo()
		{
			// Re-reads the cached logo and applies the free-first rule again.
			SetTeamLogo(ISingleton<DataMgr>.Inst.MyTeam.Logo);
		}

		public void RefreshMyMemberInfo()
		{
			_waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("更新自己的隊員資料", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			_teamSystem.SendGetMyMemberInfo();
		}

		private void OnGetMemberInfoResponse(TeamMemberInfo myMemberInfo)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
			// Invalid member info clears the cached team and shows the Team screen over the Lobby.
			if (myMemberInfo == null || !myMemberInfo.IsValid())
			{
				ISingleton<DataMgr>.Inst.MyTeam = null;
				ISingletonMono<ArkUIMgr>.Inst.Show(UI.Team, UI.Lobby, ignoreActivitsStack: false);
			}
			else
			{
				SetupUIByMemberPosition();
			}
		}

		private void OnGetLocationListResponse(bool isSuccess, int[] data)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(_waitingID);
			if (isSuccess)
			{
				// On failure the timer stays stale and no list opens. On success,
				// OnClick_ModifyLocation runs again and now opens the selector.
				_locationDataTimer.ShouldRefresh = false;
				OnClick_ModifyLocation();
			}
		}
	}
}
