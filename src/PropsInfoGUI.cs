/*
 * Shows a modal item detail panel built from a GUIResource layout. Init loads the layout and
 * computes the panel's screen rectangle, Draw renders the icon, quality frame, name and
 * description inside a group, and Action closes the panel on a click outside that rectangle. Both
 * the close button and the outside click go through GUIEvent, which acts only when the panel has
 * focus and both input and the guide allow it.
 */
using UnityEngine;

/// <summary>
/// 物品详情：图标（按品质加底框）、名称（按品质着色）与描述。点关闭按钮或框外任意处关闭。
/// 图标由打开者持有，本界面不释放。
/// </summary>
public class PropsInfoGUI : IGUI
{
    private GUIResource guiRes;
    private GuiData gdata;
    private Texture2D texIcon;
    private string strDes;
    private string strName;
    private int iQuality;
    private Rect outRect;

    /// <summary>
    /// The quality is stored as given and only clamped in Init, so Init has to run before Draw
    /// indexes with it.
    /// </summary>
    public PropsInfoGUI(Texture2D icon, string des, string name, short quality)
    {
        texIcon = icon;
        strDes = des;
        strName = name;
        iQuality = quality;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_PropsInfoGUI;
        guiRes = new GUIResource("PropsInfoGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        // Clamping keeps the quality a valid index into the background array; for example, 9 with
        // a six-entry array becomes 5. The same value also selects the name style in Window.
        iQuality = Mathf.Clamp(iQuality, 0, CommonTexture2.PropsColorBGSquare.Length - 1);

        // 框的屏幕位置，用来判断是否点在框外
        outRect = guiRes.rects[2];
        // The rects are relative to the group started in Draw, while the mouse position is in
        // screen space, so the group origin is added once here.
        outRect.x += gdata.x;
        outRect.y += gdata.y;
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
        texIcon = null;
    }

    public void Action()
    {
        // Only the focused panel reacts, so a click meant for a window opened above it does not
        // close this one.
        if (gdata != null && gdata.isFocus && Control.inputManager.GetMouseButtonDown(0))
        {
            if (!outRect.Contains(Control.inputManager.ScaledScreenMousePosition))
            {
                GUIEvent(GUIEventType.CLOSE_GUI);
            }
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
        GUI.DrawTexture(guiRes.rects[3], CommonTexture2.PropsColorBGSquare[iQuality]);
        if (texIcon != null)
        {
            GUI.DrawTexture(guiRes.rects[3], texIcon);
        }
        GUI.Label(guiRes.rects[4], strName, CommonText.str24leftStyles[iQuality]);
        GUI.Label(guiRes.rects[5], strDes, CommonText.str20leftStyles[16]);

        if (GUI.Button(guiRes.rects[18], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(GUIEventType.CLOSE_GUI);
        }
    }

    public void GUIEvent(int eventType)
    {
        // Events are ignored while the panel lacks focus, while input is disabled, and while the
        // guide blocks UI events.
        if (!gdata.isFocus || !Control.inputManager.GetState())
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        // Only event ids below EVENT_DELAY_LINE play the click sound.
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case GUIEventType.CLOSE_GUI:
                Control.guiManager.CloseGUI(gdata.id);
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
