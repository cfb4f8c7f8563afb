namespace VeldaNo
{
    public static class MsgConfig
    {
        /// <summary>
        /// Keys of the LocalMsg text table used by the lobby.
        /// </summary>
        public enum ID
        {
            StoreIsClosed = 1091,
            QR_NoActiveAcc = 1092,
        }
    }
}
