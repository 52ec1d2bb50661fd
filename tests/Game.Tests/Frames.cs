using System.IO;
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
}
