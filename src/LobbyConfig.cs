/*
 * Plain holder for lobby settings: update versions, download and bundle addresses, the server
 * address, a QR decode threshold and an NG word address.
 */
using System;
using System.Collections.Generic;

public class LobbyConfig
{
    //強制更新版本（Android）
    public string AndroidLastForceUpdateVersion = string.Empty;

    //強制更新版本（iOS）
    public string IOSLastForceUpdateVersion = string.Empty;

    //Google Play強制更新版本
    public string GooglePlayLastForceUpdateVersion = string.Empty;

    //Bundle網址 dictionary
    public Dictionary<string, string> AssetBundleUrlDic;

    //Server網址
    public string ServerURL = string.Empty;

    //下載網址(Android)
    public string AndroidDownloadURL = string.Empty;

    //下載網址(iOS)
    public string IOSDownloadURL = string.Empty;

    //下載網址(Google Play)
    public string GooglePlayDownloadURL = string.Empty;

    //Bundle網址
    public string AssetBundleURL = string.Empty;

    //最新版本
    public string Version = string.Empty;

    //強制更新版本
    public string LastForceUpdateVersion = string.Empty;

    /// <summary>
    /// This is the only field with a built-in non-empty value. The string fields default to empty
    /// rather than null, while AssetBundleUrlDic starts null.
    /// </summary>
    public float QRCodeDecodeColorThreshold = 0.9f;

    //aduit網址
    public string NGWordURL = string.Empty;
}
