/*
 * Declares displacement settings: a BaseShift holding a display name, a duration and a collision
 * flag, plus sealed subclasses that add their own distance or speed data. Copying follows one
 * pattern, with Clone calling the copy constructor, which chains to BaseShift's copy constructor
 * for the shared fields. Each class can build a ShiftImplement through two CreateImplemention
 * overloads, one with and one without an explicit target position. BaseShift's versions return
 * null, and TelesportShift, BeatShift, CatchShift and BlackHoleShift, which do not override them,
 * inherit that null.
 */
using UnityEngine;
using ComponentEngine;
using System;

#region BaseShift

[Serializable]
[Name("位移类型", 0)]
public class BaseShift {
	/// <summary>
	/// Static, so every BaseShift and subclass instance made through the default constructor draws
	/// from one shared counter. Copy construction leaves it untouched.
	/// </summary>
	static int shift_count = 0;
	
	[Name("效果名称", 0)]
	public string name = string.Empty;
	[Name("时长", 2)]
	public float time = 1.0f;
	[Name("忽略碰撞", 3)]
	public bool ignore_collision = false;
	
	public BaseShift() {
		// The pre-increment gives the first default-constructed shift suffix 1 and the second
		// suffix 2, whichever subclass is being built.
		name = T._("位移效果") + (++shift_count);
	}
	
	public BaseShift(BaseShift source) {
		// Appends a suffix text to the source name instead of drawing a new counter value, so a
		// copy of a copy carries the suffix twice.
		name = source.name + T._("副本");
		time = source.time;
		ignore_collision = source.ignore_collision;
	}
	
	public virtual BaseShift Clone() {
		return new BaseShift(this);
	}
	
	/// <summary>
	/// Both base overloads return null. Callers must check for null, because four subclasses
	/// inherit this behaviour.
	/// </summary>
	public virtual ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return null;
	}
	
	public virtual ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return null;
	}
}
#endregion

#region FixedShift

[Serializable]
[Name("固定位移", 0)]
public sealed class FixedShift : BaseShift {
	[Name("距离", 1)]
	public Vector3 distance = Vector3.zero;
	
	public FixedShift() : base() {
	}
	
	public FixedShift(FixedShift source) : base(source) {
		distance = source.distance;
	}
	
	public override BaseShift Clone() {
		return new FixedShift(this);
	}
	
	/// <summary>
	/// distance is a full Vector3 rather than a length. The attacker argument is not passed on:
	/// FixedShiftImplement receives only this shift, the moved unit and, in the other overload, the
	/// target position.
	/// </summary>
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return new FixedShiftImplement(this, unit);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return new FixedShiftImplement(this, unit, target_pos);
	}
}
#endregion

#region RecordPositionShift

[Serializable]
[Name("标记瞬移", 0)]
public sealed class RecordPositionShift : BaseShift {
	[Name("最大距离", 1)]
	public Vector3 distance = Vector3.zero;
	
	public RecordPositionShift() : base() {
	}
	
	public RecordPositionShift(RecordPositionShift source) : base(source) {
		distance = source.distance;
	}
	
	public override BaseShift Clone() {
		return new RecordPositionShift(this);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return new RecordPositionShiftImplement(this, unit);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return new RecordPositionShiftImplement(this, unit, target_pos);
	}
}
#endregion

#region ReplayPositionShift

[Serializable]
[Name("回归标记", 0)]
public sealed class ReplayPositionShift : BaseShift {
	/// <summary>
	/// Adds no fields, so the copy constructor only needs the base fields.
	/// </summary>
	public ReplayPositionShift() : base() {
	}
	
	public ReplayPositionShift(ReplayPositionShift source) : base(source) {
	}
	
	public override BaseShift Clone() {
		return new ReplayPositionShift(this);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return new ReplayPositionShiftImplement(this, unit);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return new ReplayPositionShiftImplement(this, unit, target_pos);
	}
}
#endregion

#region TelesportShift

[Serializable]
[Name("瞬移", 0)]
public sealed class TelesportShift : BaseShift {
	[Name("瞬移位置", 1)]
	public Vector3 distance = Vector3.zero;
	
	public TelesportShift() : base() {
	}
	
	public TelesportShift(TelesportShift source) : base(source) {
		distance = source.distance;
	}
	
	public override BaseShift Clone() {
		return new TelesportShift(this);
	}
}
#endregion

#region BeatShift

[Serializable]
[Name("击退", 0)]
public sealed class BeatShift : BaseShift {
	[Name("击退距离", 1)]
	public float distance = 1.0f;
	
	public BeatShift() : base() {
	}
	
	public BeatShift(BeatShift source) : base(source) {
		distance = source.distance;
	}
	
	public override BaseShift Clone() {
		return new BeatShift(this);
	}
}
#endregion

#region GrabShift

[Serializable]
[Name("拉取", 0)]
public sealed class GrabShift : BaseShift {
	public GrabShift() : base() {
	}
	
	public GrabShift(GrabShift source) : base(source) {
	}
	
	public override BaseShift Clone() {
		return new GrabShift(this);
	}
	
	/// <summary>
	/// Without a position, GrabShiftImplement is given the attacker. The position overload passes
	/// target_pos in its place and never passes the attacker.
	/// </summary>
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return new GrabShiftImplement(this, unit, attacker);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return new GrabShiftImplement(this, unit, target_pos);
	}
}
#endregion

#region ShoveShift

[Serializable]
[Name("平推", 0)]
public sealed class ShoveShift : BaseShift {
	public ShoveShift() : base() {
	}
	
	public ShoveShift(ShoveShift source) : base(source) {
	}
	
	public override BaseShift Clone() {
		return new ShoveShift(this);
	}
	
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker) {
		return new ShoveShiftImplement(this, unit, attacker);
	}
	
	/// <summary>
	/// Unlike GrabShift, this overload passes both the attacker and target_pos to
	/// ShoveShiftImplement.
	/// </summary>
	public override ShiftImplement CreateImplemention(DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos) {
		return new ShoveShiftImplement(this, unit, attacker, target_pos);
	}
}
#endregion

#region CatchShift

[Serializable]
[Name("牵引", 0)]
public sealed class CatchShift : BaseShift {
	public CatchShift() : base() {
	}
	
	public CatchShift(CatchShift source) : base(source) {
	}
	
	public override BaseShift Clone() {
		return new CatchShift(this);
	}
}
#endregion

#region BlackHoleShift

[Serializable]
[Name("黑洞", 0)]
public sealed class BlackHoleShift : BaseShift {
	[Name("吸入速度", 1)]
	public float speed = 1.0f;
	
	public BlackHoleShift() : base() {
	}
	
	public BlackHoleShift(BlackHoleShift source) : base(source) {
		speed = source.speed;
	}
	
	public override BaseShift Clone() {
		return new BlackHoleShift(this);
	}
}
#endregion
