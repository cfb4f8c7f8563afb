namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table shown when a purchase cannot start.
    /// </summary>
    public enum NoEnoughText
    {
        NoEnoughSDCoin = 1061,
        NoEnoughDDCoin = 1062,
        NotLogin = 1063,
    }
}
