/*
 * Handles the login-related server commands, such as QR code login, server checks, login methods,
 * an echo test and a debug user lookup. Commands prefixed appCmd and debugCmd go through sendCmd,
 * and those prefixed appDirCmd go through sendDrtCmd. init registers every command name with a
 * handler that reads "status" and, on success, the "data" object, and then raises the matching
 * event. ClearMyCallback removes all subscribers.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaNo
{
    public class LoginSystem : BaseHttpSystem
    {
        /// <summary>
        /// Carries the Wi-Fi name and password from a successful game-login reply; on failure,
        /// subscribers receive null instead.
        /// </summary>
        public class WifiInfo
        {
            public string SSID;
            public string Password;
        }

        #region Public Propety

        #endregion Public Propety

        #region App Process Event

        #endregion App Process Event

        #region User Input Event

        #endregion User Input Event

        #region Override Event

        #endregion Override Event

        #region Callback Event

        public event Action<string, int> OnGetQRCodeResponse; // qrcode, expired_seconds
        public event Action<bool, string, string, WifiInfo, string> OnGameLoginResponse; // device_ark_id, player_ark_id, wifi_ssid, wifi_password
        /// <summary>
        /// The arguments are the status, the game server URL, a list of notice URLs, and a
        /// dictionary of server names to status strings.
        /// </summary>
        public event Action<bool, string, List<string>, Dictionary<string, string>> OnCheckServer;
        public event Action<bool, LoginMethod[]> OnGetLoginMethod;


        /// <summary>
        /// The string arguments arrive in the order from_type, invite_code, from_id, which differs
        /// from the order of the variables in onDebugGetArkUserInfo.
        /// </summary>
        public event Action<bool, string, string, string> DebugOnGetArkUsrInfoRes;

        #endregion Callback Event

        #region Public Api

        public LoginSystem() : base("appCid_Login", true)
        {
        }

        #endregion Public Api

        #region Private Method

        /// <summary>
        /// The three appDirCmd names are answered on the path used by sendDrtCmd, but they are
        /// registered here in the same way as the sendCmd commands.
        /// </summary>
        protected override void init()
        {
            registerOnMsg("appCmd_GetQRcode", onGetQRCode);
            registerOnMsg("appCmd_GameLoginRequest", onGetLoginRequest);

            registerOnMsg("appDirCmd_CheckServerInfo", onCheckServer);
            registerOnMsg("appDirCmd_LoginMethod", onGetLoginMethod);
            registerOnMsg("appDirCmd_EchoTest", onEchoTest);

            registerOnMsg("debugCmd_GetArkUserInfo", onDebugGetArkUserInfo);
        }

        protected override void ClearMyCallback()
        {
            OnGetQRCodeResponse = null;
            OnGameLoginResponse = null;

            OnCheckServer = null;
            OnGetLoginMethod = null;

            DebugOnGetArkUsrInfoRes = null;
        }

        public void SendGetQRCode()
        {
            sendCmd("appCmd_GetQRcode", null);
        }

        public void SendGetLoginRequest(string qrCode)
        {
            JSON payload = new JSON();
            payload["qrcode"] = qrCode;

            sendCmd("appCmd_GameLoginRequest", payload);
        }

        /// <summary>
        /// The version string goes under the key "check", the channel enum as its integer value,
        /// and the current language as its ToString name.
        /// </summary>
        public void SendDrtCheckServer(string version)
        {
            JSON payload = new JSON();
            payload["check"] = version;
            payload["channel"] = (int)GameManager.Inst.LocalConfig.Channel;
            payload["lang"] = GameManager.Inst.CurLanguage.ToString();

            sendDrtCmd("appDirCmd_CheckServerInfo", payload);
        }

        public void SendDrtGetLoginMethod()
        {
            JSON payload = new JSON();
            payload["channel"] = (int)GameManager.Inst.LocalConfig.Channel;

            sendDrtCmd("appDirCmd_LoginMethod", payload);
        }

        /// <summary>
        /// The echo reply is only parsed for its status, and no event is raised for it.
        /// </summary>
        public void SendEchoTest()
        {
            sendDrtCmd("appDirCmd_EchoTest", null);
        }

        public void SendDebugGetArkUserInfo(string playerID)
        {
            JSON payload = new JSON();
            payload["app_player_id"] = playerID;

            sendCmd("debugCmd_GetArkUserInfo", payload);
        }

        #endregion Private Method

        #region Private Event

        private void onGetQRCode(JSON json)
        {
            // The data object is read only on success; on failure subscribers receive null and 0.
            bool status = json.ToBoolean("status");

            string qrCode = null;
            int expiredTime = 0;

            if (status)
            {
                JSON subJson = json.ToJSON("data");

                qrCode = subJson.ToString("qrcode");
                expiredTime = subJson.ToInt("expired_seconds");
            }
            else
            {
                GameManager.Inst.GameCmdError(json, false);
            }

            if (OnGetQRCodeResponse != null) OnGetQRCodeResponse(qrCode, expiredTime);
        }

        /// <summary>
        /// playerID is read from "device_ark_id" and eqpID from "player_ark_id", and they go to
        /// subscribers in that order; keep this mapping when editing.
        /// </summary>
        private void onGetLoginRequest(JSON json)
        {
            bool status = json.ToBoolean("status");

            string playerID = null;
            string eqpID = null;
            WifiInfo wifiInfo = null;

            string errcode = null;

            if (status)
            {
                JSON subJson = json.ToJSON("data");
                playerID = subJson.ToString("device_ark_id");//遊戲認定的playerID
                eqpID = subJson.ToString("player_ark_id");
                wifiInfo = new WifiInfo();
                wifiInfo.SSID = subJson.ToString("wifi_ssid");
                wifiInfo.Password = subJson.ToString("wifi_password");
            }
            else
            {
                // The error code is read only on failure, from the nested "error" object, so
                // subscribers get null on success.
                errcode = json.ToJSON("error").ToString("code");
                GameManager.Inst.GameCmdError(json, false);
            }

            if (OnGameLoginResponse != null) OnGameLoginResponse(status, playerID, eqpID, wifiInfo,errcode);
        }

        private void onCheckServer(JSON json)
        {
            bool status = json.ToBoolean("status");
            string gameSrvUrl = string.Empty;
            List<string> notices = new List<string>();
            Dictionary<string, string> serverStatus = new Dictionary<string, string>();

            if (status)
            {
                JSON dataJson = json.ToJSON("data");

                gameSrvUrl = dataJson.ToString("game_server");

                // A notice is added only when the key exists and its value is non-empty, so the
                // list ends up with either zero entries or one.
                if (dataJson.fields.ContainsKey("notice_url") &&
                    !string.IsNullOrEmpty(dataJson.ToString("notice_url")))
                {
                    notices.Add(dataJson.ToString("notice_url"));
                }

                JSON rstSarverListJson = dataJson.ToJSON("server_list");
                // The server list is deserialized only when it is present and not the literal
                // "{}". Otherwise the empty dictionary made earlier is passed on, so subscribers
                // never receive null.
                if (null != rstSarverListJson && rstSarverListJson.serialized != "{}")
                {
                    serverStatus = SD5.Serializer.Deserialize<Dictionary<string, string>>(rstSarverListJson.serialized);
                }
            }

            if (OnCheckServer != null) OnCheckServer(status, gameSrvUrl, notices, serverStatus);
            // As with the other check commands, the event fires before the error handling, and
            // here GameCmdError gets true, where the QR and login handlers pass false.
            if (!status) GameManager.Inst.GameCmdError(json, true);
        }

        private void onGetLoginMethod(JSON json)
        {
            bool status = json.ToBoolean("status");

            LoginMethod[] loginMethods = null;
            if (status)
            {
                // Each integer is cast to LoginMethod without any range check; data [1,3] yields
                // two entries. On failure the array stays null rather than empty.
                int[] rstEnums = json.ToArray<int>("data");
                loginMethods = new LoginMethod[rstEnums.Length];
                for (int i = 0; i < rstEnums.Length; i++)
                {
                    loginMethods[i] = (LoginMethod)rstEnums[i];
                }
            }

            if (OnGetLoginMethod != null) OnGetLoginMethod(status, loginMethods);
            if (!status) GameManager.Inst.GameCmdError(json, true);
        }

        private void onEchoTest(JSON json)
        {
            // Only the status is read; nothing is raised or stored from it.
            bool status = json.ToBoolean("status");
        }


        private void onDebugGetArkUserInfo(JSON json)
        {
            bool status = json.ToBoolean("status");

            // The fields start as empty strings rather than null, so a failed lookup hands
            // subscribers three empty strings.
            string fromType = string.Empty;
            string playerID = string.Empty;
            string inviteCode = string.Empty;

            if (status)
            {
                JSON dataJson = json.ToJSON("data");

                fromType = dataJson.ToString("from_type");
                inviteCode = dataJson.ToString("invite_code");
                playerID = dataJson.ToString("from_id");
            }
            // playerID comes from "from_id" and is passed last, after inviteCode, in line with the
            // event's declared order.
            if (DebugOnGetArkUsrInfoRes != null) DebugOnGetArkUsrInfoRes(status, fromType, inviteCode, playerID);
        }

        #endregion Private Event
    }
}
