/// <summary>
/// 场景背景音乐播放模式（关卡表中的音乐播放模式字节）
/// </summary>
public enum EMUSIC_PLAY_MODE
{
    /// <summary> 按顺序轮流播放 </summary>
    EMUSIC_PLAY_ORDER = 0,
    /// <summary> 随机播放 </summary>
    EMUSIC_PLAY_RANDOM = 1,
}
