/*
 * Draws the treasure-dig window with IMGUI. For each of the two buttons it shows either a free
 * label with the remaining free count or a currency icon with a price, based on the counters in
 * DigManager. Clicks go through GUIEvent, which drops them unless the window has focus, input is
 * enabled and the guide allows UI events; accepted clicks either close the window or hand off to
 * DigManager. Close frees the layout and nulls gdata, after which Draw and Action do nothing.
 */
using UnityEngine;

/// <summary>
/// 挖宝界面：挖宝一次、挖宝十次，免费次数用完后显示价格。挖宝结果由 DigManager 打开对应界面展示。
/// </summary>
public class DigGUI : IGUI
{
    private const int EVENT_CLOSE = 0;
    private const int EVENT_ONE_DIG = 1;
    private const int EVENT_TEN_DIG = 2;
    /// <summary>
    /// 葫芦动画每秒播放的帧数
    /// </summary>
    private const float DIG_SPEED = 5.0f;

    private GUIResource guiRes;
    private GuiData gdata;
    private float fShowInter;
    private int iShowIndex;

    public DigGUI()
    {
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_DigGUI;
        // The layout resource supplies the window's position and size, plus the numbered rects and
        // images that Window draws with.
        guiRes = new GUIResource("DigGUI", true, -1, -1, false);
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.isDrawEconomic = true;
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

    public void Action()
    {
        if (gdata != null && gdata.isFocus)
        {
            // fShowInter accumulates frames as a float. At 5 frames per second, after 1.3 seconds
            // it is 6.5, which gives frame 6 modulo the texture count. It only grows while
            // focused, so the gourd pauses when another window takes focus.
            fShowInter += Time.deltaTime * DIG_SPEED;
            iShowIndex = (int)fShowInter % CommonTexture2.DigShowTexs.Length;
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
        Graphics.DrawTextureWithPixBorder(guiRes.rects[1], guiRes.images[1], 60);
        GUI.Label(guiRes.rects[2], "挖  宝", CommonText.str30middleStyles[0]);
        GUI.DrawTexture(guiRes.rects[3], CommonTexture2.DigShowTexs[iShowIndex]);
        GUI.Label(guiRes.rects[4], "挖宝可随机获得珍稀道具", CommonText.str20middleStyles[16]);

        // 免费次数用完后按钮上显示货币图标和价格，否则显示“免费”
        if (DigManager.iOneDigTime >= DigManager.iFreeOneDigTime)
        {
            if (GUI.Button(guiRes.rects[11], string.Empty, CommonStyle.orangeSquareBtnStyle))
            {
                GUIEvent(EVENT_ONE_DIG);
            }
            GUI.DrawTexture(guiRes.rects[13], guiRes.images[13]);
            GUI.Label(guiRes.rects[15], DigManager.iOneDigPrice.ToString(), CommonText.str30rightStyles[0]);
        }
        else
        {
            if (GUI.Button(guiRes.rects[11], "免费", CommonStyle.orangeSquareBtnStyle))
            {
                GUIEvent(EVENT_ONE_DIG);
            }
            // Example: with 3 free digs and 1 used, the label reads 2. This branch only runs while
            // used is below free, so the count shown is always positive.
            GUI.Label(guiRes.rects[21], string.Format("免费次数：{0}", DigManager.iFreeOneDigTime - DigManager.iOneDigTime), CommonText.str18middleStyles[GameColor.GREEN]);
        }

        if (DigManager.iTenDigTime >= DigManager.iFreeTenDigTime)
        {
            if (GUI.Button(guiRes.rects[12], string.Empty, CommonStyle.bigGreenSquareBtnStyle))
            {
                GUIEvent(EVENT_TEN_DIG);
            }
            // The ten-dig button reuses image 13 as its currency icon, so both buttons show the
            // same icon.
            GUI.DrawTexture(guiRes.rects[14], guiRes.images[13]);
            GUI.Label(guiRes.rects[16], DigManager.iTenDigPrice.ToString(), CommonText.str30rightStyles[0]);
        }
        else
        {
            if (GUI.Button(guiRes.rects[12], "免费", CommonStyle.bigGreenSquareBtnStyle))
            {
                GUIEvent(EVENT_TEN_DIG);
            }
            GUI.Label(guiRes.rects[22], string.Format("免费次数：{0}", DigManager.iFreeTenDigTime - DigManager.iTenDigTime), CommonText.str18middleStyles[GameColor.GREEN]);
        }
        GUI.Label(guiRes.rects[19], "挖宝一次", CommonText.str24middleStyles[0]);
        GUI.Label(guiRes.rects[20], "挖宝十次", CommonText.str24middleStyles[0]);

        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    public void GUIEvent(int eventType)
    {
        // The event type is recorded before any of the checks below, so it is set even for clicks
        // that are then ignored.
        Control.guiManager.currentGUIEventType = eventType;
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        // The click sound plays only for event types below GUIEventType.EVENT_DELAY_LINE.
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_ONE_DIG:
                // DigManager handles payment, the draw and the result display. This window picks
                // up the new counts on its next Draw.
                DigManager.OneDig();
                break;
            case EVENT_TEN_DIG:
                DigManager.TenDig();
                break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public GuiData GetGUIData() { return gdata; }

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
}
