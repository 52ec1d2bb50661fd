/*
 * Shows the player's skills as a horizontal scrolling strip, together with the selected skill's
 * current and next level, its level-up cost and a 3D preview of the player model. The list is
 * PlayerManager.CurrQuickSkillItems from index 1 on. Init sets the scroll length, selects index 1,
 * requests the model from the asset manager and loads each skill's need icons. Clicks go through
 * GUIEvent; a level-up calls the skill manager and then CheckAllNeed, which recomputes every
 * canLevelUp flag and the main-screen marker. PropModifyEvent refreshes the flags when materials
 * change.
 */
using UnityEngine;

/// <summary>
/// 技能天赋界面
/// </summary>
public class SkillGUI : IGUI, IPropModify
{
    private GuiData gdata;
    private GUIResource guiRes;
    /// <summary>
    /// goods caches the cost shown by the latest DrawLevelData pass. clickGoods holds the goods for
    /// the next props-info or get action.
    /// </summary>
    private Goods goods;

    private Slide skillSlide;
    /// <summary>
    /// iClickSkill is the slot just clicked and iSelectSkill is the slot shown. They differ only
    /// until SKILL_SELECT copies one into the other.
    /// </summary>
    private int iClickSkill;
    private int iSelectSkill;
    private SkillItem selectSkill;
    private Goods clickGoods;

    private ModelView modelView;
    private GameObject player;

    public SkillGUI()
    {
    }

    public void SetModel(GameObject model)
    {
        player = model;
        // Keeps the model so Free can destroy it, and passes it to the view with the same 0.5 and
        // 1.5 values used in Init.
        modelView.SetModel(model, 0.5f, 1.5f, 0);
    }

    public void Init()
    {
        this.gdata = new GuiData();
        this.gdata.isShow = false;
        this.gdata.id = GUIType.SKILL;

        this.guiRes = new GUIResource("SkillGUI", true, 0, 0, false);
        this.gdata.width = this.guiRes.width;
        this.gdata.height = this.guiRes.height;
        // isDrawEconomic is set here, but x and y are not assigned, so the window draws at the
        // GuiData values.
        this.gdata.isDrawEconomic = true;

        this.skillSlide = new Slide(guiRes.rects[89], Control.inputManager);
        this.modelView = new ModelView(guiRes.rects[91], null, 0.5f, 1.5f);

        // The scroll length counts the listed slots, from slot 1 on, as drawing does.
        this.skillSlide.MaxLength = guiRes.rects[2].width * (PlayerManager.CurrQuickSkillItems.Length - 1);

        // With more than one item, slot 1 is selected. With 5 items and slots 120 wide, MaxLength
        // is 120 * 4 = 480. With only one item nothing is selected, selectSkill stays null and
        // Window skips the detail area.
        if (PlayerManager.CurrQuickSkillItems.Length > 1)
        {
            iSelectSkill = 1;
            SetCurrSkill();
        }

        ModelViewSync viewInfo = new ModelViewSync();
        viewInfo.strName = PlayerManager.player.strName;
        viewInfo.strModelName = PlayerManager.player.strBaseModel;
        viewInfo.elements = PlayerManager.player.elements;
        viewInfo.iInGUI = this.gdata.id;
        viewInfo.fSize = 1.35f;
        // Requests the player's model for the preview at size 1.35, tagged with this window's id.
        Control.assetManager.SetActorBornAsset(viewInfo);

        foreach (SkillItem skillItem in PlayerManager.CurrQuickSkillItems)
        {
            // init need
            if (null != skillItem.levelUpNeed)
            {
                skillItem.levelUpNeed.LoadIcon();
                // Init does not store the result of Check. canLevelUp is written only by
                // CheckAllNeed and PropModifyEvent.
                skillItem.levelUpNeed.Check();
            }
        }
    }

