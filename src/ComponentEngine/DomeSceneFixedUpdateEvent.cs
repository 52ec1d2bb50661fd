/*
 * Listener interface for scene logic-frame updates; each call receives the updating scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 场景逻辑帧更新（DomeSceneCore.FixedUpdate，每 0.1 秒）
    /// </summary>
    public interface DomeSceneFixedUpdateEvent
    {
        void FixedUpdated(DomeSceneCore scene);
    }
}
