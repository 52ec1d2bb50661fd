/// <summary>
/// 宠物等级表 ti_chongwu_dengji.dat 的一行：某宠物在某等级的属性、技能和升到该级的消耗
/// </summary>
public class PetLevelUpData
{
    public int iGuid;
    public int iLevel;
    /// <summary> 战斗力 </summary>
    public int iFight;
    /// <summary>
    /// The iReal* stats are separate columns from iMaxHp, iAttack and iDefense below, and nothing
    /// in this class derives one set from the other.
    /// </summary>
    public int iRealMaxHp;
    public int iRealAttack;
    public int iRealDefense;
    public int iMaxHp;
    public int iMaxEnergy;
    public int iAttack;
    public int iDefense;
    public int iPoFang;
    public int iHit;
    public int iDodge;
    public int iCrit;
    public int iTenacity;
    /// <summary>
    /// The f-prefixed fields are declared int like the rest, so any fractional value can only be
    /// held here as a scaled integer.
    /// </summary>
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int fAttackRecHp;
    public int fAttackRecEnergy;
    public int fHarmAddRate;
    public int fHarmRedRate;
    public int fCritHurtRate;
    public int fMoveSpeed;
    public int iDefenseNeed;
    public int iCritNeed;
    public int iDodgeNeed;
    /// <summary> 技能 "skillId[,level]|..."（PetData.ModifySkills） </summary>
    public string strSkills;
    /// <summary> 升到该级的消耗 </summary>
    public UpNeed levelUpNeed;
}
