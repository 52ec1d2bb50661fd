/*
 * Move action built from sync data. On start it passes itself to the actor's position and
 * registers with the scene's move manager.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class MoveAction : ActionBase
	{
		public EMoveType iType;

		public Vector3 goalPos;

		public Vector3 dir;

		public float fSpeed;

		public MoveAction(DomeUnitCore actor, FrameMoveSync data)
		{
			// It respects the shock affair and move and combat actions, and squeezes travel
			// actions.
			this.metainfo.base_type = ActionEnum.kActionMove;
			this.metainfo.respect_affairs = AffairEnum.kAffairShock;
			this.metainfo.respect_actions = (ActionEnum.kActionMove | ActionEnum.kActionCombat);
			this.metainfo.squeeze_actions = ActionEnum.kActionTravel;
			this.actor = actor;
			// With null data, type, goal, direction and speed keep their default values.
			if (data == null)
			{
				return;
			}
			this.iType = data.iType;
			this.goalPos = data.goalPos;
			this.dir = data.dir;
			this.fSpeed = data.fSpeed;
		}

		public override void Start(DomeSceneCore scene, uint now)
		{
			this.actor.Position.HandleMove(this);
			scene.moveManager.AddUnit(this.actor, this);
		}
	}
}
