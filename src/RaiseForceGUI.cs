/*
 * Presents the player's total score against a recommended power and offers ways to raise it. The
 * constructor fixes the mode. With a scene, the window can lead to the fashion, skill, pet or
 * store windows, or start the scene. Without one, Init resolves the needed power from the current
 * scene and, inside a dungeon, hides every detour so only closing remains. Close runs the optional
 * callback each time the window is torn down, whichever button led there.
 */
using UnityEngine;

/// <summary>
/// 提升战力界面：战力不足推荐战力时由礼包提示打开（ti_libao_tankuang.dat 中礼包编号为 -1 的提示）。
/// 从副本信息打开时（带关卡）可前往时装、技能、宠物、商城提升战力，或仍然进入关卡；
/// 从副本结算处打开时（不带关卡）只有关闭按钮，关闭时回调打开结算界面，免得玩家停在关卡里。
/// </summary>
public class RaiseForceGUI : IGUI
{
    private const int EVENT_CLOSE = 0;
    private const int EVENT_CONTINUE = 1;
    private const int EVENT_FASHION = 2;
    private const int EVENT_SKILL = 3;
    private const int EVENT_PET = 4;
    private const int EVENT_STORE = 5;

    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// Null when opened without a scene. This null selects the close-only mode and hides the
    /// continue button.
    /// </summary>
    private Scene clickScene;
    private int iNeedPower;
    /// <summary>
    /// True only when there is no scene and the player is in a dungeon. It hides the four detour
    /// buttons so the player cannot leave for another window while a result is pending.
    /// </summary>
    private bool isResultPending;
    /// <summary>
    /// Optional callback, invoked from Close.
    /// </summary>
    private MyGiftTipManager.CloseGiftTip closeEvent;

    public RaiseForceGUI(Scene scene, MyGiftTipManager.CloseGiftTip closeEvent = null)
    {
        clickScene = scene;
        this.closeEvent = closeEvent;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_RaiseForceGUI;
        guiRes = new GUIResource("RaiseForceGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;

        // The power comes from the clicked scene first, otherwise from the needed fight for the
        // current scene's base id. With neither, iNeedPower stays 0.
        if (clickScene != null)
        {
            iNeedPower = clickScene.iNeedPower;
        }
        else if (SceneManager.sceneCore != null)
        {
            iNeedPower = ChooseFubenGUI.GetSceneNeedFight(SceneManager.sceneCore.iBaseId);
        }
        // 不带关卡又在副本里，就是替代了结算界面
        isResultPending = clickScene == null && PlayerManager.IsInFuben;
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
        // The callback runs every time Close runs, including when a detour button closes this
        // window before opening another.
        if (closeEvent != null)
        {
            closeEvent();
        }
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
        GUI.Label(guiRes.rects[3], "提升战力", CommonText.str28middleStyles[16]);
        GUI.Label(guiRes.rects[4], string.Format("我的战力:{0}", PlayerManager.TotalScore), CommonText.str22leftStyles[7]);
        GUI.Label(guiRes.rects[5], string.Format("推荐战力:{0}", iNeedPower), CommonText.str22leftStyles[16]);
        GUI.Label(guiRes.rects[6], "你的战力偏低，挑战可能失败。强化时装、升级技能、培养宠物都能提升战力。", CommonText.str20leftStyles[16]);

        if (!isResultPending)
        {
            if (GUI.Button(guiRes.rects[7], "时装", CommonStyle.blueSquareBtnStyle))
            {
                GUIEvent(EVENT_FASHION);
                // Each handled button returns, so no later button is processed in the same pass
                // after the window state has changed.
                return;
            }
            if (GUI.Button(guiRes.rects[8], "技能", CommonStyle.blueSquareBtnStyle))
            {
                GUIEvent(EVENT_SKILL);
                return;
            }
            if (GUI.Button(guiRes.rects[9], "宠物", CommonStyle.blueSquareBtnStyle))
            {
                GUIEvent(EVENT_PET);
                return;
            }
            if (GUI.Button(guiRes.rects[10], "商城", CommonStyle.blueSquareBtnStyle))
            {
                GUIEvent(EVENT_STORE);
                return;
            }
        }

        // clickScene is checked first, so in close-only mode the continue button is neither drawn
        // nor clickable.
        if (clickScene != null && GUI.Button(guiRes.rects[11], "继续挑战", CommonStyle.orangeSquareBtnStyle))
        {
            GUIEvent(EVENT_CONTINUE);
            return;
        }
        if (GUI.Button(guiRes.rects[18], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    public void GUIEvent(int eventType)
    {
        // Clicks count only with focus, enabled input and guide permission.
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
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(GUIDef.GUI_RaiseForceGUI);
                break;
            case EVENT_CONTINUE:
                // 载入关卡会关闭所有界面，包括本界面
                Control.sceneManager.LoginScene(clickScene);
                break;
            case EVENT_FASHION:
                // Each detour closes this window before opening its target, so the two are never
                // on screen together.
                Control.guiManager.CloseGUI(gdata.id);
                Control.guiManager.OpenGUI(new FashionGUI(EFashionType.ECloth));
                break;
            case EVENT_SKILL:
                Control.guiManager.CloseGUI(gdata.id);
                Control.guiManager.OpenGUI(new SkillGUI());
                break;
            case EVENT_PET:
                Control.guiManager.CloseGUI(gdata.id);
                Control.guiManager.OpenGUI(new PetGUI());
                break;
            case EVENT_STORE:
                Control.guiManager.CloseGUI(gdata.id);
                Control.guiManager.OpenGUI(new StoreGUI(EStoreType.EGift));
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
