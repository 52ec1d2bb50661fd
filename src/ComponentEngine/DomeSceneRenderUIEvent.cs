/*
 * Implemented by components that draw scene UI; OnGUI receives the scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 场景界面绘制（DomeSceneCore.DrawUI）
    /// </summary>
    public interface DomeSceneRenderUIEvent
    {
        void OnGUI(DomeSceneCore scene);
    }
}
