/*
 * Holds the data for one event-driven blocking wall and the GameObject built for it. SetModel
 * attaches a model, and SetStatus records the event state and frame, then shows, hides or destroys
 * that model.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 场景阻挡墙：iEnableEvent 事件激活时立起，iFinishEvent 事件删除时拆除
    /// </summary>
    public class SceneWall
    {
        public int iEventId;
        public int iEnableEvent;
        public int iFinishEvent;
        public string strModel;
        public Vector3 bornPos;
        public Vector3 dir;
        public float scale = 1f;
        public GameObject model;
        public EEventStatus iState = EEventStatus.EUnActive;
        public int iActiveFrame;

        public void SetModel(GameObject ob)
        {
            // Replacing the model destroys the old one; passing the same object again keeps it
            // alive.
            if (model != null && model != ob)
            {
                Object.Destroy(model);
            }
            model = ob;
        }

        /// <summary>
        /// EActive 显示墙体，EUnActive 隐藏，EDel 销毁
        /// </summary>
        public void SetStatus(EEventStatus state, int activeFrame)
        {
            iState = state;
            iActiveFrame = activeFrame;
            // State and frame are stored even when no model is attached yet.
            if (model == null)
            {
                return;
            }
            switch (state)
            {
                case EEventStatus.EActive:
                    model.SetActive(true);
                    break;
                case EEventStatus.EUnActive:
                    model.SetActive(false);
                    break;
                case EEventStatus.EDel:
                    Object.Destroy(model);
                    // Clearing the reference after Destroy lets later calls see that no model
                    // remains.
                    model = null;
                    break;
            }
        }
    }
}
