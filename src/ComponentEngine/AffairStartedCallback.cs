namespace ComponentEngine
{
    /// <summary>
    /// 事务开始（now 为当前帧号）
    /// </summary>
    public delegate void AffairStartedCallback(uint now, AffairBase affair);
}
