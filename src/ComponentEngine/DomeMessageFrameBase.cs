/*
 * Frame message hook whose PushStack does nothing and whose PackFrame returns -1 for any scene.
 */
namespace ComponentEngine
{
    using System.Collections.Generic;
    public class DomeMessageFrameBase
    {
        /// <summary>
        /// 新增消息帧
        /// </summary>
        public void PushStack(List<DomeMessageFrameEvent> msgque)
        {
        }

        public int PackFrame(DomeSceneCore scene)
        {
            return -1;
        }
    }
}
