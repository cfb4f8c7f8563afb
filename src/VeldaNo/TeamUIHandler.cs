/*
 * Before the team window shows, this handler checks which team data its DataTimers mark as stale
 * and requests it through TeamSystem. Each request shows loading slot 0, 1 or 2. Team config is
 * fetched first, and its response runs the check again for the remaining data. Once no loading
 * indicator is showing and the window is visible, the handler waits for the UI manager to finish
 * showing, then opens TeamMain or TeamList depending on membership.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using VeldaNo;

namespace VeldaNo
{
	public class TeamUIHandler : MonoBehaviour
	{
		[SerializeField]
		private WindowHandler _window;
		[SerializeField]
		private LoadingUI _loadingUI;

		private TeamSystem _teamSystem;

		private DataTimer _teamConfigDataTimer;
		private DataTimer _myTeamMemberInfoDataTimer;
		private DataTimer _myTeamInfoDataTimer;

		private void Awake()
		{
			_teamSystem = new TeamSystem();
		}

		private void Start()
		{
			_window.OnShowBefore += CheckUIData;

			_teamSystem.OnGetTeamConfigResponse += OnGetTeamConfigResponse;
			_teamSystem.OnGetMemberInfoResponse += OnGetMyMemberInfoResponse;
			_teamSystem.OnGetTeamInfoResponse += OnGetTeamInfoResponse;

			_teamConfigDataTimer = DataTimerMgr.Inst.GetDataTimer(Data.TeamConfig);
			_myTeamMemberInfoDataTimer = DataTimerMgr.Inst.GetDataTimer(Data.MyTeamMemberInfo);
			_myTeamInfoDataTimer = DataTimerMgr.Inst.GetDataTimer(Data.MyTeamInfo);

		}

		private void OnDestroy()
		{
			if(_window != null)
			{
                _window.OnShowBefore -= CheckUIData;
			}

			_teamSystem.ClearAllCallback();
			_teamSystem = null;
            _teamConfigDataTimer = null;
		}

		private void CheckUIData()
		{
			// The early return holds back the member and team requests until the config response
			// calls CheckUIData again. The IsShow guard stops a duplicate request while one is
			// still pending.
			if (_teamConfigDataTimer.ShouldRefresh && !_loadingUI.IsShow(0))
			{
				_loadingUI.Show(0);
				_teamSystem.SendGetTeamConfig();
				return;
			}

			// Member info is also requested when none is cached, even if its timer says the data
			// is fresh.
			if (_myTeamMemberInfoDataTimer.ShouldRefresh || DataMgr.Inst.MyTeamMemberInfo == null)
			{
				if (!_loadingUI.IsShow(1))
				{
					_loadingUI.Show(1);
					_teamSystem.SendGetMyMemberInfo();
				}
			}

			if (_myTeamInfoDataTimer.ShouldRefresh && !_loadingUI.IsShow(2))
			{
				_loadingUI.Show(2);
				_teamSystem.SendGetMyTeamInfo();
			}

			// GoToStartPage returns while a loading indicator is showing, so navigation happens
			// only after the last pending response arrives.
			GoToStartPage();
		}

		private void OnGetTeamConfigResponse(TeamConfig teamConfig)
		{
			_loadingUI.Hide(0);
			_teamConfigDataTimer.ShouldRefresh = false;

			CheckUIData();
		}

		private void OnGetMyMemberInfoResponse(TeamMemberInfo myMemberInfo)
		{
			_loadingUI.Hide(1);
			_myTeamMemberInfoDataTimer.ShouldRefresh = false;

			GoToStartPage();
		}

		private void OnGetTeamInfoResponse(TeamInfo playerTeam)
		{
			_loadingUI.Hide(2);
			_myTeamInfoDataTimer.ShouldRefresh = false;

			DataMgr.Inst.MyTeam = playerTeam;

			GoToStartPage();
		}

		private void GoToStartPage()
		{
			if (_loadingUI.IsShow() || !_window.IsShowing)
				return;

			StartCoroutine(DelayGoToStartPage());
		}

		System.Collections.IEnumerator DelayGoToStartPage()
		{
			// Waits one frame at a time until the UI manager is no longer processing a show.
			while (ArkUIMgr.Inst.IsProcessShowUI())
				yield return null;

			// Navigation happens only if the Team UI is still the current one.
			if (ArkUIMgr.Inst.CurUIName == UI.Team)
			{
				bool hasJoinTeam = DataMgr.Inst.MyTeamMemberInfo != null && DataMgr.Inst.MyTeamMemberInfo.IsValid();

				ArkUIMgr.Inst.Show(hasJoinTeam ? UI.TeamMain : UI.TeamList, UI.Team, true);

				//離隊後清除隊伍資訊並標記需要更新，下次 UI_OnShowBefore -> CheckUIData 時直接重新取得資料
				if (!hasJoinTeam && DataMgr.Inst.MyTeam != null && DataMgr.Inst.MyTeam.IsValid())
				{
					DataMgr.Inst.MyTeam = null;
					_myTeamInfoDataTimer.ShouldRefresh = true;
				}
            }
        }
	}
}
