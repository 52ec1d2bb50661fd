/// <summary>
/// 引导步骤每帧返回的事件
/// </summary>
public enum GuideEvent
{
    /// <summary> 无事发生 </summary>
    ENone,
    /// <summary> 本步完成 </summary>
    EFinish,
    /// <summary> 退出引导 </summary>
    EExit,
}
