/*
 * Lists the gashapon machines and buys a draw from one of them. The two command names are kept as
 * constants, so sending and reply registration use the same string. On a failed reply, each
 * handler first calls GameManager.GameCmdError and returns without raising its event when that
 * call returns true. Otherwise the event carries the parsed data, or null when the request failed.
 */
using ValriZo;
using SD5;
using UnityEngine;

namespace VeldaNo
{
    public class GachaSystem : BaseHttpSystem
    {
        public event System.Action<bool, GachaInfo[]> OnGetGashaonMachinesResponse;

        public event System.Action<bool, GachaResult[], string> OnBuyGashaponResponse;

        private const string _cmdName_GetGashaonMachines = "appCmd_GetGashaonMachines";
        private const string _cmdName_BuyGashapon = "appCmd_BuyGashapon";

        public GachaSystem() : base("appCid_Gashapon", true)
        {

        }

        /// <summary>
        /// 繼承自 BaseHttpSystem , 可以註冊所要使用的
        /// Cmd名稱 與 回應的function.
        /// </summary>
        protected override void init()
        {
            // init pairs each constant with its reply handler and adds no per-command error
            // handler, so transport errors take the base class's default popup.
            registerOnMsg(_cmdName_GetGashaonMachines, OnGetGashaonMachines);
            registerOnMsg(_cmdName_BuyGashapon, OnBuyGashapon);
        }

        protected override void ClearMyCallback()
        {
            OnGetGashaonMachinesResponse = null;
            OnBuyGashaponResponse = null;
        }

        public void SendGetGashaonMachines()
        {
            sendCmd(_cmdName_GetGashaonMachines);
        }

        
        public void SendBuyGashapon(string gachaID , int gachIdx)
        {
            JSON jsonSend = new JSON();
            jsonSend["machine_id"] = gachaID;
            // The index is sent under the price_id key, next to the machine id.
            jsonSend["price_id"] = gachIdx;
            sendCmd(_cmdName_BuyGashapon, jsonSend);
        }

        /// <summary>
        /// 回應的Function.
        /// </summary>
        /// <param name="json"> Response的資料. </param>
        void OnGetGashaonMachines(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            GachaInfo[] infos = null;

            if (isSuccess)
            {
                var data = json.ToJSON("data");
                var machinesJson = data.ToArray<JSON>("machine_list");
                // One entry per element of machine_list, each filled in order by Setup.
                infos = new GachaInfo[machinesJson.Length];
                for(int i = 0; i < infos.Length; ++ i)
                {
                    infos[i].Setup(machinesJson[i]);
                }
            }
            else if (ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false))
            {
                // Is cmd processed in GameManager return directly.
                return;
            }

            if (OnGetGashaonMachinesResponse != null)
            {
                OnGetGashaonMachinesResponse(isSuccess, infos);
            }
        }

        void OnBuyGashapon(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            string errorKey = null;
            GachaResult[] results = null;

            if (isSuccess)
            {
                var data = json.ToJSON("data");
                var resultsJson = data.ToArray<JSON>("reward_list");
                results = new GachaResult[resultsJson.Length];
                for(int i = 0; i < results.Length; ++ i)
                {
                    results[i].Setup(resultsJson[i]);
                }
                // Coins are updated from data.player_profile before listeners run, so the profile
                // is already current when OnBuyGashaponResponse fires.
                ISingleton<DataMgr>.Inst.PlayerProfile.UpdateCoin(data.ToJSON("player_profile"));
            }
            else if (ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, false))
            {
                // Is cmd processed in GameManager return directly.
                return;
            }
            else
            {
                // Only failures that GameCmdError does not handle reach this point. error.code
                // becomes errorKey, so listeners get (false, null, code), while a success passes a
                // null errorKey.
                var error = json.ToJSON("error");
                errorKey = error.ToString("code");
            }

            if (OnBuyGashaponResponse != null)
            {
                OnBuyGashaponResponse(isSuccess, results, errorKey);
            }
        }
    }
}
