namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table used by the news and game-setting screens.
    /// </summary>
    public enum LocalMsg
    {
        LinkToWebSiteFailed = 1131,
        UpdateMessageCompleted = 1132,
        UpdateMessageFailed = 1133,
        ModifyCompleted = 1134,
        ModifyFailed = 1135,
    }
}
