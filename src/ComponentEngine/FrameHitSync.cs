/*
 * Frame-sync message for one skill hit that groups per-target damage, displacements, dodges and
 * the caster's energy and hp regain.
 */
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 服务器下发的一次技能命中：各目标伤害、位移、闪避及施法者的回复
    /// </summary>
    public class FrameHitSync : FrameSync
    {
        /// <summary>
        /// 一个目标受到的伤害
        /// </summary>
        public class HitDamage
        {
            public int iRole;
            public int iCast;
            public int iHurt;
            public int iHpAfter;
            /// <summary>
            /// 伤害系数（千分比，大于 1000 为暴击）
            /// </summary>
            public int iFactor;
        }

        /// <summary>
        /// Starts empty, while shifts and dodges start null and may stay null.
        /// </summary>
        public Dictionary<int, HitDamage> hurts = new Dictionary<int, HitDamage>();
        public List<FrameShiftSync> shifts;
        public List<int> dodges;
        public Hit skill_hit;
        public int iEnergyRegain;
        public int iEnergyAfter;
        public int iHpRegain;

        public FrameHitSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EHit)
        {
        }
    }
}
