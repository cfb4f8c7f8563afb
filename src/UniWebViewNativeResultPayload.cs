/*
 * Serializable holder for a native result: identifier, result code and data as strings.
 */
using System;

[Serializable]
public class UniWebViewNativeResultPayload
{
    public string identifier;

    public string resultCode;

    public string data;
}
