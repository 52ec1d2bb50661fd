using System.Linq;
using UnityEngine;

public abstract partial class Frames
{
    /// <summary>A new player taps start and skips the story: the guide stage loads and its guide begins.</summary>
    protected static void EnterGuideStageAsNewPlayer()
    {
        StartBehindCheck();
        Simulation.Frames(30);
        Simulation.Tap(640, 550);
        Simulation.Frames(3);
        TapButton("跳过");
        Simulation.Frames(30);
    }

    /// <summary>Plays the guide stage's guide: talk, attack, talk, skill.</summary>
    protected static void PlayGuideStageGuide()
    {
        Simulation.Frames(60);
        TapDrawn("Label", "欢迎来到江湖！少侠，先来熟悉一下战斗吧。", 30);
        TapDrawn("Texture", "[UI/ui_zd_gongji]", 30);
        TapDrawn("Label", "你领悟了新技能，点击技能按钮就能施放！", 30);
        TapDrawn("Texture", "[icon_jn_chongfengzhan]", 90);
    }

    /// <summary>Taps attack until a guide begins (or the tries run out).</summary>
    protected static void AttackUntilGuide(int tries = 300)
    {
        for (int i = 0; i < tries && !Control.myGuideManager.IsGuiding; i++)
        {
            Simulation.Tap(1185, 615);
            Simulation.Frames(10);
        }
    }
}
