/*
 * Guide step that opens one GUI and finishes immediately. parms[0] is the GUI id, and parms[1], if
 * present, is split on commas into the arguments that OpenGUIById receives along with a fixed
 * label string.
 */
using System;
using UnityEngine;
    
public class OpenUIGuideStep:BaseGuideStep
{
    int iGUI;
    string[] uiParms;
    public OpenUIGuideStep(string parm)
        : base(parm)
    {
        type = MyGuideType.EOpenUI;
        if (parms == null || parms.Length < 1)
        {
            return;
        }
        iGUI = int.Parse(parms[0]);
        if (parms.Length > 1)
        {
            uiParms = parms[1].Split(new char[] { ',' });
        }
    }

    public override GuideEvent Start(GUIResource guiRes)
    {
        Control.guiManager.OpenGUIById(iGUI, uiParms,"引导");
        // Returning EFinish from Start is why Draw and Action do nothing.
        return GuideEvent.EFinish;
    }

    public override GuideEvent Draw(GUIResource guiRes)
    {
        return GuideEvent.ENone;
    }

    public override GuideEvent Action()
    {

        return GuideEvent.ENone;
    }

    public override bool CanTriggerUiEvent()
    {
        return true;
    }

    public override void InitRects()
    {
    }
}
