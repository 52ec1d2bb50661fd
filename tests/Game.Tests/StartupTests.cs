using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : Frames
{
    [Fact]
    public void New_player_taps_start_sees_the_story_and_the_guide_stage_goes_live()
    {
        if (Fresh()) return;
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frame();
        Control.gameStatus = Control.STATUS_INIT2;
        Simulation.Frames(5);
        Assert.False(Control.isHadRecord);

        TapButton(StartButton);
        Simulation.Frames(30);
        Assert.True(Shows("Label", "千年之前，魔族破开天门，九州陷入战火。"));
        TapButton("跳过");
        Simulation.Frames(30);

        Assert.Equal(Control.STATUS_GAMELOOP, Control.gameStatus);
        Assert.True(Control.isHadBeginGame);
        Drawn("Label", "波数1/1");
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Returning_player_taps_start_and_enters_the_hub()
    {
        if (Fresh()) return;
        StartAndClearGuideStage();
        RunFresh(nameof(ReturningPlayerEntersTheHub));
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
        Assert.Matches(@"^安装：\d+\.\d\dM / \d+\.\d\dM$", size.Text);
        Assert.Contains(Simulation.Drawn, r => r.Kind == "Label" && r.Text.EndsWith("%") && r.Text != "100%");

        Simulation.Frames(30);
        Assert.NotEqual(Control.STATUS_INSTALL, Control.gameStatus);
        Drawn("Button", StartButton);
        string installed = Path.Combine(Application.persistentDataPath, "res", "Data", "ti_scene.dat");
        Assert.Equal(File.ReadAllBytes(Path.Combine(Simulation.ResourcesPath, "Data", "ti_scene.dat")), File.ReadAllBytes(installed));

        RunFresh(nameof(InstalledStartSkipsTheInstall));
    }

    private static void StartInstalling()
    {
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frame();
        Control.gameStatus = Control.STATUS_INIT2;
        Config.enableInstall = true;
        Simulation.Frame();
    }

    public void InstalledStartSkipsTheInstall()
    {
        StartInstalling();
        Assert.NotEqual(Control.STATUS_INSTALL, Control.gameStatus);
        Assert.DoesNotContain(Simulation.Drawn, r => r.Kind == "Label" && r.Text.StartsWith("安装："));
    }

    [Fact]
    public void Version_check_asks_the_game_server_then_the_login_follows()
    {
        if (Fresh()) return;
        GameServer server = new GameServer(Simulation.ResourcesPath);
        server.Start();
        try
        {
            StartCheckingVersion();
            Assert.Equal(Control.STATUS_CHECKVER, Control.gameStatus);
            Assert.True(Shows("Label", "正在检查版本，请稍候..."));
            FramesUntil(() => Control.gameStatus != Control.STATUS_CHECKVER);
            Simulation.Frames(5);
            lock (server.Requests) Assert.Contains(server.Requests, r => r.StartsWith("check_version/"));
            Drawn("Button", StartButton);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void Version_check_without_a_server_still_reaches_the_login()
    {
        if (Fresh()) return;
        StartCheckingVersion();
        FramesUntil(() => Control.gameStatus != Control.STATUS_CHECKVER);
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

    [Fact]
    public void The_record_saved_when_the_app_goes_to_the_background_survives_a_restart()
    {
        if (Fresh()) return;
        StartAndClearGuideStage();
        RunFresh(nameof(EarnAndGoToTheBackground));
        RunFresh(nameof(TheEarningsAreStillThere));
    }

    public void EarnAndGoToTheBackground()
    {
        EnterHub();
        Record record = PlayerManager.currRecord;
        PlayerPrefs.SetInt("test_coins", record.Coins + 500);
        PlayerPrefs.SetInt("test_ingot", record.Ingot + 20);
        record.ModifyCoins(500);
        record.ModifyIngot(20);
        Simulation.Pause(true);
    }

    public void TheEarningsAreStillThere()
    {
        EnterHub();
        Assert.Equal(PlayerPrefs.GetInt("test_coins"), PlayerManager.currRecord.Coins);
        Assert.Equal(PlayerPrefs.GetInt("test_ingot"), PlayerManager.currRecord.Ingot);
        Assert.Contains(ChooseFubenGUI.iGuideScene + ",3", PlayerPrefs.GetString(RecordId.SCENE_STATE));
        Assert.Empty(Simulation.Exceptions);
    }
}
