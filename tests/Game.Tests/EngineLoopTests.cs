using System.Linq;
using UnityEngine;
using Xunit;

public class EngineLoopTests : Frames
{
    [Fact]
    public void FadeInOut_fades_in_over_frames_and_draws_over_the_whole_screen_on_top()
    {
        if (Fresh()) return;
        CommonFont.Load(true);
        CommonText.Init();
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, -10);
        GameObject target = new GameObject("player");
        GameObject fade = new GameObject("fade");
        fade.AddComponent<FadeInOut>();
        fade.SendMessage("FadeIn");
        GameObject marker = new GameObject("marker");
        marker.AddComponent<DebugAsix>().player_pos = target.transform;

        Simulation.Frames(2);
        Assert.InRange(FadeInOut.color.a, 0.97f, 0.99f);
        GuiRecord last = Simulation.Drawn.Last();
        Assert.Equal("Texture", last.Kind);
        Assert.Equal(new Rect(0, 0, 1280, 720), last.Rect);
        Assert.Contains(Simulation.Drawn, r => r.Kind == "Label" && r.Text == marker.transform.position.ToString());

        Simulation.Frames(110);
        Assert.Equal(0f, FadeInOut.color.a);
    }

    [Fact]
    public void DebugAsix_follows_its_target_and_goes_when_the_target_is_gone()
    {
        if (Fresh()) return;
        CommonFont.Load(true);
        CommonText.Init();
        GameObject target = new GameObject("player");
        target.transform.position = new Vector3(3, 0, 2);
        GameObject marker = new GameObject("marker");
        marker.AddComponent<DebugAsix>().player_pos = target.transform;

        Simulation.Frame();
        Assert.Equal(new Vector3(2, 0, 2), marker.transform.position);

        Object.Destroy(target);
        Simulation.Frames(2);
        Assert.True(marker == null);
    }
}
