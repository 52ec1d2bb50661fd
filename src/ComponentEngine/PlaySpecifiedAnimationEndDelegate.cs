namespace ComponentEngine
{
	/// <summary>
	/// 指定动画播放结束。
	/// </summary>
	public delegate void PlaySpecifiedAnimationEndDelegate();
}
