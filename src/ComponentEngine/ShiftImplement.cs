/*
 * Forced movements of a unit: a fixed offset, a pull next to another unit, a push that follows
 * another unit's current action, and a recorded position with a later return to it. Each subclass
 * works out its target in the constructor. start arms it, and doUpdate is then called per frame to
 * move the unit's Controller, returning true once finished. On finishing, the unit is snapped onto
 * the target, onFinish raises the end events and the shift stops. calcTargetPosition cuts a target
 * short at the first obstacle outside the dynamic layers and drops it to the ground below. A
 * record shift pushes the unit's start position onto unit.Action.shift_stacked_positions, and a
 * replay shift pops it, so replays pair with records in reverse order.
 */
using UnityEngine;

namespace ComponentEngine
{
	public abstract class ShiftImplement
	{
		protected BaseShift shift_data;
		protected DomeUnitCore unit;
		public virtual BaseShift shift {
			get { return shift_data; }
		}

		public abstract Vector3 target { get; }
		public abstract bool isDone { get; }
		
		public abstract void start();
		public abstract void stop();
		public abstract bool doUpdate(float delta);

		/// <summary>
		/// Raises the unit's own OnShiftEnd first and then the global one on FightManager, each
		/// only if it has a subscriber.
		/// </summary>
		public virtual void onFinish()
		{
			if (unit.Action && unit.Action.OnShiftEnd != null)
				unit.Action.OnShiftEnd(unit);
			
			if (FightManager.Instance.OnShiftEnd != null)
				FightManager.Instance.OnShiftEnd(unit);
		}

		protected virtual Vector3 calcTargetPosition (Vector3 start_pos, Vector3 target_pos)
		{
			// The ray starts 1 unit above the start point and runs level toward the target. Walls
			// are therefore tested at one height, and a target straight above or below the start
			// skips the test.
			Vector3 p1 = new Vector3(target_pos.x,start_pos.y + 1f, target_pos.z);
			Vector3 p2 = new Vector3(start_pos.x ,p1.y, start_pos.z);
			var dir = (p1 - p2).normalized;
			
			RaycastHit rh;
			float sqrLen = new Vector3(target_pos.x - start_pos.x, 0, target_pos.z - start_pos.z).sqrMagnitude;
			if (sqrLen > 0)
			{
				sqrLen = Mathf.Sqrt(sqrLen);
				// Inverting LAYER_MASK_DYNAMIC makes the ray skip units and other dynamic layers.
				// On a hit, the target is pulled back by the controller radius. For a start at
				// (0,0,0), a target at (10,0,0), a wall at x=6 and radius 0.5, the target becomes
				// x=5.5.
				if (Physics.Raycast(p2, dir, out rh, sqrLen, ~Layers.LAYER_MASK_DYNAMIC))
				{
					target_pos = rh.point - dir * unit.Controller.radius;
				}
			}
			
			// Drops the target onto whatever lies within 100 units below it. If nothing is hit,
			// the target keeps its height.
			if (Physics.Raycast(target_pos, Vector3.down, out rh,100 , ~Layers.LAYER_MASK_DYNAMIC))
			{
				target_pos = rh.point;
			}
			
			return target_pos;
		}
	}
	
	public class FixedShiftImplement : ShiftImplement
	{
		protected CurveHelper curve;
		protected Vector3 target_pos;
		protected bool running = false;
		protected bool is_done = false;

		public FixedShiftImplement(FixedShift shift_data, DomeUnitCore unit)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			
			// distance.x and distance.z are read in the unit's local space, so positive z moves it
			// forward. distance.y takes no part in the target and is instead passed to CurveHelper
			// in start.
			target_pos = calcTargetPosition(unit.Transform.position, unit.Transform.TransformDirection(new Vector3(shift_data.distance.x, 0, shift_data.distance.z)) + unit.Transform.position);
		}

