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
        TapAt(640, 640);
        TapAt(1185, 615);
        TapAt(640, 640);
        TapAt(1040, 530);
    }

    /// <summary>Clears the guide stage, returns to the main screen and enters stage 101 from the stage list's guide.</summary>
    protected static void ClearGuideStageAndEnter101()
    {
        EnterGuideStageAsNewPlayer();
        PlayGuideStageGuide();
        AttackUntilGuide();
        TapAt(640, 640);
        Simulation.Frames(30);
        TapButton("返回主城");
        Simulation.Frames(60);
        TapAt(1170, 610);
        TapAt(640, 640);
        TapAt(910, 235);
        TapAt(640, 598);
        Simulation.Frames(60);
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
