/*
 * Shows a gift-pack purchase screen in one of two modes. A store id shows that single store entry,
 * while -1 shows every time-limited gift from StoreManager as a column of tabs beside the selected
 * gift's picture. Init builds the layout and loads icons, and Open shows it and logs a statistics
 * event. Each frame, Action animates two pulses that Draw applies to the action button and a flag
 * image. GUIEvent handles presses, FinishBuy drops sold-out gifts, and Close frees resources
 * before running the optional callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftGUI : IGUI, IPropModify
{
    private const int EVENT_CLOSE = 0;
    private const int EVENT_SELECT_GIFT = 1;
    private const int EVENT_BUY = 2;
    private const int EVENT_TRY_USE = 3;
    private const int EVENT_GO_CONSUME = 4;

    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// -1 selects list mode, any other value single-entry mode; most methods branch on it.
    /// </summary>
    private int iStoreId;
    private List<TimeLimitGift> timeLimitGift;
    private StoreData currStoreData;
    private int iCurrIndex;
    private int iClickIndex;
    private bool isTryUse = false;
    private Scene clickScene;
    private Vector2 clickBgPivot;
    private Vector2 clickFlagPivot;
    private float fFlagScaleStartTime;
    private float fBgScaleStartTime;
    private float fClickBgScale = 1;
    private float fFlagScale = 1;
    private float fFlagScaleDuration = 0.5f;
    private float fClickScaleDuration = 0.25f;
    private string strOrigionGUI;
    private MyGiftTipManager.CloseGiftTip closeEvent;
    /// <summary>
    /// Only stores the arguments. Init must run before Open, Draw, SetGUIResourceList or GUIEvent,
    /// since they use gdata or guiRes.
    /// </summary>
    public GiftGUI(string origionGUI, int storeId = -1, bool tryuse = false, Scene scene = null, MyGiftTipManager.CloseGiftTip closeEvent = null)
    {
        iStoreId = storeId;
        isTryUse = tryuse;
        clickScene = scene;
        strOrigionGUI = origionGUI;
        this.closeEvent = closeEvent;
    }
    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_GiftGUI;
        guiRes = new GUIResource("GiftGUI",true,-1,-1);
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        // With an empty gift list nothing is selected and currStoreData stays null, so only the
        // close button can be drawn.
        if (iStoreId != -1)
        {
            currStoreData = StoreManager.GetStoreById(iStoreId);
            currStoreData.Reset();
        }
        else
        {
            timeLimitGift = StoreManager.timeLimitGift;
            if (timeLimitGift.Count > 0)
            {
                iCurrIndex = 0;
                currStoreData = timeLimitGift[iCurrIndex].storeData;
            }
            for (int i = 0; i < timeLimitGift.Count; i++)
            {
                timeLimitGift[i].storeData.Reset();
            }
        }
        // Centers of the button rect 8 and the flag rect 12, so each pulse grows around the middle
        // of its image.
        clickBgPivot = new Vector2(guiRes.rects[8].x + guiRes.rects[8].width * 0.5f, guiRes.rects[8].y + guiRes.rects[8].height * 0.5f);
        clickFlagPivot = new Vector2(guiRes.rects[12].x + guiRes.rects[12].width * 0.5f, guiRes.rects[12].y + guiRes.rects[12].height * 0.5f);
        fClickBgScale = 1;
        fFlagScale = 1.5f;
        LoadIcon();
        if (currStoreData != null)
        {
            currStoreData.Reset();
        }
    }
    private void LoadIcon()
    {
        if (iStoreId == -1)
        {
            if (timeLimitGift != null)
            {
                for (int i = 0; i < timeLimitGift.Count; i++)
                {
                    timeLimitGift[i].LoadIcon();
                    // Tabs stack downward from rects[2], one rects[4].height apart: with y 100 and
                    // a step of 80, tab 2 sits at y 260.
                    timeLimitGift[i].rect = guiRes.rects[2];
                    timeLimitGift[i].rect.y += guiRes.rects[4].height * i;
                }
            }
        }
        else
        {
            if (currStoreData != null)
            {
                currStoreData.bigTexPhoto = Resource.GetIcon(currStoreData.strBigIcon, 670, 456);
            }
        }
    }
    private void FreeIcon()
    {
        if (iStoreId == -1)
        {
            if (timeLimitGift != null)
            {
                for (int i = 0; i < timeLimitGift.Count; i++)
                {
                    timeLimitGift[i].FreeIcon();
                }
            }
        }
        else
        {
            if (currStoreData != null)
            {
                Resource.FreeIcon(currStoreData.strBigIcon);
            }
        }
    }
    private void Free()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
        FreeIcon();
    }
    public void Open()
    {
        gdata.isShow = true;
        if (iStoreId == -1)
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData["Open"] = strOrigionGUI;
            Statistics.OnEvent( "所有礼包" , eventData);
        }
        else
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData["Open"] = strOrigionGUI;
            Statistics.OnEvent(currStoreData.strName, eventData);
        }
    }
    public void Close()
    {
        Free();
        if (closeEvent != null)
        {
            closeEvent();
        }
    }
    public void Action()
    {
        if (gdata != null && gdata.isFocus)
        {
            // The flag pulse repeats every 0.5 s: it shrinks from 1.1 to 1, then grows back, with
            // t = elapsed / 0.25 running 0 to 1 in each half. At 0.1 s, t is 0.4 and the scale is
            // 1.06. The divisors 0.25 here and 0.125 below equal half of each duration, so they
            // must change with them.
            float flagElapsed = Time.time - fFlagScaleStartTime;
            if (flagElapsed <= fFlagScaleDuration)
            {
                if (flagElapsed < fFlagScaleDuration * 0.5f)
                {
                    fFlagScale = Mathf.Lerp(1.1f, 1f, flagElapsed / 0.25f);
                }
                else
                {
                    // At the flag's midpoint a button pulse starts if none is running, giving one
                    // button pulse per flag cycle.
                    if (fBgScaleStartTime == -1) fBgScaleStartTime = Time.time;
                    fFlagScale = Mathf.Lerp(1, 1.1f, flagElapsed / 0.25f - 1);
                }
            }
            else
            {
                fFlagScale = 1.1f;
                fFlagScaleStartTime = Time.time;
            }
            if (fBgScaleStartTime != -1)
            {
                float bgElapsed = Time.time - fBgScaleStartTime;
                // The button pulse lasts 0.25 s, from 1.1 to 1 and back, and then ends by setting
                // the start time to -1.
                if (bgElapsed <= fClickScaleDuration)
                {
                    if (bgElapsed < fClickScaleDuration * 0.5f)
                    {
                        fClickBgScale = Mathf.Lerp(1.1f, 1f, bgElapsed / 0.125f);
                    }
                    else
                    {
                        fClickBgScale = Mathf.Lerp(1, 1.1f, bgElapsed / 0.125f - 1);
                    }
                }
                else
                {
                    fBgScaleStartTime = -1;
                }
            }
        }
    }
    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            MainWindow(gdata.id);
            GUI.EndGroup();
        }
    }
    private void MainWindow(int windowID)
    {
        // Pressing a tab records its index and raises EVENT_SELECT_GIFT. The selected tab gets its
        // active image drawn over it.
        if (iStoreId == -1)
        {
            for (int i = 0; i < timeLimitGift.Count; i++)
            {
                if (GUI.Button(timeLimitGift[i].rect, string.Empty, timeLimitGift[i].style))
                {
                    iClickIndex = i;
                    GUIEvent(EVENT_SELECT_GIFT);
                }
                if (i == iCurrIndex)
                {
                    GUI.DrawTexture(timeLimitGift[i].rect, timeLimitGift[i].activeIcon);
                }
            }
        }
        if (currStoreData != null)
        {
            GUI.DrawTexture(guiRes.rects[6], currStoreData.bigTexPhoto);
            // ScaleAroundPivot changes GUI.matrix for everything drawn afterwards, so the saved
            // matrix is restored after the button and again after the flag.
            Matrix4x4 tempMatrix = GUI.matrix;
            GUIUtility.ScaleAroundPivot(new Vector2(fClickBgScale, fClickBgScale), clickBgPivot);
            // Try-use mode offers the free trial. A bConsumeType below 10 buys directly and shows
            // the final price with an icon. Otherwise EVENT_GO_CONSUME opens the screen whose id
            // is bConsumeType.
            if (isTryUse)
            {
                if (MyGUI.Button(guiRes.rects[8], "免费试用", CommonStyle.bigGreenSquareBtnStyle))
                {
                    GUIEvent(EVENT_TRY_USE);
                }
            }
            else if (currStoreData.bConsumeType < 10)
            {
                if (GUI.Button(guiRes.rects[8], string.Empty, CommonStyle.bigGreenSquareBtnStyle))
                {
                    GUIEvent(EVENT_BUY);
                }
                GUI.Label(guiRes.rects[10], currStoreData.strFinalPrice, CommonText.str26leftStyles[0]);
                GUI.DrawTexture(guiRes.rects[9], guiRes.images[9]);
            }
            else if (MyGUI.Button(guiRes.rects[8], "前往获取", CommonStyle.bigGreenSquareBtnStyle))
            {
                GUIEvent(EVENT_GO_CONSUME);
            }
            GUI.matrix = tempMatrix;
            // Returns early if a handler above left gdata null, as Free does, since the flag
            // drawing also needs guiRes.
            if (gdata == null) return;  //试用后界面已关闭
            GUIUtility.ScaleAroundPivot(new Vector2(fFlagScale, fFlagScale), clickFlagPivot);
            GUI.DrawTexture(guiRes.rects[12], guiRes.images[12]);
            GUI.matrix = tempMatrix;
        }
        if (!isTryUse)
        {
            if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
            {
                GUIEvent(EVENT_CLOSE);
            }
        }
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
    public void GUIEvent(int eventType)
    {
        Control.guiManager.currentGUIEventType = eventType;
        // Presses count only with focus, enabled input and the guide's permission, though the
        // event type above is recorded regardless.
        if (!(gdata.isFocus && Control.inputManager.GetState())) return;
        //引导检查
        if (!Control.myGuideManager.CanTriggerUiEvent()) return;
        Control.guiManager.CloseGUI(GUIDef.GUI_TipsInfoGUI);  //点击时关闭小提示
        Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        switch (eventType)
        {
            case EVENT_CLOSE:
                if (clickScene != null)
                {
                    Control.sceneManager.LoginScene(clickScene);
                }
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_SELECT_GIFT:
                if (iClickIndex != iCurrIndex)
                {
                    iCurrIndex = iClickIndex;
                    currStoreData = timeLimitGift[iCurrIndex].storeData;
                    if (currStoreData != null)
                    {
                        currStoreData.Reset();
                    }
                }
                break;
            case EVENT_BUY:
                if (currStoreData != null)
                {
                    currStoreData.DoBuy(GUIDef.GetGuiNameById(gdata.id), FinishBuy);
                }
                break;
            case EVENT_TRY_USE:
                //免费试用
                if (currStoreData != null)
                {
                    // gdata.id is read before the screen closes, and the trial starts only after
                    // it is closed.
                    Control.guiManager.CloseGUI(gdata.id);
                    currStoreData.HandleTryUse();
                }
                break;
            case EVENT_GO_CONSUME:
                //前往充值界面
                if (currStoreData != null)
                {
                    Control.guiManager.OpenGUIById(currStoreData.bConsumeType, null, "礼包界面");
                }
                break;
        }
    }
    private void FinishBuy(StoreData store)
    {
        // Acts only when a limited item reaches its purchase limit; an iMaxBuyTime of -1 means
        // unlimited.
        if (store.iMaxBuyTime != -1 && store.iHadBuyTime >= store.iMaxBuyTime)
        {
            if (iStoreId == -1)
            {
                int index = -1;
                int j = 0;
                // The remaining tabs are laid out again with their own counter j, so the sold-out
                // tab leaves no gap. For example, with three gifts and the middle one sold out,
                // the third moves to slot 1.
                for (int i = 0; i < timeLimitGift.Count; i++)
                {
                    if (timeLimitGift[i].iStoreId == store.iGuid)
                    {
                        index = i;
                        continue;
                    }
                    timeLimitGift[i].rect = guiRes.rects[2];
                    timeLimitGift[i].rect.y += guiRes.rects[4].height * j;
                    j++;
                }
                if (index != -1)
                {
                    timeLimitGift[index].FreeIcon();
                    timeLimitGift.RemoveAt(index);
                }
                // Selection returns to the first gift, and with none left the screen closes.
                if (timeLimitGift.Count > 0)
                {
                    iCurrIndex = 0;
                    currStoreData = timeLimitGift[iCurrIndex].storeData;
                }
                else
                {
                    Control.guiManager.CloseGUI(gdata.id);
                }
            }
            else
            {
                Control.guiManager.CloseGUI(gdata.id);
            }
        }
    }
    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
    }
    public void PropModifyEvent()
    {
        if (iStoreId != -1)
        {
            currStoreData.Reset();
        }
        else
        {
            for (int i = 0; i < timeLimitGift.Count; i++)
            {
                timeLimitGift[i].storeData.Reset();
            }
        }
    }
}
