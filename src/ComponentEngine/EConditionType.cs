/*
 * Members are numbered implicitly from 0 in declared order, so inserting or reordering one shifts
 * every later type number.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 关卡通关条件类型（数值即配置表 ti_tongguan_tiaojian.dat 中的类型号）
    /// </summary>
    public enum EConditionType
    {
        EInTime,
        EKillMonster,
        EBattleNumber,
        EBackHitMoreThan,
        EHpMoreThan,
        EHurtTimeLessThan,
        EUseSkill,
        EWithFashion,
        EWithPet,
        EWithPetCount,
        EFinishFuben,
        EShiftTimeLessThan,
    }
}
