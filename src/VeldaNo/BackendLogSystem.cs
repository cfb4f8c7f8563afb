/*
 * Sends client log records over the BackendLog HTTP channel. These are a login log with device,
 * network and third-party account details, a binding record, a session-length record, a bare
 * SetLog command, and caller-built consume-failure logs. Each built request nests its fields under
 * "log_data", and "log_name" selects the record kind for the SaveLog command. A failed status on
 * any of the three registered responses goes to GameManager.GameCmdError. Only SaveLog results
 * also reach OnSaveLogResponse subscribers.
 */
using static Ark.LandeTo;
using UnityEngine;
using ValriZo;

namespace VeldaNo
{
    public class BackendLogSystem : BaseHttpSystem
    {
        public BackendLogSystem() : base("appCid_BackendLog", false)
        {
        }

        protected override void init()
        {
            registerOnMsg("appCmd_LoginLog", onLoginLog);
            registerOnMsg("appCmd_SetLog", onSetLog);
            registerOnMsg("appCmd_SaveLog", onSaveLog);
        }

        protected override void ClearMyCallback()
        {
            // OnSaveLogResponse is the only event this class exposes, so clearing it drops every
            // subscriber.
            OnSaveLogResponse = null;
        }

        public void SendLoginLog()
        {
            JSON request = new JSON();

            JSON request_data = new JSON();
            request_data["app_version"] = GameManager.Inst.LocalConfig.Version;
            request_data["app_channel"] = (int)GameManager.Inst.LocalConfig.Channel;
            request_data["app_udid"] = DeviceInfo.GetUDID();
            // The same ArkToken is sent as SessionID in the session-length log, which ties the two
            // records together.
            request_data["app_session_id"] = LobbyClient.Inst.ArkToken;
            request_data["app_sys_type"] = DeviceInfo.GetSystemType();
            request_data["app_device_type"] = DeviceInfo.GetDeviceType();
            request_data["app_dev"] = SystemInfo.deviceModel;
            request_data["app_sys_ver"] = SystemInfo.operatingSystem;
            request_data["app_resolution"] = DeviceInfo.GetRosolution();
            request_data["app_mac"] = DeviceInfo.GetMacAddress();
            request_data["app_network"] = DeviceInfo.GetNetworkType();
            request_data["app_lang"] = Application.systemLanguage.ToString();
            
            bool hasData = false;
            // WeChat fields are filled only when the login type is WeChat and LobbyClient holds
            // its data. Otherwise every third-party field, the nickname included, is sent as 0, so
            // the record always carries the same keys.
            if (GameManager.Inst.LoginType == Ark.LandeTo.LoginType.WeChat)
            {
                WeChatLoginParam weChatData = LobbyClient.Inst.WechatData;
                if (weChatData != null)
                {
                    request_data["third_party_type"] = 5;
                    request_data["third_party_id"] = weChatData.UserId;
                    request_data["third_party_nickname"] = weChatData.UserName;
                    request_data["gender"] = weChatData.Gender;
                    hasData = true;
                }
            }

            if (!hasData)
            {
                request_data["third_party_type"] = 0;
                request_data["third_party_id"] = 0;
                request_data["third_party_nickname"] = 0;
                request_data["gender"] = 0;
            }

            request_data["birthdate"] = 0;
            request_data["email"] = 0;

            request_data["app_server_url"] = GameManager.Inst.ServerUrl;
            // The ping is scaled by 1000 and truncated, so 0.0456 becomes 45.
            request_data["app_route_ping"] = (int)(GameManager.Inst.ServerPing * 1000f);
            request_data["app_route_type"] = GameManager.Inst.GetServerType();

            request["log_data"] = request_data;

            sendCmd("appCmd_LoginLog", request);
        }

        //發送綁定數據
        public void SendBind()
        {
            JSON request = new JSON();
            request["log_name"] = "UserInfo";

            JSON request_data = new JSON();
            request_data["binding_date"] = 1;

            request["log_data"] = request_data;

            // Goes through the SaveLog command, and log_name "UserInfo" marks it as a binding
            // record.
            sendCmd("appCmd_SaveLog", request);
        }

