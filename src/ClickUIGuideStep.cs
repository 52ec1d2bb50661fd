/*
 * Shows a tutorial prompt that highlights one screen rectangle and draws a pulsing hand icon at
 * its centre, with an optional text caption. It also decides whether a press there may reach the
 * UI underneath. Start must run first: it reads the step parameters through InitRects and lays out
 * the hand, the caption background and the close button. Draw uses scale values that Action
 * computes, so Action is expected to run each frame alongside Draw. Action also counts down
 * fCurStepDuration, and once that reaches zero a mouse release on the close button finishes the
 * step.
 */
using System;
using UnityEngine;


public class ClickUIGuideStep : BaseGuideStep
{
    Rect clickRect;             //点击的位置
    Rect tagRect;               //对进行点击的区域说明
    Rect tagBgRect;
    string strTag;
    bool isDoubleClick;         //双击提示
    float lastClickTime;        //最后一次点击时间
    
    /// <summary>
    /// Centre of clickRect, so the highlight pulses in place rather than growing from its corner.
    /// </summary>
    Vector2 clickBgPivot;       // click bg pivot
    float fClickBgScale = 1.0f;

    float fFlagScale;
    Vector2 clickFlagPivot;     //click
    Rect clickFlagRect;

    float fFlagScaleStartTime = 0;          // flag scale start time
    /// <summary>
    /// Action sets this to -1 while no background pulse is running. While Time.time exceeds
    /// fClickScaleDuration, the initial 0 makes the first Action call reset it to -1.
    /// </summary>
    float fBgScaleStartTime = 0;          // bg scale start time
    float fFlagScaleDuration = 0.5f;        // flag scale duration
    float fClickScaleDuration = 0.25f;        // bg scale duration

    public ClickUIGuideStep(string parm)
        : base(parm)
    {
        type = MyGuideType.EClickUIArea;
        if (parms == null || parms.Length < 1)
        {
            return;
        }
        // parms[0] must parse as an integer, or int.Parse throws, and "1" selects normal scale.
        // With null or empty parms the constructor returns early and isNormalScale keeps its
        // default.
        isNormalScale = int.Parse(parms[0]) == 1;
    }

    public override GuideEvent Start(GUIResource guiRes)
    {
        InitRects();

        // Only the hand's size comes from the resource rectangle. Its position is then overwritten
        // so its top-left corner sits at the centre of clickRect: clickRect (100,200,80,40) puts
        // the hand at (140,220).
        clickFlagRect = guiRes.rects[(int)ERect.rect2];

        clickFlagRect.x = clickRect.x + clickRect.width * 0.5f;
        clickFlagRect.y = clickRect.y + clickRect.height * 0.5f;
        fFlagScaleStartTime = Time.time;

        clickBgPivot = new Vector2(clickRect.x + clickRect.width / 2, clickRect.y+clickRect.height / 2);
        clickFlagPivot = new Vector2(clickFlagRect.x + clickFlagRect.width / 2, clickFlagRect.y + clickFlagRect.height / 2);

        fFlagScale = 1.5f;

        // The caption background is the caption rectangle grown by 5 pixels left and right and 2
        // pixels top and bottom.
        tagBgRect = tagRect;
        tagBgRect.x = tagBgRect.x - 5f;
        tagBgRect.y = tagBgRect.y - 2f;
        tagBgRect.width = tagBgRect.width + 10f;
        tagBgRect.height = tagBgRect.height + 4;

        fCurStepDuration = MyGuideManager.UI_GUIDE_DURATION;


        // The close button keeps the same offset from the hand that rect87 has from rect2 in the
        // resource layout. If it would cross the right screen edge, it moves so that it ends at
        // the hand's left edge. A bottom overflow pins it flush to the bottom edge.
        exitRect = guiRes.rects[(int)ERect.rect87];
        exitRect.x = clickFlagRect.x + guiRes.rects[(int)ERect.rect87].x - guiRes.rects[(int)ERect.rect2].x;
        exitRect.y = clickFlagRect.y + guiRes.rects[(int)ERect.rect87].y - guiRes.rects[(int)ERect.rect2].y;

        if (exitRect.x + exitRect.width >= Screen.width)
        {
            exitRect.x = clickFlagRect.x - exitRect.width;
        }

        if (exitRect.y + exitRect.height >= Screen.height)
        {
            exitRect.y = Screen.height - exitRect.height;
        }

        return GuideEvent.ENone;
    }

