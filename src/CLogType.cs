/// <summary>
/// Debug日志类型
/// </summary>
public enum CLogType
{
	/// <summary>
	/// 错误日志
	/// </summary>
	Error = (1 << 1),
	/// <summary>
	/// 断言日志
	/// </summary>
	Assert = (1 << 2),
	/// <summary>
	/// 警告日志
	/// </summary>
	Warning = (1 << 3),
	/// <summary>
	/// 一般日志
	/// </summary>
	Log = (1 << 4),
	/// <summary>
	/// 异常日志
	/// </summary>
	Exception = (1 << 5),
	/// <summary>
	/// 错误日志+异常日志
	/// </summary>
	Red = Error | Exception,
	/// <summary>
	/// 全部日志
	/// </summary>
	All = Log | Warning | Assert | Red
}
