/*
 * Sends guild commands to the server and routes their responses back to per-command handlers, all
 * through the request and registration helpers inherited from BaseHttpSystem. Each public Send
 * method builds a JSON payload from its arguments and passes it to sendCmd under a fixed command
 * name. init registers the same command names with the private on-handlers, which pairs each
 * request with the handler for its response. The events declared here take no arguments, and
 * ClearMyCallback drops every subscriber at once.
 */
using Newtonsoft.Json;
using System;

namespace VeldaNo
{
    public class GuildSystem : BaseHttpSystem
    {
        #region Public Propety

        #endregion Public Propety

        #region App Process Event

        #endregion App Process Event

        #region User Input Event

        #endregion User Input Event

        #region Override Event

        #endregion Override Event

        #region Callback Event

        /// <summary>
        /// Every guild event is a parameterless Action, so subscribers learn only that a response
        /// arrived and get none of its data through the event itself.
        /// </summary>
        public event Action OnGetGuildStatusResponse;
        public event Action OnGetGuildListResponse;
        public event Action OnCreateGuildResponse;
        public event Action OnJoinGuildReqResponse;
        public event Action OnCancelJoinGuildReqResponse;
        public event Action OnGetGuildMemberListResponse;
        public event Action OnGetReviewListResponse;
        public event Action OnCheckJoinReqResponse;
        public event Action OnLeaveGuildResponse;
        public event Action OnChangeMemberLevelResponse;
        public event Action OnKickOutMemberResponse;
        public event Action OnMemberDonateResponse;
        public event Action OnGetGuildHistoryResponse;

        #endregion Callback Event

        #region Public Api

        /// <summary>
        /// Passes the fixed identifier "appCid_Guild" and a true flag to the BaseHttpSystem
        /// constructor, and adds no setup of its own.
        /// </summary>
        public GuildSystem() : base("appCid_Guild", true)
        {
        }

        #endregion Public Api

        #region Private Method

        /// <summary>
        /// Each string registered here matches, character for character, the command name sent by
        /// one Send method below, for example "create_guild" in SendCreateGuild and onCreateGuild
        /// here; renaming a command on only one side breaks that pairing.
        /// </summary>
        protected override void init()
        {
            registerOnMsg("get_guild_status", onGetGuildStatus);
            registerOnMsg("get_guild_list", onGetGuildList);
            registerOnMsg("create_guild", onCreateGuild);
            registerOnMsg("request_join_guild", onJoinGuildRequest);
            registerOnMsg("cancel_request_join", onCancelJoinGuildRequest);
            registerOnMsg("get_member_list", onGetGuildMemberList);
            registerOnMsg("get_review_list", onGetReviewList);
            registerOnMsg("check_request_join", onCheckJoinRequest);
            registerOnMsg("member_leave_guild", onLeaveGuild);
            registerOnMsg("change_member_position", onChangeMemberLevel);
            registerOnMsg("cadres_kick_member", onKickOutMember);
            registerOnMsg("member_donate", onMemberDonate);
            registerOnMsg("get_guild_history", onGetGuildHistory);
        }

        /// <summary>
        /// Sets all thirteen events to null, which removes every subscriber in one step; a new
        /// event has to be added here too, or its subscribers will outlive the clear.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetGuildStatusResponse = null;
            OnGetGuildListResponse = null;
            OnCreateGuildResponse = null;
            OnJoinGuildReqResponse = null;
            OnCancelJoinGuildReqResponse = null;
            OnGetGuildMemberListResponse = null;
            OnGetReviewListResponse = null;
            OnCheckJoinReqResponse = null;
            OnLeaveGuildResponse = null;
            OnChangeMemberLevelResponse = null;
            OnKickOutMemberResponse = null;
            OnMemberDonateResponse = null;
            OnGetGuildHistoryResponse = null;
        }

        public void SendGetGuildStatus()
        {
            // This command carries no arguments, so a null payload goes to sendCmd instead of an
            // empty JSON object.
            sendCmd("get_guild_status", null);
        }

        /// <summary>
        /// skip and limit go into the payload unchanged and are not checked here, so zero or
        /// negative values reach the server as they are; for example, skip 20 and limit 10 send
        /// {"skip":20,"limit":10}.
        /// </summary>
        public void SendGetGuildList(int skip, int limit)
        {
            JSON payload = new JSON();

            payload["skip"] = skip;
            payload["limit"] = limit;

            sendCmd("get_guild_list", payload);
        }

