/*
 * Component on a scene event's object that holds the event's id, state and activation frame.
 * InitData copies the id, monster flag and position from an EventSync, while SetStatus changes the
 * state separately.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景事件在场景中的物体及其当前状态
    /// </summary>
    public class EventState : MonoBehaviour
    {
        public int iEventId;
        public EEventStatus iState = EEventStatus.EUnActive;
        public int iActiveFrame;
        public bool isBornMonster;

        public Vector3 currPosition
        {
            get { return transform.position; }
        }

        public void InitData(EventSync sync)
        {
            // iState is not touched here, so it stays EUnActive until SetStatus is called.
            iEventId = sync.iEventId;
            isBornMonster = sync.isBornMonster;
            transform.position = sync.bornPos;
        }

        public void SetStatus(EEventStatus state, int activeFrame)
        {
            iState = state;
            iActiveFrame = activeFrame;
        }
    }
}
