/*
 * Sends team requests to the server and turns the replies into cached data and events. Each public
 * Send method builds a JSON payload and passes it to sendCmd under a command name. Many payloads
 * carry the team ID from DataMgr.Inst.MyTeam, so they need a loaded team. init binds each command
 * name to a private handler that receives the reply JSON. A handler reads the "status" flag,
 * updates shared state on DataMgr.Inst or flags a data timer for refresh, then raises its event.
 * Failures go to GameManager.GameCmdError or to a popup chosen by error code; in several handlers
 * a true result from GameCmdError ends the handler before the event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriZo;
using UnityEngine.Events;

namespace VeldaNo
{
    public class TeamSystem : BaseHttpSystem
    {
        public TeamSystem() : base("appCid_Team", true)
        { }

        /// <summary>
        /// Set by each SendGetMemberInfo call and read by OnGetMemberInfo to decide whether a reply
        /// is the local player's own record. Only the most recent request's ID is held, so the
        /// reply is compared against whichever ID was sent last.
        /// </summary>
        private string _playerIDForGetMemberInfo;

        #region Events

        public event Action<TeamConfig> OnGetTeamConfigResponse;
        public event Action<TeamMemberInfo> OnGetMemberInfoResponse;
        public event Action<bool, TeamInfo[]> OnGetTeamListResponse;
        /// <summary>
        /// Raised from OnErrorGetTeamList with the status object passed in by the error
        /// registration, separately from the "status" flag that OnGetTeamList reads.
        /// </summary>
        public event Action<Ark.LandeTo.ResultStatus> OnGetTeamListError;
        public event Action<bool> OnCreateTeamResponse;
        public event Action<bool, TeamJoinSetting, JSON> OnJoinTeamResponse;
        public event Action<bool, JSON> OnCancelJoinResponse;
        public event Action<bool> OnGetLogoListResponse;
        public event Action<TeamInfo> OnGetTeamInfoResponse;
        public event Action<bool, string> OnUpdateTeamInfoResponse;
        public event Action<bool, TeamPendingInfo[]> OnGetRequestListResponse;
        public event Action<bool, string> OnCheckRequestResponse;
        public event Action<bool> OnLeaveTeamResponse;
        public event Action<string> OnFindLogoImageResponse;
        public event Action OnSaveLogoImageResponse;
        public event Action<TeamMemberInfo[]> OnGetMemberListResponse;
        public event Action<bool, string> OnKickMemberResponse;
        public event Action<bool, string> OnSetPositionResponse;
        public event Action<bool, long, string> OnBuyTeamBuffResponse;
        public event Action<bool, string, string> OnSetChallengeResponse;
        public event Action<bool, TeamChallengeInfo, string> OnGetChallengeResponse;
        public event Action<bool, string> OnGetChallengeRankResponse;
        public event Action<bool, string> OnCloseChallengeResponse;
        public event Action<bool, string> OnBuyMemberMaxResponse;

        #endregion //Events

        #region Commands

        private const string _cmdName_GetTeamConfig = "appCmd_GetConfig";
        private const string _cmdName_GetMemberInfo = "appCmd_GetMemberInfo";
        private const string _cmdName_GetTeamList = "appCmd_GetTeamList";
        private const string _cmdName_CreateTeam = "appCmd_CreateTeam";
        private const string _cmdName_JoinTeam = "appCmd_JoinTeam";
        private const string _cmdName_CancelJoin = "appCmd_CancelJoin";
        private const string _cmdName_GetLogoList = "appCmd_GetLogoList";
        private const string _cmdName_GetTeamInfo = "appCmd_GetTeamInfo";
        private const string _cmdName_UpdateTeamInfo = "appCmd_UpdateTeamInfo";
        private const string _cmdName_GetRequestList = "appCmd_GetRequestList";
        private const string _cmdName_CheckRequest = "appCmd_CheckRequest";
        private const string _cmdName_LeaveTeam = "appCmd_LeaveTeam";
        private const string _cmdName_FindLogoImage = "appCmd_FindLogoImage";
        private const string _cmdName_SaveLogoImage = "appCmd_SaveLogoImage";
        private const string _cmdName_GetMemberList = "appCmd_GetMemberList";
        private const string _cmdName_KickMember = "appCmd_KickMember";
        private const string _cmdName_SetPosition = "appCmd_SetPosition";
        private const string _cmdName_BuyTeamBuff = "appCmd_BuyTeamBuff";
        private const string _cmdName_SetChallenge = "appCmd_SetChallenge";
        private const string _cmdName_GetChallenge = "appCmd_GetChallenge";
        private const string _cmdName_GetChallengeRank = "appCmd_GetChallengeRanking";
        private const string _cmdName_CloseChallenge = "appCmd_CloseChallenge";
        private const string _cmdName_BuyMemberMax = "appCmd_BuyMemberMax";

        #endregion //Commands

        /// <summary>
        /// Each registerOnMsg binds one command name to the handler that parses its reply. The
        /// command strings are used both here and in the Send methods, so a name changed in one
        /// place must match the other. The team-list command alone also gets an error callback
        /// through RegisterOnErrorByCmdName.
        /// </summary>
        protected override void init()
        {
            registerOnMsg(_cmdName_GetTeamConfig, OnGetTeamConfig);
            registerOnMsg(_cmdName_GetMemberInfo, OnGetMemberInfo);

            registerOnMsg(_cmdName_GetTeamList, OnGetTeamList);
            RegisterOnErrorByCmdName(_cmdName_GetTeamList, OnErrorGetTeamList);

            registerOnMsg(_cmdName_CreateTeam, OnCreateTeam);
            registerOnMsg(_cmdName_JoinTeam, OnJoinTeam);
            registerOnMsg(_cmdName_CancelJoin, OnCancelJoin);
            registerOnMsg(_cmdName_GetLogoList, OnGetLogoList);
            registerOnMsg(_cmdName_GetTeamInfo, OnGetTeamInfo);
            registerOnMsg(_cmdName_UpdateTeamInfo, OnUpdateTeamInfo);
            registerOnMsg(_cmdName_GetRequestList, OnGetRequestList);
            registerOnMsg(_cmdName_CheckRequest, OnCheckRequest);
            registerOnMsg(_cmdName_LeaveTeam, OnLeaveTeam);
            registerOnMsg(_cmdName_FindLogoImage, OnFindLogoImage);
            registerOnMsg(_cmdName_SaveLogoImage, OnSaveLogoImage);
            registerOnMsg(_cmdName_GetMemberList, OnGetMemberList);
            registerOnMsg(_cmdName_KickMember, OnKickMember);
            registerOnMsg(_cmdName_SetPosition, OnSetPosition);
            registerOnMsg(_cmdName_BuyTeamBuff, OnBuyTeamBuff);
            registerOnMsg(_cmdName_SetChallenge, OnSetChallenge);
            registerOnMsg(_cmdName_GetChallenge, OnGetChallenge);
            registerOnMsg(_cmdName_GetChallengeRank, OnGetChallengeRank);
            registerOnMsg(_cmdName_CloseChallenge, OnCloseChallenge);
            registerOnMsg(_cmdName_BuyMemberMax, OnBuyMemberMax);
        }

        /// <summary>
        /// Sets every one of the 24 events to null, dropping all subscribers at once.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetTeamConfigResponse = null;
            OnGetMemberInfoResponse = null;
            OnGetTeamListResponse = null;
            OnGetTeamListError = null;
            OnCreateTeamResponse = null;
            OnJoinTeamResponse = null;
            OnCancelJoinResponse = null;
            OnGetLogoListResponse = null;
            OnGetTeamInfoResponse = null;
            OnUpdateTeamInfoResponse = null;
            OnGetRequestListResponse = null;
            OnCheckRequestResponse = null;
            OnLeaveTeamResponse = null;
            OnFindLogoImageResponse = null;
            OnSaveLogoImageResponse = null;
            OnGetMemberListResponse = null;
            OnKickMemberResponse = null;
            OnSetPositionResponse = null;
            OnBuyTeamBuffResponse = null;
            OnSetChallengeResponse = null;
            OnGetChallengeResponse = null;
            OnGetChallengeRankResponse = null;
            OnCloseChallengeResponse = null;
            OnBuyMemberMaxResponse = null;
        }

        public void SendGetTeamConfig()
        {
            sendCmd(_cmdName_GetTeamConfig, null);
        }

        /// <summary>
        /// The ID is stored before sending because the reply does not carry it back to the handler;
        /// OnGetMemberInfo uses it to decide whether to cache the result as the player's own member
        /// info.
        /// </summary>
        public void SendGetMemberInfo(string playerID)
        {
            _playerIDForGetMemberInfo = playerID;
            JSON data = new JSON();
            data["player_id"] = playerID;
            sendCmd(_cmdName_GetMemberInfo, data);
        }

        public void SendGetMyMemberInfo()
        {
            SendGetMemberInfo(ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID);
        }

        /// <summary>
        /// One text input serves two kinds of lookup. A string matching TeamInfo.TeamIDRegex is
        /// sent as "team_id"; anything else, including a partial name, is sent as "name". Both go
        /// out under the same list command.
        /// </summary>
        public void SendGetTeamList(string teamID)
        {
            JSON data = new JSON();
            if (TeamInfo.TeamIDRegex.IsMatch(teamID))
            {
                data["team_id"] = teamID;
            }
            else
            {
                data["name"] = teamID;
            }
            sendCmd(_cmdName_GetTeamList, data);
        }

        /// <summary>
        /// Filter fields are left out of the payload rather than sent as defaults. A negative
        /// location omits "location"; Check sends join_type 0, Directly sends 1, and any other
        /// setting such as No_Or_NoLimit omits join_type. For example, (-1, Check) sends only
        /// {join_type: 0}.
        /// </summary>
        public void SendGetTeamList(int location, TeamJoinSetting joinSetting)
        {
            JSON data = new JSON();
            if (location >= 0)
            {
                data["location"] = location;
            }
            if (joinSetting == TeamJoinSetting.Check)
            {
                data["join_type"] = 0;
            }
            else if (joinSetting == TeamJoinSetting.Directly)
            {
                data["join_type"] = 1;
            }
            else
            {
                // Do nothing
            }
            sendCmd(_cmdName_GetTeamList, data);
        }

        public void SendCreateTeam(string teamName, int location, string introduction)
        {
            JSON data = new JSON();
            data["name"] = teamName;
            data["location"] = location;
            data["introduction"] = introduction;
            sendCmd(_cmdName_CreateTeam, data);
        }

        public void SendJoinTeam(string teamID)
        {
            JSON data = new JSON();
            data["team_id"] = teamID;
            sendCmd(_cmdName_JoinTeam, data);
        }

        public void SendCancelJoin(string teamID)
        {
            JSON data = new JSON();
            data["team_id"] = teamID;
            sendCmd(_cmdName_CancelJoin, data);
        }

        public void SendGetMyTeamInfo()
        {
            sendCmd(_cmdName_GetTeamInfo, null);
        }

        /// <summary>
        /// This and the other SendUpdateTeamInfo_ methods all use the same update command. Each one
        /// sends the team ID plus only the fields it changes, and DataMgr.Inst.MyTeam must be
        /// non-null when it is called.
        /// </summary>
        public void SendUpdateTeamInfo_TeamName(string teamName)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["name"] = teamName;
            sendCmd(_cmdName_UpdateTeamInfo, data);
        }

        public void SendUpdateTeamInfo_Location(int locationID)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["location"] = locationID;
            sendCmd(_cmdName_UpdateTeamInfo, data);
        }

        public void SendUpdateTeamInfo_Introduction(string introduction)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["introduction"] = introduction;
            sendCmd(_cmdName_UpdateTeamInfo, data);
        }

        public void SendUpdateTeamInfo_Bulletin(string bulletin)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["bulletin"] = bulletin;
            sendCmd(_cmdName_UpdateTeamInfo, data);
        }

        /// <summary>
        /// Sends all seven logo parts in one update, including "special", which SendFindLogoImage
        /// and SendSaveLogoImage do not send.
        /// </summary>
        public void SendUpdateTeamInfo_ModifyTeamLogo(int frame, int frame_color, int pattern, int pattern_color,
            int trimming, int trimming_color, int special)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["frame"] = frame;
            data["frame_color"] = frame_color;
            data["pattern"] = pattern;
            data["pattern_color"] = pattern_color;
            data["trimming"] = trimming;
            data["trimming_color"] = trimming_color;
            data["special"] = special;
            sendCmd(_cmdName_UpdateTeamInfo, data);
        }

        /// <summary>
        /// Directly maps to 1 and No_Or_NoLimit to 2; every other setting, including Check, falls
        /// through to 0. Note this differs from how OnJoinTeam reads join_type from its reply.
        /// </summary>
        public void SendUpdateTeamInfo_JoinSetting(TeamJoinSetting joinSetting)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            int join = 0;
            if (joinSetting == TeamJoinSetting.Directly)
            {
                join = 1;
            }
            else if (joinSetting == TeamJoinSetting.No_Or_NoLimit)
            {
                join = 2;
            }
            data["join_type"] = join;
            sendCmd(_cmdName_UpdateTeamInfo, data);

        }

        public void SendGetRequestList()
        {
            sendCmd(_cmdName_GetRequestList, null);
        }

        /// <summary>
        /// Wraps the single ID in a one-element array so the request uses the same array-form
        /// "player_id" field as the batch overload.
        /// </summary>
        public void SendCheckRequest(string playerID, bool isPass)
        {
            SendCheckRequest(new string[] { playerID }, isPass);
        }

        /// <summary>
        /// Builds its ID list from DataMgr.Inst.MyTeamPendingList, which OnGetRequestList stores,
        /// so that list must be loaded and non-null first. An empty pending list sends an empty
        /// "player_id" array.
        /// </summary>
        public void SendCheckRequestAll(bool isPass)
        {
            var pendingList = DataMgr.Inst.MyTeamPendingList;
            var playerIDList = new string[pendingList.Length];
            for (int i = 0; i < playerIDList.Length; i++)
            {
                playerIDList[i] = pendingList[i].PlayerID;
            }
            SendCheckRequest(playerIDList, isPass);
        }

        /// <summary>
        /// "action" is 1 to accept and 0 to reject, and it applies to every ID in the array.
        /// </summary>
        public void SendCheckRequest(string[] playerIDArray, bool isPass)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["player_id"] = playerIDArray;
            data["action"] = isPass ? 1 : 0;
            sendCmd(_cmdName_CheckRequest, data);
        }

        /// <summary>
        /// Sends both the cached team ID and the local player's ID.
        /// </summary>
        public void SendLeaveTeam()
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["player_id"] = ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID;
            sendCmd(_cmdName_LeaveTeam, data);
        }

        public void SendGetLogoList(string teamID)
        {
            JSON data = new JSON();
            data["team_id"] = teamID;
            sendCmd(_cmdName_GetLogoList, data);
        }

        /// <summary>
        /// These six part and colour values describe a logo combination; the reply to this command
        /// is passed on to subscribers as a string.
        /// </summary>
        public void SendFindLogoImage(int frame, int frame_color, int pattern, int pattern_color, int trimming, int trimming_color)
        {
            JSON data = new JSON();
            data["frame"] = frame;
            data["frame_color"] = frame_color;
            data["pattern"] = pattern;
            data["pattern_color"] = pattern_color;
            data["trimming"] = trimming;
            data["trimming_color"] = trimming_color;
            sendCmd(_cmdName_FindLogoImage, data);
        }

        /// <summary>
        /// The same six part values as SendFindLogoImage plus a "data" string, sent under the save
        /// command.
        /// </summary>
        public void SendSaveLogoImage(int frame, int frame_color, int pattern, int pattern_color, int trimming, int trimming_color, string data)
        {
            JSON jsonData = new JSON();
            jsonData["frame"] = frame;
            jsonData["frame_color"] = frame_color;
            jsonData["pattern"] = pattern;
            jsonData["pattern_color"] = pattern_color;
            jsonData["trimming"] = trimming;
            jsonData["trimming_color"] = trimming_color;
            jsonData["data"] = data;
            sendCmd(_cmdName_SaveLogoImage, jsonData);
        }

        public void SendGetMemberList()
        {
            sendCmd(_cmdName_GetMemberList, null);
        }

        public void SendKickMember(string playerID)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["player_id"] = playerID;
            sendCmd(_cmdName_KickMember, data);
        }

        /// <summary>
        /// The enum position is converted to the server's position ID through
        /// DataMgr.Inst.TeamConfig, which is filled by OnGetTeamConfig, so the config reply should
        /// have arrived first.
        /// </summary>
        public void SendSetPosition(string playerID, TeamMemberPos pos)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["player_id"] = playerID;
            data["position"] = DataMgr.Inst.TeamConfig.GetMemberPosID(pos);
            sendCmd(_cmdName_SetPosition, data);
        }

        public void SendBuyTeamBuff(string buffID, int days)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["buff_id"] = buffID;
            data["days"] = days;
            sendCmd(_cmdName_BuyTeamBuff, data);
        }

        public void SendSetChallenge(string car, string stage, int days)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["car"] = car;
            data["stage"] = stage;
            data["days"] = days;
            sendCmd(_cmdName_SetChallenge, data);
        }

        /// <summary>
        /// Optional fields are added only when their argument is in range. goalTime below 0 leaves
        /// out "rank_time", and rewardRank of 0 or less leaves out both "bonus_rank" and "bonus".
        /// For example, (car, stage, 7, -1, 0, 500) sends the same payload as the three-argument
        /// overload, and the 500 is dropped.
        /// </summary>
        public void SendSetChallenge(string car, string stage, int days, int goalTime, int rewardRank, int reward)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["car"] = car;
            data["stage"] = stage;
            data["days"] = days;

            if (goalTime >= 0)
            {
                data["rank_time"] = goalTime;
            }

            if (rewardRank > 0)
            {
                data["bonus_rank"] = rewardRank;
                data["bonus"] = reward;
            }

            sendCmd(_cmdName_SetChallenge, data);
        }

        public void SendGetChallenge()
        {
            sendCmd(_cmdName_GetChallenge, null);
        }

        public void SendGetChallengeRank()
        {
            sendCmd(_cmdName_GetChallengeRank, null);
        }

        public void SendCloseChallenge(string challengeID)
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            data["challenge_id"] = challengeID;
            sendCmd(_cmdName_CloseChallenge, data);
        }

        public void SendBuyMemberMax()
        {
            JSON data = new JSON();
            data["team_id"] = DataMgr.Inst.MyTeam.TeamID;
            // Sends the count of purchases already made, as cached on MyTeam; OnBuyMemberMax
            // overwrites this count from the reply.
            data["buy_times"] = DataMgr.Inst.MyTeam.BuyMemberCountMax_Times;
            sendCmd(_cmdName_BuyMemberMax, data);
        }

        /// <summary>
        /// Fills the shared DataMgr.Inst.TeamConfig in place and passes that same object to
        /// subscribers. The event fires only on success.
        /// </summary>
        private void OnGetTeamConfig(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                DataMgr.Inst.TeamConfig.Setup(json.ToJSON("data"));
                if (OnGetTeamConfigResponse != null)
                {
                    OnGetTeamConfigResponse(DataMgr.Inst.TeamConfig);
                }
            }
            else
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// Every successful reply is parsed into a new TeamMemberInfo and raised. It is also stored
        /// as DataMgr.Inst.MyTeamMemberInfo, but only when the last requested ID equals the local
        /// player's ID.
        /// </summary>
        private void OnGetMemberInfo(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                var memInfo = new TeamMemberInfo();
                memInfo.Setup(json.ToJSON("data"));
                if (_playerIDForGetMemberInfo == ISingletonMonoDynamic<GameManager>.Inst.AppPlayerID)
                {
                    DataMgr.Inst.MyTeamMemberInfo = memInfo;
                }
                if (OnGetMemberInfoResponse != null)
                {
                    OnGetMemberInfoResponse(memInfo);
                }
            }
            else
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// On success, each element of "data" becomes a TeamInfo. On failure, teamArr stays null
        /// and the event still fires with (false, null), unless GameCmdError returns true, which
        /// ends the handler silently.
        /// </summary>
        private void OnGetTeamList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            TeamInfo[] teamArr = null;
            if (isSuccess)
            {
                var rawTeams = json.ToArray<JSON>("data");
                teamArr = new TeamInfo[rawTeams.Length];
                for (int i = 0; i < rawTeams.Length; i++)
                {
                    teamArr[i] = new TeamInfo();
                    teamArr[i].Setup(rawTeams[i]);
                }
            }
            else
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
            }
            if (OnGetTeamListResponse != null)
            {
                OnGetTeamListResponse(isSuccess, teamArr);
            }
        }

        /// <summary>
        /// Returns true only when a subscriber existed and received the status, and false when the
        /// event has no subscribers.
        /// </summary>
        private bool OnErrorGetTeamList(Ark.LandeTo.ResultStatus status)
        {
            if (OnGetTeamListError == null) return false;
            OnGetTeamListError(status);
            return true;
        }

        /// <summary>
        /// On success, coins are updated from data.player_profile, then the cached team and member
        /// info are cleared to null. On failure, code "1100133" shows a sub-message popup with text
        /// key common_7 that hides itself on confirm. Code "1100135" shows the not-enough-diamond
        /// popup, and any other code goes to GameCmdError. The event fires in every case with the
        /// status flag alone.
        /// </summary>
        private void OnCreateTeam(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                var data = json.ToJSON("data");
                {
                    DataMgr.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));
                    DataMgr.Inst.MyTeam = null;
                    DataMgr.Inst.MyTeamMemberInfo = null;
                }
            }
            else
            {
                var error = json.ToJSON("error");
                string code = error.ToString("code");
                if (code == "1100133")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(
                            ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_7"),
                            btnCancelBGColor: BtnBGColor.Blue,
                            btnL_Sound: "app_check",
                            btnConfirmBGColor: BtnBGColor.Green,
                            btnR_Sound: "app_check",
                            autoClose: false,
                            onClickBtnConfirm: ISingletonMono<PopMsgUIHandler>.Inst.HideCurrent);
                }
                else if (code == "1100135")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                }
                else
                {
                    ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
                }
            }
            if (OnCreateTeamResponse != null)
            {
                OnCreateTeamResponse(isSuccess);
            }
        }

        /// <summary>
        /// The join setting defaults to No_Or_NoLimit and changes only on success: reply join_type
        /// 0 becomes Directly and any other value becomes Check. Failure codes "1100819" and
        /// "1100846" show popups with text keys list_18 and common_13; other codes go to
        /// GameCmdError. The event always fires and carries the raw JSON as well.
        /// </summary>
        private void OnJoinTeam(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            TeamJoinSetting setting = TeamJoinSetting.No_Or_NoLimit;
            if (isSuccess)
            {
                var data = json.ToJSON("data");
                int joinSetting = data.ToInt("join_type");
                setting = (joinSetting == 0) ? TeamJoinSetting.Directly : TeamJoinSetting.Check;
            }
            else
            {
                var error = json.ToJSON("error");
                string code = error.ToString("code");
                if (code == "1100819")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "list_18"),
                        btnCancelBGColor: BtnBGColor.Red,
                        btnL_Sound: "app_check",
                        btnConfirmBGColor: BtnBGColor.Green,
                        btnR_Sound: "app_check",
                        autoClose: false);
                }
                else if (code == "1100846")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(
                        ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_13"),
                        btnCancelBGColor: BtnBGColor.Red,
                        btnL_Sound: "app_check",
                        btnConfirmBGColor: BtnBGColor.Green,
                        btnR_Sound: "app_check",
                        autoClose: false);
                }
                else
                {
                    ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
                }

            }
            if (OnJoinTeamResponse != null)
            {
                OnJoinTeamResponse(isSuccess, setting, json);
            }
        }

        /// <summary>
        /// Does no error handling of its own. It forwards the status flag and the raw reply, and
        /// does nothing when no one subscribes.
        /// </summary>
        private void OnCancelJoin(JSON json)
        {
            if (OnCancelJoinResponse != null)
            {
                OnCancelJoinResponse(json.ToBoolean("status"), json);
            }
        }

        /// <summary>
        /// The parsed TeamInfo is handed only to subscribers and is not stored in DataMgr. On
        /// failure the event does not fire.
        /// </summary>
        private void OnGetTeamInfo(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                var data = json.ToJSON("data");
                var team = new TeamInfo();
                team.Setup(data);
                if (OnGetTeamInfoResponse != null)
                {
                    OnGetTeamInfoResponse(team);
                }
            }
            else
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// Rebuilds DataMgr.Inst.TeamLogoEnableInfoDic from scratch. It reuses the existing
        /// dictionary by clearing it, so holders of the old reference see the new contents. On
        /// failure the dictionary is left untouched, but the event still fires with false.
        /// </summary>
        private void OnGetLogoList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                // Pairs of reply keys: the entry at an even index lists icon IDs for a part, and
                // the next entry lists that part's colour IDs.
                string[] names = new string[]
                {
                    "frame", "frame_color", "pattern", "pattern_color", "trimming", "trimming_color"
                };

                var data = json.ToJSON("data");

                if (DataMgr.Inst.TeamLogoEnableInfoDic == null)
                {
                    DataMgr.Inst.TeamLogoEnableInfoDic = new Dictionary<TeamLogoPart, TeamLogoListEnableInfo>();
                }
                else
                {
                    DataMgr.Inst.TeamLogoEnableInfoDic.Clear();
                }

                // Part i reads names[i*2] for icons and names[i*2+1] for colours. For example, if
                // Trimming were 2, parts 0, 1 and 2 would read frame/frame_color,
                // pattern/pattern_color and trimming/trimming_color. Any part whose even index
                // passes the end of names is skipped.
                for (int i = 0; i < (int)TeamLogoPart.Trimming + 1; i++)
                {
                    int index = i * 2;
                    if (index >= names.Length)
                    {
                        continue;
                    }

                    var jsonLogo = data.ToJSON(names[index]);

                    // A part that is missing or empty in the reply gets no entry in the
                    // dictionary, so readers must handle absent keys.
                    if (jsonLogo == null || jsonLogo.fields.Count == 0)
                    {
                        continue;
                    }

                    var enableInfo = new TeamLogoListEnableInfo();

                    foreach (var logo in jsonLogo.fields)
                    {
                        // Both key and value are parsed with int.Parse, so a non-numeric key or
                        // value throws FormatException and aborts the whole handler.
                        enableInfo.IconEnables.Add(int.Parse(logo.Key.ToString()), int.Parse(logo.Value.ToString()));
                    }

                    // Rebuilds the dictionary from entries ordered by key. For example, fields
                    // {"3":1, "1":0} are added as 3→1, 1→0 and then rebuilt from 1→0, 3→1.
                    var tempIDList = enableInfo.IconEnables.OrderBy(key => key.Key)
                        .ToDictionary(key => key.Key, value => value.Value);

                    enableInfo.IconEnables = tempIDList;

                    // Colour IDs are read for every part except TeamLogoPart.Special. When a
                    // part's icon entry exists, its colour entry must be present too, because
                    // jsonLogo.fields is read without a null check.
                    if (i != (int)TeamLogoPart.Special)
                    {
                        jsonLogo = data.ToJSON(names[index + 1]);

                        foreach (var logo in jsonLogo.fields)
                        {
                            enableInfo.ColorEnables.Add(int.Parse(logo.Key.ToString()),
                                int.Parse(logo.Value.ToString()));
                        }

                        tempIDList = enableInfo.ColorEnables.OrderBy(key => key.Key)
                            .ToDictionary(key => key.Key, value => value.Value);

                        enableInfo.ColorEnables = tempIDList;
                    }

                    DataMgr.Inst.TeamLogoEnableInfoDic.Add((TeamLogoPart)i, enableInfo);
                }
            }
            else
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
            if (OnGetLogoListResponse != null)
            {
                OnGetLogoListResponse(isSuccess);
            }
        }

        /// <summary>
        /// Codes "1100342" and "1100310" show nothing here and reach subscribers only through the
        /// code argument. "1100333" shows the common_7 sub-message, and "1100335" shows the
        /// not-enough-diamond popup. Any other code goes to GameCmdError, and a true result ends
        /// the handler.
        /// </summary>
        private void OnUpdateTeamInfo(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                var error = json.ToJSON("error");
                code = error.ToString("code");
                if (code == "1100342")
                {

                }
                else if (code == "1100310")
                {

                }
                else if (code == "1100333")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.ShowSubMsg(
                            ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_7"),
                            btnCancelBGColor: BtnBGColor.Blue,
                            btnL_Sound: "app_check",
                            btnConfirmBGColor: BtnBGColor.Green,
                            btnR_Sound: "app_check",
                            autoClose: false);
                }
                else if (code == "1100335")
                {
                    ISingletonMono<PopMsgUIHandler>.Inst.Show_NotEnoughDiamond();
                }
                else
                {
                    bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                    if (isNext) return;
                }
            }
            // updated player_profile case
            if (json.fields.ContainsKey("data"))
            {
                JSON data = json.ToJSON("data");
                if (data != null)
                {
                    DataMgr.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));
                }
            }

            if (OnUpdateTeamInfoResponse != null)
            {
                OnUpdateTeamInfoResponse(isSuccess, code);
            }
        }

        /// <summary>
        /// On success the parsed array replaces DataMgr.Inst.MyTeamPendingList; a failure leaves
        /// the previous list in place.
        /// </summary>
        private void OnGetRequestList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            TeamPendingInfo[] pendingArr = null;
            if (isSuccess)
            {
                var rawPending = json.ToArray<JSON>("data");
                pendingArr = new TeamPendingInfo[rawPending.Length];
                for (int i = 0; i < rawPending.Length; i++)
                {
                    pendingArr[i] = new TeamPendingInfo();
                    pendingArr[i].Setup(rawPending[i]);
                }
                DataMgr.Inst.MyTeamPendingList = pendingArr;
            }
            else
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
            }
            // The pending reminder is on only when at least one request arrived. A failure that
            // gets this far has a null array, so it turns the reminder off.
            RemindMgr.Set(RemindPos.TeamMemberList_Pending, pendingArr != null && pendingArr.Length > 0);
            if (OnGetRequestListResponse != null)
            {
                OnGetRequestListResponse(isSuccess, pendingArr);
            }
        }

        /// <summary>
        /// The error code is read only after GameCmdError returns false, and it is passed to
        /// subscribers with the status; on success the code stays null.
        /// </summary>
        private void OnCheckRequest(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            if (OnCheckRequestResponse != null)
            {
                OnCheckRequestResponse(isSuccess, code);
            }
        }

        /// <summary>
        /// Changes no cached team data; it only reports the status flag to subscribers.
        /// </summary>
        private void OnLeaveTeam(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
            }
            if (OnLeaveTeamResponse != null)
            {
                OnLeaveTeamResponse(isSuccess);
            }
        }

        /// <summary>
        /// Passes the "data" field to subscribers as a string. A failed reply does nothing: it gets
        /// no error handling and raises no event.
        /// </summary>
        private void OnFindLogoImage(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                var data = json.ToString("data");
                if (OnFindLogoImageResponse != null)
                {
                    OnFindLogoImageResponse(data);
                }
            }
        }

        /// <summary>
        /// Raises its event only on success; a failure is silently ignored.
        /// </summary>
        private void OnSaveLogoImage(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                if (OnSaveLogoImageResponse != null)
                {
                    OnSaveLogoImageResponse();
                }
            }
        }

        /// <summary>
        /// The parsed array replaces DataMgr.Inst.MyTeamMemberList. When a valid team is cached,
        /// its member count and maximum are checked against the reply.
        /// </summary>
        private void OnGetMemberList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                var data = json.ToJSON("data");
                var rawMemberArr = data.ToArray<JSON>("member_list");
                var member = new TeamMemberInfo[rawMemberArr.Length];
                for (int i = 0; i < member.Length; i++)
                {
                    var mem = new TeamMemberInfo();
                    mem.Setup(rawMemberArr[i]);
                    member[i] = mem;
                }
                DataMgr.Inst.MyTeamMemberList = member;

                var myTeam = DataMgr.Inst.MyTeam;
                if (myTeam != null && myTeam.IsValid())
                {
                    int maxCount = data.ToInt("member_max");
                    // Any mismatch marks the MyTeamInfo data timer for refresh and patches the
                    // cached counts. For example, cached 10 of 20 and a reply with 11 members and
                    // "member_max" 20 sets the flag and changes MemberCount to 11.
                    if (myTeam.MemberCount != member.Length || myTeam.MemberCountMax != maxCount)
                    {
                        ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.MyTeamInfo).ShouldRefresh = true;
                        myTeam.MemberCount = member.Length;
                        myTeam.MemberCountMax = maxCount;
                    }
                }

                if (OnGetMemberListResponse != null)
                {
                    OnGetMemberListResponse(member);
                }
            }
            else
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void OnKickMember(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            if (OnKickMemberResponse != null)
            {
                OnKickMemberResponse(isSuccess, code);
            }
        }

        private void OnSetPosition(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            if (OnSetPositionResponse != null)
            {
                OnSetPositionResponse(isSuccess, code);
            }
        }

        /// <summary>
        /// On success, expireTime comes from data.expire_time, coins are updated, and the Buff data
        /// timer is marked for refresh. On failure, expireTime stays 0 and the code is passed
        /// along.
        /// </summary>
        private void OnBuyTeamBuff(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            long expireTime = 0;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                var data = json.ToJSON("data");
                expireTime = data.ToInt64("expire_time");
                DataMgr.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Buff).ShouldRefresh = true;
            }
            if (OnBuyTeamBuffResponse != null)
            {
                OnBuyTeamBuffResponse(isSuccess, expireTime, code);
            }
        }

        /// <summary>
        /// On success the new challenge ID is read. The team's SDCoin is overwritten only when the
        /// reply includes "team_sdcoin", which requires DataMgr.Inst.MyTeam to be non-null.
        /// </summary>
        private void OnSetChallenge(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            string challengeID = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                var data = json.ToJSON("data");
                challengeID = data.ToString("challenge_id");
                if (data.fields.ContainsKey("team_sdcoin"))
                {
                    DataMgr.Inst.MyTeam.SDCoin = data.ToInt("team_sdcoin");
                }
            }
            if (OnSetChallengeResponse != null)
            {
                OnSetChallengeResponse(isSuccess, challengeID, code);
            }
        }

        private void OnGetChallenge(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            TeamChallengeInfo challenge = null;

            // The cached challenge is cleared before anything is checked. Failure, an early return
            // from GameCmdError, or a reply without "data" therefore all leave
            // DataMgr.Inst.TeamChallenge null.
            DataMgr.Inst.TeamChallenge = null;

            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                if (json.fields.ContainsKey("data"))
                {
                    var data = json.ToJSON("data");

                    if (data != null)
                    {
                        challenge = new TeamChallengeInfo(data);
                        DataMgr.Inst.TeamChallenge = challenge;
                    }
                }
            }

            if (OnGetChallengeResponse != null)
            {
                OnGetChallengeResponse(isSuccess, challenge, code);
            }
        }

        private void OnGetChallengeRank(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;

            // A fresh TeamChallengeRank replaces the cached one before parsing. Failures therefore
            // leave an empty rank object rather than the previous ranks.
            DataMgr.Inst.TeamChallengeRank = new TeamChallengeRank();

            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                if (json.fields.ContainsKey("data"))
                {
                    var data = json.ToJSON("data");

                    if (data != null)
                    {
                        // "now" builds CurrentRank from now_car, now_stage and the "now" array,
                        // and "prev" builds LastRank the same way. A missing or null array leaves
                        // that rank null.
                        if (data.fields.ContainsKey("now") && data.fields["now"] != null)
                        {
                            var rankData = new TeamChallengeRank.RankData(data.ToString("now_car"), data.ToString("now_stage"), data.ToArray<JSON>("now"));
                            DataMgr.Inst.TeamChallengeRank.CurrentRank = rankData;
                        }
                        else
                        {
                            DataMgr.Inst.TeamChallengeRank.CurrentRank = null;
                        }

                        if (data.fields.ContainsKey("prev") && data.fields["prev"] != null)
                        {
                            var rankData = new TeamChallengeRank.RankData(data.ToString("prev_car"), data.ToString("prev_stage"), data.ToArray<JSON>("prev"));
                            DataMgr.Inst.TeamChallengeRank.LastRank = rankData;
                        }
                        else
                        {
                            DataMgr.Inst.TeamChallengeRank.LastRank = null;
                        }
                    }
                }
            }

            if (OnGetChallengeRankResponse != null)
            {
                OnGetChallengeRankResponse(isSuccess, code);
            }
        }

        /// <summary>
        /// On success, coins are updated from data.player_profile, and the team's SDCoin is
        /// overwritten only when "team_sdcoin" is present.
        /// </summary>
        private void OnCloseChallenge(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                var data = json.ToJSON("data");
                DataMgr.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));

                if (data.fields.ContainsKey("team_sdcoin"))
                {
                    DataMgr.Inst.MyTeam.SDCoin = data.ToInt("team_sdcoin");
                }
            }
            if (OnCloseChallengeResponse != null)
            {
                OnCloseChallengeResponse(isSuccess, code);
            }
        }

        /// <summary>
        /// On success, three values on the cached MyTeam are overwritten from the reply: the
        /// purchase count that SendBuyMemberMax sends next time, the added count, and the member
        /// maximum. Coins are updated as well, and MyTeam must be non-null.
        /// </summary>
        private void OnBuyMemberMax(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string code = null;
            if (!isSuccess)
            {
                bool isNext = ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false);
                if (isNext) return;
                var error = json.ToJSON("error");
                code = error.ToString("code");
            }
            else
            {
                var data = json.ToJSON("data");
                var myTeam = DataMgr.Inst.MyTeam;
                myTeam.BuyMemberCountMax_Times = data.ToInt("buy_times");
                myTeam.BuyMemberCountMax_AddCount = data.ToInt("buy_counts");
                myTeam.MemberCountMax = data.ToInt("member_max");
                DataMgr.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));
            }
            if (OnBuyMemberMaxResponse != null)
            {
                OnBuyMemberMaxResponse(isSuccess, code);
            }
        }
    }
}
