/*
 * Base for floating text over a character. A message started with a delay counts fDelay down, then
 * passes through MSG_MODIFY, which restarts its clock, and rises RISE_SPEED pixels per second from
 * fStartY until fDuration is over and it reports MSG_DIE. CalculatePos sets the starting spot
 * above the name area, PosY shifts current and start positions together, and subclasses override
 * Draw using TextStyle and DrawBattleNumber.
 */
using UnityEngine;

/// <summary>
/// 头顶飘字的基类。DrawComponent 每帧调用 Action()，返回 MSG_DIE 时释放，返回 MSG_MODIFY 时重新定位；
/// 状态为 MSG_WAIT_TO_BEGIN 的消息先等待 fDelay 秒。激活后在 fDuration 秒内向上飘并淡出。
/// </summary>
public class PromptMsg
{
    public const int MSG_WAIT_TO_BEGIN = 0;
    public const int MSG_ACTIVE = 1;
    public const int MSG_DIE = 2;
    public const int MSG_MODIFY = 3;
    /// <summary> 位置无效，和 MSG_DIE 一样被释放 </summary>
    public const int MSG_INACTIVE = 2;

    /// <summary> 每秒上升的像素 </summary>
    protected const float RISE_SPEED = 60f;

    public int state = MSG_ACTIVE;
    public EMsgType msgType = EMsgType.ENormal;
    public float fStartTime;
    public float fDuration = 1f;
    public float fDelay;
    public float iScaleSize = 1f;

    protected Rect rPos;
    protected float fStartY;

    /// <summary>
    /// Built on first use and then shared by every message.
    /// </summary>
    private static GUIStyle textStyle;

    /// <summary>
    /// 飘字的文字样式（居中，22 号字）
    /// </summary>
    protected static GUIStyle TextStyle
    {
        get
        {
            if (textStyle == null)
            {
                textStyle = new GUIStyle();
                textStyle.font = CommonFont.commonFont;
                textStyle.fontSize = CommonFont.Size22;
                textStyle.alignment = TextAnchor.MiddleCenter;
            }
            return textStyle;
        }
    }

    /// <summary>
    /// 延迟 delay 秒后开始显示
    /// </summary>
    protected void InitState(float delay)
    {
        fDelay = delay;
        fStartTime = Time.time;
        // A positive delay starts in the waiting state; zero or negative shows at once.
        state = delay > 0 ? MSG_WAIT_TO_BEGIN : MSG_ACTIVE;
    }

    /// <summary>
    /// 消息底边（排开普通提示用）
    /// </summary>
    public float Bottom
    {
        get { return rPos.y + rPos.height; }
    }

    /// <summary>
    /// 给新消息让位：向上移动 value
    /// </summary>
    public float PosY
    {
        set
        {
            rPos.y -= value;
            // fStartY moves too, otherwise the next Action would recompute y from the old start
            // and undo the shift.
            fStartY -= value;
        }
    }

    /// <summary>
    /// 已显示时间占时长的比例（0~1）
    /// </summary>
    protected float Progress
    {
        // A zero or negative duration counts as finished; e.g. 0.3 s into a 1.2 s message gives
        // 0.25.
        get { return fDuration > 0 ? Mathf.Clamp01((Time.time - fStartTime) / fDuration) : 1f; }
    }

    public virtual int Action()
    {
        switch (state)
        {
            case MSG_WAIT_TO_BEGIN:
                // The countdown uses frame time, not fStartTime.
                fDelay -= Time.deltaTime;
                if (fDelay <= 0)
                {
                    // Goes through MSG_MODIFY instead of straight to active, so the caller sees
                    // MSG_MODIFY once and can reposition.
                    state = MSG_MODIFY;
                }
                break;
            case MSG_MODIFY:
                // The clock restarts here, so the waiting time is not counted against fDuration.
                fStartTime = Time.time;
                state = MSG_ACTIVE;
                break;
            case MSG_ACTIVE:
                float time = Time.time - fStartTime;
                if (time > fDuration)
                {
                    state = MSG_DIE;
                }
                else
                {
                    // E.g. 0.5 s in, y is 30 pixels above fStartY.
                    rPos.y = fStartY - time * RISE_SPEED;
                }
                break;
        }
        return state;
    }

    public virtual void Draw()
    {
    }

    /// <summary>
    /// 以名字区域为准放在血条（高 height）上方，水平居中；放不下时为 MSG_INACTIVE
    /// </summary>
    public virtual Rect CalculatePos(Rect nameRect, float height = 0)
    {
        nameRect.y -= height;
        // Centers horizontally: nameRect x 100 and width 80 with rPos width 40 give x 120.
        rPos.x = nameRect.x + (nameRect.width - rPos.width) * 0.5f;
        rPos.y = nameRect.y - rPos.height;
        fStartY = rPos.y;
        // Being off the top or left edge, or having zero size, marks the message MSG_INACTIVE.
        if (rPos.y <= 0 || rPos.x <= 0 || rPos.width == 0 || rPos.height == 0)
        {
            state = MSG_INACTIVE;
        }
        return rPos;
    }

    /// <summary>
    /// 用数字贴图画出 value，每个数字 w x h，按 scale 以左上角为准放大
    /// </summary>
    protected void DrawBattleNumber(int value, float scale, float x, float y, float w, float h, Texture2D[] digits)
    {
        if (digits == null)
            return;
        // The sign is dropped and only digits are drawn; digits is indexed by digit value, so it
        // needs ten entries.
        string s = Mathf.Abs(value).ToString();
        float dw = w * scale;
        float dh = h * scale;
        for (int i = 0; i < s.Length; i++)
        {
            Texture2D tex = digits[s[i] - '0'];
            if (tex != null)
            {
                // E.g. w 20 and scale 1.5 draw 305 with its digits at x, x+30 and x+60.
                GUI.DrawTexture(new Rect(x + i * dw, y, dw, dh), tex);
            }
        }
    }
}