		public FixedShiftImplement(FixedShift shift_data, DomeUnitCore unit, Vector3 target_pos)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			
			this.target_pos = calcTargetPosition(unit.Transform.position, target_pos);
		}
		
		public override Vector3 target
		{
			get { return target_pos; }
		}

		public override bool isDone
		{
			get { return is_done; }
		}

		public override void start ()
		{
			// The curve starts from where the unit is when start runs, not where it was when the
			// shift was built.
			curve = new CurveHelper(Time.time, shift_data.time, unit.Transform.position, target_pos, ((FixedShift)shift_data).distance.y);
			running = true;
			
			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EShiftTimeLessThan, null);
			}
		}

		public override void stop ()
		{
			running = false;
		}

		public override bool doUpdate (float delta)
		{
			// Before start this returns false; after the shift ends it keeps returning true.
			if (!running)
				return is_done;
			
			if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
				unit.Controller.Move(curve.Velocity);
			
			if (curve.IsDone)
			{
				if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
					unit.Controller.Move(target_pos - unit.Transform.position);
				
				onFinish();
				
				stop();
				is_done = true;
			}
			
			return is_done;
		}
	}
	
	public class GrabShiftImplement : ShiftImplement
	{
		protected DomeUnitCore attacker;
		protected Vector3 target_pos;
		protected Vector3 move_distance;
		protected float time_line = 0;
		protected bool running = false;
		protected bool is_done = false;
		
		public GrabShiftImplement(GrabShift shift_data, DomeUnitCore unit, DomeUnitCore attacker)
		{
			// If either unit is missing, the shift is marked done and every other field stays
			// unset.
			if (!attacker || !unit)
			{
				is_done = true;
				return;
			}
			
			this.shift_data = shift_data;
			this.unit = unit;
			this.attacker = attacker;
			// Places the unit just touching the source. With the source at the origin, the unit at
			// (5,0,0) and both radii 0.5, the target is (1,0,0).
			this.target_pos = attacker.Transform.position + (unit.Transform.position - attacker.Transform.position).normalized * (attacker.Controller.radius + unit.Controller.radius);
			this.move_distance = target_pos - unit.Transform.position;
		}

		public GrabShiftImplement(GrabShift shift_data, DomeUnitCore unit, Vector3 target_pos)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			this.target_pos = target_pos;
			this.move_distance = target_pos - unit.Transform.position;
		}

		public override Vector3 target 
		{
			get { return target_pos; }
		}

		public override bool isDone
		{
			get { return is_done; }
		}
		
		public override void start ()
		{
			running = true;

			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EShiftTimeLessThan, null);
			}
		}

		public override void stop ()
		{
			running = false;
		}

		public override bool doUpdate (float delta)
		{
			if (!running)
				return is_done;
			
			// The last step is cut to the time left. With time 0.5, 0.45 already used and delta
			// 0.1, only 0.05 is moved and the shift ends.
			if (time_line + delta > shift_data.time)
			{
				delta = shift_data.time - time_line;
				is_done = true;
			}
			else
			{
				time_line += delta;
			}

			if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
				unit.Controller.Move(move_distance / shift_data.time * delta);
			
			if (is_done)
			{
				if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
					unit.Controller.Move(target_pos - unit.Transform.position);

				onFinish();
				
				stop();
			}
			
			return is_done;
		}
	}

	public class ShoveShiftImplement : ShiftImplement
	{
		protected DomeUnitCore attacker;
		protected Vector3 target_pos;
		protected Vector3 move_distance;
		protected float time_line = 0;
		protected float total_time = 0;
		protected bool running = false;
		protected bool is_done = false;
		
		public ShoveShiftImplement(ShoveShift shift_data, DomeUnitCore unit, DomeUnitCore attacker)
		{
			if (!attacker || !unit)
			{
				is_done = true;
				return;
			}
			
			this.shift_data = shift_data;
			this.unit = unit;
			this.attacker = attacker;
			// total_time is the length of the offset_s to offset_e window of the source's current
			// action. time_line is how far into that window the action already is, and it is
			// negative before the window opens.
			this.total_time = attacker.Action.current_action.action.offset_e - attacker.Action.current_action.action.offset_s;
			this.time_line = Time.time - attacker.Action.current_action.start_time - attacker.Action.current_action.action.offset_s;
			this.move_distance = attacker.Transform.TransformDirection(attacker.Action.current_action.action.offset);
			// Only the part of the offset still left in the window is applied; halfway through,
			// the unit is moved half of it, and before the window opens all of it.
			this.target_pos = unit.Transform.position + move_distance * (1f - Mathf.Max(0f, time_line) / total_time);
		}

		public ShoveShiftImplement(ShoveShift shift_data, DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
		{
			if (!attacker || !unit)
			{
				is_done = true;
				return;
			}
			
			this.shift_data = shift_data;
			this.unit = unit;
			this.attacker = attacker;
			// This form moves toward a given point over the time left until offset_e. Because
			// time_line stays 0 here, movement begins on the first update.
			this.total_time = attacker.Action.current_action.action.offset_e - (Time.time - attacker.Action.current_action.start_time);
			this.target_pos = target_pos;
			this.move_distance = target_pos - unit.Transform.position;
		}

		public override Vector3 target 
		{
			get { return target_pos; }
		}

		public override bool isDone
		{
			get { return is_done; }
		}
		
		public override void start ()
		{
			running = true;

			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EShiftTimeLessThan, null);
			}
		}

		public override void stop ()
		{
			running = false;
		}

		public override bool doUpdate (float delta)
		{
			if (!running)
				return is_done;
			
			if (time_line + delta > total_time)
			{
				delta = total_time - time_line;
				is_done = true;
			}
			else
			{
				time_line += delta;
			}
			
			// Movement waits until time_line is above zero, so a shove built before the window
			// opens stays still until then. For offset_s 0.2, offset_e 0.6 and 0.4 s elapsed,
			// total_time is 0.4 and time_line starts at 0.2.
			if (time_line > 0 && unit.BaseGameObject && unit.BaseGameObject.activeSelf)
				unit.Controller.Move(move_distance / total_time * delta);
			
			if (is_done)
			{
				if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
					unit.Controller.Move(target_pos - unit.Transform.position);

				onFinish();
				
				stop();
			}
			
			return is_done;
		}
	}
	
	public class RecordPositionShiftImplement : ShiftImplement
	{
		protected CurveHelper curve;
		protected Vector3 target_pos;
		protected bool running = false;
		protected bool is_done = false;

		public RecordPositionShiftImplement(RecordPositionShift shift_data,DomeUnitCore unit)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			this.target_pos = calcTargetPosition(unit.Transform.position, unit.Transform.TransformDirection(new Vector3(shift_data.distance.x, 0, shift_data.distance.z)) + unit.Transform.position);
			
			// The w component holds distance.y, which the matching replay passes to its curve.
			unit.Action.shift_stacked_positions.Push(new Vector4(unit.Transform.position.x, unit.Transform.position.y, unit.Transform.position.z, shift_data.distance.y));
		}

		public RecordPositionShiftImplement(RecordPositionShift shift_data,DomeUnitCore unit, Vector3 target_pos)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			this.target_pos = calcTargetPosition(unit.Transform.position, target_pos);
			
			unit.Action.shift_stacked_positions.Push(new Vector4(unit.Transform.position.x, unit.Transform.position.y, unit.Transform.position.z, shift_data.distance.y));
		}
		
		public override Vector3 target
		{
			get { return target_pos; }
		}

		public override bool isDone
		{
			get { return is_done; }
		}
		
		public override void start ()
		{
			curve = new CurveHelper(Time.time, shift_data.time, unit.Transform.position, target_pos, ((RecordPositionShift)shift_data).distance.y);
			running = true;
			
			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EShiftTimeLessThan, null);
			}
		}

		public override void stop ()
		{
			running = false;
		}

		public override bool doUpdate (float delta)
		{
			if (!running)
				return is_done;
			
			if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
				unit.Controller.Move(curve.Velocity);
			
			if (curve.IsDone)
			{
				if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
					unit.Controller.Move(target_pos - unit.Transform.position);
				
				onFinish();
				stop();
				is_done = true;
			}
			
			return is_done;
		}
	}
	
	public class ReplayPositionShiftImplement : ShiftImplement
	{
		protected CurveHelper curve;
		protected Vector4 target_pos;
		protected bool running = false;
		protected bool is_done = false;
		
		public ReplayPositionShiftImplement(ReplayPositionShift shift_data, DomeUnitCore unit)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			// Takes the most recent recorded position, so nested records return in reverse order.
			this.target_pos = unit.Action.shift_stacked_positions.Pop();
		}

		public ReplayPositionShiftImplement(ReplayPositionShift shift_data, DomeUnitCore unit, Vector3 target_pos)
		{
			this.shift_data = shift_data;
			this.unit = unit;
			this.target_pos = unit.Action.shift_stacked_positions.Pop();
		}
		
		public override Vector3 target 
		{
			// The implicit Vector4 to Vector3 conversion drops w.
			get { return target_pos; }
		}

		public override bool isDone
		{
			get { return is_done; }
		}
		
		public override void start ()
		{
			// The curve aims at the recorded point, and w gives back the distance.y stored by the
			// record shift.
			curve = new CurveHelper(Time.time, shift_data.time, unit.Transform.position, target_pos, target_pos.w);
			running = true;
			
			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EShiftTimeLessThan, null);
			}
		}

		public override void stop ()
		{
			running = false;
		}

		public override bool doUpdate (float delta)
		{
			if (!running)
				return is_done;
			
			if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
				unit.Controller.Move(curve.Velocity);
			
			if (curve.IsDone)
			{
				if (unit.BaseGameObject && unit.BaseGameObject.activeSelf)
					unit.Controller.Move(new Vector3(target_pos.x, target_pos.y, target_pos.z) - unit.Transform.position);
				
				onFinish();
				stop();
				is_done = true;
			}
			
			return is_done;
		}
	}
}
