/*
 * Callback shapes for Twitter requests; each reports success as a bool, and three also carry a
 * response or user info string.
 */
namespace UnityTwitter
{
    public delegate void TwitterRequestCallback(bool success, string userInfoString);
    public delegate void PostTweetCallback (bool success);
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
}
