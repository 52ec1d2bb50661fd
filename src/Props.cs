/*
 * Describes an item template or an owned stack, and turns its acquisition string into Origion
 * entries. InitOrigon parses the string once, resolving each entry's button name and base info and
 * recording whether any source system is open. HandleToGetProps later filters those entries again
 * at click time and opens either the source list or a short tip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品（ti_wupin.dat 的一行，或玩家拥有的一叠物品）。
/// 模板 id 1..5 为货币，6..999 为即时生效的效果物品，1000 以上为可堆叠的道具。
/// </summary>
public class Props
{
    public int iTempleteId;
    public string strName;
    public string strIcon;
    public Texture2D icon;
    public string strModel;
    public byte iBigType;
    public byte iQuality;
    public short iLevel;
    public int iMaxStack;
    public int iCurrStack;
    /// <summary> 效果串 "type,arg[,arg..]|..."（见 PropsManager.HandleGetProps） </summary>
    public string strEvent;
    public string strDes;
    /// <summary> 获取途径 </summary>
    public Origion[] origions;
    /// <summary> 是否至少有一个获取途径的系统已开放 </summary>
    public bool isOrigionSystemOpen;

    /// <summary>
    /// 复制一份物品（模板生成实例时用），null 得 null
    /// </summary>
    public static Props Clone(Props props)
    {
        if (props == null)
            return null;
        // MemberwiseClone is a shallow copy. The clone shares the template's origions array, icon
        // texture and other references, while value fields such as iCurrStack become independent.
        return (Props)props.MemberwiseClone();
    }

    /// <summary>
    /// 解析获取途径："guiId,说明[,参数..]|..."，例如 "57,商城购买,1001|51,副本掉落"。
    /// 按钮文字取界面名称（CommonTexture2.GetGUIBaseInfo）。
    /// </summary>
    public void InitOrigon(string str_origion)
    {
        // The flag is reset first, so a second call recomputes it from the new string only.
        isOrigionSystemOpen = false;
        if (string.IsNullOrEmpty(str_origion) || str_origion == "-1")
        {
            origions = new Origion[0];
            return;
        }

        List<Origion> list = new List<Origion>();
        // Example: "57,x,1001" yields iGUI 57, description "x" and one parameter, while "51" alone
        // yields an empty description and no parameters.
        foreach (string item in str_origion.Split('|'))
        {
            string[] parts = item.Split(',');
            // An entry whose first field is not an integer throws in int.Parse and is dropped by
            // the catch; the remaining entries are still parsed.
            try
            {
                Origion origion = new Origion();
                origion.iGUI = int.Parse(parts[0]);
                origion.strDes = parts.Length > 1 ? parts[1] : string.Empty;
                // Math.Max keeps the length at zero when the entry has fewer than three fields.
                origion.parms = new string[Math.Max(0, parts.Length - 2)];
                if (origion.parms.Length > 0)
                    Array.Copy(parts, 2, origion.parms, 0, origion.parms.Length);
                origion.strName = GUIDef.GetGuiNameById(origion.iGUI);
                CommonTexture2.GetGUIBaseInfo(ref origion);
                if (GUIDef.IsSystemOpen(origion.iGUI))
                    isOrigionSystemOpen = true;
                list.Add(origion);
            }
            catch (Exception)
            {
            }
        }
        origions = list.ToArray();
    }

    /// <summary>
    /// 打开获取途径界面；来源界面本身和未开放系统的途径不列出，没有可用途径时给出提示
    /// </summary>
    public void HandleToGetProps(int gui_id)
    {
        List<Origion> list = new List<Origion>();
        if (origions != null)
        {
            foreach (Origion origion in origions)
            {
                // The source window itself is excluded. Openness is checked again now rather than
                // read from isOrigionSystemOpen, which was computed at parse time.
                if (origion.iGUI != gui_id && GUIDef.IsSystemOpen(origion.iGUI))
                    list.Add(origion);
            }
        }

        if (list.Count > 0)
        {
            Control.guiManager.OpenGUI(new OrigionGUI(list.ToArray()));
        }
        else
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, string.Format("{0}暂无其他获取途径!", strName)));
        }
    }
}
