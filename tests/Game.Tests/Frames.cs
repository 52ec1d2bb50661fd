using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test that runs frames starts from a fresh player: no objects, time 0, its own saved data folder.
/// The game keeps much of its state in statics, as a Unity game may: Fresh() runs the test in its own copy of the
/// game's assemblies, with statics as a new process would have them.
/// </summary>
public abstract partial class Frames
{
    protected Frames()
    {
        Simulation.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Simulation.Reset();
    }

    /// <summary>The game's assemblies and the tests', loaded afresh; the rest is shared.</summary>
    private sealed class FreshGame : AssemblyLoadContext
    {
        private static readonly string[] fresh = { "Game", "UnityEngine", "Game.Tests", "GameServer" };

        public FreshGame() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return fresh.Contains(name.Name) && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    private static bool InFreshGame
    {
        get { return AssemblyLoadContext.GetLoadContext(typeof(Frames).Assembly) != AssemblyLoadContext.Default; }
    }

    /// <summary>
    /// Outside a fresh game: runs this test there and answers true (the caller returns). Inside: answers false.
    /// </summary>
    protected bool Fresh([CallerMemberName] string test = null)
    {
        if (InFreshGame) return false;
        RunFresh(test);
        return true;
    }

    /// <summary>Runs a method of this class in a new fresh game that keeps this one's saved data: a restart.</summary>
    protected void RunFresh(string method)
    {
        Assembly tests = new FreshGame().LoadFromAssemblyName(typeof(Frames).Assembly.GetName());
        object instance = Activator.CreateInstance(tests.GetType(GetType().FullName));
        Type simulation = instance.GetType().Assembly.GetReferencedAssemblies()
            .Select(a => AssemblyLoadContext.GetLoadContext(instance.GetType().Assembly).LoadFromAssemblyName(a))
            .First(a => a.GetName().Name == "UnityEngine").GetType("UnityEngine.Simulation");
        if (InFreshGame)
        {
            simulation.GetField("DataPath").SetValue(null, Simulation.DataPath);
            simulation.GetMethod("Reset").Invoke(null, null);
        }
        try
        {
            instance.GetType().GetMethod(method).Invoke(instance, null);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    /// <summary>What the last frame drew with this text.</summary>
    protected static GuiRecord Drawn(string kind, string text)
    {
        return Simulation.Drawn.Single(r => r.Kind == kind && r.Text == text);
    }

    /// <summary>Whether the last frame drew this text.</summary>
    protected static bool Shows(string text)
    {
        return Simulation.Drawn.Any(r => r.Text == text);
    }

    /// <summary>Taps at screen pixels (x, y from the top left) and runs the frames the tap takes.</summary>
    protected static void TapAt(float x, float y)
    {
        Simulation.Tap(x, y);
        Simulation.Frames(3);
    }

    /// <summary>Taps the middle of the button the last frame drew with this text (the top one), and runs the frames the tap takes.</summary>
    protected static void TapButton(string text)
    {
        TapDrawn("Button", text);
    }

    /// <summary>
    /// Starts the game from Control as the host does and steps past the licence check as a test may (the check
    /// itself stays in force), then runs frames until every table is loaded and a record is made or loaded.
    /// </summary>
    protected static void StartBehindCheck()
    {
        new GameObject("Control").AddComponent<Control>();
        Simulation.Frame();
        Control.gameStatus = Control.STATUS_INIT2;
        Simulation.Frames(5);
    }

    /// <summary>The device answers the last real-money buy as paid (only a test may).</summary>
    protected static void Paid(int storeId)
    {
        GameObject.Find("Control").SendMessage("DeviceCallback", storeId + ":pay:ok");
        Simulation.Frames(2);
    }
}
