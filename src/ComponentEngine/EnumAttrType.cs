namespace ComponentEngine
{
    /// <summary>
    /// 战斗属性名（数值即数据表中的属性类型字节，按 CombatPartComponent 字段顺序编号）
    /// </summary>
    public enum EnumAttrType
    {
        iCurrHp = 0,        // 当前hp
        iCurEnergy,         // 当前能量
        iMaxHp,             // hp上限
        iMaxEnergy,         // 能量上限
        fRecoveryHp,        // 生命回复
        fRecEnergy,         // 能量回复
        iAttack,            // 攻击
        iDefense,           // 防御
        fAttackInterval,    // 普通攻击间隔
        fMoveSpeed,         // 移动速度
        iPoFang,            // 破防
        iHit,               // 命中
        iDodge,             // 闪避
        iCrit,              // 暴击
        fAttackRecHp,       // 攻击恢复生命
        fAttackRecEnergy,   // 攻击恢复能量
        iTenacity,          // 坚韧
        fCritHurtRate,      // 暴击伤害
        fReduceSkillCold,   // 技能冷却减少
        fHarmAddRate,       // 伤害加深
        fHarmRedRate,       // 伤害减少
        fZeroSkillCold,     // 技能cd直接归零概率
        iDodgeNeed,         // 降低对手闪避的需求值
        iCritNeed,          // 降低对手暴击的需求值
        iDefenseNeed,       // 降低对手防御的需求值
        iZhanliBuchang,     // 战力补偿
        iCurrArmor,         // 耐久度
        iBaseHp,            // 基础生命
        iBaseEnergy,        // 基础能量
        fBaseRecoveryHp,    // 基础生命回复
        fBaseRecEnergy,     // 基础能量回复
        iBaseAttack,        // 基础攻击
        iBaseDefense,       // 基础防御
        fBaseAttackInterval,// 基础普通攻击间隔
        fBaseMoveSpeed,     // 基础移动速度
        iBasePoFang,        // 基础破防
        iBaseHit,           // 基础命中
        iBaseDodge,         // 基础闪避
        iBaseCrit,          // 基础暴击
        fBaseAttackRecHp,   // 基础攻击恢复生命
        fBaseAttackRecEnergy,// 基础攻击恢复能量
        iBaseTenacity,      // 基础坚韧
        fBaseCritHurtRate,  // 基础暴击伤害
        fBaseReduceSkillCold,// 基础技能冷却减少
        fBaseHarmAddRate,   // 基础伤害加深
        fBaseHarmRedRate,   // 基础伤害减少
        iBaseZhanliBuchang, // 基础战力补偿
    }
}
