/*
 * Reads a text layout from Resources, scales each element rectangle from the 1280x720 design size
 * to the screen, and can load each element's texture. The results are the parallel rects and
 * images arrays, indexed by element number. Panel size and position are scaled separately into
 * width, height, ox and oy, using either the normal UI scale from GUIManager or the fight scale.
 * Free later unloads the textures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 界面资源：一个界面的面板大小，以及按下标排列的区域（rects）和图片（images），同一下标是同一元素。
///
/// 布局文件：Resources/GUI/&lt;界面名&gt;.txt，UTF-8 文本，以 1280x720 的设计尺寸书写。
///   空行和 # 开头的行忽略；字段以空格或制表符分隔。
///   第一条有效行：面板宽 面板高
///   其后每行：  下标 x y 宽 高 [图片路径]
///   x、y 相对面板左上角；图片路径是 Resources 下的 Texture2D 路径（不带扩展名），可省略。
///   文件中没有的下标为空区域、无图片。例：
///       400 300
///       2 0 0 400 300 UI/ui_tishikuang
///       3 140 220 120 50
///
/// 缩放同 BaseGuideStep.GetRect：普通界面乘 GUIManager.scaleUIX/scaleUIY；
/// 战斗界面（fightScale）乘 Utils.fightGUIScale，超过屏幕中线（x&gt;640、y&gt;360）的坐标改为靠右、靠下对齐。
/// ox、oy 为面板在屏幕上的位置：传入 -1 时面板在屏幕居中，否则为设计单位的偏移（4:3 屏再加居中留边）。
/// </summary>
public class GUIResource
{
    public const string GUI_DIR = "GUI/";

    public Rect[] rects;
    public Texture2D[] images;
    public float ox;
    public float oy;
    public float width;
    public float height;

    /// <param name="name">界面名，即布局文件名</param>
    /// <param name="load">是否载入图片</param>
    /// <param name="ox">面板 x，-1 为水平居中</param>
    /// <param name="oy">面板 y，-1 为垂直居中</param>
    /// <param name="fightScale">按战斗界面缩放</param>
    public GUIResource(string name, bool load = true, int ox = 0, int oy = 0, bool fightScale = false)
    {
        // Empty arrays mean a missing layout leaves lengths of 0 instead of null; width, height,
        // ox and oy then stay 0.
        rects = new Rect[0];
        images = new Texture2D[0];

        TextAsset asset = (TextAsset)Resources.Load(GUI_DIR + name, typeof(TextAsset));
        if (asset == null)
        {
            Debuger.LogError("界面布局不存在：" + GUI_DIR + name);
            return;
        }

        // A first pass finds the largest index to size the arrays; a file with only the size line
        // gives arrays of length 0.
        bool hadSize = false;
        List<string[]> lines = new List<string[]>();
        int iMaxIndex = -1;
        foreach (string raw in asset.text.Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;

            // A non-numeric field makes int.Parse or float.Parse throw, and a line with too few
            // fields raises an index error, so the constructor does not finish.
            string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (!hadSize)
            {
                width = ParseFloat(fields[0]);
                height = ParseFloat(fields[1]);
                hadSize = true;
                continue;
            }
            lines.Add(fields);
            iMaxIndex = Mathf.Max(iMaxIndex, int.Parse(fields[0]));
        }

        // With the sample in the summary the indices are 2 and 3, so both arrays have length 4 and
        // slots 0 and 1 stay empty. A repeated index is overwritten by its later line.
        rects = new Rect[iMaxIndex + 1];
        images = new Texture2D[iMaxIndex + 1];
        foreach (string[] fields in lines)
        {
            int index = int.Parse(fields[0]);
            Rect rect = new Rect(ParseFloat(fields[1]), ParseFloat(fields[2]), ParseFloat(fields[3]), ParseFloat(fields[4]));
            // Rects are scaled but not shifted by ox and oy.
            rects[index] = fightScale ? ScaleFightRect(rect) : ScaleRect(rect);
            if (load && fields.Length > 5)
            {
                images[index] = (Texture2D)Resources.Load(fields[5], typeof(Texture2D));
            }
        }

        if (fightScale)
        {
            width *= Utils.fightGUIScale;
            height *= Utils.fightGUIScale;
            this.ox = ox == -1 ? (Screen.width - width) * 0.5f : ox * Utils.fightGUIScale;
            this.oy = oy == -1 ? (Screen.height - height) * 0.5f : oy * Utils.fightGUIScale;
        }
        else
        {
            width *= GUIManager.scaleUIX;
            height *= GUIManager.scaleUIY;
            // Example on 1920x1080: a 400-wide panel becomes 600, and ox -1 centres it at (1920 -
            // 600) / 2 = 660. On 1024x768 both scales are 0.8 and MarginY is 96, so oy 50 becomes
            // 40 + 96 = 136.
            this.ox = ox == -1 ? (Screen.width - width) * 0.5f : ox * GUIManager.scaleUIX + MarginX();
            this.oy = oy == -1 ? (Screen.height - height) * 0.5f : oy * GUIManager.scaleUIY + MarginY();
        }
    }

    /// <summary>
    /// 释放图片
    /// </summary>
    public void Free()
    {
        // Rects stay usable after freeing; textures are unloaded and nulled, so a second call does
        // nothing more.
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i] != null)
            {
                Resources.UnloadAsset(images[i]);
                images[i] = null;
            }
        }
    }

    private static Rect ScaleRect(Rect rect)
    {
        return new Rect(rect.x * GUIManager.scaleUIX, rect.y * GUIManager.scaleUIY,
            rect.width * GUIManager.scaleUIX, rect.height * GUIManager.scaleUIY);
    }

    /// <summary>
    /// 战斗界面：超过中线的坐标按到右、下边缘的距离缩放
    /// </summary>
    private static Rect ScaleFightRect(Rect rect)
    {
        float scale = Utils.fightGUIScale;
        // Example with scale 1.5 on a 2340-wide screen: x 1180 is 100 from the design right edge
        // and maps to 2340 - 150 = 2190. An x of exactly 640 still counts as left.
        float x = rect.x > 640f ? Screen.width - scale * (1280f - rect.x) : rect.x * scale;
        float y = rect.y > 360f ? Screen.height - scale * (720f - rect.y) : rect.y * scale;
        return new Rect(x, y, rect.width * scale, rect.height * scale);
    }

    /// <summary>
    /// 4:3 屏上 1280x720 区域居中后左右的留边
    /// </summary>
    private static float MarginX()
    {
        // When is43Screen holds, scaleUIX equals Screen.width / 1280, so this is 0 and only
        // MarginY adds a gap.
        return GUIManager.is43Screen ? (Screen.width - 1280f * GUIManager.scaleUIX) * 0.5f : 0f;
    }

    private static float MarginY()
    {
        return GUIManager.is43Screen ? (Screen.height - 720f * GUIManager.scaleUIY) * 0.5f : 0f;
    }

    private static float ParseFloat(string text)
    {
        // Invariant culture, so decimals written with a dot parse the same under any locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
