/*
 * Lists the presentation states a unit can be in; the values are not bit flags.
 */
namespace ComponentEngine
{
	/// <summary>
	/// 单元当前的表现状态。
	/// </summary>
	public enum ActorStatus
	{
		Free,
		PlayAction,
		PlayHit,
		PlayDeath,
		PlaySpecifiedAnimation
	}
}
