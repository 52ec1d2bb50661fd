/*
 * Holds recent inputs in arrival order and, on each fixed update, drops those more than ten frames
 * older than the scene's current frame. It registers for updates when built and unregisters when
 * deactivated.
 */
namespace ComponentEngine
{
    using System.Collections.Generic;

    public sealed class InputCacheComponent : DomeComponent, DomeInterface, DomeSceneFixedUpdateEvent
    {
        public LinkedList<InputCache> inputCache; //< 输入缓存队列

        public InputCacheComponent()
        {
            this.inputCache = new LinkedList<InputCache>();

            DomeComponentMeta.RegistryObject(this);
        }

        /// <summary>
        /// 增加缓存
        /// </summary>
        public void Enqueue(InputCache input)
        {
            this.inputCache.AddLast(input);
        }

        public override void Deactivated()
        {
            base.Deactivated();

            DomeComponentMeta.UnRegistryObject(this);
        }

        /// <summary>
        /// 帧更新
        /// </summary>
        public void FixedUpdated(DomeSceneCore scene)
        {
            LinkedListNode<InputCache> node = this.inputCache.First;
            while (node != null)
            {
                // Removal needs a gap above REMOVE_INPUT_FRAME, so an input from frame 100
                // survives frame 110 and goes at 111. The whole list is walked rather than
                // stopping at the first fresh entry.
                if (scene.iCurrSelfFrameNumber - node.Value.iCurrFrameNumber > REMOVE_INPUT_FRAME)
                {
                    LinkedListNode<InputCache> remove = node;
                    // Next is read before Remove because a removed node is detached from the list.
                    node = node.Next;

                    this.inputCache.Remove(remove);
                }
                else
                {
                    node = node.Next;
                }
            }
        }

        private const int REMOVE_INPUT_FRAME = 10; //< 清除缓存帧数
    }
}
