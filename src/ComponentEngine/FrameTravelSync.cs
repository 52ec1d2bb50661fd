/*
 * Frame-sync record for moving a unit from startPos to goalPos, tagged ETravel by its constructor.
 * Every field the constructor leaves alone defaults to zero or false, except fAnimationSpeed and
 * actionFlag, which start at 1 (normal playback, running).
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 行进到目标点（AI 追踪、寻路、服务器合并的移动）
    /// </summary>
    public class FrameTravelSync : FrameSync
    {
        public Vector3 startPos;
        public Vector3 goalPos;
        /// <summary>
        /// 速度（单位/秒），不大于 0 时取单位自身移动速度
        /// </summary>
        public float fSpeed;
        public float fAnimationSpeed = 1f;
        /// <summary>
        /// 1 跑动，2 行走
        /// </summary>
        public byte actionFlag = 1;
        public bool needToFace;
        public Vector3 faceDir;
        public bool isLocalPlayer;
        public bool isAiControl;
        public uint iEndFameno;
        public uint iExpectedFameno;

        public FrameTravelSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.ETravel)
        {
        }
    }
}
