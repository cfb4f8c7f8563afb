/// <summary>
/// 颜色标记
/// </summary>
public enum BtnBGColor
{
	/// <summary>
	/// 绿色
	/// </summary>
	Green,
	/// <summary>
	/// 红色
	/// </summary>
	Red,
	/// <summary>
	/// 蓝色
	/// </summary>
	Blue,
	/// <summary>
	/// 灰色
	/// </summary>
	Grey,
	DarkC,
	OrangeRed,
}
