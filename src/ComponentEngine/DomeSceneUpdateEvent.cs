/*
 * Lets listeners run code on each scene update and receive that scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 场景每帧更新（DomeSceneCore.Update）
    /// </summary>
    public interface DomeSceneUpdateEvent
    {
        void Updated(DomeSceneCore scene);
    }
}
