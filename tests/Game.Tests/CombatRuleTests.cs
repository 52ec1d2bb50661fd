/*
 * Calls combat rules directly on hand-built units and objects, with no stage being played: formula
 * parsing, crit and final damage, the action and affair timeline, emitter reach, behaviour-tree
 * selectors and stage conditions. A second class, CombatStageRuleTests, derives from Frames for
 * rules that need a scene core or a stage in progress, such as energy cost, culture-independent AI
 * parsing, wave order, timed animations, queued removal and max hp changes. Several tests assign
 * static hooks before calling, such as fightManager.CalcCritRate, CalcFinalDamage or
 * BaseCondition.ConditionCof. That state is shared with any other code reading the same statics.
 */
using System.Collections.Generic;
using System.Linq;
using ComponentEngine;
using UnityEngine;
using Xunit;

/// <summary>The rules a fight rests on: damage, crit, conditions (called directly).</summary>
public class CombatRuleTests
{
    /// <summary>
    /// Builds a bare unit on a new GameObject, adds a CombatPartComponent and lets the caller set
    /// its fields. Tests then read that component through the unit's CombatPart.
    /// </summary>
    private static DomeUnitCore Unit(System.Action<CombatPartComponent> set)
    {
        DomeUnitCore unit = new DomeUnitCore(new GameObject("unit"));
        set(unit.AddComponent<CombatPartComponent>());
        return unit;
    }

    [Fact]
    public void A_skill_formula_reads_the_attacker_and_multiplies_before_it_adds()
    {
        DomeUnitCore attacker = Unit(c => c.iAttack = 310);
        // The attacker's attack of 310 is bound into the formula: 310 × 1.5 + 15 = 480, whereas
        // adding first would give 310 × 16.5 = 5115.
        Assert.Equal(480, FightManager.CalculatorValue("attacker.iAttack * 1.5 + 15", attacker, null, null, null));
    }

    [Fact]
    public void A_crit_below_the_capped_chance_multiplies_by_the_crit_hurt_rate_and_a_hit_does_at_least_1()
    {
        // Installs Utils.CalcCritRate as the crit hook. The last argument to CalcBaseDamage is the
        // roll compared against the capped chance.
        DomeSceneCore.fightManager.CalcCritRate = Utils.CalcCritRate;
        CombatPartComponent attacker = Unit(c => { c.iCrit = 600; c.fCritHurtRate = 1500; }).CombatPart;
        CombatPartComponent target = Unit(c => { c.iTenacity = 100; c.iCritNeed = 400; }).CombatPart;
        float factor = 0;

        // 暴击率 (600 − 100) / (400 + 600) = 0.5，封顶 0.385
        int damage = 100;
        // Roll 0.38 is below the 0.385 cap and crits: 100 × 1500‰ = 150. Roll 0.39 does not crit,
        // so damage stays 100 with factor 1000. A roll of 0.9 on 0 damage still yields 1.
        attacker.CalcBaseDamage(ref factor, ref damage, target, 0.38f);
        Assert.Equal(150, damage);
        damage = 100;
        attacker.CalcBaseDamage(ref factor, ref damage, target, 0.39f);
        Assert.Equal(100, damage);
        Assert.Equal(1000, factor);
        damage = 0;
        attacker.CalcBaseDamage(ref factor, ref damage, target, 0.9f);
        Assert.Equal(1, damage);
    }

    [Fact]
    public void Final_damage_subtracts_defence_capped_at_80_percent_from_the_harm_rates_and_keeps_1()
    {
        DomeSceneCore.fightManager.CalcFinalDamage = Utils.CalcFinaDamage;
        // Worked: 1000 × (1.25 − 100 / 500) = 1000 × 1.05 = 1050. The range allows for float
        // rounding.
        CombatPartComponent attacker = Unit(c => { c.iPoFang = 100; c.iDefenseNeed = 300; c.fHarmAddRate = 500; }).CombatPart;
        CombatPartComponent target = Unit(c => { c.iDefense = 200; c.fHarmRedRate = 250; }).CombatPart;

        // 1000 × ((1000 + 500 − 250)‰ − (200 − 100) / (300 + 200))
        Assert.InRange(target.CalcFinalDamage(attacker, 1000), 1049, 1050);
        // With defence 100000 the defence share nears 1 and is capped at 0.8. With harm reduction
        // at 500 the result is 1000 × (1.0 − 0.8) = 200, and 4 damage still yields 1.
        target.iDefense = 100000;
        target.fHarmRedRate = 500;
        Assert.InRange(target.CalcFinalDamage(attacker, 1000), 199, 200);
        Assert.Equal(1, target.CalcFinalDamage(attacker, 4));

        // 无防御、无防御系数：没有减免
        CombatPartComponent bare = Unit(c => { }).CombatPart;
        Assert.Equal(1000, bare.CalcFinalDamage(Unit(c => { }).CombatPart, 1000));
        // With the hook set to null the same bare units still give 1000.
        DomeSceneCore.fightManager.CalcFinalDamage = null;
        Assert.Equal(1000, bare.CalcFinalDamage(Unit(c => { }).CombatPart, 1000));
    }

