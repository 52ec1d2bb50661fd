using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 技能动作：占住单元的战斗时段。被眩晕（shock）时无法挂上；挂上时挤掉移动、寻路和前一个战斗动作。
	/// 动作的播放由 ActionComponent.PlaySkill / UpdateAction 负责，Start 不重复播放。
	/// </summary>
	public class CombatAction : ActionBase
	{
		public Skill skill;

		public int skill_id;

		public int attack_id;

		/// <summary>
		/// -1 means no explicit action; otherwise PlaySkill jumps to the action with this baseid.
		/// </summary>
		public int action_baseid = -1;

		public bool has_target_pos;

		public Vector3 target_pos;

		public bool canMove;

		public bool canRot;

		public Vector3 currForward;

		/// <summary>
		/// The next action of a skill already being played, taken from its helper.
		/// </summary>
		public CombatAction(DomeUnitCore unit, SkillHelper helper)
		{
			SetMeta();
			this.actor = unit;
			if (helper == null)
			{
				return;
			}
			this.skill = helper.skill;
			this.skill_id = helper.skill_id;
			this.attack_id = helper.attack_id;
			this.has_target_pos = helper.has_target_pos;
			this.target_pos = helper.target_pos;
		}

		/// <summary>
		/// A new cast from an attack request.
		/// </summary>
		public CombatAction(DomeUnitCore unit, FrameAttackSync data)
		{
			SetMeta();
			this.actor = unit;
			this.skill = data.skillData;
			this.skill_id = data.iSkillId;
			this.attack_id = data.iAttackNumber;
			this.action_baseid = data.iActionBaseId;
			this.has_target_pos = data.hadTargetPos;
			this.target_pos = data.goalPos;
		}

		protected virtual void SetMeta()
		{
			this.metainfo.base_type = ActionEnum.kActionCombat;
			this.metainfo.respect_affairs = AffairEnum.kAffairShock;
			this.metainfo.respect_actions = 0u;
			this.metainfo.squeeze_actions = (ActionEnum.kActionMove | ActionEnum.kActionTravel | ActionEnum.kActionCombat | ActionEnum.kActionAgileCombat);
		}
	}
}
