namespace SD5
{
    /// <summary>
    /// Ids of the LocalMsg text table used by the SD5 layer; each value is the table key.
    /// unexpect_error shares key 1 with PopMsgUIHandler's unknown-error prompt.
    /// </summary>
    public enum LocalMsg
    {
        unexpect_error = 1,
    }
}
