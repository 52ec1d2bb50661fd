namespace ComponentEngine
{
    /// <summary>
    /// 场景中有单位死亡（监听者以 DomeUnitDiedEvent 接收）
    /// </summary>
    public interface DomeSceneUnitDiedEvent : DomeUnitDiedEvent
    {
    }
}
