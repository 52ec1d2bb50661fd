/*
 * Player save state and reward rolling. Record holds the four currencies in masked form, each
 * mixed with RandomValue on write and unmixed on read. Its Modify methods apply a signed change:
 * they play a sound and report to Statistics, optionally show a prompt or tips window, clamp the
 * balance at 0, and save. RecordId holds the string keys for saved sections. RewardInfo rolls each
 * probability slot independently, and the AwardItem for each slot picks one AwardGoods by weight.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using System.Security;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.GZip;
using Common;

/// <summary>
/// 游戏记录类信息
/// </summary>
public class Record
{
    #region 货币部分

    //元宝
    private int iIngot;
    //铜钱
    private int iCoins;
    //世界boss币
    private int iBossMoney;
    //竞技积分
    private int iAthleticsMoney;

    //用掉了多少铜钱
    public int iUsedCoins;
    //用掉了多少元宝
    public int iUsedIngot;
    //随机数种子
    public int RandomValue;

    #endregion

    /// <summary>
    /// 玩家双倍经验标志
    /// </summary>
    public bool doubleExp;

    /// <summary>
    /// 玩家双倍掉落标志
    /// </summary>
    public bool doubleDrop;

    /// <summary>
    /// 玩家离线挂机标志
    /// </summary>
    public bool canAutoFight;

    /// <summary>
    /// Stored as value XOR RandomValue and recovered by XOR again; with RandomValue 5, setting 3
    /// stores 6, and 6 XOR 5 reads back as 3.
    /// </summary>
    public int Coins
    {
        set
        {
            iCoins = value ^ RandomValue;
        }
        get
        {
            return (iCoins ^ RandomValue);
        }
    }

    public int Ingot
    {
        set
        {
            iIngot = value ^ RandomValue;
        }
        get
        {
            return (iIngot ^ RandomValue);
        }
    }

    /// <summary>
    /// Stored with RandomValue added and read with it subtracted; in an unchecked context a wrapped
    /// sum still subtracts back to the same value.
    /// </summary>
    public int AthleticsMoney
    {
        set
        {
            iAthleticsMoney = value + RandomValue;
        }
        get
        {
            return (iAthleticsMoney - RandomValue);
        }
    }

    public int BossMoney
    {
        set
        {
            iBossMoney = value + RandomValue;
        }
        get
        {
            return (iBossMoney - RandomValue);
        }
    }

    public Player currPlayer;

    //构造函数
    public Record()
    {
        // Random.Range with int bounds excludes the maximum, so the seed lies between 1 and
        // int.MaxValue minus 1. It has to be set before the setters below run, and changing it
        // later without setting the balances again changes every value the getters return.
        RandomValue = UnityEngine.Random.Range(1, int.MaxValue);
        Coins = 0;
        Ingot = 0;
        AthleticsMoney = 0;
        BossMoney = 0;
        currPlayer = new Player();
    }

    /// <summary>
    /// 修改元宝数量
    /// </summary>
    /// <param name="ingot"></param>
    /// <param name="prompt_msg"></param>
    /// <param name="ui_tips"></param>
    public void ModifyIngot(int ingot, bool prompt_msg = false, bool ui_tips = false, string name = "", int number = 1)
    {
        string strMsg = string.Empty;

        if (ingot > 0)
        {
            Control.audioManager.PlaySound("ui/huodejinbi5", 0, 0);
            strMsg = "获得元宝 + " + ingot;

            Statistics.OnReward(ingot,name);
        }
        else if (ingot < 0)
        {
            strMsg = "消耗元宝  " + Mathf.Abs(ingot);
            // The spent total rises by the absolute amount before the clamp, so it counts the full
            // requested spend even if the balance was smaller.
            iUsedIngot += Mathf.Abs(ingot);

            Statistics.UseCoins(name, number, "元宝", Mathf.Abs(ingot));

        }

        if (ingot != 0)
        {
            // The ingot prompt also requires the player GameObject to exist, which the other
            // currencies do not check.
            if (prompt_msg && PlayerManager.playerGameObject != null && PlayerManager.playerState != null)
            {
                //打印提示
                PlayerManager.playerState.Draw.AddPromptMsg(new NormalPromptMsg("<Attr Cy>" + strMsg + "</Attr>", 0.0f));
            }

            if (ui_tips)
            {
                //打印提示
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, strMsg, false));
            }
        }

        // A result below 0 is raised to 0: with 30 ingots and a change of -50, the balance becomes
        // 0.
        Ingot = Ingot + ingot;
        Ingot = Mathf.Clamp(Ingot, 0, Ingot + 0);

        // Every ingot change saves all player data, including a change of 0; the other currencies
        // save only for changes above 200000.
        Control.playerManager.SaveAllPlayerData();

    }

    /// <summary>
    /// 修改铜钱数量
    /// </summary>
    /// <param name="coins"></param>
    /// <param name="prompt_msg"></param>
    /// <param name="ui_tips"></param>
    public void ModifyCoins(int coins, bool prompt_msg = false, bool ui_tips = false, string name = "", int number = 1)
    {
        string strMsg = string.Empty;

        if (coins > 0)
        {
            Control.audioManager.PlaySound("ui/huodejinbi5", 0, 0);
            strMsg = "获得铜钱 + " + coins;

            Statistics.OnReward(coins, name);
        }
        else if (coins < 0)
        {
            strMsg = "消耗铜钱  " + Mathf.Abs(coins);
            iUsedCoins += Mathf.Abs(coins);

            Statistics.UseCoins(name, number, "铜钱", Mathf.Abs(coins));
        }

        if (coins != 0)
        {
            if (prompt_msg && PlayerManager.playerState != null)
            {
                //打印提示
                PlayerManager.playerState.Draw.AddPromptMsg(new NormalPromptMsg("<Attr Cy>" + strMsg + "</Attr>", 0.0f));
            }

            if (ui_tips)
            {
                //打印提示
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, strMsg , false));
            }
        }

        Coins = Coins + coins;
        Coins = Mathf.Clamp(Coins, 0, Coins + 0);

        // Large coin changes save right away, after the clamp, so no negative balance is saved.
        if (System.Math.Abs(coins) > 200000)
        {
            Control.playerManager.SaveAllPlayerData();
        }

    }



    /// <summary>
    /// Same flow as ModifyCoins for world boss currency, including the additive masking, the zero
    /// clamp and the 200000 save threshold.
    /// </summary>
    public void ModifyBossMoney(int bossMoney, bool prompt_msg = false, bool ui_tips = false, string name = "", int number = 1)
    {
        string strMsg = string.Empty;

        if (bossMoney > 0)
        {
            Control.audioManager.PlaySound("ui/huodejinbi5", 0, 0);
            strMsg = "获得世界BOSS币 + " + bossMoney;

            Statistics.OnReward(bossMoney, name);

        }
        else if (bossMoney < 0)
        {
            strMsg = "消耗世界BOSS币  " + Mathf.Abs(bossMoney);
            iUsedCoins += Mathf.Abs(bossMoney);

            Statistics.UseCoins(name, number, "世界BOSS币", Mathf.Abs(bossMoney));
        }

        if (bossMoney != 0)
        {
            if (prompt_msg && PlayerManager.playerState != null)
            {
                //打印提示
                PlayerManager.playerState.Draw.AddPromptMsg(
                    new NormalPromptMsg("<Attr Cy>" + strMsg + "</Attr>", 0.0f));
            }

            if (ui_tips)
            {
                //打印提示
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, strMsg, false));
            }
        }

        BossMoney = BossMoney + bossMoney;
        BossMoney = Mathf.Clamp(BossMoney, 0, BossMoney + 0);

        if (System.Math.Abs(bossMoney) > 200000)
        {
            Control.playerManager.SaveAllPlayerData();
        }

    }



    /// <summary>
    /// Same flow for arena points.
    /// </summary>
    public void ModifyAthleticsMoney(int athleticsMoney, bool prompt_msg = false, bool ui_tips = false, string name = "", int number = 1)
    {
        string strMsg = string.Empty;

        if (athleticsMoney > 0)
        {
            Control.audioManager.PlaySound("ui/huodejinbi5", 0, 0);
            strMsg = "获得竞技积分 + " + athleticsMoney;

            Statistics.OnReward(athleticsMoney, name);

        }
        else if (athleticsMoney < 0)
        {
            strMsg = "消耗竞技积分  " + Mathf.Abs(athleticsMoney);
            iUsedCoins += Mathf.Abs(athleticsMoney);

            Statistics.UseCoins(name, number, "竞技积分", Mathf.Abs(athleticsMoney));
        }

        if (athleticsMoney != 0)
        {
            if (prompt_msg && PlayerManager.playerState != null)
            {
                //打印提示
                PlayerManager.playerState.Draw.AddPromptMsg(
                    new NormalPromptMsg("<Attr Cy>" + strMsg + "</Attr>", 0.0f));
            }

            if (ui_tips)
            {
                //打印提示
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, strMsg, false));
            }
        }

        AthleticsMoney = AthleticsMoney + athleticsMoney;
        AthleticsMoney = Mathf.Clamp(AthleticsMoney, 0, AthleticsMoney + 0);

        if (System.Math.Abs(athleticsMoney) > 200000)
        {
            Control.playerManager.SaveAllPlayerData();
        }

    }





}

/// <summary>
/// String keys that identify each saved section of player data.
/// </summary>
public static class RecordId
{

    //是否存在存档
    public static string IS_EXIST_RECORD = "is_exist_record";
    //玩家属性
    public static string PLAYER_ATTR_DATA = "player_attr";
    //用掉了多少铜钱
    public static string PLAYER_USED_COINS = "used_conins";
    //现有铜钱
    public static string PLAYER_CURR_COINS = "player_curr_coins";
    //用掉了多少钻石
    public static string PLAYER_USED_INGOT = "used_ingot";
    //现有钻石
    public static string PLAYER_CURR_INGOT = "player_curr_ingot";
    //随机数种子
    public static string PLAYER_MONEY_RANDOM = "player_money_random";

    //场景信息
    public static string SCENE_STATE = "scene_state";
    //时装状态
    public static string FASHION_STATE = "fashion_state";
    //时装强化信息
    public static string FASHION_STAR_STATE = "fashion_star_state";
    //宠物信息
    public static string PET_STATE = "pet_state";
    //商城信息
    public static string STORE_STATE = "store_state";
    //道具信息
    public static string PROPS_STATE = "props_state";
    //双倍掉落信息
    public static string DOUBLE_DROP_STATE = "double_drop_state";
    //双倍奖励信息
    public static string DOUBLE_AWARD_STATE = "double_award_state";
    //离线自动挂机
    public static string AUTO_FIGHT_STATE = "auto_fight_state";
    //技能信息
    public static string SKILL_STATE = "skill_state";
    //抽单次总次数
    public static string ONE_DIG_TIME = "o_dig_time";
    //抽十次总次数
    public static string TEN_DIG_TIME = "t_dig_time";
    //抽单次保底
    public static string ONE_DIG_STATE = "o_dig_state";
    //抽一次送十次保底
    public static string SINGLE_TEN_DIG_STATE = "s_ten_dig_state";
    //抽十次送十次保底
    public static string DOUBLE_TEN_DIG_STATE = "d_ten_dig_state";
    //成就任务
    public static string ACHIEVEMENT_STATE = "achievement_state";
    //每日任务
    public static string DAY_MISSION_STATE = "day_mission_state";
    //上次退出游戏时间
    public static string LAST_EXIT_TIME = "last_exit_time";
    //签到信息
    public static string LOGIN_DAY = "login_day_state";
    //新手指导状态
    public static string GUIDE_STATE = "guide_state";

    public static string GIFT_TIP_STATE = "gift_tip_state";


    
}

/// <summary>
/// 奖励（单个物品或随机奖励物品）
/// </summary>
public class RewardInfo
{
    //展示物品
    public AwardShow[] allAwardShows;
    //每种物品的掉落概率
    public float[] fProbability;
    //对应的随机物品
    public AwardItem[] allAwardItems;
    public RewardInfo()
    {

    }

    /// <summary>
    /// Rolls each slot on its own, so several or none can pay out in one call. Random.value can be
    /// exactly 1, so a probability of 1 always passes. allAwardItems must have at least as many
    /// entries as fProbability. Returns null when there are no probabilities and may return an
    /// empty list.
    /// </summary>
    public List<Props> GetAward()
    {
        if (fProbability == null || fProbability.Length < 1)
            return null;

        List<Props> propsList = new List<Props>();
        for (int i = 0; i < fProbability.Length; i++)
        {
            if (UnityEngine.Random.value <= fProbability[i])
            {
                // A slot whose weighted pick yields nothing is skipped without ending the roll.
                AwardGoods item = allAwardItems[i].GetGoods();
                if (item == null)
                    continue;
                propsList.Add(PropsManager.CreateProps(item.iGoods, item.iCount));
            }
        }

        return propsList;

    }

    //获得展示物品的Desc
    public void InitAwardShow(string show_name, Dictionary<int, AwardShow> allShow)
    {
        // Parses "showId,count|..." and copies the level, quality, name, description and icon of
        // each known id into a new AwardShow with that count; unknown ids, a missing count and
        // parse failures are skipped.
        List<AwardShow> showList = new List<AwardShow>();
        string[] item = show_name.Split('|');
        if (item != null && item.Length > 0)
        {
            for (int j = 0; j < item.Length; ++j)
            {
                string[] itemSplit = item[j].Split(',');
                if (itemSplit == null)
                    continue;
                try
                {
                    int id = int.Parse(itemSplit[0]);
                    int count = int.Parse(itemSplit[1]);
                    if (allShow.ContainsKey(id))
                    {
                        AwardShow show = new AwardShow();
                        show.iLevel = allShow[id].iLevel;
                        show.iQuality = allShow[id].iQuality;
                        show.strName = allShow[id].strName;
                        show.strDes = allShow[id].strDes;
                        show.strIcon = allShow[id].strIcon;
                        show.iCount = count;
                        showList.Add(show);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        allAwardShows = showList.ToArray();
    }

}

public class AwardItem
{
    //该道具中物品的权重之和
    public int iSumWeight;
    //所有物品奖励
    public AwardGoods[] allGoods;

    /// <summary>
    /// Parses "goodsId[,count[,weight]]|..." with count and weight defaulting to 1, adding each
    /// weight to iSumWeight. A null string leaves allGoods null, so GetGoods returns null.
    /// </summary>
    public AwardItem(string item)
    {
        if (item == null)
            return;

        string[] goods = item.Split('|');
        if (goods == null || goods.Length < 1)
            return;

        List<AwardGoods> list = new List<AwardGoods>();

        for (int i = 0; i < goods.Length; ++i)
        {
            string[] goodItem = goods[i].Split(',');
            if (goodItem == null || goodItem.Length < 1)
                continue;

            try
            {
                AwardGoods adwardItem = new AwardGoods();
                adwardItem.iGoods = int.Parse(goodItem[0]);
                adwardItem.iCount = 1;
                adwardItem.iWeight = 1;
                if (goodItem.Length > 1)
                {
                    adwardItem.iCount = int.Parse(goodItem[1]);
                }
                if (goodItem.Length > 2)
                {
                    adwardItem.iWeight = int.Parse(goodItem[2]);
                }
                iSumWeight += adwardItem.iWeight;
                list.Add(adwardItem);
            }
            catch(Exception)
            {
            	
            }
        }

        allGoods = list.ToArray();
    }

    /// <summary>
    /// Weighted pick: with weights 3 and 1 the sum is 4, a roll of 0 to 2 returns the first entry
    /// and a roll of 3 returns the second.
    /// </summary>
    public AwardGoods GetGoods()
    {
        if (allGoods == null)
            return null;

        // The int overload excludes iSumWeight, so rolls run from 0 to the sum minus one; with no
        // goods the sum is 0, the roll is 0, and the loop below never runs.
        int value = UnityEngine.Random.Range(0, iSumWeight);

        for (int i = 0; i < allGoods.Length; i++)
        {
            if (value < allGoods[i].iWeight)
                return allGoods[i];
            else
                value -= allGoods[i].iWeight;
        }

        // Reached when the roll passes every weight, for example when allGoods is empty.
        return null;

    }

}

//奖励道具
public class AwardGoods
{
    public int iGoods;
    public int iCount;
    public int iWeight;
}

//用于展示奖励
public class AwardShow
{
    public int iShowId;
    public string strName;
    public string strIcon;
    public int iQuality;
    public string strDes;
    public int iLevel;
    public Texture2D icon;
    public int iCount;
}
