/// <summary>
/// 关卡首通奖励状态
/// </summary>
public enum EFirstAwardState
{
    /// <summary> 不能领取 </summary>
    ECannotget,
    /// <summary> 可以领取 </summary>
    ECanget,
    /// <summary> 已经领取 </summary>
    EHadget,
}
