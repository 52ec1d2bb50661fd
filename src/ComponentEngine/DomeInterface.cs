namespace ComponentEngine
{
    /// <summary>
    /// 引擎组件标记接口
    /// </summary>
    public interface DomeInterface
    {
    }
}
