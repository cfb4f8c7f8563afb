/*
 * Unity asset of app settings: lobby config addresses, version, timeouts, retry counts, waiting UI
 * durations, cash type, channel and per-command send timeouts. GetSendCmdTimeout returns a
 * command's own timeout when one is listed, and the shared SendCmdTimeout otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace VeldaNo
{
    [CreateAssetMenu(fileName = "AppConfig", menuName = "SD5APP/AppConfig")]
    public class Config : ScriptableObject
    {
        public string[] LobbyConfigURLAry;
        public string Version;
        public float GetPictureTimeout;
        public float GetPictureRetryTimes;
        public float GetConfigTimeout;
        public int GetConfigRetryTimes;
        public float GetConfigWaitingUIDuration;
        public float LoginTimeout;
        public int LoginRetryTimes;
        public float LoginWaitingUIDuration;
        public float SendCmdTimeout;
        public int SendCmdRestryTimes;
        public float SendCmdWaitingUIDuration;

        public float IAPBuyWaitingUIDuaration;
        public CashType CashType;
        public Channel Channel;
        public TimeOutData[] SendCmdTimeoutByCmd;

        private Dictionary<string, float> _sendCmdTimeoutByCmdMap;

        [Serializable]
        public struct TimeOutData
        {
            public string CmdId;
            public float TimeOut;
        }

        public float GetSendCmdTimeout(string cmdID)
        {
            // Built on the first call and then kept, so later edits to SendCmdTimeoutByCmd are not
            // seen. A repeated or null CmdId makes Add throw.
            if (_sendCmdTimeoutByCmdMap == null)
            {
                _sendCmdTimeoutByCmdMap = new Dictionary<string, float>();

                if (SendCmdTimeoutByCmd != null && SendCmdTimeoutByCmd.Length > 0)
                {
                    foreach (var item in SendCmdTimeoutByCmd)
                    {
                        _sendCmdTimeoutByCmdMap.Add(item.CmdId, item.TimeOut);
                    }
                }
            }

            float cmdSendTimeout;
            // Example: with one entry {CmdId "A", TimeOut 5}, "A" gives 5 and any other id gives
            // SendCmdTimeout.
            if (_sendCmdTimeoutByCmdMap.TryGetValue(cmdID, out cmdSendTimeout))
            {
                return cmdSendTimeout;
            }
            
            return SendCmdTimeout;
        }
    }
}
