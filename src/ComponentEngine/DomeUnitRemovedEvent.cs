/*
 * Lets listeners react to a unit leaving a scene; they are given both the unit and the scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位移出场景
    /// </summary>
    public interface DomeUnitRemovedEvent
    {
        void UnitRemoved(DomeUnitCore unit, DomeSceneCore scene);
    }
}
