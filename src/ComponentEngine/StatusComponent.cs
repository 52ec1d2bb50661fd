/*
 * ModifyStatus stores the new status and, only when it changed, plays the matching effect bundle
 * on the transform from Init using the ActionComponent's bones. Without Init there is no
 * transform, so no effect plays.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 塔等建筑的损毁状态：0 完好，1 受损（播放受损特效），2 及以上 毁坏（播放毁坏特效）
    /// </summary>
    public sealed class StatusComponent : DomeComponent
    {
        public const int STATUS_NORMAL = 0;
        public const int STATUS_DAMAGED = 1;
        public const int STATUS_DESTROYED = 2;

        private Transform trans;
        private int iStatus = STATUS_NORMAL;
        private EffectBundle deathVisual;
        private EffectBundle damageVisual;

        public int CurrStatus
        {
            get { return iStatus; }
        }

        public void Init(Transform tr)
        {
            trans = tr;
            iStatus = STATUS_NORMAL;
        }

        public void SetDeathVisual(EffectBundle visual)
        {
            deathVisual = visual;
        }

        public void SetDamageVisual(EffectBundle visual)
        {
            damageVisual = visual;
        }

        public void ModifyStatus(int status)
        {
            // Repeated statuses are ignored, so each effect plays once per change.
            if (status == iStatus)
            {
                return;
            }
            iStatus = status;
            EffectBundle visual = null;
            // Any value of 2 or above counts as destroyed, so 3 also plays the death visual; 0 and
            // negative values play nothing.
            if (status >= STATUS_DESTROYED)
            {
                visual = deathVisual;
            }
            else if (status == STATUS_DAMAGED)
            {
                visual = damageVisual;
            }
            ActionComponent action = Entity.Action;
            // A missing visual, transform or action leaves the status updated and only skips the
            // effect.
            if (visual != null && trans != null && action != null)
            {
                VisualManager.Instance.PlayEffectBundle(trans, action.Bones, visual, 1f);
            }
        }
    }
}
