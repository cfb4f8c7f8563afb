/*
 * Socket protocol versions, numbered from 1: ver1 is 1 and ver2 is 2.
 */
using UnityEngine;

namespace Lib {
    /// <summary>
    /// Socket协议版本
    /// </summary>
    public enum SocketProtocalVersion {
        ver1 = 1,
        ver2
    }
}
