/// <summary>
/// Plain data holder for one login's source type, id, token, auto id and invite code.
/// </summary>
public class LoginInfo
{
    public string FromType;
    public string FromId;
    public string FromToken;
    public string AutoId;
    public string InviteCode;
}
