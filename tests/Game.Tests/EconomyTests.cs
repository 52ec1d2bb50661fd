using System;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract partial class Frames
{
    /// <summary>A new player plays the guide stage to its end (as the guide leads) and goes back to the hub.</summary>
    protected static void PlayGuideToHub()
    {
        StartBehindCheck();
        Simulation.Frames(60);
        TapAt(640, 550);                    // 开始游戏
        TapButton("跳过");
        Simulation.Frames(5);
        TapAt(800, 650);                    // 引导对话
        Simulation.Frames(10);
        Attack(50);
        TapAt(800, 650);
        Simulation.Frames(10);
        TapAt(1040, 530);                   // 引导要求点技能
        Simulation.Frames(10);
        TapAt(800, 650);
        Simulation.Frames(10);
        for (int i = 0; i < 300 && !Simulation.Drawn.Any(r => r.Text == "返回主城"); i++) Attack(1);
        TapButton("返回主城");
        Simulation.Frames(30);
    }

    /// <summary>Taps the attack button n times.</summary>
    protected static void Attack(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Simulation.Tap(1185, 615);
            Simulation.Frames(3);
        }
    }

    protected static void TapAt(float x, float y)
    {
        Simulation.Tap(x, y);
        Simulation.Frames(2);
    }

    /// <summary>Taps the middle of the (image) button whose label the last frame drew with this text.</summary>
    protected static void TapLabel(string text)
    {
        Rect r = Simulation.Drawn.Last(d => d.Kind == "Label" && d.Text == text).Rect;
        TapAt(r.x + r.width / 2, r.y + r.height / 2);
    }

    protected static bool Shows(string text)
    {
        return Simulation.Drawn.Any(r => r.Text == text);
    }

    /// <summary>The currency the record keeps masked, as saved.</summary>
    protected static int SavedMoney(string key)
    {
        return PlayerPrefs.GetInt(key) ^ PlayerPrefs.GetInt(RecordId.PLAYER_MONEY_RANDOM);
    }

    // 主城按钮
    protected static void OpenStore() { TapAt(75, 515); }
    protected static void OpenPets() { TapAt(250, 660); }
    protected static void OpenSkills() { TapAt(370, 660); }
    protected static void OpenWeapons() { TapAt(490, 660); }
    protected static void OpenAwards() { TapAt(1205, 155); }
    protected static void OpenDig() { TapAt(75, 395); }
}

public class EconomyTests : Frames
{
    [Fact]
    public void A_new_player_clears_the_guide_stage_and_the_hub_opens_with_the_record_saved()
    {
        if (Fresh()) return;
        PlayGuideToHub();

        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_MainGUI));
        Assert.Equal(1, PlayerPrefs.GetInt(RecordId.IS_EXIST_RECORD));
        Assert.Contains("1,3", PlayerPrefs.GetString(RecordId.SCENE_STATE));
        Assert.True(SavedMoney(RecordId.PLAYER_CURR_COINS) > 20000);
        Assert.Empty(Simulation.Exceptions);
    }
}
