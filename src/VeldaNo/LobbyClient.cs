/*
 * Holds the single login client that connects to and signs in with a server at a configured URL
 * through an SD5 wrapper object. Init has to run first, since it sets the URL and creates that
 * wrapper once. OnlyConnect, Login and OldPlayerLogin each check network reachability and then
 * hand one of the private callbacks to the wrapper. Both connect and login results go out on the
 * same OnLogin event. loginCallBack stores the ark id and token and sets IsLogin. GetRequestID
 * builds per-command request ids from a running counter.
 */
using Ark;
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class LobbyClient : ISingleton<LobbyClient>
    {
        #region Public Property

        public string ServerUrl { get; private set; }

        public string ArkToken { get; private set; }

        public string ArkId { get; private set; }

        public LandeTo.WeChatLoginParam WechatData => LandeTo.GetWeChatParam();

        public LandeTo_SD5 LandeTo { get; private set; }

        public LandeTo.LoginType LoginType { get; private set; }

        /// <summary>
        /// Returns false until Init has created the wrapper, so it can be read safely before login.
        /// </summary>
        public bool IsNewPlayer => LandeTo != null ? LandeTo.IsNewPlayer : false;

        public bool IsLogin { get; private set; } = false;

        #endregion Public Property

        #region Callback Event

        public event Action<bool, LandeTo.ResultStatus> OnLogin;

        public event Action<bool> OnBindResponse;

        public event Action<bool> OnGetWechatDataResponse;

        #endregion Callback Event

        #region Public Api

        /// <summary>
        /// The URL is replaced on every call, but the wrapper is created only on the first call and
        /// keeps its Platform value of "app". The connect, login and bind methods depend on it, so
        /// Init must come first.
        /// </summary>
        public void Init(string serverURL)
        {
            ServerUrl = serverURL;

            if (LandeTo != null) return;
            LandeTo = new LandeTo_SD5();
            LandeTo.Platform = "app";
        }

        /// <summary>
        /// Success here reports OnLogin(true, ...) but does not set IsLogin, so a subscriber cannot
        /// tell a bare connection from a login by the event alone.
        /// </summary>
        public void OnlyConnect(float timeout)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (OnLogin != null) OnLogin(false, Ark.LandeTo.ResultStatus.NetworkError);
                return;
            }

            LandeTo.getKey(connectCallBack, ServerUrl, null, timeout);
        }

        /// <summary>
        /// When there is no network, this returns NetworkError through OnLogin right away and
        /// leaves LoginType unchanged. Otherwise it stores the login type before the request and
        /// asks for WeChat ids of type "unionid" through the extra parameter dictionary.
        /// </summary>
        public void Login(LandeTo.LoginType loginType, float timeout)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (OnLogin != null) OnLogin(false, Ark.LandeTo.ResultStatus.NetworkError);
                return;
            }
            LoginType = loginType;

            Debug.Log("登入URL: " + ServerUrl);
            Dictionary<LandeTo.LoginParam, object> dicLoginParam = new Dictionary<LandeTo.LoginParam, object>();
            dicLoginParam.Add(Ark.LandeTo.LoginParam.wechatIdType, "unionid");
            LandeTo.Login(loginCallBack, ServerUrl, LoginType, timeout, null, string.Empty,string.Empty, string.Empty, null, dicLoginParam);
        }
        //重新登入新增API
        public void OldPlayerLogin(float timeout)
        {
            // Uses the same offline check and loginCallBack as Login, but takes no login type, so
            // LoginType keeps its earlier value.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (OnLogin != null) OnLogin(false, Ark.LandeTo.ResultStatus.NetworkError);
                return;
            }
            LandeTo.OldPlayerLogin(loginCallBack, ServerUrl, timeout, null);
        }

        /// <summary>
        /// Only clears the local flag; no request is sent, and ArkId and ArkToken keep their
        /// values.
        /// </summary>
        public void Logout()
        {
            IsLogin = false;
        }

        /// <summary>
        /// Clearing IsLogin first means that, until loginCallBack runs, the client reports itself
        /// as logged out.
        /// </summary>
        public void ReLogin(LandeTo.LoginType loginType, float timeout)
        {
            if (IsLogin)
                Logout();

            Login(loginType, timeout);
        }

        /// <summary>
        /// Unlike the login methods, this has no reachability check, so an offline failure arrives
        /// only through bindCallBack.
        /// </summary>
        public void Bind(LandeTo.BindType type)
        {
            LandeTo.Bind(bindCallBack, type);
        }

        #endregion Public Api

        #region Private Method

        /// <summary>
        /// Only the connection status is used here; arkData is ignored, so ArkId, ArkToken and
        /// IsLogin do not change.
        /// </summary>
        private void connectCallBack(string arkType,
                                     LandeTo.ResultStatus status,
                                     JSON arkData,
                                     string sn,
                                     ArkConnModule connModule,
                                     JSON extraLocalData)
        {
            if (status == Ark.LandeTo.ResultStatus.Success)
            {
                Debug.Log("連線成功(URL): " + connModule.getURL());

                if (OnLogin != null) OnLogin(true, status);
            }
            else
            {
                Debug.Log("連線失敗 : " + status);
                
                if (OnLogin != null) OnLogin(false, status);
            }
        }

        private void loginCallBack(string arkType, 
                                   LandeTo.ResultStatus status,
                                   JSON arkData, 
                                   string sn, 
                                   ArkConnModule connModule, 
                                   JSON extraLocalData)
        {
            // The id and token are reset to empty whenever arkData is null, so a failed attempt
            // never keeps the values from an earlier login.
            if (arkData != null)
            {
                ArkId = arkData.ToString("ark_id");
                ArkToken = arkData.ToString("ark_token");
            }
            else
            {
                ArkId = string.Empty;
                ArkToken = string.Empty;
            }

            Debug.LogFormat("status[{0}],arkid[{1}]", status, ArkId);

            // A success status alone is not enough: if the server answers Success with an empty
            // ark_token, IsLogin becomes false and OnLogin reports false along with the Success
            // status.
            if (status == Ark.LandeTo.ResultStatus.Success &&
                !string.IsNullOrEmpty(ArkId) &&
                !string.IsNullOrEmpty(ArkToken))
            {
                Debug.Log("登入成功(URL): " + connModule.getURL());

                IsLogin = true;
            }
            else
            {
                Debug.Log("登入失敗 : " + status);
                IsLogin = false;
            }

            if (OnLogin != null) OnLogin(IsLogin, status);
        }

        private void bindCallBack(string arkType,
                                  LandeTo.ResultStatus status,
                                  JSON arkData,
                                  string sn,
                                  ArkConnModule connModule, 
                                  JSON extraLocalData)
        {
            if (status == Ark.LandeTo.ResultStatus.Success)
            {
                Debug.Log("綁定成功: " + connModule.getURL());
                if (OnBindResponse != null) OnBindResponse(true);
            }
            else
            {
                // The failure branch also reads connModule for its log line, the same way the
                // success branch does.
                Debug.Log("綁定失敗: " + connModule.getURL());
                if (OnBindResponse != null) OnBindResponse(false);
            }
        }

        private long cmdFlowCount = 0;
        /// <summary>
        /// The counter is appended straight after the command name with no separator, and the
        /// timestamp is cut to int; for example, player "p1", command "buy", third call and
        /// timestamp 1000 give "p1+buy3+1000". The counter belongs to this instance and is never
        /// reset.
        /// </summary>
        public string GetRequestID(string cmd)
        {
            cmdFlowCount++;

            return GameManager.Inst.AppPlayerID + "+" + cmd + cmdFlowCount + "+" + (int)DateTimeTools.GetUtc8CurrentTimestamp();
        }

        #endregion Private Method

        #region Private Property

        private int loginFailTimes = 0;

        private const int retryLoginTimes = 5;

        #endregion Private Property
    }
}
