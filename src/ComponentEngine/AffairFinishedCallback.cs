namespace ComponentEngine
{
    /// <summary>
    /// 事务结束；delayed 表示已超过预期结束帧
    /// </summary>
    public delegate void AffairFinishedCallback(uint now, AffairBase affair, bool delayed);
}
