/*
 * Checks the hub and its settings screen for a returning player. Each hub button should open its
 * screen, and a mark should follow its button when the column shifts. Music and sound switched off
 * should stay off after a restart, and the notice, disclaimer and exit confirmation should show. A
 * gift code should reach a local GameServer, or report a server error when there is none. Each
 * test hands a method name to InHub, which saves a cleared guide stage and reruns that method in a
 * restarted game.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HubTests : Frames
{
    [Fact]
    public void Each_hub_button_opens_its_screen()
    {
        if (Fresh()) return;
        InHub(nameof(EachHubButtonOpensItsScreen));
    }

    public void EachHubButtonOpensItsScreen()
    {
        EnterHub();
        // These two buttons open no screen yet, only a tip. The tip is closed through guiManager,
        // and two frames are run so it no longer covers the next tap.
        foreach (string closed in new[] { "[UI/ui_zjm_jingji]", "[UI/ui_zjm_shijieboss]" })
        {
            TapDrawn("Texture", closed);
            Assert.True(Shows("Label", "暂未开放,敬请期待!"), closed);
            Control.guiManager.CloseGUI(GUIDef.GUI_TipsInfoGUI);
            Simulation.Frames(2);
        }
        // Each entry gives the drawn kind, the art text and the GUIDef screen that should open.
        // The VIP and limited-time gift buttons both open GiftGUI.
        var buttons = new (string kind, string art, int screen)[]
        {
            ("Texture", "[UI/ui_zjm_fabao]", GUIDef.GUI_FashionHeadGUI),
            ("Texture", "[UI/ui_zjm_zhanpao]", GUIDef.GUI_FashionClothGUI),
            ("Texture", "[UI/ui_zjm_wuqi]", GUIDef.GUI_FashionWeaponGUI),
            ("Texture", "[UI/ui_zjm_jineng]", GUIDef.GUI_SkillGUI),
            ("Texture", "[UI/ui_zjm_chongwu]", GUIDef.GUI_PetGUI),
            ("Texture", "[UI/ui_zjm_jiangli]", GUIDef.GUI_AwardGUI),
            ("Texture", "[UI/ui_zjm_shangcheng]", GUIDef.GUI_StoreGUI),
            ("Texture", "[UI/ui_zjm_wabao]", GUIDef.GUI_DigGUI),
            ("Texture", "[UI/ui_zjm_vip]", GUIDef.GUI_GiftGUI),
            ("Texture", "[UI/ui_zjm_xianshilibao]", GUIDef.GUI_GiftGUI),
            ("Button", "[UI/ui_zjm_shezhi]", GUIDef.GUI_SetupGUI),
            ("Button", "[UI/ui_zjm_chuzheng_up]", GUIDef.GUI_ChooseFubenGUI),
        };
        foreach (var b in buttons)
        {
            TapDrawn(b.kind, b.art);
            // The art text is the assertion message, so a failure names the button.
            Assert.True(Control.guiManager.FindGUI(b.screen) != null, b.art);
            // Closing the screen and running two frames redraws the hub before the next button is
            // tapped.
            Control.guiManager.CloseGUI(b.screen);
            Simulation.Frames(2);
        }
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MainGUI));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_mark_stays_on_its_button_when_the_left_column_moves_up()
    {
        if (Fresh()) return;
        InHub(nameof(AMarkStaysOnItsButtonWhenTheLeftColumnMovesUp));
    }

    public void AMarkStaysOnItsButtonWhenTheLeftColumnMovesUp()
    {
        EnterHub();
        // Buying VIP_GIFT takes the VIP button off the hub (435), so the left column moves up.
        // ShowInfoGUI is closed first so the hub is drawn uncovered.
        Paid(StoreManager.VIP_GIFT);
        Control.guiManager.CloseGUI(GUIDef.GUI_ShowInfoGUI);
        Simulation.Frames(2);

        Assert.False(Shows("Texture", "[UI/ui_zjm_vip]"));
        Rect dig = Simulation.Drawn.Single(r => r.Text == "[UI/ui_zjm_wabao]").Rect;
        // The mark must sit 80 px right of and 4 px above the dig button, 28 px square. For
        // example, dig at (20, 300) puts the mark at (100, 296).
        Assert.Contains(Simulation.Drawn, r => r.Text == "[UI/ui_zjm_tishi]" && r.Rect.Equals(new Rect(dig.x + 80, dig.y - 4, 28, 28)));
    }

    [Fact]
    public void Settings_from_the_hub_switch_music_and_sound_off_for_good()
    {
        if (Fresh()) return;
        InHub(nameof(SettingsFromTheHubSwitchMusicAndSoundOff));
        RunFresh(nameof(SettingsStayOffAfterARestart));
    }

    public void SettingsFromTheHubSwitchMusicAndSoundOff()
    {
        EnterHub();
        TapButton("[UI/ui_zjm_shezhi]");
        // Two check marks are drawn at first, and both are tapped off below.
        Assert.Equal(2, Simulation.Drawn.Count(r => r.Text == "[UI/ui_shezhi_gou]"));
        Drawn("Label", "我的ID：");
        Drawn("Label", Config.DEVICE_ID);

        // ToArray takes the rects before tapping, because every frame replaces Simulation.Drawn.
        // Each tap goes to a check's centre.
        foreach (Rect check in Simulation.Drawn.Where(r => r.Text == "[UI/ui_shezhi_gou]").Select(r => r.Rect).ToArray())
        {
            Simulation.Tap(check.x + check.width / 2, check.y + check.height / 2);
            Simulation.Frames(2);
        }
        Assert.DoesNotContain(Simulation.Drawn, r => r.Text == "[UI/ui_shezhi_gou]");
        // Switching both off mutes every AudioSource under the audio manager.
        Assert.All(Control.audioManager.gameObject.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MainGUI));

        TapButton("[UI/ui_fbjm_guanbi]");
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_SetupGUI));
        Drawn("Button", "[UI/ui_zjm_chuzheng_up]");
    }

    /// <summary>
    /// After the restart, the sources are still muted and the settings screen draws no check marks.
    /// </summary>
    public void SettingsStayOffAfterARestart()
    {
        EnterHub();
        Assert.All(Control.audioManager.gameObject.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.mute));
        TapButton("[UI/ui_zjm_shezhi]");
        Assert.DoesNotContain(Simulation.Drawn, r => r.Text == "[UI/ui_shezhi_gou]");
    }
}

public class SettingsTests : Frames
{
    private static void OpenSettings()
    {
        EnterHub();
        TapButton("[UI/ui_zjm_shezhi]");
    }

    /// <summary>Types a code and taps 兑换 once the start's login request is answered (one request at a time).</summary>
    private static void TypeCode(string code)
    {
        System.Threading.Thread.Sleep(1000);
        // Single fails unless the screen draws exactly one text field. The tap 5 px inside its
        // corner carries the code as typed text.
        Rect field = Simulation.Drawn.Single(r => r.Kind == "TextField").Rect;
        Simulation.Tap(field.x + 5, field.y + 5, code);
        Simulation.Frames(2);
        TapButton("兑   换");
    }

    [Fact]
    public void Settings_show_the_notice_and_the_disclaimer()
    {
        if (Fresh()) return;
        InHub(nameof(SettingsShowTheNoticeAndTheDisclaimer));
    }

    public void SettingsShowTheNoticeAndTheDisclaimer()
    {
        OpenSettings();
        TapButton("游戏公告");
        Drawn("Label", "欢迎来到江湖！每日登录可领取签到奖励。");
        Rect close = Simulation.Drawn.Last(r => r.Text == "[UI/ui_fbjm_guanbi]").Rect;
        Simulation.Tap(close.xMax - 5, close.yMax - 5);
        Simulation.Frames(2);
        TapDrawn("Label", "免责声明");
        Drawn("Label", "本游戏为单机游戏，所有数据保存在本机。");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_SetupGUI));
    }

    [Fact]
    public void A_gift_code_reaches_the_game_server_which_answers_invalid_and_an_empty_one_is_not_sent()
    {
        if (Fresh()) return;
        InHub(nameof(AGiftCodeReachesTheGameServer));
    }

    public void AGiftCodeReachesTheGameServer()
    {
        GameServer server = new GameServer(Simulation.ResourcesPath);
        server.Start();
        try
        {
            OpenSettings();
            // With the field empty, the warning shows. The single-request assertion at 542 shows
            // that no request was sent for it.
            TapButton("兑   换");
            Assert.True(Shows("Label", "输入内容不能为空"));
            // Seventy frames pass before the code is typed.
            Simulation.Frames(70);

            TypeCode("VIP888");
            System.Threading.Thread.Sleep(300);             // 应答在下一帧之前到达
            FramesUntil(() => Shows("Label", "无效兑换码"));
            Assert.True(Shows("Label", "无效兑换码"));
            Simulation.Frames(2);
            Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_WaitForReqGUI));
            // The server's threads add to Requests, so it is read under its lock. The request body
            // must carry the typed code.
            lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("use_sncode/") && r.Contains("\"sncode\":\"VIP888\""));
            // Only one use_sncode request is counted, so the empty attempt sent nothing.
            lock (server.Requests) Assert.Single(server.Requests, r => r.StartsWith("use_sncode/"));
        }
        finally
        {
            // The server is stopped even when an assertion above throws.
            server.Stop();
        }
    }

    [Fact]
    public void A_gift_code_without_a_server_tells_of_the_server_error()
    {
        if (Fresh()) return;
        InHub(nameof(AGiftCodeWithoutAServer));
    }

    public void AGiftCodeWithoutAServer()
    {
        OpenSettings();
        TypeCode("VIP888");
        // With no server listening, the request fails and the error label shows within
        // FramesUntil's 5 s limit.
        FramesUntil(() => Shows("Label", "服务器错误"));
        Assert.True(Shows("Label", "服务器错误"));
    }

    [Fact]
    public void A_robot_request_without_a_server_closes_its_wait_dialog()
    {
        if (Fresh()) return;
        StartBehindCheck();
        // Waits for the start's own request to finish first, since only one request runs at a
        // time.
        FramesUntil(() => !Control.netManager.isReq);
        Control.netManager.GetRobotIds("\"1\":2");
        System.Threading.Thread.Sleep(300);
        Simulation.Frames(2);
        // With 50 ms of real time per frame, the 5 s limit covers about 100 frames.
        FramesUntil(() => Control.guiManager.FindGUI(GUIDef.GUI_WaitForReqGUI) == null, 50);   // 应答关掉等待框，远在它 30 秒超时之前
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_WaitForReqGUI));
    }

    [Fact]
    public void Exit_asks_first_and_quits_on_OK()
    {
        if (Fresh()) return;
        InHub(nameof(ExitAsksFirstAndQuitsOnOK));
    }

    public void ExitAsksFirstAndQuitsOnOK()
    {
        OpenSettings();
        TapButton("退出游戏");
        Drawn("Label", "确定要离开游戏?");
        Assert.False(Simulation.QuitRequested);
        // 确定 reaches into the code field under the question: tap its lower part
        Rect ok = Drawn("Button", "确定").Rect;
        // Tapping 8 px above the button's bottom edge.
        Simulation.Tap(ok.x + ok.width / 2, ok.yMax - 8);
        Simulation.Frames(2);
        Assert.True(Simulation.QuitRequested);
    }
}
