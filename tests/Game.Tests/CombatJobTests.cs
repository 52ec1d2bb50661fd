/*
 * Plays stages 1-1 and 1-2 through the simulated frame loop and checks combat as a player meets
 * it: the attack combo and a skill's cooldown, the hit formula and its floating digits, the
 * charge's shove, revive and give-up, restart, stars, hp regen, pets and the 1-2 time limit. Input
 * goes through the Frames helpers, where TapDrawn taps the centre of the last drawn record of a
 * kind and text and then runs the given frames. State is read from static managers such as
 * DomeSceneCore.Instance and PlayerManager. Every [Fact] returns at once when Fresh() is true, and
 * most end by requiring no recorded Simulation exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using ComponentEngine;
using UnityEngine;
using Xunit;

public class CombatJobTests : Frames
{
    /// <summary>
    /// Sums current hp over Monsters(), which leaves out the dead, so both a hit and a kill lower
    /// the total.
    /// </summary>
    private static int MonstersHp()
    {
        return Monsters().Sum(m => m.CombatPart.iCurrHp);
    }

    [Fact]
    public void Skill_buttons_chain_the_attack_combo_cast_a_bullet_skill_and_hold_it_while_it_cools()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;
        Simulation.Frames(60);

        // Each of three attack taps is followed by 12 single frames, and an animation name is
        // added only the first time it is seen. The list therefore keeps the combo's order without
        // repeats. TapDrawn is given 0 frames so that no frame goes unsampled.
        System.Collections.Generic.List<string> combo = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 3; i++)
        {
            TapDrawn("Texture", "[UI/ui_zd_gongji]", 0);
            for (int f = 0; f < 12; f++)
            {
                Simulation.Frame();
                if (!combo.Contains(player.Action.current_animation)) combo.Add(player.Action.current_animation);
            }
        }
        Simulation.Frames(30);
        Assert.Equal(new[] { "gongji1", "gongji2", "gongji3" }, combo);

        // The skill must lower the summed hp of the living monsters within the 30 frames TapDrawn
        // runs after the tap.
        int before = MonstersHp();
        TapDrawn("Texture", "[icon_jn_jianqizhan]", 30);
        Assert.True(MonstersHp() < before);
        // GetSkillSurColdTime fills the items passed by ref. Index 1 is the slot the energy test
        // also ties to this icon, and it must report a 5 second cooldown.
        SkillItem[] items = PlayerManager.CurrQuickSkillItems;
        Control.fightGUI.GetSkillSurColdTime(ref items);
        Assert.Equal(5f, items[1].fColdTime);

        // A tap while the skill cools leaves the player Free. After 120 more frames the same tap
        // starts an action, so the cooldown has run out by then.
        TapDrawn("Texture", "[icon_jn_jianqizhan]", 2);
        Assert.Equal(ActorStatus.Free, player.Action.current_status);
        Simulation.Frames(120);
        TapDrawn("Texture", "[icon_jn_jianqizhan]", 2);
        Assert.Equal(ActorStatus.PlayAction, player.Action.current_status);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_hit_takes_the_formula_damage_off_the_monster_and_floats_it_and_the_charge_pushes_monsters_back()
    {
        if (Fresh()) return;
        EnterFirstStage();
        Simulation.Frames(60);
        TapDrawn("Texture", "[UI/ui_zd_gongji]", 8);
        // After one attack, the monster that was hit is the only one below its 800 starting hp.
        // Single fails if the hit landed on none of them or on both.
        DomeUnitCore monster = Monsters().Single(m => m.CombatPart.iCurrHp < 800);

        // attack 310 × (1 − (defence 30 − armour break 25) / (defence need 500 + 30)) = 307, no crit
        Assert.Equal(800 - 307, monster.CombatPart.iCurrHp);
        // The floating number is drawn as one texture per digit, so 307 shows as the digits 3, 0
        // and 7 in that order.
        Assert.Equal(new[] { "[UI/Number/ui_shuzi2_3]", "[UI/Number/ui_shuzi2_0]", "[UI/Number/ui_shuzi2_7]" },
            Simulation.Drawn.Where(d => d.Text.StartsWith("[UI/Number/ui_shuzi2_")).Select(d => d.Text));

        // The charge is tapped 20 frames later, and the monster that was hit must end more than 3
        // units from where it stood.
        Simulation.Frames(20);
        Vector3 spot = monster.Position.CurrPosition;
        TapDrawn("Texture", "[icon_jn_chongfengzhan]", 30);
        Assert.True(Vector3.Distance(monster.Position.CurrPosition, spot) > 3f);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_shove_made_as_the_charge_begins_moves_over_its_offset_window_and_no_farther_than_its_offset()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;
        DomeUnitCore monster = Monsters()[0];
        // TapDrawn with 1 frame taps the charge icon and runs a single frame, so the charge has
        // only just begun when the shoves below are built.
        TapDrawn("Texture", "[icon_jn_chongfengzhan]", 1);
        Vector3 from = monster.Transform.position;

        // 冲锋斩：位移 5 米，时段 0.05–0.35 秒。时段开始前推满 5 米；推向指定点的，用完剩下的 0.35 秒
        Assert.InRange(Vector3.Distance(new ShoveShiftImplement(new ShoveShift(), monster, player).target, from), 4.99f, 5.01f);
        // A shove given a point 5 ahead must not report done after a single 0.32 s update. That is
        // short of the 0.35 s the note above gives a shove toward a point.
        ShiftImplement toSpot = new ShoveShiftImplement(new ShoveShift(), monster, player, from + Vector3.forward * 5);
        toSpot.start();
        Assert.False(toSpot.doUpdate(0.32f));
    }

    [Fact]
    public void A_fallen_player_relives_for_the_stages_ingots_or_gives_up_to_the_fail_screen_and_the_hub()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // With 15 ingots, one revive at the 10 shown in green leaves 5. That is too few for a
        // second revive.
        PlayerManager.currRecord.Ingot = 15;
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;

        // No input is given, so the monsters' attacks bring the player down until the death label
        // shows.
        FramesUntil(() => Shows("你已阵亡"), 0);
        Assert.True(player.IsDead);
        Drawn("Label", "<color=green>10</color>");
        TapButton("复  活");
        Simulation.Frames(10);
        Assert.Equal(5, PlayerManager.currRecord.Ingot);
        Assert.False(player.IsDead);
        Assert.Equal(player.CombatPart.iMaxHp, player.CombatPart.iCurrHp);

        // At the second death the price is above the 5 ingots left. The player stays dead, the
        // ingots stay at 5, and after 90 frames the 商  城 label is expected.
        FramesUntil(() => Shows("你已阵亡"), 0);
        TapButton("复  活");
        Drawn("Label", "需求元宝不足,自动前往购买!");
        Assert.True(player.IsDead);
        Assert.Equal(5, PlayerManager.currRecord.Ingot);
        Simulation.Frames(90);
        Drawn("Label", "商  城");

        // Closing that screen, choosing 放  弃 and closing once more must lead to the 挑战失败 result,
        // whose 返回主城 button returns to the hub.
        TapDrawn("Button", "[UI/ui_fbjm_guanbi]", 10);
        TapButton("放  弃");
        Simulation.Frames(60);
        TapDrawn("Button", "[UI/ui_fbjm_guanbi]", 30);
        Drawn("Label", "挑战失败");
        TapButton("返回主城");
        Simulation.Frames(30);
        Drawn("Button", "[UI/ui_zjm_chuzheng_up]");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Restart_from_the_pause_screen_fights_the_stage_again_from_its_first_wave()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // AttackUntil stops once 波数2/2 is drawn, so the restart happens during the second wave.
        AttackUntil("Label", "波数2/2");
        Control.sceneManager.RegisterMonster(999, 0);                  // 一只怪的模型还在载入时重新开始

        TapDrawn("Button", "[UI/ui_zhanting_up]", 10);
        TapButton("重新开始");
        TapButton("确定");
        // After the restart the stage must be back at wave 1 of 2, with both first-wave monsters
        // at 800 hp and the player at full hp. Fighting on must then reach wave 2 again.
        Simulation.Frames(120);

        Assert.True(PlayerManager.IsInFuben);
        Drawn("Label", "波数1/2");
        Assert.Equal(new[] { 800, 800 }, Monsters().Select(m => m.CombatPart.iCurrHp));
        Assert.Equal(DomeSceneCore.Instance.LocalPlayerUnit.CombatPart.iMaxHp, DomeSceneCore.Instance.LocalPlayerUnit.CombatPart.iCurrHp);
        AttackUntil("Label", "波数2/2");
        Drawn("Label", "波数2/2");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Stage_1_1_counts_its_three_stars_clear_time_and_hurts_to_the_result_screen()
    {
        if (Fresh()) return;
        EnterFirstStage();
        Simulation.Frames(60);
        // Sixty frames in, the hurt counter must show a count other than 0/20, so monsters have
        // already hit the player before the clear.
        Assert.Contains(Simulation.Drawn, d => d.Text.StartsWith("受到攻击不超过20次 (") && d.Text != "受到攻击不超过20次 (0/20)");

        AttackUntil("Label", "挑战成功");

        Drawn("Label", "通关副本  (已完成)");
        Drawn("Label", "120秒内通关  (已完成)");
        Drawn("Label", "受到攻击不超过20次  (已完成)");
        // Scene 101 is stage 1-1. Its three stars match the three conditions shown as done.
        Assert.Equal(3, ChooseFubenGUI.GetSceneApp(101));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Clearing_the_last_level_before_a_chapter_without_levels_keeps_its_stars()
    {
        if (Fresh()) return;
        StartBehindCheck();
        // A chapter with an empty checkpoint list is appended after the loaded ones. The stars
        // then set for scene 201 must read back as 2.
        ChooseFubenGUI.allChapters.Add(new Chapter { checkpoints = new List<Scene>() });
        ChooseFubenGUI.ModifySceneApp(201, 2);
        Assert.Equal(2, ChooseFubenGUI.GetSceneApp(201));
    }

    [Fact]
    public void The_stage_list_first_opened_on_a_chapter_pages_on_to_the_unlocked_next_one()
    {
        if (Fresh()) return;
        StartAndClearGuideStage();
        PlayerPrefs.SetString(RecordId.GUIDE_STATE, "1,1|3,1|4,1");    // 选关引导已做过
        PlayerPrefs.Save();
        // The prefs are saved before RunFresh is called with the name of the method below, which
        // holds the checks.
        RunFresh(nameof(StageListOpenedOnTheGuideChapter));
    }

    /// <summary>
    /// Has no [Fact] attribute, so it runs only when called by name, as above.
    /// </summary>
    public void StageListOpenedOnTheGuideChapter()
    {
        EnterHub();
        // Opened with argument "0", the list shows 序章 初入江湖. One tap on the right arrow must page
        // it to 第一章 山林匪患.
        Control.guiManager.OpenGUIById(GUIDef.GUI_ChooseFubenGUI, new[] { "0" }, null);
        Simulation.Frames(2);
        Assert.True(Shows("序章 初入江湖"));
        TapButton("[UI/ui_youbiaofang_up]");
        Assert.True(Shows("第一章 山林匪患"));
    }

    [Fact]
    public void The_hub_shows_the_players_model_loaded_through_its_model_view()
    {
        if (Fresh()) return;
        PlayGuideToHub();

        // The view draws its render texture only once ModelViewSync has handed MainGUI.SetModel the model.
        Drawn("Texture", "[RenderTexture]");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_hurt_player_gets_back_its_recovery_share_of_max_hp_each_regen_tick()
    {
        if (Fresh()) return;
        EnterFirstStage();
        CombatPartComponent player = DomeSceneCore.Instance.LocalPlayerUnit.CombatPart;

        System.Collections.Generic.List<int> rises = new System.Collections.Generic.List<int>();
        // Each frame records any rise in current hp over the previous frame, so only regen ticks
        // are collected and hits that lower hp are skipped. last is reset after every frame.
        for (int f = 0, last = player.iCurrHp; f < 240; f++, last = player.iCurrHp)
        {
            Simulation.Frame();
            if (player.iCurrHp > last) rises.Add(player.iCurrHp - last);
        }

        // 每秒（关卡的回复间隔）回复 生命上限 2760 × 生命恢复 10‰ = 27
        Assert.True(player.iCurrHp < player.iMaxHp);
        // Hp still below max means no tick was cut short by the cap. Over 240 frames there must be
        // at least three ticks, each exactly 27.
        Assert.True(rises.Count >= 3);
        Assert.All(rises, r => Assert.Equal(27, r));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Pets_sent_to_battle_show_their_portraits_switch_on_a_tap_and_the_next_comes_when_one_dies()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        Paid(3);                                                                  // 宠物礼包：小狐狸
        Props[] extra = null;
        PropsManager.HandleGetProps(ref extra, 42, 1);                            // 宠物·小熊猫，如挖宝所得
        Simulation.Frames(10);
        // Taps up to eight 确定 or close buttons opened by the two grants, topmost first, before the
        // pet screen is opened.
        CloseGrantPopups();
        OpenPets();
        TapLabel("小熊猫");
        TapLabel("出  战");
        TapLabel("小狐狸");
        TapLabel("出  战");
        BackToHub();
        EnterFirstStageFromHub();

        Drawn("Texture", "[icon_cw_xiongmao]");
        Drawn("Texture", "[icon_cw_huli]");
        // Both portraits are drawn, but only pet 12 is on the field at first. Tapping
        // [icon_cw_huli] swaps it for pet 11, and pets[1] must then read 1200 hp.
        Assert.Equal(new[] { 12 }, PetsOnField());

        TapDrawn("Texture", "[icon_cw_huli]", 30);
        Assert.Equal(new[] { 11 }, PetsOnField());
        Assert.Equal(1200, PetManager.pets[1].iCurrHp);

        // Runs frames until pets[0] no longer holds guid 11, or for at most 3000 frames. After 30
        // more, the pet at index 1 must be dead and pet 12 back on the field with over 1000 hp.
        for (int f = 0; f < 3000 && PetManager.pets[0].iGuid == 11; f++) Simulation.Frame();
        Simulation.Frames(30);
        Assert.True(PetManager.pets[1].isDead);
        Assert.Equal(new[] { 12 }, PetsOnField());
        Assert.True(PetManager.pets[0].combatPart.iCurrHp > 1000);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_pet_in_stage_1_2_goes_from_monster_to_monster_while_the_player_stands()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        Paid(3);                                                                  // 宠物礼包：小狐狸
        Simulation.Frames(8);
        CloseGrantPopups();
        OpenPets();
        TapLabel("小狐狸");
        TapLabel("出  战");
        BackToHub();
        EnterFirstStageFromHub();
        // Fights 1-1 out and enters 1-2. The 免费试用 tap and its 150 frames bring the stage in with
        // only pet 11 on the field.
        ClearFirstStageToSecond();
        TapDrawn("Label", "免费试用", 150);
        Assert.Equal(new[] { 11 }, PetsOnField());

        // 玩家不出手，第一波三只怪（山贼、野狼、山贼）的伤都来自宠物
        List<DomeUnitCore> wave = Monsters();
        // The wave is captured before the 1000 frames run, so the same three units are checked
        // even after they die. Each must be dead or below max hp, with no player input at all.
        Simulation.Frames(1000);
        Assert.Equal(3, wave.Count);
        Assert.All(wave, m => Assert.True(m.IsDead || m.CombatPart.iCurrHp < m.CombatPart.iMaxHp));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Stage_1_2_not_cleared_within_its_300_seconds_ends_in_the_fail_screen()
    {
        if (Fresh()) return;
        EnterSecondStage();
        Drawn("Label", "300秒内未通关");

        Simulation.Drag(150, 550, 350, 550, 9300);        // 一直跑开，怪追不上
        // After 8900 frames there is no fail screen yet, and 100 more frames bring it. The drag of
        // 9300 outlasts both, so the player keeps running the whole time.
        Simulation.Frames(8900);
        Assert.False(Shows("挑战失败"));
        Simulation.Frames(100);

        Drawn("Label", "挑战失败");
        Drawn("Label", "通关副本  (未完成)");
        // The fail comes from the timer, not from a death, and scene 102 keeps 0 stars.
        Assert.False(DomeSceneCore.Instance.LocalPlayerUnit.IsDead);
        Assert.Equal(0, ChooseFubenGUI.GetSceneApp(102));
        Assert.Empty(Simulation.Exceptions);
    }
}
