/*
 * Counts kills of one monster id toward a target. InitParm reads "id|count", Reset zeroes the
 * count, and Check counts only reports whose first value equals the id.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @杀死敌人条件
    /// </summary>
    public sealed class KillMonsterConditon : BaseCondition
    {
        private int iMonsterId;
        private int iTime;
        private int iCurrTime;

        public KillMonsterConditon() { }
        
        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            // Both fields are required. With a single field, neither the id nor the target is set,
            // and they keep their earlier values (zero on a new instance).
            if (parms != null && parms.Length > 1)
            {
                this.iMonsterId = int.Parse(parms[0]);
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

            // Other ids return early without changing progress. With "1001|3", three reports of
            // 1001 give (3/3) and done.
            if (parm[0] != this.iMonsterId)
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
