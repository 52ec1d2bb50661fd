/*
 * Shows a yes/no prompt whose outcome is delegated to an IGUIEvent handler passed in by the
 * caller. Init loads the layout, and Draw picks a one-button or two-button layout from the
 * showCancel flag. The buttons route through GUIEvent, which checks focus, input state and the
 * guide before playing the click sound and calling the handler. The handler, not this window,
 * decides when the prompt closes, unless no handler was given.
 */
using UnityEngine;

/// <summary>
/// 问答界面：显示一句询问，“确定”交给 IGUIEvent.ProcessOK，“取消”交给 ProcessCancel；
/// 没有处理者时两个按钮都只关闭本界面。
/// </summary>
public class QuestionGUI : IGUI
{
    /// <summary>
    /// These are local event ids, used only between Window and GUIEvent.
    /// </summary>
    private const int EVENT_OK = 0;
    private const int EVENT_CANCEL = 1;

    private GUIResource guiRes;
    private GuiData gdata;
    private IGUIEvent guiEvent;
    private string strContent;
    private bool isShowCancel;

    /// <summary>
    /// showCancel 为 false 时只有居中的“确定”按钮
    /// </summary>
    public QuestionGUI(string content, IGUIEvent events, bool showCancel)
    {
        strContent = content;
        guiEvent = events;
        isShowCancel = showCancel;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_QuestionGUI;
        guiRes = new GUIResource("QuestionGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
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
        guiEvent = null;
    }

    public void Action()
    {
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
        GUI.Label(guiRes.rects[11], strContent, CommonText.str24middleStyles[16]);

        // With a cancel button, OK and Cancel use their own rects; without one, a single OK button
        // uses a third rect.
        if (isShowCancel)
        {
            if (GUI.Button(guiRes.rects[3], "确定", CommonStyle.greenSquareBtnStyle))
            {
                GUIEvent(EVENT_OK);
                // Returning after OK stops the Cancel button from being drawn and handled in the
                // same pass, after the handler may already have closed the window.
                return;
            }
            if (GUI.Button(guiRes.rects[4], "取消", CommonStyle.bigGrayBtnStyle))
            {
                GUIEvent(EVENT_CANCEL);
            }
        }
        else if (GUI.Button(guiRes.rects[5], "确定", CommonStyle.greenSquareBtnStyle))
        {
            GUIEvent(EVENT_OK);
        }
    }

    public void GUIEvent(int eventType)
    {
        // Both buttons are ignored unless the prompt has focus, input is enabled and the guide
        // allows UI events.
        if (!gdata.isFocus || !Control.inputManager.GetState())
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        Control.audioManager.PlaySound("ui/anjian", 0f, 0f);

        // 处理者自己决定是否关闭本界面（ExitGameQuestion 关闭栈顶，EndFubenQuestion 关闭 id 1）
        switch (eventType)
        {
            case EVENT_OK:
                if (guiEvent != null)
                {
                    guiEvent.ProcessOK();
                }
                else
                {
                    // With no handler, both buttons just close the prompt by its fixed id.
                    Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
                }
                break;
            case EVENT_CANCEL:
                if (guiEvent != null)
                {
                    guiEvent.ProcessCancel();
                }
                else
                {
                    Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
                }
                break;
        }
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
