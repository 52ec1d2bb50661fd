/*
 * Frame-sync message for one bullet emission. The attack, emitter, bullet index, position and
 * direction are all set after construction.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 发射子弹：第 iCastId 次攻击的某发射器、某子弹
    /// </summary>
    public class FrameEmitSync : FrameSync
    {
        public int iCastId;
        public short sEmiterBaseId;
        public short sBulletIndex;
        public Vector3 pos;
        public Vector3 dir;

        public FrameEmitSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EEmit)
        {
        }
    }
}
