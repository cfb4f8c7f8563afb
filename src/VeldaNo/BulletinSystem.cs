/*
 * Fetches the bulletin list and three kinds of web addresses from the server. Each Send method
 * posts one command, and init pairs each command name with a reply handler. Each handler reads the
 * status flag, parses data, raises its event and then passes failures to GameManager.GameCmdError.
 * Only the list command has its own error route: onError_GetBannerData forwards transport errors
 * to OnError_GetBulletinList listeners, and when there are none it leaves them to the base class's
 * default popup.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using Ark;

namespace VeldaNo
{
    public class BulletinSystem : BaseHttpSystem
    {
        public event System.Action<bool, Dictionary<NewsType, List<NewsInfo>>> OnGetBulletinListResponse;

        public event System.Action<LandeTo.ResultStatus> OnError_GetBulletinList;

        public event System.Action<bool, string> OnGetBulletinUrlResponse;

        public event System.Action<bool, string> OnGetOfficialPageUrlResponse;

        public event System.Action<bool, string, string> OnGetUrlResponse;

        /// <summary>
        /// With true, any error not consumed by a per-command handler raises the base class's
        /// restart popup.
        /// </summary>
        public BulletinSystem() : base("appCid_Bulletin", true)
        {

        }

        protected override void init()
        {
            // 註冊Http Callback.
            registerOnMsg("appCmd_GetBulletinList", onGetBulletinList);

            // 註冊Http回發生錯誤的事件.
            RegisterOnErrorByCmdName("appCmd_GetBulletinList", onError_GetBannerData);
            // These three commands add no error handler, so their transport errors go straight to
            // the base class's default popup.
            registerOnMsg("appCmd_GetBulletinUrl", onGetBulletinUrl);
            registerOnMsg("appCmd_GetOfficialPageUrl", onGetOfficialPageUrl);
            registerOnMsg("appCmd_GetUrl", onGetUrl);
        }

        /// <summary>
        /// Drops every listener, and ClearAllCallback then empties the error table as well, so
        /// later list errors no longer reach OnError_GetBulletinList.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetBulletinListResponse = null;

            OnError_GetBulletinList = null;

            OnGetBulletinUrlResponse = null;

            OnGetOfficialPageUrlResponse = null;

            OnGetUrlResponse = null;
        }

        /// <summary>
        /// 取得公告列表
        /// </summary>
        public void SendGetBulletinList(Language lang, Platform platform)
        {
            JSON json = new JSON();
            json["lang"] = lang.ToString();
            json["platform"] = platform.ToString();
            sendCmd("appCmd_GetBulletinList", json);
        }

        /// <summary>
        /// 取得公告網頁Url
        /// </summary>
        public void SendGetBulletinUrl(string id, Language lang)
        {
            JSON json = new JSON();
            json["act_id"] = id;
            json["lang"] = lang.ToString();
            sendCmd("appCmd_GetBulletinUrl", json);
        }

        /// <summary>
        /// 取得官方網頁網址
        /// </summary>
        public void SendGetOfficialPageUrl()
        {
            // Carries no payload; its reply holds the address as a string under data.
            sendCmd("appCmd_GetOfficialPageUrl");
        }

        public void SendGetUrl()
        {
            // Carries no payload; its reply returns the official page and rank page addresses
            // together in one data object.
            sendCmd("appCmd_GetUrl");
        }

        private void onGetBulletinList(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            // Stays empty when the status is false, and that empty map is what listeners then
            // receive.
            Dictionary<NewsType, List<NewsInfo>> newListNewsInfo = new Dictionary<NewsType, List<NewsInfo>>();

            if (isSuccess)
            {
                JSON jsonData = json.ToJSON("data");
                // Each key of data is a category number written as text, and its value is an array
                // of news entries. For example, key "2" with three entries becomes (NewsType)2
                // mapped to a three-item list. A key that is not an integer makes int.Parse throw.
                foreach (string category in jsonData.fields.Keys)
                {
                    List<NewsInfo> newListInNewsInfo = new List<NewsInfo>();
                    JSON[] tmp = jsonData.ToArray<JSON>(category);
                    for (int j = 0; j < tmp.Length; j++)
                    {
                        NewsInfo info = new NewsInfo(tmp[j]);
                        newListInNewsInfo.Add(info);
                    }
                    newListNewsInfo.Add((NewsType)int.Parse(category), newListInNewsInfo);
                }
            }

            if (OnGetBulletinListResponse != null)
            {
                OnGetBulletinListResponse(isSuccess, newListNewsInfo);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private bool onError_GetBannerData(LandeTo.ResultStatus status)
        {
            // Returning false lets BaseHttpSystem show its default restart popup; true means a
            // listener took the error and the popup is skipped.
            if (OnError_GetBulletinList == null)
            {
                return false;
            }
            else
            {
                OnError_GetBulletinList(status);
                return true;
            }
        }

        private void onGetBulletinUrl(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            // The address is read whatever the status and is handed to listeners as it is.
            string Url = json.ToString("data");

            if (OnGetBulletinUrlResponse != null)
            {
                OnGetBulletinUrlResponse(isSuccess, Url);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onGetOfficialPageUrl(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            // Same pattern as the bulletin address: the string under data goes to listeners, and a
            // failure then goes to GameCmdError.
            string Url = json.ToString("data");

            if (OnGetOfficialPageUrlResponse != null)
            {
                OnGetOfficialPageUrlResponse(isSuccess, Url);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private void onGetUrl(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            // The data object is read before the status is checked, and both addresses reach
            // listeners in a single event.
            JSON jsonData = json.ToJSON("data");
            string officalPage = jsonData.ToString("official_page");
            string rankPage = jsonData.ToString("rank_page");

            if (OnGetUrlResponse != null)
            {
                OnGetUrlResponse(isSuccess, officalPage, rankPage);
            }

            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
    }
}
