/*
 * Teaches a drag gesture: a hand icon slides repeatedly from the centre of a start rectangle to
 * the centre of an end rectangle. The step finishes when the player presses in the start area and
 * drags into the end area. Start reads the parameters through InitRects and derives the path,
 * velocity and input area. Action then moves the hand and tracks press, drag and release each
 * frame. Draw renders the highlights, optional caption and hand, plus a close button once the
 * countdown ends.
 */
using System;
using UnityEngine;

public class MoveUIGuideStep : BaseGuideStep
{
    Rect startRect, startShowRect, endRect, endShowRect;
    Rect tagRect;               //对进行点击的区域说明
    Rect tagBgRect;
    string strTag;
    float fSpeed;

    bool isClickStartPos;
    bool isTouchMove;
    Rect currRect;
    Vector2 start_move;
    Vector2 end_move;
    bool autoMove;
    Vector2 uiSpeed;
    public MoveUIGuideStep(string parm)
        : base(parm)
    {
        type = MyGuideType.EMoveUIArea;
        if (parms == null || parms.Length < 1)
        {
            return;
        }
        isNormalScale = int.Parse(parms[0]) == 1;
    }

    public override GuideEvent Start(GUIResource guiRes)
    {

        InitRects();

        tagBgRect = tagRect;
        tagBgRect.x = tagBgRect.x - 5f;
        tagBgRect.y = tagBgRect.y - 2f;
        tagBgRect.width = tagBgRect.width + 10f;
        tagBgRect.height = tagBgRect.height + 4;
        // An empty or null caption collapses both caption rectangles to zero height.
        if (strTag == null || strTag == String.Empty)
        {
            tagRect.height = 0f;
            tagBgRect.height = 0f;
        }



        // The path runs between the two rectangle centres, and the hand's top-left corner starts
        // on the first one. Only the hand's size comes from rect2.
        start_move = new Vector2(startRect.x + startRect.width * 0.5f, startRect.y + startRect.height * 0.5f);
        end_move = new Vector2(endRect.x + endRect.width * 0.5f, endRect.y + endRect.height * 0.5f);
        currRect.x = start_move.x;
        currRect.y = start_move.y;
        currRect.width = guiRes.rects[(int)ERect.rect2].width;
        currRect.height = guiRes.rects[(int)ERect.rect2].height;
        autoMove = true;


        //需要点击的UI区域
        canReciveInputRect = new Rect(startRect.x, startRect.y, endRect.x + endRect.width - startRect.x, endRect.height + endRect.y - startRect.y);

        fCurStepDuration = MyGuideManager.UI_GUIDE_DURATION;
       

        // fSpeed acts as the trip time in seconds, since the velocity is the path divided by it.
        // For example, start centre (100,300), end centre (300,300) and fSpeed 2 give (100,0)
        // pixels per second, a two-second trip. A zero or negative value leaves the hand still.
        if (fSpeed > 0)
        {
            Vector2 dirVector2 = end_move - start_move;
            uiSpeed = new Vector2(dirVector2.x / fSpeed, dirVector2.y / fSpeed);
        }
        else
        {
            uiSpeed = Vector2.zero;
        }
        // Runs after canReciveInputRect is assigned above.
        InitMarskWindow();
        return GuideEvent.ENone;
    }

    public override GuideEvent Draw(GUIResource guiRes)
    {
        GUI.DrawTexture(startShowRect, guiRes.images[(int)ETempImage.common_round_hightlight]);
        GUI.DrawTexture(endShowRect, guiRes.images[(int)ETempImage.common_round_hightlight]);

        if (strTag != String.Empty)
        {
            GUI.DrawTexture(tagBgRect, guiRes.images[(int)ETempImage.common_text_bg]);
            GUI.Label(tagRect, strTag, CommonText.str26middleStyles[(int)ETempForegroundColor.yellow]);
        }

        if (fCurStepDuration <= 0)
            GUI.Button(exitRect, string.Empty, CommonStyle.closeBtnStyle);

        GUI.DrawTexture(currRect, guiRes.images[(int)ETempImage.guide_hand_icon]);

        return GuideEvent.ENone;
    }

