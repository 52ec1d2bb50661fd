/*
 * Shows a window announcing a newly obtained pet. Init builds the window data and layout from the
 * PetViewGUI resource, keeps up to ten nonzero current attribute values, loads skill icons and
 * hands a model request to the asset manager; the loaded character comes in through SetModel. Draw
 * renders only after Open sets isShow, and Action updates the model view while the window has
 * focus. Close frees the layout, model view, model and icons and nulls gdata, which SetModel, Draw
 * and Action all check.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宠物获得界面：展示刚获得宠物的模型、等级、战斗力、属性和技能。
/// </summary>
public class PetViewGUI : IGUI
{
    private const int EVENT_CLOSE = 0;
    /// <summary>
    /// Ten entries exactly fill the two columns of ATTR_ROWS rows that Window draws.
    /// </summary>
    private const int MAX_ATTR = 10;
    private const int ATTR_ROWS = 5;

    private GUIResource guiRes;
    private GuiData gdata;
    private PetData pet;
    private ModelView modelView;
    private GameObject model;
    /// <summary>
    /// attrNames and attrValues are parallel lists filled once in Init, so index i in both is the
    /// same attribute.
    /// </summary>
    private List<string> attrNames = new List<string>();
    private List<string> attrValues = new List<string>();
    /// <summary>
    /// Same length and order as pet.hadSkillItems; an entry stays null when that skill has no icon
    /// path, and Close frees icons by the same index.
    /// </summary>
    private Texture2D[] skillIcons;

    public PetViewGUI(PetData pet)
    {
        this.pet = pet;
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = (int)EGUIWindow.PetViewGUI;
        guiRes = new GUIResource("PetViewGUI", true, -1, -1, false);
        // The window origin comes from the resource, and the group opened in Draw makes every
        // rects entry relative to it.
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;

        // The model view works in screen coordinates, so rect 3 is shifted by the window origin
        // here, while Window draws the render target at the unshifted rect inside the group.
        Rect modelRect = guiRes.rects[3];
        modelRect.x += gdata.x;
        modelRect.y += gdata.y;
        modelView = new ModelView(modelRect, null, 0.5f, 1.5f, ViewMode.RenderBufferMode);

        // 属性表里带有下一级的加成提示，这里只取当前值，数值为0的不显示
        if (pet.currUpAttr != null)
        {
            foreach (KeyValuePair<string, string> item in pet.currUpAttr)
            {
                // Keeps the text before the first '<', or the whole value if there is none; e.g.
                // "35<x" gives "35".
                string value = item.Value.Split('<')[0];
                // Zero values are skipped, and once ten attributes are kept every later one is
                // skipped.
                if (value == "0" || attrNames.Count >= MAX_ATTR)
                    continue;
                attrNames.Add(item.Key);
                attrValues.Add(value);
            }
        }

        if (pet.hadSkillItems != null)
        {
            skillIcons = new Texture2D[pet.hadSkillItems.Length];
            for (int i = 0; i < pet.hadSkillItems.Length; i++)
            {
                if (pet.hadSkillItems[i].strIcon != null)
                    skillIcons[i] = Resource.GetIcon(pet.hadSkillItems[i].strIcon, 60, 60);
            }
        }

        // iInGUI tags the request with this window's id; SetModel is the entry point for the
        // resulting character.
        ModelViewSync sync = new ModelViewSync();
        sync.iInGUI = gdata.id;
        sync.iModelId = pet.iGuid;
        sync.strName = pet.strName;
        sync.strModelName = pet.strModel;
        sync.skinColor = pet.skinColor;
        sync.fSize = pet.fScale;
        sync.strSkinTex = pet.strSkinTex;
        Control.assetManager.SetActorBornAsset(sync);
    }

    public void SetModel(GameObject character)
    {
        // gdata is null before Init and after Close, so a character arriving then is destroyed
        // instead of being kept with nothing left to free it.
        if (gdata == null)
        {
            GameObject.Destroy(character);
            return;
        }
        model = character;
        modelView.SetModel(model, 0.5f, 1.5f, 0f);
    }

    public void Open()
    {
        gdata.isShow = true;
        Control.audioManager.PlaySound("ui/huodejinbi5", 0f, 0f);
    }

    public void Close()
    {
        if (guiRes != null)
        {
            guiRes.Free();
            guiRes = null;
        }
        // With gdata null, Draw and Action do nothing and a late SetModel destroys its character.
        gdata = null;
        if (modelView != null)
        {
            modelView.Free();
            modelView = null;
        }
        if (model != null)
        {
            GameObject.Destroy(model);
            model = null;
        }
        if (skillIcons != null)
        {
            for (int i = 0; i < skillIcons.Length; i++)
            {
                // Only slots that actually got an icon are freed, using the same strIcon path that
                // loaded them.
                if (skillIcons[i] != null)
                    Resource.FreeIcon(pet.hadSkillItems[i].strIcon);
            }
            skillIcons = null;
        }
    }

    public void Action()
    {
        if (gdata != null && gdata.isFocus && modelView != null)
        {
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
        GUI.Label(guiRes.rects[2], "恭喜获得宠物", CommonText.str30middleStyles[5]);

        if (modelView.RenderTarget != null)
        {
            GUI.DrawTexture(guiRes.rects[3], modelView.RenderTarget);
        }

        GUI.Label(guiRes.rects[4], pet.strName, CommonText.str24leftStyles[GameColor.GREEN]);
        GUI.Label(guiRes.rects[5], string.Format("Lv.{0}", pet.iLevel), CommonText.str20leftStyles[0]);
        GUI.Label(guiRes.rects[6], string.Format("战斗力：{0}", pet.iTotalScore), CommonText.str20leftStyles[5]);

        // 属性分两列，每列 ATTR_ROWS 行：行距取 7 与 9 的纵向距离，列距取 7 与 10 的横向距离
        float rowStride = guiRes.rects[9].y - guiRes.rects[7].y;
        float colStride = guiRes.rects[10].x - guiRes.rects[7].x;
        for (int i = 0; i < attrNames.Count; i++)
        {
            // Column is i / ATTR_ROWS and row is i % ATTR_ROWS, so attributes fill the first
            // column top to bottom, then the second; e.g. i = 7 sits in column 1, row 2.
            Vector2 offset = new Vector2(colStride * (i / ATTR_ROWS), rowStride * (i % ATTR_ROWS));
            GUI.Label(Slide.OffsetRect(guiRes.rects[7], offset), attrNames[i], CommonText.str18rightStyles[16]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[8], offset), attrValues[i], CommonText.str18leftStyles[0]);
        }

        if (skillIcons != null)
        {
            // Drawing stops at PetManager.MAX_SKILL_COUNT even if the pet has more skills; slot i
            // uses frame rect 11+i and name rect 13+i.
            for (int i = 0; i < skillIcons.Length && i < PetManager.MAX_SKILL_COUNT; i++)
            {
                // The frame image is drawn under every slot, and the icon on top only when it was
                // loaded.
                GUI.DrawTexture(guiRes.rects[11 + i], guiRes.images[11]);
                if (skillIcons[i] != null)
                    GUI.DrawTexture(guiRes.rects[11 + i], skillIcons[i]);
                GUI.Label(guiRes.rects[13 + i], pet.hadSkillItems[i].strName, CommonText.str16middleStyles[16]);
            }
        }

        GUI.Label(guiRes.rects[15], pet.strDes, CommonText.str16leftStyles[16]);

        if (MyGUI.Button(guiRes.rects[16], "确  定", CommonStyle.greenSquareBtnStyle))
        {
            // 关闭后资源已释放，本帧不再绘制
            GUIEvent(EVENT_CLOSE);
            return;
        }
        if (GUI.Button(guiRes.rects[87], string.Empty, CommonStyle.closeBtnStyle))
        {
            GUIEvent(EVENT_CLOSE);
        }
    }

    public void GUIEvent(int eventType)
    {
        Control.guiManager.currentGUIEventType = eventType;
        // currentGUIEventType is recorded first, but nothing else happens unless the window has
        // focus and input is accepted.
        if (!gdata.isFocus || !Control.inputManager.GetState())
            return;

        if (!Control.myGuideManager.CanTriggerUiEvent())
            return;

        // Only event types below EVENT_DELAY_LINE play the click sound.
        if (eventType < GUIEventType.EVENT_DELAY_LINE)
        {
            Control.audioManager.PlaySound("ui/anjian", 0f, 0f);
        }

        switch (eventType)
        {
            case EVENT_CLOSE:
                // Closing goes through the GUI manager with this window's id.
                Control.guiManager.CloseGUI(gdata.id);
                break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public GuiData GetGUIData() { return gdata; }

    public void SetGUIResourceList()
    {
        Control.guiManager.guiResources.Add(guiRes);
    }
}
