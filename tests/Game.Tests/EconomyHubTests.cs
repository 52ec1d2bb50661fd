using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyHubTests : Frames
{
    /// <summary>The device answers the last real-money buy as paid (only a test may).</summary>
    static void Paid(int storeId)
    {
        GameObject.Find("Control").SendMessage("DeviceCallback", storeId + ":pay:ok");
        Simulation.Frames(2);
    }

    [Fact]
    public void Gift_packs_from_the_hub_are_granted_only_when_paid_and_leave_when_sold_out()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int food = PropsManager.GetPropsCount(1004);
        TapAt(75, 155);                     // 限时礼包
        TapAt(280, 256);                    // 宠物礼包
        Assert.True(Shows("¥12.00"));
        TapAt(880, 531);                    // 购买
        Simulation.Frames(5);
        Assert.True(Shows("购买失败！"));
        Assert.False(PetManager.IsHadPet(11));
        TapButton("确定");

        Paid(3);
        Assert.True(PetManager.IsHadPet(11));
        Assert.Equal(food + 10, PropsManager.GetPropsCount(1004));
        Assert.True(Shows("¥6.00"));        // 售罄的礼包移出列表，选中剩下的新手礼包
        Assert.DoesNotContain(Simulation.Drawn, d => d.Text == "[ui_xianshi_chongwu]");

        TapButton("确定");
        BackToHub();
        TapAt(75, 275);                     // VIP 礼包
        Assert.True(Shows("¥30.00"));
        TapAt(880, 531);
        Simulation.Frames(5);
        Assert.False(PlayerManager.currRecord.canAutoFight);
        TapButton("确定");
        Paid(1);
        Assert.True(PlayerManager.currRecord.canAutoFight);
        TapButton("确定");
        BackToHub();
        Simulation.Frames(2);
        Assert.DoesNotContain(Simulation.Drawn, d => d.Text == "[UI/ui_zjm_vip]");
        Assert.Contains("3,1", PlayerPrefs.GetString(RecordId.STORE_STATE));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_costume_is_unlocked_for_fragments_or_ingot_equipped_starred_and_levelled_up_and_saved()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        foreach (string name in new[] { "时装碎片", "升星石" })
        {
            OpenStore();
            TapButton("碎  片");
            BuyInStore(name);
            Simulation.Frames(60);
            BackToHub();
        }
        int ingot = PlayerManager.currRecord.Ingot;
        int stones = PropsManager.GetPropsCount(1001);
        OpenWeapons();
        TapAt(650, 180);                    // 青锋剑
        TapLabel("解   锁");
        Assert.Equal(0, PropsManager.GetPropsCount(1007));
        TapLabel("装  备");
        Assert.True(Shows("已装备"));
        TapLabel("升   星");
        Assert.Equal(0, PropsManager.GetPropsCount(1002));
        Assert.True(Shows("升星成功"));
        Simulation.Frames(60);
        TapAt(1115, 292);                   // 升级页
        TapLabel("升   级");
        Assert.True(Shows("Lv.2"));
        Assert.Equal(stones - 2, PropsManager.GetPropsCount(1001));
        Simulation.Frames(60);
        BackToHub();

        TapAt(610, 660);                    // 战袍
        TapAt(650, 180);                    // 青云衫
        TapLabel("立即解锁");
        Assert.Equal(ingot - 100, PlayerManager.currRecord.Ingot);
        Assert.True(Shows("装  备"));
        Simulation.Pause(true);
        string state = PlayerPrefs.GetString(RecordId.FASHION_STATE);
        Assert.Contains("2,2,2,2,1", state);
        Assert.Contains("2,1,1,1,0", state);
        Assert.Contains("0,2,1,1,0", state);
        Assert.Empty(Simulation.Exceptions);
    }
}
