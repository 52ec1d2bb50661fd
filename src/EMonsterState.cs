/// <summary>
/// 怪物登记状态（SceneManager.RegisterMonster 的类型字节）
/// </summary>
public enum EMonsterState
{
    /// <summary> 加载中 </summary>
    ELoading = 0,
    /// <summary> 已加载 </summary>
    ELoaded = 1,
}
