/*
 * Base for star conditions. A subclass is filled by InitParm, put into its starting state by
 * Reset, and then fed event values through Check, while IsDone and strProgress are read back.
 */
namespace ComponentEngine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 条件基础
    /// </summary>
    public abstract class BaseCondition
    {
        public EConditionType Type;         //<-条件类型
        public int iStar;                   //<-星级
        public string strComplete;          //<-显示条件
        public string strProgress;          //<-当前进度
        protected bool isDone;              //<-是否完成
        /// <summary>
        /// Shared map from condition type to a display format template. It must be assigned before
        /// any InitParm call.
        /// </summary>
        public static Dictionary<EConditionType, string> ConditionCof;


        public bool IsDone { get { return isDone; } }

        /// <summary>
        /// 初始化条件
        /// </summary>
        public virtual void InitParm(string show_parm, string calc_parm)
        {
            // Each '|'-separated field of show_parm fills one placeholder, so the template "{0} of
            // {1}" with "3|5" gives "3 of 5". A null show_parm or an unmapped type leaves
            // strComplete unchanged.
            if (show_parm != null && BaseCondition.ConditionCof.ContainsKey(this.Type))
                this.strComplete = string.Format(ConditionCof[this.Type], show_parm.Split('|'));
        }

        /// <summary>
        /// 重置
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// 检查条件
        /// </summary>
        public abstract void Check(double[] parm);
    }
}
