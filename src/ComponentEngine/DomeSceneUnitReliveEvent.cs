namespace ComponentEngine
{
    /// <summary>
    /// 场景中有单位复活（监听者以 DomeUnitReliveEvent 接收）
    /// </summary>
    public interface DomeSceneUnitReliveEvent : DomeUnitReliveEvent
    {
    }
}
