/*
 * Implements an image button with a circular hit area that is polled once per frame with its
 * screen rectangle. Update forwards to the touch logic only while the button is enabled, and
 * UpdatePc is the mouse version of the same logic. A press inside the circle reports one click.
 * With needTouchClick set, a held press reports another click every TOUCH_CLICK_INTER seconds, and
 * releasing flips the open/close status of a choice button. Draw picks its image from the same
 * isClick and status fields that the update methods change, so a frame's update should run before
 * that frame is drawn.
 */
using ComponentEngine;
using ComponentEngine.Common;
using ComponentEngine.Managers;
using UnityEngine;

public class Button
{
    //按钮类型
    public static int TYPE_NORMAL = 0;  //一般按钮（按下去变化成另外一张图片）
    public static int TYPE_CHOICE = 1;  //选择按钮（按下去是两种状态）
    /// <summary>
    /// While enabled, Draw has no branch for this type, so it shows nothing then; only the disabled
    /// path draws upImage.
    /// </summary>
    public static int TYPE_NULL = 2;    //空按钮（一直显示一张图片）

    //按钮状态
    public static int STATUS_OPEN = 1;  //开状态
    public static int STATUS_CLOSE = 2; //关状态
    /// <summary>
    /// Each repeat restarts the timer from the current frame time. Example: a hold lasting 0.4 s
    /// past the first held frame fires repeats near 0.18 s and 0.36 s.
    /// </summary>
    const float TOUCH_CLICK_INTER = 0.18f; //轻触模式下每帧的时间间隔
    private GUIStyle style; //鼠标经过时显示的样式
    private int type;       //按钮类型
    private int status;		//当type为TYEP_CHOICE时的状态
    private int fontSize;	//按钮上文字的大小
    private Texture2D upImage;   //未被按下时的图片
    private Texture2D downImage; //被按下时的图片
    private bool isEnable;  // 是否有效
    private bool isClick;	//是否被按下
    private float fStartTime;   //给轻触模式下每帧间隔计时用的
    /// <summary>
    /// Cleared on every new press and on release, so the repeat timer starts on the first held
    /// frame after a press, not at the press itself.
    /// </summary>
    private bool hadRecordTouchTime; //给轻触模式下每帧间隔计时用的
    public bool needTouchClick = false;
    /// <summary>
    /// Reused by IsPointInCircleRect on every call instead of a local variable.
    /// </summary>
    private Vector2 pivot;//圆形的中心点
    /// <summary>
    /// Starts enabled, open and not pressed; the images are kept by reference until Free clears
    /// them.
    /// </summary>
    public Button(int btnType, Texture2D upImg, Texture2D downImg, bool needTouchClick = false)
    {
        type = btnType;
        upImage = upImg;
        downImage = downImg;
        status = STATUS_OPEN;
        isEnable = true;
        isClick = false;
        this.needTouchClick = needTouchClick;
    }

    public void SetEnable(bool ok)
    {
        isEnable = ok;
    }

    /// <summary>
    /// true maps to STATUS_OPEN and false to STATUS_CLOSE; Draw reads status only for choice
    /// buttons.
    /// </summary>
    public void SetStatus(bool status)
    {
        if (status)
        {
            this.status = STATUS_OPEN;
        }
        else
        {
            this.status = STATUS_CLOSE;
        }
    }

    /// <summary>
    /// Returns true on frames that count as a click; a disabled button returns false and its
    /// pressed state is left as it was.
    /// </summary>
    public bool Update(Rect rect)
    {
        if (isEnable)
        {
            return UpdateMobile(rect);
        }
        return false;
    }

    //判断这个点是否在圆形的按钮之内
    private bool IsPointInCircleRect(Rect rect, Vector2 point)
    {
        // The radius is half the width, so a rect that is not square is tested against a circle
        // sized by its width. Example: rect (0,0,100,100) with point (90,50) gives distance 40,
        // which is under 50, so the point hits.
        pivot.x = rect.x + rect.width * 0.5f;
        pivot.y = rect.y + rect.height * 0.5f;
        return Vector2.Distance(point, pivot) < rect.width * 0.5f;
    }

