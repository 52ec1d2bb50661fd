/*
 * Limits how often the unit is hurt. It starts satisfied, each Check counts one hit, and going
 * over the limit fails the condition until Reset.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @受击上限
    /// </summary>
    public sealed class HurtTimeLessThanConditon : BaseCondition
    {
        private int iHurtTime;
        private int iCurrHurtTime;

        public HurtTimeLessThanConditon() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if (parms != null && parms.Length > 0)
            {
                this.iHurtTime = int.Parse(parms[0]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = true;

            this.iCurrHurtTime = 0;

            this.strProgress = string.Format("({0}/{1})", this.iCurrHurtTime, this.iHurtTime);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            // parm is ignored, so one call is one hit.
            iCurrHurtTime += 1;

            // Reaching the limit still passes. With limit 2, the third hit fails and shows (3/2),
            // and later calls cannot restore it.
            if (this.iCurrHurtTime > this.iHurtTime)
            {
                this.isDone = false;
            }

            strProgress = string.Format("({0}/{1})", this.iCurrHurtTime, this.iHurtTime);
        }
    }
}
