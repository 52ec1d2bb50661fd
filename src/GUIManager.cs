/*
 * Keeps a stack of open interfaces, runs their per-frame logic in Update and draws them in OnGUI
 * from bottom to top, with only the topmost one taking input. OpenGUI initialises a view, records
 * which GUIResource entries it appended to the shared guiResources list, and moves focus onto it.
 * CloseGUI removes those entries again and hands focus back to the next view down. Calls from
 * other threads are queued in waitOpenList and replayed at the start of the next Update. It also
 * computes the static UI scale from the 1280x720 design size, which GUIResource reads, so the
 * scale must be set before any layout is built.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// GUI管理器：界面栈（下层在前，最上层有焦点）、每帧驱动与绘制、界面缩放
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static float scaleUIX = 1f;                              //界面横向缩放
    public static float scaleUIY = 1f;                              //界面纵向缩放
    public static bool is43Screen = false;                          //比 16:9 窄的屏幕：等比缩放并居中
    public static Vector3 gui_scale = Vector3.one;
    /// <summary>
    /// Maps 1280x720 design coordinates to the screen; DrawEconomic puts it on GUI.matrix only for
    /// its own calls.
    /// </summary>
    public static Matrix4x4 gui_matrix = Matrix4x4.identity;

    /// <summary>
    /// Static, so a later GUIManager instance reuses the fonts already loaded instead of loading
    /// them again.
    /// </summary>
    private static bool hadLoadFont = false;                        //字号按屏幕放大，载入一次即可

    public List<GUIResource> guiResources = new List<GUIResource>(); //打开的界面所用的资源
    public int currentGUIEventType;                                 //最近的界面事件

    private Control control;
    private List<IGUI> guiList = new List<IGUI>();                  //打开的界面，最后一个在最上层
    /// <summary>
    /// For each open view, the slice of guiResources it added in OpenGUI, so CloseGUI can remove
    /// exactly those entries.
    /// </summary>
    private Dictionary<IGUI, List<GUIResource>> guiResMap = new Dictionary<IGUI, List<GUIResource>>();
    private List<IGUI> waitOpenList = new List<IGUI>();             //其他线程要打开的界面，下一帧打开
    /// <summary>
    /// Captured in Awake; OpenGUI compares the calling thread against it to decide whether to open
    /// now or queue.
    /// </summary>
    private int iMainThreadId;

    private void Awake()
    {
        // Kept across scene loads so the open-view stack and the scale survive.
        DontDestroyOnLoad(gameObject);
        iMainThreadId = Thread.CurrentThread.ManagedThreadId;
        // Must run before the GUIResource below is built, because its constructor multiplies the
        // layout by scaleUIX and scaleUIY.
        InitScale();

        if (!hadLoadFont)
        {
            CommonFont.Load(true);
            hadLoadFont = true;
        }
        CommonText.Init();
        CommonStyle.Load(true);

        Resource.loginRes = new GUIResource("LoginGUI", true);
    }

    /// <summary>
    /// 按 1280x720 的设计尺寸计算缩放
    /// </summary>
    private static void InitScale()
    {
        // Example: 1024x768 gives 0.8 and about 1.067, so the screen counts as narrower than 16:9
        // and Y is clamped to 0.8, keeping proportions; 1920x1080 gives 1.5 for both. A screen
        // wider than 16:9 keeps two different factors and is stretched.
        scaleUIX = Screen.width / 1280f;
        scaleUIY = Screen.height / 720f;
        is43Screen = scaleUIX < scaleUIY;
        if (is43Screen)
        {
            scaleUIY = scaleUIX;
        }
        gui_scale = new Vector3(scaleUIX, scaleUIY, 1f);
        gui_matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, gui_scale);
    }

    public void SetControlObject(Control control)
    {
        this.control = control;
    }

    private void Update()
    {
        // Drains views queued from other threads; OpenGUI runs here on the main thread, so they
        // open at once instead of being queued again.
        lock (waitOpenList)
        {
            for (int i = 0; i < waitOpenList.Count; i++)
            {
                OpenGUI(waitOpenList[i]);
            }
            waitOpenList.Clear();
        }

        // Iterates a copy because Action may open or close views; the Contains check skips a view
        // already closed earlier in this pass, and views opened during the pass first run next
        // frame.
        foreach (IGUI gui in guiList.ToArray())
        {
            if (guiList.Contains(gui))
            {
                gui.Action();
            }
        }
        GetPropsTipsGUI.Instance.Action();
    }

    private void OnGUI()
    {
        // Reset so drawing starts unscaled each pass.
        GUI.matrix = Matrix4x4.identity;

        if (control != null)
        {
            control.DrawUI();
        }
        if (Control.gameStatus == Control.STATUS_GAMELOOP && Control.fightGUI != null)
        {
            Control.fightGUI.Draw();
        }
        // 没有焦点的界面照常绘制，但其控件不响应
        foreach (IGUI gui in guiList.ToArray())
        {
            if (guiList.Contains(gui))
            {
                GuiData data = gui.GetGUIData();
                // Views without data draw enabled; unfocused views draw disabled so only the top
                // one reacts to clicks.
                GUI.enabled = data == null || data.isFocus;
                gui.Draw();
            }
        }
        // Restored so the economic bar, tips and guide drawn next accept input.
        GUI.enabled = true;
        DrawEconomic();
        GetPropsTipsGUI.Instance.Draw();
        // Drawn last so the guide sits over every view.
        if (Control.myGuideManager != null)
        {
            Control.myGuideManager.Draw();
        }
    }

    /// <summary>
    /// 最上层界面要显示金币、元宝栏时，在屏幕顶端画出铜钱和元宝
    /// </summary>
    private void DrawEconomic()
    {
        IGUI top = GetTopGUI();
        // GetTopGUI only returns views with non-null data, so reading isDrawEconomic here cannot
        // hit null.
        if (top == null || !top.GetGUIData().isDrawEconomic)
            return;
        // The rects below are in 1280x720 design units and are scaled by this matrix.
        GUI.matrix = gui_matrix;
        GUI.DrawTexture(new Rect(780, 4, 36, 36), CommonTexture2.EconomicIcon[2]);
        GUI.Label(new Rect(820, 4, 140, 36), PlayerManager.currRecord.Coins.ToString(), CommonText.str24leftStyles[0]);
        GUI.DrawTexture(new Rect(970, 4, 36, 36), CommonTexture2.EconomicIcon[1]);
        GUI.Label(new Rect(1010, 4, 140, 36), PlayerManager.currRecord.Ingot.ToString(), CommonText.str24leftStyles[0]);
        GUI.matrix = Matrix4x4.identity;
    }

    /// <summary>
    /// 打开界面，放到最上层并取得焦点；其他线程调用时在下一帧打开
    /// </summary>
    public void OpenGUI(IGUI gui)
    {
        if (gui == null)
            return;

        // A call from another thread only queues the view; Update opens it on the main thread.
        if (Thread.CurrentThread.ManagedThreadId != iMainThreadId)
        {
            lock (waitOpenList)
            {
                waitOpenList.Add(gui);
            }
            return;
        }

        // Init runs before SetGUIResourceList, which appends to guiResources; GetRange then
        // captures only the entries this view added. Example: with 3 entries before and 2 added,
        // it stores GetRange(3, 2).
        gui.Init();
        int iResStart = guiResources.Count;
        gui.SetGUIResourceList();
        guiResMap[gui] = guiResources.GetRange(iResStart, guiResources.Count - iResStart);
        gui.Open();

        // The previous top loses focus before the new view is pushed, so its controls draw
        // disabled from the next OnGUI.
        IGUI top = GetTopGUI();
        if (top != null)
        {
            top.SetFoucs(false);
        }
        guiList.Add(gui);
        gui.SetFoucs(true);

        // GetGUIData must be non-null after Open, or this line throws.
        int id = gui.GetGUIData().id;
        // Gift tips are triggered only when a guide manager exists.
        if (Control.myGuideManager != null)
        {
            Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, id.ToString());
            MyGiftTipManager.TriggerGift(GUIDef.GetGuiNameById(id), GiftTip.ETrigger.EOpenGUI, id.ToString());
        }
    }

    /// <summary>
    /// 关闭最上层界面
    /// </summary>
    public void CloseGUI()
    {
        if (guiList.Count > 0)
        {
            // Closes the last list entry even if its data is already null, unlike GetTopGUI.
            CloseGUI(guiList[guiList.Count - 1]);
        }
    }

    /// <summary>
    /// 关闭指定ID的界面，没有打开时不做处理
    /// </summary>
    public void CloseGUI(int id)
    {
        IGUI gui = FindGUI(id);
        if (gui != null)
        {
            CloseGUI(gui);
        }
    }

    public void CloseAllGUI()
    {
        // Ends because each CloseGUI call removes one entry.
        while (guiList.Count > 0)
        {
            CloseGUI();
        }
    }

    private void CloseGUI(IGUI gui)
    {
        // The id is read before Close, because a closed view returns null data; the guide receives
        // -1 when the data is already gone.
        GuiData gdata = gui.GetGUIData();
        int id = gdata != null ? gdata.id : -1;

        guiList.Remove(gui);
        gui.Close();
        List<GUIResource> resList;
        // Only views opened through OpenGUI have an entry; their resources are removed from the
        // shared list by reference.
        if (guiResMap.TryGetValue(gui, out resList))
        {
            foreach (GUIResource res in resList)
            {
                guiResources.Remove(res);
            }
            guiResMap.Remove(gui);
        }

        // Focus passes to the nearest view below that still has data.
        IGUI top = GetTopGUI();
        if (top != null)
        {
            top.SetFoucs(true);
        }

        if (Control.myGuideManager != null)
        {
            Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ECloseGUI, id.ToString());
        }
    }

    /// <summary>
    /// 最上层的打开的界面
    /// </summary>
    private IGUI GetTopGUI()
    {
        for (int i = guiList.Count - 1; i >= 0; i--)
        {
            if (guiList[i].GetGUIData() != null)
            {
                return guiList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 查找打开的界面，没有打开时返回 null
    /// </summary>
    public IGUI FindGUI(int id)
    {
        // Searches from the top, so with duplicate ids the most recently opened view is returned.
        for (int i = guiList.Count - 1; i >= 0; i--)
        {
            GuiData gdata = guiList[i].GetGUIData();
            if (gdata != null && gdata.id == id)
            {
                return guiList[i];
            }
        }
        return null;
    }

    public IGUI FindGUI(EGUIWindow id)
    {
        // The enum values equal the GUIDef ids, so the int lookup finds the same view.
        return FindGUI((int)id);
    }

    public IGUI FindGUI(GUI_Enum id)
    {
        return FindGUI((int)id);
    }

    public bool IsHaveOpenGUI()
    {
        // Counts views even when their data is null.
        return guiList.Count > 0;
    }

    /// <summary>
    /// 道具变化，通知打开的界面
    /// </summary>
    public void SendPropModifyEvent()
    {
        foreach (IGUI gui in guiList.ToArray())
        {
            // Only views implementing IPropModify and still holding data are notified; the copy
            // lets handlers open or close views.
            IPropModify modify = gui as IPropModify;
            if (modify != null && gui.GetGUIData() != null)
            {
                modify.PropModifyEvent();
            }
        }
    }

    /// <summary>
    /// 按界面ID打开界面（引导、获取途径、前往获取）
    /// </summary>
    /// <param name="id">GUIDef 中的界面ID</param>
    /// <param name="parms">界面参数</param>
    /// <param name="source">从哪个界面打开</param>
    public void OpenGUIById(int id, string[] parms, string source)
    {
        // A locked system shows a tip instead of the requested view.
        if (!GUIDef.IsSystemOpen(id))
        {
            OpenGUI(new TipsInfoGUI(2, "暂未开放,敬请期待!"));
            return;
        }

        switch (id)
        {
            case GUIDef.GUI_MainGUI:
                OpenGUI(new MainGUI());
                break;
            case GUIDef.GUI_PauseGUI:
                OpenGUI(new PauseGUI());
                break;
            case GUIDef.GUI_SetupGUI:
                OpenGUI(new SetupGUI());
                break;
            case GUIDef.GUI_ChooseFubenGUI:
                // Missing or non-numeric parameters fall back to the defaults: parms {"5"} opens
                // ChooseFubenGUI(5, -1).
                OpenGUI(new ChooseFubenGUI(GetIntParm(parms, 0, -1), GetIntParm(parms, 1, -1)));
                break;
            case GUIDef.GUI_CompleteFubenGUI:
                // Without a parameter the flag defaults to 1, which means true.
                OpenGUI(new CompleteFubenGUI(GetIntParm(parms, 0, 1) != 0));
                break;
            case GUIDef.GUI_ActivityMainGUI:
                OpenGUI(new ActivityMainGUI());
                break;
            case GUIDef.GUI_SkillGUI:
                OpenGUI(new SkillGUI());
                break;
            case GUIDef.GUI_AwardGUI:
                OpenGUI(new AwardGUI());
                break;
            case GUIDef.GUI_StoreGUI:
                {
                    // 参数为商品ID时打开该商品所在的分页
                    StoreData store = StoreManager.GetStoreById(GetIntParm(parms, 0, -1));
                    // An unknown or missing goods id gives null and falls back to the gift tab.
                    OpenGUI(new StoreGUI(store != null ? store.bigType : EStoreType.EGift));
                }
                break;
            case GUIDef.GUI_ReliveGUI:
                OpenGUI(new ReliveGUI(GetIntParm(parms, 0, 0) != 0));
                break;
            case GUIDef.GUI_DigGUI:
                OpenGUI(new DigGUI());
                break;
            case GUIDef.GUI_PlayerAttrGUI:
                OpenGUI(new PlayerAttrGUI());
                break;
            case GUIDef.GUI_FashionClothGUI:
                OpenGUI(new FashionGUI(EFashionType.ECloth));
                break;
            case GUIDef.GUI_FashionWeaponGUI:
                OpenGUI(new FashionGUI(EFashionType.EWeapon));
                break;
            case GUIDef.GUI_FashionHeadGUI:
                OpenGUI(new FashionGUI(EFashionType.EHead));
                break;
            case GUIDef.GUI_StoryGUI:
                OpenGUI(new StoryGUI());
                break;
            case GUIDef.GUI_GiftGUI:
                OpenGUI(new GiftGUI(source, GetIntParm(parms, 0, -1), GetIntParm(parms, 1, 0) != 0));
                break;
            case GUIDef.GUI_PetGUI:
                OpenGUI(new PetGUI());
                break;
            default:
                // Ids not listed above only log an error and open nothing.
                Debuger.LogError("不能按ID打开的界面：" + id + " (" + source + ")");
                break;
        }
    }

    private static int GetIntParm(string[] parms, int index, int defaultValue)
    {
        int value;
        // Returns defaultValue for null parms, an index past the end, or text that is not an
        // integer.
        if (parms != null && parms.Length > index && int.TryParse(parms[index], out value))
        {
            return value;
        }
        return defaultValue;
    }
}
