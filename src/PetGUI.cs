/*
 * Pet screen built from the PetGUI resource layout. Init creates two scroll slides and a ModelView
 * in screen coordinates, loads icons and refreshes every pet's conditions. It then selects the
 * first owned pet in a battle slot, or index 0, and asks PetManager to load models, which arrive
 * later through SetModel. Action scrolls and rotates only while the screen has focus, and Draw
 * renders the list, the battle slots and the selected pet inside one group. Buttons store what was
 * clicked in a field and call GUIEvent, which checks focus, input and the guide before acting. Pet
 * changes go through PetManager and are followed by CheckAllNeed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宠物界面：宠物列表、出战位、选中宠物的模型属性技能，以及获得、升级、出战操作。
/// 作为强化总界面的子界面时不画关闭按钮。
/// </summary>
public class PetGUI : IGUI, IPropModify
{
    private const int EVENT_CLOSE = 0;
    private const int EVENT_SELECT_PET = 1;
    private const int EVENT_GET_PET = 2;
    private const int EVENT_LEVEL_UP = 3;
    private const int EVENT_TO_GET = 4;
    private const int EVENT_BATTLE = 5;
    private const int EVENT_CLICK_PROPS = 6;

    private GUIResource guiRes;
    private GuiData gdata;
    private bool isSubGUI;
    private Slide petSlide;
    private Slide attrSlide;
    private ModelView modelView;
    private List<PetData> allPets;
    private PetData selectPet;
    /// <summary>
    /// iSelectIndex is the allPets index of the shown pet; iClickIndex holds the row or slot just
    /// clicked until GUIEvent compares the two.
    /// </summary>
    private int iSelectIndex;
    private int iClickIndex;
    /// <summary>
    /// List row height is the gap between the first two row templates; for example, rects[4].y 10
    /// and rects[5].y 100 give 90, and six pets make a list 540 high.
    /// </summary>
    private float fRowStride;
    /// <summary>
    /// Set when "获取材料" is pressed and read by EVENT_TO_GET; clickGoods works the same way for the
    /// cost icon.
    /// </summary>
    private UpNeed selectedUpNeed;
    private Goods clickGoods;

    public PetGUI(bool sub_gui = false)
    {
        isSubGUI = sub_gui;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIType.PET;
        guiRes = new GUIResource("PetGUI", true, -1, -1, false);
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.isDrawEconomic = true;

        // Rows, selection indices and model lookups all use the order of this list.
        allPets = PetManager.AllPets;
        fRowStride = guiRes.rects[5].y - guiRes.rects[4].y;
        petSlide = new Slide(guiRes.rects[3], Control.inputManager, -1, SlideType.UpDown, 1000f);
        petSlide.MaxLength = allPets.Count * fRowStride;
        // Its MaxLength is set for each selected pet in ResetAttrSlide.
        attrSlide = new Slide(guiRes.rects[24], Control.inputManager, -1, SlideType.UpDown, 1000f);

        // 模型在界面组之外渲染，所以要加上界面原点
        Rect modelRect = guiRes.rects[16];
        modelRect.x += gdata.x;
        modelRect.y += gdata.y;
        modelView = new ModelView(modelRect, null, 0.5f, 1.5f, ViewMode.RenderBufferMode);

        PetManager.LoadIcons();
        PetManager.CheckAllNeed();

        // 默认选中第一个出战宠物，没有出战宠物时选中第一个
        iSelectIndex = 0;
        for (int i = 0; i < allPets.Count; i++)
        {
            if (allPets[i].isHad && allPets[i].Pos >= 0)
            {
                iSelectIndex = i;
                break;
            }
        }
        // If the chosen pet has no model yet, only the selection is recorded; SetModel gives the
        // model to the view when it arrives.
        SelectPet(iSelectIndex);

        // 模型加载完成后经 ModelViewSync 回到 SetModel
        PetManager.LoadObjects();
    }

    private void SelectPet(int index)
    {
        // The previous pet's model is hidden, not destroyed, and stays assigned to that pet so it
        // can be shown again when reselected.
        if (selectPet != null && selectPet.model != null)
        {
            selectPet.model.SetActive(false);
        }
        // selectPet is cleared before the range check, so an invalid index such as -1 leaves no
        // pet shown while iSelectIndex keeps its old value.
        selectPet = null;
        if (index < 0 || index >= allPets.Count)
        {
            return;
        }
        iSelectIndex = index;
        selectPet = allPets[index];
        // When the new pet has no model, the view is not updated here.
        if (selectPet.model != null)
        {
            selectPet.model.SetActive(true);
            modelView.SetModel(selectPet.model, 0.5f, 1.5f, 0f);
        }
        ResetAttrSlide();
    }

    private void ResetAttrSlide()
    {
        if (selectPet != null && selectPet.currUpAttr != null)
        {
            // Example: 8 attributes with a row height of 30 make the attribute list 240 high.
            attrSlide.MaxLength = selectPet.currUpAttr.Count * guiRes.rects[23].height;
        }
    }

    /// <summary>
    /// 宠物模型加载完成，模型归对应宠物所有，只显示选中宠物的模型
    /// </summary>
    public void SetModel(int modelId, GameObject model)
    {
        // After Close, gdata is null, so a model that arrives late is destroyed instead of kept.
        if (gdata == null)
        {
            GameObject.Destroy(model);
            return;
        }
        for (int i = 0; i < allPets.Count; i++)
        {
            if (allPets[i].iGuid != modelId)
            {
                continue;
            }
            // A model that pet already holds is destroyed before the new one replaces it.
            if (allPets[i].model != null)
            {
                GameObject.Destroy(allPets[i].model);
            }
            allPets[i].model = model;
            if (allPets[i] == selectPet)
            {
                modelView.SetModel(model, 0.5f, 1.5f, 0f);
            }
            else
            {
                // Models of pets that are not selected are kept but deactivated until SelectPet
                // shows them.
                model.SetActive(false);
            }
            return;
        }
        // A model whose id matches no pet is destroyed.
        GameObject.Destroy(model);
    }

    public void Open()
    {
        gdata.isShow = true;
    }

    public void Close()
    {
        // Releases the layout resources, the view's camera and texture, and then PetManager's
        // loaded objects and icons; the null gdata also makes a late SetModel discard its model.
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        gdata = null;
        if (modelView != null)
        {
            modelView.Free();
            modelView = null;
        }
        PetManager.FreeObjects();
        PetManager.FreeIcons();
    }

    public void Action()
    {
        if (gdata != null && gdata.isFocus)
        {
            // Each slide updates only when its content is taller than its viewport, for example 6
            // rows × 90 = 540 against a rects[3] that is 480 high.
            if (allPets.Count * fRowStride > guiRes.rects[3].height)
                petSlide.Update();

            if (selectPet != null && selectPet.currUpAttr != null
                && selectPet.currUpAttr.Count * guiRes.rects[23].height > guiRes.rects[24].height)
                attrSlide.Update();

            // Model dragging uses the view's screen-space rect, which Init offset by the GUI
            // origin.
            modelView.Update();
        }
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
        Graphics.DrawTextureWithPixBorder(guiRes.rects[1], guiRes.images[1], 60);
        GUI.Label(guiRes.rects[2], "宠  物", CommonText.str30middleStyles[0]);

        DrawPetList();
        DrawBattleSlots();

        if (selectPet != null)
        {
            // RenderTarget is null until a model has been set on the view.
            if (modelView.RenderTarget != null)
            {
                GUI.DrawTexture(guiRes.rects[16], modelView.RenderTarget);
            }
            GUI.Label(guiRes.rects[17], selectPet.strName, CommonText.str24leftStyles[GameColor.GREEN]);
            GUI.Label(guiRes.rects[18], string.Format("Lv.{0}", selectPet.iLevel), CommonText.str20leftStyles[0]);
            GUI.Label(guiRes.rects[19], string.Format("战斗力：{0}", selectPet.iTotalScore), CommonText.str20leftStyles[5]);
            GUI.Label(guiRes.rects[29], selectPet.strDes, CommonText.str16leftStyles[16]);
            DrawAttr();
            DrawSkills();
            DrawOperate();
        }

        if (!isSubGUI && GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    private void DrawPetList()
    {
        if (allPets.Count <= 0)
        {
            return;
        }
        // Templates are in window coordinates, so subtracting rects[3]'s position makes them
        // relative to the clipped list group, and the slide position shifts them; each row then
        // adds fRowStride.
        Vector2 offset = new Vector2(-guiRes.rects[3].x, petSlide.CurrSlidePos - guiRes.rects[3].y);
        GUI.BeginGroup(guiRes.rects[3]);
        for (int i = 0; i < allPets.Count; i++)
        {
            PetData pet = allPets[i];
            Rect row = Slide.OffsetRect(guiRes.rects[4], offset);
            GUI.DrawTexture(row, guiRes.images[4]);
            if (i == iSelectIndex)
            {
                GUI.DrawTexture(row, guiRes.images[11]);
            }

            Rect icon = Slide.OffsetRect(guiRes.rects[6], offset);
            GUI.DrawTexture(icon, guiRes.images[6]);
            if (pet.texPhoto != null)
            {
                // 未获得的宠物头像置灰
                if (pet.isHad)
                    GUI.DrawTexture(icon, pet.texPhoto);
                else
                    Graphics.DrawGrayTexture(icon, pet.texPhoto);
            }
            GUI.Label(Slide.OffsetRect(guiRes.rects[7], offset), pet.strName, CommonText.str20leftStyles[pet.isHad ? 0 : 9]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[8], offset), pet.isHad ? string.Format("Lv.{0}", pet.iLevel) : "未获得", CommonText.str18leftStyles[pet.isHad ? 0 : 9]);
            if (pet.isHad && pet.Pos >= 0)
            {
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[9], offset), guiRes.images[9]);
            }
            // 可获得或可升级的宠物显示提示标记，选中的宠物不显示
            if (i != iSelectIndex && (pet.isHad ? pet.canLevelUp : pet.canGet))
            {
                GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[10], offset), guiRes.images[10]);
            }
            // A press selects a pet only when petSlide.IsClick also holds.
            if (GUI.Button(row, string.Empty, GUIStyle.none) && petSlide.IsClick)
            {
                iClickIndex = i;
                GUIEvent(EVENT_SELECT_PET);
            }
            offset.y += fRowStride;
        }
        GUI.EndGroup();
    }

    private void DrawBattleSlots()
    {
        // Slot i uses rects[12 + i], and BattlePets is read at indices 0 to MAX_BATTLE_PET − 1; an
        // empty entry is drawn as "空".
        PetData[] battle = PetManager.BattlePets;
        for (int i = 0; i < PetManager.MAX_BATTLE_PET; i++)
        {
            Rect slot = guiRes.rects[12 + i];
            GUI.DrawTexture(slot, guiRes.images[12]);
            if (battle[i] == null)
            {
                GUI.Label(slot, "空", CommonText.str18middleStyles[9]);
                continue;
            }
            if (battle[i].texPhoto != null)
            {
                GUI.DrawTexture(slot, battle[i].texPhoto);
            }
            if (GUI.Button(slot, string.Empty, GUIStyle.none))
            {
                // IndexOf returns -1 for a battle pet that is not in allPets, and SelectPet then
                // shows no pet.
                iClickIndex = allPets.IndexOf(battle[i]);
                GUIEvent(EVENT_SELECT_PET);
            }
        }
    }

    private void DrawAttr()
    {
        if (selectPet.currUpAttr == null || selectPet.currUpAttr.Count <= 0)
        {
            return;
        }
        Vector2 offset = new Vector2(-guiRes.rects[24].x, attrSlide.CurrSlidePos - guiRes.rects[24].y);
        GUI.BeginGroup(guiRes.rects[24]);
        // Rows follow the dictionary's enumeration order, each one rects[23].height below the
        // last.
        foreach (KeyValuePair<string, string> item in selectPet.currUpAttr)
        {
            GUI.DrawTexture(Slide.OffsetRect(guiRes.rects[22], offset), guiRes.images[22]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[20], offset), item.Key, CommonText.str18rightStyles[16]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[21], offset), item.Value, CommonText.str18leftStyles[0]);
            offset.y += guiRes.rects[23].height;
        }
        GUI.EndGroup();
    }

    private void DrawSkills()
    {
        if (selectPet.hadSkillItems == null)
        {
            return;
        }
        // Skill i uses icon rect 25 + i and name rect 27 + i, for at most MAX_SKILL_COUNT skills.
        for (int i = 0; i < selectPet.hadSkillItems.Length && i < PetManager.MAX_SKILL_COUNT; i++)
        {
            SkillItem skill = selectPet.hadSkillItems[i];
            GUI.DrawTexture(guiRes.rects[25 + i], guiRes.images[25]);
            if (skill.texPicture != null)
            {
                GUI.DrawTexture(guiRes.rects[25 + i], skill.texPicture);
            }
            GUI.Label(guiRes.rects[27 + i], skill.strName, CommonText.str16middleStyles[16]);
        }
    }

    /// <summary>
    /// 未获得：获得条件与“获  得”/“获取材料”；已获得：升级消耗与升级按钮，以及出战/休息
    /// </summary>
    private void DrawOperate()
    {
        UpNeed need = null;
        bool canDo = false;
        string strDo = string.Empty;
        if (!selectPet.isHad)
        {
            GUI.Label(guiRes.rects[30], selectPet.strGet, CommonText.str16leftStyles[16]);
            need = selectPet.toGetNeed;
            canDo = selectPet.canGet;
            strDo = "获  得";
        }
        else
        {
            // For an owned pet the battle toggle is drawn first, so it stays available at max
            // level.
            if (PetManager.IsPetInBattle(selectPet.iGuid))
            {
                if (MyGUI.Button(guiRes.rects[35], "休  息", CommonStyle.blueSquareBtnStyle))
                    GUIEvent(EVENT_BATTLE);
            }
            else if (MyGUI.Button(guiRes.rects[35], "出  战", CommonStyle.greenSquareBtnStyle))
            {
                GUIEvent(EVENT_BATTLE);
            }

            // Without next-level data the grey "已满级" button is drawn, its click is ignored, and no
            // cost is shown.
            if (!selectPet.existLevelUpData)
            {
                MyGUI.Button(guiRes.rects[34], "已满级", CommonStyle.buttonGrayStyle);
                return;
            }
            need = selectPet.levelUpNeed;
            canDo = selectPet.canLevelUp;
            strDo = "升  级";
        }

        // With no cost goods nothing more is drawn, so neither the action button nor "获取材料"
        // appears.
        if (need == null || need.goods == null)
        {
            return;
        }
        Goods goods = need.goods;
        GUI.Label(guiRes.rects[33], selectPet.isHad ? "升级消耗:" : "获得消耗:", CommonText.str16rightStyles[16]);
        // goods.bQuality indexes the quality background array.
        GUI.DrawTexture(guiRes.rects[31], CommonTexture2.PropsColorBGSquare[goods.bQuality]);
        if (goods.icon != null)
        {
            GUI.DrawTexture(guiRes.rects[31], goods.icon);
        }
        GUI.Label(guiRes.rects[32], goods.strCount, CommonText.str18middleStyles[0]);
        if (GUI.Button(guiRes.rects[31], string.Empty, GUIStyle.none))
        {
            clickGoods = goods;
            GUIEvent(EVENT_CLICK_PROPS);
        }

        // When the need is met, the action button and a hint marker at rects[36] appear; otherwise
        // the same rect offers "获取材料" for that need.
        if (canDo)
        {
            if (MyGUI.Button(guiRes.rects[34], strDo, CommonStyle.orangeSquareBtnStyle))
            {
                GUIEvent(selectPet.isHad ? EVENT_LEVEL_UP : EVENT_GET_PET);
            }
            GUI.DrawTexture(guiRes.rects[36], guiRes.images[10]);
        }
        else if (MyGUI.Button(guiRes.rects[34], "获取材料", CommonStyle.orangeSquareBtnStyle))
        {
            selectedUpNeed = need;
            GUIEvent(EVENT_TO_GET);
        }
    }

    public void GUIEvent(int eventType)
    {
        // The event type is recorded before the focus, input and guide checks, so it is stored
        // even when the click is then ignored.
        Control.guiManager.currentGUIEventType = eventType;
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        // The click sound plays only for event types below GUIEventType.EVENT_DELAY_LINE.
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case EVENT_CLOSE:
                Control.guiManager.CloseGUI(gdata.id);
                break;
            case EVENT_SELECT_PET:
                // Clicking the pet that is already selected does nothing.
                if (iClickIndex != iSelectIndex)
                {
                    SelectPet(iClickIndex);
                }
                break;
            case EVENT_GET_PET:
                // 扣除获得材料后获得宠物，SetHadPet 会打开宠物获得界面
                if (selectPet != null && !selectPet.isHad && selectPet.toGetNeed != null && selectPet.toGetNeed.Check())
                {
                    // Check is repeated, so goods are spent only if the need is still met when the
                    // click is handled; the next level's cost icon is then loaded for display.
                    selectPet.toGetNeed.HandleUseGoods();
                    PetManager.SetHadPet(selectPet, 1);
                    if (selectPet.levelUpNeed != null)
                    {
                        selectPet.levelUpNeed.LoadIcon();
                    }
                    // Refreshes every pet's conditions, not only this one's, after goods were
                    // spent.
                    PetManager.CheckAllNeed();
                    ResetAttrSlide();
                }
                break;
            case EVENT_LEVEL_UP:
                if (selectPet != null && selectPet.isHad && selectPet.existLevelUpData
                    && selectPet.levelUpNeed != null && selectPet.levelUpNeed.Check())
                {
                    // 升级后换成下一级的消耗，旧消耗的图标先释放
                    selectPet.levelUpNeed.HandleUseGoods();
                    selectPet.levelUpNeed.LoadIcon(true);
                    // selectPet is passed by ref so PetManager can replace it; the new
                    // levelUpNeed, if there is one, is loaded afterwards.
                    PetManager.LevelUpPet(ref selectPet);
                    if (selectPet.levelUpNeed != null)
                    {
                        selectPet.levelUpNeed.LoadIcon();
                    }
                    Control.audioManager.PlaySound("ui/shengjichenggong2", 0f, 0f);
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "升级成功", false, null));
                    PetManager.CheckAllNeed();
                    ResetAttrSlide();
                }
                break;
            case EVENT_TO_GET:
                if (selectedUpNeed != null && selectedUpNeed.goods != null)
                {
                    selectedUpNeed.HandleToGetGoods(gdata.id);
                }
                break;
            case EVENT_BATTLE:
                if (selectPet != null && selectPet.isHad)
                {
                    ChangeBattle(selectPet);
                }
                break;
            case EVENT_CLICK_PROPS:
                if (clickGoods != null)
                {
                    Control.guiManager.OpenGUI(new PropsInfoGUI(clickGoods.icon, clickGoods.strDes, clickGoods.strName, clickGoods.bQuality));
                }
                break;
        }
    }

    /// <summary>
    /// 出战中的宠物下阵；未出战的放入第一个空出战位，出战位已满时提示
    /// </summary>
    private void ChangeBattle(PetData pet)
    {
        // Works on a copy of BattlePets, so PetManager sees no change until SaveBattlePet, and a
        // full roster returns before saving.
        PetData[] battle = new PetData[PetManager.MAX_BATTLE_PET];
        PetManager.BattlePets.CopyTo(battle, 0);
        if (PetManager.IsPetInBattle(pet.iGuid))
        {
            for (int i = 0; i < battle.Length; i++)
            {
                // Every slot holding the same iGuid is cleared.
                if (battle[i] != null && battle[i].iGuid == pet.iGuid)
                {
                    battle[i] = null;
                }
            }
        }
        else
        {
            // Example: slots [A, null, B] receive C at index 1, giving [A, C, B].
            int pos = System.Array.IndexOf(battle, null);
            if (pos < 0)
            {
                Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, "出战宠物已满，请先让一只宠物休息", false, null));
                return;
            }
            battle[pos] = pet;
        }
        PetManager.SaveBattlePet(battle);
    }

    public void SetFoucs(bool ok)
    {
        gdata.isFocus = ok;
        // Losing focus also disables both slides.
        petSlide.Enable = ok;
        attrSlide.Enable = ok;
    }

    public GuiData GetGUIData() { return gdata; }

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }

    /// <summary>
    /// 道具变化时重新检查各宠物的获得与升级条件
    /// </summary>
    public void PropModifyEvent()
    {
        PetManager.CheckAllNeed();
    }
}
