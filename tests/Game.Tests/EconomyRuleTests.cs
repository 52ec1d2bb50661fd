/*
 * Checks two rules through the UI. A pack's extra goods come only with the first purchase, and a
 * sold-out pack refuses further buys. Costume level-ups stop first at the player's level and then
 * at the star's limit, and take no stones when refused.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyRuleTests : Frames
{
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
        // The two buys add three 60s: the first purchase brings 60 extra beside its 60 and the
        // second only its 60, so the total rises by 180.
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

    [Fact]
    public void A_costume_level_is_capped_by_the_player_level_and_then_by_its_star_and_a_refused_level_up_costs_nothing()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int stones = PropsManager.GetPropsCount(1001);
        OpenWeapons();
        TapAt(1115, 292);                   // 升级页：铁刀
        TapLabel("升   级");
        Assert.True(Shows("升级成功"));
        Simulation.Frames(70);
        TapLabel("升   级");
        Assert.True(Shows("装备等级无法超过角色等级"));
        // One level-up succeeded and one was refused, yet only 2 stones went, so the refusal cost
        // nothing.
        Assert.Equal(stones - 2, PropsManager.GetPropsCount(1001));
        Simulation.Frames(70);
        BackToHub();

        ClearFirstStageFromHub();           // 角色升到 3 级
        TapButton("返回主城");
        Simulation.Frames(30);
        stones = PropsManager.GetPropsCount(1001);
        OpenWeapons();
        TapAt(1115, 292);
        TapLabel("升   级");
        Assert.True(Shows("Lv.3"));
        Simulation.Frames(70);
        TapLabel("升   级");
        Assert.True(Shows("装备等级，不能超过星等限制等级，请移步升星界面"));
        // Here the level-up to Lv.3 took 3 stones and the refused one none.
        Assert.Equal(stones - 3, PropsManager.GetPropsCount(1001));
        Assert.Empty(Simulation.Exceptions);
    }
}
