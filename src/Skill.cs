/*
 * Holds a skill as a Unity ScriptableObject and provides static routines that validate it, number
 * its parts and derive its attack range. CheckSkill is the entry point. It runs CheckBullet on
 * each bullet suit, which recurses into chained extra suits, and CheckVisualEffect on each vfx
 * entry, and prunes the entries that fail. It then calls GenSkillID so that numbering covers only
 * what survived. Along the way CheckBullet widens a shared min/max pair using emitter offsets,
 * bullet travel from GetBulletTrail and collision reach from GetBulletRange. CheckSkill stores
 * that pair on the skill only when no range was set.
 */
using UnityEngine;
using System.Collections.Generic;
using ComponentEngine;
using System;

[Serializable]
public class Skill : ScriptableObject {
	public string character = null;
	public float character_scale = 1.0f;
	public List<Action> actions = new List<Action>();
	public Action charge_action = null;
	public float charge_base = 0.2f;
	public float charge_time = -1.0f;
	
	public float min_attack_dis = 0;
	public float max_attack_dis = 0;
	public bool can_stack = false;
	
	public Skill() {
	}
	
	/// <summary>
	/// Copies into this existing instance rather than creating one. Actions are appended to
	/// whatever list is already here, and the same Action objects are shared with the source.
	/// charge_action, charge_base and charge_time are not copied.
	/// </summary>
	public void Clone(Skill source) {
		character = source.character;
		character_scale = source.character_scale;
		foreach (Action action in source.actions) {
			actions.Add(action);
		}
		min_attack_dis = source.min_attack_dis;
		max_attack_dis = source.max_attack_dis;
		can_stack = source.can_stack;
	}
	
	/// <summary>
	/// Action, bullet and emitter ids each start at 1 and run across the whole skill without
	/// resetting per action. Example: two actions, each with one suit holding a bullet and two
	/// emitters, get action ids 1 and 2, bullet ids 1 and 2, and emitter ids 1 to 4.
	/// </summary>
	public static void GenSkillID(Skill skill) {

		int action_counter = 1;
		int bullet_counter = 1;
		int emiter_counter = 1;

		foreach (Action action in skill.actions) {
			GenActionID(action, ref action_counter, ref bullet_counter, ref emiter_counter);
		}
	}
	
	public static void GenActionID(Action action, ref int action_counter, ref int bullet_counter, ref int emiter_counter) {
		action.baseid = action_counter++;
		foreach (BulletSuit suit in action.bullet_suits) {
			GenBulletID(suit, ref bullet_counter, ref emiter_counter);
		}
	}
	
	public static void GenBulletID(BulletSuit bullet_suit, ref int bullet_counter, ref int emiter_counter) {
		// A suit without a bullet is skipped entirely, so its emitters get no id and no counter
		// advances. Only bullet_suit.bullet is numbered here; its extra_bullet_suit is not
		// visited.
		if (bullet_suit.bullet == null) {
			return;
		}
		bullet_suit.bullet.baseid = bullet_counter++;
		foreach (Emiter emiter in bullet_suit.emiters) {
			GenEmiterID(emiter, ref emiter_counter);
		}
	}
	
	public static void GenEmiterID(Emiter emiter, ref int counter) {
		emiter.baseid = counter++;
	}
	
	/// <summary>
	/// Returns false for a null suit or one with no emitters. The ref pair only ever widens,
	/// keeping the smallest near distance and the largest far distance seen so far.
	/// </summary>
	public static bool CheckBullet(Action action, BulletSuit bullet_suit, ref float min_attack_dis, ref float max_attack_dis) {
		if (bullet_suit == null) {
			return false;
		}
		if (bullet_suit.bullet != null) {
			if (bullet_suit.bullet.target != EnumObjTarget.None) {
				foreach (Emiter emiter in bullet_suit.emiters) {
					Vector3 end_offset = Vector3.zero;
					Vector3 start_offset = Vector3.zero;
					Quaternion quat = Quaternion.Euler(emiter.emiter_rot);
					switch(emiter.shape) {
						case EmitShape.Square:
							switch(emiter.mode) {
								case EmitMode.Random:
									start_offset = emiter.emiter_offset;
									// With a single emission there is no spread, so the far point
									// equals the near point.
									if (emiter.emit_count > 1) {
										// Random square emission can land at the far corner, so
										// the far point is the rotated width-and-length corner
										// plus the offset.
										end_offset = quat * new Vector3(emiter.width, 0, emiter.length) + emiter.emiter_offset;
									} else {
										end_offset = start_offset;
									}
									break;
								case EmitMode.Spread:
									start_offset = emiter.emiter_offset;
									if (emiter.emit_count > 1) {
										end_offset = quat * new Vector3(0, 0, emiter.length) + emiter.emiter_offset;
									} else {
										end_offset = start_offset;
									}
									break;
							}
							break;
						case EmitShape.Circular:
							switch(emiter.mode) {
								case EmitMode.Random:
									// Circular emission measures along the rotated forward axis in
									// both modes, using start_radius for the near point and
									// end_radius for the far point.
									start_offset = emiter.emiter_offset + quat * new Vector3(0, 0, emiter.start_radius);
									if (emiter.emit_count > 1) {
										end_offset = emiter.emiter_offset + quat * new Vector3(0, 0, emiter.end_radius);
									} else {
										end_offset = start_offset;
									}
									break;
								case EmitMode.Spread:
									start_offset = emiter.emiter_offset + quat * new Vector3(0, 0, emiter.start_radius);
									if (emiter.emit_count > 1) {
										end_offset = emiter.emiter_offset + quat * new Vector3(0, 0, emiter.end_radius);
									} else {
										end_offset = start_offset;
									}
									break;
							}
							break;
					}
					// Example: circular emitter with zero offset and rotation, start_radius 1,
					// end_radius 3 and emit_count 2. A line path with speed 5 and valid_time 2
					// gives a trail of 10, and sphere collision with end_radius 0.5 gives range
					// (0, 0.5). Near is 1 + 0 = 1, and far is |(0,0,3)+(0,0,10)| + 0.5 = 13.5. The
					// trail is added along unrotated +z.
					Vector3 bullet_trail = new Vector3(0, 0, GetBulletTrail(action, bullet_suit.bullet));
					Vector2 service_range = GetBulletRange(bullet_suit.bullet);
					min_attack_dis = Mathf.Min(start_offset.magnitude + service_range.x, min_attack_dis);
					max_attack_dis = Mathf.Max((end_offset + bullet_trail).magnitude + service_range.y, max_attack_dis);
				}
			}
			// Chained extra suits are checked with the same action and the same running range,
			// even when this bullet targets None. A chained suit that is null or has no emitters
			// is unlinked.
			if (!CheckBullet(action, bullet_suit.bullet.extra_bullet_suit, ref min_attack_dis, ref max_attack_dis)) {
				bullet_suit.bullet.extra_bullet_suit = null;
			}
		}
		// The emitter count alone decides the result, so a suit with a null bullet still passes if
		// it has emitters.
		return bullet_suit.emiters.Count > 0;
	}
	
