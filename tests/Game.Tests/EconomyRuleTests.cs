using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyRuleTests : Frames
{
    static void Paid(int storeId)
    {
        GameObject.Find("Control").SendMessage("DeviceCallback", storeId + ":pay:ok");
        Simulation.Frames(2);
    }

    [Fact]
    public void Extra_goods_come_with_the_first_purchase_only_and_a_sold_out_pack_cannot_be_bought_again()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int ingot = PlayerManager.currRecord.Ingot;
        for (int i = 0; i < 2; i++)
        {
            OpenStore();
            TapButton("元  宝");
            BuyInStore("60元宝");
            Simulation.Frames(5);
            TapButton("确定");              // 购买失败！
            Paid(11);
            TapButton("确定");
            BackToHub();
        }
        Assert.Equal(ingot + 60 + 60 + 60, PlayerManager.currRecord.Ingot);

        OpenStore();
        BuyInStore("VIP礼包");
        Simulation.Frames(5);
        TapButton("确定");
        Paid(1);
        TapButton("确定");
        BackToHub();
        TapAt(75, 395);                     // 商城（VIP 按钮已撤下）
        Assert.True(Shows("限购1/1"));
        TapLabel("已售罄");
        Simulation.Frames(5);
        Assert.False(Shows("购买失败！"));
        Assert.Equal(1, StoreManager.GetStoreById(1).iHadBuyTime);
        Assert.Empty(Simulation.Exceptions);
    }
}
