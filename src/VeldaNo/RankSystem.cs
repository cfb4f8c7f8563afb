/*
 * Fetches ranking page URLs. SendGetRankPageUrl sends a command with no payload, and
 * onGetRankPageUrl turns the reply's data object into a RankType-to-URL dictionary for
 * OnGetRankPageUrlListResponse, then passes a failed reply to GameCmdError.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using SD5;
using ValriZo;

namespace VeldaNo
{
    public class RankSystem : BaseHttpSystem
    {
        public event Action<bool, Dictionary<RankType, string>> OnGetRankPageUrlListResponse;

        public RankSystem() : base("appCid_Rank")
        {
        }

        protected override void init()
        {
            registerOnMsg("appCmd_GetRankPageUrl", onGetRankPageUrl);
        }

        protected override void ClearMyCallback() 
        {
            OnGetRankPageUrlListResponse = null;
        }

        public void SendGetRankPageUrl()
        {
            sendCmd("appCmd_GetRankPageUrl");
        }

        void onGetRankPageUrl(JSON json)
        {
            bool tempStatus = json.ToBoolean("status");

            Dictionary<RankType, string> urlList = new Dictionary<RankType, string>();
            if (tempStatus)
            {
                JSON js_data = json.ToJSON("data");
                // Keys are integer strings cast to RankType, so "2" maps to (RankType)2. A
                // non-numeric key makes int.Parse throw, and the dictionary stays empty when
                // status is false.
                foreach (string key in js_data.fields.Keys)
                {
                    urlList.Add((RankType)int.Parse(key), js_data.ToString(key));
                }
            }

            if (OnGetRankPageUrlListResponse != null)
            {
                OnGetRankPageUrlListResponse(tempStatus, urlList);
            }

            if (!tempStatus)
            {
                GameManager.Inst.GameCmdError(json);
            }
        }
    }
}
