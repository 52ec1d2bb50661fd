/*
 * Plain record of one local move input; callers set every public field directly.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 本地玩家的一次移动输入
    /// </summary>
    public class InputCache
    {
        public int iRole;
        public int iCurrFrameNumber;
        public Vector3 goalPos;
        public Vector3 startMovePos;
        public EMoveType iMoveType;
    }
}
