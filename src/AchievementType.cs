/// <summary>
/// 成就任务类型（数值即成就表 ti_chengjiu.dat 的类型字节，从 0 起按此顺序）
/// </summary>
public enum AchievementType
{
    /// <summary> 累计充值金额 </summary>
    ERMB,
    /// <summary> 获得时装件数 </summary>
    EEquipmentCount,
    /// <summary> 指定星级的时装件数 </summary>
    EEquipmentStar,
    /// <summary> 指定等级的时装件数 </summary>
    EEquipmentLevel,
    /// <summary> 获得衣服件数 </summary>
    EClothCount,
    /// <summary> 获得头饰件数 </summary>
    EHeadCount,
    /// <summary> 获得武器件数 </summary>
    EWeaponCount,
    /// <summary> 强化到满级的技能个数 </summary>
    EMaxLevelSkillCount,
    /// <summary> 通关指定关卡 </summary>
    EFinishCheckpoint,
    /// <summary> 关卡累计星数 </summary>
    ECheckpointSumApp,
    /// <summary> 角色等级 </summary>
    EPlayerLevel,
}
