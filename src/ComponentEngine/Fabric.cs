/*
 * Keeps one unit's frame-numbered affairs and actions in a YarnFabric and turns the yarn's accept,
 * squeeze and finish results into callbacks. Each attach reads the current frame from the scene
 * and lets the yarn decide whether to accept. It then reports the entries the yarn pushed aside as
 * squeezed, hands them back to the yarn at that frame, and reports a start only when the new entry
 * is live. Squeeze and finish take the frame from the caller and notify only when the yarn reports
 * a change. Each attach ends by pruning old inactive entries from the tree it touched.
 */
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 单位的织布：在 YarnFabric 上按帧号登记事务与动作，并把开始、挤掉、结束通过回调通知出去。
    /// 没有任何东西驱动织布前进，所以加入时（开始帧不晚于当前帧）立即通知开始。
    /// </summary>
    public class Fabric
    {
        /// <summary>
        /// Holds both interval trees, affairs_ and actions_, which the attach, squeeze, finish and
        /// prune steps all work on.
        /// </summary>
        private YarnFabric yarn;

        /// <summary>
        /// Any of these six callbacks may be null, and every call site checks before invoking one.
        /// </summary>
        private AffairStartedCallback affairStarted;
        private AffairSqueezedCallback affairSqueezed;
        private AffairFinishedCallback affairFinished;
        private ActionStartedCallback actionStarted;
        private ActionSqueezedCallback actionSqueezed;
        private ActionFinishedCallback actionFinished;

        /// <summary>
        /// 登记条数超过此值时清理历史
        /// </summary>
        private int iMaxYarnCount;
        /// <summary>
        /// 已失效的记录在结束后保留的帧数
        /// </summary>
        private int iKeepHistoryFrames;

        /// <summary>
        /// maxYarnCount and keepHistoryFrames only control pruning; the yarn starts empty.
        /// </summary>
        public Fabric(AffairStartedCallback affairStarted, AffairSqueezedCallback affairSqueezed, AffairFinishedCallback affairFinished,
            ActionStartedCallback actionStarted, ActionSqueezedCallback actionSqueezed, ActionFinishedCallback actionFinished,
            int maxYarnCount, int keepHistoryFrames)
        {
            this.yarn = new YarnFabric();
            this.affairStarted = affairStarted;
            this.affairSqueezed = affairSqueezed;
            this.affairFinished = affairFinished;
            this.actionStarted = actionStarted;
            this.actionSqueezed = actionSqueezed;
            this.actionFinished = actionFinished;
            this.iMaxYarnCount = maxYarnCount;
            this.iKeepHistoryFrames = keepHistoryFrames;
        }

        /// <summary>
        /// The current frame on the scene's own clock. With no scene it is 0, so entries attached
        /// then are measured against frame 0.
        /// </summary>
        private static uint Now
        {
            get
            {
                DomeSceneCore scene = DomeSceneCore.Instance;
                return scene == null ? 0u : (uint)scene.iCurrSelfFrameNumber;
            }
        }

        /// <summary>
        /// Returns the yarn's state bits for that frame unchanged.
        /// </summary>
        public uint GetAffairState(uint frameno)
        {
            return yarn.GetAffairStateBits(frameno);
        }

        public uint GetActionState(uint frameno)
        {
            return yarn.GetActionStateBits(frameno);
        }

        /// <summary>
        /// 加入事务 [begin, expected]；被已有事务拒绝时返回 false
        /// </summary>
        public bool AttachAffair(uint key, uint begin_frameno, uint expected_frameno, YarnMeta meta, AffairBase affair)
        {
            // The frame is read once, so the attach, the notifications, the re-attachment and the
            // prune all use the same value.
            uint now = Now;
            // The yarn fills these lists with the affairs and actions the new affair displaces; an
            // affair can displace both kinds.
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed_affairs = new List<KeyValuePair<Interval<uint>, YarnData>>();
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions = new List<KeyValuePair<Interval<uint>, YarnData>>();
            uint status = yarn.AttachAffair(ref squeezed_affairs, ref squeezed_actions, now,
                new Interval<uint>(begin_frameno, expected_frameno), meta, affair);
            // A zero status means the affair was rejected: no squeeze callbacks fire, no start
            // fires, and nothing is pruned.
            if (status == 0)
            {
                return false;
            }
            // Squeezed callbacks run before the displaced entries are handed back to the yarn at
            // the current frame.
            NotifySqueezed(now, squeezed_affairs, squeezed_actions);
            yarn.AttachSqueezedAffairs(squeezed_affairs, now);
            yarn.AttachSqueezedActions(squeezed_actions, now);

            // Example: status 1 with an expected frame of 120 at now 100 fires the start. Status 3
            // (squeeze bit set), or an expected frame of 90 at now 100, fires nothing, although
            // the attach still returns true.
            if (IsLive(status, expected_frameno, now) && affairStarted != null)
            {
                affairStarted(now, affair);
            }
            // Only the affair tree is pruned here; AttachAction prunes the action tree.
            Prune(yarn.affairs_, now);
            return true;
        }

        /// <summary>
        /// 加入动作 [begin, expected]；被正在进行的事务或动作拒绝时返回 false
        /// </summary>
        public bool AttachAction(uint key, uint begin_frameno, uint expected_frameno, YarnMeta meta, ActionBase action)
        {
            uint now = Now;
            List<KeyValuePair<Interval<uint>, YarnData>> squeezed_actions = new List<KeyValuePair<Interval<uint>, YarnData>>();
            uint status = yarn.AttachAction(ref squeezed_actions, now,
                new Interval<uint>(begin_frameno, expected_frameno), meta, action);
            if (status == 0)
            {
                return false;
            }
            // The affair list is null because a new action can displace only actions.
            NotifySqueezed(now, null, squeezed_actions);
            yarn.AttachSqueezedActions(squeezed_actions, now);

            if (IsLive(status, expected_frameno, now) && actionStarted != null)
            {
                actionStarted(now, action);
            }
            // Prunes only the action tree.
            Prune(yarn.actions_, now);
            return true;
        }

        /// <summary>
        /// 立即挤掉一条事务（从开始帧找起）
        /// </summary>
        public bool SqueezeAffair(uint now, uint begin_frameno, AffairBase affair)
        {
            // The yarn searches from begin_frameno and marks the entry squeezed at now. A false
            // result fires no callback.
            if (!yarn.SqueezeAffair(begin_frameno, now, affair))
            {
                return false;
            }
            if (affairSqueezed != null)
            {
                // The flag is true when the squeeze comes after the expected end: an expected
                // frame of 50 squeezed at 55 gives true, and at exactly 50 it gives false.
                affairSqueezed(now, affair, now > affair.iExpectedFrameno);
            }
            return true;
        }

        public bool SqueezeAction(uint now, uint begin_frameno, ActionBase action)
        {
            // Works the same as SqueezeAffair, but on the action tree.
            if (!yarn.SqueezeAction(begin_frameno, now, action))
            {
                return false;
            }
            if (actionSqueezed != null)
            {
                actionSqueezed(now, action, now > action.iExpectedFrameno);
            }
            return true;
        }

        /// <summary>
        /// 结束一条事务；已结束或已被挤掉的返回 false，不再通知
        /// </summary>
        public bool FinishAffair(uint now, uint begin_frameno, AffairBase affair)
        {
            // Unlike squeezing, the yarn is not given now; the caller's frame only reaches the
            // callback and the overdue flag.
            if (!yarn.FinishAffair(begin_frameno, affair))
            {
                return false;
            }
            if (affairFinished != null)
            {
                affairFinished(now, affair, now > affair.iExpectedFrameno);
            }
            return true;
        }

        public bool FinishAction(uint now, uint begin_frameno, ActionBase action)
        {
            if (!yarn.FinishAction(begin_frameno, action))
            {
                return false;
            }
            if (actionFinished != null)
            {
                actionFinished(now, action, now > action.iExpectedFrameno);
            }
            return true;
        }

        /// <summary>
        /// 新记录以有效状态登记（未被过去的记录截短，也未整体落在过去）
        /// </summary>
        private static bool IsLive(uint status, uint expected_frameno, uint now)
        {
            // Both conditions must hold: the squeeze bit is clear and the expected end has not
            // passed. An entry whose expected end is exactly now still counts as live.
            return (status & (uint)EYarnAttachStatus.kAttachSqueeze) == 0 && expected_frameno >= now;
        }

        private void NotifySqueezed(uint now, List<KeyValuePair<Interval<uint>, YarnData>> affairs,
            List<KeyValuePair<Interval<uint>, YarnData>> actions)
        {
            if (affairs != null && affairSqueezed != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> it in affairs)
                {
                    // Entries whose userdata is not an affair are skipped without notice.
                    AffairBase affair = it.Value.userdata as AffairBase;
                    if (affair != null)
                    {
                        affairSqueezed(now, affair, now > affair.iExpectedFrameno);
                    }
                }
            }
            if (actions != null && actionSqueezed != null)
            {
                foreach (KeyValuePair<Interval<uint>, YarnData> it in actions)
                {
                    // Entries whose userdata is not an action are skipped.
                    ActionBase action = it.Value.userdata as ActionBase;
                    if (action != null)
                    {
                        actionSqueezed(now, action, now > action.iExpectedFrameno);
                    }
                }
            }
        }

        /// <summary>
        /// 记录过多时，删除早已结束且已失效的历史记录
        /// </summary>
        private void Prune(IntervalTree<uint, YarnData> tree, uint now)
        {
            // Nothing is deleted until the tree grows past the limit. The second test also stops
            // the unsigned subtraction below from wrapping when now is not greater than the kept
            // frame count.
            if (tree.Count <= iMaxYarnCount || now <= (uint)iKeepHistoryFrames)
            {
                return;
            }
            // Example: with 30 frames kept and now at 100, the cut-off is 70. Only inactive
            // entries that end before frame 70 are deleted; active ones stay however old they are.
            uint old_end = now - (uint)iKeepHistoryFrames;
            foreach (KeyValuePair<Interval<uint>, YarnData> it in tree.GetIntervalsOverlappingWith(new Interval<uint>(0, old_end)))
            {
                if (!it.Value.active && it.Key.End < old_end)
                {
                    tree.Delete(it.Key);
                }
            }
        }
    }
}
