/*
 * Shows a titled text box with one close button. The title and body come from the constructor, and
 * Init builds the layout from the ShowDesGUI resource at that resource's own origin. Draw renders
 * through Window while the box is shown. GUIEvent closes the window only when it has focus, input
 * is on and the guide allows UI events.
 */
using UnityEngine;

/// <summary>
/// 帮助说明
/// </summary>
public class ShowDesGUI : IGUI
{
    private GUIResource guiRes;
    private GuiData gdata;

    // Data
    private string strTitle;
    private string strContent;

    public ShowDesGUI(string title, string content)
    {
        // Both strings are kept as given and drawn unchanged each frame. A null body simply draws
        // an empty label.
        this.strContent = content;
        this.strTitle = title;
    }

    public void Init()
    {
        this.gdata = new GuiData();
        this.gdata.isShow = false;
        this.gdata.id = GUIType.SHOW_DES;

        this.guiRes = new GUIResource("ShowDesGUI", true, 0, 0, false);
        this.gdata.width = this.guiRes.width;
        this.gdata.height = this.guiRes.height;
        this.gdata.x = this.guiRes.ox;
        this.gdata.y = this.guiRes.oy;
    }

    public void Open()
    {
        this.gdata.isShow = true;
    }

    public void Close()
    {
        // Close frees the resource and drops gdata. The null check in Draw then stops later frames
        // from drawing a closed window.
        if (null != guiRes)
        {
            guiRes.Free();
            guiRes = null;
        }

        gdata = null;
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
                GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
                this.Window(this.gdata.id);
                GUI.EndGroup();
            }
        }
    }

    private void Window(int windowID)
    {
        // 边框
        Graphics.DrawTextureWithPixBorder(this.guiRes.rects[2], this.guiRes.images[2], 60);
        // name
        GUI.Label(guiRes.rects[3], strTitle, CommonText.str24middleStyles[16]);

        // The whole body goes into one centered label in rect 89, with no scrolling, so long text
        // has to fit that rect.
        GUI.Label(guiRes.rects[89], strContent, CommonText.str20middleStyles[16]);

        if (GUI.Button(guiRes.rects[18], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(GUIEventType.CLOSE_GUI);
        }
    }

    public void SetGUIEvent(IGUIEvent events)
    {
    }

    public void GUIEvent(int eventType)
    {
        // Unlike SetupGUI, this gate asks inputManager.GetState() and does not record the event on
        // the guiManager.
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
            case GUIEventType.CLOSE_GUI:	// 关闭界面
                // Closes the window by its own id, GUIType.SHOW_DES, which Init set.
                Control.guiManager.CloseGUI(this.gdata.id);
                break;
            default:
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
        return this.gdata;
    }
    public void SetGUIResourceList()
    {
        // Registers this window's resource in the manager's shared list.
        Control.guiManager.guiResources.Add(this.guiRes);
    }
}
