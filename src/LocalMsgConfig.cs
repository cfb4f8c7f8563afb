/// <summary>
/// Keys of the LocalMsg text table (UIConfigMgr.LocalMsgConfig) for purchase results; the value,
/// as an int string, is the text key. Kind and TextID name the same two texts.
/// </summary>
public static class LocalMsgConfig
{
    public enum Kind
    {
        購買成功_兌換成功完成 = 1121,
        購買失敗_兌換失敗 = 1122,
    }

    public enum TextID
    {
        BuyProductSuccess = 1121,
        BuyProductFailed = 1122,
    }
}
