/*
 * Holds the combat statistics of one unit: current values, per-mille rates, the base values they
 * are derived from, and an optional armor durability pool. Current values change in two ways.
 * SetAttribute overwrites a value, raising negatives to zero, while ChangeAttribute adds a delta
 * and keeps HP, energy and armor inside their limits. Bonus entries keyed by a reference id are
 * combined with a base attribute by RecalcAttrBonus and written back through SetAttribute. The
 * damage, dodge and cooldown helpers read these fields. Each scene update ticks the active element
 * implementations, and armor regenerates only on frames when none are active.
 */
using System.Collections.Generic;
namespace ComponentEngine
{
    // 战斗组件
    public sealed class CombatPartComponent : DomeComponent, DomeInterface, DomeSceneUpdateEvent
    {
        /// <summary>
        /// Copied by Copy together with fAlertRange; nothing else in this class reads either range.
        /// </summary>
        public float fChaseRange = 25;						// 追赶距离
        public float fAlertRange = 15;						// 警戒距离

        // 战斗属性
        public int iCurrHp;	    							// 当前hp
        public int iCurrEnergy;								// 当前能量
        public int iMaxHp;		    						// hp上限
        public int iMaxEnergy;	    							// 能量上限
        public int fRecoveryHp;								// hp生命回复，1/秒
        public int fRecoveryEnergy;							// 能量回复
        public int iAttack;									// 攻击
        public int iDefense;								// 防御
        public int fAttackInterval;							// 普通攻击间隔
        public int fMoveSpeed;	    						// 角色移动速度
        public int iPoFang;									// 破防
        public int iHit;									// 命中
        public int iDodge;									// 闪避
        public int iCrit;									// 暴击
        public int fAttackRecHp;							// 攻击恢复Hp
        public int fAttackRecEnergy;						// 攻击恢复能量
        public int iTenacity;								// 坚韧
        /// <summary>
        /// Per-mille multiplier applied on a critical hit in CalcBaseDamage: 1000 means 1.0x and
        /// 1500 means 1.5x.
        /// </summary>
        public int fCritHurtRate;							// 暴击伤害
        /// <summary>
        /// Per-mille reduction used by CalcFinalSkillCold: 200 turns a 10 s cooldown into 8 s.
        /// </summary>
        public int fReduceSkillCold;						// 技能冷却减少
        /// <summary>
        /// Per-mille values. The attacker's fHarmAddRate and the defender's fHarmRedRate offset
        /// each other in CalcFinalDamage.
        /// </summary>
        public int fHarmAddRate;							// 伤害加深
        public int fHarmRedRate;							// 伤害减少
        /// <summary>
        /// Per-mille chance that CalcFinalSkillCold returns 0: 50 gives a 5% chance.
        /// </summary>
        public int fZeroSkillCold;							// 技能cd直接归零概率
        /// <summary>
        /// The three "Need" values are added to the opposing stat in the denominators of the dodge,
        /// crit and defense ratios, so larger values shrink those ratios.
        /// </summary>
        public int iDodgeNeed;								// 降低对手闪避概率的需求值
        public int iCritNeed;								// 降低对手暴击概率的需求值
        public int iDefenseNeed;							// 降低对手防御力的需求值
        public int iZhanliBuchang;							// 战力补偿值

        // 基础属性
        public int iBaseHp;									// 基础生命
        /// <summary>
        /// The base values are the inputs RecalcAttrBonus reads through GetAttr before it applies
        /// bonuses to produce the matching current value.
        /// </summary>
        public int iBaseEnergy;								// 基础能量
        public int fBaseRecoveryHp;							// 基础生命回复
        public int fBaseRecoveryEnergy;						// 基础能量回复
        public int iBaseAttack;								// 基础攻击
        public int iBaseDefense;							// 基础防御
        public int fBaseAttackInterval;						// 普通攻击间隔
        public int fBaseMoveSpeed = 5;						// 基础移动速度
        public int iBasePoFang;								// 基础破防
        public int iBaseHit;								// 基础命中
        public int iBaseDodge;								// 基础闪避
        public int iBaseCrit;								// 基础暴击
        public int fBaseAttackRecHp;						// 基础攻击恢复生命
        public int fBaseAttackRecEnergy;					// 基础攻击恢复能量
        public int iBaseTenacity;							// 基础坚韧
        public int fBaseCritHurtRate;						// 基础暴击伤害
        public int fBaseReduceSkillCold;					// 基础技能冷却减少
        public int fBaseHarmAddRate;						// 基础伤害加深
        public int fBaseHarmRedRate;						// 基础伤害减少
        public int iBaseZhanliBuchang;						// 基础战力补偿

        // 一些回调
        public HpChange hpChange;                           // 角色hp改变时的回调
        /// <summary>
        /// Both callbacks are invoked only from ChangeAttribute, with (current, max) after
        /// clamping. SetAttribute never calls them.
        /// </summary>
        public EnergyChange energyChange;                   // 角色能量改变时的回调

        // 用于部件的战力计算
        public int iMaxArmor = 0;                           // 耐久度的最大值
        public int iCurrArmor;                              // 耐久度实时值
        /// <summary>
        /// Compared against fResetTime, which also counts the fixed 2-second delay before refilling
        /// begins.
        /// </summary>
        public float fArmorRecovery;                        // 耐久度恢复时间（单位：秒）

        /// <summary> 是否已经破坏 </summary>
        private bool isBrokenArmor;
        /// <summary>
        /// Seconds elapsed since the armor broke. ChangeAttribute resets it to 0 at the moment of
        /// breaking, and Updated advances it.
        /// </summary>
        private float fResetTime;

