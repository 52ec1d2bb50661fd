using System.IO;
using UnityEngine;
using Xunit;

public class EconomyTrialTests : Frames
{
    [Fact]
    public void A_guide_opens_a_pack_for_free_trial_in_a_stage_and_its_costume_is_worn_there_only_nothing_bought()
    {
        if (Fresh()) return;
        StartAndClearGuideStage();
        RunFresh(nameof(TrialInStage));
    }

    public void TrialInStage()
    {
        // 进入101关时打开新手礼包(2)的试用界面；礼包试用青云衫
        GuideTriggerTests.OwnTables("1\n1\t2@81#2,1\t1,101\t\t1\n",
            File.ReadAllText(Path.Combine(Simulation.ResourcesPath, "Data", "ti_libao_tankuang.dat")));
        EnterHub();
        int ingot = PlayerManager.currRecord.Ingot;
        string fashions = PlayerPrefs.GetString(RecordId.FASHION_STATE);
        TapDrawn("Button", "[UI/ui_zjm_chuzheng_up]", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 30);
        TapDrawn("Button", "[UI/ui_fbjm_go]", 60);
        Assert.True(Shows("[big_libao_xinshou]"));
        Assert.Equal("yf_nan01", PlayerManager.playerState.elements["yf"].strAssetBundleName);

        TapDrawn("Label", "免费试用", 150);
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.Equal("yf_nan02", PlayerManager.playerState.elements["yf"].strAssetBundleName);
        Assert.Equal(101, SceneManager.sceneCore.iBaseId);

        AttackUntil("Label", "挑战成功", 200);
        TapButton("返回主城");
        Simulation.Frames(90);
        Assert.Equal("yf_nan01", PlayerManager.player.elements["yf"].strAssetBundleName);
        Assert.Equal(0, StoreManager.GetStoreById(2).iHadBuyTime);
        Assert.Equal(ingot, PlayerManager.currRecord.Ingot);
        Assert.Equal(fashions, PlayerPrefs.GetString(RecordId.FASHION_STATE));
        Assert.Empty(Simulation.Exceptions);
    }
}