    // 电脑上使用按钮的逻辑
    public bool UpdatePc(Rect rect)
    {
        bool bClick = false;
        Vector2 screenPos = Control.inputManager.ScaledScreenMousePosition;
        // A press outside the circle clears isClick, so a later hold cannot repeat clicks.
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            if (IsPointInCircleRect(rect, screenPos))
            {
                isClick = true;
                bClick = true;
                hadRecordTouchTime = false;
            }
            else
            {
                isClick = false;
            }
        }
        else if (Control.inputManager.GetMouseButtonUp(0))
        {
            // A choice button toggles on release only when the pointer is still inside the circle;
            // isClick is cleared either way.
            if (IsPointInCircleRect(rect, screenPos) && type == TYPE_CHOICE)
            {
                status = status == STATUS_OPEN ? STATUS_CLOSE : STATUS_OPEN;
            }
            hadRecordTouchTime = false;
            isClick = false;
        }
        else if (Control.inputManager.GetMouseButton(0) && needTouchClick && isClick)
        {
            // The first held frame only records the start time; a click is reported once the
            // interval has passed since then.
            if (hadRecordTouchTime == false)
            {
                fStartTime = Time.time;
                hadRecordTouchTime = true;
            }

            if ((Time.time - fStartTime) >= TOUCH_CLICK_INTER)
            {
                fStartTime = Time.time;
                bClick = true;
            }
        }
        return bClick;
    }

    // 手机上使用按钮的逻辑
    public bool UpdateMobile(Rect rect)
    {
        bool bClick = false;
        // Every touch is checked, and any touch inside the circle that is still down keeps the
        // press alive.
        int iTouchCount = Control.inputManager.GetTouchCount();
        if (iTouchCount > 0)
        {
            bool bCheckTouchEnd = true;
            for (int i = 0; i < iTouchCount; i++)
            {
                Touch t = Control.inputManager.GetTouch(i);
                Vector2 scaledScreenPos = Control.inputManager.GetScaledTouchPos(i);
                if (IsPointInCircleRect(rect, scaledScreenPos))
                {
                    switch (t.phase)
                    {
                        case TouchPhase.Began:
                            // Only a Began while not pressed reports a click, so a second finger
                            // landing on the button does not click again.
                            if (isClick == false)
                            {
                                isClick = true;
                                bClick = true;
                                hadRecordTouchTime = false;
                            }
                            bCheckTouchEnd = false;
                            break;
                        case TouchPhase.Ended:
                            // An ended touch sets isEnable back to true and leaves bCheckTouchEnd
                            // true, so the release branch below can run in the same frame.
                            isEnable = true;
                            break;
                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            {
                                if (needTouchClick && isClick)
                                {
                                    if (hadRecordTouchTime == false)
                                    {
                                        fStartTime = Time.time;
                                        hadRecordTouchTime = true;
                                    }

                                    if ((Time.time - fStartTime) >= TOUCH_CLICK_INTER)
                                    {
                                        fStartTime = Time.time;
                                        bClick = true;
                                    }
                                }
                                bCheckTouchEnd = false;
                                break;
                            }
                    }
                }
            }

            // Reached when no touch inside the circle is in Began, Moved or Stationary, which
            // counts as the press ending; a choice button toggles here only when it was pressed.
            if (bCheckTouchEnd && isClick)
            {
                isClick = false;
                if (type == TYPE_CHOICE)
                {
                    status = status == STATUS_OPEN ? STATUS_CLOSE : STATUS_OPEN;
                }
            }

        }
        else
        {
            // With no touches at all, the press is dropped without toggling a choice button.
            isClick = false;
        }

        return bClick;
    }

    public void Draw(Rect rect, string strContent)
    {
        if (isEnable)
        {
            if (type == TYPE_NORMAL)		//一般按钮
            {
                // A normal button shows downImage while pressed; upImage is drawn only when it is
                // set.
                if (isClick)
                    GUI.DrawTexture(rect, downImage);
                else
                    if (upImage)
                        GUI.DrawTexture(rect, upImage);
                //按钮上显示文字
                if (strContent != null && style != null)
                {
                    // Centres the text as if each character were fontSize wide. Example: rect x
                    // 100, width 200 and four characters at 20 give x = 100 + (200 - 80) / 2 =
                    // 160.
                    float x = rect.x + (rect.width - strContent.Length * fontSize) / 2;//这里计算控制横坐标
                    float y = rect.y + (rect.height - fontSize) / 2;//这里计算控制纵坐标
                    GUI.Label(new Rect(x, y, rect.width, rect.height), strContent, style);
                }
            }
            else if (type == TYPE_CHOICE)			//选择性按钮
            {
                if (status == STATUS_OPEN)
                    GUI.DrawTexture(rect, upImage);
                else
                    GUI.DrawTexture(rect, downImage);
            }
        }
        else
        {
            // A disabled button of any type shows upImage and its label, with no pressed feedback.
            GUI.DrawTexture(rect, upImage);
            if (strContent != null && style != null)
            {
                float x = rect.x + (rect.width - strContent.Length * fontSize) / 2;//这里计算控制横坐标
                float y = rect.y + (rect.height - fontSize) / 2;//这里计算控制纵坐标
                GUI.Label(new Rect(x, y, rect.width, rect.height), strContent, style);
            }
        }
    }

    /// <summary>
    /// Drops only the texture references; type, status and the input fields are kept.
    /// </summary>
    public void Free()
    {
        upImage = null;
        downImage = null;
    }
}
