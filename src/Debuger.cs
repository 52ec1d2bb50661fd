/*
 * Reads Config.isDebugLog on every call rather than caching it, so flipping the switch at runtime
 * takes effect on the next message.
 */
using UnityEngine;

/// <summary>
/// 日志输出：普通和警告日志只在配置打开调试日志时输出，错误日志总是输出
/// </summary>
public static class Debuger
{
    public static void Log(object message)
    {
        if (Config.isDebugLog)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (Config.isDebugLog)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
