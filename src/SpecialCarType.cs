/// <summary>
/// 特殊车辆
/// </summary>
public enum SpecialCarType
{
	/// <summary>
	/// 默认车
	/// </summary>
	Default,
	/// <summary>
	/// VIP车(不能出现在选车界面)
	/// </summary>
	VIP,
	/// <summary>
	/// 帐号登录车(不能出现在选车界面)
	/// </summary>
	AppLogin,
	/// <summary>
	/// 试用车(不能出现在选车界面)
	/// </summary>
	Trial,
	/// <summary>
	/// 战队车
	/// </summary>
	Team,
}
