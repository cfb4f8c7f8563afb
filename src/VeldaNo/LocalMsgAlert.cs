namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for store alerts; SendChangeItemConfirm takes the item name
    /// as {0}.
    /// </summary>
    public enum LocalMsgAlert
    {
        SendChangeItemConfirm = 1071,
        StoreSucceedBought = 1072,
        StoreFailedBought = 1073,
    }
}
