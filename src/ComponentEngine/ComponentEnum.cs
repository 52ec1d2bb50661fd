namespace ComponentEngine
{
    /// <summary>
    /// 组件注册盒
    /// </summary>
    public enum ComponentEnum
    {
        ESCENE_BOX = 0,
    }
}
