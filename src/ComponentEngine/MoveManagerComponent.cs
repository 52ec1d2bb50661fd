/*
 * Drives unit movement. AddUnit registers a unit and its current action by iRealId, Updated moves
 * every registered unit toward its goal, and FixedUpdated finishes actions whose expected frame
 * has passed. Units to drop are gathered in toRemoveUnits and removed only after iterating, since
 * the dictionaries cannot change while enumerated. Removal, death and deactivation events also
 * drop entries.
 */
namespace ComponentEngine
{
    using System.Collections.Generic;

    /// <summary>
    /// 位移管理
    /// </summary>
    public sealed class MoveManagerComponent : DomeComponent, DomeInterface, DomeSceneUnitRemovedEvent,
        DomeSceneUnitDiedEvent, DomeSceneUpdateEvent, DomeSceneFixedUpdateEvent, DomeUnitRemovedEvent, DomeUnitDiedEvent
    {
        public Dictionary<int, DomeUnitCore> moveUnits; //<-单元移动登记表(key=iRealId)
        public Dictionary<int, ActionBase> moveActions; //< 单元动作登记表(key=iRealId)
        public List<int> toRemoveUnits;                 // 需要移除的单元（防止误删）

        public MoveManagerComponent()
        {
            this.moveUnits = new Dictionary<int, DomeUnitCore>();
            this.moveActions = new Dictionary<int, ActionBase>();
            this.toRemoveUnits = new List<int>();

            DomeComponentMeta.RegistryObject(this);
        }

        /// <summary>
        /// 移除单元
        /// </summary>
        public void RemoveUnit(int unit)
        {
            // Unlike the removal and death handlers, this also calls EnforceRemove on the unit's
            // position before dropping it.
            if (this.moveUnits.ContainsKey(unit))
            {
                this.moveUnits[unit].Position.EnforceRemove();

                this.moveUnits.Remove(unit);
            }

            if (this.moveActions.ContainsKey(unit))
            {
                this.moveActions.Remove(unit);
            }

        }

        public void AddUnit(DomeUnitCore unit, ActionBase move)
        {
            if (unit == null || unit.Position == null)
                return;

            // A unit is stored once, and a later call only replaces its action.
            if (!this.moveUnits.ContainsKey(unit.iRealId))
                this.moveUnits.Add(unit.iRealId, unit);

            if (this.moveActions.ContainsKey(unit.iRealId))
                this.moveActions[unit.iRealId] = move;
            else
                this.moveActions.Add(unit.iRealId, move);
        }

        /// <summary>
        /// 帧更新
        /// </summary>
        public void FixedUpdated(DomeSceneCore scene)
        {
            foreach (KeyValuePair<int, ActionBase> kv in this.moveActions)
            {
                // An action is due once the current frame is past its expected frame, so an action
                // expected at 40 finishes at frame 41.
                if (kv.Value.iExpectedFrameno < scene.iCurrSelfFrameNumber)
                {
                    this.toRemoveUnits.Add(kv.Key);
                }
            }

            // 手动移除
            foreach (int unit in this.toRemoveUnits)
            {
                // The list holds ids marked by Updated since the last fixed update as well as
                // expired ones. An id listed twice finishes its action only once, because the
                // action entry is gone the second time.
                if (this.moveActions.ContainsKey(unit))
                {
                    // FinishAction is told which action ended before that action entry is dropped.
                    this.moveUnits[unit].FinishAction(this.moveActions[unit]);

                    this.moveActions.Remove(unit);
                }

                this.moveUnits.Remove(unit);
            }

            // Clearing here empties the list for the next round of marking.
            this.toRemoveUnits.Clear();
        }

        /// <summary>
        /// Updated
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            foreach (KeyValuePair<int, DomeUnitCore> kv in this.moveUnits)
            {
                // A true MoveToGoal only marks the unit. It is removed at the next FixedUpdated,
                // so until then it is moved again on later frames and may be listed more than
                // once.
                if (kv.Value != null && kv.Value.Position.MoveToGoal())
                {
                    this.toRemoveUnits.Add(kv.Key);
                }
            }
        }

        public override void Deactivated()
        {
            base.Deactivated();

            // Drops all registered units, then stops receiving scene events.
            this.moveUnits.Clear();

            DomeComponentMeta.UnRegistryObject(this);
        }

        /// <summary>
        /// 清楚移除单元
        /// </summary>
        public void UnitRemoved(DomeUnitCore unit, DomeSceneCore unitManager)
        {
            // Removed or dead units are dropped from both tables without finishing their action or
            // calling EnforceRemove.
            if (this.moveUnits.ContainsKey(unit.iRealId))
                this.moveUnits.Remove(unit.iRealId);

            if (this.moveActions.ContainsKey(unit.iRealId))
                this.moveActions.Remove(unit.iRealId);
        }

        /// <summary>
        /// 清除死亡单元
        /// </summary>
        public void UnitDied(DomeUnitCore unit, DomeSceneCore unitManager)
        {
            if (this.moveUnits.ContainsKey(unit.iRealId))
                this.moveUnits.Remove(unit.iRealId);

            if (this.moveActions.ContainsKey(unit.iRealId))
                this.moveActions.Remove(unit.iRealId);
        }
    }
}
