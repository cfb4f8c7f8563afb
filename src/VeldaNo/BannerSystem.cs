/*
 * Requests banner data for one banner type and language and turns the reply into BannerInfo
 * objects. SendGetBannerData sends the command. The handler paired with it in init parses the
 * reply, stores the list in DataMgr on success, then raises OnGetBannerDataResponse. Transport
 * errors for the same command go to onError_GetBannerData, which either hands them to
 * OnError_GetBannerData listeners or leaves them to the base class's default popup.
 */
using UnityEngine;
using System.Collections.Generic;
using ValriZo;
using Ark;

namespace VeldaNo
{
    public class BannerSystem : BaseHttpSystem
    {
        public event System.Action<bool, List<BannerInfo>> OnGetBannerDataResponse;

        public event System.Action<LandeTo.ResultStatus> OnError_GetBannerData;

        /// <summary>
        /// The true argument keeps BaseHttpSystem's default restart popup for any error that no
        /// per-command handler consumes.
        /// </summary>
        public BannerSystem() : base("appCid_Banner", true)
        {

        }

        protected override void init()
        {
            // 註冊Http Callback.
            registerOnMsg("appCmd_GetBannerData", onGetBannerData);

            // 註冊Http回發生錯誤的事件.
            RegisterOnErrorByCmdName("appCmd_GetBannerData", onError_GetBannerData);
        }

        /// <summary>
        /// ClearAllCallback calls this and then empties the per-command error table, so later
        /// errors for this command fall back to the default popup.
        /// </summary>
        protected override void ClearMyCallback()
        {
            OnGetBannerDataResponse = null;

            OnError_GetBannerData = null;
        }

        /// <summary>
        /// 取得Banner資料
        /// </summary>
        public void SendGetBannerData(BannerType bannerType, Language language)
        {
            JSON json = new JSON();
            // The banner type goes out as its integer value.
            json["type"] = (int)bannerType;
            json["lang"] = language.ToString();
            sendCmd("appCmd_GetBannerData", json);
        }

        private void onGetBannerData(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");

            JSON[] listBannerInfo = null;

            // On failure listeners receive this list empty, and StoreActivityData in DataMgr keeps
            // its old value.
            List<BannerInfo> newBannerInfo = new List<BannerInfo>();

            if (isSuccess)
            {
                listBannerInfo = json.ToArray<JSON>("data");

                //add new bannerInfo to list
                for (int i = 0; i < listBannerInfo.Length; i++)
                {
                    BannerInfo newInfo = new BannerInfo(listBannerInfo[i]);
                    newBannerInfo.Add(newInfo);
                }

                //update news to data
                ISingleton<DataMgr>.Inst.StoreActivityData = newBannerInfo;
            }

            if (OnGetBannerDataResponse != null)
            {
                OnGetBannerDataResponse(isSuccess, newBannerInfo);
            }

            // Listeners hear the result before GameCmdError handles a failure.
            if (!isSuccess)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }

        private bool onError_GetBannerData(LandeTo.ResultStatus status)
        {
            // Returning false lets BaseHttpSystem.OnErrorAction show its default popup; returning
            // true, which happens only when someone listens, skips it.
            if (OnError_GetBannerData == null)
            {
                return false;
            }
            else
            {
                OnError_GetBannerData(status);
                return true;
            }
        }
    }
}
