/*
 * Serializable flight-path settings for a bullet; Skill.GetBulletTrail reads them to estimate how
 * far the bullet reaches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 子弹飞行路径。Spline 的点在发射朝向坐标系里，相对发射位置。
/// </summary>
[Serializable]
public class BulletPath {
	public PathType type = PathType.Static;
	public float speed;                                         // 速度（单位/秒）
	/// <summary>
	/// For a Spline path, only the last point's distance from the origin counts as reach.
	/// </summary>
	public List<Vector3> postions = new List<Vector3>();        // Spline 路径点

	public BulletPath() {
	}
}
