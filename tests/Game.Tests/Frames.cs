using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test that runs frames starts from a fresh player: no objects, time 0, its own saved data folder.
/// </summary>
public abstract class Frames
{
    protected Frames()
    {
        Simulation.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
        Simulation.Reset();
    }

    /// <summary>What the last frame drew with this text.</summary>
    protected static GuiRecord Drawn(string kind, string text)
    {
        return Simulation.Drawn.Single(r => r.Kind == kind && r.Text == text);
    }

    /// <summary>Taps the middle of the button the last frame drew with this text, and runs the frames the tap takes.</summary>
    protected static void TapButton(string text)
    {
        Rect r = Drawn("Button", text).Rect;
        Simulation.Tap(r.x + r.width / 2, r.y + r.height / 2);
        Simulation.Frames(2);
    }
}
