/*
 * Guide step that grants skills when it starts and then finishes at once. Each parameter is "skill
 * id,level", with level 1 when omitted; for example, "1203,2" grants skill 1203 at level 2.
 */
using System;
using UnityEngine;
    
public class GetSkillGuideStep:BaseGuideStep
{
    public GetSkillGuideStep(string parm)
        :base(parm)
    {
        type = MyGuideType.EGetSkill;
    }

    public override GuideEvent Start(GUIResource guiRes)
    {
        if (parms != null)
        {
            for (int i = 0; i < parms.Length; i++)
            {
                // An entry that fails to parse, or whose grant throws, is skipped silently, and
                // later entries are still processed.
                try
                {
                    string[] skills = parms[i].Split(new char[] { ',' });
                    if (skills == null || skills.Length<1)
                    {
                        continue;
                    }
                    int skillID = int.Parse(skills[0]);
                    int skillLVL = 1;
                    if (skills.Length>1)
                    {
                        skillLVL = int.Parse(skills[1]);
                    }
                    Control.playerManager.HandleGetSkill(skillID, skillLVL);
                }
                catch (System.Exception)
                {
                }
            }
        }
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
