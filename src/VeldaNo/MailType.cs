namespace VeldaNo
{
    /// <summary>
    /// Kind of a mail, as sent by the server in "mail_type".
    /// </summary>
    public enum MailType
    {
        Normal,
        System,
    }
}
