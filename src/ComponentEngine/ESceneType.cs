namespace ComponentEngine
{
    /// <summary>
    /// 场景类型（ti_scene.dat 的类型字节）。
    /// SceneManager 还拿关卡星数 Scene.iApp 与之比较：ENormal(0) = 尚未通关，EGuide(3) = 已三星（首通奖励已领）。
    /// </summary>
    public enum ESceneType
    {
        ENormal = 0,
        EScene = 1,
        ECheckpoint = 2,
        EGuide = 3,
        EWild = 4,
    }
}
