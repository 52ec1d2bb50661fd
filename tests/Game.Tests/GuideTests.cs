/*
 * Drives the game frame by frame through its guides and gift offers, and checks what each frame
 * draws, whether the game is paused, and what ends up in PlayerPrefs. Each test returns early when
 * Fresh() is true. Otherwise it uses the shared Frames helpers to enter the guide stage or the
 * hub, then taps screen coordinates and reads the last frame's drawing through Shows and Drawn.
 * Where a test must see saved state after a restart, it first calls Simulation.Pause(true), which
 * RecordTests shows saves the record. RunFresh then reruns a named method of the same class
 * against that saved state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuideTests : Frames
{
    /// <summary>
    /// The guide stage's first talk. It is kept as a constant because its exact label rect and its
    /// reappearance after a restart are both checked.
    /// </summary>
    private const string Welcome = "欢迎来到江湖！少侠，先来熟悉一下战斗吧。";

    [Fact]
    public void New_player_is_walked_through_the_guide_stage_by_tapping_where_it_points()
    {
        if (Fresh()) return;
        EnterGuideStageAsNewPlayer();
        Assert.True(Control.myGuideManager.IsGuiding);
        Assert.True(Control.IsPause);
        // The talk label covers x 290 to 1190 and y 580 to 700. Every later TapAt(640, 640) lands
        // inside this rect, and that tap is how a talk step is ended.
        Assert.Equal(new Rect(290, 580, 900, 120), Drawn("Label", Welcome).Rect);
        Assert.Contains(Simulation.Drawn, r => r.Text == "[UI/ui_yindao_renwu]");

        TapAt(1040, 530);                       // a talk blocks the skill button
        Assert.True(Shows(Welcome));
        // The point 640,640 lies inside the talk rect, so this tap ends the talk and moves on to
        // the step that points at the attack button.
        TapAt(640, 640);
        Assert.True(Shows("点击攻击"));
        TapAt(1040, 530);                       // outside the pointed button: still waiting
        Assert.True(Shows("点击攻击"));
        // The point 1185,615 is the attack button, the same point AttackUntilGuide taps. A tap
        // there ends the pointed step.
        TapAt(1185, 615);
        Assert.True(Shows("你领悟了新技能，点击技能按钮就能施放！"));
        // The attack step leaves the quick-bar skill with base id 103 at state 1. Single also
        // fails if the bar holds no such skill, or more than one.
        Assert.Equal(1, PlayerManager.CurrQuickSkillItems.Single(s => s.iBaseSkillID == 103).iState);
        TapAt(640, 640);
        Assert.True(Shows("点击技能"));
        // Tapping the skill step's point ends the last step. The guide stops, the pause lifts, the
        // hint goes away and no tips screen is left open.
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
        // Attacking through the stage raises the player to level 2, and the level-up guide is what
        // stops the loop.
        AttackUntilGuide();
        Assert.Equal(2, PlayerManager.player.Level);
        Assert.True(Shows("恭喜升级！角色等级越高，时装能强化到的等级也越高。"));
        TapAt(640, 640);
        Assert.False(Control.myGuideManager.IsGuiding);
        // Pausing writes the record. The saved value is a |-separated list of id,value pairs in
        // which guides 1 and 3 carry 1; Restarted relies on exactly those two being refused.
        Simulation.Pause(true);
        Assert.Equal("1,1|2,0|3,1|4,0|5,0|6,0|7,0|8,0", PlayerPrefs.GetString(RecordId.GUIDE_STATE));

        // Restarted runs in a fresh game that reads back the GUIDE_STATE just asserted.
        RunFresh(nameof(Restarted));
    }

    /// <summary>
    /// Guides 1 and 3 were saved with value 1, so DoGuide refuses both. The stage list's guide was
    /// not in that set, so it still runs.
    /// </summary>
    public void Restarted()
    {
        EnterHub();
        Assert.False(Control.myGuideManager.DoGuide(1));
        Assert.False(Control.myGuideManager.DoGuide(3));

        TapAt(1170, 610);                       // 出征: the stage list opens on its guide
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_ChooseFubenGUI));
        Assert.True(Shows("选择关卡，开始你的冒险吧！"));
        TapAt(640, 640);
        Assert.True(Shows("点击进入关卡"));
        // The point 910,235 is the stage the list's guide points at. Tapping it ends the guide and
        // opens that stage's info screen.
        TapAt(910, 235);
        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_FubenInfoGUI));
        Assert.Empty(Simulation.Exceptions);
    }
}
/// <summary>
/// Checks gift offers tied to stage events (failing, entering, clearing), the once-a-day limit, and
/// the free revive the guide stage offers after its guide.
/// </summary>
public class GiftTipTests : Frames
{
    [Fact]
    public void Dying_in_the_guide_stage_plays_its_guide_and_then_offers_a_free_revive()
    {
        if (Fresh()) return;
        EnterGuideStageAsNewPlayer();
        PlayGuideStageGuide();
        DieInStage();
        Assert.True(Shows("胜败乃兵家常事，这次免费为你复活！"));
        // While the revive talk shows, the revive screen has not opened yet. It opens only after
        // the talk is tapped away at 123.
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ReliveGUI));
        TapAt(640, 640);
        Assert.True(Shows("本次可免费复活"));
        TapButton("复  活");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ReliveGUI));
        // After the free revive the player has more than 1 HP.
        Assert.True(SceneManager.sceneCore.LocalPlayerUnit.CombatPart.iCurrHp > 1);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Failing_stage_101_offers_its_gift_once_a_day_then_the_fail_screen()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DieInStage();
        TapButton("放  弃");
        Assert.True(Shows("[big_libao_xinshou]"));
        // After giving up, the newbie gift comes first. The fail screen stays closed until the
        // gift is closed at 140.
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_CompleteFubenGUI));
        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.True(Shows("挑战失败"));
        Simulation.Pause(true);
        Assert.Equal("1,1", PlayerPrefs.GetString(RecordId.GIFT_TIP_STATE));
        Assert.Empty(Simulation.Exceptions);

        // SameDay restarts with the saved exit time unchanged, so the stage 101 offer is refused.
        // Moving LAST_EXIT_TIME back one day and saving it makes NextDay's restart offer it again.
        RunFresh(nameof(SameDay));
        PlayerPrefs.SetString(RecordId.LAST_EXIT_TIME, System.DateTime.Now.AddDays(-1).ToString());
        PlayerPrefs.Save();
        RunFresh(nameof(NextDay));
    }

    public void SameDay()
    {
        StartBehindCheck();
        // Arguments are a screen name, the trigger kind and the stage id as text. The return value
        // tells whether an offer was opened, and 157 confirms that with the open screens.
        Assert.False(MyGiftTipManager.TriggerGift("战斗界面", GiftTip.ETrigger.EFailScene, "101"));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
    }

    public void NextDay()
    {
        StartBehindCheck();
        Assert.True(MyGiftTipManager.TriggerGift("战斗界面", GiftTip.ETrigger.EFailScene, "101"));
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
    }

    [Fact]
    public void A_raise_power_offer_the_player_has_outgrown_gives_way_to_the_next_offer_for_that_stage()
    {
        if (Fresh()) return;
        // The gift table is edited in a copied Resources folder, so the shared resources of the
        // other tests are left as they are.
        Simulation.ResourcesPath = CopyResources("client");
        string table = System.IO.Path.Combine(Simulation.ResourcesPath, "Data", "ti_libao_tankuang.dat");
        // The table's first character becomes 5, and one tab-separated row is appended for the
        // stage 201 that the trigger below names.
        System.IO.File.WriteAllText(table, "5" + System.IO.File.ReadAllText(table).Substring(1) + "5\t2,201\t\t2\t1\n");
        StartBehindCheck();
        // A score of 3000 is above the 2500 recommended for 2-1, so the raise-power offer no
        // longer applies. The trigger then opens GiftGUI instead of RaiseForceGUI.
        PlayerManager.player.EuqipTotalScore = 3000;    // 2-1 推荐战力 2500
        Assert.True(MyGiftTipManager.TriggerGift("关卡信息", GiftTip.ETrigger.EEnterScene, "201"));
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_RaiseForceGUI));
    }

    [Fact]
    public void Clearing_stage_102_offers_the_pet_gift_and_closing_it_shows_the_result_screen()
    {
        if (Fresh()) return;
        EnterSecondStage();
        Assert.Equal(102, SceneManager.sceneCore.iBaseId);

        AttackUntil("Texture", "[big_libao_chongwu]", 100);
        // The pet gift is shown with its price. The success screen waits until the gift is closed.
        Assert.True(Shows("¥12.00"));
        Assert.False(Shows("挑战成功"));
        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.True(Shows("挑战成功"));
        Simulation.Pause(true);
        Assert.Equal("2,1", PlayerPrefs.GetString(RecordId.GIFT_TIP_STATE));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Entering_a_stage_short_of_power_offers_raising_it_then_a_guide_of_any_stage_and_its_boss_starts_a_guide_and_shows_its_bar_once_near()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        // Gives stages 101 and 102 the same value 3 that StartAndClearGuideStage gives the guide
        // stage. This lets stage 201 be chosen and starts the guide for any stage after 1-2.
        ChooseFubenGUI.ModifySceneApp(101, 3);
        ChooseFubenGUI.ModifySceneApp(102, 3);
        TapAt(1170, 610);
        TapAt(910, 235);                        // 2-1 狼谷
        TapButton("[UI/ui_fbjm_go]");
        // With power below 2500 the go button shows the raise-power screen with the recommended
        // power and fashion. 继续挑战 enters the stage anyway.
        Assert.True(Shows("推荐战力:2500"));
        Assert.True(Shows("时装"));
        TapButton("继续挑战");
        Simulation.Frames(60);
        Assert.Equal(201, SceneManager.sceneCore.iBaseId);
        Assert.True(Shows("后面的关卡越来越难，战力不足时先去提升战力吧！"));     // 通关1-2后进入任一关卡
        TapAt(640, 640);

        // The boss comes later in the stage than the guide stage's level-up, hence 600 tries.
        AttackUntilGuide(600);
        Assert.True(Shows("狼王来了！它的扑咬威力很大，记得用技能拉开距离。"));
        Assert.True(Control.IsPause);
        TapAt(640, 640);
        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.False(Control.myGuideManager.DoGuide(5));

        AttackUntil("Texture", "[UI/ui_zd_bossxuetiaodi]");
        Simulation.Frames(60);
        // Drawing the bar again 60 frames after it first appears checks that it stays up. The
        // camera height is compared at precision 1, that is, rounded to one decimal place.
        Drawn("Texture", "[UI/ui_zd_bossxuetiaodi]");
        // 镜头换成关卡的BOSS镜头：高 11（平时 9）
        Assert.Equal(11f, Control.sceneManager.mainCamera.transform.position.y - SceneManager.sceneCore.LocalPlayerUnit.Position.CurrPosition.y, 1);
        Assert.Empty(Simulation.Exceptions);
    }
}

public class GuideRuleTests : Frames
{
    [Fact]
    public void A_login_award_condition_holds_only_for_the_award_state_it_names()
    {
        if (Fresh()) return;
        StartBehindCheck();
        MyGuide taken = new MyGuide();
        // The two conditions differ only in their last value, the award state they name. Day 1's
        // award is not taken at start (244), so only the one naming 0 holds.
        taken.ComputeConditions("11#1,1");
        MyGuide notTaken = new MyGuide();
        notTaken.ComputeConditions("11#1,0");
        Assert.False(RewardManager.IsGetDayLoginAward(1));
        Assert.False(taken.MeetTheConditions());
        Assert.True(notTaken.MeetTheConditions());
    }

    [Fact]
    public void Starting_a_guide_by_an_unknown_id_does_nothing()
    {
        if (Fresh()) return;
        StartBehindCheck();
        // An id with no guide behind it returns false and leaves the game neither guiding nor
        // paused, with no exception.
        Assert.False(Control.myGuideManager.DoGuide(99));
        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.False(Control.IsPause);
        Assert.Empty(Simulation.Exceptions);
    }
}

public class GuideStepTests : Frames
{
    [Fact]
    public void A_move_step_and_an_event_step_each_end_on_the_next_screen_tap_which_goes_through()
    {
        if (Fresh()) return;
        InHub(nameof(MoveAndEventSteps));
    }

    public void MoveAndEventSteps()
    {
        EnterHub();
        MyGuide guide = new MyGuide { iMaxTime = 1 };
        // Steps are separated by | and fields by #. The move step carries three rects and its
        // label, and the hand slides from the rect at x 200 toward the one at x 680; 280 checks
        // that it moved right between frames.
        guide.ComputeSteps("3@1#1#200,610,100,100#680,610,100,100#260,560,220,40#拖到这里|5@0");
        Assert.True(Control.myGuideManager.DoGuide(guide));
        Simulation.Frames(2);
        float handX = Drawn("Texture", "[UI/ui_yindao_shouzhi]").Rect.x;
        Assert.True(Shows("拖到这里"));
        Simulation.Frames(2);
        Assert.True(Drawn("Texture", "[UI/ui_yindao_shouzhi]").Rect.x > handX);

        // The next tap ends the move step and still reaches the skill button under it. The event
        // step then holds the guide until the skill screen closes at 286.
        TapDrawn("Texture", "[UI/ui_zjm_jineng]");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_SkillGUI));
        Assert.False(Shows("拖到这里"));
        Assert.True(Control.myGuideManager.IsGuiding);
        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_SkillGUI));
        Assert.False(Control.myGuideManager.IsGuiding);
        Assert.False(Control.IsPause);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_step_with_an_end_delay_goes_on_to_the_next_step_once_the_delay_is_over()
    {
        if (Fresh()) return;
        StartBehindCheck();
        MyGuide guide = new MyGuide { iMaxTime = 1 };
        // Two talk steps using the guide stage's talk rect, so 640,640 falls inside each of them.
        guide.ComputeSteps("1@第一步#290,580,900,120#1190,650,40,40|1@第二步#290,580,900,120#1190,650,40,40");
        guide.AllSteps[0].fEndDelay = 0.5f;
        Assert.True(Control.myGuideManager.DoGuide(guide));
        TapAt(640, 640);
        // The second step shows within these 30 frames, so the 0.5 s delay set on the first step
        // has run out by then.
        Simulation.Frames(30);
        Assert.True(Shows("第二步"));
        TapAt(640, 640);
        Assert.False(Control.myGuideManager.IsGuiding);
    }
}

public class GuideTriggerTests : Frames
{
    private const string Welcome = "欢迎来到江湖！少侠，先来熟悉一下战斗吧。";

    [Fact]
    public void While_a_guide_runs_no_other_guide_or_gift_starts_and_before_the_guide_stage_is_cleared_nothing_is_saved()
    {
        if (Fresh()) return;
        EnterGuideStageAsNewPlayer();
        // While the guide stage's guide runs, both a level-up guide and a fail gift are refused,
        // and the welcome talk stays up.
        Assert.False(Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ELevelUp, "2"));
        Assert.False(MyGiftTipManager.TriggerGift("战斗界面", GiftTip.ETrigger.EFailScene, "101"));
        Assert.True(Shows(Welcome));
        PlayGuideStageGuide();
        // Once that guide has finished, the same level-up trigger is accepted.
        Assert.True(Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ELevelUp, "2"));
        Simulation.Pause(true);
        // Before the guide stage is cleared, the saved GUIDE_STATE is empty. That is why
        // GuideStageAgain gets the welcome talk again.
        Assert.Equal("", PlayerPrefs.GetString(RecordId.GUIDE_STATE));

        RunFresh(nameof(GuideStageAgain));
    }

    public void GuideStageAgain()
    {
        EnterGuideStageAsNewPlayer();
        Assert.True(Shows(Welcome));
    }

    [Fact]
    public void Opening_the_attribute_screen_offers_its_pack_until_bought_and_closing_it_starts_its_guide()
    {
        if (Fresh()) return;
        // The guide stage is saved as cleared; the checks run in CloseAndOpenTriggers after a
        // restart.
        StartAndClearGuideStage();
        RunFresh(nameof(CloseAndOpenTriggers));
    }

    public void CloseAndOpenTriggers()
    {
        EnterHub();
        TapAt(640, 350);                        // 角色模型
        Assert.True(Shows("[big_libao_xinshou]"));
        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.False(Control.myGuideManager.IsGuiding);
        // Closing the attribute screen, not opening it, starts the attribute guide.
        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_PlayerAttrGUI));
        Assert.True(Shows("升级、强化时装和技能都能提高战力！"));
        TapAt(1000, 590);                       // on the talk, off the hub's buttons
        Assert.False(Control.myGuideManager.IsGuiding);

        TapAt(640, 350);
        Assert.True(Shows("[big_libao_xinshou]"));
        // Buying the pack (Paid(2)) and closing what the grant opens leaves no offer. The next
        // open of the attribute screen therefore shows it without a gift.
        TapButton("[UI/ui_anniulvda_up]");
        Paid(2);
        CloseGrantPopups();
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_PlayerAttrGUI));
        TapAt(640, 350);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_PlayerAttrGUI));
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.Empty(Simulation.Exceptions);
    }
}
