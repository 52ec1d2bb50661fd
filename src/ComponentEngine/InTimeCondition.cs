/*
 * Passes while reported values stay within a limit. Reset makes it satisfied, any Check value
 * above the limit fails it until the next Reset, and no progress text is kept.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @调用条件
    /// </summary>
    public sealed class InTimeCondition : BaseCondition
    {
        private int iTime;

        public InTimeCondition() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if (parms != null && parms.Length > 0)
            {
                this.iTime = int.Parse(parms[0]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = true;
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            if (parm == null || parm.Length < 1)
                return;

            // An equal value passes: with limit 60, a report of 60 keeps it done and 61 fails it.
            if (parm[0] > this.iTime)
            {
                this.isDone = false;
            }
        }
    }
}
