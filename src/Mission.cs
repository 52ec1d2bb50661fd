/*
 * Mission state for daily tasks, tiered achievements and login rewards. A Mission tracks a
 * progress value against a need; setting Value recomputes State (-1 unmet, 0 claimable, 1 claimed)
 * and a green or red progress string, and entering State 0 asks RewardManager to recheck all award
 * states. HandleGetAward rolls the current RewardInfo and hands each prop to PropsManager.
 * AchievementMission holds parallel arrays of needs and rewards parsed by InitCondition; Init
 * selects tier 0, and each claim moves to the next tier and re-evaluates against it. LoginReward
 * parses a goods list and grants or loads icons for each entry.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;

//公共类型
public class Mission
{
    //任务id
    public int iMissionId;
    //任务名称
    public string strName;
    //任务品质
    public byte bQuality;
    //任务描述
    public string strInfo;
    public string strDes;

    //任务目标参数值
    protected float iValue;
    public int iNeed;

    public string strProgress;
    //奖励
    public RewardInfo currReward;

    //任务状态标志
    private int iState;

    public Mission()
    {
    }

    /// <summary>
    /// 任务状态属性
    /// 0： 表示可领取奖励，1：表示已领取奖励，-1：表示还未达成
    /// </summary>
    public int State
    {
        get
        {
            return iState;
        }
        set
        {
            iState = value;

            // Only entering 0 triggers the global recheck; setting -1 or 1 does not, so callers
            // that set those values must trigger any recheck themselves.
            if (iState == 0)
            {
                RewardManager.CheckAllAwardState();
            }
        }
    }

    /// <summary>
    /// 任务目标值属性
    /// </summary>
    public float Value
    {
        get
        {
            return iValue;
        }
        set
        {
            iValue = value;

            // With iNeed 10, setting Value to 12 gives State 0 and the progress
            // "<color=green>12</color>/10"; setting 7 gives State -1 and a red 7.
            if (iValue >= iNeed)
            {
                State = 0;
                strProgress = string.Format("<color=green>{0}</color>/{1}", iValue, iNeed);
            }
            else
            {
                State = -1;
                strProgress = string.Format("<color=red>{0}</color>/{1}", iValue, iNeed);
            }
        }
    }

    /// <summary>
    /// Rolls the current reward once; each prop it returns is passed to PropsManager. A null reward
    /// or a null roll result still marks the mission claimed.
    /// </summary>
    public virtual void HandleGetAward()
    {
        if (currReward != null)
        {
            List<Props> propsList = currReward.GetAward();
            if (propsList != null)
            {
                foreach (Props props in propsList)
                {
                    PropsManager.HandleGetProps(props, true, string.Empty, 1);
                }
            }
        }
        // State 1 does not trigger the recheck in the setter, so it is called explicitly after
        // marking the mission claimed.
        State = 1;
        RewardManager.CheckAllAwardState();
    }


    /// <summary>
    /// Loads a 60 by 60 icon for every shown award item of the current reward; FreeIcon releases
    /// them by the same icon names, so the two should be called for the same currReward.
    /// </summary>
    public void LoadIcon()
    {
        if (currReward != null && currReward.allAwardShows != null)
        {
            for (int i = 0; i < currReward.allAwardShows.Length; i++)
            {
                currReward.allAwardShows[i].icon = Resource.GetIcon(currReward.allAwardShows[i].strIcon, 60, 60, false, false);
            }
        }
    }

    public void FreeIcon()
    {
        if (currReward != null && currReward.allAwardShows != null)
        {
            for (int i = 0; i < currReward.allAwardShows.Length; i++)
            {
                Resource.FreeIcon(currReward.allAwardShows[i].strIcon);
            }
        }
    }

}



/// <summary>
/// 每日任务
/// </summary>
public class DayMission : Mission
{
    //每日任务类型
    public DayMissionType Type;
    public DayMission()
    {

    }


    /// <summary>
    /// Adds to the running value through the Value setter, then reports a finish to Statistics
    /// whenever the update leaves State at 0, which can happen on more than one call.
    /// </summary>
    public void CheckCondition(int value)
    {
        Value += value;
        if (State == 0)
        {
            Statistics.OnMission((int)Statistics.EMissionStatus.Finish, string.Format("每日任务:{0}",strName), string.Empty);
        }
    }

    public override void HandleGetAward()
    {
        base.HandleGetAward();
    }
}


/// <summary>
/// 成就任务
/// </summary>
public class AchievementMission : Mission
{
    //成就任务类型
    public AchievementType Type;
    public int iLimitValue;

    //目标值
    public int[] NeedParm;
    //奖励列表
    public RewardInfo[] Reward;
    //当前目标值和奖励的下标
    public int iCurrNeedIndex;

    public bool autoGetAward;


    public AchievementMission()
    {

    }

    /// <summary>
    /// Selects tier 0 and resets progress; with no parsed needs it returns before touching iNeed,
    /// currReward or strDes.
    /// </summary>
    public void Init()
    {
        iCurrNeedIndex = 0;
        if (NeedParm == null || NeedParm.Length < 1)
            return;
        iNeed = NeedParm[iCurrNeedIndex];
        // Reward must be at least as long as NeedParm. InitCondition fills both from the same
        // loop and drops a pair whose need or reward fails to parse as a whole.
        currReward = Reward[iCurrNeedIndex];
        iValue = 0;
        string needValue = iNeed.ToString();

        // Player level starts at 0 shown in red, checkpoint goals show the scene name instead of a
        // count, and other types go through the Value setter to build their progress text.
        switch (Type)
        {
            case AchievementType.EPlayerLevel:
                iValue = 0;
                State = -1;
                strProgress = string.Format("<color=red>{0}</color>/{1}", iValue, iNeed);
                break;
            case AchievementType.EFinishCheckpoint:
                State = -1;
                needValue = ChooseFubenGUI.GetSceneName(iNeed);
                strProgress = string.Format("<color=red>{0}</color>", needValue);
                break;
            default:
                Value = iValue;
                break;
        }

        // strInfo is a format string: {0} receives the need (or scene name) and {1} the limit when
        // iLimitValue is above 0. For example "{0} in {1}" with need 5 and limit 3 gives "5 in 3".
        if (iLimitValue > 0)
        {
            strDes = string.Format(strInfo, needValue, iLimitValue);
        }
        else
        {
            strDes = string.Format(strInfo, needValue);
        }
    }

    /// <summary>
    /// Parses "need,rewardId|need,rewardId"; an entry with fewer than two fields or a failed parse
    /// is skipped, and fields after the second are ignored. A null string leaves the previous
    /// arrays as they were.
    /// </summary>
    public void InitCondition(string condition)
    {
        if (condition == null)
            return;

        string[] allCondition = condition.Split('|');
        if (allCondition == null || allCondition.Length < 1)
            return;
        List<int> needList = new List<int>();
        List<RewardInfo> rewardInfoList = new List<RewardInfo>();
        foreach (string item in allCondition)
        {
            string[] pair = item.Split(',');
            if (pair == null || pair.Length < 2)
                continue;
            try
            {
                // The need is parsed before anything is added, and the reward is added before the
                // need, so a failure at either parse adds nothing and the two lists stay the same
                // length.
                int need = int.Parse(pair[0]);
                rewardInfoList.Add(RewardManager.GetRewardInfo(int.Parse(pair[1])));
                needList.Add(need);
            }
            catch (Exception)
            {
            }
        }

        NeedParm = needList.ToArray();
        Reward = rewardInfoList.ToArray();
        needList.Clear();
        rewardInfoList.Clear();
        needList = null;
        rewardInfoList = null;
    }

    /// <summary>
    /// After the base claim sets State 1, moves to the next tier if there is one and re-evaluates
    /// it; on the last tier the mission stays claimed.
    /// </summary>
    public override void HandleGetAward()
    {
        base.HandleGetAward();

        if (iCurrNeedIndex + 1 < NeedParm.Length)
        {
            iCurrNeedIndex ++;
            // The old reward's icons are freed before currReward changes, because FreeIcon works
            // on whatever reward is current.
            FreeIcon();
            iNeed = NeedParm[iCurrNeedIndex];
            currReward = Reward[iCurrNeedIndex];
            LoadIcon();

            string needValue = iNeed.ToString();

            switch (Type)
            {
                case AchievementType.EPlayerLevel:
                    // Level progress is kept across tiers: with level 25 and tiers 10, 20, 30,
                    // claiming tier 20 moves to need 30 and shows 25/30 in red.
                    if (iValue >= iNeed)
                    {
                        State = 0;
                        strProgress = string.Format("<color=green>{0}</color>/{1}", iValue, iNeed);
                    }
                    else
                    {
                        State = -1;
                        strProgress = string.Format("<color=red>{0}</color>/{1}", iValue, iNeed);
                    }
                    break;
                case AchievementType.EFinishCheckpoint:
                    needValue = ChooseFubenGUI.GetSceneName(iNeed);

                    // Checkpoint tiers ask ChooseFubenGUI whether the new target scene is already
                    // finished instead of using iValue.
                    if (ChooseFubenGUI.IsSceneFinish(iNeed))
                    {
                        State = 0;
                        strProgress = string.Format("<color=green>{0}</color>", ChooseFubenGUI.GetSceneName(iNeed));
                    }
                    else
                    {
                        State = -1;
                        strProgress = string.Format("<color=red>{0}</color>", ChooseFubenGUI.GetSceneName(iNeed));
                    }
                    break;
                default:
                    // Counting types push the accumulated value through the setter so State and
                    // text match the new need.
                    Value = iValue;
                    break;
            }

            if (iLimitValue > 0)
            {
                strDes = string.Format(strInfo, needValue, iLimitValue);
            }
            else
            {
                strDes = string.Format(strInfo, needValue);
            }
            
        }
    }

    /// <summary>
    /// Progress event for this achievement; when iLimitValue is above 0, only events whose limit
    /// matches it exactly are counted.
    /// </summary>
    public void CheckCondition(float value, int limit)
    {
        if (iLimitValue > 0 && iLimitValue != limit)
            return;

        switch (Type)
        {
            case AchievementType.EPlayerLevel:
                // Level progress only ever rises: a value of 8 after 12 is ignored and changes
                // neither State nor text.
                if (value > iValue)
                {
                    iValue = value;
                    if (iValue >= iNeed)
                    {
                        State = 0;
                        strProgress = string.Format("<color=green>{0}</color>/{1}", iValue, iNeed);
                    }
                    else
                    {
                        State = -1;
                        strProgress = string.Format("<color=red>{0}</color>/{1}", iValue, iNeed);
                    }
                }
                break;
            case AchievementType.EFinishCheckpoint:
                // Once a checkpoint goal is claimable, further events are ignored; otherwise only
                // a value equal to the target scene id completes it.
                if (State != 0)
                {
                    if (value == iNeed)
                    {
                        State = 0;
                        strProgress = string.Format("<color=green>{0}</color>", ChooseFubenGUI.GetSceneName(iNeed));
                        iValue = value;
                    }
                    else
                    {
                        State = -1;
                        strProgress = string.Format("<color=red>{0}</color>", ChooseFubenGUI.GetSceneName(iNeed));
                    }
                }
                break;
            default:
                // Other types accumulate, so a value of 3 after 4 gives 7.
                Value += value;
                break;
        }

        if (State == 0)
        {
            Statistics.OnMission((int)Statistics.EMissionStatus.Finish, string.Format("成就任务:{0}", strName), string.Empty);
            // Auto-claim runs HandleGetAward once; if the next tier is already met, it is left at
            // State 0 and claimed on a later call rather than inside this one.
            if (autoGetAward)
            {
                HandleGetAward();
            }
        }




    }



}


public class LoginReward
{
    public int iDay;
    public Goods[] goods;
    public bool isProps;
    public LoginReward()
    {

    }

    /// <summary>
    /// Each Goods entry is granted in order and all of them share one newProps reference, which
    /// starts as null.
    /// </summary>
    public void HandleGetProps()
    {
        if (goods != null)
        {
            Props[] newProps = null;
            for (int i = 0; i < goods.Length; i++)
            {
                goods[i].HandleGetGoods(ref newProps);
            }
        }
    }

    /// <summary>
    /// Parses "propId,count|propId,count" into Goods filled in by PropsManager; entries whose id is
    /// 0 or less, or that fail to parse, are skipped.
    /// </summary>
    public void InitGoods(string good)
    {
        if (good == null)
            return;
        string[] subGoods = good.Split('|');
        if (subGoods == null || subGoods.Length < 1)
            return;

        List<Goods> goodsList = new List<Goods>();
        string showValue = string.Empty;
        foreach (string item in subGoods)
        {
            try
            {
                string[] subGoodItem = item.Split(',');
                Goods newgood = new Goods();
                newgood.iPropId = int.Parse(subGoodItem[0]);
                if (newgood.iPropId <= 0)
                    continue;
                newgood.NeedCount = int.Parse(subGoodItem[1]);
                PropsManager.GetPropBaseInfo(ref newgood);
                goodsList.Add(newgood);
                if (showValue != string.Empty)
                    showValue += "\n";
                if (newgood.iPropId < 10)
                    showValue += string.Format("{0}X{1}",newgood.strName,newgood.NeedCount);
                else if (newgood.iPropId < 1000)
                    showValue += string.Format("{0}", newgood.strName);
                else
                    showValue += string.Format("{0}个{1}",newgood.NeedCount, newgood.strName);
            }
            catch (Exception e)
            {
            }
        }
        goods = goodsList.ToArray();
    }

    public void LoadIcon()
    {
        if (goods != null)
        {
            for (int j = 0; j < goods.Length; j++)
            {
                goods[j].LoadIcon(false);
            }
        }
    }

    public void FreeIcon()
    {
        if (goods != null)
        {
            for (int j = 0; j < goods.Length; j++)
            {
                // Uses the same Goods.LoadIcon call as LoadIcon, passing true instead of false.
                goods[j].LoadIcon(true);
            }
        }
    }
}
