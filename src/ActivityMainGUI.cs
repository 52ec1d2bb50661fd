/*
 * Builds a five-tab window where each tab hosts a child panel: three FashionGUI panels (weapon,
 * head, cloth), a SkillGUI and a PetGUI. Beside the tabs it shows a rendered preview of the player
 * model. The constructor reads layout rects and textures from a GUIResource. Init opens the weapon
 * tab and passes a description of the local player's model to the asset manager. SetModel hands a
 * model object to the preview and to existing fashion panels. Each frame, Action and Draw forward
 * only to the current tab's child, and clicks are routed through GUIEvent. Close frees the
 * resources, destroys the player object and closes every child.
 */
using System;
using UnityEngine;

public class ActivityMainGUI : IGUI, IPropModify
{
    /// <summary>
    /// Layout source: rects and images are looked up by fixed index here and in MainWindow, so the
    /// indices must match the "ActivityMainGUI" layout.
    /// </summary>
    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// Child panels are created on demand by OpenSonGUI and kept until FreeSonGUI; a null field
    /// means that tab has no panel at the moment.
    /// </summary>
    public FashionGUI clothGUI;
    public FashionGUI headGUI;
    public FashionGUI weaponGUI;
    public SkillGUI skillGUI;
    public PetGUI petGUI;

    /// <summary>
    /// Values 0 to 4 are both tab indices into tagTexRect, tagStyle and tagActiveTex and the values
    /// stored in currentAct and clickedAct, so the order here must match the arrays filled in the
    /// constructor.
    /// </summary>
    private enum ActEnum
    {
        EWeapon,
        EHead,
        ECloth,
        ESkill,
        EPet
    }

    /// <summary>
    /// Ids passed to GUIEvent, which dispatches on them only after its permission checks pass.
    /// </summary>
    private enum GUIEventType
    {
        OPEN_MAIN_GUI = 0,
        CLOSE_THIS_GUI = 1,
        RESET_FUBEN = 2,
        OPEN_SON_GUI = 3,
        OPEN_CHOOSE_FUBEN = 4
    }

    private const int MAX_TAB = 5;
    /// <summary>
    /// Set by SetModel and destroyed with GameObject.Destroy in Free, so the object handed in is
    /// owned by this window from then on.
    /// </summary>
    GameObject player;     //显示的到player

    /// <summary>
    /// clickedAct carries the tab from the click to GUIEvent; currentAct is the tab whose child is
    /// updated and drawn.
    /// </summary>
    public int clickedAct;
    public int currentAct;
    ModelView modelView;

    Rect[] tagTexRect;
    Texture2D[] tagActiveTex;
    GUIStyle[] tagStyle;

    public ActivityMainGUI()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = (int)UIInfo.ACTIVITY_MAIN_GUI;
        guiRes = new GUIResource("ActivityMainGUI");
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;

        // ModelView gets rect 91 shifted into screen space, while MainWindow draws the same rect
        // 91 inside the group, where the origin is already applied. For example, origin (100, 50)
        // and rect x = 20 give ModelView x = 120.
        Rect rect = guiRes.rects[91];
        rect.x += gdata.x;
        rect.y += gdata.y;
        modelView = new ModelView(rect);
        
        tagTexRect = new Rect[MAX_TAB];
        Texture2D[] tagNormalTex = new Texture2D[MAX_TAB];
        tagActiveTex = new Texture2D[MAX_TAB];
        tagStyle = new GUIStyle[MAX_TAB];

        // Tab i always uses tagTexRect[i], tagStyle[i] and tagActiveTex[i]; only the source
        // indices in the layout differ per tab.
        tagTexRect[0] = guiRes.rects[3];
        tagTexRect[1] = guiRes.rects[5];
        tagTexRect[2] = guiRes.rects[6];
        tagTexRect[3] = guiRes.rects[7];
        tagTexRect[4] = guiRes.rects[8];

        tagNormalTex[0] = guiRes.images[3];
        tagNormalTex[1] = guiRes.images[6];
        tagNormalTex[2] = guiRes.images[5];
        tagNormalTex[3] = guiRes.images[7];
        tagNormalTex[4] = guiRes.images[8];

