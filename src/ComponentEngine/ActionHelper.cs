/*
 * Bundles one action of a skill being cast with its owning skill, index and timing. The implicit
 * bool conversion lets callers test an ActionHelper reference for null directly.
 */
namespace ComponentEngine
{
	/// <summary>
	/// 技能释放中的一个动作：动作数据、所属技能、在技能中的序号、开始时间和攻击编号。
	/// </summary>
	public class ActionHelper
	{
		public Action action;

		public SkillHelper skill_helper;

		public int action_index;

		public float start_time;

		public int iAttackNumber;

		public ActionHelper(Action action, SkillHelper skill_helper, int action_index)
		{
			this.action = action;
			this.skill_helper = skill_helper;
			this.action_index = action_index;
		}

		public static implicit operator bool(ActionHelper helper)
		{
			return helper != null;
		}
	}
}
