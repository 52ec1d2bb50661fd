/*
 * Pause dialog for a dungeon. Open shows it and adds one to Control.Pause; Close removes that
 * count at most once and frees the dialog's resources. Draw lays out a background, a title and
 * four buttons inside the GUI's group. Each click goes through GUIEvent, which acts only when the
 * dialog has focus, input is allowed and the guide permits UI events. Continue closes the dialog,
 * restart and leave open a confirmation with EndFubenQuestion 0 or 1, and setup opens the
 * settings.
 */
using UnityEngine;

/// <summary>
/// 副本暂停界面：打开期间游戏暂停；可继续、重新开始、离开副本或打开设置。
/// 重新开始与离开先弹出问答界面，确认后由 EndFubenQuestion 处理。
/// </summary>
public class PauseGUI : IGUI
{
    private const int EVENT_CONTINUE = 0;
    private const int EVENT_RESTART = 1;
    private const int EVENT_LEAVE = 2;
    private const int EVENT_SETUP = 3;

    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// Records that this dialog holds one pause count, so Close gives it back only once.
    /// </summary>
    private bool isPaused;

    public PauseGUI()
    {
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_PauseGUI;
        guiRes = new GUIResource("PauseGUI", true, -1, -1, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
    }

    public void Open()
    {
        gdata.isShow = true;
        // 暂停计数，关闭时归还；FreeScene 会把计数清零，Pause 的下限为 0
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
        // With gdata null, Draw stops drawing the dialog.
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
        // Rect and image indices come from the PauseGUI resource layout and are relative to the
        // group origin set in Draw.
        Graphics.DrawTextureWithPixBorder(guiRes.rects[2], guiRes.images[2], 60);
        GUI.Label(guiRes.rects[3], "游戏暂停", CommonText.str28middleStyles[16]);

        if (GUI.Button(guiRes.rects[4], "继续游戏", CommonStyle.bigGreenSquareBtnStyle))
        {
            GUIEvent(EVENT_CONTINUE);
            // Returning after an event skips the remaining buttons for this pass, since the event
            // may have closed this GUI or opened another one.
            return;
        }
        if (GUI.Button(guiRes.rects[5], "重新开始", CommonStyle.orangeSquareBtnStyle))
        {
            GUIEvent(EVENT_RESTART);
            return;
        }
        if (GUI.Button(guiRes.rects[6], "离开副本", CommonStyle.bigGrayBtnStyle))
        {
            GUIEvent(EVENT_LEAVE);
            return;
        }
        if (GUI.Button(guiRes.rects[7], string.Empty, CommonStyle.setBtnStyle))
        {
            GUIEvent(EVENT_SETUP);
        }
    }

    public void GUIEvent(int eventType)
    {
        // Clicks are ignored without focus or while the input manager's state is false.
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
            case EVENT_CONTINUE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_RESTART:
                Control.guiManager.OpenGUI(new QuestionGUI("确定要重新开始本关吗?", new EndFubenQuestion(0), true));
                break;
            case EVENT_LEAVE:
                Control.guiManager.OpenGUI(new QuestionGUI("确定要离开副本吗?本次战斗的掉落将不会获得。", new EndFubenQuestion(1), true));
                break;
            case EVENT_SETUP:
                Control.guiManager.OpenGUI(new SetupGUI());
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