        /// <summary>
        /// Keyed by the caller's reference id, so appending with an existing id replaces that bonus
        /// instead of stacking a second copy.
        /// </summary>
        private Dictionary<int, Bonus> bonusAttr = new Dictionary<int, Bonus>();	            // 角色属性加成 <id : bonus>
        private int bonusRefidInc;

        /// <summary>
        /// Element implementations created by AttachElem. Updated ticks them and removes those that
        /// report done.
        /// </summary>
        private List<ElemImplement> elems = new List<ElemImplement>();

        /// <summary> 属性加成参照表 </summary>
        private static Dictionary<EnumAttrType, BonusConf> BonusAttrsConf = new Dictionary<EnumAttrType, BonusConf>()
	    {
		    // 一级属性
            { EnumAttrType.iMaxHp,          new BonusConf(1, int.MaxValue,		EnumAttrType.iBaseHp) },
		    { EnumAttrType.iMaxEnergy,      new BonusConf(1, int.MaxValue,		EnumAttrType.iBaseEnergy) },
		    { EnumAttrType.iAttack,         new BonusConf(1, int.MaxValue,		EnumAttrType.iBaseAttack) },
		    { EnumAttrType.iDefense,        new BonusConf(0, int.MaxValue,      EnumAttrType.iBaseDefense) },
		    { EnumAttrType.iPoFang,         new BonusConf(0, int.MaxValue,		EnumAttrType.iBasePoFang) },
		    { EnumAttrType.iCrit,           new BonusConf(0, int.MaxValue,		EnumAttrType.iBaseCrit) },
		    { EnumAttrType.iTenacity,       new BonusConf(0, int.MaxValue,		EnumAttrType.iBaseTenacity) },
		    { EnumAttrType.iHit,            new BonusConf(0, int.MaxValue,		EnumAttrType.iBaseHit) },
		    { EnumAttrType.iDodge,          new BonusConf(0, int.MaxValue,		EnumAttrType.iBaseDodge) },

		    // 二级属性
		    { EnumAttrType.fMoveSpeed,          new BonusConf(1000, 1000000,	EnumAttrType.fBaseMoveSpeed) },
		    { EnumAttrType.fRecoveryHp,         new BonusConf(0, int.MaxValue,	EnumAttrType.fBaseRecoveryHp) },
		    { EnumAttrType.fRecEnergy,          new BonusConf(0, int.MaxValue,	EnumAttrType.fBaseRecEnergy) },
		    { EnumAttrType.fAttackRecHp,        new BonusConf(0, int.MaxValue,	EnumAttrType.fBaseAttackRecHp) },
		    { EnumAttrType.fAttackRecEnergy,    new BonusConf(0, int.MaxValue,	EnumAttrType.fBaseAttackRecEnergy) },
		    { EnumAttrType.fCritHurtRate,       new BonusConf(1000, 1000000,	EnumAttrType.fBaseCritHurtRate) },
		    { EnumAttrType.fHarmAddRate,        new BonusConf(0, 1000000,	    EnumAttrType.fBaseHarmAddRate) },
		    { EnumAttrType.fHarmRedRate,        new BonusConf(0, 1000000,	    EnumAttrType.fBaseHarmRedRate) },
	    };

        public CombatPartComponent()
        {
        }

        /// <summary>
        /// Registration happens after the base activation and is undone before the base
        /// deactivation, so the registry only sees this component while it is fully active.
        /// </summary>
        public override void Activated()
        {
            base.Activated();
            // 注册到组件引擎中
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            // 从组件引擎中反注册
            DomeComponentMeta.UnRegistryObject(this);
            base.Deactivated();
        }

        // 返回hp百分比，用于界面显示
        public float CurrHpRatio
        {
            get
            {
                // Guards the division: a unit whose maximum HP is still 0 reports 0 instead of NaN
                // or infinity. For example, 250 of 1000 gives 0.25.
                if (this.iMaxHp == 0)
                {
                    return 0.0f;
                }
                else
                {
                    return (float)this.iCurrHp / (float)this.iMaxHp;
                }
            }
        }

        #region 获取属性