        public void SendCreateGuild(string guildName)
        {
            JSON payload = new JSON();

            payload["guild_name"] = guildName;

            sendCmd("create_guild", payload);
        }

        public void SendJoinGuildRequest(string guildID)
        {
            JSON payload = new JSON();

            payload["guild_id"] = guildID;

            sendCmd("request_join_guild", payload);
        }

        public void SendCancelJoinGuildRequest(string guildID)
        {
            JSON payload = new JSON();

            payload["guild_id"] = guildID;

            sendCmd("cancel_request_join", payload);
        }

        public void SendGetGuildMemberList(string guildID, int skip, int limit)
        {
            JSON payload = new JSON();

            payload["guild_id"] = guildID;
            payload["skip"] = skip;
            payload["limit"] = limit;

            sendCmd("get_member_list", payload);
        }

        public void SendGetReviewList(string guildID)
        {
            JSON payload = new JSON();

            payload["guild_id"] = guildID;

            sendCmd("get_review_list", payload);
        }

        /// <summary>
        /// The player key in this payload is spelled "playerID", while SendChangeMemberLevel and
        /// SendKickOutMember use "player_id"; each key string has to match what its command
        /// expects, so keep them as written. option is sent as a raw int.
        /// </summary>
        public void SendCheckJoinRequest(string guildID, string playerID, int option)
        {
            JSON payload = new JSON();

            payload["guild_id"] = guildID;
            payload["playerID"] = playerID;
            payload["option"] = option;

            sendCmd("check_request_join", payload);
        }

        public void SendLeaveGuild(string guildID)
        {
            JSON payload = new JSON();
            payload["guild_id"] = guildID;

            sendCmd("member_leave_guild", payload);
        }

        /// <summary>
        /// The level argument goes out under the key "position", matching the
        /// change_member_position command name rather than the method's own wording.
        /// </summary>
        public void SendChangeMemberLevel(string guildID, string playerID, int level)
        {
            JSON payload = new JSON();
            payload["guild_id"] = guildID;
            payload["player_id"] = playerID;
            payload["position"] = level;

            sendCmd("change_member_position", payload);
        }

        /// <summary>
        /// Sends only the guild and the target player; the command name "cadres_kick_member" is the
        /// string that init pairs with onKickOutMember.
        /// </summary>
        public void SendKickOutMember(string guildID, string playerID)
        {
            JSON payload = new JSON();
            payload["guild_id"] = guildID;
            payload["player_id"] = playerID;

            sendCmd("cadres_kick_member", payload);
        }

        /// <summary>
        /// option is forwarded as a plain integer, and nothing here limits its range.
        /// </summary>
        public void SendMemberDonate(string guildID, int option)
        {
            JSON payload = new JSON();
            payload["guild_id"] = guildID;
            payload["option"] = option;

            sendCmd("member_donate", payload);
        }

        /// <summary>
        /// Uses the same skip and limit paging keys as the guild and member lists, scoped to one
        /// guild by guild_id.
        /// </summary>
        public void SendGetGuildHistory(string guildID, int skip, int limit)
        {
            JSON payload = new JSON();
            payload["guild_id"] = guildID;
            payload["skip"] = skip;
            payload["limit"] = limit;

            sendCmd("get_guild_history", payload);
        }
        #endregion Private Method

        #region Private Event

        /// <summary>
        /// Each handler in this region takes the JSON response of the command that init registered
        /// it for.
        /// </summary>
        private void onGetGuildStatus(JSON json)
        {
            
        }

        private void onGetGuildList(JSON json)
        {
            
        }

        private void onCreateGuild(JSON json)
        {
            
        }

        private void onJoinGuildRequest(JSON json)
        {
           
        }

        private void onCancelJoinGuildRequest(JSON json)
        {
            
        }

        private void onGetGuildMemberList(JSON json)
        {
           
        }

        private void onGetReviewList(JSON json)
        {
    
        }

        private void onCheckJoinRequest(JSON json)
        {

        }

        private void onLeaveGuild(JSON json)
        {
            
        }

        private void onChangeMemberLevel(JSON json)
        {
            
        }

        private void onKickOutMember(JSON json)
        {
            
        }

        private void onMemberDonate(JSON json)
        {
            
        }

        private void onGetGuildHistory(JSON json)
        {
        }

        #endregion Private Event
    }
}
