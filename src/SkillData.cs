/// <summary>
/// 战斗单位身上的一个技能
/// </summary>
public class SkillData
{
    public int iBaseSkillId;
    public int iRealSkillId;
    /// <summary> 快捷栏位置 </summary>
    public int iPos;
    /// <summary> 释放消耗的能量 </summary>
    public int iCostEnergy;
    public float fAttackRange;
    /// <summary> 冷却时间（秒） </summary>
    public float fColdTime;
    /// <summary> 当前生效的冷却时间（秒） </summary>
    public float fCurrColdTime;
    /// <summary> 上次开始冷却的时刻（Time.time） </summary>
    public float lastColdTime;
}
