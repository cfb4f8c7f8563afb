namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for account state messages.
    /// </summary>
    public enum MsgType
    {
        NotAcc = 1081,
    }
}
