namespace ComponentEngine
{
    /// <summary>
    /// 场景中有单位加入（DomeSceneCore.AddUnit 分发）
    /// </summary>
    public interface DomeSceneUnitAddedEvent : DomeUnitAddedEvent
    {
    }
}
