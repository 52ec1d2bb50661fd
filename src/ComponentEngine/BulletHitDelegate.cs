namespace ComponentEngine
{
	/// <summary>
	/// 子弹命中了一个单元（发给施法者）。
	/// </summary>
	public delegate void BulletHitDelegate(BulletHelper bullet_helper, DomeUnitCore unit);
}
