/*
 * Tags each kind of frame-sync message. For example, FrameAISync passes EAi to its base
 * constructor.
 */
namespace ComponentEngine
{
    /// <summary>
    /// 帧同步消息类型
    /// </summary>
    public enum EFrameSyncType
    {
        EAttack,
        EMove,
        ETravel,
        EDeath,
        EDamage,
        EShift,
        EHit,
        EStatusSync,
        EAi,
        ERevive,
        EEmit,
        EAppendBonus,
        ERemoveBonus,
        ERoleSync,
    }
}
