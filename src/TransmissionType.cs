/// <summary>
/// 通用的一个Transmission种类标识
/// </summary>
public enum TransmissionType
{
    /// <summary>
    /// 自动挡
    /// </summary>
    AT,
    /// <summary>
    /// 手动挡
    /// </summary>
    MT,
    /// <summary>
    /// 无
    /// </summary>
    None = -1,
}
