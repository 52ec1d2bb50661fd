/*
 * Shows the result panel after a stage ends. Init reads the stage's finish conditions. On success
 * it calls CalcAwards, which merges drops, complete, first and click-box rewards into one list,
 * grants a new item for each entry, loads icons and saves; stars are the number of conditions
 * whose IsDone is true. Open raises Control.Pause, and Close lowers it once and frees resources
 * and icons. Draw renders the panel each frame, and button clicks go through GUIEvent, which acts
 * only with focus, input state and guide permission.
 */
using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 副本结算界面。通关时计算星数与奖励（SceneManager.CalcCompleteReward，会记录关卡星数并解锁下一关），
/// 发放关卡掉落（双倍掉落时翻倍）、通关奖励、首次三星奖励与载入小游戏的铜钱（双倍经验时经验翻倍），
/// 然后存档。失败时只显示条件完成情况。可再来一次或返回主城。打开期间游戏暂停。
/// </summary>
public class CompleteFubenGUI : IGUI
{
    private const int EVENT_AGAIN = 0;
    private const int EVENT_LEAVE = 1;
    private const int EVENT_CLICK_AWARD = 2;
    private const int EVENT_STRONGER = 3;
    private const int MAX_STAR = 3;
    private const int EXP_ID = 3;
    private const string AWARD_NAME = "副本结算";

    private GUIResource guiRes;
    private GuiData gdata;
    private bool isFinish;
    private bool isPaused;
    private int iStar;
    private BaseCondition[] conditions;
    private List<Props> awards = new List<Props>();
    private Props clickAward;
    private float fAwardStride;

