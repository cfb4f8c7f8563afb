namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table used by the store screens.
    /// </summary>
    public enum MsgIndex
    {
        Buy_CarProductRequest = 1021,
        ComingSoonTitle = 1022,
    }
}
