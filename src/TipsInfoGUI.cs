/*
 * Shows one message box for a fixed number of real-time seconds, counted from Init. Action closes
 * it through the GUI manager once the time is up, and Draw fades it out over the last FADE_TIME
 * seconds. A focusable tip also closes early when the box is clicked. Close frees the resources
 * and calls the optional callback, clearing it first so it runs at most once.
 */
using UnityEngine;

/// <summary>
/// 小提示：显示一句话，到时（秒，不受 timeScale 影响）淡出并关闭，关闭时调用回调。
/// focus 为 true 时提示取得焦点，点击提示可提前关闭；为 false 时提示不接收操作。
/// </summary>
public class TipsInfoGUI : IGUI
{
    public delegate void CloseEvent();

    private const int EVENT_CLOSE = 0;

    /// <summary>
    /// 结束前淡出的时长（秒）
    /// </summary>
    private const float FADE_TIME = 0.3f;

    /// <summary>
    /// Init reads these two fields, so a derived class can set its own id and resource name before
    /// Init runs.
    /// </summary>
    protected int iGuiId = GUIDef.GUI_TipsInfoGUI;
    protected string strResName = "TipsInfoGUI";

    private GUIResource guiRes;
    private GuiData gdata;
    private float fShowTime;
    private float fStartTime;
    private string strContent;
    private bool isFocusTips;
    private CloseEvent closeEvent;

    public TipsInfoGUI(float time, string content, bool focus = true, CloseEvent close = null)
    {
        fShowTime = time;
        strContent = content;
        isFocusTips = focus;
        closeEvent = close;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = iGuiId;
        guiRes = new GUIResource(strResName, true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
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

        // 回调只调用一次
        if (closeEvent != null)
        {
            // The field is cleared before the call, so a Close reached again from inside the
            // callback finds nothing to call.
            CloseEvent close = closeEvent;
            closeEvent = null;
            close();
        }
    }

    public void Action()
    {
        // gdata is checked because Close sets it to null; a show time of zero or less closes the
        // tip on the first Action.
        if (gdata != null && Time.realtimeSinceStartup - fStartTime >= fShowTime)
        {
            Control.guiManager.CloseGUI(gdata.id);
        }
    }

    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            Color color = GUI.color;
            // The alpha factor is the remaining time / 0.3, clamped to 0..1. With a 2 s show time,
            // at 1.85 s it is 0.15 / 0.3 = 0.5, and before the last 0.3 s it stays 1.
            float left = fShowTime - (Time.realtimeSinceStartup - fStartTime);
            GUI.color = new Color(color.r, color.g, color.b, color.a * Mathf.Clamp01(left / FADE_TIME));
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            Window(gdata.id);
            GUI.EndGroup();
            // Restoring the saved color keeps the fade from affecting GUIs drawn afterwards.
            GUI.color = color;
        }
    }

    private void Window(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[2], guiRes.images[2], 20);
        MyGUI.Label(guiRes.rects[3], strContent, CommonText.str24middleStyles[0]);

        if (isFocusTips && GUI.Button(guiRes.rects[2], string.Empty, GUIStyle.none))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        switch (eventType)
        {
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
        }
    }

    /// <summary>
    /// 不取焦点的提示始终没有焦点
    /// </summary>
    public void SetFoucs(bool ok)
    {
        // Because GUIEvent requires isFocus, this also keeps non-focusable tips from reacting to
        // any event.
        gdata.isFocus = ok && isFocusTips;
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
