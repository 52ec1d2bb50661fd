/// <summary>
/// 道具触发的事件基类
/// </summary>
public class BaseEvent
{
}
