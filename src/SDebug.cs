/*
 * Wraps Unity's Debug logging so that each level's calls compile only when its symbol (LOG_INFO,
 * LOG_WARNING or LOG_ERROR) is defined where the call is made. When a symbol is absent, the whole
 * call, including its arguments, is removed. A shared profiler sampler is also exposed as a public
 * field.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;

public static class SDebug
{
    public static CustomSampler sampler;

    /// <summary>
    /// Because the method is conditional, building the message string costs nothing in builds
    /// without LOG_INFO.
    /// </summary>
    [Conditional("LOG_INFO")]
    public static void Log(object logMsg)
    {
        Debug.Log(logMsg);
    }

    [Conditional("LOG_INFO")]
    public static void Log(object logMsg, UnityEngine.Object context)
    {
        Debug.Log(logMsg, context);
    }

    [Conditional("LOG_WARNING")]
    public static void LogWarning(object logMsg)
    {
        Debug.LogWarning(logMsg);
    }

    [Conditional("LOG_WARNING")]
    public static void LogWarning(object logMsg, UnityEngine.Object context)
    {
        Debug.LogWarning(logMsg, context);
    }

    [Conditional("LOG_ERROR")]
    public static void LogError(object logMsg)
    {
        Debug.LogError(logMsg);
    }

    [Conditional("LOG_ERROR")]
    public static void LogError(object logMsg, UnityEngine.Object context)
    {
        Debug.LogError(logMsg, context);
    }
}
