/*
 * Guide step that shows a line of talk with a figure, a red arrow, and a pulsing highlight and
 * hand over a click area. It finishes when that area is clicked or the step's time runs out. The
 * '#'-separated string gives the text, click rect and arrow rect in that order. Start builds the
 * rects and timers, Draw paints with the current scales, and Action advances the pulse and checks
 * both finish conditions.
 */
using System;
using UnityEngine;
/// <summary>
/// 对话的新手引导；
/// </summary>
public class TalkGuideStep : BaseGuideStep
{
    private string strTalk;

    private Rect redQueRect;
    private Rect clickRect;
    
    private float fClickBgScale=1.0f;
    private float fClickScaleDuration = 0.25f;
    private Vector2 clickBgPivot;

    private float fFlagScale;
    private float fFlagScaleDuration = 0.5f;
    private Vector2 clickFlagPivot;
    private Rect clickFlagRect;

    /// <summary>
    /// Start times of the hand and highlight pulses; a highlight start of -1 means its pulse is
    /// idle until the hand reaches its second half.
    /// </summary>
    private float fFlagScaleStartTime;
    private float fBgScaleStartTime;

    public TalkGuideStep(string parm) : base( parm)
    {
        type = MyGuideType.ETalk;
        if (parms == null || parms.Length < 1)
        {
            return;
        }
        strTalk = parms[0];
        
    }

    public override GuideEvent Start(GUIResource guiRes)
    {
        InitRects();
        // The flag's top-left corner sits at the centre of the click area, as the click step places
        // its hand. The exit rect keeps the same offset from the flag that rects[87] has from rects[2].
        clickFlagRect = guiRes.rects[(int)ERect.rect2];
        clickFlagRect.x = clickRect.x + clickRect.width * 0.5f;
        clickFlagRect.y = clickRect.y + clickRect.height * 0.5f;
        fFlagScaleStartTime = Time.time;
        clickBgPivot = new Vector2(clickRect.x + clickRect.width * 0.5f, clickRect.y + clickRect.height * 0.5f);
        clickFlagPivot = new Vector2(clickFlagRect.x + clickFlagRect.width * 0.5f, clickFlagRect.y + clickFlagRect.height * 0.5f);
        // The hand starts at 1.5 until the first Action sets the pulse scale.
        fFlagScale = 1.5f;
        fCurStepDuration = MyGuideManager.UI_GUIDE_DURATION;
        exitRect = guiRes.rects[(int)ERect.rect87];
        exitRect.x = clickFlagRect.x + guiRes.rects[(int)ERect.rect87].x - guiRes.rects[(int)ERect.rect2].x;
        exitRect.y = clickFlagRect.y + guiRes.rects[(int)ERect.rect87].y - guiRes.rects[(int)ERect.rect2].y;
        return GuideEvent.ENone;
    }

    public override GuideEvent Draw(GUIResource guiRes)
    {
        //键盘上的那个小人；
        GUI.DrawTexture(guiRes.rects[12], guiRes.images[12]);

        GUI.Label(guiRes.rects[7], strTalk, CommonText.str24leftStyles[(int)Font24Style.ENormal]);

        //红色的箭头；
        GUI.DrawTexture(redQueRect, guiRes.images[6]);

        Matrix4x4 matrix = GUI.matrix;

        // ScaleAroundPivot multiplies into GUI.matrix, so the hand is drawn at highlight scale
        // times hand scale; the saved matrix is put back so later GUI is unaffected.
        GUIUtility.ScaleAroundPivot(new Vector2(fClickBgScale, fClickBgScale), clickBgPivot);

        GUI.DrawTexture(clickRect, guiRes.images[(int)ETempImage.common_round_hightlight]);

        GUIUtility.ScaleAroundPivot(new Vector2(fFlagScale, fFlagScale), clickFlagPivot);
        GUI.DrawTexture(clickFlagRect, guiRes.images[(int)ETempImage.guide_hand_icon]);

        GUI.matrix = matrix;

        return GuideEvent.ENone;
    }

    public override GuideEvent Action()
    {
        //如果设置行时间，那么当时间结束时，就结束此步骤；
        if (fCurStepDuration > 0)
        {
            fCurStepDuration -= Time.deltaTime;
            if (fCurStepDuration <= 0)
            {
                fCurStepDuration = 0;
                return GuideEvent.EFinish;
            }
        }

        // The hand pulses every 0.5 s, shrinking from 1.1 to 1.0 and then growing back; flagTime
        // 0.375 gives Lerp(1.0, 1.1, 0.5) = 1.05. Its second half starts one highlight pulse.
        float flagTime = Time.time - fFlagScaleStartTime;
        if (flagTime <= fFlagScaleDuration)
        {
            if (flagTime < fFlagScaleDuration * 0.5f)
                fFlagScale = Mathf.Lerp(1.1f, 1.0f, flagTime / 0.25f);
            else
            {
                if (fBgScaleStartTime == -1f)
                    fBgScaleStartTime = Time.time;
                fFlagScale = Mathf.Lerp(1.0f, 1.1f, flagTime / 0.25f - 1f);
            }
        }
        else
        {
            fFlagScale = 1.1f;
            fFlagScaleStartTime = Time.time;
        }

        if (fBgScaleStartTime != -1)
        {
            // The highlight pulse lasts 0.25 s and runs the same way (bgTime 0.0625 gives 1.05),
            // then goes idle again.
            float bgTime = Time.time - fBgScaleStartTime;
            if (bgTime <= fClickScaleDuration)
            {
                if (bgTime < fClickScaleDuration * 0.5f)
                {
                    fClickBgScale = Mathf.Lerp(1.1f, 1.0f, bgTime / 0.125f);
                }
                else
                {
                    fClickBgScale = Mathf.Lerp(1.0f, 1.1f, bgTime / 0.125f - 1f);
                }
            }
            else
            {
                fBgScaleStartTime = -1;
            }
        }



        //如果点击了这个步骤，则步骤完成；
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 v = Control.inputManager.ScaledScreenMousePosition;
            if (clickRect.Contains(v))
            {
                return GuideEvent.EFinish;
            }
        }
        return GuideEvent.ENone;
    }

    /// <summary>
    /// UI events pass only while the mouse is inside canReciveInputRect.
    /// </summary>
    public override bool CanTriggerUiEvent()
    {
        Vector3 v = Control.inputManager.ScaledScreenMousePosition;
        if (canReciveInputRect.Contains(v))
        {
            return true;
        }
        return false;
    }

    public override void InitRects()
    {
        // Missing parts leave clickRect or redQueRect unset.
        if (parms.Length > 1)
        {
            clickRect = GetRect(parms[1]);
        }
        if (parms.Length > 2)
        {
            redQueRect = GetRect(parms[2]);
        }
        //初始化蒙版，需要首先定义一个可触发的矩形框；
        InitMarskWindow();
    }
}
