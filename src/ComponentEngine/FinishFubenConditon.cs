/*
 * Condition met simply by being checked. Reset clears completion, and any Check call marks it done
 * without reading parm or updating strProgress.
 */
namespace ComponentEngine
{
    /// <summary>
    /// @完成副本
    /// </summary>
    public sealed class FinishFubenConditon : BaseCondition
    {
        public FinishFubenConditon() { }
        
        public override void InitParm(string show_parm, string calc_parm)
        {
            base.InitParm(show_parm, calc_parm);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            this.isDone = false;
        }

        /// <summary>
        /// 只能检查一次
        /// </summary>
        public override void Check(double[] parm)
        {
            // Any call, with any parm including null, completes the condition.
            this.isDone = true;
        }
    }
}
