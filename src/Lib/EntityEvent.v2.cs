/*
 * Callback delegates for an exception with its source, a received string, and a parameterless
 * event.
 */
using System;

namespace Lib
{
    /// <summary>
    /// 异常共通回调
    /// </summary>
    public delegate void ExceptionCallBack(string source, Exception ex);

    public delegate void ReceiveCallBack(string content);
    public delegate void EventCallBack();
}
