/*
 * Lets listeners react to a unit's death; they are given the unit and its scene.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 单位死亡
    /// </summary>
    public interface DomeUnitDiedEvent
    {
        void UnitDied(DomeUnitCore unit, DomeSceneCore scene);
    }
}
