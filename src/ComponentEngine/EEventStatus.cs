/*
 * Three lifecycle states for a scene event: active, inactive and deleted.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 场景事件状态
    /// </summary>
    public enum EEventStatus
    {
        EActive,
        EUnActive,
        EDel,
    }
}
