/*
 * Frame-sync record for a hit-driven displacement, carrying the Hit, where it landed, where the
 * unit ends up, and the attacker.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 受击位移（击退、击飞等）
    /// </summary>
    public class FrameShiftSync : FrameSync
    {
        public Hit hit;
        public Vector3 hit_pos;
        public Vector3 dst_pos;
        public DomeUnitCore attacker;

        public FrameShiftSync(int role, uint frameno)
            : base(role, frameno, EFrameSyncType.EShift)
        {
        }
    }
}
