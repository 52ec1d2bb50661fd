namespace ComponentEngine
{
    /// <summary>
    /// 能量改变（当前值，上限）
    /// </summary>
    public delegate void EnergyChange(int curr, int max);
}
