/*
 * Holds the dig counters as static state, which DigGUI reads to draw its buttons.
 * LoadDigDataFromDat must run before any dig, because it fills the prices, reward pools and pity
 * interval and then restores or zeroes the counters. OneDig and TenDig each go through Pay, bump
 * the counters, draw through Roll and save player data, but neither calls SaveDigState.
 * SaveDigState writes the counters to PlayerPrefs and refreshes the main-screen hint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挖宝：单挖和十连挖的免费次数、价格、已挖次数与保底计数（随存档保存）。
/// 挖到的物品从奖励表（RewardManager）中抽取。
/// </summary>
public static class DigManager
{
    /// <summary> 已单挖次数（累计） </summary>
    public static int iOneDigTime;
    /// <summary> 免费单挖次数 </summary>
    public static int iFreeOneDigTime;
    public static int iOneDigPrice;
    /// <summary> 已十连挖次数（累计） </summary>
    public static int iTenDigTime;
    /// <summary> 免费十连挖次数 </summary>
    public static int iFreeTenDigTime;
    public static int iTenDigPrice;

    /// <summary> 价格的货币 id（1 元宝，2 铜钱） </summary>
    static int iPriceType = 1;
    /// <summary> 普通奖池（奖励 id） </summary>
    static int iDigReward;
    /// <summary> 保底奖池（奖励 id） </summary>
    static int iPityReward;
    /// <summary> 每单挖多少次必出保底奖池，0 为无 </summary>
    static int iOnePityCount;
    /// <summary> 距上次保底已单挖的次数 </summary>
    static int iOneDigState;

    /// <summary>
    /// 读挖宝配置 ti_wabao.dat（取第一行）：int 免费单挖次数，int 单挖价格，int 免费十连次数，int 十连价格，
    /// byte 价格货币 id，int 普通奖池奖励id，int 保底奖池奖励id，short 单挖保底次数；再读存档里的次数。
    /// </summary>
    public static void LoadDigDataFromDat()
    {
        FileIO fileIO = new FileIO("ti_wabao.dat", true);
        if (fileIO.CheckFile())
        {
            try
            {
                // A row count of 0 leaves every field at its previous value. A parse exception
                // part way through leaves the fields read so far set, is only logged, and the
                // remaining fields keep their old values.
                int count = fileIO.GetShort();
                Debuger.Log("ti_wabao = " + count);
                if (count > 0)
                {
                    iFreeOneDigTime = fileIO.GetInt();
                    iOneDigPrice = fileIO.GetInt();
                    iFreeTenDigTime = fileIO.GetInt();
                    iTenDigPrice = fileIO.GetInt();
                    iPriceType = fileIO.GetByte();
                    iDigReward = fileIO.GetInt();
                    iPityReward = fileIO.GetInt();
                    iOnePityCount = fileIO.GetShort();
                }
            }
            catch (Exception e)
            {
                Debuger.Log(e.ToString());
            }
            fileIO.Close();
        }

        // The counters are zeroed before the record check, so without a saved record a reload
        // starts fresh instead of keeping counts from an earlier load.
        iOneDigTime = 0;
        iTenDigTime = 0;
        iOneDigState = 0;
        if (Control.isHadRecord)
        {
            iOneDigTime = PlayerPrefs.GetInt(RecordId.ONE_DIG_TIME);
            iTenDigTime = PlayerPrefs.GetInt(RecordId.TEN_DIG_TIME);
            iOneDigState = PlayerPrefs.GetInt(RecordId.ONE_DIG_STATE);
        }
    }

    public static void SaveDigState()
    {
        PlayerPrefs.SetInt(RecordId.ONE_DIG_TIME, iOneDigTime);
        PlayerPrefs.SetInt(RecordId.TEN_DIG_TIME, iTenDigTime);
        PlayerPrefs.SetInt(RecordId.ONE_DIG_STATE, iOneDigState);
        CheckDigState();
    }

    /// <summary>
    /// 还有免费次数时主界面挖宝按钮显示提示标记
    /// </summary>
    public static void CheckDigState()
    {
        MainGUI.ModifySystemState(GUIDef.GUI_DigGUI, iOneDigTime < iFreeOneDigTime || iTenDigTime < iFreeTenDigTime);
    }

    /// <summary>
    /// 挖一次：免费次数用完后付费（不足则提示前往购买），抽一件物品，在单挖结果界面中发放并展示
    /// </summary>
    public static void OneDig()
    {
        // Charging starts only once used digs reach the free count. With 1 free dig, the first
        // call (0 >= 1 is false) is free and the second (1 >= 1) is charged.
        if (!Pay(iOneDigTime >= iFreeOneDigTime, iOneDigPrice))
            return;

        iOneDigTime++;
        iOneDigState++;
        int reward = iDigReward;
        // Example: with a pity count of 10, the tenth single dig since the last pity draws from
        // the pity pool and resets the state to 0. A pity count of 0 disables this.
        if (iOnePityCount > 0 && iOneDigState >= iOnePityCount)
        {
            reward = iPityReward;
            iOneDigState = 0;
        }

        Goods goods = Roll(reward);
        if (goods != null)
        {
            // If the result window is already open, it is given the new goods instead of a second
            // window being opened.
            OneDigAwardGUI gui = Control.guiManager.FindGUI(GUIDef.GUI_OneDigAwardGUI) as OneDigAwardGUI;
            if (gui != null)
                gui.ResetGoods(goods);
            else
                Control.guiManager.OpenGUI(new OneDigAwardGUI(goods));
        }
        Control.playerManager.SaveAllPlayerData();
    }

    /// <summary>
    /// 挖十次：免费次数用完后付费，抽十件物品（最后一件出自保底奖池），发放后列出所得
    /// </summary>
    public static void TenDig()
    {
        if (!Pay(iTenDigTime >= iFreeTenDigTime, iTenDigPrice))
            return;

        iTenDigTime++;
        string strGoods = string.Empty;
        for (int i = 0; i < 10; i++)
        {
            // Only the tenth draw (i == 9) uses the pity pool, and only if its id is positive.
            // Ten-digs never advance iOneDigState.
            Goods goods = Roll(i == 9 && iPityReward > 0 ? iPityReward : iDigReward);
            if (goods == null)
                continue;
            Props[] extra = null;
            // Each item is granted as soon as it is drawn. Draws that return null are skipped, so
            // the list can have fewer than ten lines.
            goods.HandleGetGoods(ref extra, 1, false);
            if (strGoods != string.Empty)
                strGoods += "\n";
            strGoods += string.Format("{0}X{1}", goods.strName, goods.NeedCount);
        }
        Control.guiManager.OpenGUI(new ShowDesGUI("恭喜,获得物品", strGoods));
        Control.playerManager.SaveAllPlayerData();
    }

    /// <summary>
    /// 付费：不需付费或已扣除返回 true；余额不足时提示前往购买并返回 false
    /// </summary>
    static bool Pay(bool needPay, int price)
    {
        // A price of zero or less counts as free, even once the free count is used up.
        if (!needPay || price <= 0)
            return true;

        Goods cost = new Goods();
        cost.iPropId = iPriceType;
        cost.NeedCount = price;
        PropsManager.GetPropBaseInfo(ref cost);
        if (!cost.Check())
        {
            cost.GotoBuy();
            return false;
        }
        // Currency is deducted only after Check passes. On a shortfall the dig is abandoned before
        // any counter changes.
        PropsManager.HandleUseProps(iPriceType, price);
        return true;
    }

    /// <summary>
    /// 从奖池抽一件物品；奖池没抽中时为 null
    /// </summary>
    static Goods Roll(int reward_id)
    {
        RewardInfo info = RewardManager.GetRewardInfo(reward_id);
        if (info == null)
            return null;
        List<Props> award = info.GetAward();
        if (award == null || award.Count < 1)
            return null;

        Goods goods = new Goods();
        // Only the first entry of the award list is used.
        goods.iPropId = award[0].iTempleteId;
        goods.NeedCount = award[0].iCurrStack;
        PropsManager.GetPropBaseInfo(ref goods);
        return goods;
    }
}
