/*
 * Requires the health percentage to stay at or above a threshold. It starts satisfied at 100, and
 * each Check updates the tracked percentage and re-evaluates it, so unlike the counting conditions
 * it can switch back and forth.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @R血量比
    /// </summary>
    public sealed class HpMoreThanCondition : BaseCondition
    {
        private int iHpRatio;
        private int iCurrHpRatio;

        public HpMoreThanCondition() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if(parms != null && parms.Length > 0)
            {
                this.iHpRatio = int.Parse(parms[0]);
               
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = true;

            this.iCurrHpRatio = 100;

            this.strProgress = string.Format("({0}/100)", this.iCurrHpRatio);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            if (parm == null || parm.Length < 1)
                return;

            // In a local dungeon the latest report is used as is. Otherwise only a lower report is
            // kept, so the tracked value never recovers.
            if (DomeSceneCore.IsLocalFuben)
            {
                this.iCurrHpRatio = (int)parm[0];
            }
            else
            {
                if (parm[0] < iCurrHpRatio)
                {
                    this.iCurrHpRatio = (int)parm[0];
                }
            }

            // With threshold 50 and reports 80, 40, 90, done goes true, false, true locally.
            // Otherwise the tracked 80, 40, 40 gives true, false, false.
            if (this.iCurrHpRatio < this.iHpRatio)
            {
                this.isDone = false;
            }else
            {
                isDone = true;
            }

            // Progress is always shown out of 100, whatever the threshold.
            strProgress = string.Format("({0}/100)", this.iCurrHpRatio);
        }
    }
}