    // Draw Click GUI Guide
    public override GuideEvent Draw(GUIResource guiRes)
    {
        // The matrix is restored after each scaled draw so the two scales do not compound and the
        // caption is drawn unscaled.
        Matrix4x4 tempMatrix = GUI.matrix;

        GUIUtility.ScaleAroundPivot(new Vector2(fClickBgScale, fClickBgScale), clickBgPivot);
        GUI.DrawTexture(clickRect, guiRes.images[(int)ETempImage.common_round_hightlight]);
        GUI.matrix = tempMatrix;

        GUIUtility.ScaleAroundPivot(new Vector2(fFlagScale, fFlagScale), clickFlagPivot);
        // The close button is drawn under the hand's scale matrix, and only once the countdown has
        // reached zero.
        if (fCurStepDuration <= 0)
            GUI.Button(exitRect, string.Empty, CommonStyle.closeBtnStyle);

        GUI.DrawTexture(clickFlagRect, guiRes.images[(int)ETempImage.guide_hand_icon]);

        GUI.matrix = tempMatrix;

        if (!String.IsNullOrEmpty(strTag))
        {
            GUI.DrawTexture(tagBgRect, guiRes.images[(int)ETempImage.common_text_bg]);
            GUI.Label(tagRect, strTag, CommonText.str26middleStyles[(int)ETempForegroundColor.yellow]);
        }

        return GuideEvent.ENone;
    }

    public override GuideEvent Action()
    {
        // flag scale anim
        float deltaTime = Time.time - fFlagScaleStartTime;
        // The hand runs a 0.5-second cycle: the scale lerps from 1.1 down to 1.0 in the first half
        // and from 1.0 back up to 1.1 in the second. The 0.25 divisor is a literal, so each half
        // spans parameter 0 to 1 only while fFlagScaleDuration is 0.5. For example, deltaTime
        // 0.375 gives parameter 0.5 and scale 1.05.
        if (deltaTime <= fFlagScaleDuration)
        {
            if (deltaTime < fFlagScaleDuration * 0.5f)
            {
                // scale up
                fFlagScale = Mathf.Lerp(1.1f, 1f, deltaTime/ 0.25f);
            }
            else
            {
                // The first frame of the second half starts one background pulse, so the highlight
                // pulses once per hand cycle.
                if (fBgScaleStartTime == -1)
                {
                    fBgScaleStartTime = Time.time;
                }

                // scale down
                fFlagScale = Mathf.Lerp(1.0f, 1.1f, deltaTime / 0.25f - 1);
            }
        }
        else
        {
            fFlagScale = 1.1f;
            fFlagScaleStartTime = Time.time;
        }

        // bg scale anim
        if (fBgScaleStartTime != -1)
        {
            float bgScaleDuration = Time.time - fBgScaleStartTime;
            // The background pulse lasts 0.25 seconds, going from 1.1 to 1.0 and back to 1.1,
            // after which -1 stops it until the next trigger. For example, 0.0625 seconds in gives
            // parameter 0.5 and scale 1.05.
            if (bgScaleDuration <= fClickScaleDuration)
            {
                if (bgScaleDuration < fClickScaleDuration * 0.5f)
                {
                    // scale up
                    fClickBgScale = Mathf.Lerp(1.1f, 1f, bgScaleDuration / (fClickScaleDuration * 0.5f));
                }
                else
                {
                    // scale down
                    fClickBgScale = Mathf.Lerp(1.0f, 1.1f, bgScaleDuration / (fClickScaleDuration * 0.5f) - 1);
                }
            }
            else
            {
                fBgScaleStartTime = -1f;
            }
        }

        // current step duration
        if (fCurStepDuration > 0)
        {
            // The countdown clamps at zero. Zero is the state in which Draw shows the close button
            // and the release check below applies.
            fCurStepDuration -= Time.deltaTime;
            if (fCurStepDuration <= 0)
            {
                fCurStepDuration = 0;
            }
        }
        else
        {
            // leave click guide
            if (Control.inputManager.GetMouseButtonUp(0) && exitRect.Contains(Control.inputManager.ScaledScreenMousePosition))
            {
                return GuideEvent.EFinish;
            }
        }
        return GuideEvent.ENone;
    }

    public override bool CanTriggerUiEvent()
    {
        Vector2 pos = Control.inputManager.ScaledScreenMousePosition;
        if (canReciveInputRect.Contains(pos))
        {
            // In double-click mode, a press within 0.3 seconds of the recorded time passes.
            // Otherwise the time is recorded and the press is refused, so the first press of a
            // pair never reaches the UI. A passing press does not update the time.
            if (isDoubleClick)
            {
                if (Time.realtimeSinceStartup - lastClickTime <= 0.3)
                {
                    return true;
                }
                else
                {
                    lastClickTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    public override void InitRects()
    {
        // Parameter layout: [1] click rectangle, [2] caption rectangle, [3] caption text, [4] "1"
        // to allow UI events. Missing entries leave the fields at their previous values.
        if (parms.Length > 1)
        {
            clickRect = GetRect(parms[1]);
        }
        if (parms.Length > 2)
        {
            tagRect = GetRect(parms[2]);
        }
        if (parms.Length > 3)
        {
            strTag = parms[3];
        }
        // Double-click mode is chosen by the caption containing "双击". Nothing here switches it
        // back off.
        if (strTag != null && strTag.Contains("双击"))
        {
            isDoubleClick = true;
        }

        // can trigger ui event
        if (parms.Length > 4)
        {
            trigerUIEvent = int.Parse(parms[4]) == 1;
        }

        //需要点击的UI区域
        canReciveInputRect = clickRect;

        // Runs after canReciveInputRect is assigned, so it sees the final input area.
        InitMarskWindow();
    }
}
