namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for the purchase confirmation; the text takes the item name
    /// as {0}.
    /// </summary>
    public enum ConfirmBuyText
    {
        Content = 1051,
    }
}
