/*
 * Standby action that stores a keep time and, on start, captures its actor and the actor's current
 * position.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class CombatStandbyAction : ActionBase
	{
		public int iKeepTime;

		public DomeUnitCore unit;

		public Vector3 position;

		public CombatStandbyAction()
		{
			// It is typed as chat, respects only chat actions and squeezes none.
			this.metainfo.base_type = ActionEnum.kActionChat;
			this.metainfo.respect_affairs = 0u;
			this.metainfo.respect_actions = ActionEnum.kActionChat;
			this.metainfo.squeeze_actions = 0u;
		}

		/// <summary>
		/// The keep time stays zero unless Init sets it.
		/// </summary>
		public void Init(int keep_time)
		{
			this.iKeepTime = keep_time;
		}

		public override void Start(DomeSceneCore scene, uint now)
		{
			this.unit = this.actor;
			this.position = this.unit.Position.CurrPosition;
		}
	}
}
