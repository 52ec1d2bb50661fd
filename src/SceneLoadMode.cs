/// <summary>
/// 场景区域加载方式
/// </summary>
public enum SceneLoadMode
{
    /// <summary> 以中心点为基准，加载一定范围内的区域 </summary>
    BaseArea,
}
