/// <summary>
/// Common is the only member and also the default value.
/// </summary>
public enum CarUpgradePriceType
{
    /// <summary>
    /// 普通价格
    /// </summary>
    Common,
}
