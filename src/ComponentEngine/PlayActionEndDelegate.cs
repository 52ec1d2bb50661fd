namespace ComponentEngine
{
	/// <summary>
	/// 一个动作结束；next 为技能的下一个动作（可为 null）。
	/// </summary>
	public delegate void PlayActionEndDelegate(ActionHelper current, ActionHelper next);
}
