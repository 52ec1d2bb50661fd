/*
 * Handles the death prompt during a stage. Init reads the relive cost and remaining count from the
 * current scene and prepares a currency requirement, Open pauses the game, and Close lifts that
 * pause. Reviving rechecks the balance, spends the currency and revives the player, while giving
 * up opens the failed completion. Focus changes recheck the balance, so the shown count stays
 * current after a trip to the store.
 */
using UnityEngine;

/// <summary>
/// 复活界面：主角阵亡后打开，游戏暂停。复活消耗本关的复活元宝（Scene.iReliveConsume，经 ti_scene.dat 读入），
/// 余额不足时提示并前往商城；放弃则打开失败结算。
/// </summary>
public class ReliveGUI : IGUI
{
    private const int EVENT_RELIVE = 0;
    private const int EVENT_GIVE_UP = 1;

    /// <summary>
    /// 复活消耗的货币：元宝
    /// </summary>
    private const int RELIVE_PROP_ID = 1;

    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// Init also forces this to true when the stage cost is zero or negative, so the paid branch
    /// only runs when reliveNeed exists.
    /// </summary>
    private bool isFree;
    /// <summary>
    /// Tracks whether this window added to Control.Pause, so Close removes exactly one pause, and
    /// only after Open.
    /// </summary>
    private bool isPaused;
    private Goods reliveNeed;
    /// <summary>
    /// Relives left; for example, 3 allowed with 1 used gives 2. It stays 0 when no scene is
    /// loaded.
    /// </summary>
    private int iLeftTime;

    /// <summary>
    /// free 为 true 时免费复活（引导等场合）
    /// </summary>
    public ReliveGUI(bool free)
    {
        isFree = free;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_ReliveGUI;
        guiRes = new GUIResource("ReliveGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;

        int cost = 0;
        // Without a current scene the cost stays 0, so the window falls back to a free relive.
        if (SceneManager.sceneCore != null)
        {
            cost = SceneManager.sceneCore.iReliveConsume;
            iLeftTime = SceneManager.sceneCore.iReliveCount - Control.sceneManager.ReliveTime;
        }
        if (isFree || cost <= 0)
        {
            isFree = true;
        }
        else
        {
            reliveNeed = new Goods();
            reliveNeed.iPropId = RELIVE_PROP_ID;
            reliveNeed.NeedCount = cost;
            PropsManager.GetPropBaseInfo(ref reliveNeed);
            reliveNeed.LoadIcon();
            // Check runs once here so strCount is ready before the first Draw.
            reliveNeed.Check();
        }
    }

    public void Open()
    {
        gdata.isShow = true;
        Control.Pause++;
        isPaused = true;
    }

    public void Close()
    {
        if (isPaused)
        {
            Control.Pause--;
            isPaused = false;
        }
        if (guiRes != null)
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
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            Window(gdata.id);
            GUI.EndGroup();
        }
    }

    private void Window(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[2], guiRes.images[2], 60);
        GUI.Label(guiRes.rects[3], "你已阵亡", CommonText.str28middleStyles[7]);

        if (isFree)
        {
            GUI.Label(guiRes.rects[10], "本次可免费复活", CommonText.str24middleStyles[16]);
        }
        else
        {
            GUI.Label(guiRes.rects[4], "复活需要消耗：", CommonText.str24rightStyles[16]);
            GUI.DrawTexture(guiRes.rects[5], reliveNeed.icon);
            // strCount 由 Goods.Check 生成，余额不足时为红色
            MyGUI.Label(guiRes.rects[6], reliveNeed.strCount, CommonText.str24leftStyles[16]);
        }
        GUI.Label(guiRes.rects[7], string.Format("剩余复活次数：{0}", iLeftTime), CommonText.str20middleStyles[16]);

        if (GUI.Button(guiRes.rects[8], "复  活", CommonStyle.bigGreenSquareBtnStyle))
        {
            GUIEvent(EVENT_RELIVE);
            return;
        }
        if (GUI.Button(guiRes.rects[9], "放  弃", CommonStyle.bigGrayBtnStyle))
        {
            GUIEvent(EVENT_GIVE_UP);
        }
    }

    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        Control.audioManager.PlaySound("ui/anjian", 0f, 0f);

        switch (eventType)
        {
            case EVENT_RELIVE:
                // A free relive skips the currency check entirely.
                if (!isFree)
                {
                    // 与商城、时装相同的消耗检查：不足则提示并前往购买，够则扣除
                    if (!reliveNeed.Check())
                    {
                        // The window stays open after GotoBuy, and the SetFoucs recheck refreshes
                        // the count when focus returns.
                        reliveNeed.GotoBuy();
                        return;
                    }
                    // The currency is spent before the window closes and the player is revived.
                    PropsManager.HandleUseProps(reliveNeed.iPropId, reliveNeed.NeedCount);
                }
                Control.guiManager.CloseGUI(GUIDef.GUI_ReliveGUI);
                Control.playerManager.HandleRelivePlayer();
                break;
            case EVENT_GIVE_UP:
                Control.guiManager.CloseGUI(GUIDef.GUI_ReliveGUI);
                ChooseFubenGUI.OpenCompleteFubenGUI(false);
                break;
        }
    }

    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
        // 从商城等界面回来时余额可能已变化
        if (ok && reliveNeed != null)
        {
            reliveNeed.Check();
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

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
}
