using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景事件的状态变化（在 iActiveTime 帧生效）
    /// </summary>
    public class EventSync
    {
        public int iEventId;
        public EEventStatus iState;
        public int iActiveTime;
        public Vector3 bornPos;
        /// <summary>
        /// 事件是否刷出怪物（寻怪指引会指向它）
        /// </summary>
        public bool isBornMonster;
    }
}
