/*
 * Shows the result of one dig. Action steps through a five-frame dig animation that lasts about
 * one second; Window then shows the item's icon, quality background, name and count, and enables
 * buttons for another single dig or a ten-dig. While the animation runs, both buttons are drawn
 * gray and ignore clicks. ResetGoods lets a new result reuse the open window and restarts the
 * animation. Each goods object gets LoadIcon(false) when it becomes the shown goods and
 * LoadIcon(true) when it is replaced or the window closes.
 */
using System;
using UnityEngine;

public class OneDigAwardGUI : IGUI
{
    /// <summary>
    /// Animation frames per second; with five frames the animation ends after one second.
    /// </summary>
    private const float DIG_SPEED = 5.0f;
    private const int DIG_TEX_COUNT = 5;
    private GUIResource guiRes;
    private GuiData gdata;

    Goods toGetGoods;
    bool finishShow;
    float fShowInter;
    int iShowIndex;

    public OneDigAwardGUI(Goods good)
    {
        toGetGoods = good;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_OneDigAwardGUI;
        guiRes = new GUIResource("OneDigAwardGUI", true, 0, 0, false);
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        // A null goods still plays the animation but shows no item afterwards.
        if (toGetGoods != null)
        {
            toGetGoods.LoadIcon(false);
            Props[] tempProps = null;
            toGetGoods.HandleGetGoods(ref tempProps, 1, false);
        }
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
        if (toGetGoods != null) toGetGoods.LoadIcon(true);
    }

    public void Action()
    {
        if (gdata != null && gdata.isFocus && !finishShow)
        {
            // Example: at 60 fps each frame adds about 0.083, so fShowInter reaches 5 after about
            // 60 frames, which is one second.
            fShowInter += Time.deltaTime * DIG_SPEED;
            // The index stops at the last frame (4), so it always indexes DigShowTexs within
            // range.
            iShowIndex = Mathf.Min((int)fShowInter, DIG_TEX_COUNT - 1);
            // Once this is set, Action stops advancing until ResetGoods clears it.
            if ((int)fShowInter >= DIG_TEX_COUNT) finishShow = true;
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

    void Window(int windowID)
    {
        GUI.DrawTexture(guiRes.rects[2], guiRes.images[2]);
        GUI.DrawTexture(guiRes.rects[17], guiRes.images[17]);
        // Close nulls guiRes and gdata, so the return below keeps the rest of Window from using
        // freed resources in the same frame.
        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(0);
            if (gdata == null) return;  //已关闭
        }

        GUI.DrawTexture(guiRes.rects[3], guiRes.images[3]);
        GUI.DrawTexture(guiRes.rects[4], guiRes.images[4]);
        GUI.DrawTexture(guiRes.rects[6], CommonTexture2.DigShowTexs[iShowIndex]);
        if (toGetGoods != null && finishShow)
        {
            GUI.DrawTexture(guiRes.rects[5], CommonTexture2.PropsColorBGSquare[toGetGoods.bQuality]);
            GUI.DrawTexture(guiRes.rects[5], toGetGoods.icon);
            GUI.DrawTexture(guiRes.rects[84], guiRes.images[84]);
            GUI.Label(guiRes.rects[37], toGetGoods.strName, CommonText.str16middleStyles[0]);
            GUI.Label(guiRes.rects[21], toGetGoods.NeedCount.ToString(), CommonText.str16middleStyles[0]);
        }
        // The buttons work only after the animation has finished.
        if (finishShow)
        {
            // When iOneDigTime has reached iFreeOneDigTime the button shows the price; otherwise
            // it shows the free label and no price.
            if (DigManager.iOneDigTime >= DigManager.iFreeOneDigTime)
            {
                if (GUI.Button(guiRes.rects[11], string.Empty, CommonStyle.orangeSquareBtnStyle))
                {
                    GUIEvent(1);
                }
                GUI.DrawTexture(guiRes.rects[13], guiRes.images[13]);
                GUI.Label(guiRes.rects[15], DigManager.iOneDigPrice.ToString(), CommonText.str30rightStyles[0]);
            }
            else
            {
                if (GUI.Button(guiRes.rects[11], "免费", CommonStyle.orangeSquareBtnStyle))
                {
                    GUIEvent(1);
                }
            }
            
            // Same rule for the ten-dig button, using the ten-dig counters and price.
            if (DigManager.iTenDigTime >= DigManager.iFreeTenDigTime)
            {
                if (GUI.Button(guiRes.rects[12], string.Empty, CommonStyle.bigGreenSquareBtnStyle))
                {
                    GUIEvent(2);
                    if (gdata == null) return;  //挖十次后界面已关闭
                }
                GUI.DrawTexture(guiRes.rects[14], guiRes.images[13]);
                GUI.Label(guiRes.rects[16], DigManager.iTenDigPrice.ToString(), CommonText.str30rightStyles[0]);
                GUI.DrawTexture(guiRes.rects[18], guiRes.images[18]);
            }
            else
            {
                if (GUI.Button(guiRes.rects[12], "免费", CommonStyle.bigGreenSquareBtnStyle))
                {
                    GUIEvent(2);
                }
            }
        }
        else
        {
            // The return values are discarded, so these gray buttons only display prices while the
            // animation runs.
            GUI.Button(guiRes.rects[11], string.Empty, CommonStyle.bigGrayBtnStyle);
            GUI.DrawTexture(guiRes.rects[13], guiRes.images[13]);
            GUI.Label(guiRes.rects[15], DigManager.iOneDigPrice.ToString(), CommonText.str30rightStyles[0]);
            GUI.Button(guiRes.rects[12], string.Empty, CommonStyle.bigGrayBtnStyle);
            GUI.DrawTexture(guiRes.rects[14], guiRes.images[13]);
            GUI.Label(guiRes.rects[16], DigManager.iTenDigPrice.ToString(), CommonText.str30rightStyles[0]);
            GUI.DrawTexture(guiRes.rects[18], guiRes.images[18]);
        }
        GUI.Label(guiRes.rects[19], "挖宝一次", CommonText.str24middleStyles[0]);
        GUI.Label(guiRes.rects[20], "挖宝十次", CommonText.str24middleStyles[0]);
    }

    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent()) return;

        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0, 0);
        }

        // Code 1 keeps this window open; code 2 runs the ten-dig and then closes it.
        switch (eventType)
        {
            case 0:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case 1:
                DigManager.OneDig();
                break;
            case 2:
                DigManager.TenDig();
                Control.guiManager.CloseGUI(gdata.id);
                break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public int CurrentClickButton() { return 0; }
    public void DrawHintBox(Rect targetposition, bool showme, HintType type) { }
    public GuiData GetGUIData() { return gdata; }
    public void SetGUIResourceList() { }

    /// <summary>
    /// Releases the previous goods' icon before switching. Unlike Init, this method expects a
    /// non-null goods. Clearing fShowInter and finishShow restarts the animation on the next
    /// Action.
    /// </summary>
    public void ResetGoods(Goods goods)
    {
        if (toGetGoods != null) toGetGoods.LoadIcon(true);
        toGetGoods = goods;
        toGetGoods.LoadIcon(false);
        Props[] tempProps = null;
        toGetGoods.HandleGetGoods(ref tempProps, 1, false);
        finishShow = false;
        fShowInter = 0;
    }
}