    [Fact]
    public void A_shock_cuts_an_earlier_jump_at_its_start_and_a_squeeze_before_an_entry_begins_keeps_its_start_first()
    {
        // Affairs and actions are kept in interval lists passed by ref. The first shock covers
        // frames 18 to 30 and is attached at frame 18.
        YarnFabric yarn = new YarnFabric();
        List<KeyValuePair<Interval<uint>, YarnData>> affairs = new List<KeyValuePair<Interval<uint>, YarnData>>();
        List<KeyValuePair<Interval<uint>, YarnData>> actions = new List<KeyValuePair<Interval<uint>, YarnData>>();
        ShockAffair shock = new ShockAffair();
        yarn.AttachAffair(ref affairs, ref actions, 18, new Interval<uint>(18, 30), shock.metainfo, shock);

        // 第 15 帧开始的跳跃（不让路给任何事务）在第 20 帧才加入，被第 18 帧起的眩晕截断
        yarn.AttachAction(ref actions, 20, new Interval<uint>(15, 40), new YarnMeta { base_type = ActionEnum.kActionMove }, null);
        // No action state bits remain at frame 25, inside the shock, so the jump was cut at the
        // shock's start.
        Assert.Equal(0u, yarn.GetActionStateBits(25));

        ShockAffair later = new ShockAffair();
        CombatStandbyAction standby = new CombatStandbyAction();
        yarn.AttachAffair(ref affairs, ref actions, 20, new Interval<uint>(50, 60), later.metainfo, later);
        yarn.AttachAction(ref actions, 20, new Interval<uint>(50, 60), standby.metainfo, standby);
        // SqueezeAffair and SqueezeAction called with 50 and 20 must both return true. Afterwards
        // every interval stored in either list must have Start no later than End.
        Assert.True(yarn.SqueezeAffair(50, 20, later));
        Assert.True(yarn.SqueezeAction(50, 20, standby));
        Interval<uint> all = new Interval<uint>(0, uint.MaxValue);
        Assert.All(yarn.affairs_.GetIntervalsOverlappingWith(all).Concat(yarn.actions_.GetIntervalsOverlappingWith(all)),
            e => Assert.True(e.Key.Start <= e.Key.End));
    }

    [Fact]
    public void A_square_random_emitter_reaches_its_length_ahead_plus_the_bullets_flight_and_range()
    {
        Bullet bullet = new Bullet { valid_time = 0.5f };
        bullet.path.type = PathType.Line;
        bullet.path.speed = 10;
        bullet.collision.end_radius = 1;
        BulletSuit suit = new BulletSuit { bullet = bullet };
        suit.emiters.Add(new Emiter { shape = EmitShape.Square, mode = EmitMode.Random, emit_count = 3, length = 3 });
        Skill skill = new Skill();
        skill.actions.Add(new Action());
        skill.actions[0].bullet_suits.Add(suit);

        // 发射区长 3 + 飞行 10 × 0.5 + 碰撞半径 1
        Skill.CheckSkill(skill);
        // Worked: 3 + 10 × 0.5 + 1 = 9, compared to three decimal places.
        Assert.Equal(9f, skill.max_attack_dis, 3);
    }

    /// <summary>The child of a selector of this type that comes first in each of many runs of its tree.</summary>
    private static int[] FirstPicks(EBehaviorNodeType type, int[] weights, int runs)
    {
        // The selector's weight is the sum of its children's weights. Each child is an Action node
        // whose id is its index, so the id at the queue's head names the child tried first.
        BTNode select = new BTNode { type = type, weight = weights.Sum(), nodes = weights.Select((w, i) => new BTNode { id = i, type = EBehaviorNodeType.Action, weight = w }).ToList() };
        BehaviorTree tree = new BehaviorTree();
        tree.SetRoot(new BTNode { nodes = new List<BTNode> { select } });
        Queue<BTNode> queue = new Queue<BTNode>();
        int[] picks = new int[runs];
        for (int i = 0; i < runs; i++)
        {
            // The same queue is passed to every run, and only its head is read afterwards.
            tree.Run(null, ref queue);
            picks[i] = queue.Peek().id;
        }
        return picks;
    }

