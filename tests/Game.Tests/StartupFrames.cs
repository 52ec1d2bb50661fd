using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

public abstract partial class Frames
{
    /// <summary>The login screen's start button (drawn with the login button's art, no text).</summary>
    protected const string StartButton = "[UI/ui_dljm_beijingtu_up]";

    /// <summary>Whether the last frame drew this (a label with an outline is drawn more than once).</summary>
    protected static bool Shows(string kind, string text)
    {
        return Simulation.Drawn.Any(r => r.Kind == kind && r.Text == text);
    }

    /// <summary>Runs frames until the condition holds or 5 s pass, each followed by this much real time (ms) for the network threads.</summary>
    protected static void FramesUntil(Func<bool> done, int sleep = 5)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            Simulation.Frame();
            System.Threading.Thread.Sleep(sleep);
        }
    }

    /// <summary>A new player's first start, behind the check, then the guide stage cleared as the game records it, saved.</summary>
    protected static void StartAndClearGuideStage()
    {
        StartBehindCheck();
        ChooseFubenGUI.ModifySceneApp(ChooseFubenGUI.iGuideScene, 3);
        Control.playerManager.SaveAllPlayerData();
    }

    /// <summary>Runs a method of this class for a returning player (a restart after the guide stage was cleared).</summary>
    protected void InHub(string method)
    {
        StartAndClearGuideStage();
        RunFresh(method);
    }

    /// <summary>A copy of the game's Resources folder in the saved data folder, its config with these key=value lines instead.</summary>
    protected static string CopyResources(string name, params string[] settings)
    {
        string copy = Path.Combine(Simulation.DataPath, name);
        foreach (string file in Directory.GetFiles(Simulation.ResourcesPath, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(copy, Path.GetRelativePath(Simulation.ResourcesPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to, true);
        }
        string config = Path.Combine(copy, "config.txt");
        File.WriteAllLines(config, File.ReadAllLines(config).Select(l => settings.FirstOrDefault(s => l.StartsWith(s.Remove(s.IndexOf('=') + 1))) ?? l));
        return copy;
    }

    /// <summary>A returning player (saved record) starts behind the check and taps start: the hub.</summary>
    protected static void EnterHub()
    {
        StartBehindCheck();
        TapButton(StartButton);
    }
}

public abstract partial class Frames
{
    /// <summary>The record's keys as saved, with coins and ingot unmasked (the mask is new at each start).</summary>
    protected static System.Collections.Generic.Dictionary<string, string> SavedRecord()
    {
        string[] masked = { RecordId.PLAYER_CURR_COINS, RecordId.PLAYER_CURR_INGOT, RecordId.PLAYER_MONEY_RANDOM, RecordId.LAST_EXIT_TIME };
        var saved = typeof(RecordId).GetFields().Select(f => (string)f.GetValue(null)).Where(k => !masked.Contains(k))
            .ToDictionary(k => k, k => PlayerPrefs.GetString(k));
        saved["coins"] = SavedMoney(RecordId.PLAYER_CURR_COINS).ToString();
        saved["ingot"] = SavedMoney(RecordId.PLAYER_CURR_INGOT).ToString();
        return saved;
    }

    /// <summary>Attacks until the last frame drew the result screen's coin award, and answers it.</summary>
    protected static int ClearStageForCoins()
    {
        AttackUntil("Label", "挑战成功", 200);
        int coin = Simulation.Drawn.FindLastIndex(d => d.Text == "[UI/ui_zjm_tongqian]");
        return int.Parse(Simulation.Drawn[coin + 1].Text);
    }
}
