/*
 * Lets listeners react to a unit coming back to life within its scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位复活
    /// </summary>
    public interface DomeUnitReliveEvent
    {
        void UnitRelive(DomeUnitCore unit, DomeSceneCore scene);
    }
}
