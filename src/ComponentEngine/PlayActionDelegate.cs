namespace ComponentEngine
{
	/// <summary>
	/// 开始播放一个动作；target 为转向的目标（可为 null）。
	/// </summary>
	public delegate void PlayActionDelegate(ActionHelper action_helper, DomeUnitCore target);
}
