/*
 * Tracks the highest kill count reported so far against a target. A later, lower report, for
 * instance after the player dies, cannot lower the progress, and completion once reached stays
 * until Reset.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @机数消灭干掉至少"a"个单位(从关底开始计算，因为有可能中途玩家死掉。每五秒检查一次，选取最大值)
    /// </summary Description="至少击杀敌军{0}个(0:消灭个数）">
    public sealed class BattleNumberConditon : BaseCondition
    {
        private int iBattleNumber;
        private int iCurrMaxBattleNumber;

        public BattleNumberConditon() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if (parms != null && parms.Length > 0)
            {
                this.iBattleNumber = int.Parse(parms[0]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = false;

            this.iCurrMaxBattleNumber = 0;

            this.strProgress = string.Format("({0}/{1})", this.iCurrMaxBattleNumber, this.iBattleNumber);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            // Null or empty input is ignored, and strProgress is not refreshed.
            if (parm == null || parm.Length < 1)
                return;

            // Only a larger report replaces the maximum. The value is truncated, so 7.9 becomes 7,
            // and reports 3, 8, 5 leave the maximum at 8.
            if (parm[0] > this.iCurrMaxBattleNumber)
            {
                this.iCurrMaxBattleNumber = (int)parm[0];
            }

            // With target 6, the report of 8 sets done.
            if (this.iCurrMaxBattleNumber >= this.iBattleNumber)
            {
                this.isDone = true;
            }

            strProgress = string.Format("({0}/{1})", this.iCurrMaxBattleNumber, this.iBattleNumber);
        }
    }
}
