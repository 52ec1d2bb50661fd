namespace ComponentEngine
{
    /// <summary>
    /// 消息帧事件基类（DomeUnitMoveEvent 等）
    /// </summary>
    public class DomeMessageFrameEvent
    {
    }
}
