/*
 * Counts back hits toward a target. InitParm reads the target, Reset zeroes the count and clears
 * completion, and each Check call adds one hit and refreshes the "(current/target)" progress text.
 */
namespace ComponentEngine
{
    using System;

    /// <summary>
    /// @背后击打次数
    /// </summary>
    public sealed class BackHitMoreThanConditon : BaseCondition
    {
        private int iBackHitNumber;
        private int iCurrBackHitNumber;

        public BackHitMoreThanConditon() { }
        

        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);

            string[] parms = calc_parm.Split('|');
            if (parms != null && parms.Length > 0)
            {
                // Split always yields at least one element, so the first field is always parsed.
                // int.Parse throws if that field is not an integer.
                this.iBackHitNumber = int.Parse(parms[0]);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = false;

            this.iCurrBackHitNumber = 0;

            this.strProgress = string.Format("({0}/{1})", this.iCurrBackHitNumber, this.iBackHitNumber);
        }

        /// <summary>
        /// 检查条件
        /// </summary>
        public override void Check(double[] parm)
        {
            // parm is not read, so every call counts as exactly one hit.
            iCurrBackHitNumber += 1;

            // With target 3, the third call shows (3/3) and sets done. Nothing here sets it back
            // to false before Reset.
            if (this.iCurrBackHitNumber >= this.iBackHitNumber)
            {
                this.isDone = true;
            }

            strProgress = string.Format("({0}/{1})", this.iCurrBackHitNumber, this.iBackHitNumber);
        }
    }
}
