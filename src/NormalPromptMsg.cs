/*
 * Short fading text prompt. Init sets the type and duration, strips an optional color tag, and
 * sizes rPos to the measured text. Draw shows the text only while the message is active, fading it
 * out as it runs.
 */
using ComponentEngine;
using UnityEngine;

/// <summary>
/// 普通文字提示（如"能量不足"、获得经验）。文字可以写成 "&lt;Attr C颜色&gt;内容&lt;/Attr&gt;"，
/// 颜色码：G/g 绿，y/Y 黄，r/R 红，b/B 蓝，w/W 白；没有标记时用给定颜色（默认白色）。
/// </summary>
public class NormalPromptMsg : PromptMsg
{
    private const float DURATION = 1.5f;

    private string strText;
    private Color textColor;

    public NormalPromptMsg(string text, Color color, float delay)
    {
        Init(text, color, delay);
    }

    public NormalPromptMsg(string text, float delay)
    {
        Init(text, Color.white, delay);
    }

    private void Init(string text, Color color, float delay)
    {
        msgType = EMsgType.ENormal;
        fDuration = DURATION;
        InitState(delay);
        strText = text ?? string.Empty;
        textColor = color;

        const string head = "<Attr C";
        const string tail = "</Attr>";
        // The '>' must come after the code, so "<Attr C>x</Attr>" is left unchanged; an unknown
        // code keeps the given color but its tags are still removed.
        if (strText.StartsWith(head) && strText.EndsWith(tail) && strText.IndexOf('>') > head.Length)
        {
            int close = strText.IndexOf('>');
            switch (strText.Substring(head.Length, close - head.Length))
            {
                case "G": case "g": textColor = Color.green; break;
                case "Y": case "y": textColor = Color.yellow; break;
                case "R": case "r": textColor = Color.red; break;
                case "B": case "b": textColor = Color.blue; break;
                case "W": case "w": textColor = Color.white; break;
            }
            // Example: in "<Attr CG>OK</Attr>" the '>' is at 8, so the code is "G" and the text is
            // the 2 characters from index 9, "OK".
            strText = strText.Substring(close + 1, strText.Length - close - 1 - tail.Length);
        }

        Vector2 size = TextStyle.CalcSize(new GUIContent(strText));
        rPos.width = size.x;
        rPos.height = size.y;
    }

    public override void Draw()
    {
        if (state != MSG_ACTIVE)
            return;
        Color old = GUI.color;
        // Alpha is 1 − Progress², so at Progress 0.5 it is 0.75; GUI.color is restored afterwards
        // so later drawing is not faded.
        GUI.color = new Color(old.r, old.g, old.b, 1f - Progress * Progress);
        DrawComponent.DrawLabel(strText, rPos, textColor, TextStyle);
        GUI.color = old;
    }
}
