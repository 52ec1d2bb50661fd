/*
 * Serializable data for one bullet, filled by name from skill text. path, collision and hit start
 * as instances, so the loader fills them in place. The effects and extra_bullet_suit stay null
 * unless written; a non-null extra suit makes bullets chain.
 */
using System;

/// <summary>
/// 子弹：作用对象、飞行路径、存活时长、碰撞形状、命中效果，以及消失时接着发射的子弹组。
/// </summary>
[Serializable]
public class Bullet {
	public int baseid;                                          // 子弹编号（Skill.GenSkillID 生成）
	public EnumObjTarget target = EnumObjTarget.Enemy;          // 作用对象
	public BulletPath path = new BulletPath();                  // 飞行路径
	public float valid_time = 1.0f;                             // 存活时长（秒）
	public Collision collision = new Collision();               // 碰撞形状
	public Hit hit = new Hit();                                 // 命中效果
	public BulletSuit extra_bullet_suit;                        // 消失时发射的子弹组
	public VisualEffect warn_effect;                            // 预警特效
	public VisualEffect visual_effect;                          // 子弹特效（跟随子弹）
	public SoundEffect sound;                                   // 发射音效

	public Bullet() {
	}
}
