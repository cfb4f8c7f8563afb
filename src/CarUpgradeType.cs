/// <summary>
/// 车改装类型
/// </summary>
public enum CarUpgradeType
{
    /// <summary>
    /// 引擎
    /// </summary>
    Engine,
    /// <summary>
    /// 变速箱
    /// </summary>
    GearBox,
    /// <summary>
    /// 轮胎
    /// </summary>
    Tire,
    /// <summary>
    /// 刹车
    /// </summary>
    Brake,
    /// <summary>
    /// 悬挂硬度
    /// </summary>
    Hardness,
    /// <summary>
    /// 悬挂轻量化
    /// </summary>
    Lightening,
    /// <summary>
    /// 微调
    /// </summary>
    GeneralTuning,
    /// <summary>
    /// 氮气平均分配
    /// </summary>
    N2OAverage,
    /// <summary>
    /// 氮气效率
    /// </summary>
    N2OEfficiency,
    /// <summary>
    /// 氮气容量
    /// </summary>
    N2OCapacity,
    /// <summary>
    /// 氮气功率
    /// </summary>
    N2OPower,
}
