using System;

/// <summary>
/// 子弹的碰撞形状，以子弹位置为中心、子弹朝向为前方（z）。
/// Sphere 用 radius；Square 为 width × length 的矩形；Circular 为 start_radius 到 end_radius 的圆环；
/// Fan 为圆环中以前方为中线、张角 fan_angle 度的一段。
/// </summary>
[Serializable]
public class Collision {
	public CollisionShape collide_shape = CollisionShape.Circular;
	public float radius;
	public float width;
	public float length;
	public float fan_angle;
	public float start_radius;
	public float end_radius;

	public Collision() {
	}
}
