/*
 * Instant move action: on start it puts the actor at the goal, turns it to the stored direction,
 * and passes itself to the actor's FinishAction.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class JumpAction : ActionBase
	{
		public Vector3 goalPos;

		public Vector3 dir;

		public JumpAction(DomeUnitCore actor, FrameMoveSync data)
		{
			// It is typed as a move, but all three masks are zero.
			this.metainfo.base_type = ActionEnum.kActionMove;
			this.metainfo.respect_affairs = 0u;
			this.metainfo.respect_actions = 0u;
			this.metainfo.squeeze_actions = 0u;
			this.actor = actor;
			// data is read without a null check, unlike in MoveAction.
			this.goalPos = data.goalPos;
			this.dir = data.dir;
		}

		public override void Start(DomeSceneCore scene, uint now)
		{
			this.actor.Position.CurrPosition = this.goalPos;
			this.actor.Position.Forward = this.dir;
			this.actor.FinishAction(this);
		}
	}
}