    public override GuideEvent Action()
    {
        // current step duration
        if (fCurStepDuration > 0)
        {
            fCurStepDuration -= Time.deltaTime;
            if (fCurStepDuration <= 0)
            {
                fCurStepDuration = 0;
            }
        }

        Vector2 pos = Control.inputManager.ScaledScreenMousePosition;
        // A press inside startRect arms the drag, snaps the hand to the start and stops the
        // automatic motion. Presses elsewhere are ignored.
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            if (startRect.Contains(pos))
            {
                isClickStartPos = true;
                currRect.x = start_move.x;
                currRect.y = start_move.y;
                autoMove = false;
            }
        }
        else if (Control.inputManager.GetMouseButton(0))
        {
            // While the button is held after a valid press, the hand follows the pointer. Reaching
            // endRect finishes the step without waiting for release.
            if (isClickStartPos)
            {
                isTouchMove = true;
                currRect.x = pos.x;
                currRect.y = pos.y;
                if (endRect.Contains(pos))
                {
                    return GuideEvent.EFinish;
                }
            }
        }
        else if (Control.inputManager.GetMouseButtonUp(0))
        {
            // Releasing outside endRect after a drag sends the hand back to the start and resumes
            // the demonstration.
            if (isTouchMove)
            {
                if (endRect.Contains(pos))
                {
                    return GuideEvent.EFinish;
                }
                currRect.x = start_move.x;
                currRect.y = start_move.y;
                autoMove = true;
            }
            // The next drag must again begin with a press inside startRect.
            isClickStartPos = false;
            isTouchMove = false;
            // leave move guide
            if (fCurStepDuration <= 0.0f && exitRect.Contains(pos))
            {
                // Leaving returns EExit here, whereas the click step's close button returns
                // EFinish.
                return GuideEvent.EExit;
            }
        }

        // auto move
        if (autoMove)
        {
            // Each axis advances on its own, and an axis that has covered its full distance is
            // clamped to the end. Once both axes have covered it, the hand jumps back to the
            // start, so the demonstration loops. With the path above, after two seconds x reaches
            // 300 while the y distance is zero, so the hand resets to (100,300).
            currRect.x = currRect.x + Time.deltaTime * uiSpeed.x;
            currRect.y = currRect.y + Time.deltaTime * uiSpeed.y;

            if (Mathf.Abs(currRect.x - start_move.x) >= Mathf.Abs(end_move.x - start_move.x))
            {
                if (Mathf.Abs(currRect.y - start_move.y) >= Mathf.Abs(end_move.y - start_move.y))
                {
                    currRect.x = start_move.x;
                    currRect.y = start_move.y;
                    return GuideEvent.ENone;
                }
                currRect.x = end_move.x;
            }
            else if (Mathf.Abs(currRect.y - start_move.y) >= Mathf.Abs(end_move.y - start_move.y))
            {
                currRect.y = end_move.y;
            }
        }

        return GuideEvent.ENone;
    }

    public override bool CanTriggerUiEvent()
    {
        return true;
    }


    public override void InitRects()
    {
        // Parameter layout: [1] trip time, [2] start area, [3] end area, [4] caption rectangle,
        // [5] caption text, [6] and [7] rectangles where the start and end highlights are drawn.
        if (parms.Length > 1)
        {
            fSpeed = float.Parse(parms[1]);
        }
        if (parms.Length > 2)
        {
            startRect = GetRect(parms[2]);
        }
        if (parms.Length > 3)
        {
            endRect = GetRect(parms[3]);
        }
        if (parms.Length > 4)
        {
            tagRect = GetRect(parms[4]);
        }
        if (parms.Length > 5)
        {
            strTag = parms[5];
        }
        if (parms.Length > 6)
        {
            startShowRect = GetRect(parms[6]);
        }
        if (parms.Length > 7)
        {
            endShowRect = GetRect(parms[7]);
        }
    }
}
