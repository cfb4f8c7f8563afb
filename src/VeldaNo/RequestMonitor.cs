using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// Tells the flow whether a server request is still waiting for its reply. The requests are
    /// counted by CmdHandler, which every sendCmd reports to.
    /// </summary>
    public class RequestMonitor : ISingleton<RequestMonitor>
    {
        public bool IsHaveRequestProcessing()
        {
            return ISingleton<CmdHandler>.Inst.MultiCmdCount > 0;
        }
    }
}
