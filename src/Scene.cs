/*
 * Dungeon chapter and stage data. A Chapter lists its Scene stages. Each Scene holds camera,
 * music, spawn, cost and reward settings together with its parser helpers: SetLoginTips and
 * GetLoginTips keep tip ids and pick one at random, SetCondition resolves condition ids against
 * the shared static Conditions table, and SetCameraEffect reads three camera effect values.
 * SceneAward maps a scene id to its first clear, clear and drop reward ids.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;

using UnityEngine;

/// <summary>
/// 副本章节
/// </summary>
public class Chapter
{
    //副本章节id
    public int iChapterID;
    //副本名称
    public string strName;
    //副本预览图
    public string strIcon;
    public Texture2D icon;

    public int iCurStar;

    public List<Scene> checkpoints;

    public Chapter()
    {
    }

}

/// <summary>
/// 副本章节关卡
/// </summary>
public class Scene
{
    //副本章节关卡id
    public int iSceneID;
    //场景大类
    public ESceneType iBigType;
    //副本章节编号
    public int iChapter;
    //副本名称
    public string strName;
    //显示名称
    public string strTag;
    //副本资源
    public string strResource;
    //副本预览图
    public string strIcon;
    //副本关卡背景音乐
    public string strBgMusic;
    public string strSpMusic;
    //播放模式
    public byte musicMode;
    //特殊音乐出现的间隔
    public float fMusicInterval;

    //相机初始角度
    public float fCameraAngle;
    //相机初始距离
    public float fCameraDist;
    //相机初始高度
    public float fCameraHeight;

    public float fBossCameraAngle;
    public float fBossCameraDist;
    public float fBossCameraHeight;

    //特效使用属性
    //主要用于记录场景中怪物从哪一个区域开始刷
    public int iStartPartition = 0;
    //特效使用属性
    //主要用于记录该场景中到哪一个区域需要结束
    public int iEndPartition = 0;

    // 关卡时间
    public float fLimitTime = 0.0f;

    public float fCameraThreshhold = 0.3f;
    public float fCameraIntensity = 0.41f;
    public float fCameraBlurSize = 2.0f;

    //主角出生点
    public Vector3 bornPos;
    //主角初始朝向
    public Vector3 bornDir;

    //简短介绍
    public string strDes;

    //体力消耗
    public int iNeedTili;
    //最低战斗力要求
    public int iNeedPower;

    //该副本关卡的进入提示信息
    public List<int> loginTips;
    /// <summary>
    /// Picks one stored tip id at random and turns it into text through ChooseFubenGUI; with no ids
    /// it returns an empty string.
    /// </summary>
    public string GetLoginTips()
    {
        if (loginTips != null && loginTips.Count > 0)
        {
            // The int overload excludes Count, so every index from 0 to Count minus one can be
            // chosen.
            int tipsIndex = UnityEngine.Random.Range(0, loginTips.Count);
            tipsIndex = loginTips[tipsIndex];

            return ChooseFubenGUI.GetTips(tipsIndex);
        }
        return string.Empty;
    }
    /// <summary>
    /// Replaces any earlier list; parts that are not integers are skipped, so "3|x|5" stores 3 and
    /// 5.
    /// </summary>
    public void SetLoginTips(string tips)
    {
        loginTips = new List<int>();
        string[] item = tips.Split('|');
        if(item == null || item.Length < 1)
            return;
        foreach (string tipsItem in item)
        {
            try
            {
                loginTips.Add(int.Parse(tipsItem));
            }
            catch (Exception)
            {
            }
        }
    }

    //完成条件
    public BaseCondition[] finishCondition;
    /// <summary>
    /// Resolves each "|"-separated id through the static Conditions table. Ids that are missing or
    /// not integers are skipped, and the resulting array holds the shared condition objects rather
    /// than copies.
    /// </summary>
    public void SetCondition(string str_condition)
    {
        List<BaseCondition> list = new List<BaseCondition>();
        string[] item = str_condition.Split('|');
        if (item == null || item.Length < 1)
            return;
        foreach (string cond in item)
        {
            if (cond == null)
                continue;
            try
            {
                int id = int.Parse(cond);
                // Conditions must be filled before this runs; while it is null each lookup throws
                // inside the try, the exception is caught, and finishCondition ends up empty.
                if (Conditions.ContainsKey(id))
                {
                    list.Add(Conditions[id]);
                }
            }
            catch (Exception e)
            {
            }
        }
        finishCondition = list.ToArray();
    }
    /// <summary>
    /// One table shared by every Scene, keyed by condition id.
    /// </summary>
    public static Dictionary<int, BaseCondition> Conditions;

    public void SetCameraEffect(string effect)
    {
        if (effect == null)
            return;

        string[] subEffect = effect.Split('|');
        // Needs at least three parts, and parts after the third are ignored. A parse failure
        // partway keeps values already assigned, so "0.5|x|2" sets the threshold to 0.5 while
        // intensity and blur size keep their defaults of 0.41 and 2.0.
        if (subEffect.Length > 2)
        {
            try
            {
                fCameraThreshhold = float.Parse(subEffect[0]);
                fCameraIntensity = float.Parse(subEffect[1]);
                fCameraBlurSize = float.Parse(subEffect[2]);
            }
            catch (Exception)
            {

            }
        }
    }
    //客户端所需条件的id
    public int iApp;

    //是否世界boss
    public bool isBossCheckpoint;
    //刷多少钱怪物
    public float fBornMonsterDuration;

    //通关后首次奖励
    public RewardInfo firstCompleteReward;
    //通关后掉落奖励
    public RewardInfo dropReward;
    //通关后额外奖励
    public RewardInfo completeReward;

    //角色死亡后的复活次数
    public int iReliveTime;
    //复活消耗
    public int iReliveConsume;
    //世界排行榜送重生次数
    public int iRegenTime;
}


//每个副本关卡的奖励信息
public class SceneAward
{
    //对应的关卡id
    public int iScene;
    //首次通过关卡后的奖励编号
    public int iFirstAward;
    //通关后的奖励编号
    public int iCompleteAward;
    //通关后的掉落编号
    public int iDropAward;
}