    [Fact]
    public void A_random_selector_puts_every_child_first_and_a_weighted_one_picks_by_the_weights()
    {
        int[] random = FirstPicks(EBehaviorNodeType.SelectRandom, new[] { 0, 0, 0 }, 300);
        // Over 300 runs each of the three children must come first at least 30 times, even though
        // every weight is zero.
        Assert.All(Enumerable.Range(0, 3), id => Assert.InRange(random.Count(p => p == id), 30, 300));
        // Of the 299 neighbouring pairs, between 60 and 240 must repeat the same first pick.
        int[] two = FirstPicks(EBehaviorNodeType.SelectRandom, new[] { 0, 0 }, 300);
        Assert.InRange(Enumerable.Range(1, 299).Count(i => two[i] == two[i - 1]), 60, 240);    // 两个子节点：不是每次都对调
        int[] weighted = FirstPicks(EBehaviorNodeType.SelectWeight, new[] { 1, 1 }, 400);
        // With equal weights 1 and 1 over 400 runs, child 0 must come first between 120 and 280
        // times.
        Assert.InRange(weighted.Count(p => p == 0), 120, 280);
    }

    private static T Condition<T>(EConditionType type, string calc) where T : BaseCondition, new()
    {
        // Replaces the static ConditionCof with an empty dictionary before each build. It then
        // passes calc to InitParm as the condition's parameter string and resets the condition.
        BaseCondition.ConditionCof = new Dictionary<EConditionType, string>();
        T c = new T { Type = type };
        c.InitParm(null, calc);
        c.Reset();
        return c;
    }

    [Fact]
    public void Time_and_hurt_limits_hold_at_the_limit_and_fail_for_good_past_it()
    {
        InTimeCondition time = Condition<InTimeCondition>(EConditionType.EInTime, "120");
        // 120 meets a 120 limit. 120.1 then breaks it, and a later 10 does not restore it.
        time.Check(new double[] { 120 });
        Assert.True(time.IsDone);
        time.Check(new double[] { 120.1 });
        time.Check(new double[] { 10 });
        Assert.False(time.IsDone);

        // With a limit of 2, each Check(null) counts one hit. Two hits keep the condition done, a
        // third breaks it, and progress reads (3/2).
        HurtTimeLessThanConditon hurt = Condition<HurtTimeLessThanConditon>(EConditionType.EHurtTimeLessThan, "2");
        hurt.Check(null);
        hurt.Check(null);
        Assert.True(hurt.IsDone);
        hurt.Check(null);
        Assert.False(hurt.IsDone);
        Assert.Equal("(3/2)", hurt.strProgress);
    }

    [Fact]
    public void Combo_and_skill_counts_keep_their_best_and_count_only_their_skill()
    {
        // The combo keeps its best value, so 8 followed by 1 still reads (8/8) and counts as done.
        BattleNumberConditon combo = Condition<BattleNumberConditon>(EConditionType.EBattleNumber, "8");
        combo.Check(new double[] { 8 });
        combo.Check(new double[] { 1 });
        Assert.True(combo.IsDone);
        Assert.Equal("(8/8)", combo.strProgress);

        // With 102|2 only skill 102 counts. One use of 102 and one of 101 are not enough; a second
        // 102 completes it.
        UseSkillCondition skill = Condition<UseSkillCondition>(EConditionType.EUseSkill, "102|2");
        skill.Check(new double[] { 102 });
        skill.Check(new double[] { 101 });
        Assert.False(skill.IsDone);
        skill.Check(new double[] { 102 });
        Assert.True(skill.IsDone);
    }
}

/// <summary>The rules a fight rests on, on the units of a stage being played.</summary>
public class CombatStageRuleTests : Frames
{
    [Fact]
    public void A_skill_costing_more_energy_than_left_is_refused_until_regen_refills_it_and_the_cast_spends_it()
    {
        if (Fresh()) return;
        EnterFirstStage();
        DomeUnitCore player = DomeSceneCore.Instance.LocalPlayerUnit;
        // The slot-1 skill's cost is set to 30 and the player's energy to 24, six short.
        player.GetSkillData(PlayerManager.CurrQuickSkillItems[1].iBaseSkillID).iCostEnergy = 30;
        player.CombatPart.SetAttribute(EnumAttrType.iCurEnergy, 24);

        TapDrawn("Texture", "[icon_jn_jianqizhan]", 2);
        Assert.True(Shows("能量不足"));
        Assert.Equal(ActorStatus.Free, player.Action.current_status);

        Simulation.Frames(90);                                          // 每秒回复 能量上限 100 × 20‰ = 2
        // Three regen ticks of 2 take the energy from 24 to exactly 30.
        Assert.Equal(30, player.CombatPart.iCurrEnergy);
        TapDrawn("Texture", "[icon_jn_jianqizhan]", 2);
        Assert.Equal(ActorStatus.PlayAction, player.Action.current_status);
        // The cast spends the 30, so less than 10 remains even with regen during the 2 frames that
        // follow.
        Assert.True(player.CombatPart.iCurrEnergy < 10);
    }

