/// <summary>
/// 角色等级表 ti_juese_dengji.dat 的一行：该等级的属性与升到下一级所需经验。
/// f 开头的整型属性与 MilitaryBornSync 相同，为千分比等整型值。
/// </summary>
public class LevelUpData
{
    /// <summary>
    /// iLevel identifies the row; the other fields are that level's values.
    /// </summary>
    public int iLevel;
    public int iMaxHp;
    public int iMaxEnergy;
    public int iAttack;
    public int iDefense;
    public int iPoFang;
    public int iHit;
    public int iDodge;
    public int iCrit;
    public int iTenacity;
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int fAttackRecHp;
    public int fAttackRecEnergy;
    public int fHarmAddRate;
    public int fHarmRedRate;
    public int fCritHurtRate;
    public int fMoveSpeed;
    public int fReduceSkillCold;
    public int fAttackInterval;
    public int iDefenseNeed;
    public int iCritNeed;
    public int iDodgeNeed;
    public int iMaxArmor;
    /// <summary>
    /// Unlike the int f-prefixed fields, this one is stored as a float rather than in the integer
    /// form the class summary describes.
    /// </summary>
    public float fArmorRecovery;
    public int iUpdateExperience;
}
