namespace ComponentEngine
{
    /// <summary>
    /// 事务被挤掉；delayed 表示已超过预期结束帧
    /// </summary>
    public delegate void AffairSqueezedCallback(uint now, AffairBase affair, bool delayed);
}
