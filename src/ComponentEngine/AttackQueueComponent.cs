/*
 * PlaySkill rejects dead units, missing skills and skills still cooling down. It queues the attack
 * when the current action cannot be cut, and otherwise calls DoAttack. DoAttack pre-checks the
 * skill, picks an agile or plain combat action, attaches it for a frame range and plays it. Only
 * for a new skill, not a continued combo, does it spend energy, start the cooldown, call the
 * scene's local attack delegate and check use-skill conditions. The queue holds at most one
 * attack, and OnPlayAction drops queued attacks whose number is not newer than the action that
 * started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 攻击队列：释放技能（冷却、能量、挂上战斗动作、播放），单位正忙于不可跳过的动作时把这次攻击排队，
    /// 当前动作结束后由 ActionComponent 通过 ExistNextAttack / DoNextAttack 取出。只保留最近一次按键。
    /// </summary>
    public sealed class AttackQueueComponent : DomeComponent
    {
        /// <summary>
        /// With a limit of one, each newly queued attack replaces the previous one.
        /// </summary>
        private const int MAX_QUEUE = 1;

        private LinkedList<FrameAttackSync> queue = new LinkedList<FrameAttackSync>();

        private DomeUnitCore Unit
        {
            get { return (DomeUnitCore)Entity; }
        }

        /// <summary>
        /// 释放 attack（attack.skillData 已由 DoAction 填好）；排入队列也算成功
        /// </summary>
        public bool PlaySkill(FrameAttackSync attack, DomeSceneCore scene)
        {
            ActionComponent action = Unit.Action;
            if (action == null || attack.skillData == null || action.current_status == ActorStatus.PlayDeath)
            {
                return false;
            }
            SkillData data = Unit.GetSkillData(attack.iSkillId);
            // The cooldown check is skipped when the same skill continues. With a cold time of 5 s
            // and the last cast at 10 s, a cast at 13 s is refused and one at 15 s is allowed.
            if (data != null && !IsContinuing(action, attack.skillData) && Time.time - data.lastColdTime < data.fCurrColdTime)
            {
                // 冷却中
                return false;
            }
            // Queuing returns true, so the caller cannot tell a queued attack from one that
            // started.
            if (IsBusy(action, attack.skillData))
            {
                // Drops entries from the front until there is room, so the newest press wins.
                while (queue.Count >= MAX_QUEUE)
                {
                    queue.RemoveFirst();
                }
                queue.AddLast(attack);
                return true;
            }
            return DoAttack(attack, scene);
        }

        /// <summary>
        /// 动作开始播放：编号不大于它的排队攻击都已过时
        /// </summary>
        public void OnPlayAction(ActionHelper action_helper)
        {
            if (action_helper == null)
            {
                return;
            }
            LinkedListNode<FrameAttackSync> node = queue.First;
            while (node != null)
            {
                // Next is read before Remove, because a removed node no longer links to its
                // neighbours.
                LinkedListNode<FrameAttackSync> next = node.Next;
                // Removes queued attacks numbered at or below the started action; an action
                // numbered 7 removes queued 5 and 7 but keeps 8.
                if (node.Value.iAttackNumber <= action_helper.iAttackNumber)
                {
                    queue.Remove(node);
                }
                node = next;
            }
        }

        /// <summary>
        /// -1：没有排队的攻击；1：排队的是同一技能；0：排队的是别的技能
        /// </summary>
        public int ExistNextAttack(int skill_id)
        {
            if (queue.Count == 0)
            {
                return -1;
            }
            // Checks only the first entry; with at most one queued attack, that is the whole
            // queue.
            return queue.First.Value.iSkillId == skill_id ? 1 : 0;
        }

        /// <summary>
        /// 取出并释放排队的攻击
        /// </summary>
        public void DoNextAttack()
        {
            if (queue.Count == 0)
            {
                return;
            }
            FrameAttackSync attack = queue.First.Value;
            queue.RemoveFirst();
            DomeSceneCore scene = DomeSceneCore.Instance;
            // The begin frame is set to the current frame because the attack was queued at an
            // earlier frame.
            attack.iBeginFrameo = (uint)scene.iCurrSelfFrameNumber;
            DoAttack(attack, scene);
        }

        public void Clear()
        {
            queue.Clear();
        }

        /// <summary>
        /// 正在播放同一技能（连招继续，不再计冷却与能量）
        /// </summary>
        private static bool IsContinuing(ActionComponent action, Skill skill)
        {
            // Continuing means the same Skill is in PlayAction with a current skill helper.
            return action.current_status == ActorStatus.PlayAction && action.current_skill_helper != null
                && action.current_skill_helper.skill == skill;
        }

        /// <summary>
        /// 正在播放不可跳过的动作（同一技能可跳过的动作会被 PlaySkill 直接切走）
        /// </summary>
        private static bool IsBusy(ActionComponent action, Skill skill)
        {
            if (action.current_status != ActorStatus.PlayAction || action.current_action == null)
            {
                return false;
            }
            // The same skill with a skippable current action does not count as busy, so the new
            // attack cuts in. A different skill always waits while an action plays.
            if (action.current_skill_helper != null && action.current_skill_helper.skill == skill
                && action.current_skill_helper.current_action_pointer != null
                && action.current_skill_helper.current_action_pointer.action.can_skip)
            {
                return false;
            }
            return true;
        }

        private bool DoAttack(FrameAttackSync attack, DomeSceneCore scene)
        {
            DomeUnitCore unit = Unit;
            ActionComponent action = unit.Action;
            Skill skill = attack.skillData;
            // Read before the new action is attached and played, so it reflects what was playing
            // when this attack arrived.
            bool continuing = IsContinuing(action, skill);

            AttackData attack_data = new AttackData();
            attack_data.skillData = skill;
            if (!action.PreCheckSkillAction(ref attack_data))
            {
                return false;
            }
            CombatAction combat_action;
            // Either flag selects the agile type, whose meta lets it run alongside movement.
            if (attack_data.canMove || attack_data.canRot)
            {
                combat_action = new AgileCombatAction(unit, attack);
            }
            else
            {
                combat_action = new CombatAction(unit, attack);
            }
            combat_action.canMove = attack_data.canMove;
            combat_action.canRot = attack_data.canRot;

            // 每帧 0.1 秒，向上取整
            uint start_frame = (uint)scene.iCurrSelfFrameNumber;
            // For example, fTime 0.75 s gives ceil(7.5) = 8 frames, so a start at frame 100 ends
            // at frame 108.
            uint end_frame = (uint)(start_frame + Mathf.CeilToInt(attack_data.fTime * 10f));
            if (!unit.AttachAction(combat_action, start_frame, end_frame))
            {
                // 被眩晕等事务拒绝
                return false;
            }
            action.PlaySkill(combat_action);
            // If playing did not leave the unit in PlayAction, the attached action is finished at
            // once and the cast fails.
            if (action.current_status != ActorStatus.PlayAction)
            {
                unit.FinishAction(combat_action);
                return false;
            }

            // Energy cost, cooldown and the delegate call apply only to the first cast of a skill,
            // not to continued combo steps.
            if (!continuing)
            {
                SkillData data = unit.GetSkillData(attack.iSkillId);
                if (data != null)
                {
                    if (data.iCostEnergy > 0)
                    {
                        unit.CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, -data.iCostEnergy);
                    }
                    // The stored cooldown is the unit's adjusted value, which PlaySkill compares
                    // against on the next cast.
                    data.fCurrColdTime = unit.CombatPart.CalcFinalSkillCold(data.fColdTime);
                    data.lastColdTime = Time.time;
                    if (unit.iRealId == scene.LocalPlayerId && scene.localPlayAttackDelegate != null)
                    {
                        scene.localPlayAttackDelegate(data.iPos, data.fCurrColdTime, 0);
                    }
                }
                if (unit.iRealId == scene.LocalPlayerId)
                {
                    // The use-skill condition check runs for the local player even when the skill
                    // data is missing.
                    scene.CheckCondition(EConditionType.EUseSkill, new double[] { attack.iSkillId });
                }
            }
            return true;
        }
    }
}
