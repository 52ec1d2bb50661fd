namespace ComponentEngine
{
	/// <summary>
	/// 播放了一次受击。
	/// </summary>
	public delegate void PlayHitDelegate(HitHelper hit_helper);
}