    public CompleteFubenGUI(bool finish)
    {
        // Only stores the flag; nothing is loaded until Init runs, so Init must come before Open,
        // Draw or GUIEvent use gdata and guiRes.
        isFinish = finish;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_CompleteFubenGUI;
        guiRes = new GUIResource("CompleteFubenGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;

        // 相邻两个奖励图标的间距取第二个图标(14)与第一个(12)的横向距离
        fAwardStride = guiRes.rects[14].x - guiRes.rects[12].x;

        // Without a scene core, conditions stay null and no rewards are computed or granted, so
        // the panel shows zero stars and the no-award text.
        if (SceneManager.sceneCore != null)
        {
            conditions = SceneManager.sceneCore.finishCondition;
            if (isFinish)
            {
                CalcAwards(SceneManager.sceneCore.iBaseId);
            }
        }

        // Stars count finished conditions and are counted only on success; two of three conditions
        // done gives 2 stars. Draw shows at most MAX_STAR stars whatever the count.
        iStar = 0;
        if (isFinish && conditions != null)
        {
            foreach (BaseCondition condition in conditions)
            {
                if (condition.IsDone)
                {
                    iStar++;
                }
            }
        }
    }

    /// <summary>
    /// 计算并发放通关奖励
    /// </summary>
    private void CalcAwards(int sceneId)
    {
        // 结算前已满三星的关卡已经领过首次三星奖励
        int prevApp = ChooseFubenGUI.GetSceneApp(sceneId);

        // These defaults stand if CalcCompleteReward does not overwrite them, and AddAwards skips
        // null lists.
        EFirstAwardState firstState = EFirstAwardState.ECannotget;
        List<Props> firstReward = null;
        List<Props> completeReward = null;
        Control.sceneManager.CalcCompleteReward(ref firstState, ref firstReward, ref completeReward);

        bool doubleDrop = PlayerManager.currRecord.doubleDrop;
        foreach (Props drop in Control.sceneManager.DropProps)
        {
            // Double drop doubles only scene drops, so a stack of 3 becomes 6. If that drop is the
            // exp template and double exp is also on, AddAward doubles it again, giving 12.
            AddAward(drop.iTempleteId, doubleDrop ? drop.iCurrStack * 2 : drop.iCurrStack);
        }
        AddAwards(completeReward);
        // The first reward is added only when CalcCompleteReward marks it as available and the
        // stage had fewer than three stars before this run.
        if (firstState == EFirstAwardState.ECanget && prevApp < MAX_STAR)
        {
            AddAwards(firstReward);
        }
        List<Props> boxAward = new List<Props>();
        ClickBoxGUI.Instance.GetClickBoxAward(ref boxAward);
        AddAwards(boxAward);

        // 发放的是新建的物品，显示用的列表不进背包
        foreach (Props award in awards)
        {
            // Each merged entry is granted once with its total count, after all doubling has been
            // applied.
            PropsManager.HandleGetProps(PropsManager.CreateProps(award.iTempleteId, award.iCurrStack), false, AWARD_NAME);
            LoadIcon(award, false);
        }
        // Saving happens after every award is granted, so one save covers all of them.
        Control.playerManager.SaveAllPlayerData();
    }

    private void AddAwards(List<Props> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (Props prop in list)
        {
            AddAward(prop.iTempleteId, prop.iCurrStack);
        }
    }

    /// <summary>
    /// 同种物品合并显示；双倍经验时经验翻倍
    /// </summary>
    private void AddAward(int templeteId, int count)
    {
        // Zero and negative counts are dropped before doubling, so they never create an empty
        // entry.
        if (count <= 0)
        {
            return;
        }
        if (templeteId == EXP_ID && PlayerManager.currRecord.doubleExp)
        {
            count *= 2;
        }
        // Merges by template id, so each item appears once; 50 coins from drops plus 100 from the
        // complete reward show as one entry of 150.
        foreach (Props award in awards)
        {
            if (award.iTempleteId == templeteId)
            {
                award.iCurrStack += count;
                return;
            }
        }
        // A new Props is created for display, so later stack changes do not touch the source
        // reward lists.
        awards.Add(PropsManager.CreateProps(templeteId, count));
    }

    /// <summary>
    /// 货币用公共图标，物品图标按名称加载/释放
    /// </summary>
    private static void LoadIcon(Props award, bool free)
    {
        // Template ids below 10 use a shared currency icon, with the index clamped into the
        // EconomicIcon range. These icons are left alone when freeing.
        if (award.iTempleteId < 10)
        {
            if (!free)
            {
                award.icon = CommonTexture2.EconomicIcon[Mathf.Clamp(award.iTempleteId, 0, CommonTexture2.EconomicIcon.Length - 1)];
            }
        }
        else if (free)
        {
            Resource.FreeIcon(award.strIcon);
        }
        else
        {
            award.icon = Resource.GetIcon(award.strIcon, 60, 60, false, false);
        }
    }

    public void Open()
    {
        gdata.isShow = true;
        // Pause works as a counter. isPaused makes Close undo at most one increment even if Close
        // runs more than once.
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
        foreach (Props award in awards)
        {
            // Frees item icons by name; shared currency icons are skipped by LoadIcon.
            LoadIcon(award, true);
        }
        awards.Clear();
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
        // Style index 5 (gold) marks success and 7 (red) marks failure, matching the indices in
        // CommonText.textColors.
        GUI.Label(guiRes.rects[3], isFinish ? "挑战成功" : "挑战失败", CommonText.str30middleStyles[isFinish ? 5 : 7]);

        // 星星：先画空星，获得的星再画亮星
        for (int i = 0; i < MAX_STAR; i++)
        {
            GUI.DrawTexture(guiRes.rects[4 + i], guiRes.images[4]);
            if (i < iStar)
            {
                GUI.DrawTexture(guiRes.rects[4 + i], guiRes.images[5]);
            }
        }

        if (conditions != null)
        {
            Rect row = guiRes.rects[7];
            for (int i = 0; i < conditions.Length; i++)
            {
                // On failure every condition shows as not done, whatever IsDone says. Done rows
                // use deep green (13) and the others gray (9).
                bool done = isFinish && conditions[i].IsDone;
                GUI.Label(row, string.Format("{0}  {1}", conditions[i].strComplete, done ? "(已完成)" : "(未完成)"),
                    CommonText.str20leftStyles[done ? 13 : 9]);
                // Rows stack downward, each by the height of rect 7.
                row.y += guiRes.rects[7].height;
            }
        }

        GUI.Label(guiRes.rects[10], "获得奖励", CommonText.str22leftStyles[16]);
        if (awards.Count > 0)
        {
            DrawAwards(guiRes.rects[12], guiRes.rects[13]);
        }
        else
        {
            GUI.Label(guiRes.rects[11], isFinish ? "本次没有获得奖励" : "挑战失败，提升战力后再来吧！", CommonText.str20leftStyles[16]);
        }

        // Returns right after each event so nothing else is drawn, because the event may close
        // this panel and release guiRes.
        if (GUI.Button(guiRes.rects[15], "再来一次", CommonStyle.orangeSquareBtnStyle))
        {
            GUIEvent(EVENT_AGAIN);
            return;
        }
        if (GUI.Button(guiRes.rects[16], "返回主城", CommonStyle.bigGreenSquareBtnStyle))
        {
            GUIEvent(EVENT_LEAVE);
            return;
        }
        // The power-up button appears only after a failure.
        if (!isFinish && GUI.Button(guiRes.rects[17], "提升战力", CommonStyle.orangeSquareBtnStyle))
        {
            GUIEvent(EVENT_STRONGER);
        }
    }

    private void DrawAwards(Rect icon_rect, Rect number_rect)
    {
        foreach (Props award in awards)
        {
            // The background is chosen by quality index, then the icon is drawn over it.
            GUI.DrawTexture(icon_rect, CommonTexture2.PropsColorBGSquare[award.iQuality]);
            GUI.DrawTexture(icon_rect, award.icon);
            GUI.Label(number_rect, award.iCurrStack.ToString(), CommonText.str16rightStyles[0]);
            // An invisible button over the icon makes it clickable and records which award the
            // info panel should show.
            if (GUI.Button(icon_rect, string.Empty, GUIStyle.none))
            {
                clickAward = award;
                GUIEvent(EVENT_CLICK_AWARD);
            }
            icon_rect.x += fAwardStride;
            number_rect.x += fAwardStride;
        }
    }

    public void GUIEvent(int eventType)
    {
        // Events are ignored unless this panel has focus and input is available, and then also
        // unless the guide manager allows UI events.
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
            case EVENT_AGAIN:
                // 重置关卡会关闭所有界面，包括本界面
                Control.sceneManager.ResetFuben();
                break;
            case EVENT_LEAVE:
                // 先退出副本状态（关闭所有界面），再释放场景回到主界面
                Control.playerManager.LogoutFuben();
                Control.sceneManager.ExitFuben();
                break;
            case EVENT_STRONGER:
                // 离开副本，以强化总界面代替主界面（其“重玩”重开本关，关闭时回到主界面）
                Control.playerManager.LogoutFuben();
                Control.sceneManager.FreeScene(false);
                Control.guiManager.OpenGUI(new ActivityMainGUI());
                break;
            case EVENT_CLICK_AWARD:
                if (clickAward != null)
                {
                    Control.guiManager.OpenGUI(new PropsInfoGUI(clickAward.icon, clickAward.strDes, clickAward.strName, clickAward.iQuality));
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
