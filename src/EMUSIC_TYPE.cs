/// <summary>
/// 背景音乐类型
/// </summary>
public enum EMUSIC_TYPE
{
    /// <summary> 登陆/主界面音乐 </summary>
    EMUSIC_LOGIN,
    /// <summary> 副本场景音乐 </summary>
    EMUSIC_SCENE,
    /// <summary> 通关音乐 </summary>
    EMUSIC_FINISH,
}
