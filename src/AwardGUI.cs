/*
 * Shows a reward window with up to three tabs: a five-day login reward panel, a daily mission list
 * and an achievement list, all read from static RewardManager data. Init must run before Open,
 * Draw or SetFoucs, since the constructor is empty and Init builds gdata, both layout resources,
 * the tab and slot arrays and the two scroll slides, and loads reward icons. Free releases the
 * resources and unloads those icons. ShowAct maps visible tab positions to ActEnum values, so the
 * login tab can be left out. Drawing code only records what was clicked and calls GUIEvent, which
 * checks focus, input and guide permission before claiming rewards or opening windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


//活动
public class AwardGUI : IGUI
{
    // 本gui资源
    private GUIResource guiRes;
    // 物品详细信息资源
    private GUIResource missionRes;
    // gui描述
    private GuiData gdata;
    /// <summary>
    /// MAX_TAB sizes the tab arrays; MAX_LOGIN_DAY sizes the per-day slot arrays and is separate
    /// from RewardManager.MAX_LOGIN_DAY, which InitShowAct uses.
    /// </summary>
    private const int MAX_TAB = 3;
    private const int MAX_LOGIN_DAY = 5;

    /// <summary>
    /// Values 0 to 2 index tagStyle, tagActiveTex and AwardState; screen positions are mapped to
    /// these values through ShowAct.
    /// </summary>
    public enum ActEnum
    {
        ELogin = 0,
        EDayMission = 1,
        EAchievement =2,
    }

    private enum GUIEventType
    {
        CLOSE_THIS_GUI = 0,
        HANDL_GET_PROPS = 1,
        OPEN_AWARD_SHOW = 2,
        OPEN_SON_GUI = 3,
        OPEN_CHOOSE_FUBEN = 4,
        CLICK_MISSION_BTN = 5
    }

    /// <summary>
    /// tagTexRect and flagTexRect are indexed by screen position, tagActiveTex and tagStyle by
    /// ActEnum value. When the login tab is hidden, the day mission tab is drawn in slot 0 with its
    /// own textures.
    /// </summary>
    private Rect[] tagTexRect;
    private Rect[] flagTexRect;
    private Texture2D[] tagActiveTex;
    private GUIStyle[] tagStyle;

    /// <summary>
    /// Slot i draws loginReward[i], so loginReward must have at most five entries to stay within
    /// these arrays.
    /// </summary>
    private Rect[] iconRect;
    private Rect[] numberRect;
    private Rect[] nameRect;
    private Rect[] getRect;
    private Rect[] dayRect;

    /// <summary>
    /// Both hold ActEnum values, not screen positions.
    /// </summary>
    public int clickedAct;
    public int currentAct;
    int[] ShowAct;

    /// <summary>
    /// Static, so it is shared by every instance; MainWindow reads it with the indexer, which needs
    /// a key for each tab, and the static constructor seeds all three with false.
    /// </summary>
    public static Dictionary<int, bool> AwardState = new Dictionary<int, bool>();

    static AwardGUI()
    {
        AwardState.Add((int)ActEnum.ELogin, false);
        AwardState.Add((int)ActEnum.EDayMission, false);
        AwardState.Add((int)ActEnum.EAchievement, false);
    }

    /// <summary>
    /// All setup happens in Init.
    /// </summary>
    public AwardGUI()
    {
    }

    // 图片 用完释放内存时才需要释放资源。全局变量不要用局部变量
    /// <summary>
    /// 设置GUI资源
    /// </summary>
    /// 
    public void SetGUIResourceList()
    {
        // guiRes is only created in Init, so this must be called after Init to register a real
        // resource.
        Control.guiManager.guiResources.Add(guiRes);
    }
    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = (int)UIInfo.AWARD_GUI;

        guiRes = new GUIResource("MainAwardGUI");
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        
        gdata.isDrawEconomic = true;

        // Second layout resource supplying the row template, list viewport and images shared by
        // both mission lists.
        missionRes = new GUIResource("MissionGUI");

        tagTexRect = new Rect[MAX_TAB];
        Texture2D[] tagNormalTex = new Texture2D[MAX_TAB];
        tagActiveTex = new Texture2D[MAX_TAB];
        tagStyle = new GUIStyle[MAX_TAB];
        flagTexRect = new Rect[MAX_TAB];

        // Tab slots 0 to 2 get rects 56 to 58, with the new-reward markers at 59 to 61.
        tagTexRect[0] = guiRes.rects[56];
        tagTexRect[1] = guiRes.rects[57];
        tagTexRect[2] = guiRes.rects[58];

        flagTexRect[0] = guiRes.rects[59];
        flagTexRect[1] = guiRes.rects[60];
        flagTexRect[2] = guiRes.rects[61];

        tagNormalTex[0] = guiRes.images[56];
        tagNormalTex[1] = guiRes.images[54];
        tagNormalTex[2] = guiRes.images[55];

        tagActiveTex[0] = guiRes.images[2];
        tagActiveTex[2] = guiRes.images[58];
        tagActiveTex[1] = guiRes.images[57];

        for (int i = 0; i < tagStyle.Length; i++)
        {
            tagStyle[i] = new GUIStyle();
            tagStyle[i].normal.background = tagNormalTex[i];
            tagStyle[i].active.background = tagActiveTex[i];
        }

        #region 每日签到初始化

        // DrawLoginAward indexes these arrays by position in loginReward, not by day number.
        iconRect = new Rect[MAX_LOGIN_DAY];
        numberRect = new Rect[MAX_LOGIN_DAY];
        nameRect = new Rect[MAX_LOGIN_DAY];
        getRect = new Rect[MAX_LOGIN_DAY];
        dayRect = new Rect[MAX_LOGIN_DAY];

        iconRect[0] = guiRes.rects[65];
        iconRect[1] = guiRes.rects[34];
        iconRect[2] = guiRes.rects[25];
        iconRect[3] = guiRes.rects[43];
        iconRect[4] =   guiRes.rects[53];

        numberRect[0] = guiRes.rects[85];
        numberRect[1] = guiRes.rects[32];
        numberRect[2] = guiRes.rects[23];
        numberRect[3] = guiRes.rects[41];
        numberRect[4] = guiRes.rects[53];

        nameRect[0] = guiRes.rects[14];
        nameRect[1] = guiRes.rects[33];
        nameRect[2] = guiRes.rects[24];
        nameRect[3] = guiRes.rects[42];
        nameRect[4] = guiRes.rects[52];

        getRect[0] = guiRes.rects[10];
        getRect[1] = guiRes.rects[37];
        getRect[2] = guiRes.rects[28];
        getRect[3] = guiRes.rects[46];
        getRect[4] = guiRes.rects[49];

        dayRect[0] = guiRes.rects[12];
        dayRect[1] = guiRes.rects[35];
        dayRect[2] = guiRes.rects[26];
        dayRect[3] = guiRes.rects[44];
        dayRect[4] = guiRes.rects[20];
        #endregion

        
        // Both slides scroll within mission rect 9. MaxLength is the row count times row height:
        // for example, 8 missions with rect 17 height 120 give 960.
        daySlide = new Slide(missionRes.rects[9], Control.inputManager, -1f, SlideType.UpDown, 1000);
        achieveSlide = new Slide(missionRes.rects[9], Control.inputManager, -1f, SlideType.UpDown, 1000);
        daySlide.MaxLength = RewardManager.allDayMission.Count * missionRes.rects[17].height;
        achieveSlide.MaxLength = RewardManager.allAchieveMission.Count * missionRes.rects[17].height;

        // Each icon set loaded here is released in Free by the same call with true.
        RewardManager.LoadLoginAwardIcon();
        RewardManager.LoadDayMissonIcon();
        RewardManager.LoadAchieveMissonIcon();

        InitShowAct();
    }

    private void InitShowAct()
    {
        // Once iCurrLoginDay exceeds RewardManager.MAX_LOGIN_DAY, the login tab is left out. For
        // example, day 6 against a maximum of 5 shows only day missions and achievements, and the
        // first visible tab becomes current.
        if (RewardManager.iCurrLoginDay > RewardManager.MAX_LOGIN_DAY)
        {
          ShowAct = new int[] { (int)ActEnum.EDayMission, (int)ActEnum.EAchievement };
        }
        else
        {
            ShowAct = new int[] { (int)ActEnum.ELogin, (int)ActEnum.EDayMission, (int)ActEnum.EAchievement };
        }

        currentAct = ShowAct[0];
    }

    /// <summary>
    /// 析构
    /// </summary>
    private void Free()
    {
        // Clears guiRes and gdata, frees missionRes and unloads the icons loaded in Init; Action
        // and Draw test gdata for null and do nothing afterwards.
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
        missionRes.Free();
        RewardManager.LoadLoginAwardIcon(true);
        RewardManager.LoadDayMissonIcon(true);
        RewardManager.LoadAchieveMissonIcon(true);
    }
    /// <summary>
    /// 打开GUI
    /// </summary>
    public void Open()
    {
        gdata.isShow = true;
    }
    /// <summary>
    /// 关闭GUI
    /// </summary>
    public void Close()
    {
        Free(); 
    }
    
    private void OpenSubGUI(int guiIndex)
    {
        currentAct = guiIndex;
    }

    #region 行为 __________________________________________________       

    /// <summary>
    /// Separate slides keep each list's scroll position when switching tabs.
    /// </summary>
    Slide daySlide;

    Slide achieveSlide;

    /// <summary>
    /// 更新逻辑
    /// </summary>
    /// 
    public void Action()
    {
        // Both slides update while focused, including the one whose list is not on screen.
        if (gdata != null && gdata.isFocus)
        {
            daySlide.Update();
            achieveSlide.Update();
        }
    }
    #endregion

    #region 绘制 __________________________________________________

    /// <summary>
    /// 绘制UI
    /// 
    /// </summary>
    /// 
    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));

            MainWindow(gdata.id);

            GUI.EndGroup();
        }
        
    }

    public int CurrentClickButton()
    {
        return 0;
    }

    /*---------------------------------------------------*/
    private void MainWindow(int windowID)
    {
        GUI.DrawTexture(guiRes.rects[4], guiRes.images[4]);

        #region 类别标签
        GUI.DrawTexture(guiRes.rects[3], guiRes.images[3]);

        // i is the screen slot and ShowAct[i] the tab shown there. For example, with ShowAct {1,
        // 2}, slot 0 uses tagTexRect[0] with tagStyle[1], and AwardState[1] decides its marker.
        for (int i = 0; i < ShowAct.Length; i++)
        {
            if (GUI.Button(tagTexRect[i], string.Empty, tagStyle[ShowAct[i]]))
            {
                clickedAct = ShowAct[i];
                GUIEvent((int)GUIEventType.OPEN_SON_GUI);
            }
            if (currentAct == ShowAct[i])
            {
                GUI.DrawTexture(tagTexRect[i], tagActiveTex[ShowAct[i]]);
            }
            if (AwardState[ShowAct[i]])
            {
                GUI.DrawTexture(flagTexRect[i], guiRes.images[59]);
            }
        }
        #endregion

        // Only the current tab's content is drawn, and the lists are read from RewardManager on
        // every frame.
        switch (currentAct)
        {
            case (int)ActEnum.ELogin:
                DrawLoginAward(RewardManager.loginReward);
                break;
            case (int)ActEnum.EAchievement:
                DrawAchievementMission(RewardManager.allAchieveMission);
                break;
            case (int)ActEnum.EDayMission:
                DrawDayMission(RewardManager.allDayMission);
                break;
        }

        #region 关闭按钮
        //关闭按钮
        if (GUI.Button(guiRes.rects[79], "", CommonStyle.closeBtnStyle))
        {
            // Closing goes through the GUI manager by this window's id.
            GUIEvent((int)GUIEventType.CLOSE_THIS_GUI);
        }
        #endregion
    }

    //绘制每日签到GUI
    private void DrawLoginAward(List<LoginReward> logins)
    {
        // 底背景  每日签到
        GUI.DrawTexture(guiRes.rects[5], guiRes.images[5]);
        //底背景1
        GUI.DrawTexture(guiRes.rects[6], guiRes.images[5]);
        //底背景2
        GUI.DrawTexture(guiRes.rects[7], guiRes.images[5]);
        GUI.DrawTexture(guiRes.rects[8], guiRes.images[5]);

        GUI.DrawTexture(guiRes.rects[9], guiRes.images[9]);

        // With no rewards, only the five day backgrounds are drawn, at the same rects as dayRect,
        // and no claim buttons appear.
        if (logins == null || logins.Count < 1)
        {
            GUI.DrawTexture(guiRes.rects[12], guiRes.images[12]);
            GUI.DrawTexture(guiRes.rects[26], guiRes.images[12]);
            GUI.DrawTexture(guiRes.rects[35], guiRes.images[12]);
            GUI.DrawTexture(guiRes.rects[44], guiRes.images[12]);
            GUI.DrawTexture(guiRes.rects[20], guiRes.images[12]);
        }
        else
        {
            for (int i = 0; i < logins.Count; i++)
            {
                if (logins[i] == null)
                {
                    continue;
                }

                // Only goods[0] is shown for each day; good is a scratch field reused for the
                // current slot.
                good = logins[i].goods[0];

                // 绘制第 i 个物品
                if (logins[i].isProps)
                {
                    // Props get a quality-coloured backing square, a frame and a count label;
                    // other rewards show only icon and name.
                    GUI.DrawTexture(iconRect[i], CommonTexture2.PropsColorBGSquare[good.bQuality]);
                    GUI.DrawTexture(iconRect[i], good.icon);
                    GUI.DrawTexture(iconRect[i], guiRes.images[84]);
                    GUI.Label(numberRect[i], good.NeedCount.ToString(), CommonText.str16middleStyles[0]);
                    GUI.Label(nameRect[i], good.strName, CommonText.str16middleStyles[16]);
                }
                else
                {
                    GUI.DrawTexture(iconRect[i], good.icon);
                    GUI.Label(nameRect[i], good.strName, CommonText.str16middleStyles[16]);
                }

                // 绘制第 i 天
                if (logins[i].iDay < RewardManager.iCurrLoginDay)
                {
                    // Each day is compared with iCurrLoginDay: earlier days are grey and marked
                    // claimed, the current day is claimable unless hadGetCurrLoginAward is set,
                    // and later days are grey and unclaimable. For example, on day 3, days 1 and 2
                    // show as claimed, day 3 is active, and days 4 and 5 are locked.
                    Graphics.DrawGrayTexture(dayRect[i], guiRes.images[12]);
                    MyGUI.Button(getRect[i], "已领取", CommonStyle.bigGrayBtnStyle);
                }
                else if (logins[i].iDay == RewardManager.iCurrLoginDay)
                {
                    GUI.DrawTexture(dayRect[i], guiRes.images[12]);
                    if (RewardManager.hadGetCurrLoginAward)
                    {
                        MyGUI.Button(getRect[i], "已领取", CommonStyle.bigGrayBtnStyle);
                    }
                    else
                    {
                        // The click only raises HANDL_GET_PROPS; GUIEvent does the claim and sets
                        // hadGetCurrLoginAward, so the next frame shows this day as claimed.
                        if (MyGUI.Button(getRect[i], "领  取", CommonStyle.greenSquareBtnStyle))
                        {
                            GUIEvent((int)GUIEventType.HANDL_GET_PROPS);
                        }
                    }
                }
                else
                {
                    Graphics.DrawGrayTexture(dayRect[i], guiRes.images[12]);
                    MyGUI.Button(getRect[i], "未能领取", CommonStyle.bigGrayBtnStyle);
                }
            }
        }

        // 绘制 天 的字样
        MyGUI.Label(guiRes.rects[18], "第一天", CommonText.str22middleStyles[0]);
        MyGUI.Label(guiRes.rects[36], "第二天", CommonText.str22middleStyles[0]);
        MyGUI.Label(guiRes.rects[27], "第三天", CommonText.str22middleStyles[0]);
        MyGUI.Label(guiRes.rects[45], "第四天", CommonText.str22middleStyles[0]);
        MyGUI.Label(guiRes.rects[48], "第五天", CommonText.str22middleStyles[0]);


    }
    //绘制每日任务
    private void DrawDayMission(List<DayMission> missions)
    {
        // An empty or null list draws nothing, not even the list group.
        if (missions == null || missions.Count < 1)
        {
            return;
        }
        // Row offset: x cancels row template rect 17's x, y adds the slide position minus rect
        // 17's y, and every row adds rect 17's height. For example, rect 17 at (30, 40) with
        // height 120 and slide -200 gives row 0 (-30, -240) and row 1 (-30, -120).
        Vector2 relativePos = new Vector2(-missionRes.rects[17].x, daySlide.CurrSlidePos - missionRes.rects[17].y);

        // The group clips the rows to viewport rect 9, the same rect the slides were given.
        GUI.BeginGroup(missionRes.rects[9]);

        for (int i = 0; i < missions.Count; i++)
        {
            Graphics.DrawTextureWithPixBorder(Slide.OffsetRect(missionRes.rects[5], relativePos), missionRes.images[5], 20);
            GUI.Label(Slide.OffsetRect(missionRes.rects[33], relativePos), missions[i].strName, CommonText.str24middleStyles[missions[i].bQuality]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[42], relativePos), "进度：", CommonText.str20rightStyles[16]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[85], relativePos), missions[i].strProgress, CommonText.str20leftStyles[0]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[23], relativePos), missions[i].strDes, CommonText.str16middleStyles[16]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[22], relativePos), "奖励：", CommonText.str18leftStyles[0]);

            if (missions[i].currReward != null)
            {
                DrawAwardShow(Slide.OffsetRect(missionRes.rects[43], relativePos), Slide.OffsetRect(missionRes.rects[41], relativePos), missions[i].currReward.allAwardShows);
            }
            // State 1 draws a grey button, state 0 a green one that records clickMission and
            // raises CLICK_MISSION_BTN, and any other value a grey one; clicks on the grey buttons
            // are ignored.
            if (missions[i].State == 1)
            {
                GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "已领取", CommonStyle.bigGrayBtnStyle);
            }
            else if (missions[i].State == 0)
            {
                if (GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "领  取", CommonStyle.greenSquareBtnStyle))
                {
                    clickMission = missions[i];
                    GUIEvent((int)GUIEventType.CLICK_MISSION_BTN);
                }
            }
            else
            {
                GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "未能领取", CommonStyle.bigGrayBtnStyle);
            }

            relativePos.y += missionRes.rects[17].height;
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Award icons are laid out left to right, stepping by the width of main layout rect 48. Each
    /// icon is also an invisible button that records clickAwardShow and raises OPEN_AWARD_SHOW.
    /// icon_rect and number_rect are Rect structs passed by value, so shifting them leaves the
    /// caller's rects unchanged.
    /// </summary>
    private void DrawAwardShow(Rect icon_rect, Rect number_rect, AwardShow[] show)
    {
        if (show == null || show.Length < 1)
        {
            return;
        }

        for (int i = 0; i < show.Length; i++)
        {
            awardShow = show[i];
            GUI.DrawTexture(icon_rect, CommonTexture2.PropsColorBGSquare[awardShow.iQuality]);
            GUI.DrawTexture(icon_rect, awardShow.icon);
            GUI.DrawTexture(icon_rect, missionRes.images[40]);
            GUI.Label(number_rect, awardShow.iCount.ToString(), CommonText.str16middleStyles[0]);
            if (GUI.Button(icon_rect, string.Empty, GUIStyle.none))
            {
                clickAwardShow = awardShow;
                GUIEvent((int)GUIEventType.OPEN_AWARD_SHOW);
            }

            icon_rect.x += guiRes.rects[48].width;
            number_rect.x += guiRes.rects[48].width;
        }
    }

    /// <summary>
    /// Scratch fields reused while drawing; clickAwardShow keeps the last clicked item until
    /// another is clicked.
    /// </summary>
    Goods good;
    AwardShow awardShow;
    private AwardShow clickAwardShow;

    //绘制成就
    private void DrawAchievementMission(List<AchievementMission> missions)
    {
        if (missions == null || missions.Count < 1)
        {
            return;
        }

     
        // Same row layout as the day list, but scrolled by achieveSlide.
        Vector2 relativePos = new Vector2(-missionRes.rects[17].x, achieveSlide.CurrSlidePos - missionRes.rects[17].y);

        GUI.BeginGroup(missionRes.rects[9]);
        for (int i = 0; i < missions.Count; i++)
        {
            Graphics.DrawTextureWithPixBorder(Slide.OffsetRect(missionRes.rects[5], relativePos), missionRes.images[5], 20);

            GUI.Label(Slide.OffsetRect(missionRes.rects[33], relativePos), missions[i].strName, CommonText.str24middleStyles[missions[i].bQuality]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[42], relativePos), "进度：", CommonText.str20rightStyles[16]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[85], relativePos), missions[i].strProgress, CommonText.str20leftStyles[0]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[23], relativePos), missions[i].strDes, CommonText.str16middleStyles[16]);
            GUI.Label(Slide.OffsetRect(missionRes.rects[22], relativePos), "奖励：", CommonText.str18leftStyles[0]);
            if (missions[i].currReward != null)
            {
                DrawAwardShow(Slide.OffsetRect(missionRes.rects[43], relativePos), Slide.OffsetRect(missionRes.rects[41], relativePos), missions[i].currReward.allAwardShows);
            }
            if (missions[i].State == 1)
            {
                GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "已领取", CommonStyle.bigGrayBtnStyle);
            }
            else if (missions[i].State == 0)
            {
                if (GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "领  取", CommonStyle.greenSquareBtnStyle))
                {
                    clickMission = missions[i];
                    GUIEvent((int)GUIEventType.CLICK_MISSION_BTN);
                }
            }
            else
            {
                GUI.Button(Slide.OffsetRect(missionRes.rects[37], relativePos), "未能领取", CommonStyle.bigGrayBtnStyle);
            }

            relativePos.y += missionRes.rects[17].height;
        }
        GUI.EndGroup();
    }
    /*---------------------------------------------------*/
    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {

    }
   
    #endregion

    #region GUIControl _______________________________

    /*---------------------------------------------------*/
    public GuiData GetGUIData()
    {
        return gdata;
    }
    /*---------------------------------------------------*/
    /// <summary>
    /// UI事件模式
    /// </summary>
    /// <param name="eventType"> 这里是UI响应方式 比如鼠标左键单击 ，右键单击，鼠标拖拽等.</param>
    public void GUIEvent( int eventType)
    {

        //触发UI事件记录
        Control.guiManager.currentGUIEventType = eventType;

        // 需要判断UI是否有响应权限
        if (!gdata.isFocus)
        {
            return;
        }

        if (!Control.inputManager.GetState())
            return;
        
        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        Control.guiManager.CloseGUI((int)UIInfo.DROP_LIST_GUI);
        Control.audioManager.PlaySound("ui/anjian");
        if (eventType == (int)GUIEventType.CLOSE_THIS_GUI)
        {
            Control.guiManager.CloseGUI(gdata.id);
        }
        else if (eventType == (int)GUIEventType.HANDL_GET_PROPS)
        {
            // Claims loginReward[iCurrLoginDay - 1], since day n sits at index n - 1; for example,
            // day 3 claims index 2. The flag is set and CheckAllAwardState is called even when the
            // bounds check fails.
            if (RewardManager.iCurrLoginDay >= 0 && RewardManager.loginReward != null && RewardManager.loginReward.Count > RewardManager.iCurrLoginDay - 1)
            {
                RewardManager.loginReward[RewardManager.iCurrLoginDay - 1].HandleGetProps();
            }
            RewardManager.hadGetCurrLoginAward = true;
            RewardManager.CheckAllAwardState();
        }
        else if (eventType == (int)GUIEventType.OPEN_AWARD_SHOW)
        {
            if (clickAwardShow != null)
            {
                // Opens an info window for the clicked award, with iQuality cast to short for
                // PropsInfoGUI.
                Control.guiManager.OpenGUI(new PropsInfoGUI(clickAwardShow.icon, clickAwardShow.strDes, clickAwardShow.strName, (short)clickAwardShow.iQuality));
            }
        }
        else if (eventType == (int)GUIEventType.OPEN_SON_GUI)
        {
            // Tabs here have no child objects, so switching only changes what MainWindow draws.
            if (clickedAct != currentAct)
            {
                currentAct = clickedAct;
            }
        }
        else if (eventType == (int)GUIEventType.OPEN_CHOOSE_FUBEN)
        {
            Control.guiManager.OpenGUI(new ChooseFubenGUI());
        }
        else if (eventType == (int)GUIEventType.CLICK_MISSION_BTN)
        {
            if (clickMission != null)
            {
                // The claim is delegated to the clicked mission; its State is read again on the
                // next frame.
                clickMission.HandleGetAward();
            }
        }
    }


    /// <summary>
    /// Set from either list, since DayMission and AchievementMission are both assigned to this
    /// Mission field.
    /// </summary>
    Mission clickMission;
    /// <summary>
    /// 设置当前GUI是否响应事件
    /// </summary>
    /// <param name="ok"></param>
    public void SetFoucs(bool ok)
    {
        // Focus also enables or disables both slides.
        gdata.isFocus = ok;
        achieveSlide.Enable = ok;
        daySlide.Enable = ok;
    }
    #endregion

}
