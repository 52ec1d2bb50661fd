namespace ComponentEngine
{
	/// <summary>
	/// Action type bits, used in the base, respect and squeeze masks of YarnMeta alongside the
	/// affair bits. The shock affair respects only chat actions, so a hit is never refused by a
	/// move, travel or combat action; it squeezes those instead.
	/// </summary>
	public class ActionEnum
	{
		public const uint kActionChat = 1u;

		public const uint kActionMove = 2u;

		public const uint kActionTravel = 4u;

		public const uint kActionCombat = 8u;

		public const uint kActionAgileCombat = 16u;
	}
}
