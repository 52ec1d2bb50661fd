/*
 * Checks that a start without StartBehindCheck stops at the licence notice and quits on OK. Also
 * checks that shared image sets are freed only when their last Load(true) is matched by a
 * Load(false).
 */
using UnityEngine;
using Xunit;

public class StartTests : Frames
{
    [Fact]
    public void The_started_game_stops_at_the_licence_notice_and_quits_on_OK()
    {
        if (Fresh()) return;
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frames(10);

        Assert.Equal(Control.STATUS_NOT_COA, Control.gameStatus);
        Drawn("Label", "你运行的是破解版游戏，请支持正版游戏！(0)");

        TapButton("确定");
        Assert.True(Simulation.QuitRequested);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Shared_images_stay_loaded_until_their_last_user_frees_them()
    {
        if (Fresh()) return;
        StartBehindCheck();                 // 开始时载入一次公共图片
        CommonTexture2.Load(true);
        CommonIcon.Load(true);
        // CommonTexture2 has the start's load plus this one, so one free leaves it loaded.
        // CommonIcon had no load from the start, so it is freed at once. A second free finally
        // drops CommonTexture2.
        CommonTexture2.Load(false);
        CommonIcon.Load(false);
        Assert.NotNull(CommonTexture2.PropsColorBGSquare);
        Assert.Null(CommonIcon.EconomicIcon);
        CommonTexture2.Load(false);
        Assert.Null(CommonTexture2.PropsColorBGSquare);
    }
}
