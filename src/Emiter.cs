using UnityEngine;
using System;

/// <summary>
/// 发射器：在发射者（或目标点）周围按形状和模式放出 emit_count 颗子弹。
/// 偏移和旋转都在发射者的朝向坐标系里，z 为前方。
/// </summary>
[Serializable]
public class Emiter {
	public int baseid;                                          // 发射器编号（Skill.GenSkillID 生成）
	public float start_point;                                   // 动作开始后多久发射（秒）
	public EmitShape shape = EmitShape.Square;                  // 发射形状
	public EmitMode mode = EmitMode.Spread;                     // 发射模式
	public int emit_count = 1;                                  // 子弹数量
	public Vector3 emiter_offset = Vector3.zero;                // 位置偏移
	public Vector3 emiter_rot = Vector3.zero;                   // 旋转偏移（欧拉角）
	public float width;                                         // 方形：宽（x）
	public float length;                                        // 方形：长（z）
	public float start_radius;                                  // 圆形：内半径
	public float end_radius;                                    // 圆形：外半径
	public EmitOriginRule origin_rule = EmitOriginRule.BaseOnMaster; // 发射原点

	public Emiter() {
	}
}
