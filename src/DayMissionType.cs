/// <summary>
/// 每日任务类型（数值即每日任务表 ti_meiri_renwu.dat 的类型字节，从 0 起按此顺序）
/// </summary>
public enum DayMissionType
{
    /// <summary> 元宝购买铜钱次数 </summary>
    EBuyCoins,
    /// <summary> 时装升级次数 </summary>
    ELevelUpEquipment,
    /// <summary> 角色升级次数 </summary>
    ELevelUpPlayer,
    /// <summary> 开启新关卡个数 </summary>
    EOpenCheckpoint,
}
