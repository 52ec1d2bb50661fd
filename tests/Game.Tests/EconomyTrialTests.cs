/*
 * Enters stage 1-2 for the first time and takes the guide pack's free trial. It checks that the
 * trial costume is worn only during the stage, with no purchase, no ingot spent and no costume
 * state saved.
 */
using UnityEngine;
using Xunit;

public class EconomyTrialTests : Frames
{
    [Fact]
    public void A_guide_opens_a_pack_for_free_trial_in_a_stage_and_its_costume_is_worn_there_only_nothing_bought()
    {
        if (Fresh()) return;
        EnterFirstStage();
        ClearFirstStageToSecond();
        int ingot = PlayerManager.currRecord.Ingot;
        string fashions = PlayerPrefs.GetString(RecordId.FASHION_STATE);
        // 第一次进入1-2时打开新手礼包(2)的试用界面；礼包试用青云衫
        Assert.True(Shows("[big_libao_xinshou]"));
        Assert.Equal("yf_nan01", PlayerManager.playerState.elements["yf"].strAssetBundleName);

        TapDrawn("Label", "免费试用", 150);
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_GiftGUI));
        Assert.Equal("yf_nan02", PlayerManager.playerState.elements["yf"].strAssetBundleName);
        Assert.Equal(102, SceneManager.sceneCore.iBaseId);

        AttackUntil("Texture", "[big_libao_chongwu]", 100);
        TapButton("[UI/ui_fbjm_guanbi]");
        TapButton("返回主城");
        Simulation.Frames(90);
        // Back in the hub, the player's own costume is yf_nan01 again, read from
        // PlayerManager.player rather than the playerState used in the stage.
        Assert.Equal("yf_nan01", PlayerManager.player.elements["yf"].strAssetBundleName);
        Assert.Equal(0, StoreManager.GetStoreById(2).iHadBuyTime);
        Assert.Equal(ingot, PlayerManager.currRecord.Ingot);
        Assert.Equal(fashions, PlayerPrefs.GetString(RecordId.FASHION_STATE));
        Assert.Empty(Simulation.Exceptions);
    }
}
