/*
 * Wraps each of the skill's actions in an ActionHelper that carries its index, links them in
 * order, and moves a cursor through them with SwitchToNextAction; NextAction looks one step ahead
 * without moving. The implicit bool conversion lets callers write if (helper).
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 一次技能释放：按顺序排好技能的动作，current_action_pointer 指向正在（或将要）播放的动作，
	/// 走到最后一个之后为 null。新建时指向第一个不可跳过的动作（与 PreCheckSkillAction 的时长一致）。
	/// </summary>
	public class SkillHelper
	{
		public Skill skill;

		public DomeUnitCore master;

		public int skill_id;

		public int attack_id;

		public bool has_target_pos;

		public Vector3 target_pos;

		private LinkedList<ActionHelper> actions = new LinkedList<ActionHelper>();

		private LinkedListNode<ActionHelper> current;

		public SkillHelper(Skill skill, DomeUnitCore master, int skill_id, int attack_id, bool has_target_pos, Vector3 target_pos)
		{
			this.skill = skill;
			this.master = master;
			this.skill_id = skill_id;
			this.attack_id = attack_id;
			this.has_target_pos = has_target_pos;
			this.target_pos = target_pos;
			for (int i = 0; i < skill.actions.Count; i++)
			{
				actions.AddLast(new ActionHelper(skill.actions[i], this, i));
			}
			current = actions.First;
			// Leading skippable actions are passed over, but the last action is never skipped: if
			// every action can_skip, current ends on the last one, and with no actions it is null.
			while (current != null && current.Value.action.can_skip && current.Next != null)
			{
				current = current.Next;
			}
		}

		public ActionHelper current_action_pointer
		{
			get { return current == null ? null : current.Value; }
		}

		public LinkedListNode<ActionHelper> NextActionNode
		{
			get { return current == null ? null : current.Next; }
		}

		public ActionHelper NextAction
		{
			get
			{
				LinkedListNode<ActionHelper> next = NextActionNode;
				return next == null ? null : next.Value;
			}
		}

		public void SwitchToNextAction()
		{
			if (current != null)
			{
				// Advancing past the last action leaves null, after which further calls do
				// nothing.
				current = current.Next;
			}
		}

		public static implicit operator bool(SkillHelper helper)
		{
			return helper != null;
		}
	}
}
