using UnityEngine;

/// <summary>
/// 公共工具：屏幕缩放等
/// </summary>
public static class Utils
{
    /// <summary>
    /// 屏幕相对设计分辨率的缩放
    /// </summary>
    public static float scaleX = 1f;
    public static float scaleY = 1f;

    /// <summary>
    /// 按设计分辨率计算屏幕缩放
    /// </summary>
    public static void InitScreenScale(int designWidth, int designHeight)
    {
        scaleX = (float)Screen.width / designWidth;
        scaleY = (float)Screen.height / designHeight;
    }
}