        /// <summary>
        /// Reads a field by enum so RecalcAttrBonus can fetch any base attribute generically. Types
        /// not listed here, such as the armor values, read as 0.
        /// </summary>
        private int GetAttr(EnumAttrType type)
        {
            switch (type)
            {
                case EnumAttrType.iCurrHp:
                    return iCurrHp;
                case EnumAttrType.iCurEnergy:
                    return iCurrEnergy;
                case EnumAttrType.iMaxEnergy:
                    return iMaxEnergy;
                case EnumAttrType.iMaxHp:
                    return iMaxHp;
                case EnumAttrType.iAttack:
                    return iAttack;
                case EnumAttrType.iDefense:
                    return iDefense;
                case EnumAttrType.iPoFang:
                    return iPoFang;
                case EnumAttrType.iCrit:
                    return iCrit;
                case EnumAttrType.iTenacity:
                    return iTenacity;
                case EnumAttrType.iHit:
                    return iHit;
                case EnumAttrType.iDodge:
                    return iDodge;
                case EnumAttrType.fRecoveryHp:
                    return fRecoveryHp;
                case EnumAttrType.fRecEnergy:
                    return fRecoveryEnergy;
                case EnumAttrType.fAttackRecEnergy:
                    return fAttackRecEnergy;
                case EnumAttrType.iDefenseNeed:
                    return iDefenseNeed;
                case EnumAttrType.iCritNeed:
                    return iCritNeed;
                case EnumAttrType.iDodgeNeed:
                    return iDodgeNeed;
                case EnumAttrType.fMoveSpeed:
                    return fMoveSpeed;
                case EnumAttrType.fAttackInterval:
                    return fAttackInterval;
                case EnumAttrType.iZhanliBuchang:
                    return iZhanliBuchang;
                #region 二级属性
                case EnumAttrType.fAttackRecHp:
                    return this.fAttackRecHp;
                case EnumAttrType.fCritHurtRate:
                    return this.fCritHurtRate;
                case EnumAttrType.fHarmAddRate:
                    return this.fHarmAddRate;
                case EnumAttrType.fHarmRedRate:
                    return this.fHarmRedRate;
                case EnumAttrType.fReduceSkillCold:
                    return this.fReduceSkillCold;
                case EnumAttrType.fZeroSkillCold:
                    return this.fZeroSkillCold;
                #endregion
                #region 基础属性
                case EnumAttrType.iBaseHp:
                    return this.iBaseHp;
                case EnumAttrType.iBaseEnergy:
                    return this.iBaseEnergy;
                case EnumAttrType.iBaseAttack:
                    return this.iBaseAttack;
                case EnumAttrType.iBaseDefense:
                    return this.iBaseDefense;
                case EnumAttrType.iBasePoFang:
                    return this.iBasePoFang;
                case EnumAttrType.iBaseCrit:
                    return this.iBaseCrit;
                case EnumAttrType.iBaseTenacity:
                    return this.iBaseTenacity;
                case EnumAttrType.iBaseHit:
                    return this.iBaseHit;
                case EnumAttrType.iBaseDodge:
                    return this.iBaseDodge;
                case EnumAttrType.fBaseRecoveryHp:
                    return this.fBaseRecoveryHp;
                case EnumAttrType.fBaseRecEnergy:
                    return this.fBaseRecoveryEnergy;
                case EnumAttrType.fBaseAttackRecEnergy:
                    return this.fBaseAttackRecEnergy;
                case EnumAttrType.fBaseMoveSpeed:
                    return this.fBaseMoveSpeed;
                case EnumAttrType.fBaseAttackInterval:
                    return this.fBaseAttackInterval;
                case EnumAttrType.fBaseAttackRecHp:
                    return this.fBaseAttackRecHp;
                case EnumAttrType.fBaseCritHurtRate:
                    return this.fBaseCritHurtRate;
                case EnumAttrType.fBaseHarmAddRate:
                    return this.fBaseHarmAddRate;
                case EnumAttrType.fBaseHarmRedRate:
                    return this.fBaseHarmRedRate;
                case EnumAttrType.fBaseReduceSkillCold:
                    return this.fBaseReduceSkillCold;
                case EnumAttrType.iBaseZhanliBuchang:
                    return this.iBaseZhanliBuchang;
                #endregion
                default:
                    return 0;
            }
        }
        #endregion

        #region 设置属性
        // 设置属性
        public void SetAttribute(EnumAttrType type, int value)
        {
            // Negative input is stored as 0. There is no upper bound here, so callers such as
            // RecalcAttrBonus apply their own limits before calling.
            if (value < 0)
                value = 0;

            switch (type)
            {
                case EnumAttrType.iCurrHp:
                    this.iCurrHp = value;
                    // Changing current HP also pushes the new HP ratio to the scene for display.
                    // Other attributes only update the field.
                    DomeSceneCore.Instance.LocalPlayerHpChange(this.Entity.iRealId, CurrHpRatio);
                    break;
                case EnumAttrType.iCurEnergy:
                    this.iCurrEnergy = value;
                    break;
                case EnumAttrType.iMaxEnergy:
                    this.iMaxEnergy = value;
                    break;
                case EnumAttrType.iMaxHp:
                    this.iMaxHp = value;
                    break;
                case EnumAttrType.iAttack:
                    this.iAttack = value;
                    break;
                case EnumAttrType.iDefense:
                    this.iDefense = value;
                    break;
                case EnumAttrType.iPoFang:
                    this.iPoFang = value;
                    break;
                case EnumAttrType.iCrit:
                    this.iCrit = value;
                    break;
                case EnumAttrType.iTenacity:
                    this.iTenacity = value;
                    break;
                case EnumAttrType.iHit:
                    this.iHit = value;
                    break;
                case EnumAttrType.iDodge:
                    this.iDodge = value;
                    break;
                case EnumAttrType.fRecoveryHp:
                    this.fRecoveryHp = value;
                    break;
                case EnumAttrType.fRecEnergy:
                    this.fRecoveryEnergy = value;
                    break;
                case EnumAttrType.fAttackRecEnergy:
                    this.fAttackRecEnergy = value;
                    break;
                case EnumAttrType.iDefenseNeed:
                    this.iDefenseNeed = value;
                    break;
                case EnumAttrType.iCritNeed:
                    this.iCritNeed = value;
                    break;
                case EnumAttrType.iDodgeNeed:
                    this.iDodgeNeed = value;
                    break;
                case EnumAttrType.fMoveSpeed:
                    this.fMoveSpeed = value;
                    // Movement speed is mirrored into the position component so the new value
                    // affects motion immediately.
                    Entity.Position.SetMoveSpeed(this.fMoveSpeed);
                    break;
                case EnumAttrType.fAttackInterval:
                    this.fAttackInterval = value;
                    break;
                case EnumAttrType.iZhanliBuchang:
                    this.iZhanliBuchang = value;
                    break;
                #region 二级属性
                case EnumAttrType.fAttackRecHp:
                    this.fAttackRecHp = value;
                    break;
                case EnumAttrType.fCritHurtRate:
                    this.fCritHurtRate = value;
                    break;
                case EnumAttrType.fHarmAddRate:
                    this.fHarmAddRate = value;
                    break;
                case EnumAttrType.fHarmRedRate:
                    this.fHarmRedRate = value;
                    break;
                case EnumAttrType.fReduceSkillCold:
                    this.fReduceSkillCold = value;
                    break;
                case EnumAttrType.fZeroSkillCold:
                    this.fZeroSkillCold = value;
                    break;
                #endregion
                #region 基础属性
                case EnumAttrType.iBaseHp:
                    this.iBaseHp = value;
                    break;
                case EnumAttrType.iBaseEnergy:
                    this.iBaseEnergy = value;
                    break;
                case EnumAttrType.iBaseAttack:
                    this.iBaseAttack = value;
                    break;
                case EnumAttrType.iBaseDefense:
                    this.iBaseDefense = value;
                    break;
                case EnumAttrType.iBasePoFang:
                    this.iBasePoFang = value;
                    break;
                case EnumAttrType.iBaseCrit:
                    this.iBaseCrit = value;
                    break;
                case EnumAttrType.iBaseTenacity:
                    this.iBaseTenacity = value;
                    break;
                case EnumAttrType.iBaseHit:
                    this.iBaseHit = value;
                    break;
                case EnumAttrType.iBaseDodge:
                    this.iBaseDodge = value;
                    break;
                case EnumAttrType.fBaseRecoveryHp:
                    this.fBaseRecoveryHp = value;
                    break;
                case EnumAttrType.fBaseRecEnergy:
                    this.fBaseRecoveryEnergy = value;
                    break;
                case EnumAttrType.fBaseAttackRecEnergy:
                    this.fBaseAttackRecEnergy = value;
                    break;
                case EnumAttrType.fBaseMoveSpeed:
                    this.fBaseMoveSpeed = value;
                    break;
                case EnumAttrType.fBaseAttackInterval:
                    this.fBaseAttackInterval = value;
                    break;
                case EnumAttrType.fBaseAttackRecHp:
                    this.fBaseAttackRecHp = value;
                    break;
                case EnumAttrType.fBaseCritHurtRate:
                    this.fBaseCritHurtRate = value;
                    break;
                case EnumAttrType.fBaseHarmAddRate:
                    this.fBaseHarmAddRate = value;
                    break;
                case EnumAttrType.fBaseHarmRedRate:
                    this.fBaseHarmRedRate = value;
                    break;
                case EnumAttrType.fBaseReduceSkillCold:
                    this.fBaseReduceSkillCold = value;
                    break;
                case EnumAttrType.iBaseZhanliBuchang:
                    this.iBaseZhanliBuchang = value;
                    break;
                #endregion
                // Unlisted types, including iCurrArmor, are silently ignored; armor can only be
                // changed through ChangeAttribute.
                default:
                    break;
            }
        }
        #endregion

