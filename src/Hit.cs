/*
 * Describes what one hit does to its target, and is marked Serializable so it can be stored as a
 * field. The copy constructor builds new lists with cloned items. Visual and sound effects go
 * through their own copy constructors and stay null when the source's are null.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 命中效果：受击动作、位移、数值效果以及受击时的特效、音效和震屏。
/// </summary>
[Serializable]
public class Hit {
	public HitAnim anim = HitAnim.Stiff;                        // 受击动作
	public float anim_scale = 1.0f;                             // 受击动作时长缩放
	public List<BaseShift> shifts = new List<BaseShift>();      // 位移
	public List<BaseElem> elems = new List<BaseElem>();         // 伤害、治疗等
	public VisualEffect visual_effect = new VisualEffect();     // 受击特效
	public SoundEffect sound_effect = new SoundEffect();        // 受击音效
	public ShockEffect shock_effect;                            // 震屏

	public Hit() {
	}

	/// <summary>
	/// 复制一份，位移和数值效果各自 Clone，修改副本不影响原数据。
	/// </summary>
	public Hit(Hit source) {
		anim = source.anim;
		anim_scale = source.anim_scale;
		foreach (BaseShift shift in source.shifts) {
			shifts.Add(shift.Clone());
		}
		foreach (BaseElem elem in source.elems) {
			elems.Add(elem.Clone());
		}
		visual_effect = source.visual_effect == null ? null : new VisualEffect(source.visual_effect);
		sound_effect = source.sound_effect == null ? null : new SoundEffect(source.sound_effect);
		// Assigned directly, not passed through a copy constructor.
		shock_effect = source.shock_effect;
	}
}
