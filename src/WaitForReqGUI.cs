using UnityEngine;

/// <summary>
/// 等待响应界面：挡住其它界面的操作，直到对应的回调到来。
/// 类型 1 等待设备（支付）回调，类型 2 等待服务器回复；超时后自行关闭并提示。
/// </summary>
public class WaitForReqGUI : IGUI
{
    /// <summary>
    /// Any type other than this one, including 2, gets the server wording both here and in the
    /// timeout tip.
    /// </summary>
    private const int WAIT_DEVICE = 1;

    /// <summary>
    /// 等待上限（秒，不受 timeScale 影响）
    /// </summary>
    private const float MAX_WAIT_TIME = 30f;

    private GUIResource guiRes;
    private GuiData gdata;
    private int iWaitType;
    private string strTips;
    private float fStartTime;

    /// <summary>
    /// tips 为空时按类型显示默认文字
    /// </summary>
    public WaitForReqGUI(int type, string tips = null)
    {
        iWaitType = type;
        strTips = tips;
        if (string.IsNullOrEmpty(strTips))
        {
            strTips = type == WAIT_DEVICE ? "正在处理,请稍候" : "正在连接服务器,请稍候";
        }
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_WaitForReqGUI;
        guiRes = new GUIResource("WaitForReqGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        // The timeout and the dot animation both count from this moment, so Init has to run when
        // the wait begins, not when it is drawn.
        fStartTime = Time.realtimeSinceStartup;
    }

    public void Open()
    {
        gdata.isShow = true;
    }

    public void Close()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
    }

    /// <summary>
    /// 回调到来：类型与等待的类型相同时关闭本界面
    /// </summary>
    public void CallBack(int type)
    {
        // Close clears gdata, so a late or repeated callback after closing does nothing, and a
        // callback of another type never closes this wait.
        if (gdata == null || type != iWaitType)
        {
            return;
        }
        Control.guiManager.CloseGUI(gdata.id);
    }

    public void Action()
    {
        if (gdata == null)
        {
            return;
        }
        if (Time.realtimeSinceStartup - fStartTime > MAX_WAIT_TIME)
        {
            Control.guiManager.CloseGUI(gdata.id);
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, iWaitType == WAIT_DEVICE ? "操作超时,请稍后再试" : "连接服务器超时,请稍后再试"));
        }
    }

    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            Window(gdata.id);
            GUI.EndGroup();
        }
    }

    private void Window(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[2], guiRes.images[2], 20);
        // 每 0.5 秒多一个点，循环显示 0 到 3 个点
        int dots = (int)((Time.realtimeSinceStartup - fStartTime) * 2f) % 4;
        // For example, 1.7 seconds in gives 3.4, so 3 dots; 2.1 seconds gives 4.2, which wraps to
        // 0 dots.
        GUI.Label(guiRes.rects[3], strTips + new string('.', dots), CommonText.str24middleStyles[0]);
    }

    public void GUIEvent(int eventType)
    {
    }

    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
    }

    public int CurrentClickButton()
    {
        return 0;
    }

    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {
    }

    public GuiData GetGUIData()
    {
        return gdata;
    }

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
}
