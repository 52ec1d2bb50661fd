/*
 * Presents touch and mouse through one interface. When no finger is down, GetTouch builds a Touch
 * from the left mouse button, and every position is flipped into GUI coordinates. Update reads
 * only the first touch each frame and records where it began, for click detection. While a drag
 * that started inside the joystick area is active, Update turns its offset into the static
 * joystick vector. The areas are sized in Awake from the fight scale, and the joystick exists only
 * between SetJoystickObject(true) and SetJoystickObject(false).
 */
using UnityEngine;

/// <summary>
/// 输入管理器：把鼠标和触摸统一成 GUI 坐标（左上角为原点的屏幕像素），并处理战斗中的移动摇杆。
/// 没有触摸时，鼠标当作一个手指。
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// 移动摇杆：position 为 -1~1 的偏移，x 向右，y 向上；松开时为 0
    /// </summary>
    public class Joystick
    {
        public Vector2 position = Vector2.zero;
        public Vector2 basePos;             //按下的位置（GUI坐标）
        public bool isDrag;                 //是否正在拖动
    }

    /// <summary> 摇杆，战斗中本地玩家出生后才有 </summary>
    public static Joystick moveJoystick;

    /// <summary> 本次按下是否落在摇杆区域内 </summary>
    public static bool isInLimitArea;

    /// <summary> 技能按钮区域（GUI坐标） </summary>
    public static Rect rectSkillShow;

    /// <summary> 摇杆区域（GUI坐标） </summary>
    public static Rect rectJoystickArea;

    /// <summary> 摇杆最大拖动半径（设计分辨率像素） </summary>
    private const float JOYSTICK_RADIUS = 100f;

    /// <summary> 按下到松开移动超过这个距离（像素）算拖动，不算点击 </summary>
    private const float CLICK_MOVE_LIMIT = 20f;

    /// <summary>
    /// GUI position of the last press, compared on release by GetMouseButtonUpToMove.
    /// </summary>
    private Vector2 pressPos;

    void Awake()
    {
        float s = Utils.fightGUIScale;
        // Design size 512x432, anchored to the bottom corners; with fight scale 1.5 on a 1080-high
        // screen both areas start at y 1080 - 648 = 432.
        rectJoystickArea = new Rect(0f, Screen.height - 432f * s, 512f * s, 432f * s);
        rectSkillShow = new Rect(Screen.width - 512f * s, Screen.height - 432f * s, 512f * s, 432f * s);
    }

    /// <summary>
    /// 输入是否可用：输入管理器打开，且没有正在拖动摇杆
    /// </summary>
    public bool GetState()
    {
        return enabled && (moveJoystick == null || !moveJoystick.isDrag);
    }

    private static Vector2 ToGUI(Vector2 screenPos)
    {
        // Screen input has y rising from the bottom, while GUI y grows downward from the top.
        return new Vector2(screenPos.x, Screen.height - screenPos.y);
    }

    /// <summary>
    /// 当前鼠标（或第一个手指）的 GUI 坐标
    /// </summary>
    public Vector2 ScaledScreenMousePosition
    {
        get
        {
            if (Input.touchCount > 0)
            {
                return ToGUI(Input.GetTouch(0).position);
            }
            Vector3 pos = Input.mousePosition;
            return ToGUI(new Vector2(pos.x, pos.y));
        }
    }

    public bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public bool GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }

    public bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    /// <summary>
    /// 手指数；没有触摸而鼠标左键按下、按住或松开时算一个
    /// </summary>
    public int GetTouchCount()
    {
        if (Input.touchCount > 0)
            return Input.touchCount;
        // The mouse counts as one finger only while the left button is pressed, held or released
        // this frame.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            return 1;
        return 0;
    }

    public Touch GetTouch(int index)
    {
        if (Input.touchCount > 0)
            return Input.GetTouch(index);

        Touch touch = new Touch();
        touch.fingerId = 0;
        Vector3 pos = Input.mousePosition;
        touch.position = new Vector2(pos.x, pos.y);
        // A simulated mouse touch never reports Moved; a held button, and also no button at all,
        // give Stationary. That is why Update handles Moved and Stationary alike.
        if (Input.GetMouseButtonDown(0))
            touch.phase = TouchPhase.Began;
        else if (Input.GetMouseButtonUp(0))
            touch.phase = TouchPhase.Ended;
        else
            touch.phase = TouchPhase.Stationary;
        return touch;
    }

    /// <summary>
    /// 第 index 个手指的 GUI 坐标
    /// </summary>
    public Vector2 GetScaledTouchPos(int index)
    {
        return ToGUI(GetTouch(index).position);
    }

    /// <summary>
    /// 打开或关闭移动摇杆
    /// </summary>
    public void SetJoystickObject(bool ok)
    {
        if (ok)
        {
            // Keeps an existing joystick along with its drag state.
            if (moveJoystick == null)
                moveJoystick = new Joystick();
        }
        else
        {
            moveJoystick = null;
            isInLimitArea = false;
        }
    }

    /// <summary>
    /// 本帧松开，且按下后没有拖动（点击地面移动）
    /// </summary>
    public bool GetMouseButtonUpToMove()
    {
        if (GetTouchCount() == 0 || GetTouch(0).phase != TouchPhase.Ended)
            return false;
        // The threshold scales with Utils.scaleX: at 1.5, a release within 30 px of the press
        // counts as a click.
        return Vector2.Distance(pressPos, GetScaledTouchPos(0)) <= CLICK_MOVE_LIMIT * Utils.scaleX;
    }

    void Update()
    {
        if (GetTouchCount() == 0)
            return;

        Touch touch = GetTouch(0);
        Vector2 pos = ToGUI(touch.position);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                // pressPos and isInLimitArea are updated on every press, even when the joystick
                // does not start.
                pressPos = pos;
                isInLimitArea = rectJoystickArea.Contains(pos);
                // 有界面打开时（结算、复活等）点击留给界面，不拖动摇杆
                if (moveJoystick != null && isInLimitArea && !Control.guiManager.IsHaveOpenGUI())
                {
                    moveJoystick.basePos = pos;
                    moveJoystick.isDrag = true;
                    moveJoystick.position = Vector2.zero;
                }
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (moveJoystick != null && moveJoystick.isDrag)
                {
                    float radius = JOYSTICK_RADIUS * Utils.fightGUIScale;
                    // Y is reversed so dragging up gives positive y. Example with radius 150: 90
                    // right and 120 up gives (0.6, 0.8), length 1, kept as is; 300 right gives (2,
                    // 0), clamped to (1, 0).
                    Vector2 offset = new Vector2((pos.x - moveJoystick.basePos.x) / radius, (moveJoystick.basePos.y - pos.y) / radius);
                    float length = offset.magnitude;
                    if (length > 1f)
                        offset = new Vector2(offset.x / length, offset.y / length);
                    moveJoystick.position = offset;
                }
                break;
            default:
                // Ended and Canceled release the stick and zero its offset.
                if (moveJoystick != null)
                {
                    moveJoystick.isDrag = false;
                    moveJoystick.position = Vector2.zero;
                }
                break;
        }
    }
}
