/*
 * Shows one team member's profile in a window and lets a member with enough rights kick that
 * member or change their team position. A caller sets the target with SetTarget before the window
 * shows, and the window's show-before event then fills every label from it. Kick and position
 * buttons open a confirmation popup whose confirm action shows a waiting indicator and sends a
 * request through a TeamSystem created in Awake. The response handlers close the waiting
 * indicator, popup and edit window, then either refresh the member list and update or leave this
 * view, or show an error popup chosen by the error code.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
	public class TeamMemberInfoUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler _window;
		[SerializeField]
		private PlayerAvatarUI _playerAvatar;
		[SerializeField]
		private GameObject _editBtnRoot;
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private Text _carText;
		[SerializeField]
		private Text _idText;
		[SerializeField]
		private VariableImage _posIcon;
		[SerializeField]
		private LocalizationText _posText;
		[SerializeField]
		private Text _lastPlayTime;
		[SerializeField]
		private Text _titleText;
		[SerializeField]
		private Text _locationText;
		[SerializeField]
		private Text _mileText;
		[SerializeField]
		private Text _sdCoinText;
		[SerializeField]
		private Text _expText;
		[SerializeField]
		private Text _pointText;
		[SerializeField]
		private Text _localWinsText;
		[SerializeField]
		private Text _globalWinsText;
		[SerializeField]
		private Text _goldText;
		[SerializeField]
		private Text _silverText;
		[SerializeField]
		private Text _copperText;
		[SerializeField]
		private WindowHandler _editMemberWindow;
		[SerializeField]
		private GameObject _btnRoot_AssignLeader;
		[SerializeField]
		private GameObject _btnRoot_AssignViceLeader;
		[SerializeField]
		private GameObject _btnRoot_DismissViceLeader;
		[SerializeField]
		private GameObject _btnRoot_AssignCadre;
		[SerializeField]
		private GameObject _btnRoot_DismissCadre;
		/// <summary>
		/// Owned by this component: created in Awake, its response events wired in Start, and its
		/// callbacks cleared and the reference dropped in OnDestroy.
		/// </summary>
		private TeamSystem _teamSystem;
		/// <summary>
		/// Member whose profile is shown; it must be set through SetTarget before the window shows,
		/// because OnShowBefore and every request read it without a null check.
		/// </summary>
		private TeamMemberInfo _currentTarget;
		/// <summary>
		/// Handle returned by the waiting indicator, kept so the response handler hides that same
		/// indicator; it stays -1 until the first request is sent.
		/// </summary>
		private int _waitingID = -1;
		/// <summary>
		/// Position chosen by the last position button; OnSetPositionResponse applies it to the
		/// target on success.
		/// </summary>
		private TeamMemberPos _assignTargetPos;

		#region Inherited Methods
		private void Awake()
		{
			this._teamSystem = new TeamSystem();
		}

		private void Start()
		{
			this._window.OnShowBefore += this.OnShowBefore;
			this._window.OnHideBefore += this.OnHideBefore;
			this._window.OnAfterHide += this.OnAfterHide;
			this._teamSystem.OnKickMemberResponse += OnKickMemberResponse;
			this._teamSystem.OnSetPositionResponse += OnSetPositionResponse;
		}

		/// <summary>
		/// Unhooks the three window events, then clears the TeamSystem's callbacks in one call
		/// instead of removing the two response handlers one by one.
		/// </summary>
		private void OnDestroy()
		{
			this._window.OnShowBefore -= this.OnShowBefore;
			this._window.OnHideBefore -= this.OnHideBefore;
			this._window.OnAfterHide -= this.OnAfterHide;
			this._teamSystem.ClearAllCallback();
			this._teamSystem = null;
		}
		#endregion

		/// <summary>
		/// Only stores the reference; labels are filled later, when the window's show-before event
		/// fires.
		/// </summary>
		public void SetTarget(TeamMemberInfo currentTarget)
		{
			this._currentTarget = currentTarget;
		}

		public void OnClick_CopyPlayerID()
		{
			// Copies the ID label's text, which OnShowBefore set from the target, then shows a
			// popup with no buttons.
			ClipboardHelper.ClipBoard = this._idText.text;
			ISingletonMono<PopMsgUIHandler>.Inst.Show(
				PopMsgUIHandler.PopType.NoBtnMsg,
				ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ProfileConfig, "45"),
				null,
				null,
				0f);
		}

		public void OnClick_Back()
		{
			ISingletonMono<ArkUIMgr>.Inst.BackPreUI(false, null);
		}

		public void OnClick_EditMember()
		{
			// Members without kick rights never get the edit window; OnShowBefore also hides the
			// edit button for them, so this check runs a second time.
			if (!ISingleton<DataMgr>.Inst.MyTeamMemberInfo.CanKickMember())
			{
				return;
			}

			// Button visibility is rebuilt before each show because it depends on the target's
			// current position.
			this.SetupEditMemberWindow();
			this._editMemberWindow.Show();

		}

		public void OnClick_Kick()
		{
			string text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_42");
			// The message is a format string with the target's name inserted; the green confirm
			// button runs Kick, and the red cancel button has no action.
			string msgText = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_43"), this._currentTarget.PlayerName);
			ISingletonMono<PopMsgUIHandler>.Inst.Show(msgText, text, TextAnchor.MiddleCenter, null,
				ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
				ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, Kick, false, "app_check", false, null, 0f, false);
		}

		public void OnClick_AssignLeader()
		{
			this.OnClick_SetPosition("member_32", "member_33", this.AssignLeader, TeamMemberPos.Leader);
		}

		public void OnClick_AssignViceLeader()
		{
			this.OnClick_SetPosition("member_34", "member_35", this.AssignViceLeader, TeamMemberPos.ViceLeader);
		}

		public void OnClick_DismissViceLeader()
		{
			// Dismissing a vice leader and dismissing a cadre both go through AssignMember and
			// send the Member position.
			this.OnClick_SetPosition("member_36", "member_37", this.AssignMember, TeamMemberPos.Member);
		}

		public void OnClick_AssignCadre()
		{
			this.OnClick_SetPosition("member_38", "member_39", this.AssignCadre, TeamMemberPos.Cadre);
		}

		public void OnClick_DismissCadre()
		{
			this.OnClick_SetPosition("member_40", "member_41", this.AssignMember, TeamMemberPos.Member);
		}

		private void OnClick_SetPosition(string titleTextID, string contentTextID, UnityEngine.Events.UnityAction onClick_BtnR, TeamMemberPos targetPos)
		{
			string text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, titleTextID);
			string msgText = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, contentTextID), this._currentTarget.PlayerName);
			ISingletonMono<PopMsgUIHandler>.Inst.Show(msgText, text, TextAnchor.MiddleCenter, null,
				ISingleton<UIConfigMgr>.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check",
				ISingleton<UIConfigMgr>.Inst.GetText_Confirm, BtnBGColor.Green, onClick_BtnR, false, "app_check", false, null, 0f, false);
			// Stored when the popup opens, before any confirm click, so the response handler knows
			// which position to apply.
			this._assignTargetPos = targetPos;
		}

		private void OnShowBefore()
		{
			// Fills every label from the target on each show; the numeric stats are written with
			// plain ToString.
			this._playerAvatar.Set(this._currentTarget.Avatar, this._currentTarget.Ranking);
			this._nameText.text = this._currentTarget.PlayerName;
			this._carText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(this._currentTarget.Car);
			this._idText.text = this._currentTarget.PlayerID;

			TeamMemberInfo myTeamMemberInfo = ISingleton<DataMgr>.Inst.MyTeamMemberInfo;

			// The edit button shows only when the viewer is someone else, has kick rights and
			// holds a lower TeamMemberPos value than the target; a viewer at the same position as
			// the target gets no edit button.
			this._editBtnRoot.SetActive(myTeamMemberInfo.PlayerID != this._currentTarget.PlayerID && myTeamMemberInfo.CanKickMember() && myTeamMemberInfo.Position < this._currentTarget.Position);

			this.SetTargetPos();

			this._lastPlayTime.text = TeamMemberInfo.GetLastPlayTimeStr(this._currentTarget.LastPlayTime);
			this._titleText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TitleConfig, this._currentTarget.TitleCurrent.ToString());
			this._locationText.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LocationConfig, this._currentTarget.Location.ToString());
			this._mileText.text = this._currentTarget.Mileage.ToString();
			this._sdCoinText.text = this._currentTarget.Donate_SDCoin.ToString();
			this._expText.text = this._currentTarget.Donate_Exp.ToString();
			this._pointText.text = this._currentTarget.Donate_Point.ToString();
			this._localWinsText.text = this._currentTarget.LocalWins.ToString();
			this._globalWinsText.text = this._currentTarget.GlobalWins.ToString();
			this._goldText.text = this._currentTarget.TrophyGold.ToString();
			this._silverText.text = this._currentTarget.TrophySilver.ToString();
			this._copperText.text = this._currentTarget.TrophyCopper.ToString();
		}

		private void OnHideBefore()
		{
			// Closes the edit window along with the profile window so it is not left open.
			this._editMemberWindow.Hide(false);
		}

		private void OnAfterHide()
		{
			this._window.Hide(true);
		}

		private void Kick()
		{
			// The indicator lasts for the configured command duration, and its ID is saved so the
			// response can close it.
			this._waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("踢隊員", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			this._teamSystem.SendKickMember(this._currentTarget.PlayerID);
		}

		private void OnKickMemberResponse(bool isSuccess, string errorCode)
		{
			// The waiting indicator, confirmation popup and edit window are cleared first,
			// whatever the outcome.
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this._waitingID);
			ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
			this._editMemberWindow.Hide(false);

			if (isSuccess)
			{
				// On success the member list is refreshed, then this view returns to the previous
				// UI.
				ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMemberList();
				this.OnClick_Back();
			}
			else
			{
				// For this error code the list is refreshed at once, and the popup's callback
				// returns to the previous UI.
				if (errorCode == "1101256")
				{
					ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMemberList();
					ISingletonMono<PopMsgUIHandler>.Inst.Show(
						ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_62"),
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
						this.OnClick_Back,
						0f,
						true);
				}
				else if (errorCode == "1101210" || errorCode == "1101242")
				{					
					// These two codes show a local message and pass both OnClick_Back and the
					// list's RefreshMyMemberInfo to the popup.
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
						this.OnClick_Back,
						0f,
						true,
						ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMyMemberInfo);
				}
				else
				{
					// Any other failure shows the same local message with no callback, so this
					// view stays open.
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
						null,
						0f,
						true);
				}
			}
		}

		private void OnSetPositionResponse(bool isSuccess, string errorCode)
		{
			ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(this._waitingID);
			ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent();
			this._editMemberWindow.Hide(false);

			if (isSuccess)
			{
				ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMemberList();

				// The target's position is updated locally, so the icon and label change without
				// reloading the member.
				this._currentTarget.Position = this._assignTargetPos;
				this.SetTargetPos();

				if (this._assignTargetPos == TeamMemberPos.Leader)
				{
					// Handing over leadership sets the viewer's own cached info to Member, hides
					// the edit controls, and updates the team's leader name and the main team UI
					// to match.
					TeamMemberInfo myInfo = ISingleton<DataMgr>.Inst.MyTeamMemberInfo;
					myInfo.Position = TeamMemberPos.Member;
					this._editBtnRoot.SetActive(false);
					this._editMemberWindow.Hide(false);
					ISingleton<DataMgr>.Inst.MyTeam.LeaderName = this._currentTarget.PlayerName;
					ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMainUIHandler>(UI.TeamMain).SetupUIByMemberPosition();
				}
				else
				{
					// Other positions leave the viewer's own info unchanged, so only the edit
					// buttons are rebuilt for the target's new position.
					this.SetupEditMemberWindow();
				}
			}
			else
			{
				// The failure branches have the same layout as OnKickMemberResponse, keyed on the
				// set-position error codes.
				if (errorCode == "1101456")
				{
					ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMemberList();
					ISingletonMono<PopMsgUIHandler>.Inst.Show(
						ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "member_62"),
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
						this.OnClick_Back,
						0f,
						true);
				}
				else if (errorCode == "1101410" || errorCode == "1101442")
				{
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
						this.OnClick_Back,
						0f,
						true,
						ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<TeamMemberListUIHandler>(UI.TeamMemberList).RefreshMyMemberInfo);
				}
				else
				{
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
						null,
						0f,
						true);
				}
			}
		}

		private void AssignLeader()
		{
			// Each assign method shows the waiting indicator and sends its own fixed position;
			// none of them reads _assignTargetPos.
			this._waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("移交隊長", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			this._teamSystem.SendSetPosition(this._currentTarget.PlayerID, TeamMemberPos.Leader);
		}

		private void AssignViceLeader()
		{
			this._waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("指派成副隊長", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			this._teamSystem.SendSetPosition(this._currentTarget.PlayerID, TeamMemberPos.ViceLeader);
		}

		private void AssignCadre()
		{
			this._waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("指派成幹部", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			this._teamSystem.SendSetPosition(this._currentTarget.PlayerID, TeamMemberPos.Cadre);
		}

		private void AssignMember()
		{
			this._waitingID = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("指派成一般隊員", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
			this._teamSystem.SendSetPosition(this._currentTarget.PlayerID, TeamMemberPos.Member);
		}

		private void SetupEditMemberWindow()
		{
			TeamMemberInfo myTeamMemberInfo = ISingleton<DataMgr>.Inst.MyTeamMemberInfo;

			// Leader hand-over depends only on the viewer's rights, not on the target's position.
			this._btnRoot_AssignLeader.SetActive(myTeamMemberInfo.CanAssignLeader());

			if (myTeamMemberInfo.CanAssignViceLeader())
			{
				// The assign and dismiss buttons for one rank exclude each other: with both
				// rights, a Cadre target shows Assign Vice Leader and Dismiss Cadre, while a Vice
				// Leader target shows Dismiss Vice Leader and Assign Cadre.
				this._btnRoot_AssignViceLeader.SetActive(this._currentTarget.Position == TeamMemberPos.Cadre || this._currentTarget.Position == TeamMemberPos.Member);
				this._btnRoot_DismissViceLeader.SetActive(this._currentTarget.Position == TeamMemberPos.ViceLeader);
			}
			else
			{
				this._btnRoot_AssignViceLeader.SetActive(false);
				this._btnRoot_DismissViceLeader.SetActive(false);
			}

			if (myTeamMemberInfo.CanAssignCadre())
			{
				this._btnRoot_AssignCadre.SetActive(this._currentTarget.Position == TeamMemberPos.ViceLeader || this._currentTarget.Position == TeamMemberPos.Member);
				this._btnRoot_DismissCadre.SetActive(this._currentTarget.Position == TeamMemberPos.Cadre);
			}
			else
			{
				this._btnRoot_AssignCadre.SetActive(false);
				this._btnRoot_DismissCadre.SetActive(false);
			}
		}

		private void SetTargetPos()
		{
			// Maps the position to a sprite index and label ID; any position other than the three
			// checked, Member included, takes the last branch.
			if (this._currentTarget.Position == TeamMemberPos.Leader)
			{
				this._posIcon.ChangeSprite(0, false);
				this._posText.ID = "member_28";
			}
			else if (this._currentTarget.Position == TeamMemberPos.ViceLeader)
			{
				this._posIcon.ChangeSprite(1, false);
				this._posText.ID = "member_29";
			}
			else if (this._currentTarget.Position == TeamMemberPos.Cadre)
			{
				this._posIcon.ChangeSprite(2, false);
				this._posText.ID = "member_30";
			}
			else
			{
				this._posIcon.ChangeSprite(3, false);
				this._posText.ID = "member_31";
			}

			// Called after the ID changes so the localized label shows the new text.
			this._posText.Refresh();
		}
	}
}
