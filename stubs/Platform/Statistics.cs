// Stand-in for the analytics SDK: it records each call (nothing is sent anywhere).
using System;
using System.Collections.Generic;

public static class Statistics
{
    public enum EMissionStatus
    {
        Begin = 1,
        Finish = 2,
        Failed = 3,
    }

    /// <summary>Every call, as "Name arg1 arg2 …", in order.</summary>
    public static readonly List<string> Calls = new List<string>();

    private static void Record(string name, params object[] args)
    {
        Calls.Add(name + (args.Length > 0 ? " " + string.Join(" ", args) : string.Empty));
    }

    public static void OnStart() { Record("OnStart"); }

    public static void OnEnd() { Record("OnEnd"); }

    /// <summary>A stable id for this machine.</summary>
    public static string GetDeviceID()
    {
        uint hash = 2166136261;
        foreach (char c in Environment.MachineName + Environment.UserName)
            hash = (hash ^ c) * 16777619;
        return hash.ToString("x8");
    }

    public static void SetAccount(string account, string server, string name) { Record("SetAccount", account, server, name); }

    public static void OnMission(int status, string name, string reason) { Record("OnMission", status, name, reason); }

    public static void OnReward(int number, string reason) { Record("OnReward", number, reason); }

    public static void UseCoins(string item, int number, string currency, int amount) { Record("UseCoins", item, number, currency, amount); }

    public static void UseItem(string item, int number) { Record("UseItem", item, number); }

    public static void OnEvent(string name, Dictionary<string, object> data) { Record("OnEvent", name, data == null ? 0 : data.Count); }

    public static void OnPay(bool success, string orderId, string item, float price, int number, string channel)
    {
        Record("OnPay", success, orderId, item, price, number, channel);
    }
}
