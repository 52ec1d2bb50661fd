/*
 * Limits teleports. Reset starts the condition satisfied with a zero count, each Check counts one
 * teleport regardless of parm, and going over the limit fails it until the next Reset.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @瞬移上限次数
    /// </summary>
    public sealed class ShiftTimeLessThanConditon : BaseCondition
    {
        private int iShiftTime;
        private int iCurrShiftTime;

        public ShiftTimeLessThanConditon() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if (parms != null && parms.Length > 0)
            {
                this.iShiftTime = int.Parse(parms[0]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = true;

            this.iCurrShiftTime = 0;

            this.strProgress = string.Format("({0}/{1})", this.iCurrShiftTime, this.iShiftTime);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            iCurrShiftTime += 1;

            // Reaching the limit still passes. With limit 3, the fourth call shows (4/3) and
            // fails, and later calls cannot restore it.
            if (this.iCurrShiftTime > this.iShiftTime)
            {
                this.isDone = false;
            }

            strProgress = string.Format("({0}/{1})", this.iCurrShiftTime, this.iShiftTime);
        }
    }
}
