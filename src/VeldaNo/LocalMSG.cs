namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table (UIConfigMgr.LocalMsgConfig) used by the WeChat binding
    /// screens; the value, as an int string, is the text key.
    /// </summary>
    public enum LocalMSG
    {
        WechatToAppAccessError = 1001,
        WechatToAppAccessCancel = 1002,
        WechatToAppPermissionError = 1003,
        AccountBindError = 1004,
        AccountBindFinish = 1005,
        LoginServerError = 1006,
    }
}
