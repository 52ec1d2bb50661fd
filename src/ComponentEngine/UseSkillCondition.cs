/*
 * Counts uses of one skill id toward a target. InitParm reads "skill|count", Reset zeroes the
 * count and clears completion, and Check counts only reports whose first value equals the skill
 * id.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @技能条件
    /// </summary>
    public sealed class UseSkillCondition : BaseCondition
    {
        private int iSkillId;
        private int iTime;
        private int iCurrTime;

        public UseSkillCondition() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            // Both fields are needed. A single field leaves the id and target unset, so a new
            // instance keeps both at zero.
            if (parms != null && parms.Length > 1)
            {
                this.iSkillId = int.Parse(parms[0]);
                this.iTime = int.Parse(parms[1]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.iCurrTime = 0;
            this.isDone = false;

            this.strProgress = string.Format("({0}/{1})", this.iCurrTime, this.iTime);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            if (parm == null || parm.Length < 1)
                return;

            // The double is compared exactly with the id, and a mismatch leaves the count and
            // progress unchanged. With "7|2", the second report of 7 shows (2/2) and sets done.
            if (parm[0] != this.iSkillId)
                return;

            this.iCurrTime++;

            if (this.iCurrTime >= this.iTime)
            {
                this.isDone = true;
            }

            strProgress = string.Format("({0}/{1})", this.iCurrTime, this.iTime);
        }
    }
}
