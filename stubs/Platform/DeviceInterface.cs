// Stand-in for the device SDK bridge. It can verify nothing, so the licence check refuses; billing answers unpaid.
// Its answers reach the game as the device's do: a message "DeviceCallback" to the Control object, on a later frame.
using UnityEngine;

public static class DeviceInterface
{
    /// <summary>The object that the device's messages go to.</summary>
    public const string CallbackObject = "Control";

    /// <summary>How often the player asked for more games.</summary>
    public static int MoreGamesCalls;

    private static void Callback(string info)
    {
        Simulation.Post(delegate
        {
            GameObject control = GameObject.Find(CallbackObject);
            if (control != null) control.SendMessage("DeviceCallback", info);
        });
    }

    /// <summary>The genuine-copy check: 1 only for a verified copy, which this stand-in cannot give.</summary>
    public static int ReCrack()
    {
        return 0;
    }

    /// <summary>The game server stand-in is reached over loopback.</summary>
    public static bool GetNetworkConnect()
    {
        return true;
    }

    /// <summary>The device has no exit dialog of its own: it asks the game to show its question.</summary>
    public static void ExitSDK()
    {
        Callback("0:exit:true");
    }

    public static void MoreGames()
    {
        MoreGamesCalls++;
    }

    public static string GetChannelID()
    {
        return "104";
    }

    /// <summary>A purchase: unpaid, answered on a later frame.</summary>
    public static void Pay(int storeId, int priceFen, string name, string des)
    {
        Callback(storeId + ":pay:fail");
    }
}
