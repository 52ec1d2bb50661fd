namespace ComponentEngine
{
    /// <summary>
    /// 动作结束；delayed 表示已超过预期结束帧
    /// </summary>
    public delegate void ActionFinishedCallback(uint now, ActionBase action, bool delayed);
}
