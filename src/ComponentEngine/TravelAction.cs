/*
 * Travel action copied from sync data. On start it passes itself to the actor's position, sets an
 * expected end frame for local-player or AI units when a move time comes back, and registers with
 * the move manager. On finish it calls FinishMoveToGoal on the position.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class TravelAction : ActionBase
	{
		public Vector3 goalPos;

		public float fSpeed;

		public float fAnimationSpeed = 1f;

		public bool isLocalPlayer;

		/// <summary>
		/// The constructor overwrites these defaults, and the animation speed default, with values
		/// from data.
		/// </summary>
		public byte actionFlag = 1;

		public Vector3 faceDir;

		public bool needToFace;

		public bool isAiControl;

		public TravelAction(DomeUnitCore actor, FrameTravelSync data)
		{
			this.metainfo.base_type = ActionEnum.kActionTravel;
			this.metainfo.respect_affairs = AffairEnum.kAffairShock;
			this.metainfo.respect_actions = (ActionEnum.kActionMove | ActionEnum.kActionCombat);
			this.metainfo.squeeze_actions = ActionEnum.kActionTravel;
			this.actor = actor;
			this.goalPos = data.goalPos;
			this.fSpeed = data.fSpeed;
			this.fAnimationSpeed = data.fAnimationSpeed;
			this.actionFlag = data.actionFlag;
			this.needToFace = data.needToFace;
			this.faceDir = data.faceDir;
			this.isLocalPlayer = data.isLocalPlayer;
			this.isAiControl = data.isAiControl;
		}

		/// <summary>
		/// Ignores its arguments and always returns 1.
		/// </summary>
		public int FromTarget(DomeUnitCore unit, Vector3 pos, float speed = 0f)
		{
			return 1;
		}

		public override void Start(DomeSceneCore scene, uint now)
		{
			float fMoveTime = this.actor.Position.HandleMove(this);
			// A returned -1 skips the update, so the expected frame keeps its earlier value.
			if ((this.isLocalPlayer || this.isAiControl) && fMoveTime != -1f)
			{
				// Ten frames per unit of returned time, rounded up. For example, 2.35 gives 24, so
				// begin frame 100 yields expected frame 124. The sum wraps around as a uint.
				this.iExpectedFrameno = this.iBeginFrameno + (uint)Mathf.CeilToInt(fMoveTime * 10f);
			}
			scene.moveManager.AddUnit(this.actor, this);
		}

		public override void Finish(DomeSceneCore scene, uint now, bool delayed)
		{
			// Passes false to FinishMoveToGoal; the meaning of the flag is not shown here.
			this.actor.Position.FinishMoveToGoal(false);
		}

		private void Baked(DomeSceneCore scene, int depth)
		{
		}

		private void StepForward(DomeSceneCore scene, DomeUnitCore unit)
		{
		}
	}
}
