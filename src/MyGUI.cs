/*
 * Draws labels with an optional offset black shadow, and buttons where the style's background
 * takes the click while the caption is drawn as a shadowed label; derived styles are cached per
 * source style.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 带阴影的文字与按钮
/// </summary>
public static class MyGUI
{
    private static Dictionary<GUIStyle, GUIStyle> textStyles = new Dictionary<GUIStyle, GUIStyle>();     //去掉底图的文字样式
    private static Dictionary<GUIStyle, GUIStyle> shadowStyles = new Dictionary<GUIStyle, GUIStyle>();   //黑色阴影样式

    /// <summary>
    /// 按钮：样式的底图响应点击，文字带 1 像素阴影
    /// </summary>
    public static bool Button(Rect rect, string text, GUIStyle style)
    {
        bool isClick = GUI.Button(rect, string.Empty, style);
        // The caption copy has no background and keeps the style's normal text color.
        Label(rect, text, GetStyle(textStyles, style, style.normal.textColor), 1f);
        return isClick;
    }

    /// <summary>
    /// 文字（支持富文本颜色），shadow 大于 0 时先在右下方 shadow 像素处画黑色阴影
    /// </summary>
    public static void Label(Rect rect, string text, GUIStyle style, float shadow = 0f)
    {
        if (shadow > 0f && !string.IsNullOrEmpty(text))
        {
            Rect shadowRect = new Rect(rect.x + shadow, rect.y + shadow, rect.width, rect.height);
            // Color tags are stripped so the shadow stays black instead of taking the tag colors.
            GUI.Label(shadowRect, Regex.Replace(text, "</?color[^>]*>", string.Empty), GetStyle(shadowStyles, style, Color.black));
        }
        GUI.Label(rect, text, style);
    }

    /// <summary>
    /// 样式的副本：没有底图，文字为指定颜色
    /// </summary>
    private static GUIStyle GetStyle(Dictionary<GUIStyle, GUIStyle> styles, GUIStyle style, Color color)
    {
        GUIStyle copy;
        // Copies are keyed only by the source style, so the color from the first call for a style
        // is kept, and later changes to that style are not picked up.
        if (!styles.TryGetValue(style, out copy))
        {
            copy = new GUIStyle(style);
            copy.normal.background = null;
            copy.normal.textColor = color;
            copy.richText = true;
            styles.Add(style, copy);
        }
        return copy;
    }
}