    [Fact]
    public void A_behaviour_tree_reads_a_decimal_with_a_point_on_a_machine_whose_locale_writes_a_comma()
    {
        if (Fresh()) return;
        // Works on a copy of the client resources, so the AI file written next lands in that copy.
        Simulation.ResourcesPath = CopyResources("client");
        System.IO.File.WriteAllText(System.IO.Path.Combine(Simulation.ResourcesPath, "AI", "pursue.ai"),
            "<Node><n id=\"1\" type=\"action\" compile_script=\"Pursue(1,2.5)\"/></Node>");
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma. The finally block restores the saved culture even if
        // loading or running throws, and parmV[0] must still read 2.5.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Queue<BTNode> queue = new Queue<BTNode>();
        try { new BehaviorTreeManager(false).GetBT("pursue.ai").Run(null, ref queue); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(2.5, queue.Single().parmV[0]);
    }

    [Fact]
    public void Waves_come_in_the_tables_order_the_timer_adds_wave_12_to_partition_1()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // Ordered by real id, the first wave is two units of base 1001. After 150 frames a 1002
        // joins while the label still reads 波数1/2.
        Assert.Equal(new[] { 1001, 1001 }, Monsters().OrderBy(m => m.iRealId).Select(m => m.iBaseId));

        Simulation.Frames(150);

        Assert.Equal(new[] { 1001, 1001, 1002 }, Monsters().OrderBy(m => m.iRealId).Select(m => m.iBaseId));
        Drawn("Label", "波数1/2");
    }

    [Fact]
    public void A_specified_animation_played_for_a_time_loops_until_that_time_then_ends_and_frees_the_unit()
    {
        if (Fresh()) return;
        EnterFirstStage();
        ActionComponent action = DomeSceneCore.Instance.LocalPlayerUnit.Action;
        bool ended = false;

        // Plays jineng1 for 1 second with a callback. At 20 frames it must still be playing, and
        // at 40 the callback has run and the unit is Free.
        Assert.True(action.PlaySpecifiedAnimation("jineng1", 1f, false, 1f, () => ended = true));
        Simulation.Frames(20);
        Assert.Equal(ActorStatus.PlaySpecifiedAnimation, action.current_status);
        Simulation.Frames(20);
        Assert.True(ended);
        Assert.Equal(ActorStatus.Free, action.current_status);
    }

    [Fact]
    public void A_removal_left_queued_by_a_freed_scene_holds_up_no_later_removal()
    {
        if (Fresh()) return;
        // Unit 1 is queued for removal and then FreeData runs. Unit 2, added and removed
        // afterwards, must be gone after one FixedUpdate.
        DomeSceneCore core = new DomeSceneCore(true);
        core.AddUnit(new DomeUnitCore(new GameObject("first")) { iRealId = 1 });
        core.RemoveUnit(1);
        core.FreeData();
        core.AddUnit(new DomeUnitCore(new GameObject("second")) { iRealId = 2 });
        core.RemoveUnit(2);

        core.FixedUpdate();
        Assert.Null(core.GetUnitByRefid(2));
    }

    [Fact]
    public void Move_input_before_the_local_player_is_built_moves_nothing()
    {
        if (Fresh()) return;
        DomeSceneCore core = new DomeSceneCore(true);

        // No local player has been built. Both the plain and the waypoint form of move input must
        // return without throwing; there is no other check.
        core.ReceiveMoveInput(Vector3.zero, Vector3.forward);
        core.ReceiveMoveInput(Vector3.zero, Vector3.forward, EMoveType.EWaypoint);
    }

    [Fact]
    public void Max_hp_raised_from_0_in_a_local_stage_leaves_current_hp_as_it_was()
    {
        if (Fresh()) return;
        new DomeSceneCore(true);
        CombatPartComponent part = new DomeUnitCore(new GameObject("unit")).AddComponent<CombatPartComponent>();
        part.iCurrHp = 100;

        // Raising max hp from 0 to 500 must set the new max and leave current hp at 100.
        part.ChangeAttribute(EnumAttrType.iMaxHp, 500);
        Assert.Equal(500, part.iMaxHp);
        Assert.Equal(100, part.iCurrHp);
    }
}
