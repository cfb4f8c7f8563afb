namespace UnityTwitter
{
    /// <summary>
    /// Reply of a Twitter request-token call (payload of RequestTokenCallback).
    /// </summary>
    public class RequestTokenResponse
    {
    }
}
