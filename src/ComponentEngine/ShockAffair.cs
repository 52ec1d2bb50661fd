/*
 * Affair typed as shock that respects chat actions and squeezes travel, combat, move and agile
 * combat actions.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class ShockAffair : AffairBase
	{
		public ShockAffair()
		{
			this.metainfo.base_type = AffairEnum.kAffairShock;
			this.metainfo.respect_affairs = 0u;
			this.metainfo.respect_actions = ActionEnum.kActionChat;
			this.metainfo.squeeze_actions = (ActionEnum.kActionTravel | ActionEnum.kActionCombat | ActionEnum.kActionMove | ActionEnum.kActionAgileCombat);
		}
	}
}
