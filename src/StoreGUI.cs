/*
 * A shop window: Init builds the window data and layout, loads shared icons and picks a tab. Open
 * shows the window, Action feeds drag input to the card list's Slide, and Draw paints the title,
 * tabs, horizontally scrolled product cards and close button. Button presses store the chosen card
 * in clickStore or the tab index in iClickTab. They then call GUIEvent, which checks focus, input
 * state and the guide manager before acting. Close frees the layout and icons and nulls gdata,
 * which Draw, Action and FinishBuy use to tell that the window is closed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商城界面：按页签（礼包、元宝、铜钱、碎片）列出商品，可调整数量并购买。
/// </summary>
public class StoreGUI : IGUI, IPropModify
{
    /// <summary>
    /// Local event codes for GUIEvent; each goes through the same checks there before its case
    /// runs.
    /// </summary>
    private const int EVENT_CLOSE = 0;
    private const int EVENT_SELECT_TAB = 1;
    private const int EVENT_REDUCE = 2;
    private const int EVENT_ADD = 3;
    private const int EVENT_BUY = 4;
    private const int EVENT_GO_CONSUME = 5;
    private const int EVENT_CLICK_PROPS = 6;

    /// <summary>
    /// 商城底部的说明文字，由 ti_youxi_peizhi.dat 读入
    /// </summary>
    public static string strShowInfo = string.Empty;

    private GUIResource guiRes;
    private GuiData gdata;
    private Slide storeSlide;
    private EStoreType currType;
    private List<StoreData> currStoreList;
    /// <summary>
    /// clickStore and iClickTab carry the pressed card or tab from the draw pass into GUIEvent,
    /// which reads them right after the button sets them.
    /// </summary>
    private StoreData clickStore;
    private int iClickTab;
    /// <summary>
    /// Horizontal step between adjacent cards, set in Init. It is also multiplied by the item count
    /// to get the list length.
    /// </summary>
    private float fCardStride;
    /// <summary>
    /// Card outline and name placement. SetShowTab resets them to these defaults and then lets
    /// StoreManager.GetShowInfo change them for the tab.
    /// </summary>
    private byte bOutlineType = StoreShow.BIG_OUTLINE;
    private byte bNamePos = StoreShow.NAME_POS_TOP;
    private GUIStyle selectTabStyle;

    public StoreGUI(EStoreType type)
    {
        currType = type;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = (int)RmxyGUIList.StoreGUI;
        // The window position and size come from this layout, so guiRes must exist before gdata is
        // filled and before SetShowTab reads rects[3].
        guiRes = new GUIResource("StoreGUI", true, -1, -1, false);
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.isDrawEconomic = true;

        // 相邻两张商品卡片的间距取第二张卡片(9)与第一张(8)的横向距离
        fCardStride = guiRes.rects[9].x - guiRes.rects[8].x;

        // 选中的页签用按下状态的底图常亮显示
        selectTabStyle = new GUIStyle(CommonStyle.leftSelecGridBtnStyle);
        selectTabStyle.normal.background = CommonStyle.leftSelecGridBtnStyle.onNormal.background;
        selectTabStyle.normal.textColor = CommonStyle.leftSelecGridBtnStyle.onNormal.textColor;

        // The icons loaded here are released by StoreManager.FreeIcons in Close.
        StoreManager.LoadIcons();
        SetShowTab(currType);
    }

    /// <summary>
    /// 切换到指定页签；该类型没有商品时显示第一个页签
    /// </summary>
    public void SetShowTab(EStoreType type)
    {
        List<EStoreType> tabs = StoreManager.ShowTabs;
        // When ShowTabs is null or empty, the requested type is kept even if it has no products.
        if (tabs != null && tabs.Count > 0 && !tabs.Contains(type))
        {
            type = tabs[0];
        }
        currType = type;
        currStoreList = StoreManager.GetStoreListByType(currType);
        // Resetting first keeps a previous tab's outline and name placement when GetShowInfo does
        // not assign new values.
        bOutlineType = StoreShow.BIG_OUTLINE;
        bNamePos = StoreShow.NAME_POS_TOP;
        StoreManager.GetShowInfo(currType, ref bOutlineType, ref bNamePos);

        // 滑动按屏幕坐标判断：列表区加上界面的位置
        storeSlide = new Slide(Slide.OffsetRect(guiRes.rects[3], new Vector2(gdata.x, gdata.y)), Control.inputManager, -1, SlideType.LeftRight, 1000f);
        // A new Slide starts at 0, so switching tabs scrolls back to the first card; dragging
        // works only while the window has focus.
        storeSlide.Enable = gdata.isFocus;
        if (currStoreList != null)
        {
            // For example, five cards with stride 260 make content 1300 long, which Slide clamps
            // against the list width.
            storeSlide.MaxLength = currStoreList.Count * fCardStride;
            for (int i = 0; i < currStoreList.Count; i++)
            {
                // Each product on the newly shown tab is Reset, the same call FinishBuy makes
                // after a purchase.
                currStoreList[i].Reset();
            }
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
        // A purchase callback arriving after this finds gdata null and does nothing.
        gdata = null;
        selectTabStyle = null;
        StoreManager.FreeIcons();
    }

    public void Action()
    {
        // 商品超出列表宽度时才处理拖动
        if (gdata != null && gdata.isFocus && storeSlide != null
            && currStoreList != null && currStoreList.Count * fCardStride > guiRes.rects[3].width)
        {
            // Without this call the Slide never moves. A list that fits therefore stays at 0, and
            // every button press counts as a click.
            storeSlide.Update();
        }
    }

    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            // The group makes the window's top-left corner the origin, so the layout rects are
            // drawn in window coordinates.
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            Window(gdata.id);
            GUI.EndGroup();
        }
    }

    private void Window(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[1], guiRes.images[1], 60);
        GUI.Label(guiRes.rects[2], "商  城", CommonText.str30middleStyles[0]);

        DrawTabs();
        DrawStoreList();

        if (!string.IsNullOrEmpty(strShowInfo))
        {
            GUI.Label(guiRes.rects[25], strShowInfo, CommonText.str18middleStyles[16]);
        }

        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    private void DrawTabs()
    {
        List<EStoreType> tabs = StoreManager.ShowTabs;
        if (tabs == null)
        {
            return;
        }
        // 页签位置为 rects[4..7]，最多四种商品类型
        for (int i = 0; i < tabs.Count && i < 4; i++)
        {
            GUIStyle style = tabs[i] == currType ? selectTabStyle : CommonStyle.leftSelecGridBtnStyle;
            if (GUI.Button(guiRes.rects[4 + i], GetTabName(tabs[i]), style))
            {
                // The index is stored rather than the type, and GUIEvent looks the type up again
                // in ShowTabs.
                iClickTab = i;
                GUIEvent(EVENT_SELECT_TAB);
            }
        }
    }

    private static string GetTabName(EStoreType type)
    {
        switch (type)
        {
            case EStoreType.EGift:
                return "礼  包";
            case EStoreType.EIngot:
                return "元  宝";
            case EStoreType.ECoins:
                return "铜  钱";
            case EStoreType.EDebris:
                return "碎  片";
        }
        return string.Empty;
    }

    private void DrawStoreList()
    {
        if (currStoreList == null || currStoreList.Count <= 0)
        {
            return;
        }
        // 卡片横向排列，每张相隔 fCardStride，整体随滑动位置偏移
        Vector2 offset = new Vector2(storeSlide.CurrSlidePos - guiRes.rects[3].x, -guiRes.rects[3].y);
        // Both variants are chosen once per draw from the settings stored by SetShowTab.
        Rect iconRect = bOutlineType == StoreShow.SMALL_OUTLINE ? guiRes.rects[14] : guiRes.rects[13];
        Rect nameRect = bNamePos == StoreShow.NAME_POS_TOP ? guiRes.rects[15] : guiRes.rects[16];
        GUI.BeginGroup(guiRes.rects[3]);
        for (int i = 0; i < currStoreList.Count; i++)
        {
            StoreData store = currStoreList[i];
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[8], offset), guiRes.images[8]);

            Rect icon = Slide.OffsetRect(iconRect, offset);
            // bQuality indexes both the quality background and the name style, so it must be
            // within both arrays.
            GUI.DrawTexture(icon, CommonTexture2.PropsColorBGSquare[store.bQuality]);
            if (store.texPhoto != null)
            {
                GUI.DrawTexture(icon, store.texPhoto);
            }
            // Every card button also requires storeSlide.IsClick, so releasing a drag over a
            // button does not trigger it.
            if (GUI.Button(icon, string.Empty, GUIStyle.none) && storeSlide.IsClick)
            {
                clickStore = store;
                GUIEvent(EVENT_CLICK_PROPS);
            }
            GUI.Label(Slide.OffsetRect(nameRect, offset), store.strName, CommonText.str20middleStyles[store.bQuality]);

            // 商品内容与第N次购买赠送的额外道具
            store.DrawGoods(Slide.OffsetRect(guiRes.rects[17], offset), guiRes.rects[18], Slide.OffsetRect(guiRes.rects[19], offset), guiRes.images[19]);

            // An iMaxBuyTime of -1 means no limit. With a limit of 3 and 3 already bought, the
            // card shows sold out.
            bool soldOut = store.iMaxBuyTime != -1 && store.iHadBuyTime >= store.iMaxBuyTime;
            if (store.iMaxBuyTime != -1)
            {
                GUI.Label(Slide.OffsetRect(guiRes.rects[11], offset), string.Format("限购{0}/{1}", store.iHadBuyTime, store.iMaxBuyTime), CommonText.str16middleStyles[16]);
            }

            if (soldOut)
            {
                MyGUI.Button(Slide.OffsetRect(guiRes.rects[24], offset), "已售罄", CommonStyle.bigGrayBtnStyle);
            }
            else if (store.bConsumeType >= 10)
            {
                if (MyGUI.Button(Slide.OffsetRect(guiRes.rects[24], offset), "前往获取", CommonStyle.bigGreenSquareBtnStyle) && storeSlide.IsClick)
                {
                    clickStore = store;
                    GUIEvent(EVENT_GO_CONSUME);
                }
            }
            else
            {
                DrawBuyCount(store, offset);
                // Type 0 centres the price with no currency icon. Other types right-align the
                // price beside EconomicIcon[bConsumeType].
                if (store.bConsumeType == 0)
                {
                    GUI.Label(Slide.OffsetRect(guiRes.rects[12], offset), store.strFinalPrice, CommonText.str20middleStyles[store.iMoneyColor]);
                }
                else
                {
                    GUI.Label(Slide.OffsetRect(guiRes.rects[12], offset), store.strFinalPrice, CommonText.str20rightStyles[store.iMoneyColor]);
                    GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[20], offset), CommonTexture2.EconomicIcon[store.bConsumeType]);
                }
                if (MyGUI.Button(Slide.OffsetRect(guiRes.rects[24], offset), "购  买", CommonStyle.greenSquareBtnStyle) && storeSlide.IsClick)
                {
                    clickStore = store;
                    GUIEvent(EVENT_BUY);
                }
            }
            offset.x += fCardStride;
        }
        GUI.EndGroup();
    }

    private void DrawBuyCount(StoreData store, Vector2 offset)
    {
        // 数量显示为购买份数乘以每份的叠加数
        GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[22], offset), guiRes.images[22]);
        // For example, 3 shares with a stack of 10 show 30.
        GUI.Label(Slide.OffsetRect(guiRes.rects[22], offset), (store.ToBuyCount * store.iCurrStack).ToString(), CommonText.str18middleStyles[0]);
        if (GUI.Button(Slide.OffsetRect(guiRes.rects[21], offset), string.Empty, CommonStyle.squareReduceBtnStyle) && storeSlide.IsClick)
        {
            clickStore = store;
            GUIEvent(EVENT_REDUCE);
        }
        if (GUI.Button(Slide.OffsetRect(guiRes.rects[23], offset), string.Empty, CommonStyle.bigSquareAddBtnStyle) && storeSlide.IsClick)
        {
            clickStore = store;
            GUIEvent(EVENT_ADD);
        }
    }

    public void GUIEvent(int eventType)
    {
        // The event type is recorded before any check, so it is set even when the event is then
        // ignored.
        Control.guiManager.currentGUIEventType = eventType;
        // Events are dropped without focus, when the input manager's state is off, or when the
        // guide manager blocks UI events.
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_SELECT_TAB:
                // Pressing the tab already shown does nothing, so its scroll position and
                // quantities are kept.
                if (StoreManager.ShowTabs[iClickTab] != currType)
                {
                    SetShowTab(StoreManager.ShowTabs[iClickTab]);
                }
                break;
            case EVENT_REDUCE:
                if (clickStore != null) clickStore.ToBuyCount--;
                break;
            case EVENT_ADD:
                if (clickStore != null)
                {
                    // 限购商品最多只能选到剩余可购买的份数
                    if (clickStore.iMaxBuyTime == -1 || clickStore.iHadBuyTime + clickStore.ToBuyCount < clickStore.iMaxBuyTime)
                    {
                        // With a limit of 5, 2 bought and 3 selected, 2+3 is not below 5, so the
                        // count stays at 3.
                        clickStore.ToBuyCount++;
                    }
                }
                break;
            case EVENT_BUY:
                if (clickStore != null)
                {
                    // FinishBuy is passed as the completion callback and does nothing once the
                    // window is closed.
                    clickStore.DoBuy(GUIDef.GetGuiNameById(gdata.id), FinishBuy);
                }
                break;
            case EVENT_GO_CONSUME:
                if (clickStore != null)
                {
                    // The consume type serves as the id of the window to open, and this window's
                    // name is passed along with it.
                    Control.guiManager.OpenGUIById(clickStore.bConsumeType, null, GUIDef.GetGuiNameById(gdata.id));
                }
                break;
            case EVENT_CLICK_PROPS:
                if (clickStore != null)
                {
                    // Opens a separate detail window built from the product's picture,
                    // description, name and quality.
                    Control.guiManager.OpenGUI(new PropsInfoGUI(clickStore.texPhoto, clickStore.strDes, clickStore.strName, clickStore.bQuality));
                }
                break;
        }
    }

    /// <summary>
    /// 购买完成后数量恢复为1；界面已关闭时不做处理
    /// </summary>
    private void FinishBuy(StoreData store)
    {
        if (gdata == null || store == null)
        {
            return;
        }
        store.Reset();
    }

    public void SetFoucs(bool ok)
    {
        // gdata must not be null here, since it is used before storeSlide is checked.
        gdata.isFocus = ok;
        if (storeSlide != null)
        {
            storeSlide.Enable = ok;
        }
    }

    public GuiData GetGUIData() { return gdata; }

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }

    /// <summary>
    /// 道具或货币变化时重新检查当前页签各商品能否购买
    /// </summary>
    public void PropModifyEvent()
    {
        if (currStoreList == null)
        {
            return;
        }
        for (int i = 0; i < currStoreList.Count; i++)
        {
            // Only the current tab's list is rechecked.
            currStoreList[i].Check();
        }
    }
}
