/*
 * Main hub screen. Init builds the window from the "MainGUI" resource, asks the asset manager for
 * the player model for a render-buffer ModelView, and fills the static notification-mark layout.
 * While the window has focus, Action animates the pulsing gift icon and the logo highlight. Draw
 * and Window lay out the left column of optional buttons, the right and bottom button rows, and
 * the fight, settings and character buttons, then draw flashing marks over systems whose state is
 * true. Every button sends a numeric code through GUIEvent, which opens the matching GUI.
 * systemState and systemRect are static, so mark states set through ModifySystemState outlast any
 * single instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainGUI : IGUI, IPropModify
{
    GUIResource guiRes;
    GuiData gdata;
    ModelView modelView;
    GUIStyle leftBtnStyle;
    GUIStyle rightBtnStyle;
    GUIStyle bottomBtnStyle;
    GUIStyle fightBtnStyle;
    Vector2 scale;
    public static GameObject player;
    /// <summary>
    /// Four slots for the left column. Window fills them from the top with only the buttons
    /// currently shown, and leftRectIndex points at the next free slot.
    /// </summary>
    Rect[] leftRect;
    int leftRectIndex;
    /// <summary>
    /// Shared by all instances and built once in Init. Window draws the dig button with it, and
    /// Action moves its light position.
    /// </summary>
    static Material logoEffectMat;

    /// <summary>
    /// Keyed by GUI id; true makes Window draw a flashing mark over that system's button. Keys
    /// exist only after InitSystemState has run.
    /// </summary>
    static Dictionary<int, bool> systemState = new Dictionary<int, bool>();
    /// <summary>
    /// Screen rect of each system's mark, keyed by the same GUI ids as systemState. Window rewrites
    /// the Dig and Store entries on every call.
    /// </summary>
    static Dictionary<int, Rect> systemRect = new Dictionary<int, Rect>();

    public MainGUI()
    {

    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_MainGUI;
        guiRes = new GUIResource("MainGUI", true, 0, 0, false);
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.x = guiRes.ox;
        gdata.y = guiRes.oy;
        gdata.ForceShowScene = true;
        gdata.isDrawEconomic = true;

        leftBtnStyle = new GUIStyle();
        leftBtnStyle.active.background = guiRes.images[25];

        rightBtnStyle = new GUIStyle();
        rightBtnStyle.active.background = guiRes.images[21];

        bottomBtnStyle = new GUIStyle();
        bottomBtnStyle.active.background = guiRes.images[32];

        fightBtnStyle = new GUIStyle();
        fightBtnStyle.normal.background = guiRes.images[23];
        fightBtnStyle.active.background = guiRes.images[24];

        // The model area rect is relative to the window, so the window origin is added before it
        // goes to ModelView.
        Rect target = guiRes.rects[42];
        target.x += gdata.x;
        target.y += gdata.y;
        modelView = new ModelView(target, player, 0.5f, 1.5f, ViewMode.RenderBufferMode);
        // Describes the player's model for the asset manager; iInGUI tags the request with this
        // GUI's id.
        ModelViewSync model = new ModelViewSync();
        model.strName = PlayerManager.player.strName;
        model.strModelName = PlayerManager.player.strBaseModel;
        model.elements = PlayerManager.player.elements;
        model.iInGUI = gdata.id;
        model.fSize = 1.35f;
        Control.assetManager.SetActorBornAsset(model);

        // Slot order from top to bottom is rects 14, 15, 25 and 17. With both optional buttons
        // shown, Dig lands on rects[25] and Store on rects[17], the positions InitSystemState uses
        // as defaults.
        leftRect = new Rect[4];
        leftRect[0] = guiRes.rects[14];
        leftRect[1] = guiRes.rects[15];
        leftRect[2] = guiRes.rects[25];
        leftRect[3] = guiRes.rects[17];
        leftRectIndex = 0;

        scale = new Vector2(1.0f, 1.0f);

        InitSystemState(guiRes);

        // Created only by the first instance and not released in Close, so later instances reuse
        // it.
        if (logoEffectMat == null)
        {
            logoEffectMat = new Material(Shader.Find("TalraLia/UI Effect/HighLight"));
            logoEffectMat.SetFloat("_LightWidth", 0.5f); logoEffectMat.SetFloat("_LightPower", 1.5f);
            logoEffectMat.SetFloat("_LightAngel", -30.2f);
        }

        // Re-evaluates the pet, fashion, skill and dig checks each time the window is built.
        PetManager.CheckAllNeed();
        FashionManagr.CheckAllFashionNeed();
        SkillGUI.CheckAllNeed();
        DigManager.CheckDigState();
    }

    /// <summary>
    /// Builds the mark layout once per process; the Count check returns early once systemRect is
    /// filled. Each mark takes the offset from the pet button (rects[26]) to the mark image
    /// (rects[2]), adds it to a system's button origin, and keeps the size of rects[2]. Example:
    /// rects[2] at (90, 10) and rects[26] at (80, 30) give an offset of (10, -20), so a button at
    /// (400, 500) gets its mark at (410, 480). Every state starts false.
    /// </summary>
    static void InitSystemState(GUIResource res)
    {
        if (systemRect.Count > 0)
            return;

        systemRect = new Dictionary<int, Rect>();
        systemState = new Dictionary<int, bool>();
        float offx = res.rects[2].x - res.rects[26].x;
        float offy = res.rects[2].y - res.rects[26].y;
        Rect newRect = res.rects[2];
        newRect.x = res.rects[25].x + offx;
        newRect.y = res.rects[25].y + offy;
        systemRect.Add(GUIDef.GUI_DigGUI, newRect);
        newRect.x = res.rects[17].x + offx;
        newRect.y = res.rects[17].y + offy;
        systemRect.Add(GUIDef.GUI_StoreGUI, newRect);
        newRect.x = res.rects[26].x + offx;
        newRect.y = res.rects[26].y + offy;
        systemRect.Add(GUIDef.GUI_PetGUI, newRect);
        newRect.x = res.rects[28].x + offx;
        newRect.y = res.rects[28].y + offy;
        systemRect.Add(GUIDef.GUI_SkillGUI, newRect);
        newRect.x = res.rects[29].x + offx;
        newRect.y = res.rects[29].y + offy;
        systemRect.Add(GUIDef.GUI_FashionWeaponGUI, newRect);
        newRect.x = res.rects[30].x + offx;
        newRect.y = res.rects[30].y + offy;
        systemRect.Add(GUIDef.GUI_FashionClothGUI, newRect);
        newRect.x = res.rects[31].x + offx;
        newRect.y = res.rects[31].y + offy;
        systemRect.Add(GUIDef.GUI_FashionHeadGUI, newRect);
        newRect.x = res.rects[19].x + offx;
        newRect.y = res.rects[19].y + offy;
        systemRect.Add(GUIDef.GUI_AwardGUI, newRect);
        newRect.x = res.rects[20].x + offx;
        newRect.y = res.rects[20].y + offy;
        systemRect.Add(GUIDef.GUI_AthleticsGUI, newRect);
        newRect.x = res.rects[21].x + offx;
        newRect.y = res.rects[21].y + offy;
        systemRect.Add(GUIDef.GUI_WorldBoss, newRect);
        foreach (var item in systemRect)
        {
            systemState.Add(item.Key, false);
        }
        // Runs after every key exists, so any ModifySystemState call it makes passes the key
        // check.
        RewardManager.CheckAllAwardState();
    }

    /// <summary>
    /// Ignores ids that InitSystemState did not register, which includes every call made before the
    /// first Init.
    /// </summary>
    public static void ModifySystemState(int gui_id, bool state)
    {
        if (systemState.ContainsKey(gui_id))
        {
            systemState[gui_id] = state;
        }
    }

    public void Open()
    {
        gdata.isShow = true;
        Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_LOGIN);
    }

    /// <summary>
    /// After this gdata is null, so Action and Draw stop at their null checks; the static player
    /// object is destroyed too.
    /// </summary>
    public void Close()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }

        gdata = null;
        modelView.Free();
        UnityEngine.Object.Destroy(player);
    }

    public void Action()
    {
        if (gdata != null && gdata.isFocus)
        {
            modelView.Update();

            // Pulses the gift icon between 1.0 and 1.5 over a 1.5 s period. At t = 0.75 s, cos(π)
            // = -1 gives 1 + 2 × 0.25 = 1.5, and at t = 1.5 s the scale is back to 1.0.
            scale.x = scale.y = 1.0f + (1 - Mathf.Cos(Time.time / 1.5f * Mathf.PI * 2)) * 0.25f;
            // The highlight position advances by 0.5 per second of game time.
            logoEffectMat.SetFloat("_LightPos", Time.time * 0.5f);
        }
    }

    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(0, 0, Screen.width + 10, Screen.height + 10));
            Window(gdata.id);
            GUI.EndGroup();
        }
    }

    void Window(int windowID)
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width + 10, Screen.height + 10), guiRes.images[1]);
        // Reset every frame so the left column is packed again from the top, according to which
        // optional buttons currently apply.
        leftRectIndex = 0;
        // Time-limited gift button, shown only while such gifts exist and drawn at the pulsing
        // scale from Action.
        if (StoreManager.timeLimitGift.Count > 0)
        {
            Graphics.DrawScaleTexture(leftRect[leftRectIndex], scale, guiRes.images[14]);
            if (GUI.Button(leftRect[leftRectIndex], string.Empty, leftBtnStyle))
            {
                GUIEvent(14);
            }
            leftRectIndex++;
        }

        // VIP gift button, shown when iMaxBuyTime is -1 or iHadBuyTime is still below it.
        if (StoreManager.vipStoreData.iMaxBuyTime == -1 || StoreManager.vipStoreData.iHadBuyTime < StoreManager.vipStoreData.iMaxBuyTime)
        {
            Graphics.DrawShockTexture(leftRect[leftRectIndex], guiRes.images[15], 1.5f, 10);
            if (GUI.Button(leftRect[leftRectIndex], string.Empty, leftBtnStyle))
            {
                GUIEvent(13);
            }
            leftRectIndex++;
        }

        UnityEngine.Graphics.DrawTexture(leftRect[leftRectIndex], guiRes.images[16], logoEffectMat);
        // Dig sits below whichever optional buttons were shown, so its mark rect is computed from
        // the slot actually used. With no optional buttons, for example, that slot is leftRect[0].
        systemRect[GUIDef.GUI_DigGUI] = MarkRect(leftRect[leftRectIndex]);
        if (GUI.Button(leftRect[leftRectIndex], string.Empty, leftBtnStyle))
        {
            GUIEvent(12);
        }
        leftRectIndex++;

        // Store always takes the slot after Dig. leftRectIndex does not move past it because
        // nothing else uses the column.
        GUI.DrawTexture(leftRect[leftRectIndex], guiRes.images[17]);
        systemRect[GUIDef.GUI_StoreGUI] = MarkRect(leftRect[leftRectIndex]);
        if (GUI.Button(leftRect[leftRectIndex], string.Empty, leftBtnStyle))
        {
            GUIEvent(11);
        }
        
        GUI.DrawTexture(guiRes.rects[19], guiRes.images[19]);
        if (GUI.Button(guiRes.rects[19], string.Empty, rightBtnStyle))
        {
            GUIEvent(10);
        }

        GUI.DrawTexture(guiRes.rects[20], guiRes.images[20]);
        if (GUI.Button(guiRes.rects[20], string.Empty, rightBtnStyle))
        {
            GUIEvent(9);
        }
        GUI.DrawTexture(guiRes.rects[22], guiRes.images[22]);
        if (GUI.Button(guiRes.rects[22], string.Empty, rightBtnStyle))
        {
            GUIEvent(8);
        }

        GUI.DrawTexture(guiRes.rects[27], guiRes.images[27]);
        GUI.DrawTexture(guiRes.rects[26], guiRes.images[26]);
        if (GUI.Button(guiRes.rects[26], string.Empty, bottomBtnStyle))
        {
            GUIEvent(7);
        }
        GUI.DrawTexture(guiRes.rects[28], guiRes.images[28]);
        if (GUI.Button(guiRes.rects[28], string.Empty, bottomBtnStyle))
        {
            GUIEvent(6);
        }
        GUI.DrawTexture(guiRes.rects[29], guiRes.images[29]);
        if (GUI.Button(guiRes.rects[29], string.Empty, bottomBtnStyle))
        {
            GUIEvent(5);
        }
        GUI.DrawTexture(guiRes.rects[30], guiRes.images[30]);
        if (GUI.Button(guiRes.rects[30], string.Empty, bottomBtnStyle))
        {
            GUIEvent(4);
        }
        GUI.DrawTexture(guiRes.rects[31], guiRes.images[31]);
        if (GUI.Button(guiRes.rects[31], string.Empty, bottomBtnStyle))
        {
            GUIEvent(3);
        }

        if (GUI.Button(guiRes.rects[23], string.Empty, fightBtnStyle))
        {
            GUIEvent(1);
        }

        if (GUI.Button(guiRes.rects[3], string.Empty, CommonStyle.setBtnStyle))
        {
            GUIEvent(0);
        }

        // Marks are drawn after every button so they sit on top. Each true state flashes images[2]
        // at its rect.
        foreach (var item in systemState)
        {
            if (item.Value)
            {
                Graphics.DrawFlashTexture(systemRect[item.Key], guiRes.images[2]);
            }
        }

        // RenderTarget may be null before the model's render buffer exists. The invisible button
        // over the same area still opens the character screen.
        if (modelView.RenderTarget != null)
        {
            GUI.DrawTexture(guiRes.rects[42], modelView.RenderTarget);
        }
        if (GUI.Button(guiRes.rects[42], string.Empty, GUIStyle.none))
        {
            GUIEvent(2);
        }
    }

    /// <summary>
    /// 提示标记放在按钮上的位置（与宠物按钮的标记同一偏移）
    /// </summary>
    Rect MarkRect(Rect button)
    {
        // Uses the same pet-button-to-mark offset as InitSystemState and the mark's own width and
        // height.
        return new Rect(button.x + guiRes.rects[2].x - guiRes.rects[26].x, button.y + guiRes.rects[2].y - guiRes.rects[26].y, guiRes.rects[2].width, guiRes.rects[2].height);
    }

    /// <summary>
    /// Replaces the static player and hands it to the model view with the same 0.5 and 1.5 values
    /// used at construction.
    /// </summary>
    public void SetModel(GameObject model)
    {
        player = model;
        modelView.SetModel(player, 0.5f, 1.5f, 0);
    }

    /// <summary>
    /// Does nothing unless this window has focus, the input manager reports a usable state and the
    /// guide manager allows UI events. Only codes below EVENT_DELAY_LINE play the click sound.
    /// Codes 0 to 14 come from Window's buttons; 8 and 9 only show a not-yet-open tip.
    /// </summary>
    public void GUIEvent(int eventType)
    {
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent()) return;

        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0, 0);
        }

        switch (eventType)
        {
            case 0://设置
                Control.guiManager.OpenGUI(new SetupGUI());
                break;
            case 1://进副本
                Control.guiManager.OpenGUI(new ChooseFubenGUI(-1, -1));
                break;
            case 2://角色属性
                Control.guiManager.OpenGUI(new PlayerAttrGUI());
                break;
            case 3://法宝
                Control.guiManager.OpenGUI(new FashionGUI(EFashionType.EHead));
                break;
            case 4://战袍
                Control.guiManager.OpenGUI(new FashionGUI(EFashionType.ECloth));
                break;
            case 5://武器
                Control.guiManager.OpenGUI(new FashionGUI(EFashionType.EWeapon));
                break;
            case 6://技能
                Control.guiManager.OpenGUI(new SkillGUI());
                break;
            case 7:
                Control.guiManager.OpenGUI(new PetGUI());
                break;
            case 8: 
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, "暂未开放,敬请期待!"));
                break;
            case 9:
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, "暂未开放,敬请期待!"));
                break;
            case 10: 
                Control.guiManager.OpenGUI(new AwardGUI());
                break;
            case 11:
                Control.guiManager.OpenGUI(new StoreGUI(EStoreType.EGift));
                break;
            case 12:
                Control.guiManager.OpenGUI(new DigGUI());
                break;
            case 13: Control.guiManager.OpenGUI(new GiftGUI(GUIDef.GetGuiNameById(gdata.id),StoreManager.VIP_GIFT)); break;
            case 14: Control.guiManager.OpenGUI(new GiftGUI(GUIDef.GetGuiNameById(gdata.id))); break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public int CurrentClickButton() { return 0; }
    public void DrawHintBox(Rect targetposition, bool showme, HintType type) { }
    public GuiData GetGUIData() { return gdata; }
    public void SetGUIResourceList() { }

    /// <summary>
    /// Called through IPropModify. Repeats three of Init's checks and leaves out
    /// DigManager.CheckDigState.
    /// </summary>
    public void PropModifyEvent()
    {
        PetManager.CheckAllNeed();
        FashionManagr.CheckAllFashionNeed();
        SkillGUI.CheckAllNeed();
    }
}
