/*
 * Fetches the player's ghost car play info: score, ranking and world cup counts. On success the
 * reply handler sets these on the GhostCarData value it reads from DataMgr. It then raises
 * onGetPlayInfoResponse with only the status flag, and on failure passes the reply to
 * GameCmdError.
 */
using ValriZo;
using UnityEngine;

namespace VeldaNo
{
    public class GhostCarSystem : BaseHttpSystem
    {
        public event System.Action<bool> onGetPlayInfoResponse;

        public GhostCarSystem() : base("appCid_GhostCar", true)
        {

        }

        protected override void init()
        {
            // Only a reply handler is registered, so transport errors go to the base class's
            // default popup.
            registerOnMsg( "appCmd_GetPlayInfo", onGetPlayInfo );
        }

        protected override void ClearMyCallback()
        {
            onGetPlayInfoResponse = null;
        }

        public void SendGetPlayInfo()
        {
            sendCmd("appCmd_GetPlayInfo");
        }

        private void onGetPlayInfo(JSON json)
        {
            bool isSuccess = json.ToBoolean("status");
            if (isSuccess)
            {
                JSON data = json.ToJSON("data");
                GhostCarInfo ghostInfo = ISingleton<DataMgr>.Inst.GhostCarData;
                ghostInfo.Score = data.ToInt("score");
                ghostInfo.Ranking = data.ToInt("ranking");
                // Cup counts sit in a nested world_cup object with copper, silver and gold fields.
                JSON worldCup = data.ToJSON("world_cup");
                ghostInfo.CopperCup = worldCup.ToInt("copper");
                ghostInfo.SilverCup = worldCup.ToInt("silver");
                ghostInfo.GoldCup = worldCup.ToInt("gold");
            }
            if (onGetPlayInfoResponse != null)
            {
                onGetPlayInfoResponse(isSuccess);
            }
            if (isSuccess == false)
            {
                ISingletonMonoDynamic<GameManager>.Inst.GameCmdError(json, true);
            }
        }
    }
}
