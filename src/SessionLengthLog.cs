/*
 * Keeps session timing in PlayerPrefs, with one key per SessionType name, and reports the previous
 * session to the backend log on the next launch. CheckSessionDataAndSendData first ties the stored
 * keys to the lobby client's ArkId and sends a save log if an end time was saved. It then turns
 * the saved start and end into an Intervals value and records a new start time. Timestamps from
 * DateTimeTools are stored as int.
 */
using ValriZo;
using VeldaNo;
using System;
using UnityEngine;

/// <summary>
/// 後台SessionLengthLog
/// </summary>
public class SessionLengthLog
{
    private bool IsInit;
    /// <summary>
    /// Used as a PlayerPrefs key, not as an id value; it is not a SessionType name, so
    /// ClearAllPlayerPrefs never removes it.
    /// </summary>
    private string ArkId = "SessionLengthLogArkId";

    private VeldaNo.BackendLogSystem backendLogSystem = new VeldaNo.BackendLogSystem();
    /// <summary>
    /// 存檔類型的Key
    /// </summary>
    public enum SessionType
    {
        SessionDataStartTime,
        SessionDataEndTime,
        SessionDataStartLv,
        SessionDataEndLv,
        Intervals
    }
    public SessionLengthLog()
    {
        
    }
    /// <summary>
    /// Works once per instance and returns at once on later calls; it replaces the BackendLogSystem
    /// built by the field initializer.
    /// </summary>
    public void Init()
    {
        if (IsInit)
            return;

        backendLogSystem = new VeldaNo.BackendLogSystem();

        IsInit = true;
    }
    /// <summary>
    /// 設置開始遊戲時間
    /// </summary>
    public void SetStartTime()
    {
        PlayerPrefs.SetInt(SessionType.SessionDataStartTime.ToString(), (int)DateTimeTools.GetCurrentTimestamp());
    }
    /// <summary>
    /// 獲取開始遊戲時間
    /// </summary>
    public int GetStartTime()
    {
        return PlayerPrefs.GetInt(SessionType.SessionDataStartTime.ToString(), 0);
    }
    /// <summary>
    /// 遊戲中的上一次的退出時間
    /// </summary>
    public void SetEndTime()
    {
        PlayerPrefs.SetInt(SessionType.SessionDataEndTime.ToString(), (int)DateTimeTools.GetCurrentTimestamp());
    }
    public void SetEndTime(int timestamp)
    {
        PlayerPrefs.SetInt(SessionType.SessionDataEndTime.ToString(), timestamp);
    }
    /// <summary>
    /// 遊戲中的上一次的退出時間
    /// </summary>
    public int GetEndTime()
    {
        return PlayerPrefs.GetInt(SessionType.SessionDataEndTime.ToString(), 0);
    }
    /// <summary>
    /// 計算該次遊戲總遊玩時間
    /// </summary>
    public void SetIntervals(int lastTime)
    {
        TimeSpan ts1 = DateTimeTools.GetDateTimeByTimestamp(DateTimeTools.GetCurrentTimestamp()) - DateTimeTools.GetDateTimeByTimestamp(lastTime);
        // If lastTime lies after the current time, Intervals is set to 0 instead of a negative
        // span; with now 1000 and lastTime 400 it stores 600.
        if (DateTimeTools.GetCurrentTimestamp() < lastTime)
        {
            PlayerPrefs.SetInt(SessionType.Intervals.ToString(), 0);
            return;
        }
        PlayerPrefs.SetInt(SessionType.Intervals.ToString(), (int)ts1.TotalSeconds);
    }
    /// <summary>
    /// 獲取該次遊戲總遊玩時間
    /// </summary>
    public int GettimeIntervals()
    {
        return PlayerPrefs.GetInt(SessionType.Intervals.ToString(), 0);
    }

    /// <summary>
    /// 清空所有Session相關的PlayerPrefs
    /// </summary>
    public void ClearAllPlayerPrefs()
    {
        Array types = Enum.GetValues(typeof(SessionType));
        foreach (SessionType type in types)
        {
            PlayerPrefs.DeleteKey(Enum.GetName(typeof(SessionType), type));
        }
    }

    /// <summary>
    ///  檢查當前下來的的該次遊玩時間，並發送log，如果為光重新開啟app則不記錄
    /// </summary>
    public void CheckSessionDataAndSendData()
    {
        Init();

        string id = PlayerPrefs.GetString(ArkId,string.Empty);
        if (!string.IsNullOrEmpty(id))
        {
            // A different account's data is dropped here, so its end time cannot trigger the log
            // below or feed this account's interval.
            if (id != ISingleton<LobbyClient>.Inst.ArkId)
            {
                ClearAllPlayerPrefs();
                PlayerPrefs.SetString(ArkId,ISingleton<LobbyClient>.Inst.ArkId);
            }
        }
        else
        {
            PlayerPrefs.SetString(ArkId,ISingleton<LobbyClient>.Inst.ArkId);
        }

        // An end time of 0 means none was saved since the last clear, so no log is sent.
        if (PlayerPrefs.GetInt(SessionType.SessionDataEndTime.ToString(),0)!=0)
        {
            backendLogSystem.SendSaveLog();
        }
        // Read before the clear, which erases both keys.
        int _tempStartTime= GetStartTime();
        int _tempEndTime= GetEndTime();
       ClearAllPlayerPrefs();
       SetStartTime();
       // Runs after the clear, so the interval from the previous start to its saved end stays
       // stored for this session.
       if (_tempStartTime != 0 && _tempEndTime >= _tempStartTime)
       {
           // With start 1000 and end 1600 this stores 600 seconds; a missing start, or an end
           // earlier than the start, leaves Intervals unset, so it reads as 0.
           PlayerPrefs.SetInt(SessionType.Intervals.ToString(), _tempEndTime - _tempStartTime);
       }
    }
}
