/*
 * Shows the opening story one page at a time with a typewriter effect timed by real time, so
 * changing timeScale does not slow it. ShownLength derives the visible character count from
 * fPageStartTime, and both Window and GUIEvent read it. GUIEvent moves iCurrPage and
 * fPageStartTime to finish a page or go on to the next. Skipping, or clicking past the last page,
 * goes through FinishStory once: it closes this GUI, marks the game as begun and finishes the
 * scene load. Init must run before Draw or SetGUIResourceList, since it creates gdata and guiRes.
 */
using UnityEngine;

/// <summary>
/// 剧情界面：新玩家点开始后显示的开场剧情，逐字打出，点击翻页，可跳过。
/// 剧情结束后关闭自己、标记游戏已开始，并让已载入的引导关卡进入游戏循环
/// （关卡尚未载完时由载入界面继续显示进度）。
/// </summary>
public class StoryGUI : IGUI
{
    private const int EVENT_NEXT = 0;
    private const int EVENT_SKIP = 1;

    /// <summary>
    /// 每秒打出的字数
    /// </summary>
    private const float CHARS_PER_SECOND = 20f;

    private static string[] aStrStory = new string[]
    {
        "千年之前，魔族破开天门，九州陷入战火。",
        "众仙以身为印，将魔尊封入无尽深渊，天地重归安宁。",
        "如今封印松动，魔物再现人间，村落接连失守。",
        "身负仙门传承的你，在边陲小镇醒来……",
        "拿起手中的武器，守护这片土地吧！",
    };

    private GUIResource guiRes;
    private GuiData gdata;
    private int iCurrPage;
    private float fPageStartTime;
    /// <summary>
    /// Set by FinishStory so that a second skip or click cannot repeat the close and the scene
    /// hand-off.
    /// </summary>
    private bool isFinished;

    public StoryGUI()
    {
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_StoryGUI;
        guiRes = new GUIResource("StoryGUI", true, 0, 0, false);
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        iCurrPage = 0;
        // Typing is timed from Init, so any time spent before Open already counts toward the first
        // page.
        fPageStartTime = Time.realtimeSinceStartup;
        isFinished = false;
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

    /// <summary>
    /// 当前页已打出的字数
    /// </summary>
    private int ShownLength()
    {
        // Example: 0.5 s after the page began, 0.5 × 20 = 10 characters are shown; the Min keeps
        // the count within the page length.
        int length = (int)((Time.realtimeSinceStartup - fPageStartTime) * CHARS_PER_SECOND);
        return Mathf.Min(length, aStrStory[iCurrPage].Length);
    }

    private void Window(int windowID)
    {
        GUI.DrawTexture(guiRes.rects[1], guiRes.images[1]);

        string page = aStrStory[iCurrPage];
        int shown = ShownLength();
        GUI.Label(guiRes.rects[3], page.Substring(0, shown), CommonText.str28middleStyles[0]);
        if (shown >= page.Length)
        {
            GUI.Label(guiRes.rects[4], "点击继续", CommonText.str20middleStyles[9]);
        }

        // 全屏的透明按钮用来翻页，跳过按钮画在其后，优先响应
        if (GUI.Button(guiRes.rects[5], "跳过", CommonStyle.blueSquareBtnStyle))
        {
            GUIEvent(EVENT_SKIP);
            // Returning stops the page button from being drawn in the frame that finished the
            // story.
            return;
        }
        if (GUI.Button(guiRes.rects[1], string.Empty, GUIStyle.none))
        {
            GUIEvent(EVENT_NEXT);
        }
    }

    public void GUIEvent(int eventType)
    {
        // Clicks are ignored without focus, while input is disabled, or when the guide blocks UI
        // events; no sound plays in those cases.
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
            case EVENT_NEXT:
                // A click while the page is still typing moves the page start back by length / 20
                // seconds, so the next ShownLength covers the whole page; a 19-character page is
                // moved back 0.95 s. Later clicks either advance and restart typing or, on the
                // last page, finish the story.
                if (ShownLength() < aStrStory[iCurrPage].Length)
                {
                    // 正在打字时点击，直接显示整页
                    fPageStartTime = Time.realtimeSinceStartup - aStrStory[iCurrPage].Length / CHARS_PER_SECOND;
                }
                else if (iCurrPage + 1 < aStrStory.Length)
                {
                    iCurrPage++;
                    fPageStartTime = Time.realtimeSinceStartup;
                }
                else
                {
                    FinishStory();
                }
                break;
            case EVENT_SKIP:
                FinishStory();
                break;
        }
    }

    private void FinishStory()
    {
        if (isFinished)
        {
            return;
        }
        isFinished = true;
        Control.guiManager.CloseGUI(GUIDef.GUI_StoryGUI);
        Control.isHadBeginGame = true;
        Control.sceneManager.FinishSceneLoad();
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
