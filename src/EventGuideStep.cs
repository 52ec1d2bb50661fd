/*
 * Guide step that only records an event id from parms[0]. It draws nothing, and its Start and
 * Action always return ENone, so it never finishes by itself. It always lets UI events through.
 */
using System;
using UnityEngine;
    
public class EventGuideStep:BaseGuideStep
{
    int iEventId;
    public EventGuideStep(string parm)
        : base(parm)
    {
        type = MyGuideType.EEvent;
        if (parms == null || parms.Length < 1)
        {
            return;
        }
        iEventId = int.Parse(parms[0]);
    }

    public override GuideEvent Start(GUIResource guiRes)
    {

        return GuideEvent.ENone;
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