    public static void CheckAllNeed()
    {
        // CheckAllNeed is static and returns early on a null list, so it can be called before the
        // skills exist.
        if (null == PlayerManager.CurrQuickSkillItems)
        {
            return;
        }

        int iCanLevelCount = 0;

        foreach (SkillItem skillItem in PlayerManager.CurrQuickSkillItems)
        {
            // init need
            if (null != skillItem.levelUpNeed)
            {
                skillItem.levelUpNeed.LoadIcon();
                skillItem.canLevelUp = skillItem.levelUpNeed.Check();
                iCanLevelCount += skillItem.canLevelUp ? 1 : 0;
            }
        }

		// The SKILL system state is on when at least one skill can level up. For example, two
		// ready skills give iCanLevelCount 2 and pass true.
		MainGUI.ModifySystemState(GUIType.SKILL, (iCanLevelCount > 0));
    }

    private void Free()
    {
        if (null != modelView)
        {
            modelView.Free();
            modelView = null;
        }

        if (null != player)
        {
            // Destroys the preview model that SetModel handed to this window.
            Object.Destroy(player);
        }

        foreach (SkillItem skillItem in PlayerManager.CurrQuickSkillItems)
        {
            // init need
            if (null != skillItem.levelUpNeed)
            {
                skillItem.levelUpNeed.LoadIcon(true);
            }
        }
    }

    public void Open()
    {
        this.gdata.isShow = true;
    }

    public void Close()
    {
        this.gdata.isShow = false;

        // Free runs while gdata and guiRes still exist; both are dropped only after it.
        Free();

        this.gdata = null;

        if (null != guiRes)
        {
            guiRes.Free();
            guiRes = null;
        }
    }

    public void Action()
    {
        // The preview updates only while the window is shown and focused and the view still
        // exists.
        if (null != gdata && this.gdata.isShow
            && gdata.isFocus && null != modelView)
        {
            modelView.Update();
        }
    }

    public void Draw()
    {
        if (this.gdata.isShow)
        {
            GUI.BeginGroup(new Rect(this.gdata.x, this.gdata.y, this.gdata.width, this.gdata.height));
            this.Window(this.gdata.id);
            GUI.EndGroup();
        }
    }

