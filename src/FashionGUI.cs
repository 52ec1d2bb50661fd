/*
 * A Unity IMGUI window that lists the player's fashion items of one type (cloth, head or weapon),
 * shows the selected one on a rendered character preview, and lets the player equip, unlock, buy,
 * level up or star up items. Init reads the layout, pulls the item list and attribute summary from
 * FashionManagr, and clones the player's character elements for the preview. Draw renders through
 * Window and its helper drawers each frame, and Action advances the sliders and the model view.
 * Every button reports a number to GUIEvent, which writes changes back into the shared Fashion
 * objects and the player, then recomputes attributes. Init must run before Open, Draw or Action;
 * Close frees resources and nulls gdata, so later Draw and Action calls do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IGUI for the window manager and IPropModify, whose PropModifyEvent re-runs each
/// listed item's requirement check.
/// </summary>
public class FashionGUI:IGUI,IPropModify
{
    /// <summary>
    /// Values for iSelectTab and iClickTab; SetCurrUpAttr shows next-star attributes on TAB_STAR
    /// and next-level attributes on TAB_LEVEL.
    /// </summary>
    public const int TAB_STAR = 0;
    public const int TAB_LEVEL = 1;
    //common
    private GUIResource guiRes;                         //gui资源图集
    private GuiData gdata;                              //GUI信息数据（位置、大小、id等）
    /// <summary>
    /// Chooses the window id in Init; for EHead the tab buttons and the star-limit hint labels are
    /// not drawn, so a head window stays on TAB_STAR.
    /// </summary>
    private EFashionType ShowType;                      //当前类型(武器、衣服、头发)

    //fashion
    private Slide fashionSlide;
    /// <summary>
    /// Vertical slider for the next-level or next-star attribute rows; attrSlideRect is its group
    /// rect, recopied from rects[42] and possibly shifted down one row in SetCurrUpAttr.
    /// </summary>
    private Slide attrSlide;
    private Rect attrSlideRect;
    private List<Fashion> currShowFashionList;          //仓库装备列表填充
    /// <summary>
    /// Re-read from FashionManagr after every event that changes attributes; Window draws at most
    /// MAX_FASHION_ATTR entries of it.
    /// </summary>
    private AffectAttr[] currFashionAttr;               //各个装备当前影响的属性
    private Fashion selectFashion;                      //当前选中的装备
    /// <summary>
    /// iSelectedIndex is selectFashion's position in currShowFashionList; iClickIndex holds the
    /// clicked slot until event 2 compares and applies it.
    /// </summary>
    private int iSelectedIndex;
    private int iClickIndex;
    private const int MAX_STAR = 4;
    private const int MAX_FASHION_ATTR = 5;
    /// <summary>
    /// Horizontal step between star icons, taken from the x distance between rects 122 and 123 in
    /// Init.
    /// </summary>
    private float fStarWidth;
    /// <summary>
    /// iSelectTab is the shown tab; iClickTab is set by a tab button just before GUIEvent(1), so
    /// that event can tell whether the tab actually changes.
    /// </summary>
    private int iSelectTab;
    private int iClickTab;

    //model
    private ModelView modelView;
    /// <summary>
    /// Preview model passed in through SetModel; event 2 restyles it and Close destroys it when a
    /// ModelView exists.
    /// </summary>
    private GameObject player;
    private Rect[] fashinAttrNameRect;                  //属性名称
    private Rect[] fashinAttrValueRect;                 //属性值
    private Rect[] fashinAttrBgRect;                    //属性底

    /// <summary>
    /// Shared scratch field overwritten by DrawLevelData, DrawStarData and DrawGetData during
    /// drawing, so it holds the last cost item drawn; clickGoods keeps the one under a clicked icon
    /// for event 7.
    /// </summary>
    private Goods goods;

    private Goods clickGoods;
    /// <summary>
    /// Requirement set picked by the last material or unlock button; event 42 reads it to start
    /// fetching materials.
    /// </summary>
    private UpNeed selectedUpNeed;
    /// <summary>
    /// Cloned copy of the player's character elements; previewing another item edits only these
    /// clones, while the player's own elements change only on equip (event 3).
    /// </summary>
    private Dictionary<string,CharacterElement> currElements;
    /// <summary>
    /// Rows visible without sliding: attrSlide updates only when there are more rows, and with
    /// fewer rows SetCurrUpAttr shifts the group down one row.
    /// </summary>
    private const int SLIDE_ATTR_COUNT = 4;
    /// <summary>
    /// When true, Init creates no ModelView or preview asset request, so SetModel only stores the
    /// object and no preview is drawn.
    /// </summary>
    private bool isSubGUI;
    //下一级装备属性
    private Dictionary<string, string> currFashionUpAttr;
    /// <summary>
    /// Tab button styles built in Init from the resource images, with separate normal and pressed
    /// backgrounds.
    /// </summary>
    private GUIStyle levelUpStyle;
    private GUIStyle starUpStyle;
    /// <summary>
    /// Only stores the type and sub-window flag; all data and resources are created in Init.
    /// </summary>
    public FashionGUI(EFashionType Type,bool sub_gui = false)
    {
        this.ShowType = Type;
        this.isSubGUI = sub_gui;
    }

    public void Init()
    {
        // The window starts hidden; Open sets isShow.
        gdata = new GuiData();
        gdata.isShow = false ;
        switch (ShowType)
        {
            case EFashionType.ECloth:
                gdata.id = GUIDef.GUI_FashionClothGUI;
                break;
            case EFashionType.EHead:
                gdata.id = GUIDef.GUI_FashionHeadGUI;
                break;
            case EFashionType.EWeapon:
                gdata.id = GUIDef.GUI_FashionWeaponGUI;
                break;
        }
        // Window size and position come from the loaded layout resource.
        guiRes = new GUIResource("FashionGUI",true);
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.isDrawEconomic = true;

        iSelectTab = TAB_STAR;
        fStarWidth = guiRes.rects[123].x - guiRes.rects[122].x;
        // The item list slides left-right in rects[89] and the attribute list up-down in
        // rects[42].
        fashionSlide = new Slide(guiRes.rects[89],Control.inputManager,-1,SlideType.LeftRight,1000);
        attrSlide = new Slide(guiRes.rects[42], Control.inputManager, -1, SlideType.UpDown, 1000);
        // Both can be null; a null list skips selection, preview dressing and SetCurrUpAttr, and
        // the list drawer returns early.
        currShowFashionList = FashionManagr.GetFashionAttr(ShowType);
        currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);

        fashinAttrNameRect = new Rect[MAX_FASHION_ATTR];
        fashinAttrNameRect[0] = guiRes.rects[106];
        fashinAttrNameRect[1] = guiRes.rects[14];
        fashinAttrNameRect[2] = guiRes.rects[59];
        fashinAttrNameRect[3] = guiRes.rects[79];
        fashinAttrNameRect[4] = guiRes.rects[92];
        fashinAttrValueRect = new Rect[MAX_FASHION_ATTR];
        fashinAttrValueRect[0] = guiRes.rects[66];
        fashinAttrValueRect[1] = guiRes.rects[75];
        fashinAttrValueRect[2] = guiRes.rects[118];
        fashinAttrValueRect[3] = guiRes.rects[120];
        fashinAttrValueRect[4] = guiRes.rects[119];
        fashinAttrBgRect = new Rect[MAX_FASHION_ATTR];
        fashinAttrBgRect[0] = guiRes.rects[107];
        fashinAttrBgRect[1] = guiRes.rects[16];
        fashinAttrBgRect[2] = guiRes.rects[19];
        fashinAttrBgRect[3] = guiRes.rects[20];
        fashinAttrBgRect[4] = guiRes.rects[25];
        currElements = new Dictionary<string, CharacterElement>();
        // Each element is cloned so the preview never writes into the player's own element
        // objects.
        if(PlayerManager.player.elements != null)
            foreach (KeyValuePair<string,CharacterElement> pair  in PlayerManager.player.elements)
            {
                CharacterElement ele = CharacterElement.Clone(pair.Value);
                this.currElements.Add(pair.Key,ele);
            }
        if(currShowFashionList != null)
        {
            // MaxLength is the item count times the height of the rects[90] slot.
            fashionSlide.MaxLength = currShowFashionList.Count * guiRes.rects[90].height;
            // Selection defaults to the first item, then moves to any item with onStatus set; if
            // several are set the last one wins, e.g. items 1 and 3 equipped gives index 3.
            iSelectedIndex = 0;
            selectFashion = currShowFashionList[iSelectedIndex];
            for(int i = 0; i < currShowFashionList.Count ; ++i)
            {
                if (currShowFashionList[i].onStatus)
                {
                    iSelectedIndex = i;
                    selectFashion = currShowFashionList[i];
                }
                // Each item loads its icon and runs CheckNeed before it is first drawn.
                currShowFashionList[i].LoadIcon();
                currShowFashionList[i].CheckNeed();
            }
            // Dresses the cloned elements in the selected item's model so the preview asset starts
            // with it on.
            CharacterDownloader.ModifyCharacterElement(ref this.currElements, selectFashion.strModel, string.Empty);

            // Fills the attribute rows for the default TAB_STAR.
            SetCurrUpAttr();
        }

        levelUpStyle = new GUIStyle();
        levelUpStyle.normal.background = guiRes.images[65];
        levelUpStyle.active.background = guiRes.images[31];

        starUpStyle = new GUIStyle();
        starUpStyle.normal.background = guiRes.images[30];
        starUpStyle.active.background = guiRes.images[32];

        if(isSubGUI == false)
        {
            // The layout rect is relative to the window, so the window origin is added for the
            // ModelView; Window later draws the render target at the relative rects[91] inside its
            // group.
            Rect modelRect = guiRes.rects[91];
            modelRect.x += gdata.x;
            modelRect.y += gdata.y;
            modelView = new ModelView(modelRect, null, 0.5f, 1.5f, ViewMode.RenderBufferMode);
			// Requests the preview actor built from the cloned elements, tagged with this window's
			// id.
			ModelViewSync modelViewSync = new ModelViewSync ();
			modelViewSync.strName =	PlayerManager.player.strName;
			modelViewSync.strModelName = PlayerManager.player.strBaseModel;
			modelViewSync.elements = currElements;
			modelViewSync.iInGUI = this.gdata.id;
			modelViewSync.fSize =1.35f;
			Control.assetManager.SetActorBornAsset(modelViewSync);
        }
    }
    public void Open()
    {
        gdata.isShow = true;
    }

    /// <summary>
    /// Frees the layout, releases item icons, frees the model view and destroys the preview model,
    /// then nulls gdata so Draw and Action stop.
    /// </summary>
    public void Close()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
            
        if(currShowFashionList != null)
        {
            for(int i = 0; i < currShowFashionList.Count ; ++i)
            {
                // Calls LoadIcon with true, the counterpart of the plain LoadIcon call made in
                // Init.
                currShowFashionList[i].LoadIcon(true);
            }
        }
        if(modelView != null)
        {
            modelView.Free();
            // The preview model is destroyed only when a ModelView was created, i.e. not for
            // sub-windows.
            GameObject.DestroyImmediate(player);
        }
        levelUpStyle = null;
        starUpStyle = null;
        gdata = null;
    }

    public void Action()
    {
        // Sliders and model view run only while the window has focus.
        if (gdata!=null && gdata.isFocus)
        {
            // The item list slides only with more than five items, the attribute list only with
            // more than SLIDE_ATTR_COUNT rows.
            if (currShowFashionList != null && currShowFashionList.Count > 5)
                fashionSlide.Update();

            if(currFashionUpAttr != null && currFashionUpAttr.Count > SLIDE_ATTR_COUNT)
                attrSlide.Update();

            if (modelView != null)
                modelView.Update();
        }
    }

    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            // The group makes every rects entry relative to the window origin.
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            Window(gdata.id);
            GUI.EndGroup();
        }
    }

    private void Window(int windowID)
    {
        // Background first; later draws lie on top of it, so draw order decides what is visible.
        GUI.DrawTexture(guiRes.rects[17],guiRes.images[17]);

        if(ShowType != EFashionType.EHead)
        {
            // On the star tab, the button at rects[31] asks to switch to the level tab, and
            // textures are then drawn over both tab areas; the level tab mirrors this with
            // rects[32].
            if (iSelectTab == TAB_STAR)
            {
                if(GUI.Button(guiRes.rects[31],string.Empty,starUpStyle))
                {
                    iClickTab = TAB_LEVEL;
                    GUIEvent(1);
                }
                GUI.DrawTexture(guiRes.rects[31],guiRes.images[65]);
                GUI.DrawTexture(guiRes.rects[32],guiRes.images[32]);
            }
            else
            {
                if(GUI.Button(guiRes.rects[32],string.Empty,levelUpStyle))
                {
                    iClickTab = TAB_STAR;
                    GUIEvent(1);
                }
                GUI.DrawTexture(guiRes.rects[30],guiRes.images[30]);
                GUI.DrawTexture(guiRes.rects[65],guiRes.images[31]);
            }
        }
        

        DrawFashionList();
        DrawUpAttr();

        if(selectFashion != null)
        {
            // Header for the selected item: star row, name styled by quality, level and
            // description.
            DrawStar(guiRes.rects[122],fStarWidth,selectFashion.iStar,MAX_STAR);
            GUI.Label(guiRes.rects[22],selectFashion.strName, CommonText.str18leftStyles[selectFashion.bQuality]);
            GUI.Label(guiRes.rects[23],string.Format("Lv.{0}",selectFashion.iLevel),CommonText.str18leftStyles[0]);
            GUI.Label(guiRes.rects[60],selectFashion.strDes, CommonText.str16middleStyles[9]);
            // Owned items get the equip button and the tab's upgrade panel; unowned ones get the
            // unlock panel.
            if(selectFashion.hadGet == true)
            {
                if(selectFashion.onStatus == true)
                {
                    MyGUI.Button(guiRes.rects[80],"已装备",CommonStyle.buttonGrayStyle);
                }
                else
                {
                    if(MyGUI.Button(guiRes.rects[80],"装  备",CommonStyle.greenSquareBtnStyle))
                        GUIEvent(3);
                }

                // Each tab draws a hint image when the other tab's upgrade is possible (canStarUp
                // on the level tab, canLevelUp on the star tab).
                switch(iSelectTab)
                { 
                case TAB_LEVEL:
                    if (selectFashion.canStarUp == true)
                        GUI.DrawTexture(guiRes.rects[34],guiRes.images[18]);
                    DrawLevelData();//等级升级
                    break;
                case TAB_STAR:
                    if (selectFashion.canLevelUp == true)
                        GUI.DrawTexture(guiRes.rects[33],guiRes.images[18]);
                    DrawStarData();//星等升级
                    break;
                }
            }
            else
            {
                // Unowned: shows the current level or stars only, a gray locked button, and the
                // unlock and buy options.
                switch(iSelectTab)
                { 
                case TAB_LEVEL:
                    GUI.Label(guiRes.rects[70],string.Format("Lv.{0}",selectFashion.iLevel), CommonText.str20middleStyles[13]);
                    break;
                case TAB_STAR:
                    DrawStar(guiRes.rects[26],fStarWidth,selectFashion.iStar,MAX_STAR);
                    break;
                }
                
                MyGUI.Button(guiRes.rects[80],"未解锁",CommonStyle.buttonGrayStyle);
                DrawGetData();
            }
        }

        // Shows the preview only after the ModelView has a render target.
        if(modelView != null && modelView.RenderTarget != null)
        {
            GUI.DrawTexture(guiRes.rects[91],modelView.RenderTarget);
        }

        if (currFashionAttr != null)
        {
            for (int i = 0; i < currFashionAttr.Length; i++)
            {
                // Entries past MAX_FASHION_ATTR have no layout rects and are skipped.
                if (i >= MAX_FASHION_ATTR)
                    break;
                GUI.Label(fashinAttrNameRect[i], currFashionAttr[i].strAffectAttr, CommonText.str16middleStyles[16]);
                GUI.DrawTexture(fashinAttrBgRect[i], guiRes.images[105]);
                GUI.Label(fashinAttrValueRect[i], currFashionAttr[i].strAffectValue, CommonText.str16middleStyles[0]);
            }
        }

        // The close button sends event 0.
        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
            GUIEvent(0);
    }

    /// <summary>
    /// Draws the upgrade badge only on unselected items that can level up or star up; the selected
    /// item shows its state in the panel instead.
    /// </summary>
    private void DrawFashionUpState(Fashion fashion,Rect rect,bool selected)
    {
        if(selected == false)
        {
            if (fashion.canLevelUp == true || fashion.canStarUp == true)
            {
                GUI.DrawTexture(rect,guiRes.images[18]);
            }
        }
    }
    private void DrawFashionList()
    {
        
        if(currShowFashionList == null || currShowFashionList.Count <= 0)
        {
            return;
        }
        //每次滑动都重置当前列表偏移量
        Vector2 fashionOffset = new Vector2(fashionSlide.CurrSlidePos - guiRes.rects[90].x , -guiRes.rects[90].y);

        // The group clips the list to rects[89]; each item is drawn at rects[21] shifted by
        // fashionOffset, which moves right by one rects[90] width per item, e.g. rects[90].x 20,
        // width 100 and slide position -30 give x offsets -50, 50 and 150.
        GUI.BeginGroup(guiRes.rects[89]);
        for(int i = 0; i < currShowFashionList.Count ; ++i)
        {
			Rect fashionRect = Slide.OffsetRect(guiRes.rects[21],fashionOffset);
            GUI.DrawTexture(fashionRect,CommonTexture2.PropsColorBGSquare[currShowFashionList[i].bQuality]);
            // Unowned item: icon plus a lock overlay, and a badge when it can be unlocked and is
            // not the selected item.
            if (currShowFashionList[i].hadGet == false)
            {
                GUI.DrawTexture(fashionRect,currShowFashionList[i].icon);
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[3],fashionOffset),guiRes.images[3]);

                if (i != iSelectedIndex && currShowFashionList[i].canGet == true)
                {
                    GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[18],fashionOffset),guiRes.images[18]);
                }
            }
            else
            {
                // The equipped item gets an extra background image under its icon; both owned
                // branches then draw the upgrade badge.
                if (currShowFashionList[i].onStatus == true)
                {
                    GUI.DrawTexture(fashionRect, guiRes.images[10]);
                    GUI.DrawTexture(fashionRect,currShowFashionList[i].icon);
                    DrawFashionUpState(currShowFashionList[i], Slide.OffsetRect(guiRes.rects[18],fashionOffset), i == iSelectedIndex);
                }
                else
                {
                    GUI.DrawTexture(fashionRect,currShowFashionList[i].icon);
                    DrawFashionUpState(currShowFashionList[i], Slide.OffsetRect(guiRes.rects[18],fashionOffset), i == iSelectedIndex);
                }
                    
            }
            // Selection frame drawn over the item.
            if (i == iSelectedIndex)
            {
                GUI.DrawTexture(fashionRect,guiRes.images[24]);
            }
            // A press acts only if fashionSlide.IsClick is also true; the index is stored first so
            // event 2 can read it.
            if(GUI.Button(fashionRect,string.Empty,GUIStyle.none))
                if(fashionSlide.IsClick == true)
                {
                    iClickIndex = i;
                    GUIEvent(2);
                }

            fashionOffset.x += guiRes.rects[90].width;
        }
        GUI.EndGroup();
    }

    private void DrawLevelData()
    {
        // Shows the next level and its cost when level-up data exists, otherwise the maxed state.
        if (selectFashion.existLevelUpData == true)
        {
            GUI.Label(guiRes.rects[70], string.Format("Lv.{0}", selectFashion.iLevel + 1), CommonText.str20middleStyles[13]);
            GUI.Label(guiRes.rects[39],"升级消耗:",CommonText.str16leftStyles[0]);

            // Without a cost item the method returns after the labels, so no upgrade button is
            // drawn.
            if(selectFashion.levelUpNeed == null || selectFashion.levelUpNeed.goods == null)
                return;
            goods = selectFashion.levelUpNeed.goods;
            GUI.DrawTexture(guiRes.rects[82], CommonTexture2.PropsColorBGSquare[goods.bQuality]);
            GUI.DrawTexture(guiRes.rects[84], guiRes.images[84]);
            GUI.DrawTexture(guiRes.rects[82], goods.icon);
            GUI.Label(guiRes.rects[85], goods.strCount, CommonText.str18middleStyles[0]);
            

            // With canLevelUp true, a level above iStarLimitLevel gets a gray button that sends
            // nothing; otherwise the orange button sends event 40, which runs its own limit
            // checks.
            if (selectFashion.canLevelUp == true)
            {
                if(selectFashion.iLevel > selectFashion.iStarLimitLevel)
                {
                    if(ShowType != EFashionType.EHead)
                        GUI.Label(guiRes.rects[46],string.Format("(已达当前星等最高等级)"),CommonText.str16middleStyles[7]);
                    MyGUI.Button(guiRes.rects[77], "升   级", CommonStyle.bigGrayBtnStyle);
                }
                else
                {
                    if (ShowType != EFashionType.EHead)
                        GUI.Label(guiRes.rects[46], string.Format("(可提升最高等级:{0})",selectFashion.iStarLimitLevel), CommonText.str16middleStyles[16]);
                    if (MyGUI.Button(guiRes.rects[77], "升   级", CommonStyle.orangeSquareBtnStyle))
                        GUIEvent(40);
                    GUI.DrawTexture(guiRes.rects[69],guiRes.images[69]);
                }
            }
            else
            {
                // When the level-up cost is not met, the button sends event 42 for the level-up
                // requirements.
                if (MyGUI.Button(guiRes.rects[77], "获取材料", CommonStyle.orangeSquareBtnStyle))
                {
                    selectedUpNeed = selectFashion.levelUpNeed;
                    GUIEvent(42);
                }
            }
            // Invisible button over the cost icon opens its details through event 7.
            if(GUI.Button(guiRes.rects[82],string.Empty,GUIStyle.none))
            {
                clickGoods = goods;
                GUIEvent(7);
            }

            
        }
        else
        {
            // No next-level data: the current level and a maxed button that sends no event.
            GUI.Label(guiRes.rects[70], string.Format("Lv.{0}", selectFashion.iLevel), CommonText.str20middleStyles[13]);
            GUI.Button(guiRes.rects[77], "已满级", CommonStyle.bigGrayBtnStyle);
        }
    }
    /// <summary>
    /// Mirrors DrawLevelData for stars: next star count, cost, and a star-up or fetch-materials
    /// button.
    /// </summary>
    private void DrawStarData()
    {
        if(selectFashion.existStarUpData == true)
        {
            DrawStar(guiRes.rects[26],fStarWidth,selectFashion.iStar+1,MAX_STAR);
            GUI.Label(guiRes.rects[39],"升星消耗:",CommonText.str16leftStyles[0]);

            // Without a cost item only the stars and label are drawn.
            if(selectFashion.starUpNeed == null || selectFashion.starUpNeed.goods == null)
                return;

            goods = selectFashion.starUpNeed.goods;
            GUI.DrawTexture(guiRes.rects[82], CommonTexture2.PropsColorBGSquare[goods.bQuality]);
            GUI.DrawTexture(guiRes.rects[84], guiRes.images[84]);
            GUI.DrawTexture(guiRes.rects[82], goods.icon);
            
            GUI.Label(guiRes.rects[85], goods.strCount, CommonText.str18middleStyles[0]);
            // Head items skip the star-limit hint, as in DrawLevelData.
            if (ShowType != EFashionType.EHead)
            {
                GUI.Label(guiRes.rects[46],string.Format("(星等限制最高等级:{0})",selectFashion.iStarLimitLevel),CommonText.str16middleStyles[16]);
            }
            // canStarUp true sends event 41 with the star-up requirements; otherwise event 42
            // fetches materials.
            if(selectFashion.canStarUp == true)
            {
                if(MyGUI.Button(guiRes.rects[77],"升   星",CommonStyle.orangeSquareBtnStyle))
                {
                    selectedUpNeed = selectFashion.starUpNeed;
                    GUIEvent(41);
                }
                GUI.DrawTexture(guiRes.rects[69],guiRes.images[69]);
            }
            else
            {
                if(MyGUI.Button(guiRes.rects[77],"获取材料",CommonStyle.orangeSquareBtnStyle))
                {
                    selectedUpNeed = selectFashion.starUpNeed;
                    GUIEvent(42);
                }
            }

            if(GUI.Button(guiRes.rects[82],string.Empty,GUIStyle.none))
            {
                clickGoods = goods;
                GUIEvent(7);
            }
        }
        else
        {
            // No next-star data: current stars and a button that sends no event.
            DrawStar(guiRes.rects[26],fStarWidth,selectFashion.iStar,MAX_STAR);
            MyGUI.Button(guiRes.rects[77], "满   级", CommonStyle.bigBlueSquareBtnStyle);
        }
    }

    /// <summary>
    /// Draws max empty slots and fills the first star of them, moving right by width each time;
    /// star 2 with max 4 gives four empty slots with the first two filled. startRect is a struct
    /// copy, so the caller's rect does not move.
    /// </summary>
    private void DrawStar(Rect startRect, float width,int star,int max)
    {
        for(int i = 0; i < max ; ++i)
        {
            GUI.DrawTexture(startRect,guiRes.images[125]);
            if(star > i)
                GUI.DrawTexture(startRect,guiRes.images[26]);
            startRect.x += width;
        }
    }

    /// <summary>
    /// 绘制装备未获取状态下的获取细节
    /// </summary>
    private void DrawGetData()
    {
        // Two independent parts, the unlock requirement and the buy option, which can both be
        // drawn at once.
        if(selectFashion.toGetNeed != null && selectFashion.toGetNeed.goods != null)
        {
            goods = selectFashion.toGetNeed.goods;
            // A cost item with iPropId from 11 to 999 shows the strGet text and a gray unlock
            // button that sends nothing; any other id, such as 5 or 1000, shows the cost panel.
            if(goods.iPropId < 1000 && goods.iPropId > 10)
            {
                GUI.Label(guiRes.rects[12],selectFashion.strGet,CommonText.str16middleStyles[0]);
                MyGUI.Button(guiRes.rects[77],"解   锁",CommonStyle.bigGrayBtnStyle);
            }
            else
            {
                GUI.Label(guiRes.rects[39],"解锁消耗:",CommonText.str16leftStyles[0]);
                goods = selectFashion.toGetNeed.goods;
                GUI.DrawTexture(guiRes.rects[82], CommonTexture2.PropsColorBGSquare[goods.bQuality]);
                GUI.DrawTexture(guiRes.rects[82], goods.icon);
                GUI.DrawTexture(guiRes.rects[84], guiRes.images[84]);
                GUI.Label(guiRes.rects[85], goods.strCount, CommonText.str18middleStyles[0]);

                // When the unlock cost is met the button sends event 6, otherwise event 42 with
                // the unlock requirements.
                if(selectFashion.canGet == true)
                {
                    if(MyGUI.Button(guiRes.rects[77],"解   锁",CommonStyle.orangeSquareBtnStyle))
                    {
                        selectedUpNeed = selectFashion.toGetNeed;
                        GUIEvent(6);
                    }
                    GUI.DrawTexture(guiRes.rects[69],guiRes.images[69]);
                }
                else
                {
                    if(MyGUI.Button(guiRes.rects[77],"获取材料",CommonStyle.orangeSquareBtnStyle))
                    {
                        selectedUpNeed = selectFashion.toGetNeed;
                        GUIEvent(42);
                    }
                }
                if(GUI.Button(guiRes.rects[82],string.Empty,GUIStyle.none))
                {
                    clickGoods = goods;
                    GUIEvent(7);
                }
            }
        }

        // Buy option: a green button sending event 5, labelled with the needed count and icon of
        // the buy cost item.
        if(selectFashion.buyNeed != null && selectFashion.buyNeed.goods != null)
        {
            goods = selectFashion.buyNeed.goods;
            if(MyGUI.Button(guiRes.rects[7],string.Empty, CommonStyle.bigGreenSquareBtnStyle))
            {
                GUIEvent(5);
            }
            MyGUI.Label(guiRes.rects[8],"立即解锁",CommonText.str30middleStyles[0],1f);
            GUI.Label(guiRes.rects[9],goods.NeedCount.ToString(), CommonText.str18rightStyles[0]);
            GUI.DrawTexture(guiRes.rects[11],goods.icon);
        }
    }

    /// <summary>
    /// Draws one row per next-level or next-star entry, key right-aligned and value left-aligned;
    /// each row sits one rects[43] height lower, e.g. with height 30 and slide position 0 the rows
    /// start at 0, 30 and 60 relative to the first row.
    /// </summary>
    private void DrawUpAttr()
    {
        
        if(currFashionUpAttr == null || currFashionUpAttr.Count <= 0)
            return;
        
        //每次滑动都重置当前列表偏移量
        Vector2 upAttrOffset = new Vector2(-guiRes.rects[43].x , attrSlide.CurrSlidePos - guiRes.rects[43].y);

        // The group rect can sit one row lower when there are fewer than SLIDE_ATTR_COUNT rows.
        GUI.BeginGroup(attrSlideRect);
        
        foreach (KeyValuePair<string, string> item in currFashionUpAttr)
        {
            GUI.Label(Slide.OffsetRect(guiRes.rects[133], upAttrOffset), item.Key, CommonText.str16rightStyles[16]);
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[105],upAttrOffset), guiRes.images[105]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[134],upAttrOffset), item.Value, CommonText.str16leftStyles[0]);
            upAttrOffset.y += guiRes.rects[43].height;
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Stores the preview model and hands it to the ModelView with the same two scale values as in
    /// Init.
    /// </summary>
    public void SetModel(GameObject model)
    {
        player = model;

        if (modelView != null)
            modelView.SetModel(player, 0.5f, 1.5f, 0f);
    }
    /// <summary>
    /// Called from Init, on tab change and on item change to point the attribute rows at the
    /// selected item and resize the slider.
    /// </summary>
    private void SetCurrUpAttr()
    {
        if (selectFashion == null)
            return;

        //选择显示 下一级属性加成还是 下一星属性
        if(iSelectTab == TAB_LEVEL)
            currFashionUpAttr = selectFashion.strNextLevelAttr;
        else
            currFashionUpAttr = selectFashion.strNextStarAttr;

        if(currFashionUpAttr != null)
        {
            // Rect is a struct, so the copy resets any earlier shift; three rows of height 30 give
            // MaxLength 90 and a group moved down 30.
            attrSlideRect = guiRes.rects[42];
            attrSlide.MaxLength = currFashionUpAttr.Count * guiRes.rects[43].height;
            if (currFashionUpAttr.Count < SLIDE_ATTR_COUNT)
                attrSlideRect.y += guiRes.rects[43].height;
        }
    }

    /// <summary>
    /// Handles every button by number; nothing happens without focus, while input is locked, or
    /// when the guide manager blocks UI events.
    /// </summary>
    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())//状态锁定
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;


        // Only event numbers below EVENT_DELAY_LINE play the click sound.
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
            Control.audioManager.PlaySound("ui/anjian", 0.0f, 0.0f);

        switch (eventType)
        {
            case 0://关闭dialog
                Control.guiManager.CloseGUI(gdata.id);
                break;
            // Applies a tab change only when it differs, then reloads the attribute rows for the
            // new tab.
            case 1://切换升级模式
                if (iSelectTab != iClickTab)
                {
                    iSelectTab = iClickTab;
                    SetCurrUpAttr();
                }
                break;
            case 2://点击切换装备
                // Changes the preview only: the cloned elements take the new model, the preview
                // model is restyled from them, and the attribute rows follow.
                if (iClickIndex != iSelectedIndex)
                {
                    iSelectedIndex = iClickIndex;
                    selectFashion = currShowFashionList[iSelectedIndex];
                    CharacterDownloader.ModifyCharacterElement(ref this.currElements, selectFashion.strModel, string.Empty);
                    CharacterDownloader.ChangeCharacterElement(null, this.player, currElements, "all");
                    SetCurrUpAttr();
                }
                break;
            case 3://装备
                // Clears onStatus on every other listed item so only the selected one stays
                // equipped.
                for (int i = 0; i < currShowFashionList.Count; i++)
                {
                    if (i != iSelectedIndex)
                        currShowFashionList[i].onStatus = false;
                }
                selectFashion.onStatus = true;
                // Unlike the preview, this edits the player's real elements and restyles the
                // MainGUI model.
                CharacterDownloader.ModifyCharacterElement(ref PlayerManager.player.elements, selectFashion.strModel, string.Empty);
                CharacterDownloader.ChangeCharacterElement(null, MainGUI.player, PlayerManager.player.elements, "all");
                // Recomputes this type's fashion sum, then the total over all fashions, then the
                // player's stats, and only then re-reads the displayed attributes.
                FashionManagr.CalcSingleFashionSumAttr(selectFashion.Type);
                FashionManagr.SumAllFashionSumAttr();
                Control.playerManager.CalcPlayersAttr();
                currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);
                break;
            case 40://装备等级强化
                {
                    // Checks in order: level-up conditions, the star limit level, then the
                    // player's level; any failure shows a message and changes nothing.
                    if (selectFashion == null)
                        return;

                    if(!selectFashion.levelUpLimit.isMeetConditions){
                        Control.guiManager.OpenGUI(new ShowDesGUI("升级需求", selectFashion.levelUpLimit.strNotMeetConditions));
                        return;
                    }                   

                    if (selectFashion.iLevel >= selectFashion.iStarLimitLevel)
                    {
                        Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "装备等级，不能超过星等限制等级，请移步升星界面", false, null));
                    }
                    else
                    {
                        if(selectFashion.iLevel >= PlayerManager.player.Level)
                        {
                            Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "装备等级无法超过角色等级", false, null));
                        }
                        else
                        {
                            //升级消耗金币
                            if(selectFashion.levelUpNeed != null)
                            {
                                // The cost is consumed before the level rises; the cost icon is
                                // released with LoadIcon(true) and loaded again afterwards.
                                selectFashion.levelUpNeed.HandleUseGoods();
                                selectFashion.levelUpNeed.LoadIcon(true);
                            }

                            // CalcCurrAttr runs after the increment so the item's attributes match
                            // the new level.
                            selectFashion.iLevel++;
                            selectFashion.CalcCurrAttr();

                            if(selectFashion.levelUpNeed != null)
                            {
                                selectFashion.levelUpNeed.LoadIcon();
                                selectFashion.levelUpNeed.Check();
                            }

                            // The level-up limits are re-checked for the new level.
                            selectFashion.levelUpLimit.Check();

                            Control.audioManager.PlaySound("ui/shengjichenggong2", 0.0f, 0.0f);
                            FashionManagr.CalcSingleFashionSumAttr(selectFashion.Type);
                            FashionManagr.SumAllFashionSumAttr();
                            Control.playerManager.CalcPlayersAttr();
                            currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);
                            // Progress for the daily mission and the equipment-level achievement
                            // uses the new level.
                            RewardManager.CheckDayMiisionCondition(DayMissionType.ELevelUpEquipment,1);
                            RewardManager.CheckAchieveMiisionCondition(AchievementType.EEquipmentLevel,1f,selectFashion.iLevel);
                            Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "升级成功", false, null));

                            // Re-checks the requirements of all fashions, since consumed items can
                            // change what the others can afford.
                            FashionManagr.CheckAllFashionNeed();
                        }
                    }                
                }
                break;
            case 41://装备星等强化
                {
                    if (selectFashion == null)
                        return;

                    // Star-up fails only on unmet conditions; otherwise the star rises, then the
                    // cost is consumed and the same refresh as level-up follows.
                    if(!selectFashion.starUpLimit.isMeetConditions){
                        Control.guiManager.OpenGUI(new ShowDesGUI("升星需求", selectFashion.starUpLimit.strNotMeetConditions));
                        return;
                    }
                    selectFashion.iStar++;
                    if(selectFashion.starUpNeed != null)
                    {
                        selectFashion.starUpNeed.HandleUseGoods();
                        selectFashion.starUpNeed.LoadIcon(true);
                    }

                    selectFashion.CalcCurrAttr();

                    if(selectFashion.starUpNeed != null)
                    {
                        selectFashion.starUpNeed.LoadIcon();
                        selectFashion.starUpNeed.Check();
                    }
                    
                    selectFashion.starUpLimit.Check();

                    Control.audioManager.PlaySound("ui/shengjichenggong2", 0.0f, 0.0f);
                    FashionManagr.CalcSingleFashionSumAttr(selectFashion.Type);
                    FashionManagr.SumAllFashionSumAttr();
                    Control.playerManager.CalcPlayersAttr();
                    currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);
                    RewardManager.CheckAchieveMiisionCondition(AchievementType.EEquipmentStar,1f,selectFashion.iStar);

                    Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "升星成功", false, null));

                    FashionManagr.CheckAllFashionNeed();
                }
                break;
            case 42://获取材料
                {
                    // Fetching materials uses the requirement set stored by the last material or
                    // unlock button, with this window's id.
                    if(selectedUpNeed != null)
                    {
                        selectedUpNeed.HandleToGetGoods(gdata.id);
                    }
                }
                break;
            case 5://点击购买（商城购买）
                {
                    // When canBuy is false this goes to the buy flow of the cost item and returns;
                    // otherwise it consumes the cost and grants the item through FashionManagr,
                    // which takes selectFashion by ref.
                    if(!selectFashion.canBuy)
                    {
                        selectFashion.buyNeed.goods.GotoBuy();
                        return;
                    }
                    selectFashion.buyNeed.HandleUseGoods();
                    FashionManagr.HandleGetFashion(ref selectFashion);
                    Control.playerManager.CalcPlayersAttr();
                    currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);

                    FashionManagr.CheckAllFashionNeed();
                }
                break;
            case 6://点击购买（活动材料兑换）
                {
                    // Exchange unlock: consumes the unlock requirement and grants the item,
                    // without checking canGet again here.
                    selectFashion.toGetNeed.HandleUseGoods();
                    FashionManagr.HandleGetFashion(ref selectFashion);
                    Control.playerManager.CalcPlayersAttr();
                    currFashionAttr = FashionManagr.GetFashionAffectAttr(ShowType);
                    FashionManagr.CheckAllFashionNeed();
                }
                break;
            // 预览所需要的道具
            case 7:
                {
                    // Opens the details of the cost item stored by the last icon click.
                    if (clickGoods != null)
                    {
                        Control.guiManager.OpenGUI(new PropsInfoGUI(clickGoods.icon, clickGoods.strDes, clickGoods.strName, clickGoods.bQuality));
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Focus also enables or disables both sliders.
    /// </summary>
    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
        fashionSlide.Enable = ok;
        attrSlide.Enable = ok;
    }

    /// <summary>
    /// Always returns 0.
    /// </summary>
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
    }

    /// <summary>
    /// Re-runs each listed item's requirement check when props change, so badges and buttons
    /// reflect the new stock.
    /// </summary>
    public void PropModifyEvent()
    {
            if(currShowFashionList != null)
            {
                for(int i = 0; i < currShowFashionList.Count ; ++i)
                {
                    currShowFashionList[i].CheckNeed();
                }
            }
    }
}
