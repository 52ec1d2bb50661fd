using System.Collections.Generic;
using System.Linq;
using ComponentEngine;
using UnityEngine;

public abstract partial class Frames
{
    /// <summary>Taps the middle of the last thing drawn with this kind and text (image buttons, HUD pictures).</summary>
    protected static void TapDrawn(string kind, string text, int frames = 2)
    {
        Rect r = Simulation.Drawn.Last(d => d.Kind == kind && d.Text == text).Rect;
        Simulation.Tap(r.x + r.width / 2, r.y + r.height / 2);
        Simulation.Frames(frames);
    }

    /// <summary>The living monsters of the stage being fought.</summary>
    protected static List<DomeUnitCore> Monsters()
    {
        return DomeSceneCore.Instance.GetAllUnits().OfType<DomeUnitCore>()
            .Where(u => u.uType == EUnitType.EMonster && !u.IsDead).ToList();
    }

    /// <summary>Taps the attack button until the label is drawn (or the taps run out).</summary>
    protected static void AttackUntil(string kind, string text, int taps = 60)
    {
        for (int i = 0; i < taps && !Shows(kind, text); i++)
            TapDrawn("Texture", "[UI/ui_zd_gongji]", 15);
    }

    /// <summary>A new player: login, the story skipped, the guide stage (the first stage) fought to its result screen.</summary>
    protected static void ClearGuideStage()
    {
        EnterGuideStageAsNewPlayer();
        PlayGuideStageGuide();
        AttackUntil("Label", "挑战成功");
    }

    /// <summary>A new player plays the guide stage to its end (as the guide leads) and goes back to the hub.</summary>
    protected static void PlayGuideToHub()
    {
        ClearGuideStage();
        TapButton("返回主城");
        Simulation.Frames(30);
    }

    /// <summary>From the guide stage's result screen back to the hub, then 1-1 entered as a player does.</summary>
    protected static void EnterFirstStage()
    {
        PlayGuideToHub();
        EnterFirstStageFromHub();
    }

    /// <summary>From the hub, 1-1 entered through the stage list's guide.</summary>
    protected static void EnterFirstStageFromHub()
    {
        TapDrawn("Button", "[UI/ui_zjm_chuzheng_up]", 30);
        TapDrawn("Label", "选择关卡，开始你的冒险吧！", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 60);
    }

    /// <summary>From the hub, 1-1 entered through the stage list's guide and fought to its result screen.</summary>
    protected static void ClearFirstStageFromHub()
    {
        EnterFirstStageFromHub();
        AttackUntil("Label", "挑战成功");
    }

    /// <summary>The player left with 1 hp falls; frames run until a screen or a guide opens.</summary>
    protected static void DieInStage()
    {
        SceneManager.sceneCore.LocalPlayerUnit.CombatPart.SetAttribute(EnumAttrType.iCurrHp, 1);
        FramesUntil(() => Control.guiManager.IsHaveOpenGUI() || Control.myGuideManager.IsGuiding, 0);
    }

    /// <summary>1-1 cleared, back to the hub, then 1-2 (opened by that clear) entered and fought in the new player pack's free trial.</summary>
    protected static void EnterSecondStage()
    {
        EnterFirstStage();
        ClearFirstStageToSecond();
        TapDrawn("Label", "免费试用", 150);
    }

    /// <summary>1-1 (being fought) cleared, back to the hub, then 1-2 entered.</summary>
    protected static void ClearFirstStageToSecond()
    {
        AttackUntil("Label", "挑战成功");
        TapButton("返回主城");
        Simulation.Frames(90);
        TapDrawn("Button", "[UI/ui_zjm_chuzheng_up]", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 60);
    }

    /// <summary>Closes the popups a grant opens (their 确定 and close buttons), topmost first.</summary>
    protected static void CloseGrantPopups()
    {
        for (int i = 0; i < 8; i++)
        {
            GuiRecord b = Simulation.Drawn.LastOrDefault(d => d.Kind == "Button"
                && (d.Text == "确定" || d.Text == "[UI/ui_anniulv_up]" || d.Text.Contains("guanbi")));
            if (b == null) return;
            TapAt(b.Rect.x + b.Rect.width / 2, b.Rect.y + b.Rect.height / 2);
        }
    }

    /// <summary>The ids of the living pets on the field.</summary>
    protected static int[] PetsOnField()
    {
        return DomeSceneCore.Instance.GetAllUnits().OfType<DomeUnitCore>()
            .Where(u => u.uType == EUnitType.EPet && !u.IsDead).Select(u => u.iRealId).ToArray();
    }
}
