/*
 * Base for one newbie-guide step. The constructor splits a '#'-separated string into parms, and
 * subclasses turn those parts into screen rects with GetRect. InitMarskWindow then surrounds
 * canReciveInputRect with four mask rects, which DrawMarskWindow paints and sets up to catch
 * clicks. Start, Draw, Action and CanTriggerUiEvent come from each step type.
 */
using System;
using UnityEngine;

/// <summary>
/// 新手引导的步骤；
/// </summary>
[Serializable]
public abstract class BaseGuideStep
{
    public string strSoundAsset;

    public float fStartDelay;
    public float fEndDelay;
    public bool isStart;
    public bool isStartDelay;
    public bool isEndDelay;
    public float fDelay;//用于记录startdelay或end delay的累加时间；
    public bool isFinish;

    public MyGuideType type = MyGuideType.EClickUIArea;

    /// <summary>
    /// Stays null when the constructor string is null or empty; "Hi#10,20,30,40" gives ["Hi",
    /// "10,20,30,40"].
    /// </summary>
    public string[] parms;
    public float fCurStepDuration;
    public bool isNormalScale = true;
    public bool trigerUIEvent = true;

    protected Rect windowLeft;
    protected Rect windowRight;
    protected Rect windowTop;
    protected Rect windowButtom;
    public Rect canReciveInputRect;
    protected Rect exitRect;

    public BaseGuideStep(string parm)
    {
        if (parm == null || parm == string.Empty)
            return;
        parms = parm.Split('#');
    }

    public abstract void InitRects();
    /// <summary>
    /// 初始化蒙版；
    /// </summary>
    public void DrawMarskWindow()
    {
        // Invisible buttons over the four mask rects take the clicks that land on them.
        GUI.Button(windowLeft, string.Empty, GUIStyle.none);
        GUI.Button(windowRight, string.Empty, GUIStyle.none);
        GUI.Button(windowTop, string.Empty, GUIStyle.none);
        GUI.Button(windowButtom, string.Empty, GUIStyle.none);
        FadeInOut.DrawAlpha(windowLeft);
        FadeInOut.DrawAlpha(windowRight);
        FadeInOut.DrawAlpha(windowTop);
        FadeInOut.DrawAlpha(windowButtom);
    }

    /// <summary>
    /// 获取界面的绝对坐标；
    /// 从字符串中解析；固定四个参数；
    /// </summary>
    /// <param name="parm"></param>
    /// <returns></returns>
    protected Rect GetRect(string parm)
    {
        // A null string, or fewer than four comma parts, gives a zero rect; non-numeric parts make
        // float.Parse throw.
        if (parm == null)
        {
            return new Rect(0, 0, 0, 0);
        }
        string[] strArray = parm.Split(',');
        if (strArray == null || strArray.Length < 4)
        {
            return new Rect(0, 0, 0, 0);
        }
        Rect rect = new Rect(float.Parse(strArray[0]), float.Parse(strArray[1]), float.Parse(strArray[2]), float.Parse(strArray[3]));
        float scaleUIX, scaleUIY;
        scaleUIX = GUIManager.scaleUIX;
        scaleUIY = GUIManager.scaleUIY;

        // Fight scaling anchors points past the centre of the 1280 by 720 layout to the right or
        // bottom edge: with scale 1.5 on a screen 1920 wide, x 1000 gives 1920 - 1.5 * 280 = 1500.
        if (!isNormalScale)
        {
            scaleUIX = Utils.fightGUIScale;
            scaleUIY = Utils.fightGUIScale;

            if (rect.x > 640f)
                rect.x = Screen.width - Utils.fightGUIScale * (1280f - rect.x);
            else
                rect.x = rect.x * scaleUIX;

            if (rect.y > 360f)
                rect.y = Screen.height - Utils.fightGUIScale * (720f - rect.y);
            else
                rect.y = rect.y * scaleUIY;

            rect.width = rect.width * scaleUIX;
            rect.height = rect.height * scaleUIY;
        }
        else
        {
            rect.x = rect.x * scaleUIX;
            rect.y = rect.y * scaleUIY;
            rect.width = rect.width * scaleUIX;
            rect.height = rect.height * scaleUIY;

            // Adds half the unused screen space to centre the scaled layout: width 1200 with
            // scaleUIX 0.8 adds (1200 - 1024) / 2 = 88.
            if (GUIManager.is43Screen)
            {
                rect.x += (Screen.width - 1280f * scaleUIX) * 0.5f;
                rect.y += (Screen.height - 720f * scaleUIY) * 0.5f;
            }
        }


        return rect;
    }
    /// <summary>
    /// 初始化矩形框；
    /// </summary>
    protected void InitMarskWindow()
    {
        // Left and right strips take the full height, while top and bottom span only the hole's
        // width: hole (100,50,200,100) on 1280x720 gives right x 300 width 980 and bottom y 150
        // height 570.
        windowLeft = new Rect(0f, 0f, canReciveInputRect.x, Screen.height);
        windowRight = new Rect(canReciveInputRect.x + canReciveInputRect.width, 0f, Screen.width - canReciveInputRect.width - canReciveInputRect.x, Screen.height);
        windowTop = new Rect(canReciveInputRect.x, 0f, canReciveInputRect.width, canReciveInputRect.y);
        windowButtom = new Rect(canReciveInputRect.x, canReciveInputRect.y + canReciveInputRect.height, canReciveInputRect.width, Screen.height - canReciveInputRect.y - canReciveInputRect.height);
    }


    public abstract GuideEvent Start(GUIResource guiRes);
    public abstract GuideEvent Draw(GUIResource guiRes);
    public abstract GuideEvent Action();
    public abstract bool CanTriggerUiEvent();
}
