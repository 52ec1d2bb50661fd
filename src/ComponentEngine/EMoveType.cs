/*
 * The members take the implicit values 0 to 3 in declared order.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 移动方式：行走、跳跃（瞬移）、传送、寻路点
    /// </summary>
    public enum EMoveType
    {
        EWalk,
        EJump,
        ETell,
        EWaypoint,
    }
}
