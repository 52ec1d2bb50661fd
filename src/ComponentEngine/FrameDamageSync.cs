/*
 * Damage message for one target that copies the cast, hurt, remaining hp and factor from a
 * HitDamage.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位受到伤害（由 FrameHitSync 拆出）
    /// </summary>
    public class FrameDamageSync : FrameSync
    {
        public DomeUnitCore castUnit;
        public int iCast;
        public int iHurt;
        public int iHpAfter;
        public int iFactor;
        public Hit hit;

        public FrameDamageSync(int role, uint frameno, FrameHitSync.HitDamage damage, Hit hit)
            : base(role, frameno, EFrameSyncType.EDamage)
        {
            this.hit = hit;
            // A null damage leaves all four values at 0. The target comes from role, not from
            // damage.iRole, and castUnit is left for the caller to set.
            if (damage != null)
            {
                this.iCast = damage.iCast;
                this.iHurt = damage.iHurt;
                this.iHpAfter = damage.iHpAfter;
                this.iFactor = damage.iFactor;
            }
        }
    }
}
