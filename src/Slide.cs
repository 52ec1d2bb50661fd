/*
 * Turns press, drag and release input inside a screen rectangle into a scroll offset along one
 * axis. The offset is kept between 0 and minus the content's overflow. The owner calls Update each
 * frame, draws with CurrSlidePos and checks IsClick before acting on a button. A press inside the
 * rectangle starts a drag and holding moves the offset. A release may snap to a page; otherwise an
 * automatic slide moves toward its target.
 */
using UnityEngine;

/// <summary>
/// 拖动滑动列表：在区域内按下并拖动时改变滑动位置，位置为 0 到 -(MaxLength - 区域长度)。
/// 列表内容按 CurrSlidePos 偏移后画出（见 OffsetRect）。
/// </summary>
public class Slide
{
    private const float CLICK_DISTANCE = 10f;   //拖动超过此距离（设计单位）不再算点击

    private Rect rect;                  //滑动区域
    private InputManager input;
    private float fPageSize;            //大于 0 时松手后对齐到整页，-1 不对齐
    private SlideType type;
    private float fSpeed;               //自动滑动（对齐、SlideTo）的速度，像素/秒

    private float fCurrPos;
    private float fTargetPos;
    private bool isAutoSlide;
    private bool isDrag;
    private bool isMoved;
    /// <summary>
    /// The press position is kept only to tell a drag from a click. The last position makes each
    /// frame add just that frame's movement.
    /// </summary>
    private float fStartInput;
    private float fLastInput;

    public float MaxLength;             //列表内容的总长度
    public bool Enable = true;

    public Slide(Rect rect, InputManager input, float pageSize = -1f, SlideType type = SlideType.LeftRight, float speed = 1000f)
    {
        this.rect = rect;
        this.input = input;
        this.fPageSize = pageSize;
        this.type = type;
        this.fSpeed = speed;
    }

    public float CurrSlidePos
    {
        get { return fCurrPos; }
    }

    /// <summary>
    /// 本次按下没有拖动，可以算作点击
    /// </summary>
    public bool IsClick
    {
        // True before any press, and false from the moment movement passes the threshold until the
        // next press inside the area.
        get { return !isMoved; }
    }

    /// <summary>
    /// 自动滑动到指定位置
    /// </summary>
    public void SlideTo(float pos)
    {
        fTargetPos = pos;
        isAutoSlide = true;
    }

    public void Update()
    {
        // Disabling also ends a drag in progress, so the later release neither snaps nor changes
        // IsClick.
        if (!Enable || input == null)
        {
            isDrag = false;
            return;
        }

        Vector2 mouse = input.ScaledScreenMousePosition;
        float fInput = type == SlideType.UpDown ? mouse.y : mouse.x;
        if (input.GetMouseButtonDown(0))
        {
            if (rect.Contains(mouse))
            {
                isDrag = true;
                isMoved = false;
                isAutoSlide = false;
                fStartInput = fInput;
                fLastInput = fInput;
            }
        }
        else if (isDrag && input.GetMouseButton(0))
        {
            fCurrPos += fInput - fLastInput;
            fLastInput = fInput;
            if (Mathf.Abs(fInput - fStartInput) > CLICK_DISTANCE * GUIManager.scaleUIX)
            {
                isMoved = true;
            }
        }
        else if (isDrag)
        {
            isDrag = false;
            if (fPageSize > 0)
            {
                // With page 300 and position -420, round(-1.4) = -1 gives target -300.
                SlideTo(Mathf.RoundToInt(fCurrPos / fPageSize) * fPageSize);
            }
        }
        else if (isAutoSlide)
        {
            float step = fSpeed * Time.deltaTime;
            // The slide lands exactly on the target once it is within one frame's step. Speed 1000
            // at 0.016 seconds moves 16 per frame.
            if (Mathf.Abs(fTargetPos - fCurrPos) <= step)
            {
                fCurrPos = fTargetPos;
                isAutoSlide = false;
            }
            else
            {
                fCurrPos += fTargetPos > fCurrPos ? step : -step;
            }
        }

        float viewLength = type == SlideType.UpDown ? rect.height : rect.width;
        // Content 1000 long in a 400 view allows -600 to 0. Content shorter than the view pins the
        // position at 0.
        float minPos = Mathf.Min(0f, viewLength - MaxLength);
        fCurrPos = Mathf.Clamp(fCurrPos, minPos, 0f);
    }

    /// <summary>
    /// 区域平移 offset，宽高再加 addWidth、addHeight
    /// </summary>
    public static Rect OffsetRect(Rect rect, Vector2 offset, float addWidth = 0f, float addHeight = 0f)
    {
        return new Rect(rect.x + offset.x, rect.y + offset.y, rect.width + addWidth, rect.height + addHeight);
    }
}
