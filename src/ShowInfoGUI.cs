/*
 * Shows a message box centered on the screen with a single OK button. Either constructor supplies
 * the text. A handler can be attached with SetGUIEvent; OK and cancel are then passed to that
 * handler, and without one the top window is closed through the manager. Close releases the
 * resource and drops both gdata and the handler.
 */
using UnityEngine;

/// <summary>
/// 信息提示界面
/// </summary>
public class ShowInfoGUI : IGUI
{
    // GUI数据
    private GUIResource guiRes;
    private GuiData gdata;
    private IGUIEvent guiEvent;
    private string strContent;
    
    public ShowInfoGUI(Texture2D theimg, string content, string title)
    {
        strContent = content;
    }

    public ShowInfoGUI(bool isSuccess, string content, string title)
    {
        strContent = content;
    }

    public void Init()
    {
        this.gdata = new GuiData();
        this.gdata.isShow = false;
        this.gdata.id = GUIType.SHOW_INFO;
        this.guiRes = new GUIResource("ShowInfoGUI", true, 0, 0, false);

        this.gdata.width = this.guiRes.width;
        this.gdata.height = this.guiRes.height;
        // Centers the box on the screen. With a 1280-wide screen and a 400-wide resource, x is
        // (1280 - 400) / 2 = 440.
        this.gdata.x = (Screen.width - this.gdata.width) / 2.0f;
        this.gdata.y = (Screen.height - this.gdata.height) / 2.0f;
    }

    public void Open()
    {
        this.gdata.isShow = true;
    }

    public void Close()
    {
        if (null != this.guiRes)
        {
            this.guiRes.Free();
            this.guiRes = null;
        }

        this.gdata = null;

        // Dropping the handler means a reopened instance closes itself on OK until SetGUIEvent is
        // called again.
        this.guiEvent = null;
    }

    public void Action()
    {
    }

    public void Draw()
    {
        if (null != this.gdata)
        {
            if (this.gdata.isShow)
            {
                GUI.BeginGroup(new Rect(this.gdata.x, this.gdata.y, this.gdata.width, this.gdata.height));
                this.Window(this.gdata.id);
                GUI.EndGroup();
            }
        }
    }

    private void Window(int windowID)
    {
        // gdata is null after Close, and returning here then skips all drawing.
        if (null == gdata)
        {
            return;
        }

        Graphics.DrawTextureWithPixBorder(this.guiRes.rects[2], this.guiRes.images[2], 20);

        // 按钮
        if (GUI.Button(guiRes.rects[3], "确定", CommonStyle.greenSquareBtnStyle))
        {
            // Returns right after the click, so the label is not drawn in the same pass that
            // handled OK.
            GUIEvent(GUIEventType.SHOW_INFO_OK);
            return;
        }

        // 文本
        GUI.Label(guiRes.rects[11], strContent, CommonText.str24middleStyles[16]);
    }

    public void SetGUIEvent(IGUIEvent events)
    {
        // The handler replaces the default close behavior for both OK and cancel.
        this.guiEvent = events;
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

        // 音效
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            // No button in Window sends this value. It runs only when SHOW_INFO_CANCEL is passed
            // in from elsewhere.
            case GUIEventType.SHOW_INFO_CANCEL:	// 关闭界面
                {
                    if (null != guiEvent)
                    {
                        this.guiEvent.ProcessCancel();
                    }
                    else
                    {
                        // CloseGUI is called without an id here, while the other windows pass
                        // their own id.
                        Control.guiManager.CloseGUI();
                    }
                }
                break;
            case GUIEventType.SHOW_INFO_OK: // 关闭界面
                {
                    if (null != guiEvent)
                    {
                        this.guiEvent.ProcessOK();
                    }
                    else
                    {
                        Control.guiManager.CloseGUI();
                    }
                }
                break;
            default:
                break;
        }
    }

    public void SetFoucs(bool ok)
    {
        this.gdata.isFocus = ok;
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
        return this.gdata;
    }
    public void SetGUIResourceList()
    {
    }
}
