namespace ComponentEngine
{
	/// <summary>
	/// 发射了一颗子弹。
	/// </summary>
	public delegate void EmitBulletDelegate(BulletHelper bullet_helper);
}
