/// <summary>
/// 碰撞形状
/// </summary>
public enum CollisionShape {
	Square,
	Fan,
	Circular,
	Sphere
}