        #region 属性值操作
        // 修改角色属性
        public void ChangeAttribute(EnumAttrType type, int value)
        {
            // A zero delta returns early, so no clamping, callbacks or death checks run for it.
            if (value == 0)
                return;

            switch (type)
            {
                case EnumAttrType.iCurrHp:
                    this.iCurrHp += value;
                    // Keeps current HP in [0, iMaxHp]: 900 + 300 with a maximum of 1000 becomes
                    // 1000, and 100 - 300 becomes 0.
                    this.iCurrHp = UnityEngine.Mathf.Clamp(this.iCurrHp, 0, this.iMaxHp);
                    if (hpChange != null)
                    {
                        hpChange(this.iCurrHp, this.iMaxHp);
                    }

                    // In a local dungeon, reaching 0 HP emits a death command scheduled three
                    // frames after the current self frame and runs it through the unit's DoAction.
                    if (DomeSceneCore.IsLocalFuben && this.iCurrHp <= 0)
                    {
                        FrameDeathSync pk = new FrameDeathSync(this.Entity.iRealId, (uint)(DomeSceneCore.Instance.iCurrSelfFrameNumber + 3));
                        pk.iBigType = 1;					// 表明这是一个命令
                        pk.iSmallType = 0;					// 死亡命令
                        ((DomeUnitCore)Entity).DoAction(pk, DomeSceneCore.Instance);
                    }

                    // Runs after the death check, so the scene receives the final clamped ratio
                    // even when the unit just died.
                    DomeSceneCore.Instance.LocalPlayerHpChange(this.Entity.iRealId, CurrHpRatio);
                    break;
                case EnumAttrType.iCurEnergy:
                    this.iCurrEnergy += value;
                    this.iCurrEnergy = UnityEngine.Mathf.Clamp(this.iCurrEnergy, 0, this.iMaxEnergy);
                    if (energyChange != null)
                    {
                        energyChange(this.iCurrEnergy, this.iMaxEnergy);
                    }
                    break;
                case EnumAttrType.iMaxEnergy:
                    // Unlike iCurEnergy, raising or lowering the maximum does not clamp the
                    // current energy here.
                    this.iMaxEnergy += value;
                    break;
                case EnumAttrType.iMaxHp:
                    // In local dungeons, current HP scales with the maximum, so the percentage is
                    // kept. If iMaxHp was 0 there is no percentage, and as elsewhere only the
                    // maximum changes.
                    if (DomeSceneCore.IsLocalFuben && this.iMaxHp > 0)
                    {
                        float ratio = (float)this.iCurrHp / (float)this.iMaxHp;
                        this.iMaxHp += value;
                        // For example, 500 of 1000 HP is a ratio of 0.5; adding 500 to the maximum
                        // gives 1500 and sets current HP to 750.
                        this.iCurrHp = (int)(this.iMaxHp * ratio);
                    }
                    else
                    {
                        this.iMaxHp += value;
                    }
                    break;
                case EnumAttrType.iAttack:
                    this.iAttack += value;
                    break;
                case EnumAttrType.iDefense:
                    this.iDefense += value;
                    break;
                case EnumAttrType.iPoFang:
                    this.iPoFang += value;
                    break;
                case EnumAttrType.iCrit:
                    this.iCrit += value;
                    break;
                case EnumAttrType.iTenacity:
                    this.iTenacity += value;
                    break;
                case EnumAttrType.iHit:
                    this.iHit += value;
                    break;
                case EnumAttrType.iDodge:
                    this.iDodge += value;
                    break;
                case EnumAttrType.fRecoveryHp:
                    this.fRecoveryHp += value;
                    break;
                case EnumAttrType.fRecEnergy:
                    this.fRecoveryEnergy += value;
                    break;
                case EnumAttrType.fAttackRecEnergy:
                    this.fAttackRecEnergy += value;
                    break;
                case EnumAttrType.iDefenseNeed:
                    this.iDefenseNeed += value;
                    break;
                case EnumAttrType.iCritNeed:
                    this.iCritNeed += value;
                    break;
                case EnumAttrType.iDodgeNeed:
                    this.iDodgeNeed += value;
                    break;
                case EnumAttrType.fMoveSpeed:
                    this.fMoveSpeed += value;
                    Entity.Position.SetMoveSpeed(this.fMoveSpeed);
                    break;
                case EnumAttrType.fAttackInterval:
                    this.fAttackInterval += value;
                    break;
                #region 二级属性
                case EnumAttrType.fAttackRecHp:
                    this.fAttackRecHp += value;
                    break;
                case EnumAttrType.fCritHurtRate:
                    this.fCritHurtRate += value;
                    break;
                case EnumAttrType.fHarmAddRate:
                    this.fHarmAddRate += value;
                    break;
                case EnumAttrType.fHarmRedRate:
                    this.fHarmRedRate += value;
                    break;
                case EnumAttrType.fReduceSkillCold:
                    this.fReduceSkillCold += value;
                    break;
                case EnumAttrType.fZeroSkillCold:
                    this.fZeroSkillCold += value;
                    break;
                #endregion
                #region 基础属性
                case EnumAttrType.iBaseHp:
                    this.iBaseHp += value;
                    break;
                case EnumAttrType.iBaseEnergy:
                    this.iBaseEnergy += value;
                    break;
                case EnumAttrType.iBaseAttack:
                    this.iBaseAttack += value;
                    break;
                case EnumAttrType.iBaseDefense:
                    this.iBaseDefense += value;
                    break;
                case EnumAttrType.iBasePoFang:
                    this.iBasePoFang += value;
                    break;
                case EnumAttrType.iBaseCrit:
                    this.iBaseCrit += value;
                    break;
                case EnumAttrType.iBaseTenacity:
                    this.iBaseTenacity += value;
                    break;
                case EnumAttrType.iBaseHit:
                    this.iBaseHit += value;
                    break;
                case EnumAttrType.iBaseDodge:
                    this.iBaseDodge += value;
                    break;
                case EnumAttrType.fBaseRecoveryHp:
                    this.fBaseRecoveryHp += value;
                    break;
                case EnumAttrType.fBaseRecEnergy:
                    this.fBaseRecoveryEnergy += value;
                    break;
                case EnumAttrType.fBaseAttackRecEnergy:
                    this.fBaseAttackRecEnergy += value;
                    break;
                case EnumAttrType.fBaseMoveSpeed:
                    this.fBaseMoveSpeed += value;
                    break;
                case EnumAttrType.fBaseAttackInterval:
                    this.fBaseAttackInterval += value;
                    break;
                case EnumAttrType.fBaseAttackRecHp:
                    this.fBaseAttackRecHp += value;
                    break;
                case EnumAttrType.fBaseCritHurtRate:
                    this.fBaseCritHurtRate += value;
                    break;
                case EnumAttrType.fBaseHarmAddRate:
                    this.fBaseHarmAddRate += value;
                    break;
                case EnumAttrType.fBaseHarmRedRate:
                    this.fBaseHarmRedRate += value;
                    break;
                case EnumAttrType.fBaseReduceSkillCold:
                    this.fBaseReduceSkillCold += value;
                    break;
                #endregion          
                case EnumAttrType.iCurrArmor:
                    // Deltas are ignored while the part has no armor or is broken, so damage
                    // cannot push a broken pool further and healing cannot refill it early; only
                    // Updated restores it.
                    if (this.iMaxArmor == 0 || isBrokenArmor)
                        return;
                    this.iCurrArmor += value;
                    this.iCurrArmor = UnityEngine.Mathf.Clamp(this.iCurrArmor, 0, this.iMaxArmor);
                    // Breaking restarts the recovery timer, which begins the delayed refill in
                    // Updated.
                    if (this.iCurrArmor <= 0)
                    {
                        this.isBrokenArmor = true;
                        this.fResetTime = 0f;                        
                    }          
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Copies every stat and the armor values from combat into combatPart. Bonuses are cloned
        /// one by one, so later edits on either side do not share Bonus objects. Callbacks, active
        /// elements, the broken flag and the recovery timer stay as they were on the destination.
        /// </summary>
        public static void Copy(ref CombatPartComponent combatPart, CombatPartComponent combat)
        {
            combatPart.iMaxArmor = combat.iMaxArmor;
            combatPart.iCurrArmor = combat.iCurrArmor;
            combatPart.fArmorRecovery = combat.fArmorRecovery;
            combatPart.iCurrHp = combat.iCurrHp;
            combatPart.iMaxHp = combat.iMaxHp;
            combatPart.iCurrEnergy = combat.iCurrEnergy;
            combatPart.iMaxEnergy = combat.iMaxEnergy;
            combatPart.fRecoveryHp = combat.fRecoveryHp;
            combatPart.iAttack = combat.iAttack;
            combatPart.iDefense = combat.iDefense;
            combatPart.iPoFang = combat.iPoFang;
            combatPart.iCrit = combat.iCrit;
            combatPart.iTenacity = combat.iTenacity;
            combatPart.iHit = combat.iHit;
            combatPart.iDodge = combat.iDodge;
            combatPart.fMoveSpeed = combat.fMoveSpeed;
            combatPart.fRecoveryEnergy = combat.fRecoveryEnergy;
            combatPart.fAttackRecHp = combat.fAttackRecHp;
            combatPart.fAttackRecEnergy = combat.fAttackRecEnergy;
            combatPart.fCritHurtRate = combat.fCritHurtRate;
            combatPart.fHarmAddRate = combat.fHarmAddRate;
            combatPart.fHarmRedRate = combat.fHarmRedRate;
            combatPart.fReduceSkillCold = combat.fReduceSkillCold;
            combatPart.fZeroSkillCold = combat.fZeroSkillCold;
            combatPart.fAttackInterval = combat.fAttackInterval;
            combatPart.iDefenseNeed = combat.iDefenseNeed;
            combatPart.iCritNeed = combat.iCritNeed;
            combatPart.iDodgeNeed = combat.iDodgeNeed;
            combatPart.iZhanliBuchang = combat.iZhanliBuchang;
            combatPart.fAlertRange = combat.fAlertRange;
            combatPart.fChaseRange = combat.fChaseRange;

            combatPart.iBaseHp = combat.iBaseHp;
            combatPart.iBaseEnergy = combat.iBaseEnergy;
            combatPart.fBaseRecoveryHp = combat.fBaseRecoveryHp;
            combatPart.iBaseAttack = combat.iBaseAttack;
            combatPart.iBaseDefense = combat.iBaseDefense;
            combatPart.iBasePoFang = combat.iBasePoFang;
            combatPart.iBaseCrit = combat.iBaseCrit;
            combatPart.iBaseTenacity = combat.iBaseTenacity;
            combatPart.iBaseHit = combat.iBaseHit;
            combatPart.iBaseDodge = combat.iBaseDodge;
            combatPart.fBaseMoveSpeed = combat.fBaseMoveSpeed;
            combatPart.fBaseRecoveryEnergy = combat.fBaseRecoveryEnergy;
            combatPart.fBaseAttackRecHp = combat.fBaseAttackRecHp;
            combatPart.fBaseAttackRecEnergy = combat.fBaseAttackRecEnergy;
            combatPart.fBaseCritHurtRate = combat.fBaseCritHurtRate;
            combatPart.fBaseHarmAddRate = combat.fBaseHarmAddRate;
            combatPart.fBaseHarmRedRate = combat.fBaseHarmRedRate;
            combatPart.fBaseReduceSkillCold = combat.fBaseReduceSkillCold;
            combatPart.fBaseAttackInterval = combat.fBaseAttackInterval;
            combatPart.iBaseZhanliBuchang = combat.iBaseZhanliBuchang;

            combatPart.iMaxArmor = combat.iMaxArmor;
            combatPart.iCurrArmor = combat.iCurrArmor;

            combatPart.bonusRefidInc = combat.bonusRefidInc;
            // A fresh dictionary replaces the destination's bonuses entirely rather than merging
            // with them.
            combatPart.bonusAttr = new Dictionary<int, Bonus>();
            if (combat.bonusAttr != null)
            {
                foreach (KeyValuePair<int, Bonus> pair in combat.bonusAttr)
                {
                    combatPart.bonusAttr.Add(pair.Key, Bonus.Clone(pair.Value));
                }
            }
        }

        /// <summary>
        /// Only runs in a local dungeon with a non-null hit. Each element of the hit creates an
        /// implementation targeting this unit with the given attacker, skill and bullet.
        /// </summary>
        public void AttachElem(Hit hit, DomeUnitCore attacker = null, SkillHelper skill = null, Bullet bullet = null)
        {
            bool isLocalFuben = DomeSceneCore.IsLocalFuben;
            if (hit == null || isLocalFuben == false)
            {
                return;
            }

            int count = hit.elems.Count;
            for (int i = 0; i < count; ++i)
            {
                var elem = hit.elems[i];
                var eim = elem.CreateImplemention(attacker, (DomeUnitCore)this.Entity, skill, bullet);
                // Only implementations that evaluate true are started and tracked; the others are
                // dropped.
                if (eim)
                {
                    eim.start();
                    this.elems.Add(eim);
                }
            }
        }

        /// <summary>
        /// Uses per-mille values. With fZeroSkillCold 100 there is a 10% chance of 0; otherwise a
        /// 10 s cooldown with fReduceSkillCold 300 becomes 7 s.
        /// </summary>
        public float CalcFinalSkillCold(float coldTime)
        {
            // 直接归零
            if (UnityEngine.Random.value < this.fZeroSkillCold * 0.001f)
            {
                return 0f;
            }

            // 冷却时间减少
            coldTime *= (1f - this.fReduceSkillCold * 0.001f);
            // A reduction of 1000 or more would make the product zero or negative, so the result
            // is floored at 0.
            if (coldTime < 0)
            {
                coldTime = 0;
            }

            return coldTime;
        }

        // 判断是否产生闪避
        public bool ShouldDodge(CombatPartComponent attacker, float rand)
        {
            // Without an attacker there is no hit value to compare against, so the attack never
            // misses.
            if (attacker == null)
            {
                return false;
            }

            // The chance is the surplus of dodge over the attacker's hit, divided by the
            // attacker's dodgeNeed plus this dodge, capped at 0.385. For dodge 300, hit 100 and
            // need 500: 200 / 800 = 0.25.
            float dodge = System.Math.Min(0.385f, (float)System.Math.Max((this.iDodge - attacker.iHit), 0) / (attacker.iDodgeNeed + this.iDodge));
            return rand < dodge;
        }

        // 计算真实的伤害
        public void CalcBaseDamage(ref float criti_factor, ref int elem_damage, CombatPartComponent target, float rand)
        {
            // 先计算此次攻击的被暴击的概率
            float crit = 0;

            // The fight manager can supply its own crit formula; otherwise the built-in ratio
            // below is used.
            if (DomeSceneCore.fightManager.CalcCritRate != null)
            {
				crit = DomeSceneCore.fightManager.CalcCritRate(this.iCrit, target);
            }
            else
            {
				// This mirrors the dodge rule: crit surplus over the target's tenacity divided by
				// the target's critNeed plus crit, capped at 0.385. For crit 400, tenacity 100 and
				// need 800: 300 / 1200 = 0.25.
				crit = System.Math.Min(0.385f, (float)System.Math.Max((this.iCrit - target.iTenacity), 0) / (target.iCritNeed + this.iCrit));
            }

            // criti_factor is an output in per mille: 1000 (no crit, 1.0x), or this unit's
            // fCritHurtRate on a crit.
            criti_factor = 1000;
            if (rand < crit)
            {
                criti_factor = this.fCritHurtRate;
            }
            // elem_damage is scaled in place and never drops below 1. For example, 200 with a crit
            // rate of 1500 becomes 300, and 0 becomes 1.
            elem_damage = (int)(elem_damage * (criti_factor * 0.001f));
            elem_damage = System.Math.Max(1, elem_damage);
        }

        // 计算真实的伤害
        public int CalcFinalDamage(CombatPartComponent attacker, int damage_point)
        {
            // Net per-mille damage modifier: attacker add 100 and defender reduction 50 give (1000
            // + 100 - 50) / 1000 = 1.05.
            float HitAddRate = (1000 + attacker.fHarmAddRate - this.fHarmRedRate) * 0.001f;

            if (DomeSceneCore.fightManager.CalcFinalDamage != null)
            {
                return DomeSceneCore.fightManager.CalcFinalDamage(damage_point, attacker, HitAddRate, this.iDefense);
            }
            else
            {
                int need = attacker.iDefenseNeed + this.iDefense;
                // Defense share is the surplus of defense over the attacker's armor break divided
                // by defenseNeed plus defense, capped at 0.8, and 0 when the sum is not positive.
                // For defense 400, break 100 and need 600: 300 / 1000 = 0.3, so 1000 points deal
                // 1000 × (1.05 − 0.3) = 750, never less than 1.
                float fDefend = need <= 0 ? 0f : System.Math.Min(0.8f, (float)System.Math.Max((this.iDefense - attacker.iPoFang), 0) / need);
                return System.Math.Max(1, (int)(damage_point * (HitAddRate - fDefend)));
            }
        }

        /// <summary>
        /// Called each scene update. While elements are active it only ticks them; armor recovery
        /// happens only on frames when the list is empty.
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            if (this.elems.Count > 0)
            {
                // 从List里面移除Done的ElemImplement	
                bool Removed = false;       // 是否发生过移除
                int count = this.elems.Count;
                // The count is taken before the loop and removal is deferred until after it, so
                // indices stay valid while elements are updated.
                for (int i = 0; i < count; ++i)
                {
                    bool done = elems[i].update(UnityEngine.Time.deltaTime);
                    if (done)
                    {
                        Removed = true;
                    }
                }

                if (Removed)
                {
                    // Removes by IsDone rather than by the return values collected above, so any
                    // element already marked done is dropped as well.
                    this.elems.RemoveAll((ElemImplement item) => { return item.IsDone; });
                }
            }
            else
            {
                // Armor recovery does not advance while the game is paused.
                if (scene.GamePause)
                {
                    return;
                }

                // 只有在当前帧无新声明元素时才耐久度回复
                if (this.isBrokenArmor && this.iCurrHp > 0)
                {
                    // Recovery runs only for a broken part on a living unit.
                    this.fResetTime += UnityEngine.Time.deltaTime;
                    // Nothing refills during the first 2 seconds after breaking.
                    if (this.fResetTime < 2.0f)
                    {
                        return;
                    }

                    if (this.fResetTime < this.fArmorRecovery)
                    {
                        // Refills linearly from 0 toward the maximum. With fArmorRecovery 10 and
                        // iMaxArmor 100, at 6 s the fraction is (6 − 2) / 10 = 0.4, giving 40.
                        this.iCurrArmor = (int)UnityEngine.Mathf.Lerp(0, this.iMaxArmor, (this.fResetTime - 2.0f) / this.fArmorRecovery);
                    }
                    else
                    {
                        // Once the timer reaches fArmorRecovery, the pool is set to full and the
                        // part stops counting as broken, so ChangeAttribute accepts armor deltas
                        // again.
                        this.iCurrArmor = this.iMaxArmor;
                        this.isBrokenArmor = false;
                    }
                }
            }
        }

        #region 属性加成

        /// <summary>
        /// True both for parts without armor and for parts whose armor is currently broken.
        /// </summary>
        public bool IsBrokenArmor
        {
            get { return this.iMaxArmor == 0 || this.isBrokenArmor; }
        }

        /// <summary>
        /// bonus_type '*' is a per-mille multiplier and '+' is a flat addition. Attributes with no
        /// entry in BonusAttrsConf are ignored without storing anything.
        /// </summary>
        public void AppendAttrBonus(int refid, EnumAttrType attr_name, int bonus_value, char bonus_type, bool init = false)
        {
            if (BonusAttrsConf.ContainsKey(attr_name) == false)
            {
                return;
            }

            Bonus b = new Bonus();
            b.iRefid = refid;
            b.attrName = attr_name;
            b.iValue = bonus_value;
            b.bType = bonus_type;
            if (bonusAttr.ContainsKey(refid))
            {
                bonusAttr[refid] = b;
            }
            else
            {
                bonusAttr.Add(refid, b);
            }

            // With init set, the bonus is only stored so many can be added at once and then
            // applied together by RecalcAllAttrBouns.
            if (init)
            {
                return;
            }

            RecalcAttrBonus(attr_name);
        }

        /// <summary>
        /// Unknown ids do nothing. Otherwise only the attribute the removed bonus targeted is
        /// recomputed.
        /// </summary>
        public void RemoveAttrBonus(int bonus_refid)
        {
            if (bonusAttr.ContainsKey(bonus_refid))
            {
                EnumAttrType attr_name = bonusAttr[bonus_refid].attrName;
                bonusAttr.Remove(bonus_refid);
                RecalcAttrBonus(attr_name);
            }
        }

        /// <summary>
        /// Rebuilds one attribute from its base value and every stored bonus that targets it.
        /// Positive multipliers are applied before the flat sum and negative ones after it.
        /// </summary>
        private void RecalcAttrBonus(EnumAttrType attr_name)
        {
            float mul1 = 1.0f;
            float mul2 = 1.0f;
            float flat_sum = 0;
            foreach (var item in bonusAttr)
            {
                if (item.Value.attrName != attr_name)
                {
                    continue;
                }

                // Entries whose type is neither '*' nor '+' still match the attribute but
                // contribute nothing.
                if (item.Value.bType == '*')
                {
                    if (item.Value.iValue >= 0)
                    {
                        mul1 *= (1000 + item.Value.iValue) * 0.001f;
                    }
                    else
                    {
                        mul2 *= (1000 + item.Value.iValue) * 0.001f;
                    }
                }
                else if (item.Value.bType == '+')
                {
                    flat_sum += item.Value.iValue;
                }
            }

            // Only attributes configured in BonusAttrsConf have a base attribute and limits to
            // rebuild from.
            if (BonusAttrsConf.ContainsKey(attr_name) == false)
            {
                return;
            }

            // Each configured attribute has a minimum, a maximum and a base attribute. For
            // example, HP, energy and attack are at least 1, while crit damage and move speed are
            // held between 1000 and 1000000.
            int min = BonusAttrsConf[attr_name].iMinValue;
            int max = BonusAttrsConf[attr_name].iMaxValue;
            EnumAttrType base_attr_name = BonusAttrsConf[attr_name].baseAttr;
            int value = this.GetAttr(base_attr_name);
            // Base 1000 with '*' +200, '*' −100 and '+' 50 gives ((1000 × 1.2) + 50) × 0.9 = 1125,
            // then clamped to the configured range.
            value = System.Math.Max(min, System.Math.Min(max, (int)(((value * mul1) + flat_sum) * mul2)));
            // When the maximum HP changes, current HP keeps its percentage. It is adjusted before
            // the maximum so the old ratio is still available; 500 of 1000 with a new maximum of
            // 1125 becomes 562.
            if (attr_name == EnumAttrType.iMaxHp) 
            {
                // 容错
                if (iCurrHp > 0)
                {
                    // Living units stay at least at 1 HP and never above the new maximum; a unit
                    // at 0 HP is left at 0.
                    float old_percent = (float)iCurrHp / (float)iMaxHp;
                    SetAttribute(EnumAttrType.iCurrHp, System.Math.Max(1, System.Math.Min(value, (int)(value * old_percent))));
                }

                SetAttribute(EnumAttrType.iMaxHp, value);
            }
            else if (attr_name == EnumAttrType.iMaxEnergy)
            {
                // Current energy is only lowered to fit a smaller maximum and is never raised by a
                // larger one.
                SetAttribute(EnumAttrType.iCurEnergy, System.Math.Min(value, iCurrEnergy));
                SetAttribute(EnumAttrType.iMaxEnergy, value);
            }
            else
            {
                SetAttribute(attr_name, value);
            }
        }

        /// <summary>
        /// Recomputes every configured attribute from its base, for example after bonuses were
        /// added with init set.
        /// </summary>
        public void RecalcAllAttrBouns()
        {
            foreach (var attr in BonusAttrsConf.Keys)
            {
                RecalcAttrBonus(attr);
            }
        }
        #endregion
    }

    /// <summary>
    /// One attribute bonus: the target attribute, its value and the '*' or '+' type, identified by
    /// its reference id.
    /// </summary>
    public class Bonus
    {
        public int iRefid;
        public char bType;
        public EnumAttrType attrName;
        public int iValue;

        public Bonus()
        {
        }

        /// <summary>
        /// Returns null for null input, otherwise a new Bonus with the same fields, so Copy never
        /// shares instances between components.
        /// </summary>
        public static Bonus Clone(Bonus target)
        {
            if (target == null)
            {
                return null;
            }
            else
            {
                return new Bonus
                {
                    iRefid = target.iRefid,
                    attrName = target.attrName,
                    iValue = target.iValue,
                    bType = target.bType,
                };
            }
        }
    }

    /// <summary>
    /// Limits and base attribute for one bonus-driven attribute. RecalcAttrBonus reads the base
    /// value and clamps its result to [iMinValue, iMaxValue].
    /// </summary>
    public struct BonusConf
    {
        public int iMinValue;
        public int iMaxValue;
        public EnumAttrType baseAttr;

        public BonusConf(int min, int max, EnumAttrType name)
        {
            this.iMinValue = min;
            this.iMaxValue = max;
            this.baseAttr = name;
        }
    }
}
