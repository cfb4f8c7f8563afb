namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table used by the start-up flow.
    /// </summary>
    public enum MsgCode
    {
        DownloadConfigFail = 1101,
        ForceGameUpdate = 1102,
    }
}
