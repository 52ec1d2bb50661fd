/*
 * Shared tap and read helpers for the frame tests, then tests of buying with ingot and coins,
 * sliding the store list, a refused buy, pets, material sources, the login award and the free dig.
 * The helpers find their targets in Simulation.Drawn, the records of the last frame, so they work
 * only after a frame has been run on the wanted screen. Every tap in these helpers goes through
 * TapAt, which runs the frames the tap takes. BackToHub closes screens through their close
 * buttons, and several tests use it to return before opening the next screen.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract partial class Frames
{
    /// <summary>
    /// Taps near the left end of the (image) button whose label the last frame drew with this text (the hub's
    /// own buttons, drawn first, take a tap inside them even under a popup).
    /// </summary>
    protected static void TapLabel(string text)
    {
        Rect r = Simulation.Drawn.Last(d => d.Kind == "Label" && d.Text == text).Rect;
        // Aims min(20, width/2) px into the label at its vertical middle: a 30 px wide label is
        // tapped 15 px in, a 100 px one 20 px in.
        TapAt(r.x + Mathf.Min(20, r.width / 2), r.y + r.height / 2);
    }

    /// <summary>The currency the record keeps masked, as saved.</summary>
    protected static int SavedMoney(string key)
    {
        // XOR with the stored mask undoes the mask, as XOR twice with the same value gives the
        // value back: 5 masked with 3 is saved as 6, and 6 ^ 3 is 5.
        return PlayerPrefs.GetInt(key) ^ PlayerPrefs.GetInt(RecordId.PLAYER_MONEY_RANDOM);
    }

    /// <summary>Taps 购买 under the store item with this name (at this share of its height from the top).</summary>
    protected static void BuyInStore(string name, float down = 0.5f)
    {
        Rect n = Simulation.Drawn.First(d => d.Kind == "Label" && d.Text == name).Rect;
        // The buy label taken is the last one drawn whose x lies 30 px right of the item's name
        // label, within 2 px.
        Rect b = Simulation.Drawn.Last(d => d.Kind == "Label" && d.Text == "购  买" && Mathf.Abs(d.Rect.x - n.x - 30) < 2).Rect;
        TapAt(b.x + b.width / 2, b.y + b.height * down);
    }

    /// <summary>Closes every popup and screen over the hub as their close buttons would.</summary>
    protected static void BackToHub()
    {
        // Up to five passes, stopping once no GUI is open or no close button is drawn; each pass
        // taps the middle of the last drawn button whose text contains guanbi.
        for (int i = 0; i < 5 && Control.guiManager.IsHaveOpenGUI(); i++)
        {
            GuiRecord close = Simulation.Drawn.LastOrDefault(d => d.Kind == "Button" && (d.Text ?? "").Contains("guanbi"));
            if (close == null) break;
            TapAt(close.Rect.x + close.Rect.width / 2, close.Rect.y + close.Rect.height / 2);
        }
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
    public void Fragments_bought_with_ingot_take_the_price_give_the_goods_and_count_as_used_ingot()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int ingot = PlayerManager.currRecord.Ingot;
        OpenStore();
        TapButton("碎  片");
        BuyInStore("狐狸碎片");

        Assert.True(Shows("恭喜,获得物品"));
        // The fragments cost 80 ingot; the masked saved balance and the used-ingot count follow,
        // while used coins stay 0.
        Assert.Equal(ingot - 80, PlayerManager.currRecord.Ingot);
        Assert.Equal(10, PropsManager.GetPropsCount(1005));
        Assert.Equal(ingot - 80, SavedMoney(RecordId.PLAYER_CURR_INGOT));
        Assert.Equal(80, PlayerPrefs.GetInt(RecordId.PLAYER_USED_INGOT));
        Assert.Equal(0, PlayerPrefs.GetInt(RecordId.PLAYER_USED_COINS));
        Assert.Empty(Simulation.Exceptions);
    }

    /// <summary>The value the last frame drew beside this icon of the balance (drawn over every screen).</summary>
    static string Balance(string icon)
    {
        // Takes the record drawn right after the last record with the icon's text.
        return Simulation.Drawn[Simulation.Drawn.FindLastIndex(d => d.Text == icon) + 1].Text;
    }

    [Fact]
    public void The_hub_and_the_store_show_coins_and_ingot_as_held_after_a_buy()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int coins = PlayerManager.currRecord.Coins;
        int ingot = PlayerManager.currRecord.Ingot;
        Assert.Equal(coins.ToString(), Balance("[UI/ui_zjm_tongqian]"));
        Assert.Equal(ingot.ToString(), Balance("[UI/ui_zjm_jinyuanbao]"));
        OpenStore();
        TapButton("铜  钱");
        BuyInStore("一万铜钱");
        // Closing the award popup leaves the store open, and the balances drawn over it already
        // include the buy: 10000 coins in for 10 ingot.
        TapButton("[UI/ui_fbjm_guanbi]");

        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_StoreGUI));
        Assert.Equal((coins + 10000).ToString(), Balance("[UI/ui_zjm_tongqian]"));
        Assert.Equal((ingot - 10).ToString(), Balance("[UI/ui_zjm_jinyuanbao]"));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void After_a_slide_of_the_store_list_a_tap_on_the_lower_part_of_a_buy_button_buys()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int food = PropsManager.GetPropsCount(1004);
        OpenStore();
        TapButton("碎  片");
        // Slides the list 300 px to the left and lets it settle for 15 frames; the tap then lands
        // at 0.9 of the buy button's height.
        Simulation.Drag(1000, 300, 700, 300, 10);
        Simulation.Frames(15);
        BuyInStore("宠物口粮", 0.9f);

        Assert.Equal(food + 5, PropsManager.GetPropsCount(1004));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void A_buy_short_of_ingot_is_refused_with_a_tip_naming_ingot()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        OpenStore();
        TapButton("碎  片");
        // Buys until less than 80 ingot is left, reopening the store's fragment tab each time so
        // the final buy below is the one refused.
        while (PlayerManager.currRecord.Ingot >= 80)
        {
            BuyInStore("狐狸碎片");
            Simulation.Frames(60);
            BackToHub();
            OpenStore();
            TapButton("碎  片");
        }
        int ingot = PlayerManager.currRecord.Ingot;
        int count = PropsManager.GetPropsCount(1005);
        BuyInStore("狐狸碎片");

        Assert.True(Shows("需求元宝不足,自动前往购买!"));
        Assert.Equal(ingot, PlayerManager.currRecord.Ingot);
        Assert.Equal(count, PropsManager.GetPropsCount(1005));
    }

    [Fact]
    public void A_pet_is_summoned_from_bought_fragments_no_longer_offered_in_a_pack_levelled_up_and_sent_to_battle_and_is_saved()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        OpenStore();
        TapButton("碎  片");
        BuyInStore("狐狸碎片");
        Simulation.Frames(60);
        BackToHub();
        OpenPets();
        TapLabel("获  得");
        Simulation.Frames(30);
        // With the pet owned, the pack offered on clearing 1-2 is no longer triggered.
        Assert.False(MyGiftTipManager.TriggerGift("通关成功", GiftTip.ETrigger.EFinishScene, "102"));   // 通关 1-2 时的宠物礼包
        BackToHub();
        OpenPets();

        Assert.Equal(0, PropsManager.GetPropsCount(1005));
        TapLabel("升  级");
        Assert.True(Shows("升级成功"));
        Simulation.Frames(70);
        TapLabel("出  战");
        Assert.True(Shows("休  息"));
        Simulation.Pause(true);
        Assert.Equal("11,2,0", PlayerPrefs.GetString(RecordId.PET_STATE));
        // Reloading the saved pet data must still find one pet in battle.
        PetManager.LoadAllPetDataFromDat();                 // 再次读入宠物数据
        Assert.Equal(1, PetManager.BattlePetCount);
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void Where_to_get_a_missing_star_stone_opens_its_sources_and_a_source_opens_its_screen()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        OpenWeapons();
        TapLabel("获取材料");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_OrigionGUI));
        Assert.True(Shows("挖宝获得"));
        TapLabel("挖宝");
        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_DigGUI));
        // Choosing a source opens its screen and closes the source list.
        Assert.Null(Control.guiManager.FindGUI(GUIDef.GUI_OrigionGUI));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void The_first_login_award_is_claimed_once()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int coins = PlayerManager.currRecord.Coins;
        OpenAwards();
        TapLabel("领  取");

        Assert.True(PlayerManager.currRecord.Coins > coins);
        Assert.True(Shows("已领取"));
        Assert.False(Shows("领  取"));
        Assert.Empty(Simulation.Exceptions);
    }

    [Fact]
    public void The_free_dig_grants_goods_and_its_count_is_saved()
    {
        if (Fresh()) return;
        PlayGuideToHub();
        int ingot = PlayerManager.currRecord.Ingot;
        Rect dig = Simulation.Drawn.Single(r => r.Text == "[UI/ui_zjm_wabao]").Rect;
        // The mark sits 80 px right of and 4 px above the dig icon's rect; it is drawn before the
        // free dig and gone after it.
        Predicate<GuiRecord> digMark = r => r.Text == "[UI/ui_zjm_tishi]" && r.Rect.x == dig.x + 80 && r.Rect.y == dig.y - 4;
        Assert.Contains(Simulation.Drawn, digMark);
        OpenDig();
        TapButton("免费");

        Assert.NotNull(Control.guiManager.FindGUI(GUIDef.GUI_OneDigAwardGUI));
        Assert.Equal(ingot, PlayerManager.currRecord.Ingot);
        Assert.Equal(1, PlayerPrefs.GetInt(RecordId.ONE_DIG_TIME));
        BackToHub();
        Assert.DoesNotContain(Simulation.Drawn, digMark);
        Assert.Empty(Simulation.Exceptions);
    }
}
