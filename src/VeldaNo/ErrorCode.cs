namespace VeldaNo
{
    /// <summary>
    /// Keys of the LocalMsg text table for request errors.
    /// </summary>
    public enum ErrorCode
    {
        NetworkError = 1111,
    }
}