        public void SendSetLog()
        {
            // Sends no payload. onSetLog only reports a failed status.
            sendCmd("appCmd_SetLog", null);
        }

        public void SendGameConsumeFailedLog(JSON log)
        {
            // The log is passed straight to sendCmd, so the caller must supply log_name and
            // log_data itself.
            sendCmd("appCmd_SaveLog", log);
        }

        public void SendSaveLog()
        {
            var request = new JSON();
            request["log_name"] = "SessionLength";

            var request_data = new JSON();
            var sessionLengthLog = GameManager.Inst.SessionLengthLog;

            request_data["ServerSet"] = 2;

            // PlayDate packs year, month and day from the Utc8 timestamp into eight digits with
            // zero padding, then parses them as an int.
            var utc8Now = DateTimeTools.GetDateTimeByTimestamp(DateTimeTools.GetUtc8CurrentTimestamp());
            string datestring = string.Format("{0:0000}{1:00}{2:00}", utc8Now.Year, utc8Now.Month, utc8Now.Day);
            request_data["PlayDate"] = int.Parse(datestring);

            request_data["SessionID"] = LobbyClient.Inst.ArkToken;
            request_data["UserID"] = LobbyClient.Inst.ArkId;
            request_data["StartTime"] = sessionLengthLog.GetStartTime();

            // An end time earlier than the start is written back to the shared SessionLengthLog
            // through SetEndTime, not just to this request. This keeps the computed TimeLength
            // from going negative.
            if (sessionLengthLog.GetEndTime() < sessionLengthLog.GetStartTime())
            {
                sessionLengthLog.SetEndTime(sessionLengthLog.GetStartTime());
            }
                

            request_data["EndTime"] = sessionLengthLog.GetEndTime();

            System.TimeSpan duration = new System.TimeSpan();
            // An end time of zero or less reports TimeLength as the int 0. Otherwise both
            // timestamps go through GetDateTimeByTimestamp and their difference is sent as a
            // double number of seconds.
            if (sessionLengthLog.GetEndTime() <= 0)
                request_data["TimeLength"] = 0;
            else
            {
                duration = DateTimeTools.GetDateTimeByTimestamp(sessionLengthLog.GetEndTime()) - DateTimeTools.GetDateTimeByTimestamp(sessionLengthLog.GetStartTime());
                request_data["TimeLength"] = duration.TotalSeconds;
            }


            request_data["Intervals"] = sessionLengthLog.GettimeIntervals();
            request_data["SysType"] = DeviceInfo.GetSystemType();
            request_data["Channel"] = (int)GameManager.Inst.LocalConfig.Channel;
            request_data["PublishVer"] = GameManager.Inst.LocalConfig.Version;
            request_data["LV"] = 0;
            request_data["EndLV"] = 0;
            request_data["UDID"] = DeviceInfo.GetUDID();

            request["log_data"] = request_data;

            sendCmd("appCmd_SaveLog", request);
        }

        /// <summary>
        /// 送出Login紀錄記
        /// </summary>
        /// <param name="json">Json.</param>
        private void onLoginLog(JSON json)
        {
            // Success needs no action. A failed status is passed whole to GameCmdError.
            bool isSuccess = json.ToBoolean("status");
            if (!isSuccess)
            {
                GameManager.Inst.GameCmdError(json, true);
            }
        }

        /// <summary>
        /// 送出SetLog紀錄記
        /// </summary>
        /// <param name="json">Json.</param>
        private void onSetLog(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (!isSuccess)
            {
                GameManager.Inst.GameCmdError(json, true);
            }
        }

        public event System.Action<bool> OnSaveLogResponse;

        private void onSaveLog(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            Debug.Log("onSaveLog callback : " + isSuccess);

            // Subscribers get the result before GameCmdError handles a failure.
            if (OnSaveLogResponse != null)
                OnSaveLogResponse(isSuccess);

            if (!isSuccess)
            {
                GameManager.Inst.GameCmdError(json, true);
            }
        }
    }
}
