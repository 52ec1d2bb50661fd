namespace ComponentEngine
{
    /// <summary>
    /// 单位进入（enter = true）或离开某范围
    /// </summary>
    public delegate void DomeChangeEvent(bool enter, DomeUnitCore unit);
}
