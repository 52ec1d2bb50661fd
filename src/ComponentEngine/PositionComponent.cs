/*
 * StartMove is reached through either HandleMove overload. It checks the ActionComponent's state,
 * picks a speed, records goalPos and starts the move animation. MoveToGoal then pushes the
 * CharacterController one frame's step at a time until Arrive applies the final facing and sets
 * needIdle. Updated consumes needIdle once the unit leaves scene.moveManager.moveUnits. After
 * SetController, trans and controller may belong to a mount, and then movement, position and
 * facing all act on the mount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 位置组件：通过单位（或坐骑）的 CharacterController 在水平面上把单位移向目标点。
    /// MoveManagerComponent 每帧调用 MoveToGoal；离开移动管理后本组件在下一次更新时让单位回到待机。
    /// </summary>
    public sealed class PositionComponent : DomeComponent, DomeInterface, DomeSceneUpdateEvent
    {
        /// <summary>
        /// 到达判定距离
        /// </summary>
        private const float ARRIVE_DIS = 0.05f;
        /// <summary>
        /// 没有本地玩家时返回的平方距离
        /// </summary>
        private const float FAR_SQR_DIS = 10000f;

        private Transform trans;
        private CharacterController controller;
        private Transform localPlayerTrans;
        /// <summary>
        /// Holds at most the single goal StartMove enqueues; every stop path clears it.
        /// </summary>
        private Queue<Vector3> navPathPoint = new Queue<Vector3>();

        /// <summary>
        /// 自身移动速度（单位/秒）
        /// </summary>
        private float fMoveSpeed;
        /// <summary>
        /// 当前这次移动的速度（单位/秒）
        /// </summary>
        private float fCurrSpeed;
        private Vector3 goalPos;
        private bool isMoving = false;
        /// <summary>
        /// 移动发生在允许移动的技能动作中（不切换跑动/待机动画）
        /// </summary>
        private bool isActionMove = false;
        /// <summary>
        /// 只能沿技能开始时的朝向移动
        /// </summary>
        private bool isLockForward = false;
        private bool needToFace = false;
        private Vector3 faceDir;
        /// <summary>
        /// Pending request to play idle, consumed once by Updated.
        /// </summary>
        private bool needIdle = false;

        private DomeUnitCore Unit
        {
            get { return (DomeUnitCore)Entity; }
        }

        public override void Activated()
        {
            base.Activated();
            // Movement starts on the unit's own object; SetController can later redirect it to a
            // mount.
            SetController(Unit.BaseGameObject);
            SetLocalPlayerTrans();
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
            base.Deactivated();
        }

        public Vector3 CurrPosition
        {
            get { return trans.position; }
            set { trans.position = value; }
        }

        /// <summary>
        /// 水平朝向
        /// </summary>
        public Vector3 Forward
        {
            get { return trans.forward; }
            set
            {
                Vector3 dir = value;
                dir.y = 0;
                if (dir.sqrMagnitude > 0)
                {
                    trans.rotation = Quaternion.LookRotation(dir);
                }
            }
        }

        /// <summary>
        /// 当前移动剩余的路径点
        /// </summary>
        public Queue<Vector3> NavPathPoint
        {
            get { return navPathPoint; }
        }

        public float SqrDisWithLocalPlayer
        {
            get
            {
                // The local player's transform may not exist yet when this component activates, so
                // it is looked up again before falling back to FAR_SQR_DIS.
                if (!localPlayerTrans)
                {
                    SetLocalPlayerTrans();
                }
                if (!localPlayerTrans)
                {
                    return FAR_SQR_DIS;
                }
                return (localPlayerTrans.position - trans.position).sqrMagnitude;
            }
        }

        public void SetLocalPlayerTrans()
        {
            localPlayerTrans = DomeSceneCore.Instance != null ? DomeSceneCore.Instance.LocalPlayerTrans : null;
        }

        /// <summary>
        /// 移动速度（千分之一单位/秒，如 5000 = 5 单位/秒）
        /// </summary>
        public void SetMoveSpeed(int speed)
        {
            float new_speed = speed * 0.001f;
            // 移动中速度改变（如加减速效果）时，当前这次移动按比例变速
            if (isMoving && fMoveSpeed > 0)
            {
                // Example: a speed change from 5 to 7.5 during a move running at 10 units/s scales
                // fCurrSpeed to 15.
                fCurrSpeed *= new_speed / fMoveSpeed;
            }
            fMoveSpeed = new_speed;
        }

        /// <summary>
        /// 改由 ob（单位自身或坐骑）移动
        /// </summary>
        public void SetController(GameObject ob)
        {
            trans = ob.transform;
            controller = ob.GetComponent<CharacterController>();
            if (!controller)
            {
                // When the object has no controller of its own, the unit's controller is used,
                // which may live on a different object than trans.
                controller = Unit.Controller;
            }
        }

        public float HandleMove(MoveAction move)
        {
            return StartMove(move.goalPos, move.fSpeed, false, move.dir, 1, 1f);
        }

        public float HandleMove(TravelAction travel)
        {
            return StartMove(travel.goalPos, travel.fSpeed, travel.needToFace, travel.faceDir, travel.actionFlag, travel.fAnimationSpeed);
        }

        /// <summary>
        /// 开始移向 goal，返回预计用时（秒）；当前状态不能移动时返回 -1
        /// </summary>
        private float StartMove(Vector3 goal, float speed, bool face, Vector3 face_dir, int action_flag, float anim_scale)
        {
            navPathPoint.Clear();
            // 原来在走而这次走不了时，停下后回到待机
            needIdle = isMoving && !isActionMove;
            // isMoving is cleared before the state checks, so a refused command also ends the
            // previous move.
            isMoving = false;
            ActionComponent action = Unit.Action;
            bool action_move = false;
            // CanMoveInCurrState also reports, through action_move, whether this move happens
            // inside a skill action.
            if (action != null && !action.CanMoveInCurrState(ref action_move))
            {
                return -1f;
            }

            Vector3 pos = trans.position;
            Vector3 offset = goal - pos;
            // Only horizontal distance counts; the stored goal keeps the unit's current height.
            offset.y = 0;
            isLockForward = false;
            if (action != null)
            {
                Vector3 lock_dir = Vector3.zero;
                switch (action.GetCombatActionState(ref lock_dir))
                {
                    case 1:
                        // 只能转身
                        Forward = offset;
                        return -1f;
                    case 2:
                        // 只能沿技能开始时的朝向移动
                        lock_dir.y = 0;
                        // Projects the offset onto the locked direction: lock (1,0,0) and offset
                        // (3,0,4) give (3,0,0). A goal behind the lock direction gives a negative
                        // length, so the unit moves backward along it.
                        offset = lock_dir.normalized * Vector3.Dot(offset, lock_dir.normalized);
                        isLockForward = true;
                        break;
                }
            }

            // Speed falls back from the command, to the unit's own speed, to CombatPart.fMoveSpeed
            // in thousandths; for example, 4000 becomes 4.
            fCurrSpeed = speed > 0 ? speed : fMoveSpeed;
            if (fCurrSpeed <= 0 && Entity.CombatPart != null)
            {
                fCurrSpeed = Entity.CombatPart.fMoveSpeed * 0.001f;
            }
            // A goal within 0.05 horizontally counts as already reached and returns -1 without
            // starting a move, as does a speed that is still zero.
            if (fCurrSpeed <= 0 || offset.sqrMagnitude <= ARRIVE_DIS * ARRIVE_DIS)
            {
                return -1f;
            }
            goalPos = new Vector3(pos.x + offset.x, pos.y, pos.z + offset.z);
            navPathPoint.Enqueue(goalPos);
            needToFace = face;
            faceDir = face_dir;
            isActionMove = action_move;
            isMoving = true;
            needIdle = false;
            if (!isLockForward)
            {
                Forward = offset;
            }
            // Skill moves keep the skill's animation; only free moves start the move animation,
            // with the command's flag and scale.
            if (!isActionMove && action != null)
            {
                action.PlayMove(action_flag, -1f, false, anim_scale);
            }
            // Estimated time is distance over speed: an offset of 6 at 3 units/s returns 2
            // seconds.
            return offset.magnitude / fCurrSpeed;
        }

        /// <summary>
        /// 按本帧时长向目标走一步；到达或已不在移动时返回 true
        /// </summary>
        public bool MoveToGoal()
        {
            if (!isMoving)
            {
                return true;
            }
            ActionComponent action = Unit.Action;
            bool action_move = false;
            if (action != null && !action.CanMoveInCurrState(ref action_move))
            {
                // 受击、死亡等状态打断移动，动画交给该状态
                isMoving = false;
                navPathPoint.Clear();
                return true;
            }
            Vector3 offset = goalPos - trans.position;
            offset.y = 0;
            float dis = offset.magnitude;
            float step = fCurrSpeed * Time.deltaTime;
            // The unit arrives when this frame's step would reach or pass the goal: with 0.3 left
            // and a step of 0.5, the whole remaining offset is moved and Arrive runs.
            if (dis <= step || dis <= ARRIVE_DIS)
            {
                controller.Move(offset);
                Arrive();
                return true;
            }
            Vector3 dir = offset / dis;
            controller.Move(dir * step);
            if (!isLockForward)
            {
                Forward = dir;
            }
            return false;
        }

        private void Arrive()
        {
            isMoving = false;
            navPathPoint.Clear();
            if (needToFace)
            {
                Forward = faceDir;
            }
            // Skill moves leave the animation to the skill; free moves ask Updated to play idle.
            needIdle = !isActionMove;
        }

        /// <summary>
        /// 结束当前移动；arrive 为 true 时直接放到目标点
        /// </summary>
        public void FinishMoveToGoal(bool arrive)
        {
            if (!isMoving)
            {
                return;
            }
            if (arrive)
            {
                // Snapping changes only x and z; the current height is kept.
                CurrPosition = new Vector3(goalPos.x, trans.position.y, goalPos.z);
            }
            Arrive();
        }

        /// <summary>
        /// 立即停止（不切换动画）
        /// </summary>
        public void EnforceRemove()
        {
            // Unlike Arrive, this neither applies faceDir nor requests idle.
            isMoving = false;
            needIdle = false;
            navPathPoint.Clear();
        }

        /// <summary>
        /// 被移动管理移出（如行走指令过期）后停下，并在不做别的事时回到待机
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            // Nothing happens while the unit's iRealId is still a key in moveUnits, or while there
            // is no move manager.
            if (scene.moveManager == null || scene.moveManager.moveUnits.ContainsKey(Entity.iRealId))
            {
                return;
            }
            if (isMoving)
            {
                isMoving = false;
                navPathPoint.Clear();
                needIdle = !isActionMove;
            }
            if (needIdle)
            {
                needIdle = false;
                ActionComponent action = Unit.Action;
                // Idle is played only if the action is Free and the unit is alive; otherwise the
                // pending request is dropped.
                if (action != null && action.current_status == ActorStatus.Free && !Unit.IsDead)
                {
                    action.PlayIdle(false, 1f);
                }
            }
        }
    }
}
