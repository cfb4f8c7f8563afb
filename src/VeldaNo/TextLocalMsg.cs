namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for the result of an exchange-store purchase.
    /// </summary>
    public enum TextLocalMsg
    {
        Rtext_BuyItemSuccess = 1031,
        Rtext_BuyItemFail = 1032,
    }
}
