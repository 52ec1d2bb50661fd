namespace ComponentEngine
{
    /// <summary>
    /// 气血改变（当前值，上限）
    /// </summary>
    public delegate void HpChange(int curr, int max);
}
