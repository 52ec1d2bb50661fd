/// <summary>
/// 受击动作：无、硬直、击飞
/// </summary>
public enum HitAnim {
	None,
	Stiff,
	Fly
}