	public static float GetBulletTrail(Action action, Bullet bullet) {
		switch(bullet.path.type) {
			case PathType.Line:
			case PathType.AutoTrack:
				// Travel for straight and tracking paths is speed times valid_time; speed 5 for 2
				// gives 10.
				return bullet.path.speed * bullet.valid_time;
			case PathType.MasterBased:
				return action.offset.magnitude;
			case PathType.Spline:
				if (bullet.path.postions.Count > 0) {
					// Spline travel is the distance from the origin to the last point, not the
					// summed length of the path.
					return bullet.path.postions[bullet.path.postions.Count - 1].magnitude;
				} else {
					return 0;
				}
			case PathType.Static:
				return 0;
		}
		return 0;
	}
	
	/// <summary>
	/// x is the near reach and y the far reach of the collision volume. CheckBullet adds them to
	/// the near and far emitter distances.
	/// </summary>
	public static Vector2 GetBulletRange(Bullet bullet) {
		switch(bullet.collision.collide_shape) {
			case CollisionShape.Square:
				// Square uses half the shorter and half the longer side; length 4 and width 2 give
				// (1, 2).
				return new Vector2(Mathf.Min(bullet.collision.length, bullet.collision.width)*0.5f, Mathf.Max(bullet.collision.length, bullet.collision.width)*0.5f);
			case CollisionShape.Fan:
				return new Vector2(bullet.collision.start_radius, bullet.collision.end_radius);
			case CollisionShape.Circular:
				if (bullet.collision.start_radius > 0) {
					return new Vector2(bullet.collision.start_radius, bullet.collision.end_radius);
				} else {
					// With no inner radius, the near reach is minus end_radius, so a filled circle
					// can pull the minimum distance below the emitter's near point.
					return new Vector2(-bullet.collision.end_radius, bullet.collision.end_radius);
				}
			case CollisionShape.Sphere:
				return new Vector2(0, bullet.collision.end_radius);
		}
		// Shapes not listed above fall back to (0, 1).
		return new Vector2(0, 1);
	}
	
	public static bool CheckVisualEffect(VisualEffect visual_effect) {
		// An asset length below 1 counts as empty, and the entry is then pruned by CheckSkill.
		if (visual_effect == null || visual_effect.asset == null || visual_effect.asset.Length < 1) {
			return false;
		}
		return true;
	}
	
	public static void CheckSkill(Skill skill) {
		// These sentinels stay in place when no suit with a targeted bullet contributes, and the
		// final check below relies on that.
		float min_attack_dis = 999.0f;
		float max_attack_dis = -999.0f;
		for (int i = 0; i < skill.actions.Count; i ++) {
			for (int j = 0; j < skill.actions[i].bullet_suits.Count; j ++) {
				if (!CheckBullet(skill.actions[i], skill.actions[i].bullet_suits[j], ref min_attack_dis,ref max_attack_dis)) {
					// Failing entries are nulled inside the loop and removed afterwards, so the
					// indices stay valid while iterating.
					skill.actions[i].bullet_suits[j] = null;
				}
			}
			skill.actions[i].bullet_suits.RemoveAll(item => (item == null));
			for (int j = 0; j < skill.actions[i].vfx.Count; j ++) {
				if (!CheckVisualEffect(skill.actions[i].vfx[j])) {
					skill.actions[i].vfx[j] = null;
				}
			}
			skill.actions[i].vfx.RemoveAll(item => (item == null));
		}
		// Ids are generated after pruning, so they run without gaps over the surviving suits.
		GenSkillID(skill);
		// A nonzero range already set on the skill is kept. The computed range is written only
		// when both fields are 0 and both accumulators have moved off their sentinels.
		if (skill.min_attack_dis == 0 && skill.max_attack_dis == 0 && min_attack_dis != 999.0f && max_attack_dis != -999.0f) {
			skill.min_attack_dis = min_attack_dis;
			skill.max_attack_dis = max_attack_dis;
		}
	}
}
