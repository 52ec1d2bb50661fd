namespace ComponentEngine
{
    /// <summary>
    /// 场景的战斗管理组件（挂在 DomeSceneCore 上，标明该场景进行战斗）
    /// </summary>
    public sealed class CombatManagerComponent : DomeComponent, DomeInterface
    {
    }
}
