/*
 * Drives the game frame by frame from the hub through gift packs, costumes, stages, levelling,
 * missions, skills, digging and a failed stage, checking what each screen draws and what the
 * managers and PlayerPrefs hold afterwards. Every [Fact] first calls Fresh(), which outside a
 * fresh game reruns the same test there and returns true, so each body runs only in a fresh copy
 * of the game. Real-money buys stay refused until Paid sends the device's answer. The two
 * daily-mission methods carry no [Fact]; they run only through RunFresh, as restarts that keep the
 * saved data.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyHubTests : Frames
{
    [Fact]
    public void Gift_packs_from_the_hub_are_granted_only_when_paid_and_leave_when_sold_out()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int food = PropsManager.GetPropsCount(1004);
        TapAt(75, 155);                     // 限时礼包
        TapAt(280, 256);                    // 宠物礼包
        Assert.True(Shows("¥12.00"));
        // Until the device answers, the buy fails: the failure text shows and the pack's pet is
        // not granted.
        TapAt(880, 531);                    // 购买
        Simulation.Frames(5);
        Assert.True(Shows("购买失败！"));
        Assert.False(PetManager.IsHadPet(11));
        TapButton("确定");

        // Paid sends store 3's paid answer; only then are the pet and 10 more of prop 1004
        // granted.
        Paid(3);
        Assert.True(PetManager.IsHadPet(11));
        Assert.Equal(food + 10, PropsManager.GetPropsCount(1004));
        Assert.True(Shows("¥6.00"));        // 售罄的礼包移出列表，选中剩下的新手礼包
        // The sold-out pack's texture is no longer drawn in the list.
        Assert.DoesNotContain(Simulation.Drawn, d => d.Text == "[ui_xianshi_chongwu]");

        TapButton("确定");
        BackToHub();
        TapAt(75, 275);                     // VIP 礼包
        Assert.True(Shows("¥30.00"));
        TapAt(880, 531);
        Simulation.Frames(5);
        TapButton("确定");
        // The VIP pack is paid the same way: refused first, then granted by Paid(1).
        Paid(1);
        Assert.True(Shows("购买成功！"));
        Assert.True(PlayerManager.currRecord.canAutoFight);
        // The pack turns on auto fight both in the record and in the saved setting.
        Assert.Equal(1, PlayerPrefs.GetInt(RecordId.AUTO_FIGHT_STATE));
        TapButton("确定");
        BackToHub();
        Simulation.Frames(2);
        // Two frames after the return to the hub, the VIP button is gone and the saved store state
        // holds the entry 3,1.
        Assert.DoesNotContain(Simulation.Drawn, d => d.Text == "[UI/ui_zjm_vip]");
        Assert.Contains("3,1", PlayerPrefs.GetString(RecordId.STORE_STATE));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_costume_is_unlocked_for_fragments_or_ingot_equipped_starred_and_levelled_up_and_saved()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        // Buys both materials needed below from the fragment tab, returning to the hub after each
        // buy.
        foreach (string name in new[] { "时装碎片", "升星石" })
        {
            OpenStore();
            TapButton("碎  片");
            BuyInStore(name);
            Simulation.Frames(60);
            BackToHub();
        }
        // Ingot and prop 1001 are read after shopping, so later checks count only the unlocks and
        // upgrades.
        int ingot = PlayerManager.currRecord.Ingot;
        int stones = PropsManager.GetPropsCount(1001);
        OpenWeapons();
        TapAt(650, 180);                    // 青锋剑
        TapLabel("解   锁");
        // Unlocking the sword uses up all of prop 1007; starring it then uses up all of prop 1002.
        Assert.Equal(0, PropsManager.GetPropsCount(1007));
        TapLabel("装  备");
        Assert.True(Shows("已装备"));
        TapLabel("升   星");
        Assert.Equal(0, PropsManager.GetPropsCount(1002));
        Assert.True(Shows("升星成功"));
        Simulation.Frames(60);
        TapAt(1115, 292);                   // 升级页
        TapLabel("升   级");
        Assert.True(Shows("Lv.2"));
        // The one level-up to Lv.2 took 2 of prop 1001.
        Assert.Equal(stones - 2, PropsManager.GetPropsCount(1001));
        Simulation.Frames(60);
        BackToHub();

        TapAt(610, 660);                    // 战袍
        TapAt(650, 180);                    // 青云衫
        TapLabel("立即解锁");
        // The robe is unlocked straight away for 100 ingot.
        Assert.Equal(ingot - 100, PlayerManager.currRecord.Ingot);
        Assert.True(Shows("装  备"));
        Simulation.Pause(true);
        // The saved costume state is read with the game paused and must contain all three entries
        // below.
        string state = PlayerPrefs.GetString(RecordId.FASHION_STATE);
        Assert.Contains("2,2,2,2,1", state);
        Assert.Contains("2,1,1,1,0", state);
        Assert.Contains("0,2,1,1,0", state);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_stage_is_chosen_entered_and_cleared_its_rewards_granted_the_next_stage_opened_and_the_list_left_for_the_hub()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int coins = PlayerManager.currRecord.Coins;
        TapAt(1170, 610);
        Assert.True(Shows("第一章 山林匪患"));
        Assert.True(Shows("尚未开启"));                   // 1-2 锁住
        TapAt(640, 640);
        TapAt(910, 235);
        Assert.True(Shows("首次三星通关奖励"));           // 关卡信息
        TapAt(640, 598);
        Simulation.Frames(60);
        Assert.True(Shows("波数1/2"));
        AttackUntil("Label", "挑战成功");

        Assert.True(Shows("挑战成功"));
        Assert.Equal(coins + 2600, PlayerManager.currRecord.Coins);   // 通关 800 + 首次三星 1500 + 6 只怪的掉落各 50
        // The saved stage state now has the entry 102,0 beside 101,3, and the list no longer shows
        // 尚未开启.
        Assert.Contains("101,3|102,0", PlayerPrefs.GetString(RecordId.SCENE_STATE));
        TapButton("返回主城");
        Simulation.Frames(30);
        TapAt(1170, 610);
        Assert.False(Shows("尚未开启"));
        Assert.True(Shows("再战"));                       // 已通关的 1-1
        TapButton("[UI/ui_zuobiaofang_up]");              // 上一章
        Assert.True(Shows("序章 初入江湖"));
        Assert.True(Shows("新手试炼"));
        TapButton("[UI/ui_zuobiaofang_up]");              // 第一章之前没有上一章
        Assert.True(Shows("序章 初入江湖"));
        TapAt(995, 116);                                  // 下一章
        Assert.True(Shows("第一章 山林匪患"));
        TapButton("[UI/ui_fanhui_up]");                   // 返回主城
        // The back button closes the stage list itself and leaves the hub's button texture drawn.
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ChooseFubenGUI));
        Assert.True(Shows("[UI/ui_zjm_chuzheng_up]"));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Experience_from_a_stage_levels_the_player_up_and_the_attribute_screen_shows_level_and_power()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        // TotalScore is read before the stage so the rise from levelling can be checked.
        int score = PlayerManager.TotalScore;
        ClearFirstStageFromHub();
        TapButton("返回主城");
        Simulation.Frames(30);

        // Clearing 1-1 for the first time brings the player to level 3, and the saved attribute
        // data begins with 1,3,.
        Assert.Equal(3, PlayerManager.player.Level);
        Assert.True(PlayerManager.TotalScore > score);
        Assert.StartsWith("1,3,", PlayerPrefs.GetString(RecordId.PLAYER_ATTR_DATA));
        TapAt(640, 350);                    // 角色模型
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_PlayerAttrGUI));
        Assert.True(Shows("Lv.3"));
        // The attribute screen draws the same total score the manager holds.
        Assert.True(Shows(PlayerManager.TotalScore.ToString()));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Missions_fed_by_a_level_up_and_a_cleared_stage_are_claimed_and_the_daily_one_resets_the_next_day()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        ClearFirstStageFromHub();
        TapButton("返回主城");
        Simulation.Frames(30);
        // Counts are read after the stage and the return, so the checks below see only the mission
        // rewards.
        int books = PropsManager.GetPropsCount(1003);
        int coins = PlayerManager.currRecord.Coins;
        OpenAwards();
        TapAt(480, 135);                    // 每日任务
        Assert.True(Shows("角色提升1级"));
        TapAt(1015, 570);                   // 角色成长：领取
        // The daily growth mission's claim gives 2 of prop 1003, and its button, the last button
        // drawn at y 540, turns to 已领取.
        Assert.Equal(books + 2, PropsManager.GetPropsCount(1003));
        Assert.Equal("已领取", Simulation.Drawn.Last(d => d.Kind == "Button" && d.Rect.y == 540).Text);

        TapAt(690, 135);                    // 成就
        Assert.True(Shows("<color=green>3</color>/3"));    // 角色达到3级
        TapAt(1015, 420);                   // 闯关先锋：通关山林小道
        // Claiming the achievement for 1-1 gives 3000 coins and moves it on to its next target.
        Assert.Equal(coins + 3000, PlayerManager.currRecord.Coins);
        Assert.True(Shows("通关山贼营寨"));
        Simulation.Pause(true);
        // After pausing, the saved daily mission state holds 3,2,1.
        Assert.Contains("3,2,1", PlayerPrefs.GetString(RecordId.DAY_MISSION_STATE));
        Assert.Empty(Simulation.Exceptions);

        // A restart on the same day: the claim is still shown as made and the achievement shows
        // its next target.
        RunFresh(nameof(DailyMissionOfToday));
        // LAST_EXIT_TIME is moved a day back and saved before the second restart, so that game
        // starts as on the next day and resets the daily mission.
        PlayerPrefs.SetString(RecordId.LAST_EXIT_TIME, DateTime.Now.AddDays(-1).ToString());
        PlayerPrefs.Save();
        RunFresh(nameof(DailyMissionOfTheNextDay));
    }

    /// <summary>
    /// Used by both restarts: enters the hub, opens the awards screen and then its daily tab.
    /// </summary>
    static void OpenDailyMissionsAfterRestart()
    {
        EnterHub();
        OpenAwards();
        TapAt(480, 135);
    }

    public void DailyMissionOfToday()
    {
        OpenDailyMissionsAfterRestart();
        Assert.Equal("已领取", Simulation.Drawn.Last(d => d.Kind == "Button" && d.Rect.y == 540).Text);
        TapAt(690, 135);                    // 成就：闯关先锋的下一档
        Assert.True(Shows("<color=red>山贼营寨</color>"));
    }

    public void DailyMissionOfTheNextDay()
    {
        OpenDailyMissionsAfterRestart();
        // On the new day the same button reads 未能领取 and the growth mission's progress is back to 0
        // of 1.
        Assert.Equal("未能领取", Simulation.Drawn.Last(d => d.Kind == "Button" && d.Rect.y == 540).Text);
        Assert.True(Shows("<color=red>0</color>/1"));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_skill_learnt_from_a_mission_award_is_upgraded_to_its_max_level()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        OpenSkills();
        TapAt(790, 180);                    // 旋风斩
        // Before the award the skill is not learnt and shows how to learn it.
        Assert.True(Shows("使用道具「秘籍·旋风斩」习得"));
        BackToHub();
        ClearFirstStageFromHub();
        TapButton("返回主城");
        Simulation.Frames(30);
        OpenAwards();
        TapAt(690, 135);
        TapAt(1015, 420);                   // 闯关先锋的奖励含秘籍·旋风斩
        Simulation.Frames(60);
        BackToHub();

        // Prop 1003 is counted after the award, so only the two upgrades' cost is checked.
        int books = PropsManager.GetPropsCount(1003);
        OpenSkills();
        TapAt(790, 180);
        Assert.False(Shows("使用道具「秘籍·旋风斩」习得"));
        TapLabel("升   级");
        Assert.True(Shows("升级成功"));
        Simulation.Frames(60);
        TapLabel("升   级");
        Simulation.Frames(60);
        Assert.True(Shows("已满级"));
        Assert.True(Shows("Lv.3"));
        // The two upgrades up to max level 3 took 6 of prop 1003 in all.
        Assert.Equal(books - 6, PropsManager.GetPropsCount(1003));
        Simulation.Pause(true);
        Assert.Contains("104,1,3", PlayerPrefs.GetString(RecordId.SKILL_STATE));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void After_the_free_dig_a_dig_costs_ingot_ten_digs_list_ten_goods_and_a_dig_short_of_ingot_is_refused()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        OpenDig();
        TapButton("免费");
        Simulation.Frames(60);
        // Read after the free dig, so the checks below count only paid digs.
        int ingot = PlayerManager.currRecord.Ingot;
        TapAt(440, 525);                    // 挖宝一次
        Assert.Equal(ingot - 20, PlayerManager.currRecord.Ingot);
        // The saved single-dig count is 2, the free dig included.
        Assert.Equal(2, PlayerPrefs.GetInt(RecordId.ONE_DIG_TIME));
        Simulation.Frames(60);
        TapAt(840, 525);                    // 挖宝十次
        Assert.True(Shows("恭喜,获得物品"));
        // The last drawn label containing X lists one good per line, so ten digs give ten lines.
        Assert.Equal(10, Simulation.Drawn.Last(d => d.Kind == "Label" && d.Text.Contains("X")).Text.Split('\n').Length);
        // Both buys together cost 200: 20 for one dig and 180 for ten.
        Assert.Equal(ingot - 200, PlayerManager.currRecord.Ingot);
        Assert.Equal(1, PlayerPrefs.GetInt(RecordId.TEN_DIG_TIME));

        BackToHub();
        OpenDig();
        TapAt(440, 525);
        Assert.True(Shows("需求元宝不足,自动前往购买!"));
        // With too little ingot left, a single dig is refused and both ingot and the saved count
        // stay as they were.
        Assert.Equal(ingot - 200, PlayerManager.currRecord.Ingot);
        Assert.Equal(2, PlayerPrefs.GetInt(RecordId.ONE_DIG_TIME));
        Assert.Empty(Simulation.Exceptions);
    }

    /// <summary>From the hub into stage 1-1, where the player falls and gives up; the gift offered then is closed.</summary>
    static void FailStage101FromHub()
    {
        EnterFirstStageFromHub();
        DieInStage();
        TapButton("放  弃");
        BackToHub();                        // 失败后的礼包
    }

    [Fact]
    public void After_a_failed_stage_the_power_up_screen_opens_its_tabs_and_closes_into_the_hub()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        FailStage101FromHub();
        Assert.True(Shows("挑战失败"));
        TapButton("提升战力");
        Simulation.Frames(10);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_ActivityMainGUI));
        Assert.True(Shows("铁刀"));
        TapAt(30, 475);                     // 技能页
        Assert.True(Shows("剑气斩"));
        Assert.True(Shows("升   级"));
        PropsManager.HandleUseProps(1003, PropsManager.GetPropsCount(1003));
        Simulation.Frames(2);
        Assert.True(Shows("获   取"));        // 秘籍用完，升级换成获取；再得两本又能升级
        Props[] extra = null;
        PropsManager.HandleGetProps(ref extra, 1003, 2);
        Simulation.Frames(2);
        Assert.True(Shows("升   级"));
        // Closing the power-up screen lands in the hub, where the store opens at once.
        TapAt(1250, 78);                    // 关闭
        Simulation.Frames(5);
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_ActivityMainGUI));
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MainGUI));
        OpenStore();
        Assert.True(Shows("商  城"));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Again_on_a_failed_stage_plays_the_stage_once_more()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        FailStage101FromHub();
        TapButton("再来一次");
        // 150 frames let the retried stage load; after them the result screen is gone and wave 1
        // of 2 shows.
        Simulation.Frames(150);
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_CompleteFubenGUI));
        Assert.True(Shows("波数1/2"));
        Assert.False(Shows("挑战失败"));
        // The player's hp is above 1 again in the new attempt.
        Assert.True(SceneManager.sceneCore.LocalPlayerUnit.CombatPart.iCurrHp > 1);
        Assert.Empty(Simulation.Exceptions);
    }
}
