namespace ComponentEngine
{
    /// <summary>
    /// 场景分叉（DomeSceneCore.Fork）的信标
    /// </summary>
    public class DomeTinyBacon
    {
    }
}
