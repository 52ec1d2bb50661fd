/*
 * Lets listeners react when a unit joins a scene; they are given both the unit and the scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位加入场景
    /// </summary>
    public interface DomeUnitAddedEvent
    {
        void UnitAdded(DomeUnitCore unit, DomeSceneCore scene);
    }
}
