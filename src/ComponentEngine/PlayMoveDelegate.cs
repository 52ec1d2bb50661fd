namespace ComponentEngine
{
	/// <summary>
	/// 开始播放移动动画。
	/// </summary>
	public delegate void PlayMoveDelegate();
}
