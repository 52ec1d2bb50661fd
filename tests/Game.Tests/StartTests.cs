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
}
