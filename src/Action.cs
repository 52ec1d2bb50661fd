/*
 * Plain serializable data for one step of a skill. The skill text loader in AssetManager sets
 * these public fields by name, so renaming a field changes the text format. The lists start empty
 * rather than null, so a step that writes no effects or bullet suits still has usable empty lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 技能中的一个动作：动画、时长、位移曲线、特效音效和这一段发射的子弹组。
/// </summary>
[Serializable]
public class Action {
	public int baseid;                                          // 动作编号（Skill.GenSkillID 生成）
	public string animation;                                    // 动画名
	public float animation_scale = 1.0f;                        // 动画时长缩放
	public float animation_count = 1.0f;                        // 播放次数，1 为播放一次，其它循环到 time
	public float time;                                          // 动作时长（秒）
	public bool can_move = false;                               // 动作中可移动
	public bool can_rot = false;                                // 动作中可转向
	public bool can_skip = false;                               // 连招时可被跳过
	public bool can_turn = false;                               // 开始时转向目标
	public bool ignore_collision = false;                       // 动作中忽略碰撞
	public float click_valid_time;                              // 连招点击有效时长
	public TrigerMode triger_mode = TrigerMode.None;            // 触发方式
	public Vector3 offset = Vector3.zero;                       // 位移（y 为跳起高度）
	public float offset_s;                                      // 位移开始时间点
	public float offset_e;                                      // 位移结束时间点
	public List<VisualEffect> vfx = new List<VisualEffect>();   // 特效
	public ShockEffect shock;                                   // 震屏
	public SoundEffect sfx;                                     // 音效
	public string hide_bone = T._("无");                        // 隐藏的骨骼
	/// <summary>
	/// Each suit pairs one bullet with its emitters. A bullet can launch another suit through
	/// extra_bullet_suit, so suits can nest to any depth.
	/// </summary>
	public List<BulletSuit> bullet_suits = new List<BulletSuit>(); // 子弹组

	public Action() {
	}
}
