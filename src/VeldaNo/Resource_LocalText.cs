namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for command failures.
    /// </summary>
    public enum Resource_LocalText
    {
        Rtext_CmdSendError = 1041,
    }
}
