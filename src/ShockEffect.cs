/*
 * Serializable settings for a screen shake: when it appears, how long it stays valid, its
 * frequency and its amplitude.
 */
using System;

/// <summary>
/// 震屏效果
/// </summary>
[Serializable]
public class ShockEffect
{
    public float start_point;                              // 出现时间点
    public float valid_time = 1.0f;                        // 有效时长
    public float shock_rate;                               // 震动频率
    public float shock_range;                              // 震动幅度

    public ShockEffect()
    {
    }
}
