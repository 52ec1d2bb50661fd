namespace ComponentEngine
{
    /// <summary>
    /// 动作被挤掉；delayed 表示已超过预期结束帧
    /// </summary>
    public delegate void ActionSqueezedCallback(uint now, ActionBase action, bool delayed);
}
