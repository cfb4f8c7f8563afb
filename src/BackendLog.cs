/*
 * Records failed consume orders on the backend and keeps failed sends for retry.
 * SendConsumeFailLog fills the shared consumeFailLog and sends it. If the send fails, its handler
 * queues the log in consumeFailTempLogs and saves the queue to PlayerPrefs. ReSendConsumeFailLog
 * loads the queue and sends its head; that handler drops the head on success and calls
 * ReSendConsumeFailLog again, so entries go out one at a time until the queue is empty.
 * CraeteConsumeOrderLog builds a record of device and player info.
 */
using ValriZo;
using VeldaNo;
using Ark;
using SD5;
using System;
using System.Collections.Generic;
using UnityEngine;
public static class BackendLog
{

    /// <summary>
    /// Reused record: CreateConsumeFailLog resets it for each new failure.
    /// </summary>
    static JSON consumeFailLog = new JSON();
    /// <summary>
    /// Retry queue, head first, saved under the PlayerPrefs key "ConsumeFailLog".
    /// </summary>
    static List<JSON> consumeFailTempLogs = new List<JSON>();
    static BackendLogSystem backendLogSystem = new BackendLogSystem();

    public static JSON CraeteConsumeOrderLog()
    {
        // int.Parse throws if ArkId is not a number.
        JSON logData = new JSON
        {
            ["UserID"] = int.Parse(ISingleton<LobbyClient>.Inst.ArkId),                			  // 遊戲用戶編號(必填)
            ["SysType"] = DeviceInfo.GetSystemType(),            			      // 作業系統(AOS=0, iOS=1) (必填)
            ["SysVer"] = SystemInfo.operatingSystem,                 			  // 作業系統版本(必填)
            ["Resolution"] = DeviceInfo.GetRosolution(),        // 解析度(必填)
            ["UDID"] = DeviceInfo.GetUDID(),                          // 設備ID (裝置 id) 格式請依照手機原始格式 not null
            ["Network"] = DeviceInfo.GetSystemType(),               // 手機網路頻寬 (必填)
            ["Channel"] = (int)ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.Channel, 		                    // 市集版本(必填)

            ["PublishVer"] = ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.Version,                              // 送審者版本(必填)

            ["DEV"] = SystemInfo.deviceModel,                                           // 設備型號(必填)
	        ["LV"] = (int)ISingleton<DataMgr>.Inst.PlayerProfile.Ranking,                                    // 等級
            ["VipLV"] = ISingleton<DataMgr>.Inst.PlayerProfile.VipLv,                                    // VIP等級
            ["Nickname"] = ISingleton<DataMgr>.Inst.PlayerProfile.raw_name,                             	//用戶名(必填)
            ["Distributor"] = DeviceInfo.GetDistributor(),                                      // 通路商(必填)
        };
        return logData;
    }

    static void CreateConsumeFailLog(string orderID, int failCode)
    {
        // Setting serialized to an empty object clears the previous failure's keys before the new
        // ones are written.
        consumeFailLog.serialized = "{}";
        consumeFailLog["log_name"] = "GameConsumeFailed";

        JSON logData = new JSON();
        logData["OrderID"] = orderID;
        logData["ErrorSource"] = string.Empty;
        logData["ErrorCode"] = failCode;
        logData["ErrorMessage"] = string.Empty;
        consumeFailLog["log_data"] = logData;
    }

    public static void SendConsumeFailLog(string orderID, int failCode)
    {
        Debug.Log("[SendConsumeFailLog] orderID: " + orderID + " failCode: " + failCode);

        CreateConsumeFailLog(orderID, failCode);
        // Subscribing before the send and unsubscribing inside the handler ties the handler to
        // this one response.
        backendLogSystem.OnSaveLogResponse += OnSendConsumeFailLogResponse;
        backendLogSystem.SendGameConsumeFailedLog(consumeFailLog);
    }

    public static void OnSendConsumeFailLogResponse(bool success)
    {
        backendLogSystem.OnSaveLogResponse -= OnSendConsumeFailLogResponse;

        // A failed log is dropped once 100 are queued. Example: with 99 queued, the next failure
        // is added and saved, and the one after is discarded.
        if (!success && consumeFailTempLogs.Count < 100)
        {
            Debug.Log("[SendConsumeFailLog Fail] Log: " + consumeFailLog.serialized);

            consumeFailTempLogs.Add(consumeFailLog);
            SaveConsumFailTempLogs();
        }
    }

    static void SaveConsumFailTempLogs()
    {
        string tempLogs = Serializer.Serialize(consumeFailTempLogs);
        PlayerPrefs.SetString("ConsumeFailLog", tempLogs);
        PlayerPrefs.Save();
    }

    public static void ReSendConsumeFailLog()
    {
        string jsonString = PlayerPrefs.GetString("ConsumeFailLog");
        // A non-null result replaces the in-memory queue; otherwise the in-memory queue is kept.
        var jsonLogs = Serializer.Deserialize<List<JSON>>(jsonString);

        if (jsonLogs != null)
        {
            consumeFailTempLogs = jsonLogs;
        }

        if (consumeFailTempLogs != null && consumeFailTempLogs.Count > 0)
        {
            JSON logData = consumeFailTempLogs[0];
            Debug.Log("[ReSendConsumeFailLog] Log: " + logData.serialized);

            backendLogSystem.OnSaveLogResponse += OnReSendConsumeFailLogResponse;
            backendLogSystem.SendGameConsumeFailedLog(logData);
        }
    }

    public static void OnReSendConsumeFailLogResponse(bool success)
    {
        backendLogSystem.OnSaveLogResponse -= OnReSendConsumeFailLogResponse;

        // On failure the head stays in place, so the next call sends the same entry again.
        if (success && consumeFailTempLogs.Count > 0)
        {
            Debug.Log("[ReSendConsumeFailLog sucess] Log: " + consumeFailTempLogs[0]);

            consumeFailTempLogs.RemoveAt(0);
            SaveConsumFailTempLogs();
        }

        // Runs after every response, continuing the chain until the queue is empty.
        ReSendConsumeFailLog();
    }
}
