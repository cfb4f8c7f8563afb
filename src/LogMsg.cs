/// <summary>
/// One console log entry shown by LogWindow; IsHide hides its stack trace.
/// </summary>
public class LogMsg
{
    public string LogString = string.Empty;
    public string StackTrace = string.Empty;
    public CLogType Type = CLogType.Log;
    public int FrameCount;
    public bool IsHide = true;
}
