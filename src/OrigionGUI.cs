/*
 * Lists where an item can be obtained. The constructor splits the given sources into plain source
 * rows and purchasable store entries; a store source becomes an entry when its first parameter
 * names a known store. Init picks the layout based on whether any store entries exist. Window
 * draws a vertical slide of source rows and, in the store layout, a horizontal slide of store
 * cards with quantity, price and buy controls. Choosing a source opens that GUI and closes this
 * one, and clicking outside the panel also closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrigionGUI : IGUI, IPropModify
{
    GUIResource guiRes;
    GuiData gdata;
    /// <summary>
    /// Vertical scroller for source rows, created in Init for both layouts.
    /// </summary>
    Slide origionSlide;
    /// <summary>
    /// Horizontal scroller for store cards, created only when store entries exist.
    /// </summary>
    Slide storeDataSlide;
    Origion[] currOrigion;
    StoreData[] currStoreData;
    StoreData clickStore;
    Origion clickOrigion;
    /// <summary>
    /// Panel bounds in screen coordinates; Action uses them to close the window on an outside
    /// click.
    /// </summary>
    Rect outRect;
    /// <summary>
    /// Example: a store source whose parms start with "12", a store StoreManager finds, becomes a
    /// store entry. One with "abc" fails int.Parse and becomes a row, and any other iGUI becomes a
    /// row. A store source with null or empty parms goes into neither list. Both arrays are
    /// non-null afterwards, though either may be empty.
    /// </summary>
    public OrigionGUI(Origion[] origion)
    {
        List<Origion> tempOri = new List<Origion>();
        List<StoreData> tempData = new List<StoreData>();
        for (int i = 0; i < origion.Length; i++)
        {
            if (origion[i].iGUI == GUIDef.GUI_StoreGUI)
            {
                // Parse failures are caught so the source still appears as a row.
                try
                {
                    if (origion[i].parms != null && origion[i].parms.Length > 0)
                    {
                        int storeId = int.Parse(origion[i].parms[0]);
                        StoreData store = StoreManager.GetStoreById(storeId);
                        if (store == null)
                        {
                            tempOri.Add(origion[i]);
                        }
                        else
                        {
                            tempData.Add(store);
                        }
                    }
                }
                catch (Exception)
                {
                    tempOri.Add(origion[i]);
                    continue;
                }
                
            }
            else
            {
                tempOri.Add(origion[i]);
            }
        }

        currOrigion = tempOri.ToArray();
        currStoreData = tempData.ToArray();
        tempOri.Clear();
        tempData.Clear();
    }
    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_OrigionGUI;
        guiRes = new GUIResource("OrigionGUI", true, 0, 0, false);
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        // Centered on the screen rather than placed at the resource offset.
        gdata.x = (Screen.width - gdata.width)/2f;
        gdata.y = (Screen.height - gdata.height)/2f;
        outRect = guiRes.rects[6];
        // The store layout uses rects 7, 24 and 27; the single-column layout uses rects 6 and 3.
        if (currStoreData != null && currStoreData.Length > 0)
        {
            outRect = guiRes.rects[7];
            origionSlide = new Slide(guiRes.rects[24], Control.inputManager, -1, SlideType.UpDown, 1000f);
            storeDataSlide = new Slide(guiRes.rects[27], Control.inputManager, -1, SlideType.LeftRight, 1000f);
            for (int i = 0; i < currStoreData.Length; i++)
            {
                // Each store icon is loaded at 60 by 60 here and freed by strIcon in Close. Reset
                // is called on each entry before it is shown.
                currStoreData[i].texPhoto = Resource.GetIcon(currStoreData[i].strIcon, 60, 60, false, false);
                currStoreData[i].Reset();
            }
        }
        else
        {
            origionSlide = new Slide(guiRes.rects[3], Control.inputManager, -1, SlideType.UpDown, 1000f);
        }
        // Moved into screen space because Action compares it with the scaled mouse position.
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
        if (currStoreData != null && currStoreData.Length > 0)
        {
            for (int i = 0; i < currStoreData.Length; i++)
            {
                Resource.FreeIcon(currStoreData[i].strIcon);
            }
        }
    }

    public void Action()
    {
        if (gdata != null && gdata.isFocus)
        {
            // A press outside outRect sends event 0, which closes the window.
            if (Control.inputManager.GetMouseButtonDown(0))
            {
                Vector2 point = Control.inputManager.ScaledScreenMousePosition;
                if (!outRect.Contains(point))
                {
                    GUIEvent(0);
                }
            }
            // A slide updates only when its list has more than one entry, so a single entry does
            // not scroll. storeDataSlide is null in the single-column layout, and this length
            // check keeps it from being used there.
            if (currStoreData != null && currStoreData.Length > 1)
            {
                storeDataSlide.Update();
            }
            if (currOrigion.Length > 1)
            {
                origionSlide.Update();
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

    void Window(int windowID)
    {
        if (currStoreData != null && currStoreData.Length > 0)
        {
            Graphics.DrawTextureWithPixBorder(guiRes.rects[7], guiRes.images[6], 60);
            Graphics.DrawTextureWithPixBorder(guiRes.rects[18], guiRes.images[18], 60);
            Graphics.DrawTextureWithPixBorder(guiRes.rects[19], guiRes.images[18], 60);
            // DrawOnlyOrigion can close the window through event 1, which leaves guiRes null. The
            // check below then stops DrawStoreList from running.
            DrawOnlyOrigion(guiRes.rects[24],
                guiRes.rects[25],
                guiRes.rects[11],
                guiRes.rects[10],
                guiRes.rects[8]);
            if (gdata == null) return;  //前往后界面已关闭
            DrawStoreList();
        }
        else
        {
            Graphics.DrawTextureWithPixBorder(guiRes.rects[6], guiRes.images[6], 60);
            DrawOnlyOrigion(guiRes.rects[3],
                guiRes.rects[4],
                guiRes.rects[13],
                guiRes.rects[133],
                guiRes.rects[2]);
        }
    }

    void DrawOnlyOrigion(Rect area, Rect rowRect, Rect desBgRect, Rect desRect, Rect button)
    {
        if (currOrigion != null && currOrigion.Length > 0)
        {
            // Rows start at the top of the area and are shifted by the slide position. Each row
            // moves down by rowRect.height.
            Vector2 offset = new Vector2(-rowRect.x, origionSlide.CurrSlidePos - rowRect.y);
            GUI.BeginGroup(area);
            for (int i = 0; i < currOrigion.Length; i++)
            {
                GUI.DrawTexture(Slide.OffsetRect(desBgRect, offset, 0, 0), guiRes.images[13]);
                GUI.Label(Slide.OffsetRect(desRect, offset, 0, 0), currOrigion[i].strDes, CommonText.str18middleStyles[0]);
                // Button colors alternate between orange and green by row index. clickOrigion is
                // set before GUIEvent reads it.
                if (MyGUI.Button(Slide.OffsetRect(button, offset, 0, 0), currOrigion[i].strName, (i % 2 == 0) ? CommonStyle.orangeSquareBtnStyle : CommonStyle.bigGreenSquareBtnStyle))
                {
                    clickOrigion = currOrigion[i];
                    GUIEvent(1);
                }
                // Example: with rowRect.height 90, row 2 is drawn 180 below row 0.
                offset.y += rowRect.height;
            }
            GUI.EndGroup();
        }
    }

    void DrawStoreList()
    {
        // Cards scroll horizontally, spaced one rects[27].width apart, so each card takes a full
        // width of the visible strip. The rects are window-relative and are shifted to the group
        // origin.
        Vector2 offset = new Vector2(storeDataSlide.CurrSlidePos - guiRes.rects[27].x, -guiRes.rects[27].y);
        GUI.BeginGroup(guiRes.rects[27]);
        for (int i = 0; i < currStoreData.Length; i++)
        {
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[12], offset, 0, 0), guiRes.images[12]);
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[14], offset, 0, 0), CommonTexture2.PropsColorBGSquare[currStoreData[i].bQuality]);
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[14], offset, 0, 0), currStoreData[i].texPhoto);
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[57], offset, 0, 0), guiRes.images[57]);
            // The shown quantity is ToBuyCount times iCurrStack; for example, 3 × 10 = 30.
            GUI.Label(Slide.OffsetRect(guiRes.rects[20], offset, 0, 0), (currStoreData[i].ToBuyCount * currStoreData[i].iCurrStack).ToString(), CommonText.str18middleStyles[0]);
            // Entries with extra goods show the name, the goods text and an extra image; the
            // others show only the name, in a different rect.
            if (currStoreData[i].strExtraGoods != string.Empty)
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[16], offset, 0, 0), currStoreData[i].strName, CommonText.str16middleStyles[16]);
                GUI.Label(Slide.OffsetRect(guiRes.rects[15], offset, 0, 0), currStoreData[i].strGoods, CommonText.str16middleStyles[16]);
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[22], offset, 0, 0), guiRes.images[22]);
            }
            else
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[44], offset, 0, 0), currStoreData[i].strName, CommonText.str16middleStyles[16]);
            }
            if (GUI.Button(Slide.OffsetRect(guiRes.rects[17], offset, 0, 0), string.Empty, CommonStyle.greenSquareBtnStyle))
            {
                clickStore = currStoreData[i];
                GUIEvent(4);
            }
            // Consume type 0 shows a centered price with no currency icon. Other types right-align
            // the price and draw the EconomicIcon indexed by the type. iMoneyColor selects the
            // text style.
            if (currStoreData[i].bConsumeType == 0)
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[47], offset, 0, 0), currStoreData[i].strFinalPrice, CommonText.str20middleStyles[currStoreData[i].iMoneyColor]);
            }
            else
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[36], offset, 0, 0), currStoreData[i].strFinalPrice, CommonText.str20rightStyles[currStoreData[i].iMoneyColor]);
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[37], offset, 0, 0), CommonTexture2.EconomicIcon[currStoreData[i].bConsumeType]);
            }
            if (GUI.Button(Slide.OffsetRect(guiRes.rects[21], offset, 0, 0), string.Empty, CommonStyle.squareReduceBtnStyle))
            {
                clickStore = currStoreData[i];
                GUIEvent(2);
            }
            if (GUI.Button(Slide.OffsetRect(guiRes.rects[23], offset, 0, 0), string.Empty, CommonStyle.bigSquareAddBtnStyle))
            {
                clickStore = currStoreData[i];
                GUIEvent(3);
            }
            offset.x += guiRes.rects[27].width;
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Needs focus, a usable input state and guide permission before acting; only codes below
    /// EVENT_DELAY_LINE play the click sound.
    /// </summary>
    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent()) return;

        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0, 0);
        }

        switch (eventType)
        {   
            case 0:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case 1:
                // Opens the source's GUI with its parameters, then closes this window.
                Control.guiManager.OpenGUIById(clickOrigion.iGUI, clickOrigion.parms, "获取资源界面");
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case 2:
                // Changes the quantity of the card clicked last; no bounds are applied here.
                if( clickStore != null) clickStore.ToBuyCount--;
                break;
            case 3:
                if (clickStore != null) clickStore.ToBuyCount++;
                break;
            case 4:
                if (clickStore != null)
                {
                    clickStore.DoBuy(GUIDef.GetGuiNameById(gdata.id));
                }
                break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public int CurrentClickButton() { return 0; }
    public void DrawHintBox(Rect targetposition, bool showme, HintType type) { }
    public GuiData GetGUIData() { return gdata; }
    public void SetGUIResourceList() { }

    /// <summary>
    /// Re-checks every store entry when props change. currStoreData is empty rather than null when
    /// there are no stores, so the loop simply does nothing in that case.
    /// </summary>
    public void PropModifyEvent()
    { 
        for (int i = 0; i < currStoreData.Length; i++)
        {
            currStoreData[i].Check();
        }
    }
}
