/*
 * Checks the start sequence. A new player sees the story and reaches the guide stage, and a
 * returning player reaches the hub. An install copies the packaged resources, and an update
 * fetches files from a local GameServer. A version check with no server still reaches the login.
 * RecordTests then checks saving on pause and reading every record key back. The install and
 * update paths are reached by letting Control's first frame run, then forcing STATUS_INIT2 and
 * setting a Config flag before the next frame.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StartupTests : Frames
{
    [Fact]
    public void New_player_taps_start_sees_the_story_and_the_guide_stage_goes_live()
    {
        if (Fresh()) return;
        StartBehindCheck();
        // A fresh start has no record, so tapping start leads to the story rather than the hub.
        Assert.False(Control.isHadRecord);

        TapButton(StartButton);
        Simulation.Frames(30);
        Assert.True(Shows("Label", "千年之前，魔族破开天门，九州陷入战火。"));
        TapButton("跳过");
        Simulation.Frames(30);

        Assert.Equal(Control.STATUS_GAMELOOP, Control.gameStatus);
        Assert.True(Control.isHadBeginGame);
        // The wave label is drawn once the guide stage is live.
        Drawn("Label", "波数1/1");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Returning_player_taps_start_and_enters_the_hub()
    {
        if (Fresh()) return;
        InHub(nameof(ReturningPlayerEntersTheHub));
    }

    public void ReturningPlayerEntersTheHub()
    {
        EnterHub();
        Assert.True(Control.isHadRecord);
        Assert.Equal(Control.STATUS_GAMELOOP, Control.gameStatus);
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MainGUI));
        Drawn("Texture", "[UI/ui_zjm_beijing]");
        Drawn("Button", "[UI/ui_zjm_chuzheng_up]");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Install_copies_the_packaged_resources_with_its_progress_then_the_login_follows_and_a_restart_skips_it()
    {
        if (Fresh()) return;
        StartInstalling();
        Assert.Equal(Control.STATUS_INSTALL, Control.gameStatus);
        Assert.True(Shows("Label", "正在安装资源，不会产生网络流量，请稍候..."));
        GuiRecord size = Simulation.Drawn.Single(r => r.Kind == "Label" && r.Text.StartsWith("安装："));
        // The size label reads, for example, 安装：1.25M / 3.00M. A percentage below 100% shows the
        // copy caught midway.
        Assert.Matches(@"^安装：\d+\.\d\dM / \d+\.\d\dM$", size.Text);
        Assert.Contains(Simulation.Drawn, r => r.Kind == "Label" && r.Text.EndsWith("%") && r.Text != "100%");

        Simulation.Frames(30);
        Assert.NotEqual(Control.STATUS_INSTALL, Control.gameStatus);
        Drawn("Button", StartButton);
        string installed = Path.Combine(Application.persistentDataPath, "res", "Data", "ti_scene.dat");
        // The installed copy must match the packaged file byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Simulation.ResourcesPath, "Data", "ti_scene.dat")), File.ReadAllBytes(installed));

        RunFresh(nameof(InstalledStartSkipsTheInstall));
    }

    private static void StartInstalling()
    {
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frame();
        // The state is forced after Control's first frame, so the next frame enters the install
        // when enableInstall is set.
        Control.gameStatus = Control.STATUS_INIT2;
        Config.enableInstall = true;
        Simulation.Frame();
    }

    public void InstalledStartSkipsTheInstall()
    {
        StartInstalling();
        // After the restart the files are already installed, so no size label is drawn.
        Assert.NotEqual(Control.STATUS_INSTALL, Control.gameStatus);
        Assert.DoesNotContain(Simulation.Drawn, r => r.Kind == "Label" && r.Text.StartsWith("安装："));
    }

    [Fact]
    public void Installed_resources_open_the_guide_stages_scene()
    {
        if (Fresh()) return;
        // CopyResources swaps the config lines with these keys. The guide stage's scene must then
        // load from the installed resources.
        Simulation.ResourcesPath = CopyResources("client", "install=1", "external_res=1");
        EnterGuideStageAsNewPlayer();
        Assert.Equal("cj_xinshoucun", Application.loadedLevelName);
        Drawn("Label", "波数1/1");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Update_fetches_the_newer_versions_files_with_its_progress_then_the_login_follows_and_a_restart_fetches_nothing()
    {
        if (Fresh()) return;
        // The served copy claims version 1.0.1. Its file count is the total the progress label
        // must show, as in （3/120）.
        string served = CopyResources("served", "version=1.0.1");
        string[] files = Directory.GetFiles(served, "*", SearchOption.AllDirectories);
        GameServer server = new GameServer(served);
        server.Start();
        try
        {
            StartUpdating();
            System.Predicate<GuiRecord> progress = r => r.Kind == "Label" && Regex.IsMatch(r.Text, @"^正在更新资源，请稍候\.\.\.（\d+/" + files.Length + "）$");
            FramesUntil(() => Simulation.Drawn.Exists(progress));
            Assert.Contains(Simulation.Drawn, progress);
            LoginFollowsTheCheck();
            Assert.Equal("1.0.1", PlayerPrefs.GetString(UpdateManager.KEY_RES_VERSION));
            Assert.All(files, f => Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "res", Path.GetRelativePath(served, f)))));

            int fetched;
            // Requests are counted before the restart, so Skip(fetched) looks only at the second
            // run's requests.
            lock (server.Requests) fetched = server.Requests.Count;
            RunFresh(nameof(RestartOnTheNewVersionFetchesNothing));
            lock (server.Requests)
            {
                // The restart reports 1.0.1 and fetches no res/ files.
                Assert.Contains(server.Requests.Skip(fetched), r => r.StartsWith("check_version/ kwargs={\"version\":\"1.0.1\""));
                Assert.DoesNotContain(server.Requests.Skip(fetched), r => r.StartsWith("res/"));
            }
        }
        finally
        {
            server.Stop();
        }
    }

    public void RestartOnTheNewVersionFetchesNothing()
    {
        StartUpdating();
        LoginFollowsTheCheck();
    }

    private static void StartUpdating()
    {
        Simulation.ResourcesPath = CopyResources("client", "update=1", "external_res=1");
        StartCheckingVersion();
    }

    [Fact]
    public void Version_check_without_a_server_still_reaches_the_login()
    {
        if (Fresh()) return;
        StartCheckingVersion();
        LoginFollowsTheCheck();
    }

    private static void LoginFollowsTheCheck()
    {
        // Waits until the game has left both the version check and the update before looking for
        // the start button.
        FramesUntil(() => Control.gameStatus != Control.STATUS_CHECKVER && Control.gameStatus != Control.STATUS_UPDATEVER);
        Simulation.Frames(5);
        Drawn("Button", StartButton);
        Assert.Empty(Simulation.Exceptions);
    }

    private static void StartCheckingVersion()
    {
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frame();
        Control.gameStatus = Control.STATUS_INIT2;
        Config.enableUpdate = true;
        Simulation.Frame();
    }
}

public class RecordTests : Frames
{
    [Fact]
    public void Going_to_the_background_in_a_stage_opens_one_pause_screen_and_saves_the_record()
    {
        if (Fresh()) return;
        EnterFirstStage();
        // The record has no 4,1 before the pause.
        Assert.DoesNotContain("4,1", PlayerPrefs.GetString(RecordId.GUIDE_STATE));

        Simulation.Pause(true);
        // Two pause calls in a row must still open only one pause screen.
        Simulation.Pause(true);
        Simulation.Frames(2);
        string clock = Simulation.Drawn.Single(d => d.Kind == "Label" && d.Text.StartsWith("00:")).Text;
        // The clock label is the same 60 frames later, so the stage's time stops while paused.
        Simulation.Frames(60);
        Drawn("Label", "游戏暂停");
        Drawn("Label", clock);
        // The pause has written the record.
        Assert.Contains("3,1|4,1", PlayerPrefs.GetString(RecordId.GUIDE_STATE));

        Simulation.Pause(false);
        TapButton("继续游戏");
        Assert.False(Control.IsPause);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Every_systems_state_is_read_back_after_a_restart()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        var before = SavedRecord();
        OpenStore();
        TapButton("碎  片");
        BuyInStore("狐狸碎片");
        Simulation.Frames(60);
        BackToHub();
        OpenPets();
        TapLabel("获  得");
        Simulation.Frames(30);
        BackToHub();
        OpenSkills();
        TapLabel("升   级");
        Simulation.Frames(70);
        BackToHub();
        OpenDig();
        TapButton("免费");
        Simulation.Frames(70);
        BackToHub();
        OpenAwards();
        TapLabel("领  取");
        Simulation.Frames(70);
        TapDrawn("Button", "[UI/ui_hdjm_renwu_up]");
        TapDrawn("Button", "领  取", 70);
        TapDrawn("Button", "[UI/ui_hdjm_chengjiu_up]");
        TapDrawn("Button", "领  取", 70);
        BackToHub();
        TapDrawn("Texture", "[UI/ui_zjm_zhanpao]");
        TapDrawn("Texture", "[UI/ui_szjm_shengji_up]");
        TapLabel("升   级");
        Simulation.Frames(70);
        BackToHub();
        Simulation.Pause(true);

        var after = SavedRecord();
        string[] systems = { RecordId.PROPS_STATE, RecordId.FASHION_STATE, RecordId.PET_STATE, RecordId.SKILL_STATE, RecordId.STORE_STATE,
            RecordId.ONE_DIG_TIME, RecordId.DAY_MISSION_STATE, RecordId.ACHIEVEMENT_STATE, RecordId.LOGIN_DAY, "coins", "ingot" };
        // Each listed key must differ from its value before the actions above. That shows every
        // system's action reached the saved record.
        Assert.All(systems, k => Assert.NotEqual(before[k], after[k]));
        Assert.Contains("1,1", after[RecordId.GUIDE_STATE]);
        RunFresh(nameof(EveryStateIsReadBack));
    }

    /// <summary>After a restart: the record written from what the game read back is the record it read.</summary>
    public void EveryStateIsReadBack()
    {
        // The record the first run left. Entering the hub reads it in; every key except
        // IS_EXIST_RECORD is then blanked, so the pause can only write back what the game holds in
        // memory.
        var saved = SavedRecord();
        EnterHub();
        foreach (var f in typeof(RecordId).GetFields())
            if ((string)f.GetValue(null) != RecordId.IS_EXIST_RECORD) PlayerPrefs.SetString((string)f.GetValue(null), "");
        Simulation.Pause(true);
        Assert.Equal(saved, SavedRecord());
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Coins_from_the_loading_box_join_that_stages_award_only_and_pickups_show_their_banner()
    {
        if (Fresh()) return;
        EnterFirstStage();
        int box = 0;
        for (int load = 0; load < 2; load++)            // 重新开始：再次载入，宝箱重新计数
        {
            TapDrawn("Button", "[UI/ui_zhanting_up]", 10);
            TapButton("重新开始");
            TapButton("确定");
            TapDrawn("Texture", "[UI/ui_jiazai_baoxiang]", 1);
            // The loading box's coins come from the last label starting with +, between 1 and 9.
            // Only the last restart's box counts.
            box = int.Parse(Simulation.Drawn.Last(d => d.Kind == "Label" && d.Text.StartsWith("+")).Text.Substring(1));
            Assert.InRange(box, 1, 9);
            Simulation.Frames(120);
        }

        // Up to 60 attacks, until the banner for a 50-coin pickup shows.
        for (int i = 0; i < 60 && !Shows("Label", "<color=#ffd933>获得　</color><color=#33e633>铜钱 x50</color>"); i++)
            TapDrawn("Texture", "[UI/ui_zd_gongji]", 10);
        Assert.True(Shows("Label", "<color=#ffd933>获得　</color><color=#33e633>铜钱 x50</color>"));
        int coins = PlayerManager.currRecord.Coins;
        int award = ClearStageForCoins();
        int drops = Control.sceneManager.DropProps.Where(p => p.iTempleteId == 2).Sum(p => p.iCurrStack);
        // For example, drops of 120 and a box of 5 give an award of 800 + 1500 + 120 + 5 = 2425.
        Assert.Equal(800 + 1500 + drops + box, award);           // 通关奖励 + 首次三星 + 掉落 + 本次宝箱
        Assert.Equal(coins + award, PlayerManager.currRecord.Coins);
        Assert.Empty(Simulation.Exceptions);
    }
}
