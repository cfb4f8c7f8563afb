/*
 * Tracks, per data type, when cached data should be fetched again. Each DataTimer is a cooldown on
 * realtime seconds, and DataTimerMgr indexes the serialized timers by key in init.
 * DataTimerAutoRefreshItem watches one timestamp and, once it passes, flags every indexed timer
 * for refresh.
 */
using Ark;
using ValriZo;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace VeldaNo
{
    public class DataTimerAutoRefreshItem : ISingletonMono<DataTimerAutoRefreshItem>
    {
        private long EndTime;
        private bool IsExcute;

        public void SetTimestamp(long time)
        {
            // Accepts only a positive time that is later than the held one and still in the
            // future. Example: while holding 1000, a call with 900 is ignored. After firing,
            // EndTime is 0, so any future time is accepted again.
            if (time <= 0) return;
            if (time <= EndTime) return;
            if (DateTimeTools.GetDateTimeByTimestamp(time) <= DateTime.UtcNow) return;
            EndTime = time;
            IsExcute = true;
            
        }
        public bool IsTimeOut()
        {
            DateTime dt = DateTimeTools.GetDateTimeByTimestamp(EndTime);
            return dt <= DateTime.UtcNow;
        }
        void Update()
        {
            if (!IsExcute) return;
            if (!IsTimeOut()) return;
            IsExcute = false;
            EndTime = 0;
            ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
        }
    }

    [Serializable]
    public class DataTimer
    {
        public Data Key;
        public float RefreshCD;
        float _timeOut;

        public bool ShouldRefresh
        {
            get
            {
                // A new timer, with _timeOut 0, reads true.
                return Time.realtimeSinceStartup >= _timeOut;
            }
            set
            {
                // Setting true makes the timer due at once, and setting false starts a cooldown.
                // Example: RefreshCD 30 set false at realtime 100 reads false until 130.
                _timeOut = value ? 0 : Time.realtimeSinceStartup + RefreshCD;
            }
        }
    }
    public class DataTimerMgr : ISingletonMono<DataTimerMgr>
    {
        [SerializeField]
        List<DataTimer> dataTimers;
        Dictionary<Data, DataTimer> dataTimerDic = new Dictionary<Data, DataTimer>();

        public DataTimer GetDataTimer(Data key)
        {
            DataTimer timer = null;

            if (dataTimerDic.TryGetValue(key, out timer))
            {
                return timer;
            }
            else
            {
                Debug.LogFormat("資料計時器找不到[{0}]", key);
                // An unknown key gets a new unregistered timer. It reads true, and changes to it
                // affect no stored timer.
                return new DataTimer();
            }
        }
        public List<DataTimer> GetAllDataTimers()
        {
            return dataTimers;
        }
        public void SetAllDataTimers(List<DataTimer> data)
        {
            // Ignored once init has indexed the timers, since the dictionary would not pick up a
            // new list.
            if (dataTimerDic.Count > 0)
            {
                return;
            }

            dataTimers = data;
        }

        public void SetAllTimerShouldRefresh()
        {
            foreach (DataTimer timer in dataTimerDic.Values)
            {
                timer.ShouldRefresh = true;
            }
        }

        protected override void init()
        {
            for (int n = 0; n < dataTimers.Count; ++n)
            {
                // A repeated Key makes Add throw.
                dataTimerDic.Add(dataTimers[n].Key, dataTimers[n]);
            }
        }
    }
}