        tagActiveTex[0] = guiRes.images[13];
        tagActiveTex[1] = guiRes.images[11];
        tagActiveTex[2] = guiRes.images[12];
        tagActiveTex[3] = guiRes.images[10];
        tagActiveTex[4] = guiRes.images[9];

        // The style shows the normal texture at rest and the active texture while pressed;
        // MainWindow also overlays the active texture on the current tab so it stays highlighted.
        for (int i = 0; i < tagStyle.Length; i++)
        {
            tagStyle[i] = new GUIStyle();
            tagStyle[i].normal.background = tagNormalTex[i];
            tagStyle[i].active.background = tagActiveTex[i];
        }
    }

    /// <summary>
    /// 设置GUI资源
    /// </summary>
    /// 
    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
    /// <summary>
    /// Sets the current tab and creates its child only if the field is null, so an existing panel
    /// is reused with its state. Fashion panels get player, which may still be null; SetModel later
    /// passes the model to them. An index outside 0 to 4 only changes currentAct.
    /// </summary>
    public void OpenSonGUI(int index)
    {
        currentAct = index;

        switch (index)
        {
            case (int)ActEnum.ECloth:
                if (clothGUI == null)
                {
                    clothGUI = new FashionGUI(EFashionType.ECloth, true);
                    clothGUI.Init();
                    clothGUI.Open();
                    clothGUI.SetFoucs(true);
                    clothGUI.SetModel(player);                    
                }
                break;
            case (int)ActEnum.EHead:
                if (headGUI == null)
                {
                    headGUI = new FashionGUI(EFashionType.EHead, true);
                    headGUI.Init();
                    headGUI.Open();
                    headGUI.SetFoucs(true);
                    headGUI.SetModel(player);                    
                }
                break;
            case (int)ActEnum.EWeapon:
                if (weaponGUI == null)
                {
                    weaponGUI = new FashionGUI(EFashionType.EWeapon, true);
                    weaponGUI.Init();
                    weaponGUI.Open();
                    weaponGUI.SetFoucs(true);
                    weaponGUI.SetModel(player);
                }
                break;
            case (int)ActEnum.EPet:
                if (petGUI == null)
                {
                    petGUI = new PetGUI(true);
                    petGUI.Init();
                    petGUI.Open();
                    petGUI.SetFoucs(true);
                }
                break;
            case (int)ActEnum.ESkill:
                if (skillGUI == null)
                {
                    skillGUI = new SkillGUI();
                    skillGUI.Init();
                    skillGUI.Open();
                    skillGUI.SetFoucs(true);
                }
                break;
        }
    }

    /// <summary>
    /// Closes and drops every child, so the next OpenSonGUI for any tab builds a fresh panel.
    /// </summary>
    public void FreeSonGUI()
    {
        if (clothGUI != null)
        {
            clothGUI.Close();
            clothGUI = null;
        }
        if (headGUI != null)
        {
            headGUI.Close();
            headGUI = null;
        }
        if (weaponGUI != null)
        {
            weaponGUI.Close();
            weaponGUI = null;
        }
        if (petGUI != null)
        {
            petGUI.Close();
            petGUI = null;
        }
        if (skillGUI != null)
        {
            skillGUI.Close();
            skillGUI = null;
        }
    }

    /// <summary>
    /// Per-frame dispatch to the child of index; a null child or an index outside ActEnum does
    /// nothing.
    /// </summary>
    private void ActionSonGUI(int index)
    {
        switch (index)
        {
            case (int)ActEnum.ECloth:
                if (clothGUI != null)
                {
                    clothGUI.Action();
                }
                break;
            case (int)ActEnum.EHead:
                if (headGUI != null)
                {
                    headGUI.Action();
                }
                break;
            case (int)ActEnum.EWeapon:
                if (weaponGUI != null)
                {
                    weaponGUI.Action();
                }
                break;
            case (int)ActEnum.EPet:
                if (petGUI != null)
                {
                    petGUI.Action();
                }
                break;
            case (int)ActEnum.ESkill:
                if (skillGUI != null)
                {
                    skillGUI.Action();
                }
                break;
        }
    }

    private void DrawSonGUI(int index)
    {
        switch (index)
        {
            case (int)ActEnum.ECloth:
                if (clothGUI != null)
                {
                    clothGUI.Draw();
                }
                break;
            case (int)ActEnum.EHead:
                if (headGUI != null)
                {
                    headGUI.Draw();
                }
                break;
            case (int)ActEnum.EWeapon:
                if (weaponGUI != null)
                {
                    weaponGUI.Draw();
                }
                break;
            case (int)ActEnum.EPet:
                if (petGUI != null)
                {
                    petGUI.Draw();
                }
                break;
            case (int)ActEnum.ESkill:
                if (skillGUI != null)
                {
                    skillGUI.Draw();
                }
                break;
        }
    }

    private void SetSonGUIFoucs(bool ok)
    {
        if (clothGUI != null)
        {
            clothGUI.SetFoucs(ok);
        }
        if (headGUI != null)
        {
            headGUI.SetFoucs(ok);
        }
        if (weaponGUI != null)
        {
            weaponGUI.SetFoucs(ok);
        }
        if (petGUI != null)
        {
            petGUI.SetFoucs(ok);
        }
        if (skillGUI != null)
        {
            skillGUI.SetFoucs(ok);
        }
    }

    /// <summary>
    /// Returns raw layout rect 6, the same rect as tagTexRect[2]; like the other layout rects, it
    /// is not shifted by the window origin.
    /// </summary>
    public Rect SonGUIRect
    {
        get { return guiRes.rects[6]; }
    }
    /// <summary>
    /// 刷新GUI
    /// </summary>
    public void Init()
    {
        // The weapon tab is the starting tab, and its panel is created here before the model is
        // requested.
        currentAct = (int)ActEnum.EWeapon;
        OpenSonGUI(currentAct);
        //generate model
        ModelViewSync modelViewSync = new ModelViewSync();
        modelViewSync.strName = PlayerManager.player.strName;
        modelViewSync.strModelName = PlayerManager.player.strBaseModel;
        modelViewSync.elements =   PlayerManager.player.elements;
        modelViewSync.iInGUI = gdata.id;
        modelViewSync.fSize = 1.35f;
        Control.assetManager.SetActorBornAsset(modelViewSync);
        
    }

    /// <summary>
    /// Pet and skill panels take no model, so only the fashion panels that already exist are
    /// updated here; panels created later get player in OpenSonGUI.
    /// </summary>
    public void SetModel(GameObject model)
    {
        player = model;        
        modelView.SetModel(player);

        // update fongsonGUI
        if (clothGUI != null)
        {
            clothGUI.SetModel(player);
        }
        if (weaponGUI != null)
        {
            weaponGUI.SetModel(player);
        }
        if (headGUI != null)
        {
            headGUI.SetModel(player);
        }
    }
    /// <summary>
    /// 析构
    /// </summary>
    private void Free()
    {
        // Teardown order: layout resource, styles, model view, player object, then children. After
        // gdata is cleared, Action and Draw do nothing, because both test gdata for null.
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }

        gdata = null;
        tagStyle = null;
        modelView.Free();
        GameObject.Destroy(player);
        FreeSonGUI();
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

    /// <summary>
    /// 更新逻辑
    /// </summary>
    public void Action()
    {
        // Only the current tab's child gets Action, and only while this window has focus; other
        // children keep their state but are not updated.
        if (gdata != null && gdata.isFocus)
        {
            ActionSonGUI(currentAct);
            modelView.Update();
        }

    }
    /// <summary>
    /// 绘制UI
    /// </summary>
    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {

            // Every rect drawn in MainWindow is relative to this group's origin.
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));

            MainWindow(gdata.id);

            GUI.EndGroup();

        }
    }

    private void MainWindow(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[4], guiRes.images[4], 10);
        

        // The close button goes back to the main GUI; GUIEvent opens MainGUI and closes this
        // window, so the method returns right away.
        if (GUI.Button(guiRes.rects[76], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent((int)GUIEventType.OPEN_MAIN_GUI);
            return;
        }
        // Each tab is a button with its own style; a click stores the tab and raises OPEN_SON_GUI.
        for (int i = 0; i < tagTexRect.Length; i++)
        {
            if (GUI.Button(tagTexRect[i], string.Empty, tagStyle[i]))
            {
                // The clicked tab is passed through clickedAct because GUIEvent only takes an event
                // id.
                clickedAct =i;
                GUIEvent((int)GUIEventType.OPEN_SON_GUI);
            }
            if (currentAct == i)
            {
                GUI.DrawTexture(tagTexRect[i], tagActiveTex[i]);
            }
        }
        


        // 绘制子界面
        
        DrawSonGUI(currentAct);
        //绘制人物模型
        if (currentAct != (int)ActEnum.EPet && modelView.RenderTarget != null)
        {
            // The preview is hidden on the pet tab and until the model view has a render target.
            GUI.DrawTexture(guiRes.rects[91], modelView.RenderTarget);
        }
        
        // 重玩按钮
        if (GUI.Button(guiRes.rects[58], "重  玩", CommonStyle.orangeSquareBtnStyle))
        {
            GUIEvent((int)GUIEventType.RESET_FUBEN);
            return;     //重玩关闭了所有界面
        }
        // 闯关按钮
        if (GUI.Button(guiRes.rects[61], "闯  关", CommonStyle.orangeSquareBtnStyle))
        {
            // The level selection window opens on top; this window is not closed.
            GUIEvent((int)GUIEventType.OPEN_CHOOSE_FUBEN);
        }

    }
    /*---------------------------------------------------*/
    public int CurrentClickButton()
    {
        return 0;
    }
    /*---------------------------------------------------*/
    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {

    }
    /*---------------------------------------------------*/
    public GuiData GetGUIData()
    {
        return gdata;
    }
    /*---------------------------------------------------*/
    public void GUIEvent(int eventType)
    {
        //触发UI事件记录
        Control.guiManager.currentGUIEventType = eventType;

        // 需要判断UI是否有响应权限
        if (!gdata.isFocus)
        {
            return;
        }

        // Besides focus, the input manager and the guide manager can each veto the event; in every
        // rejected case the event id has already been recorded above.
        if (!Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        // For every accepted event, any open drop list is closed and the click sound plays before
        // dispatching.
        Control.guiManager.CloseGUI((int)UIInfo.DROP_LIST_GUI);
        Control.audioManager.PlaySound("ui/anjian");
        if (eventType == (int)GUIEventType.OPEN_MAIN_GUI)
        {
            Control.guiManager.OpenGUI(new MainGUI());
            Control.guiManager.CloseGUI((int)UIInfo.ACTIVITY_MAIN_GUI);
        }
        else if (eventType == (int)GUIEventType.CLOSE_THIS_GUI)
        {
            
        }
        else if (eventType == (int)GUIEventType.RESET_FUBEN)
        {
            Control.sceneManager.ResetFuben();
        }
        else if (eventType == (int)GUIEventType.OPEN_SON_GUI)
        {
            // Clicking the tab that is already current does nothing; otherwise OpenSonGUI switches
            // tabs and creates the child if needed.
            if (clickedAct != currentAct)
            {
                OpenSonGUI(clickedAct);
            }
        }
        else if (eventType == (int)GUIEventType.OPEN_CHOOSE_FUBEN)
        {
            Control.guiManager.OpenGUI(new ChooseFubenGUI());
        }
    }
    /*---------------------------------------------------*/
    public void SetFoucs(bool ok)
    {
        // Focus is pushed to every existing child, not just the current one.
        gdata.isFocus = ok;
        SetSonGUIFoucs(ok);
    }

    /// <summary>
    /// Forwards the notification to every existing child, including those on tabs not currently
    /// shown.
    /// </summary>
    public void PropModifyEvent()
    {
        if (clothGUI != null)
        {
            clothGUI.PropModifyEvent();
        }
        if (headGUI != null)
        {
            headGUI.PropModifyEvent();
        }
        if (weaponGUI != null)
        {
            weaponGUI.PropModifyEvent();
        }
        if (petGUI != null)
        {
            petGUI.PropModifyEvent();
        }
        if (skillGUI != null)
        {
            skillGUI.PropModifyEvent();
        }
    }
}
