/*
 * Collects log messages through a callback that is registered in Awake and removed in OnDestroy.
 * It keeps only the newest 20 messages and draws them in each OnGUI, one label per line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 调试日志窗口：在屏幕上显示最近的日志
/// </summary>
public class UnityGuiConsole : MonoBehaviour
{
    private const int MAX_LINES = 20;
    private const float LINE_HEIGHT = 22f;

    private List<string> logs = new List<string>();

    private void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    private void HandleLog(string condition, string stackTrace, LogType type)
    {
        // Plain logs show only the message; other types get the type name as a prefix, e.g.
        // "Warning: ...". Stack traces are dropped.
        logs.Add(type == LogType.Log ? condition : type + ": " + condition);
        if (logs.Count > MAX_LINES)
        {
            logs.RemoveAt(0);
        }
    }

    private void OnGUI()
    {
        for (int i = 0; i < logs.Count; i++)
        {
            GUI.Label(new Rect(5, 40 + i * LINE_HEIGHT, Screen.width - 10, LINE_HEIGHT), logs[i]);
        }
    }

    private void OnDestroy()
    {
        Application.RegisterLogCallback(null);
    }
}
