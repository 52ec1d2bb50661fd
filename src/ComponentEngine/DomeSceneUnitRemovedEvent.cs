namespace ComponentEngine
{
    /// <summary>
    /// 场景中有单位被移除（监听者以 DomeUnitRemovedEvent 接收）
    /// </summary>
    public interface DomeSceneUnitRemovedEvent : DomeUnitRemovedEvent
    {
    }
}
