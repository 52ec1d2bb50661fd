/*
 * Draws a clickable box in the bottom-left corner of the screen, but only while the game is
 * loading data or installing. A click plays a sound, opens the box and rolls a reward: usually a
 * few coins added to a running total and shown as "+N", otherwise a random face icon. Either way
 * an icon flies across the box. The box closes itself after the flight and wait times have passed.
 * GetClickBoxAward turns the running total into a single Props entry, and FreeData resets it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClickBoxGUI
{

    /// <summary>
    /// Created lazily by the Instance getter on first access.
    /// </summary>
    private static ClickBoxGUI instance = null;

    private GUIResource guiRes;

    private GuiData gdata;

    private bool isBoxOpen = false;

    private float fStoreTime = 0f;

    private string[] aStrFaceChats;

    private string[] aStrMoneyChats;

    private string[] aStrMoneyNames;

    /// <summary>
    /// Template for iGetMoney, holding one slot to match aStrMoneyNames. Counters are cloned from
    /// it, so adding coins never changes this shared static array.
    /// </summary>
    private static int[] defaultGetMoney = new int[] { 0 };

    private int[] iGetMoney;

    /// <summary>
    /// Added to fArriveWaitTime (0.2 + 0.3 = 0.5 s) to decide when Draw closes the box, and also
    /// passed to the fly animation so the two stay in step.
    /// </summary>
    private float fFlyTime = 0.2f;

    private float fArriveWaitTime = 0.3f;

    private string strChat = string.Empty;

    private string strTips = "呦~点我，点我!";

    /// <summary>
    /// Exclusive upper bound of the face roll, so face numbers 1 to 50 can be loaded.
    /// </summary>
    private int iMaxFaceBianHao = 51;

    /// <summary>
    /// Percentage chance of a coin result: rolls 1 to 70 out of 1 to 100 give coins.
    /// </summary>
    private int iMoneyQuanZhi = 70;

    public static ClickBoxGUI Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ClickBoxGUI();
            }
            return instance;
        }
    }

    public ClickBoxGUI()
    {
        this.Init();
    }

    public void Init()
    {
        this.gdata = new GuiData();
        this.gdata.isShow = false;
        this.gdata.id = 0;


        this.guiRes = new GUIResource("ClickBoxGUI");
        this.gdata.x = guiRes.ox;
        this.gdata.y = guiRes.oy;
        this.gdata.width = guiRes.width;
        this.gdata.height = guiRes.height;

        this.fStoreTime = Time.time;

        this.aStrFaceChats = new string[] { "呦呦~", "来打我呀！", "来追我呀！", "嘿嘿嘿", "来呀~", "爱我~", "气死你~", "哈哈哈", "不错哦~", "破手机~", 
       												"好腻害~", "Hello World~", "你不懂~", "缺心眼儿~", "可爱的小尸兵~", "打倒土豪！", "五毛党", "策划是SB", "程序是SB", "美术是SB", 
       												"我是SB", "来打我呀！", "好牛B的样子", "放学别走~", "点你妹儿", "我在装逼", "斯...斯国一", "什么鬼！", "憋说话~吻我", "能骗到我？",
       												"猴赛雷！", "炖母鸡~", "我要打八杆", "萌萌哒", "整个人都不好了", "画面太美不敢看", "现在问题来了", "只想安静地做个美男子", "你家里人知道吗?", "挖掘机技术哪家强",
       												"蛮拼的", "一百块钱都不给我", "然并卵", "城会玩", "上交给国家", "小伙伴们都惊呆了~", "感觉不会再爱了", "不明觉厉", "火钳刘明", "人艰不拆", 
       												"喜大普奔", "累觉不爱", "我选择狗带~", "怪我咯", "吓死宝宝了！"
                                    };
        this.aStrMoneyChats = new string[] { "发财了~", "我要当土豪~", "喔~斯国一", "求包养~", "拿去花~", "咱有钱", "今晚跟我睡", "铜钱也是钱", "有钱任性" };
        this.aStrMoneyNames = new string[] { "ui_zjm_tongqian" };

        // The clone gives this instance its own counter, starting from the template's 0.
        this.iGetMoney = (int[])defaultGetMoney.Clone();
    }

    /// <summary>
    /// Clears the caller's list and adds exactly one item whose stack is the coins gathered since
    /// the last FreeData. If no coins were won, the stack is 0.
    /// </summary>
    public void GetClickBoxAward(ref List<Props> list)
    {
        list.Clear();
        Props goods = new Props();
        goods.iTempleteId = 2;
        goods.iCurrStack = this.iGetMoney[0];
        list.Add(goods);
    }

    public void FreeData()
    {
        this.iGetMoney = (int[])defaultGetMoney.Clone();
    }

    public void Free()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
    }

    public void Update()
    { }

    public void Draw()
    {
        // Outside those two states it returns before reading gdata or guiRes.
        if((Control.gameStatus != Control.STATUS_LOADING_DATA) && (Control.gameStatus != Control.STATUS_INSTALL))
        {
            return;
        }

        // Closes the box 0.5 s after the click that opened it and clears the "+N" text.
        if ((Time.time - fStoreTime >= fFlyTime + fArriveWaitTime) && isBoxOpen)
        {
            strChat = string.Empty;
            isBoxOpen = false;
        }

        // Anchors the group at the bottom-left corner of the screen, so every rect drawn below is
        // relative to it.
        GUI.BeginGroup(new Rect(0f, Screen.height - gdata.height, gdata.width, gdata.height));

        if (isBoxOpen)
        {
            GUI.DrawTexture(guiRes.rects[32], guiRes.images[32]);
        }
        else
        {
            GUI.DrawTexture(guiRes.rects[70], guiRes.images[70]);
        }

        Graphics.DrawTextureWithPixBorder(guiRes.rects[6], guiRes.images[6], 14);
        MyGUI.Label(guiRes.rects[8], strTips, CommonText.str20middleStyles[0], 1.0f);

        // A transparent button placed over the closed-box rect catches the click.
        if (GUI.Button(guiRes.rects[70], string.Empty, GUIStyle.none))
        {
            this.GUIEvent(GUIEventType.CLICK);
        }

        MyGUI.Label(guiRes.rects[3], strChat, CommonText.str18middleStyles[0], 1.0f);

        Graphics.DrawFlyIcon();

        GUI.EndGroup();
    }

    public void GUIEvent(int eventType)
    {
        if (eventType == GUIEventType.CLICK)
        {
            // Clicks while the box is open are ignored, so each open cycle gives exactly one roll.
            if (!isBoxOpen)
            {
                Control.audioManager.PlaySound("yx_ui_dianji", 0f, 0f);
                isBoxOpen = true;
                fStoreTime = Time.time;
                RandomIcon();
            }
        }
    }

    private void RandomIcon()
    {
        int iRandom = Random.Range(1, 101);
        Texture2D flyIcon = null;
        if (iRandom <= iMoneyQuanZhi)
        {
            int iName = Random.Range(0, aStrMoneyNames.Length);
            flyIcon = CommonTexture2.EconomicIcon[2];

            int iChat = Random.Range(0, aStrMoneyChats.Length);
            // The integer overload of Random.Range excludes its maximum, so each coin roll adds 1
            // to 9.
            int iGet = Random.Range(1, 10);
            // iName indexes both aStrMoneyNames and iGetMoney, so both arrays need the same
            // length.
            iGetMoney[iName] = iGetMoney[iName] + iGet;

            strChat = string.Format("+{0}", iGet); 
        }
        else
        {
            int iCurrFaceBianHao = Random.Range(1, iMaxFaceBianHao);
            // Numbers below 10 get a leading zero: 7 loads "UI/Face/07" and 23 loads "UI/Face/23".
            if (iCurrFaceBianHao < 10)
            {
                flyIcon = Resources.Load("UI/Face/0" + iCurrFaceBianHao, typeof(Texture2D)) as Texture2D;
            }
            else
            {
                flyIcon = Resources.Load("UI/Face/" + iCurrFaceBianHao, typeof(Texture2D)) as Texture2D;
            }

            int iChat = Random.Range(0, aStrFaceChats.Length);
            strChat = string.Empty;
            
 
        }
        // Both branches pass their chosen icon here with the same timings.
        Graphics.AddIconReadyToFly(guiRes.rects[1], guiRes.rects[2], null,
           flyIcon, 0.1f, fFlyTime, fArriveWaitTime, 1.3f);
    }

    public void SetFoucs(bool ok)
    {
    }

    // 获取当前控件按钮实例编号, 缺省返回0
    public int CurrentClickButton()
    {
        // Always returns 0.
        return 0;
    }

    // 暗黑提示控件
    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    { }
}