    private void Window(int windowId)
    {
        GUI.DrawTexture(guiRes.rects[17], guiRes.images[17]);
        DrawAllSkill(PlayerManager.CurrQuickSkillItems);

        if (null != selectSkill)
        {
            GUI.Label(guiRes.rects[22], selectSkill.strName, CommonText.str18leftStyles[GameColor.GREEN]);
            GUI.Label(guiRes.rects[23], string.Format("Lv.{0}", selectSkill.iCurrLevel), CommonText.str18leftStyles[0]);
            DrawLevelData();
        }

        // The preview draw is skipped while the view has no RenderTarget.
        if (null != modelView.RenderTarget)
        {
            GUI.DrawTexture(guiRes.rects[91], modelView.RenderTarget);
        }

        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(GUIEventType.CLOSE_GUI);
        }
    }

    private void DrawAllSkill(SkillItem[] allSkills)
    {
        if (null == allSkills || allSkills.Length <= 0)
        {
            return;
        }

        // offset moves rects from window space into the group at rect 89. Slot i is drawn at rect
        // 3 shifted by CurrSlidePos - rect2.x + (i - 1) * rect2.width. With width 120 and
        // CurrSlidePos -240, slot 3 sits where slot 1 would sit with no scroll.
        Vector2 offset = new Vector2(skillSlide.CurrSlidePos - this.guiRes.rects[2].x, -guiRes.rects[2].y);
        GUI.BeginGroup(guiRes.rects[89]);
        // Starts at 1 because index 0 is not listed, which matches the scroll length set in Init.
        for (int i = 1; i < allSkills.Length; i++)
        {
            Rect rect = Slide.OffsetRect(guiRes.rects[3], offset);
            GUI.DrawTexture(rect, guiRes.images[3]);
            GUI.DrawTexture(rect, allSkills[i].texPicture);
            if (allSkills[i].iState == SkillItem.ETALENT_NOT_ACTIVATION)
            {
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[21], offset), guiRes.images[21]);
            }
            // The selection frame takes precedence, so the level-up marker shows only on
            // unselected skills.
            if (i == iSelectSkill)
            {
                GUI.DrawTexture(rect, guiRes.images[8]);
            }
            else if (allSkills[i].canLevelUp)
            {
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[30], offset), guiRes.images[30]);
            }

            // A click counts only when the slide also reports IsClick, not on the button press
            // alone.
            if (GUI.Button(rect, string.Empty, GUIStyle.none)
                && skillSlide.IsClick)
            {
                iClickSkill = i;
                GUIEvent(GUIEventType.SKILL_SELECT);
            }

            offset.x += guiRes.rects[2].width;
        }
        GUI.EndGroup();
    }

    private void DrawLevelData()
    {
        if (selectSkill.iState == SkillItem.ETALENT_NOT_ACTIVATION)
        {
            GUI.Label(guiRes.rects[24], selectSkill.strGet, CommonText.str16middleStyles[0]);
        }

        // existLevelUpData splits the panel. With a next level it shows Lv+1, the current and next
        // descriptions and the cost. Without one it shows the current level and a gray "已满级"
        // button whose result is ignored.
        if (selectSkill.existLevelUpData)
        {
            GUI.Label(guiRes.rects[70], string.Format("Lv.{0}", selectSkill.iCurrLevel + 1), CommonText.str20middleStyles[13]);

            GUI.Label(guiRes.rects[6], "属性:", CommonText.str18rightStyles[16]);
            GUI.DrawTexture(guiRes.rects[11], guiRes.images[11]);
            GUI.Label(guiRes.rects[12], selectSkill.strDes, CommonText.str18leftStyles[0]);

            GUI.DrawTexture(guiRes.rects[20], guiRes.images[20]);

            GUI.Label(guiRes.rects[14], "属性:", CommonText.str18rightStyles[16]);
            GUI.DrawTexture(guiRes.rects[16], guiRes.images[11]);
            GUI.Label(guiRes.rects[18], selectSkill.strNextDes, CommonText.str18leftStyles[0]);

            GUI.Label(guiRes.rects[39], "升级消耗:", CommonText.str16middleStyles[0]);

            if (null != selectSkill.levelUpNeed && null != selectSkill.levelUpNeed.goods)
            {
                // Cached in the field so the icon click below passes the same goods.
                goods = selectSkill.levelUpNeed.goods;
                GUI.DrawTexture(guiRes.rects[82], CommonTexture2.PropsColorBGSquare[goods.bQuality]);
                GUI.DrawTexture(guiRes.rects[82], goods.icon);
                GUI.DrawTexture(guiRes.rects[84], guiRes.images[84]);
                GUI.Label(guiRes.rects[85], goods.strCount, CommonText.str18middleStyles[0]);

                // canLevelUp picks the button: upgrade when the need is met, otherwise a get
                // button that leads to HandleToGetGoods.
                if (selectSkill.canLevelUp)
                {
                    if (MyGUI.Button(guiRes.rects[77], "升   级", CommonStyle.bigBlueSquareBtnStyle))
                    {
                        GUIEvent(GUIEventType.SKILL_LEVELUP);
                    }

                    GUI.DrawTexture(guiRes.rects[69], guiRes.images[69]);
                }
                else
                {
                    // 获取
                    if (MyGUI.Button(guiRes.rects[77], "获   取", CommonStyle.bigBlueSquareBtnStyle))
                    {
                        clickGoods = selectSkill.levelUpNeed.goods;
                        GUIEvent(GUIEventType.SKILL_TO_GET);
                    }
                }

                if (GUI.Button(guiRes.rects[82], string.Empty, GUIStyle.none))
                {
                    clickGoods = goods;
                    GUIEvent(GUIEventType.SKIL_CLICK_PROPS);
                }
            }
        }
        else
        {
            GUI.Label(guiRes.rects[70], string.Format("Lv.{0}", selectSkill.iCurrLevel), CommonText.str20middleStyles[13]);
            GUI.Label(guiRes.rects[25], "属性:", CommonText.str18rightStyles[16]);
            GUI.DrawTexture(guiRes.rects[26], guiRes.images[11]);
            GUI.Label(guiRes.rects[27], selectSkill.strDes, CommonText.str18leftStyles[0]);
            GUI.Button(guiRes.rects[77], "已满级", CommonStyle.buttonGrayStyle);
        }
    }

    public int CurrentClickButton()
    {
        return -1;
    }

    public void DrawHintBox(Rect targetposition, bool showme, HintType type)
    {
    }

    public GuiData GetGUIData()
    {
        return this.gdata;
    }

    public void SetCurrSkill()
    {
        selectSkill = PlayerManager.CurrQuickSkillItems[iSelectSkill];
    }

    public void GUIEvent(int eventType)
    {
        // The event is recorded before the focus check, as in SetupGUI, but this window does not
        // check the input manager.
        Control.guiManager.currentGUIEventType = eventType;

        if (!gdata.isFocus)
        {
            return;
        }

        if (!Control.myGuideManager.CanTriggerUiEvent())
        {
            return;
        }

        // 音效
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case GUIEventType.CLOSE_GUI:	// 关闭界面
                Control.guiManager.CloseGUI(this.gdata.id);
                break;
            case GUIEventType.SKILL_SELECT: // 切换技能
                // Clicking the slot that is already selected does nothing.
                if (iClickSkill != iSelectSkill)
                {
                    iSelectSkill = iClickSkill;
                    SetCurrSkill();
                }
                break;
            case GUIEventType.SKILL_LEVELUP: // 升级技能
                // StrengthenSkill takes selectSkill by ref and may replace it. After a success the
                // need icons of the current item reload, the success sound and tip play, and
                // CheckAllNeed refreshes every flag and the main marker.
                if (null != selectSkill && Control.skillManager.StrengthenSkill(ref selectSkill))
                {
                    if (null != selectSkill.levelUpNeed)
                    {
                        selectSkill.levelUpNeed.LoadIcon();
                    }

                    Control.audioManager.PlaySound("ui/shengjichenggong2", 0f, 0f);
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2, "升级成功"));
                    CheckAllNeed();
                }
                break;
            case GUIEventType.SKILL_TO_GET: // 技能获取到
                if (null != selectSkill)
                {
                    // Passes this window's id to the get handler.
                    this.selectSkill.levelUpNeed.HandleToGetGoods(this.gdata.id);
                }

                break;
            case GUIEventType.SKIL_CLICK_PROPS:
                if (null != clickGoods)
                {
                    Control.guiManager.OpenGUI(new PropsInfoGUI(clickGoods.icon, this.clickGoods.strDes, clickGoods.strName, clickGoods.bQuality));
                }
                break;
            default:
                break;
        }
    }

    public void SetFoucs(bool ok)
    {
        this.gdata.isFocus = ok;
        // Scrolling is turned on and off together with focus.
        this.skillSlide.Enable = ok;
    }
    public void SetGUIResourceList()
    {
    }

    /// <summary>
    /// Material changes rerun Check and refresh canLevelUp, so the level-up button and markers
    /// follow the materials held.
    /// </summary>
    public void PropModifyEvent()
    {
        // Unlike CheckAllNeed, this leaves the main-screen marker and the icons unchanged.
        foreach (SkillItem skillItem in PlayerManager.CurrQuickSkillItems)
        {
            // init need
            if (null != skillItem.levelUpNeed)
            {
                skillItem.canLevelUp = skillItem.levelUpNeed.Check();
            }
        }
    }
}
