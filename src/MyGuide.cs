/*
 * Describes one tutorial guide built from configuration strings. ComputeTrigger picks the event
 * that starts the guide, ComputeConditions builds the checks that must hold, and ComputeSteps
 * builds the ordered step objects. MeetTheConditions evaluates the stored checks against live
 * level, scene, GUI, pet, prop, fashion, reward and store state. Each parser replaces only its own
 * field, so they can be called in any order. MyGuideTrigger is the plain holder for the parsed
 * trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyGuide
{
   /// <summary>
   /// Trigger kinds, taken from the integer before the comma in a trigger entry. The enum cast does
   /// not check the range, so any integer is accepted.
   /// </summary>
   public enum ETrigger
    {
        EEnterScene=1,
        EOpenGUI=2,
        ECloseGUI=3,
        EAcceptMission=4,       // 接受任务
        ESyncMission=5,         // 提交任务
        EFinishMission=6,       // 完成任务，奖励已发放
        ELevelUp=7,             // 玩家升级
        ESceneEventActive=8,    // 触发某任务事件
        EPlayerDie=9,           // 玩家死亡
    }
   public enum ECondition
    {
        EMissionStatus = 1,
        ECurrLevel = 2,
        ECurrScene=3,
        EShowGUI=4,
        EIsAutoFighting=5,      // 查询玩家是不是处于自动挂机状态
        EShowUseProps=6,             // 检测道具是否可否使用（只用于道具使用时的场景限制）
        ESceneState=7,         // 副本状态
        EReliveTime=8,          // 复活倒计时
        EFashionStatus=9,       // 时装是否解锁
        EPetStatus=10,          // 宠物是否解锁
        ELoginAwardStatus=11,   // 天登录奖励领取状态
        EHadPetCount=12,        // 检测宠物数量
        EBattlePetCount=13,     // 检测出战宠物数量
        ESceneApp=14,           // 特定副本的全部状态
        EHadProp=15,            // 是不是有指定的道具
        EStoreState=16,		    // 检查商品购买次数剩余
        EFashionEquipStatus=17,		    // 检查时装穿戴状态
    }

    public int iGuideId;
    public int iMaxTime;
    public int iCurrTime;

    /// <summary>
    /// Null until ComputeConditions runs. Null or empty means the guide has no conditions and
    /// always qualifies.
    /// </summary>
    public MyGuideCondition[] Conditions;
    public MyGuideTrigger Trigger;

    /// <summary>
    /// Null until ComputeSteps runs with a non-null string.
    /// </summary>
    public List<BaseGuideStep> AllSteps;

    public MyGuide()
    {

    }

    /// <summary>
    /// Entries are separated by '|', each as "type,parameter". Entries with fewer than two fields
    /// are skipped, and fields after the second are ignored. Every valid entry overwrites Trigger,
    /// so only the last one is kept: "2,105|7,10" leaves ELevelUp with parameter "10". A null
    /// string leaves Trigger unchanged.
    /// </summary>
    public void ComputeTrigger(string str_trigger)
    {
        if (str_trigger==null)
        {
            return;
        }

        string[] allTriggers = str_trigger.Split(new char[] { '|' });
        if (allTriggers == null || allTriggers.Length<1)
        {
            return;
        }
        foreach (string trigger in allTriggers)
        {
            string[] singleTrigger = trigger.Split(new char[] { ',' });
            if (singleTrigger == null || singleTrigger.Length < 2)
            {
                continue;
            }
            try
            {
                // The trigger is replaced only after the parse, so a bad type keeps the previous one.
                MyGuideTrigger guideTrigger = new MyGuideTrigger();
                guideTrigger.Type = (ETrigger)(int.Parse(singleTrigger[0]));
                guideTrigger.Fir_parm = singleTrigger[1];
                Trigger = guideTrigger;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Entries are separated by '|', each as "type#p1,p2,...". An entry without '#', or with a
    /// non-integer type, is skipped. Conditions is always replaced, even by an empty array. For
    /// example, "2#10,20|3#1001" gives a level range of 10 to 20 and a scene id of 1001.
    /// </summary>
    public void ComputeConditions(string str_condition)
    {
        if (str_condition == null)
        {
            return;
        }
        string[] allConditions = str_condition.Split(new char[] { '|' });
        if (allConditions == null || allConditions.Length < 1)
        {
            return;
        }

        List<MyGuideCondition> condiLst = new List<MyGuideCondition>();
        foreach (string condi in allConditions)
        {
            string[] singleCondition = condi.Split(new char[] { '#' });
            if (singleCondition == null || singleCondition.Length < 2)
            {
                continue;
            }
            try
            {
                MyGuideCondition myconditon;
                myconditon= new MyGuideCondition();
                myconditon.Type = (ECondition)(int.Parse(singleCondition[0]));
                myconditon.parms = singleCondition[1].Split(new char[] { ',' });
                condiLst.Add(myconditon);
            }
            catch (Exception)
            {
            }
        }
        Conditions = condiLst.ToArray();
    }

    /// <summary>
    /// Entries are separated by '|', each as "type@parameters". Only the text between the first and
    /// second '@' reaches the step constructor. Unlike the other parsers, a non-integer type or a
    /// constructor exception propagates out of this method. A null string leaves AllSteps as it
    /// was.
    /// </summary>
    public void ComputeSteps(string str_step)
    {
        if (str_step == null)
        {
            return;
        }
        AllSteps = new List<BaseGuideStep>();
        string[] sigleSteps = str_step.Split(new char[] { '|' });
        for (int i = 0; i < sigleSteps.Length; i++)
        {
            if (sigleSteps[i] == null)
            {
                continue;
            }
            string[] step = sigleSteps[i].Split(new char[] { '@' });
            if (step.Length<2)
            {
                continue;
            }
            MyGuideType type =(MyGuideType)int.Parse(step[0]);
            BaseGuideStep baseStep = null;
            // A type without a case leaves baseStep null, and that null is still appended.
            switch (type)
            {
                case MyGuideType.ETalk:
                    baseStep = new TalkGuideStep(step[1]);
                    break;
                case MyGuideType.EOpenUI:
                    baseStep = new OpenUIGuideStep(step[1]);
                    break;
                case MyGuideType.EMoveUIArea:
                    baseStep = new MoveUIGuideStep(step[1]);
                    break;
                case MyGuideType.EGetSkill:
                    baseStep = new GetSkillGuideStep(step[1]);
                    break;
                case MyGuideType.EEvent:
                    baseStep = new EventGuideStep(step[1]);
                    break;
                case MyGuideType.EClickUIArea:
                    baseStep = new ClickUIGuideStep(step[1]);
                    break;
            }

            AllSteps.Add(baseStep);
        }

    }

    /// <summary>
    /// All conditions must hold, checked in order. Any exception in one condition, such as a
    /// missing or malformed parameter, makes that condition fail.
    /// </summary>
    public bool MeetTheConditions()
    {
        if (Conditions == null || Conditions.Length<1)
        {
            return true;
        }

        for (int i = 0; i < Conditions.Length; i++)
        {
            try
            {
                switch (Conditions[i].Type)
                {
                    case ECondition.ECurrLevel:
                        {
                            // Inclusive range: parameters "10,20" pass levels 10 through 20 and
                            // fail 9 or 21.
                            if (PlayerManager.player.Level < int.Parse(Conditions[i].parms[0]) || PlayerManager.player.Level > int.Parse(Conditions[i].parms[1]))
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.ECurrScene:
                        {
                            // Passes only in the scene whose base id equals parms[0].
                            if (SceneManager.sceneCore.iBaseId != int.Parse(Conditions[i].parms[0]))
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EShowGUI:
                        {
                            // Passes while the GUI manager finds the GUI with id parms[0].
                            if (Control.guiManager.FindGUI(int.Parse(Conditions[i].parms[0])) == null)
                            {
                                return false;
                            }
                        }
                        break;
                    // A parms[0] of 0 requires the player not to be under AI control; any other
                    // value requires AI control.
                    case ECondition.EIsAutoFighting:
                        {
                            // 是否允许挂机
                            if (int.Parse(Conditions[i].parms[0]) == 0)
                            {
                                if (PlayerManager.playerState.IsAiControl)
                                {
                                    return false;
                                }
                            }
                            // 是否处于挂机中
                            else
                            {
                                if (!PlayerManager.playerState.IsAiControl)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.ESceneState:
                        {
                            // Parameters are a scene id and a wanted state. A wanted state of 1
                            // passes for any current value of 1 or more, while any other wanted
                            // state must match exactly. For example, "5,1" passes when
                            // GetSceneApp(5) returns 2, but "5,2" fails for 3.
                            if (Conditions[i].parms.Length < 2)
                            {
                                return false;
                            }
                            int iAppState=int.Parse(Conditions[i].parms[1]);
                            int iSceneApp = ChooseFubenGUI.GetSceneApp(int.Parse(Conditions[i].parms[0]));
                            if (iAppState==1)
                            {
                                if (iSceneApp< iAppState)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (iSceneApp != iAppState)
                                {
                                    return false;
                                }
                            }
                            
                        }
                        break;
                    case ECondition.EReliveTime:
                        {
                            // Passes only when the relive countdown equals parms[0] exactly.
                            if (Control.sceneManager.ReliveTime !=int.Parse(Conditions[i].parms[0]))
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EFashionStatus:
                        {
                            // A parms[0] of 1 requires the fashion to be owned; any other value
                            // requires it not to be. parms[1] is the fashion type, and parms[2]
                            // must fit in a byte, or the parse throws and the condition fails.
                            if (int.Parse(Conditions[i].parms[0]) == 1)
                            {
                                if (!FashionManagr.IsHadFashion((EFashionType)(int.Parse(Conditions[i].parms[1])), byte.Parse(Conditions[i].parms[2]), -1, -1))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (FashionManagr.IsHadFashion((EFashionType)(int.Parse(Conditions[i].parms[1])), byte.Parse(Conditions[i].parms[2]), -1, -1))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.EFashionEquipStatus:
                        {
                            // Same layout as EFashionStatus, but tested against what is worn
                            // rather than what is owned.
                            if (int.Parse(Conditions[i].parms[0]) == 1)
                            {
                                if (!FashionManagr.IsDressFashion((EFashionType)(int.Parse(Conditions[i].parms[1])), byte.Parse(Conditions[i].parms[2])))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (FashionManagr.IsDressFashion((EFashionType)(int.Parse(Conditions[i].parms[1])), byte.Parse(Conditions[i].parms[2])))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.EPetStatus:
                        {

                            // A parms[0] of 1 requires pet parms[1] to be owned; any other value
                            // requires it not to be.
                            if (int.Parse(Conditions[i].parms[0]) == 1)
                            {
                                if (!PetManager.IsHadPet(int.Parse(Conditions[i].parms[1])))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (PetManager.IsHadPet(int.Parse(Conditions[i].parms[1])))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.ELoginAwardStatus:
                        {
                            // Parameters are an award id and a wanted state, and fewer than two
                            // fail. A state of 1 requires the award to have been collected; any
                            // other value requires it not to have been.
                            if (Conditions[i].parms.Length < 2)
                            {
                                return false;
                            }
                            int iid = int.Parse(Conditions[i].parms[0]);
                            if (int.Parse(Conditions[i].parms[1]) == 1)
                            {
                                if (!RewardManager.IsGetDayLoginAward(iid))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (RewardManager.IsGetDayLoginAward(iid))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ECondition.EBattlePetCount:
                        {
                            // A count of 0 means no battle pets at all, and any other count is a
                            // minimum. For example, count 0 fails with one battle pet, and count 2
                            // fails with one but passes with three.
                            int iCount = int.Parse(Conditions[i].parms[0]);
                            if (iCount == 0)
                            {
                                if (PetManager.BattlePetCount > 0)
                                {
                                    return false;
                                }
                            }
                            if (PetManager.BattlePetCount < iCount)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EHadPetCount:
                        {

                            // Same rule as EBattlePetCount, applied to all owned pets.
                            int iCount = int.Parse(Conditions[i].parms[0]);
                            if (iCount == 0)
                            {
                                if (PetManager.HadPetCount > 0)
                                {
                                    return false;
                                }
                            }
                            if (PetManager.HadPetCount < iCount)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.ESceneApp:
                        {
                            // Exact match, unlike ESceneState, which treats 1 as a minimum.
                            int iSceneApp = ChooseFubenGUI.GetSceneApp(int.Parse(Conditions[i].parms[0]));
                            if (iSceneApp != int.Parse(Conditions[i].parms[1]))
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EHadProp:
                        {
                            int iPropID = int.Parse(Conditions[i].parms[0]);
                            // The required count defaults to 1. Zero means the prop must not be
                            // held, and any other count is a minimum, so "3001,5" needs at least
                            // five of prop 3001.
                            int iHadcount = 1;
                            if (Conditions[i].parms.Length > 1)
                            {
                                iHadcount = int.Parse(Conditions[i].parms[1]);
                            }
                            if (iHadcount == 0)
                            {
                                if (PropsManager.GetPropsCount(iPropID) > iHadcount)
                                {
                                    return false;
                                }
                            }
                            if (PropsManager.GetPropsCount(iPropID) < iHadcount)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EStoreState:
                        {
                            //条件为，库中id和购买次数和状态
                            int iProductID = int.Parse(Conditions[i].parms[0]);
                            int iStatus = 1;//1可买，0已买
                            if (Conditions[i].parms.Length > 1)
                            {
                                iStatus = int.Parse(Conditions[i].parms[1]);
                            }
                            // A wanted status of 0 requires GetStoreCurrBuyTime to return exactly
                            // 0. Otherwise the returned value must be at least the status, which
                            // defaults to 1.
                            int iCount = StoreManager.GetStoreCurrBuyTime(iProductID);
                            if (iStatus == 0)
                            {
                                if (iCount != iStatus)
                                {
                                    return false;
                                }
                            }
                            else if (iCount < iStatus)
                            {
                                return false;
                            }
                        }
                        break;
                   
                    // EMissionStatus, EShowUseProps and any unlisted type add no check and pass.
                    default:
                        break;
                }

            }
            catch (Exception)
            {
                // Covers absent parameters, such as a missing parms[1], as well as parse failures.
                // The first failure ends the loop with false.
                return false;
            }

        }
        return true;
    }
}

/// <summary>
/// Holds one parsed trigger: its kind and the unparsed text of its first parameter.
/// </summary>
public class MyGuideTrigger
{
    public MyGuide.ETrigger Type;
    public string Fir_parm;

    public MyGuideTrigger()
    {
    }
}
