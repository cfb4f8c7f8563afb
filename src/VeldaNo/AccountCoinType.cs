namespace VeldaNo
{
    /// <summary>
    /// Currency fields of the player profile; the names are the JSON keys.
    /// </summary>
    public enum AccountCoinType
    {
        sDCoin,
        diamond,
        diamond_consume,
        dd_coin,
    }
}
