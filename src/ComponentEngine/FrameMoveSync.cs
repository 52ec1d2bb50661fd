/*
 * Frame-sync movement message whose constructor also derives the horizontal facing from start to
 * goal.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 移动（行走、跳跃、传送）
    /// </summary>
    public class FrameMoveSync : FrameSync
    {
        public EMoveType iType;
        public Vector3 startPos;
        public Vector3 goalPos;
        /// <summary>
        /// 水平朝向（起点指向终点）
        /// </summary>
        public Vector3 dir;
        /// <summary>
        /// 速度（单位/秒），不大于 0 时取单位自身移动速度
        /// </summary>
        public float fSpeed;
        /// <summary>
        /// Not set by the constructor.
        /// </summary>
        public uint iExpectedFameno;

        public FrameMoveSync(int role, uint frameno, Vector3 start, Vector3 goal, EMoveType type)
            : base(role, frameno, EFrameSyncType.EMove)
        {
            this.startPos = start;
            this.goalPos = goal;
            this.iType = type;
            Vector3 offset = goal - start;
            // Height is dropped before normalizing: start (0,0,0) to goal (3,5,4) gives
            // (0.6,0,0.8). A purely vertical move gives a zero vector.
            offset.y = 0;
            this.dir = offset.normalized;
        }
    }
}
