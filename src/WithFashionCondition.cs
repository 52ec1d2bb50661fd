/*
 * Condition that holds while the player wears a fashion of the given type and quality; the two
 * values come from calc_parm as "type,quality" and are evaluated only in Reset.
 */
using System;
using ComponentEngine;

/// <summary>
/// 当前玩家正在穿着XX系列XX品质的衣服
/// </summary>
public sealed class WithFashionCondition : BaseCondition
{

    private EFashionType fashionType;
    private byte bQuality;

    public WithFashionCondition()
    {
    }


    public override void InitParm(string show_parm, string calc_parm)
    {
        base.InitParm(show_parm, calc_parm);

        string[] item = calc_parm.Split(',');
        // With fewer than two fields both values stay at their defaults.
        if (item != null && item.Length > 1)
        {
            fashionType = (EFashionType)int.Parse(item[0]);
            bQuality = byte.Parse(item[1]);
        }

    }

    public override void Reset()
    {
        isDone = FashionManagr.IsDressFashion(fashionType,bQuality);
    }

    public override void Check(double[] parm)
    {
        return;
    }

}
