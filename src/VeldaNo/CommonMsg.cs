namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table looked up by name (CommonMsg.X.ToString()), not by value.
    /// </summary>
    public enum CommonMsg
    {
        SDCoinNotEnough = 1011,
        DDCoinNotEnough = 1012,
        GachaError = 1013,
    }
}
