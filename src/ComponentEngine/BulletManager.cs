/*
 * Runs every bullet in the fight. TriggerEmiter and EmitBullet bring emitters in, and delayed
 * emitters wait in pendingEmiters until LateUpdate fires or drops them. Emit turns an emitter into
 * bullets, which AddBullet registers. Each LateUpdate moves every bullet along its path and tests
 * it against a snapshot of FightManager.Actors, applying hits through HitUnit. A bullet that times
 * out is removed, and its extra suit is fired from where it ended. The constructor stores itself
 * in a static, so Instance returns the most recently built manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
	/// <summary>
	/// 子弹管理器：发射器按 start_point 延时发射子弹，子弹按路径飞行 valid_time 秒，
	/// 每帧（LateUpdate）与 FightManager.Actors 中的单元做碰撞，每颗子弹对每个单元只命中一次；
	/// 命中时播放受击（Action.PlayHit）并挂上数值效果（CombatPart.AttachElem）。
	/// 子弹消失时在消失处发射 extra_bullet_suit。
	/// </summary>
	public class BulletManager
	{
		/// <summary>
		/// Set by the constructor, so it stays null until a BulletManager has been created.
		/// </summary>
		private static BulletManager instance;

		private List<EmiterHelper> pendingEmiters = new List<EmiterHelper>();

		private List<BulletHelper> bullets = new List<BulletHelper>();

		public BulletManager()
		{
			instance = this;
		}

		public static BulletManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// 动作开始时触发发射器：记下目标和目标点，start_point 为 0 时立即发射，否则等到时间再发射。
		/// 施法者在这之前被打断（不再播放这个动作）或死亡时，发射取消。
		/// </summary>
		public void TriggerEmiter(EmiterHelper emiter_helper, DomeUnitCore target, Vector3 target_pos)
		{
			// Any missing part ends the call silently: nothing is queued and no bullet appears.
			if (emiter_helper == null || emiter_helper.emiter == null || emiter_helper.bullet == null || emiter_helper.caster == null)
			{
				return;
			}
			emiter_helper.target = target;
			emiter_helper.target_pos = target_pos;
			// trigger_time is the start of the start_point delay that LateUpdate checks. For
			// example, with start_point 0.3 and a trigger at time 10, the emitter fires on the
			// first LateUpdate at or after time 10.3.
			emiter_helper.trigger_time = Time.time;
			// A zero or negative start_point emits at once, without going through the IsCasting
			// check.
			if (emiter_helper.emiter.start_point <= 0)
			{
				Emit(emiter_helper);
			}
			else
			{
				pendingEmiters.Add(emiter_helper);
			}
		}

		/// <summary>
		/// 同步来的发射：按发射器编号在技能中找到发射器和子弹，在 pos 处朝 dir 放出一颗子弹。
		/// </summary>
		public void EmitBullet(DomeUnitCore caster, Skill skill, int emiterBaseId, int bulletIndex, Vector3 pos, Vector3 dir)
		{
			if (caster == null || skill == null || caster.Transform == null)
			{
				return;
			}
			BulletSuit suit = null;
			Emiter emiter = null;
			// Scans each action's suits, and through FindEmiter their nested extra suits. The
			// inner break stops at the first match in an action and the outer break stops the
			// scan, so the first emitter found with that baseid wins.
			foreach (Action action in skill.actions)
			{
				foreach (BulletSuit item in action.bullet_suits)
				{
					if (FindEmiter(item, emiterBaseId, ref suit, ref emiter))
					{
						break;
					}
				}
				if (emiter != null)
				{
					break;
				}
			}
			// FindEmiter sets suit whenever it sets emiter, so testing emiter first keeps
			// suit.bullet from being read through a null suit.
			if (emiter == null || suit.bullet == null)
			{
				return;
			}
			ActionHelper action_helper = caster.Action.current_action;
			// The caster's current action is kept only if it belongs to this same skill; otherwise
			// the bullet carries no action helper.
			if (action_helper != null && (action_helper.skill_helper == null || action_helper.skill_helper.skill != skill))
			{
				action_helper = null;
			}
			EmiterHelper emiter_helper = new EmiterHelper(emiter, caster, suit.bullet, action_helper);
			emiter_helper.target_pos = pos;
			emiter_helper.trigger_time = Time.time;
			// A zero dir falls back to the caster's facing, because LookRotation needs a non-zero
			// vector.
			Quaternion rotation = dir.sqrMagnitude > 0 ? Quaternion.LookRotation(dir) : caster.Transform.rotation;
			// Skips Emit, so the emitter's shape, count, offset and sound are not applied. Exactly
			// one bullet is added, with the synced index.
			AddBullet(new BulletHelper(suit.bullet, emiter_helper, bulletIndex, pos, rotation));
		}

		public void LateUpdate()
		{
			// Walks backward so that RemoveAt does not shift entries that are still to be visited.
			for (int i = pendingEmiters.Count - 1; i >= 0; i--)
			{
				EmiterHelper emiter_helper = pendingEmiters[i];
				// If the caster died or moved on to another action, the pending emitter is dropped
				// without firing.
				if (!IsCasting(emiter_helper))
				{
					pendingEmiters.RemoveAt(i);
				}
				else if (Time.time - emiter_helper.trigger_time >= emiter_helper.emiter.start_point)
				{
					pendingEmiters.RemoveAt(i);
					Emit(emiter_helper);
				}
			}

			if (bullets.Count < 1)
			{
				return;
			}
			// Hits and timeouts change the live lists: extra bullets are added through Emit, and
			// expired ones are removed. Iterating over copies keeps the loop valid, and bullets
			// added this frame are first moved on the next frame.
			List<DomeUnitCore> actors = new List<DomeUnitCore>(FightManager.Instance.Actors);
			List<BulletHelper> current = new List<BulletHelper>(bullets);
			foreach (BulletHelper bullet_helper in current)
			{
				Move(bullet_helper);
				// A target of None skips every collision test, so such a bullet only flies and
				// then times out.
				if (bullet_helper.bullet.target != EnumObjTarget.None)
				{
					foreach (DomeUnitCore unit in actors)
					{
						if (IsTarget(bullet_helper, unit) && IsCollide(bullet_helper, unit))
						{
							HitUnit(bullet_helper, unit);
						}
					}
				}
				// Timeout is checked after the move and the hit tests, so a bullet still gets hits
				// on its final frame.
				if (bullet_helper.IsTimeOut)
				{
					RemoveBullet(bullet_helper);
					BulletSuit extra = bullet_helper.bullet.extra_bullet_suit;
					if (extra != null && extra.bullet != null)
					{
						foreach (Emiter emiter in extra.emiters)
						{
							// The extra emitters keep the parent's caster, action helper and
							// target. They start from the bullet's last position and facing rather
							// than from the caster.
							EmiterHelper emiter_helper = new EmiterHelper(emiter, bullet_helper.caster, extra.bullet, bullet_helper.emiter_helper.action_helper);
							emiter_helper.target = bullet_helper.emiter_helper.target;
							emiter_helper.target_pos = bullet_helper.position;
							emiter_helper.trigger_time = Time.time;
							Emit(emiter_helper, bullet_helper.position, bullet_helper.rotation);
						}
					}
				}
			}
		}

		public void Free()
		{
			foreach (BulletHelper bullet_helper in bullets)
			{
				// Uses Unity's object test, so a visual already destroyed elsewhere is skipped.
				if (bullet_helper.visual)
				{
					Object.Destroy(bullet_helper.visual);
				}
			}
			bullets.Clear();
			pendingEmiters.Clear();
		}

		/// <summary>
		/// Depth-first search: the suit's own emitters come first, then the chain of
		/// extra_bullet_suit under its bullet. On a match, both ref outputs are set together, and a
		/// suit with no bullet ends the chain.
		/// </summary>
		private static bool FindEmiter(BulletSuit suit, int baseid, ref BulletSuit found_suit, ref Emiter found)
		{
			if (suit == null)
			{
				return false;
			}
			foreach (Emiter emiter in suit.emiters)
			{
				if (emiter.baseid == baseid)
				{
					found_suit = suit;
					found = emiter;
					return true;
				}
			}
			return suit.bullet != null && FindEmiter(suit.bullet.extra_bullet_suit, baseid, ref found_suit, ref found);
		}

		/// <summary>
		/// 延时发射的前提：施法者活着，且仍在播放触发它的那个动作。
		/// </summary>
		private static bool IsCasting(EmiterHelper emiter_helper)
		{
			DomeUnitCore caster = emiter_helper.caster;
			if (caster == null || caster.IsDead || caster.Action == null)
			{
				return false;
			}
			// An emitter with no action helper needs only a living caster.
			return emiter_helper.action_helper == null || caster.Action.current_action == emiter_helper.action_helper;
		}

		private void Emit(EmiterHelper emiter_helper)
		{
			DomeUnitCore caster = emiter_helper.caster;
			// Without a transform there is no origin or facing, so nothing is emitted.
			if (caster.Transform == null)
			{
				return;
			}
			Vector3 origin = caster.Transform.position;
			// By default the origin is the caster. BaseOnTarget uses the point saved at trigger
			// time. BaseOnTarget_Follow uses the target's current position while it still has a
			// transform, and falls back to that saved point otherwise.
			switch (emiter_helper.emiter.origin_rule)
			{
				case EmitOriginRule.BaseOnTarget:
					origin = emiter_helper.target_pos;
					break;
				case EmitOriginRule.BaseOnTarget_Follow:
					origin = (emiter_helper.target != null && emiter_helper.target.Transform) ? emiter_helper.target.Transform.position : emiter_helper.target_pos;
					break;
			}
			// Offsets and directions are measured from the caster's facing, even when the origin
			// sits on the target.
			Emit(emiter_helper, origin, caster.Transform.rotation);
		}

		/// <summary>
		/// 在 origin 处按发射器的形状和模式放出 emit_count 颗子弹。偏移在 rotation（施法者朝向）坐标系里：
		/// 方形随机分布在宽 width（左右居中）、长 length（向前）的矩形里，均匀时沿前方排成一列；
		/// 圆形随机分布在 start_radius 到 end_radius 的圆环里，均匀时在 start_radius 上等角度排开并向外飞。
		/// </summary>
		private void Emit(EmiterHelper emiter_helper, Vector3 origin, Quaternion rotation)
		{
			Emiter emiter = emiter_helper.emiter;
			// quat adds the emitter's own Euler rotation to the facing. Bullets fly along quat
			// unless uniform circular mode turns each one.
			Quaternion quat = rotation * Quaternion.Euler(emiter.emiter_rot);
			// A count below one still emits a single bullet.
			int count = Mathf.Max(1, emiter.emit_count);
			for (int i = 0; i < count; i++)
			{
				// t spreads uniform square bullets from 0 to 1. With count 3, t is 0, 0.5 and 1,
				// which places bullets at 0, length/2 and length ahead. A lone bullet gets t = 0.
				float t = count > 1 ? (float)i / (count - 1) : 0f;
				Vector3 local = Vector3.zero;
				Quaternion dir = quat;
				switch (emiter.shape)
				{
					case EmitShape.Square:
						if (emiter.mode == EmitMode.Random)
						{
							local = new Vector3(Random.Range(-emiter.width * 0.5f, emiter.width * 0.5f), 0, Random.Range(0f, emiter.length));
						}
						else
						{
							local = new Vector3(0, 0, emiter.length * t);
						}
						break;
					case EmitShape.Circular:
						if (emiter.mode == EmitMode.Random)
						{
							Quaternion around = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
							local = around * new Vector3(0, 0, Random.Range(emiter.start_radius, emiter.end_radius));
						}
						else
						{
							// With count 4, bullets sit at 0, 90, 180 and 270 degrees on
							// start_radius, and each flies outward along its own angle.
							Quaternion around = Quaternion.Euler(0, 360f * i / count, 0);
							local = around * new Vector3(0, 0, emiter.start_radius);
							dir = quat * around;
						}
						break;
				}
				// emiter_offset is turned by the plain facing, while the shape offset is turned by
				// the facing plus the emitter rotation.
				Vector3 pos = origin + rotation * emiter.emiter_offset + quat * local;
				AddBullet(new BulletHelper(emiter_helper.bullet, emiter_helper, i, pos, dir));
			}
			// The sound plays once per emit, not once per bullet.
			if (emiter_helper.bullet.sound != null && emiter_helper.caster.BaseGameObject)
			{
				VisualManager.Instance.PlaySoundEffect(emiter_helper.caster.BaseGameObject, emiter_helper.bullet.sound);
			}
		}

		private void AddBullet(BulletHelper bullet_helper)
		{
			Transform caster = bullet_helper.caster.Transform;
			// Stores the bullet's position and rotation in the caster's frame. MasterBased paths
			// rebuild world values from these every frame, so the bullet rides along with the
			// caster.
			bullet_helper.master_offset = Quaternion.Inverse(caster.rotation) * (bullet_helper.position - caster.position);
			bullet_helper.master_rotation = Quaternion.Inverse(caster.rotation) * bullet_helper.rotation;

			Bullet bullet = bullet_helper.bullet;
			// An anchor GameObject is made only when the bullet has a warning or flight effect.
			// Both effects play on its transform, and Move keeps the anchor on the bullet.
			if (Skill.CheckVisualEffect(bullet.warn_effect) || Skill.CheckVisualEffect(bullet.visual_effect))
			{
				bullet_helper.visual = new GameObject("bullet_" + bullet.baseid);
				bullet_helper.visual.transform.position = bullet_helper.position;
				bullet_helper.visual.transform.rotation = bullet_helper.rotation;
				if (Skill.CheckVisualEffect(bullet.warn_effect))
				{
					VisualManager.Instance.PlayVisualEffect(bullet_helper.emiter_helper.skill_helper, bullet_helper.visual.transform, bullet.warn_effect);
				}
				if (Skill.CheckVisualEffect(bullet.visual_effect))
				{
					VisualManager.Instance.PlayVisualEffect(bullet_helper.emiter_helper.skill_helper, bullet_helper.visual.transform, bullet.visual_effect);
				}
			}
			bullets.Add(bullet_helper);

			// Listeners are told only after the bullet is already in the list.
			if (FightManager.Instance.OnEmitBullet != null)
			{
				FightManager.Instance.OnEmitBullet(bullet_helper);
			}
			ActionComponent action = bullet_helper.caster.Action;
			if (action != null && action.OnEmitBullet != null)
			{
				action.OnEmitBullet(bullet_helper);
			}
		}

		private void RemoveBullet(BulletHelper bullet_helper)
		{
			bullets.Remove(bullet_helper);
			if (bullet_helper.visual)
			{
				Object.Destroy(bullet_helper.visual);
				// Cleared so that later truthiness checks on visual see no anchor.
				bullet_helper.visual = null;
			}
		}

		private void Move(BulletHelper bullet_helper)
		{
			BulletPath path = bullet_helper.bullet.path;
			DomeUnitCore caster = bullet_helper.caster;
			switch (path.type)
			{
				case PathType.Line:
					// Line and AutoTrack advance speed × deltaTime along direction. For example,
					// speed 10 over a 0.02 s frame moves 0.2 units.
					bullet_helper.position += bullet_helper.direction * path.speed * Time.deltaTime;
					break;
				case PathType.AutoTrack:
					DomeUnitCore target = bullet_helper.emiter_helper.target;
					// Homing turns only toward a living target, and only in the horizontal plane.
					// Once the target is gone or within 0.01 units, the bullet keeps its last
					// heading.
					if (target != null && !target.IsDead && target.Transform)
					{
						Vector3 to = target.Transform.position - bullet_helper.position;
						to.y = 0;
						if (to.sqrMagnitude > 0.0001f)
						{
							bullet_helper.rotation = Quaternion.LookRotation(to);
							bullet_helper.direction = to.normalized;
						}
					}
					bullet_helper.position += bullet_helper.direction * path.speed * Time.deltaTime;
					break;
				case PathType.MasterBased:
					// MasterBased ignores speed and places the bullet from the offsets stored at
					// spawn.
					if (caster.Transform)
					{
						bullet_helper.position = caster.Transform.position + caster.Transform.rotation * bullet_helper.master_offset;
						bullet_helper.rotation = caster.Transform.rotation * bullet_helper.master_rotation;
						bullet_helper.direction = bullet_helper.rotation * Vector3.forward;
					}
					break;
				case PathType.Spline:
					MoveOnSpline(bullet_helper, path);
					break;
			}
			if (bullet_helper.visual)
			{
				bullet_helper.visual.transform.position = bullet_helper.position;
				bullet_helper.visual.transform.rotation = bullet_helper.rotation;
			}
		}

		/// <summary>
		/// 沿发射点开始、经过各路径点的折线前进：有速度时按速度，否则在 valid_time 内走完。
		/// </summary>
		private static void MoveOnSpline(BulletHelper bullet_helper, BulletPath path)
		{
			// An empty path leaves the bullet where it is.
			if (path.postions.Count < 1)
			{
				return;
			}
			// Sums the polyline's length starting from the local origin. For example, points
			// (0,0,5) and (3,0,5) give 5 + 3 = 8.
			float total = 0;
			Vector3 last = Vector3.zero;
			foreach (Vector3 point in path.postions)
			{
				total += (point - last).magnitude;
				last = point;
			}
			float elapsed = Time.time - bullet_helper.start_time;
			// With a speed, the distance grows without limit. Without one, it reaches the full
			// length at valid_time: total 8, valid_time 2 and elapsed 0.5 give 2 units. The Max
			// guards against dividing by zero.
			float distance = path.speed > 0 ? path.speed * elapsed : total * Mathf.Clamp01(elapsed / Mathf.Max(bullet_helper.bullet.valid_time, 0.001f));
			Vector3 from = Vector3.zero;
			// These defaults apply once the distance runs past the end: the bullet rests on the
			// last point, facing along the last segment.
			Vector3 local = path.postions[path.postions.Count - 1];
			Vector3 segment = local - (path.postions.Count > 1 ? path.postions[path.postions.Count - 2] : Vector3.zero);
			foreach (Vector3 point in path.postions)
			{
				float len = (point - from).magnitude;
				// Finds the segment that holds the distance and interpolates along it. With the
				// points above, distance 6 passes the first 5-long segment and lands 1/3 of the
				// way along the second, at (1,0,5). Zero-length segments are stepped over.
				if (distance <= len && len > 0)
				{
					local = Vector3.Lerp(from, point, distance / len);
					segment = point - from;
					break;
				}
				distance -= len;
				from = point;
			}
			Quaternion base_rotation = bullet_helper.start_rotation;
			// Path points live in the spawn frame and are anchored at the spawn position, so the
			// path does not turn when the caster turns later.
			bullet_helper.position = bullet_helper.origin + base_rotation * local;
			if (segment.sqrMagnitude > 0)
			{
				bullet_helper.direction = (base_rotation * segment).normalized;
				bullet_helper.rotation = Quaternion.LookRotation(bullet_helper.direction);
			}
		}

		private static bool IsTarget(BulletHelper bullet_helper, DomeUnitCore unit)
		{
			// Dead units, units missing a part or a transform, and units this bullet already hit
			// are never targets.
			if (unit == null || unit.IsDead || unit.CombatPart == null || unit.Action == null || !unit.Transform
				|| bullet_helper.hitted.Contains(unit.iRealId))
			{
				return false;
			}
			DomeUnitCore caster = bullet_helper.caster;
			switch (bullet_helper.bullet.target)
			{
				// Enemy and Friend compare camps. Self matches only the caster, and All matches
				// everyone but the caster.
				case EnumObjTarget.Enemy:
					return unit.bCamp != caster.bCamp;
				case EnumObjTarget.Friend:
					return unit.bCamp == caster.bCamp;
				case EnumObjTarget.Self:
					return unit == caster;
				case EnumObjTarget.All:
					return unit != caster;
			}
			return false;
		}

		/// <summary>
		/// 碰撞在水平面上判断（Sphere 为三维），单元按其 CharacterController 半径算大小。
		/// Sphere 的半径取 radius（CollisionGizmo 画的）与 end_radius（Skill.GetBulletRange 量的）中较大者。
		/// </summary>
		private static bool IsCollide(BulletHelper bullet_helper, DomeUnitCore unit)
		{
			Collision collision = bullet_helper.bullet.collision;
			Vector3 to = unit.Transform.position - bullet_helper.position;
			// A unit without a CharacterController counts as a point.
			float size = unit.Controller ? unit.Controller.radius : 0f;
			if (collision.collide_shape == CollisionShape.Sphere)
			{
				// Uses full 3D distance less the unit's radius. For example, radius 1, end_radius
				// 2 and a unit radius of 0.5 give a hit within 2.5 units.
				return to.magnitude - size <= Mathf.Max(collision.radius, collision.end_radius);
			}
			// The remaining shapes ignore height. Forward is flattened, and it falls back to world
			// forward when the bullet points straight up or down.
			to.y = 0;
			Vector3 forward = bullet_helper.direction;
			forward.y = 0;
			forward = forward.sqrMagnitude > 0 ? forward.normalized : Vector3.forward;
			float dis = to.magnitude;
			switch (collision.collide_shape)
			{
				case CollisionShape.Square:
					// right is forward turned 90 degrees clockwise seen from above. The box is
					// centred on the bullet, and each of its half-sizes grows by the unit's
					// radius.
					Vector3 right = new Vector3(forward.z, 0, -forward.x);
					return Mathf.Abs(Vector3.Dot(to, right)) <= collision.width * 0.5f + size
						&& Mathf.Abs(Vector3.Dot(to, forward)) <= collision.length * 0.5f + size;
				case CollisionShape.Circular:
					// A hit when the unit's circle overlaps the ring between start_radius and
					// end_radius.
					return dis + size >= collision.start_radius && dis - size <= collision.end_radius;
				case CollisionShape.Fan:
					if (dis + size < collision.start_radius || dis - size > collision.end_radius)
					{
						return false;
					}
					// After the ring test, a unit whose radius covers the bullet's centre passes
					// at any angle. Otherwise the direction to the unit must lie within half of
					// fan_angle from forward.
					return dis <= size || Vector3.Angle(forward, to) <= collision.fan_angle * 0.5f;
			}
			return false;
		}

		private void HitUnit(BulletHelper bullet_helper, DomeUnitCore unit)
		{
			// Recorded first, so this bullet cannot hit the unit again, even when hit is null.
			bullet_helper.hitted.Add(unit.iRealId);
			Hit hit = bullet_helper.bullet.hit;
			DomeUnitCore caster = bullet_helper.caster;
			EmiterHelper emiter_helper = bullet_helper.emiter_helper;
			if (hit != null)
			{
				bool triger = DomeSceneCore.Instance.TrigerLocalShiftsElems(bullet_helper.bullet, unit);
				unit.Action.PlayHit(hit, caster, emiter_helper.AttackNumber, bullet_helper.bullet_index, bullet_helper.bullet, emiter_helper.emiter, triger);
				unit.CombatPart.AttachElem(hit, caster, emiter_helper.skill_helper, bullet_helper.bullet);
			}
			// The caster is notified for every hit, even when the bullet carries no hit data.
			if (caster.Action != null && caster.Action.OnBulletHit != null)
			{
				caster.Action.OnBulletHit(bullet_helper, unit);
			}
		}
	}
}
