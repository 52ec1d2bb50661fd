/*
 * Shows a stage's details before entry, reading everything from the Scene passed to the
 * constructor. Init loads the layout, computes the award spacing, and loads 60x60 icons for the
 * clear rewards and, below three stars, for the first three-star rewards. Close frees the layout
 * and releases those same icons, so the two arrays must not change in between. Clicks pass through
 * GUIEvent, which ignores them unless the window has focus, input is enabled and the guide allows
 * it. Accepted clicks close the window, open prop info for an award, or enter the stage.
 */
using UnityEngine;

/// <summary>
/// 副本信息界面：关卡名称、描述、推荐战力、三星条件与奖励预览。
/// “进入关卡”先触发进入关卡的礼包提示（提示界面关闭时再进入），没有提示则直接载入关卡。
/// </summary>
public class FubenInfoGUI : IGUI
{
    private const int EVENT_CLOSE = 0;
    private const int EVENT_ENTER = 1;
    private const int EVENT_CLICK_AWARD = 2;
    private const int MAX_STAR = 3;

    private GUIResource guiRes;
    private GuiData gdata;
    private Scene currScene;
    private AwardShow[] completeShows;
    private AwardShow[] firstShows;
    private AwardShow clickAwardShow;
    private float fAwardStride;

    public FubenInfoGUI(Scene scene)
    {
        currScene = scene;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_FubenInfoGUI;
        guiRes = new GUIResource("FubenInfoGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.ForceShowScene = true;
        gdata.isDrawEconomic = true;

        // 相邻两个奖励图标的间距取第二个图标(14)与第一个(12)的横向距离
        fAwardStride = guiRes.rects[14].x - guiRes.rects[12].x;

        // These are the scene's own arrays, not copies, so loading and freeing icons here writes
        // into the scene's award entries.
        if (currScene.completeReward != null)
        {
            completeShows = currScene.completeReward.allAwardShows;
        }
        // 首通奖励要三星通关才发放，已满三星的关卡不再显示
        if (currScene.firstCompleteReward != null && currScene.iApp < MAX_STAR)
        {
            firstShows = currScene.firstCompleteReward.allAwardShows;
        }
        LoadIcons(completeShows, false);
        LoadIcons(firstShows, false);
    }

    private static void LoadIcons(AwardShow[] shows, bool free)
    {
        if (shows == null)
        {
            return;
        }
        for (int i = 0; i < shows.Length; i++)
        {
            if (free)
            {
                // The icon is freed by the same name it was loaded with. The reference is then
                // cleared so the entry no longer points at the released texture.
                Resource.FreeIcon(shows[i].strIcon);
                shows[i].icon = null;
            }
            else
            {
                shows[i].icon = Resource.GetIcon(shows[i].strIcon, 60, 60, false, false);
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
        gdata = null;
        LoadIcons(completeShows, true);
        LoadIcons(firstShows, true);
        completeShows = null;
        firstShows = null;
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
        MyGUI.Label(guiRes.rects[3], currScene.strName, CommonText.str28middleStyles[16]);
        GUI.Label(guiRes.rects[4], currScene.strTag, CommonText.str20middleStyles[4]);
        GUI.Label(guiRes.rects[5], currScene.strDes, CommonText.str20leftStyles[16]);

        GUI.Label(guiRes.rects[6], string.Format("推荐战力:{0}", currScene.iNeedPower), CommonText.str20leftStyles[16]);
        // 战力低于推荐值时标红
        GUI.Label(guiRes.rects[7], string.Format("我的战力:{0}", PlayerManager.TotalScore),
            CommonText.str20leftStyles[PlayerManager.TotalScore < currScene.iNeedPower ? 7 : 13]);

        GUI.Label(guiRes.rects[8], "三星条件", CommonText.str22leftStyles[16]);
        if (currScene.finishCondition != null)
        {
            Rect row = guiRes.rects[9];
            Rect star = guiRes.rects[10];
            // At most three conditions are drawn, each row and its star moved down by the height
            // of rect 9. Any further conditions are not shown.
            for (int i = 0; i < currScene.finishCondition.Length && i < MAX_STAR; i++)
            {
                GUI.DrawTexture(star, guiRes.images[10]);
                GUI.Label(row, currScene.finishCondition[i].strComplete, CommonText.str18leftStyles[16]);
                row.y += guiRes.rects[9].height;
                star.y += guiRes.rects[9].height;
            }
        }

        GUI.Label(guiRes.rects[11], "通关奖励", CommonText.str22leftStyles[16]);
        DrawAwardShows(guiRes.rects[12], guiRes.rects[13], completeShows);
        // The first-clear heading is hidden when the array is null (a three-star stage, or no
        // reward) or empty.
        if (firstShows != null && firstShows.Length > 0)
        {
            GUI.Label(guiRes.rects[15], "首次三星通关奖励", CommonText.str22leftStyles[16]);
            DrawAwardShows(guiRes.rects[16], guiRes.rects[17], firstShows);
        }

        if (GUI.Button(guiRes.rects[18], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
            // Drawing stops once the close button is handled, so the enter button is not processed
            // in the same frame.
            return;
        }
        if (GUI.Button(guiRes.rects[20], string.Empty, CommonStyle.goFightBtnStyle))
        {
            GUIEvent(EVENT_ENTER);
        }
    }

    private void DrawAwardShows(Rect icon_rect, Rect number_rect, AwardShow[] shows)
    {
        if (shows == null)
        {
            return;
        }
        for (int i = 0; i < shows.Length; i++)
        {
            // iQuality must be a valid index into PropsColorBGSquare.
            GUI.DrawTexture(icon_rect, CommonTexture2.PropsColorBGSquare[shows[i].iQuality]);
            GUI.DrawTexture(icon_rect, shows[i].icon);
            GUI.Label(number_rect, shows[i].iCount.ToString(), CommonText.str16rightStyles[0]);
            if (GUI.Button(icon_rect, string.Empty, GUIStyle.none))
            {
                // The clicked award is kept in a field because GUIEvent takes only an event type.
                // The field stays set after the click.
                clickAwardShow = shows[i];
                GUIEvent(EVENT_CLICK_AWARD);
            }
            // Example: with the first icon at x 100 and the second at x 170, the stride is 70, so
            // the third award is drawn at x 240. Its number label shifts by the same amount.
            icon_rect.x += fAwardStride;
            number_rect.x += fAwardStride;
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

        // Every event that passes the checks plays the click sound, with no delay-line test.
        Control.audioManager.PlaySound("ui/anjian", 0f, 0f);

        switch (eventType)
        {
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_ENTER:
                // 触发了礼包提示时，由提示界面关闭时载入关卡
                if (MyGiftTipManager.TriggerGift(GUIDef.GetGuiNameById(gdata.id), GiftTip.ETrigger.EEnterScene, currScene.iSceneID.ToString(), currScene))
                {
                    return;
                }
                // 载入关卡会关闭所有界面，包括本界面
                Control.sceneManager.LoginScene(currScene);
                break;
            case EVENT_CLICK_AWARD:
                if (clickAwardShow != null)
                {
                    Control.guiManager.OpenGUI(new PropsInfoGUI(clickAwardShow.icon, clickAwardShow.strDes, clickAwardShow.strName, (short)clickAwardShow.iQuality));
                }
                break;
        }
    }

    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
    }

    public int CurrentClickButton()
    {
        // This always returns 0, and DrawHintBox does nothing.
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
