using System;

namespace Lib
{
    /// <summary>
    /// The SDK's XXTEA cipher, used on hidden data files (streamingAssets ItemList.cfg). Hidden
    /// data is not decoded here: Decrypt always throws, and the caller's catch leaves its table
    /// empty.
    /// </summary>
    public static class XXTEA
    {
        public static string Decrypt(string data, string key)
        {
            throw new NotSupportedException("XXTEA: hidden data is not decoded here");
        }
    }
}
