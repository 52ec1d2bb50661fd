/*
 * Keeps per-receiver fault counts and resync frames. MarkResync only checks whether refid is
 * already in resyncUnits and returns. Neither table is written anywhere in the code shown, frameno
 * is not read, and the removal and update handlers have empty bodies.
 */
namespace ComponentEngine
{
    using System.Collections.Generic;

    /// <summary>
    /// 同步校验管理
    /// </summary>
    public sealed class ResyncManagerComponent : DomeComponent, DomeInterface, DomeSceneUnitRemovedEvent, DomeSceneUpdateEvent, DomeUnitRemovedEvent
    {
        /// <summary>
        /// Both tables are keyed by receiver id: faultCounter maps to a count and resyncUnits to a
        /// frame number.
        /// </summary>
        private Dictionary<uint, uint> faultCounter; //< 误差记录器 (receiver=>count)
        private Dictionary<uint, uint> resyncUnits;  //< 重同步对象(receiver=>syncframe)

        public ResyncManagerComponent()
        {
            this.faultCounter = new Dictionary<uint, uint>();
            this.resyncUnits = new Dictionary<uint, uint>();
        }

        /// <summary>
        /// 标记 refid对象需要重新同步
        /// </summary>
        public void MarkResync(uint refid, int frameno = 0)
        {
            if (this.resyncUnits.ContainsKey(refid))
                return;
        }

        /// <summary>
        /// 清除
        /// </summary>
        public void UnitRemoved(DomeUnitCore unit, DomeSceneCore unitManager)
        {
        }

        public void Updated(DomeSceneCore scene)
        {
        }
    }
}
