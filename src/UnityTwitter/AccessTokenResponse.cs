namespace UnityTwitter
{
    /// <summary>
    /// Reply of a Twitter access-token call (payload of AccessTokenCallback).
    /// </summary>
    public class AccessTokenResponse
    {
    }
}
