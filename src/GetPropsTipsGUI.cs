/*
 * Shows obtained items one at a time as a banner that slides in from the right edge, pauses near
 * the center and slides out to the left. SetShowProps hands over one item or a list. CheckTheNext
 * then walks that list, loading each item's icon and freeing the previous one, and Close ends the
 * run and clears the queue. Action must run every frame to move the banner's x offset through its
 * phases, and Draw paints the current item at that offset. One shared instance is reached through
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetPropsTipsGUI
{
    private const int EVENT_CLOSE = 0;

    private GUIResource guiRes;
    private GuiData gdata;
    private List<Props> listShowProps;
    private int iCurShowIndex;
    private Props curShowProps;
    private float fCurShowX = 0;
    private float fCenterX = 0;
    /// <summary>
    /// Time.time when the current item began. The exit waits until fEnterTime + fStopTime (1.4 s)
    /// have passed since then, so the pause is what remains after the entry.
    /// </summary>
    private float fShowStartTime = 0;
    /// <summary>
    /// 进场、离场速度, 
    /// </summary>
    private float fEnterSpeed = 0;
    private float fLeaveSpeed = 0;
    private float fEnterTime = 0.4f;//进场时间
    private float fStopTime = 1f;//停留时间
    private float fLeaveTime = 0.2f;//离场时间

    public GetPropsTipsGUI()
    {
        Init();
    }
    #region 单件模式
    private static GetPropsTipsGUI instance = null;

    public static GetPropsTipsGUI Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GetPropsTipsGUI();
            }
            return instance;
        }
    }
    #endregion
    /// <summary>
    /// 初始化配置。
    /// </summary>
    public void Init()
    {
        //读取配置文件				
        gdata = new GuiData();
        gdata.isShow = false;
        gdata.id = GUIDef.GUI_GetPropsTipsGUI;
        guiRes = new GUIResource("GetPropsTipsGUI", true, 0, 0);
        gdata.x = 0;
        gdata.width = Screen.width;
        gdata.height = guiRes.height;
        // The band sits three of its own heights above the screen center: with height 720 and band
        // height 60, y = (720 - 60) / 2 - 180 = 150.
        gdata.y = (Screen.height - gdata.height) / 2 - 3 * gdata.height;//公告板y坐标
        fCenterX = (gdata.width - guiRes.rects[3].width)/2;
        // Each slide lasts its set time. With Screen.width 1000 and a background width of 400,
        // fCenterX is 300. The entry covers 700 px at 1750 px/s in 0.4 s, and the exit covers 300
        // px at 1500 px/s in 0.2 s.
        fEnterSpeed = (gdata.width - fCenterX) / fEnterTime;
        fLeaveSpeed = fCenterX / fLeaveTime;
    }
    /*
     * 设置要显示的物品来，弹出提示物品框，会自动正常的显示物品
     */
    public void SetShowProps(Props p)
    {
        if (p == null)
        {
            Close();
            return;
        }
        listShowProps = new List<Props>();
        listShowProps.Add(p);
        // Index -1 makes the next CheckTheNext start at element 0. An item already on screen
        // finishes its animation first, then the new list plays from its start.
        iCurShowIndex = -1;
        if (curShowProps == null)
        {
            CheckTheNext();
        }
    }
    public void SetShowProps(List<Props> listProps)
    {
        Debuger.LogError("______展示物品列表长度：" + (listProps != null ? listProps.Count : 0));
        if (listProps == null || listProps.Count <= 0)
        {
            Close();
            return;
        }
        // The caller's list is kept by reference, so later changes to it affect what is still to
        // be shown.
        listShowProps = listProps;
        iCurShowIndex = -1;
        if (curShowProps == null)
        {
            CheckTheNext();
        }
    }
    /// <summary>
    /// 打开
    /// </summary>
    public void Open()
    {
        gdata.isShow = true;
    }
    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        gdata.isShow = false;
        iCurShowIndex = -1;
        listShowProps = null;
        if (curShowProps != null)
        {
            Resource.FreeIcon(curShowProps.strIcon);
        }
        curShowProps = null;
    }
    /// <summary>
    /// 检查进入下一条提示 
    /// </summary>
    private void CheckTheNext()
    {
        if (curShowProps != null)
        {
            Resource.FreeIcon(curShowProps.strIcon);
            curShowProps = null;
        }
        fCurShowX = gdata.width;
        if (iCurShowIndex == -1)
        {
            iCurShowIndex = 0;
            Open();
        }
        else
        {
            iCurShowIndex++;
        }
        // Running past the last item closes the banner. curShowProps then stays null, so Action
        // moves nothing until a new list arrives.
        if (iCurShowIndex >= 0 && iCurShowIndex < listShowProps.Count)
        {
            curShowProps = listShowProps[iCurShowIndex];
            curShowProps.icon = Resource.GetIcon(curShowProps.strIcon, 1, 1);
        }
        else
        {
            Close();
        }
        fShowStartTime = Time.time;
    }
    /// <summary>
    /// 在游戏循环中执行
    /// </summary>
    public void Action()
    {
        if (gdata != null && gdata.isShow && curShowProps != null && fCurShowX > 0)
        {
            // The last entry step can carry the offset slightly past fCenterX, and that position
            // is held for the pause.
            if (fCurShowX > fCenterX)//如果还没到中心位置
            {
                fCurShowX -= Time.deltaTime * fEnterSpeed;
            }
            else if (Time.time - fShowStartTime > fEnterTime + fStopTime)//进入 停留
            {
                fCurShowX -= Time.deltaTime * fLeaveSpeed;
                if (fCurShowX <= 0)//离场结束
                {
                    fCurShowX = -1;
                    CheckTheNext();
                }
            }
        }
    }
    /// <summary>
    /// 显示获得物品框。
    /// </summary>
    public void Draw()
    {
        if (gdata != null && gdata.isShow)
        {
            GUI.BeginGroup(new Rect(gdata.x, gdata.y, gdata.width, gdata.height));
            // The inner group is shifted by fCurShowX inside the outer band, so the banner slides
            // and is clipped at the band's edges.
            GUI.BeginGroup(new Rect(fCurShowX, 0, gdata.width, gdata.height));
            DrawTips();
            GUI.EndGroup();
            GUI.EndGroup();
        }
    }
    /// <summary>
    /// 绘制提示
    /// </summary>
    private void DrawTips()
    {
        if (curShowProps == null) return;

        GUI.DrawTexture(guiRes.rects[3], guiRes.images[3]);
        // iQuality picks both this square and the name's text color below.
        GUI.DrawTexture(guiRes.rects[4], CommonTexture2.PropsColorBGSquare[curShowProps.iQuality]);
        if (curShowProps.icon != null)
        {
            GUI.DrawTexture(guiRes.rects[4], curShowProps.icon);
        }
        MyGUI.Label(guiRes.rects[7], string.Format("<color={0}>获得　</color><color={1}>{2} x{3}</color>",
            CommonText.strTextColors[5], CommonText.strTextColors[curShowProps.iQuality], curShowProps.strName, curShowProps.iCurrStack),
            CommonText.str22leftStyles[0]);
    }
    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="eventType"></param>
    public void GUIEvent(int eventType)
    {
        if (eventType == EVENT_CLOSE)
        {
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
}
