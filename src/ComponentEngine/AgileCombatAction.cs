/*
 * Creates combat actions that respect only the shock affair and no action types. They squeeze
 * travel, combat and agile combat actions but leave move actions alone. Both constructors defer to
 * CombatAction.
 */
namespace ComponentEngine
{
	/// <summary>
	/// 可移动或可转向的技能动作：不挤掉移动，移动也不被它拒绝；canMove / canRot 决定摇杆输入怎样受限
	/// （ActionComponent.GetCombatActionState）。
	/// </summary>
	public class AgileCombatAction : CombatAction
	{
		public AgileCombatAction(DomeUnitCore unit, SkillHelper helper) : base(unit, helper)
		{
		}

		public AgileCombatAction(DomeUnitCore unit, FrameAttackSync data) : base(unit, data)
		{
		}

		protected override void SetMeta()
		{
			this.metainfo.base_type = ActionEnum.kActionAgileCombat;
			this.metainfo.respect_affairs = AffairEnum.kAffairShock;
			this.metainfo.respect_actions = 0u;
			this.metainfo.squeeze_actions = (ActionEnum.kActionTravel | ActionEnum.kActionCombat | ActionEnum.kActionAgileCombat);
		}
	}
}
