using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuideTests : Frames
{
    private const string Welcome = "欢迎来到江湖！少侠，先来熟悉一下战斗吧。";

    [Fact]
    public void New_player_is_walked_through_the_guide_stage_by_tapping_where_it_points()
    {
        if (Fresh()) return;
        EnterGuideStageAsNewPlayer();
        Assert.True(Control.myGuideManager.IsGuiding);
        Assert.True(Control.IsPause);
        Assert.Equal(new Rect(290, 580, 900, 120), Drawn("Label", Welcome).Rect);
        Assert.Contains(Simulation.Drawn, r => r.Text == "[UI/ui_yindao_renwu]");

        TapAt(1040, 530);                       // a talk blocks the skill button
        Assert.True(Shows(Welcome));
        TapAt(640, 640);
        Assert.True(Shows("点击攻击"));
        TapAt(1040, 530);                       // outside the pointed button: still waiting
        Assert.True(Shows("点击攻击"));
        TapAt(1185, 615);
        Assert.True(Shows("你领悟了新技能，点击技能按钮就能施放！"));
        Assert.Equal(1, PlayerManager.CurrQuickSkillItems.Single(s => s.iBaseSkillID == 103).iState);
        TapAt(640, 640);
        Assert.True(Shows("点击技能"));
        TapAt(1040, 530);

        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.False(Control.IsPause);
        Assert.False(Shows("点击技能"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_TipsInfoGUI));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Clearing_the_guide_stage_levels_up_into_its_guide_and_used_guides_stay_used_after_a_restart()
    {
        if (Fresh()) return;
        EnterGuideStageAsNewPlayer();
        PlayGuideStageGuide();
        AttackUntilGuide();
        Assert.Equal(2, PlayerManager.player.Level);
        Assert.True(Shows("恭喜升级！角色等级越高，时装能强化到的等级也越高。"));
        TapAt(640, 640);
        Assert.False(Control.myGuideManager.IsGuiding);
        Simulation.Pause(true);
        Assert.Equal("1,1|2,0|3,1|4,0|5,0", PlayerPrefs.GetString(RecordId.GUIDE_STATE));

        RunFresh(nameof(Restarted));
    }

    public void Restarted()
    {
        StartBehindCheck();
        Simulation.Frames(30);
        Simulation.Tap(640, 550);
        Simulation.Frames(5);
        Assert.False(Control.myGuideManager.DoGuide(1));
        Assert.False(Control.myGuideManager.DoGuide(3));

        TapAt(1170, 610);                       // 出征: the stage list opens on its guide
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_ChooseFubenGUI));
        Assert.True(Shows("选择关卡，开始你的冒险吧！"));
        TapAt(640, 640);
        Assert.True(Shows("点击进入关卡"));
        TapAt(910, 235);
        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_FubenInfoGUI));
        Assert.Empty(Simulation.Exceptions);
    }
}
