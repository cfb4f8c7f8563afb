//内购状态
public enum IAPStatus
{
    /// <summary>
    /// Success is 0, so a default IAPStatus reads as success.
    /// </summary>
    Success = 0,					    // 成功
    /// <summary>
    /// Network problems (1 and 5) have their own codes, apart from outright failures (2 and 6), so
    /// callers can tell them apart.
    /// </summary>
    CreateOrderNetworkFail = 1,	        // 创建订单网路问题
    CreateOrderFail = 2,				// 创建订单失败
    PlayerCancelOrdrer = 3,				// 用户自己取消购买
    PayFail = 4,						// 支付失败
    SendReciptNetworkFail = 5,	        // 账单校验网络问题
    ReceiptFail = 6,					// 账单校验失败
}

/// <summary>
/// 新账号免费续关状态
/// </summary>
public enum NewAccountFreeContinueState
{
    /// <summary>
    /// 有免费续关机会
    /// </summary>
    HasFreecontinue = 0,
    /// <summary>
    /// 没有了
    /// </summary>
    NoFreeContinue = 1,
}

/// <summary>
/// 内购消耗物品失败返回错误代号（仅向玩家显示）
/// </summary>
public enum ConsumeFailErrorCode
{
	/// <summary>
	/// 创订单网络问题
	/// </summary>
	OrderFail = 100001,
	/// <summary>
	/// 商店没有物品
	/// </summary>
	NoStoreItem = 100002,
	/// <summary>
	/// 取消支付
	/// </summary>
	PayCancel = 100100,
	/// <summary>
	/// 支付失败
	/// </summary>
	PayFail = 100101,
	/// <summary>
	/// 发送账单网络问题
	/// </summary>
	SendReceiptFail = 100200,
	/// <summary>
	/// 账单验证不通过
	/// </summary>
	ReceiptCheckFail = 100201,
	/// <summary>
	/// 账单验证判定要再次尝试！
	/// </summary>
	SendReceiptRetry = 100202,
	/// <summary>
	/// 账单验证通过但发放物品失败！（一般不存在）
	/// </summary>
	ReceiptCheckOKGiveItemFail = 100203,
	/// <summary>
	/// 未知错误
	/// </summary>
	Unknow = 100999,

}
