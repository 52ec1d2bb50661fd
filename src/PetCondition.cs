/*
 * Two battle-pet conditions. Each reads its number from the first "|" field of calc_parm and sets
 * isDone only in Reset, from PetManager: one checks that the given pet is in battle, the other
 * that at least the given count of pets is in battle. Check ignores its input, so the result
 * changes only when Reset runs again.
 */
using System;
using ComponentEngine;
/// <summary>
/// 当前玩家正在出战XX宠物
/// </summary>
public sealed class WithPetCondition : BaseCondition
{

    private int iPetId;

    public WithPetCondition()
    {
    }


    public override void InitParm(string show_parm, string calc_parm)
    {
        base.InitParm(show_parm, calc_parm);

        string[] item = calc_parm.Split('|');
        if (item != null && item.Length > 0)
        {
            iPetId = int.Parse(item[0]);
        }
    }

    public override void Reset()
    {
        isDone = PetManager.IsPetInBattle(iPetId);
    }

    public override void Check(double[] parm)
    {
        return;
    }

}

/// <summary>
/// 当前存在XX只出战宠物
/// </summary>
public sealed class WithPetCountConditon : BaseCondition
{

    private int iPetCount;

    public WithPetCountConditon()
    {
    }


    public override void InitParm(string show_parm, string calc_parm)
    {
        base.InitParm(show_parm, calc_parm);

        string[] item = calc_parm.Split('|');
        if (item != null && item.Length > 0)
        {
            iPetCount = int.Parse(item[0]);
        }
    }

    public override void Reset()
    {
        // With iPetCount 2, isDone holds for 2 or more pets in battle.
        isDone = PetManager.BattlePetCount >= iPetCount;
    }

    public override void Check(double[] parm)
    {
        return;
    }

}
