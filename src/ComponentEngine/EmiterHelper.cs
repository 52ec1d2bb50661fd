/*
 * The constructor sets only the emitter, caster, bullet and action, so the target, target position
 * and trigger time start at their defaults.
 */
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 一次发射：发射器、施法者、发射的子弹和所属动作；BulletManager.TriggerEmiter 记下目标和触发时间。
	/// </summary>
	public class EmiterHelper
	{
		public Emiter emiter;

		public DomeUnitCore caster;

		public Bullet bullet;

		public ActionHelper action_helper;

		public DomeUnitCore target;

		public Vector3 target_pos;

		public float trigger_time;

		public EmiterHelper(Emiter emiter, DomeUnitCore caster, Bullet bullet, ActionHelper action_helper)
		{
			this.emiter = emiter;
			this.caster = caster;
			this.bullet = bullet;
			this.action_helper = action_helper;
		}

		public SkillHelper skill_helper
		{
			// Null whenever there is no action helper.
			get { return action_helper == null ? null : action_helper.skill_helper; }
		}

		/// <summary>
		/// 攻击编号：动作的编号，没有动作时取施法者最近一次攻击的编号。
		/// </summary>
		public int AttackNumber
		{
			// With no action helper this reads the caster's Action component, so the caster must
			// not be null in that case.
			get { return action_helper != null ? action_helper.iAttackNumber : caster.Action.last_attack_id; }
		}
	}
}
