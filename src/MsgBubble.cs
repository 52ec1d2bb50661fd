/*
 * Holds one speech bubble's text, color and end time. Action hides the bubble once Time.time
 * reaches that time, and Draw centers it above a name rect.
 */
using ComponentEngine;
using UnityEngine;

/// <summary>
/// 头顶聊天气泡：InitAttr 换上新内容并显示 remain 秒，画在名字上方
/// </summary>
public class MsgBubble
{
    private string strContent;
    private Color textColor;
    private float fEndTime;
    private bool isShow;
    private static GUIStyle style;

    public void InitAttr(string content, Color color, float remain)
    {
        strContent = content ?? string.Empty;
        textColor = color;
        fEndTime = Time.time + remain;
        // Null or empty content is never shown.
        isShow = strContent.Length > 0;
    }

    public void Action()
    {
        if (isShow && Time.time >= fEndTime)
        {
            isShow = false;
        }
    }

    public void Draw(Rect nameRect)
    {
        if (!isShow)
            return;
        if (style == null)
        {
            style = new GUIStyle();
            style.font = CommonFont.commonFont;
            style.fontSize = CommonFont.Size20;
            style.alignment = TextAnchor.MiddleCenter;
        }
        Vector2 size = style.CalcSize(new GUIContent(strContent));
        // Example: a name rect at x 100 and width 80 with text 40 wide gives x 120; the bubble's
        // top sits two text heights above the name's top.
        Rect rect = new Rect(nameRect.x + (nameRect.width - size.x) * 0.5f, nameRect.y - size.y * 2f, size.x, size.y);
        DrawComponent.DrawLabel(strContent, rect, textColor, style);
    }
}
