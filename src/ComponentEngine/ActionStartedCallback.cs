namespace ComponentEngine
{
    /// <summary>
    /// 动作开始（now 为当前帧号）
    /// </summary>
    public delegate void ActionStartedCallback(uint now, ActionBase action);
}
