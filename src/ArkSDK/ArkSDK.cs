/*
 * Declares ReceiveCallBack, a handler that gets a command string and its data string.
 */
using SD5;
using UnityEngine;

namespace ArkSDK
{
    public delegate void ReceiveCallBack(string cmd, string data);
}
