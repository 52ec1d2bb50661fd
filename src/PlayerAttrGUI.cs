/*
 * Shows the player's name, level, experience bar, combat power, pet combat power and ten
 * attributes. Values are turned into strings ahead of time: Init runs ResetAttrShow and
 * ResetExpShow, and PropModifyEvent runs ResetExpShow, which rebuilds the attribute strings as
 * well, so Window only draws cached text. Player data is read from PlayerManager.player on each
 * rebuild, not stored. Close frees the layout and nulls gdata, which stops Draw.
 */
using UnityEngine;

/// <summary>
/// 角色属性界面：名称、等级、经验条、战斗力和各项属性。
/// </summary>
public class PlayerAttrGUI : IGUI, IPropModify
{
    private const int EVENT_CLOSE = 0;
    private const int ATTR_ROWS = 5;

    /// <summary>
    /// Order matches the attrValues indices filled in ResetAttrShow; the ten names fill two columns
    /// of ATTR_ROWS rows.
    /// </summary>
    private static readonly string[] ATTR_NAMES = new string[]
    {
        "生    命:", "能    量:", "攻    击:", "防    御:", "命    中:",
        "闪    避:", "暴    击:", "韧    性:", "破    防:", "移动速度:",
    };

    private GUIResource guiRes;
    private GuiData gdata;
    /// <summary>
    /// Sized from ATTR_NAMES so the two arrays always have the same length.
    /// </summary>
    private string[] attrValues = new string[ATTR_NAMES.Length];
    private string strExp;
    private float fExpRate;
    private string strLevel;
    private string strScore;
    private string strPetScore;

    public PlayerAttrGUI()
    {
    }

    public void Init()
    {
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIType.PLAYERATTR;
        guiRes = new GUIResource("PlayerAttrGUI", true, -1, -1, false);
        gdata.x = (int)guiRes.ox;
        gdata.y = (int)guiRes.oy;
        gdata.width = guiRes.width;
        gdata.height = guiRes.height;
        gdata.isDrawEconomic = true;
        ResetAttrShow();
        ResetExpShow();
    }

    /// <summary>
    /// 按当前角色数据重建属性文字；防御、暴击以千分比显示，与宠物属性一致；移动速度以千分之一为单位
    /// </summary>
    private void ResetAttrShow()
    {
        Player player = PlayerManager.player;
        attrValues[0] = player.MaxHP.ToString();
        attrValues[1] = player.iMaxEnergy.ToString();
        attrValues[2] = player.Attack.ToString();
        // Defense is in thousandths, so 250 shows as "25%".
        attrValues[3] = string.Format("{0:f0}%", player.Defense * 0.1f);
        attrValues[4] = player.iHit.ToString();
        attrValues[5] = player.iDodge.ToString();
        // Crit uses the same scale; 124 gives 12.4, shown as "12%".
        attrValues[6] = string.Format("{0:f0}%", player.iCrit * 0.1f);
        attrValues[7] = player.iTenacity.ToString();
        attrValues[8] = player.iPoFang.ToString();
        // Speed in thousandths with one decimal, e.g. 5500 shows as "5.5".
        attrValues[9] = string.Format("{0:f1}", player.fMoveSpeed * 0.001f);
        strScore = PlayerManager.TotalScore.ToString();
        strPetScore = string.Format("宠物战力：{0}", PetManager.GetPetTotalScore());
    }

    /// <summary>
    /// 经验或等级变化后刷新经验条；满级时经验需求为 -1，显示已满级
    /// </summary>
    public void ResetExpShow()
    {
        Player player = PlayerManager.player;
        strLevel = string.Format("Lv.{0}", player.Level);
        // A zero or negative requirement (max level stores -1) shows the bar full.
        if (player.UpdateExperience <= 0)
        {
            strExp = "已满级";
            fExpRate = 1f;
        }
        else
        {
            strExp = string.Format("{0}/{1}", player.CurExperience, player.UpdateExperience);
            // Clamped so surplus experience never overfills the bar; e.g. 300/1200 gives 0.25.
            fExpRate = Mathf.Clamp01((float)player.CurExperience / player.UpdateExperience);
        }
        // Attribute and score strings are rebuilt here too, so one call refreshes everything the
        // window shows.
        ResetAttrShow();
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

    private void Window(int windowID)
    {
        Graphics.DrawTextureWithPixBorder(guiRes.rects[1], guiRes.images[1], 60);
        GUI.Label(guiRes.rects[2], "角色属性", CommonText.str30middleStyles[0]);
        GUI.Label(guiRes.rects[3], PlayerManager.player.strName, CommonText.str24leftStyles[GameColor.GREEN]);
        GUI.Label(guiRes.rects[4], strLevel, CommonText.str24leftStyles[0]);

        // 经验条：底图全长，填充图按经验比例截短
        GUI.DrawTexture(guiRes.rects[5], guiRes.images[5]);
        Rect fill = guiRes.rects[6];
        // The fill width scales by fExpRate; at 0.25 a 200-pixel bar fills 50 pixels.
        fill.width *= fExpRate;
        GUI.DrawTexture(fill, guiRes.images[6]);
        GUI.Label(guiRes.rects[7], strExp, CommonText.str18middleStyles[0]);

        GUI.Label(guiRes.rects[8], "战斗力：", CommonText.str24rightStyles[16]);
        GUI.Label(guiRes.rects[9], strScore, CommonText.str24leftStyles[5]);
        GUI.Label(guiRes.rects[14], strPetScore, CommonText.str18leftStyles[16]);

        // 属性分两列，每列 ATTR_ROWS 行：行距取 10 与 12 的纵向距离，列距取 10 与 13 的横向距离
        float rowStride = guiRes.rects[12].y - guiRes.rects[10].y;
        float colStride = guiRes.rects[13].x - guiRes.rects[10].x;
        for (int i = 0; i < ATTR_NAMES.Length; i++)
        {
            // Column is i / ATTR_ROWS and row is i % ATTR_ROWS, so i = 6 (crit) lands in column 1,
            // row 1.
            Vector2 offset = new Vector2(colStride * (i / ATTR_ROWS), rowStride * (i % ATTR_ROWS));
            GUI.Label(Slide.OffsetRect(guiRes.rects[10], offset), ATTR_NAMES[i], CommonText.str20rightStyles[16]);
            GUI.Label(Slide.OffsetRect(guiRes.rects[11], offset), attrValues[i], CommonText.str20leftStyles[0]);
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
                Control.guiManager.CloseGUI(gdata.id);
                break;
        }
    }

    public void SetFoucs(bool ok) { gdata.isFocus = ok; }
    public GuiData GetGUIData() { return gdata; }

    public void SetGUIResourceList()
    {
        // Registers the layout resource in the GUI manager's list.
        Control.guiManager.guiResources.Add(guiRes);
    }

    /// <summary>
    /// 经验也是道具（id 3），获得后刷新经验与属性
    /// </summary>
    public void PropModifyEvent()
    {
        // Does not touch gdata, so it also works after Close has nulled it.
        ResetExpShow();
    }
}
