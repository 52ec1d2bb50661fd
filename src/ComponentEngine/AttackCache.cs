namespace ComponentEngine
{
    /// <summary>
    /// 一次攻击（按攻击编号）用的技能记录，服务器发来的子弹按它找技能
    /// </summary>
    public class AttackCache
    {
        public int iAttackNumber;
        public int iBaseSkillId;
        /// <summary>
        /// 是否已处理过命中
        /// </summary>
        public bool hadHandleHit;
    }
}
