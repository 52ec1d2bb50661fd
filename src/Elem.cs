/*
 * Declares the configurable effect elements, each a sealed BaseElem subclass that holds only
 * tunable data: formula strings, durations, counts, levels and per-mille rates, every field tagged
 * with a Name attribute. All but two follow one copy pattern. Clone calls the type's copy
 * constructor, which chains to BaseElem's copy constructor and then copies the type's own fields.
 * Five elements also override CreateImplemention, which turns the stored data and the attacker,
 * target, SkillHelper and Bullet of a hit into an ElemImplement. The rest inherit BaseElem's
 * CreateImplemention as it stands.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ComponentEngine;

#region HurtElem

[Serializable]
[Name("伤害", 0)]
public sealed class HurtElem : BaseElem {
	[Name("伤害公式", 1)]
	public string formula = string.Empty;
	
	public HurtElem() : base() {
	}
	
	public HurtElem(HurtElem source) : base(source) {
		formula = source.formula;
	}
	
	public override BaseElem Clone() {
		return new HurtElem(this);
	}
	
	/// <summary>
	/// The formula text goes to HurtElemImplement along with the hit context. The constructor takes
	/// the target before the attacker, the reverse of this method's parameter order, so keep that
	/// order when editing either side.
	/// </summary>
	public override ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet) {
		return new HurtElemImplement(formula, target, attacker, skill, bullet);
	}
}
#endregion

#region BrokenArmorElem

[Serializable]
[Name("破甲", 0)]
public sealed class BrokenArmorElem : BaseElem {
	[Name("伤害公式", 1)]
	public string formula = string.Empty;
	
	public BrokenArmorElem() : base() {
	}
	
	public BrokenArmorElem(BrokenArmorElem source) : base(source) {
		formula = source.formula;
	}
	
	public override BaseElem Clone() {
		return new BrokenArmorElem(this);
	}
	
	/// <summary>
	/// Same call shape as HurtElem: BrokenArmorElemImplement receives the formula, then target,
	/// then attacker, skill and bullet.
	/// </summary>
	public override ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet) {
		return new BrokenArmorElemImplement(formula, target, attacker, skill, bullet);
	}
}
#endregion

#region CureElem

[Serializable]
[Name("治疗", 0)]
public sealed class CureElem : BaseElem {
	[Name("治疗公式", 1)]
	public string formula = string.Empty;
	
	public CureElem() : base() {
	}
	
	public CureElem(CureElem source) : base(source) {
		formula = source.formula;
	}
	
	public override BaseElem Clone() {
		return new CureElem(this);
	}
	
	/// <summary>
	/// CureElemImplement gets the same argument order as the hurt elements, with the target ahead
	/// of the attacker.
	/// </summary>
	public override ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet) {
		return new CureElemImplement(formula, target, attacker, skill, bullet);
	}
}
#endregion

#region HurtBuffElem

[Serializable]
[Name("伤害Buff", 0)]
public sealed class HurtBuffElem : BaseElem {
	/// <summary>
	/// level is a byte, so it holds 0 to 255. Together with the formula and timing fields it is
	/// only stored here and copied by the copy constructor. Nothing in this class reads it.
	/// </summary>
	[Name("效果分级", 4)]
	public byte level = 0;
	[Name("伤害公式", 1)]
	public string formula = string.Empty;
	/// <summary>
	/// work_times and work_interval are plain data in this class. The copy constructor carries them
	/// over, and no code here schedules anything with them.
	/// </summary>
	[Name("作用次数", 2)]
	public int work_times = 1;
	[Name("作用间隔", 3)]
	public float work_interval = 1.0f;
	
	public HurtBuffElem() : base() {
	}
	
	public HurtBuffElem(HurtBuffElem source) : base(source) {
		formula = source.formula;
		work_times = source.work_times;
		work_interval = source.work_interval;
		level = source.level;
	}
	
	public override BaseElem Clone() {
		return new HurtBuffElem(this);
	}
}
#endregion

#region SlowDownElem

[Serializable]
[Name("减速Buff", 0)]
public sealed class SlowDownElem : BaseElem {
	[Name("作用时长", 1)]
	public float time = 1.0f;
	/// <summary>
	/// The label marks this rate as per mille, so the default 200 reads as 200‰, which is 20%.
	/// </summary>
	[Name("减速比(‰)", 2)]
	public int rate_value = 200;
	
	/// <summary>
	/// SlowDownElem declares no copy constructor and does not override Clone, so cloning it runs
	/// the Clone inherited from BaseElem.
	/// </summary>
	public SlowDownElem() : base() {
	}
	
	/// <summary>
	/// Passes the element itself rather than copied values, so SpeedElemImplement reads time and
	/// rate_value from this instance. SpeedUpElem feeds the same implementation class.
	/// </summary>
	public override ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet) {
		return new SpeedElemImplement(this, target);
	}
}
#endregion

#region SpeedUpElem

[Serializable]
[Name("加速Buff", 0)]
public sealed class SpeedUpElem : BaseElem {
	[Name("作用时长", 1)]
	public float time = 1.0f;
	[Name("加速比(‰)", 2)]
	public int rate_value = 200;
	
	public SpeedUpElem() : base() {
	}
	
	public override ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet) {
		// Shares SpeedElemImplement with SlowDownElem. At this call the only difference is the
		// element type passed in. Like SlowDownElem, this class has no Clone override.
		return new SpeedElemImplement(this, target);
	}
}
#endregion

#region CureBuffElem

[Serializable]
[Name("治疗Buff", 0)]
public sealed class CureBuffElem : BaseElem {
	[Name("效果分级", 4)]
	public byte level = 0;
	[Name("治疗公式", 1)]
	public string formula = string.Empty;
	[Name("作用次数", 2)]
	public int work_times = 1;
	[Name("作用间隔", 3)]
	public float work_interval = 1.0f;
	
	public CureBuffElem() : base() {
	}
	
	public CureBuffElem(CureBuffElem source) : base(source) {
		formula = source.formula;
		work_times = source.work_times;
		work_interval = source.work_interval;
		level = source.level;
	}
	
	public override BaseElem Clone() {
		return new CureBuffElem(this);
	}
}
#endregion

#region BuffElem

[Serializable]
[Name("增益Buff", 0)]
public sealed class BuffElem : BaseElem {
	[Name("效果分级", 5)]
	public byte level = 0;
	[Name("增益公式", 1)]
	public string formula = string.Empty;
	[Name("作用属性", 2)]
	public EnumAttrType work_attr = EnumAttrType.iCurrHp;
	[Name("作用次数", 3)]
	public int work_times = 1;
	[Name("作用间隔", 4)]
	public float work_interval = 1.0f;
	
	public BuffElem() : base() {
	}
	
	/// <summary>
	/// Copies work_attr along with the formula, timing and level. All of these are value types or
	/// strings, so the plain assignments are enough.
	/// </summary>
	public BuffElem(BuffElem source) : base(source) {
		formula = source.formula;
		work_attr = source.work_attr;
		work_times = source.work_times;
		work_interval = source.work_interval;
		level = source.level;
	}
	
	public override BaseElem Clone() {
		return new BuffElem(this);
	}
}
#endregion

#region DebuffElem

/// <summary>
/// Mirrors BuffElem field for field, including the Name numbering that puts level last at 5.
/// </summary>
[Serializable]
[Name("减益Buff", 0)]
public sealed class DebuffElem : BaseElem {
	[Name("效果分级", 5)]
	public byte level = 0;
	[Name("减益公式", 1)]
	public string formula = string.Empty;
	[Name("作用属性", 2)]
	public EnumAttrType work_attr = EnumAttrType.iCurrHp;
	[Name("作用次数", 3)]
	public int work_times = 1;
	[Name("作用间隔", 4)]
	public float work_interval = 1.0f;
	
	public DebuffElem() : base() {
	}
	
	public DebuffElem(DebuffElem source) : base(source) {
		formula = source.formula;
		work_attr = source.work_attr;
		work_times = source.work_times;
		work_interval = source.work_interval;
		level = source.level;
	}
	
	public override BaseElem Clone() {
		return new DebuffElem(this);
	}
}
#endregion

#region HoldElem

/// <summary>
/// HoldElem, DisarmElem, SilenceElem, ImmuneAttackElem and ImmuneMagicElem share one shape: a
/// single time field, copied by the copy constructor, and no CreateImplemention override.
/// </summary>
[Serializable]
[Name("定身(不移)", 0)]
public sealed class HoldElem : BaseElem {
	[Name("持续时间", 1)]
	public float time = 1.0f;
	
	public HoldElem() : base() {
	}
	
	public HoldElem(HoldElem source) : base(source) {
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new HoldElem(this);
	}
}
#endregion

#region DisarmElem

[Serializable]
[Name("缴械(不攻)", 0)]
public sealed class DisarmElem : BaseElem {
	[Name("持续时间", 1)]
	public float time = 1.0f;
	
	public DisarmElem() : base() {
	}
	
	public DisarmElem(DisarmElem source) : base(source) {
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new DisarmElem(this);
	}
}
#endregion

#region SilenceElem

[Serializable]
[Name("沉默(不法)", 0)]
public sealed class SilenceElem : BaseElem {
	[Name("持续时间", 1)]
	public float time = 1.0f;
	
	public SilenceElem() : base() {
	}
	
	public SilenceElem(SilenceElem source) : base(source) {
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new SilenceElem(this);
	}
}
#endregion

#region ImmuneAttackElem

[Serializable]
[Name("免疫物攻", 0)]
public sealed class ImmuneAttackElem : BaseElem {
	[Name("持续时间", 1)]
	public float time = 1.0f;
	
	public ImmuneAttackElem() : base() {
	}
	
	public ImmuneAttackElem(ImmuneAttackElem source) : base(source) {
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new ImmuneAttackElem(this);
	}
}
#endregion

#region ImmuneMagicElem

[Serializable]
[Name("免疫魔攻", 0)]
public sealed class ImmuneMagicElem : BaseElem {
	[Name("持续时间", 1)]
	public float time = 1.0f;
	
	public ImmuneMagicElem() : base() {
	}
	
	public ImmuneMagicElem(ImmuneMagicElem source) : base(source) {
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new ImmuneMagicElem(this);
	}
}
#endregion

#region SummonElem

[Serializable]
[Name("召唤", 0)]
public sealed class SummonElem : BaseElem {
	[Name("召唤事件", 1)]
	public int summon_event_id = -1;
	
	public SummonElem() : base() {
	}
	
	public SummonElem(SummonElem source) : base(source) {
		// The copy constructor carries the id over unchanged, including the default of -1.
		summon_event_id = source.summon_event_id;
	}
	
	public override BaseElem Clone() {
		return new SummonElem(this);
	}
}
#endregion

#region ShieldElem

[Serializable]
[Name("减伤护盾", 0)]
public sealed class ShieldElem : BaseElem {
	[Name("减伤基数", 1)]
	public int base_value = 1;
	/// <summary>
	/// Per mille like the other rate fields, so the default 200 is 20%. base_value and max_value
	/// are plain integers, both defaulting to 1.
	/// </summary>
	[Name("减伤变数(‰)", 2)]
	public int rate_value = 200;
	[Name("最大减伤", 3)]
	public int max_value = 1;
	[Name("持续时间", 4)]
	public float time = 1.0f;
	
	public ShieldElem() : base() {
	}
	
	public ShieldElem(ShieldElem source) : base(source) {
		base_value = source.base_value;
		rate_value = source.rate_value;
		max_value = source.max_value;
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new ShieldElem(this);
	}
}
#endregion

#region ParryShieldElem

[Serializable]
[Name("抵挡护盾", 0)]
public sealed class ParryShieldElem : BaseElem {
	[Name("抵挡次数", 1)]
	public int count = 1;
	[Name("持续时间", 2)]
	public float time = 1.0f;
	
	public ParryShieldElem() : base() {
	}
	
	public ParryShieldElem(ParryShieldElem source) : base(source) {
		count = source.count;
		time = source.time;
	}
	
	public override BaseElem Clone() {
		return new ParryShieldElem(this);
	}
}
#endregion

#region HurtDeepenElem

[Serializable]
[Name("伤害加深", 0)]
public sealed class HurtDeepenElem : BaseElem {
	[Name("是否叠加", 3)]
	public bool is_overlying = false;
	[Name("加深基数", 1)]
	public int base_value = 1;
	/// <summary>
	/// The default 1000‰ equals 100%, and the overlying_rate default below is the same.
	/// </summary>
	[Name("加深变数(‰)", 2)]
	public int rate_value = 1000;
	[Name("叠加基数", 4)]
	public int overlying_base = 1;
	[Name("叠加变数(‰)", 5)]
	public int overlying_rate = 1000;
	[Name("叠加次数", 6)]
	public int overlying_count = 1;
	[Name("持续时间", 7)]
	public float time = 1.0f;
	/// <summary>
	/// work_skills is a reference-type list, so it needs the separate copy made in the copy
	/// constructor.
	/// </summary>
	[Name("指定技能", 8)]
	public List<int> work_skills = new List<int>();
	
	public HurtDeepenElem() : base() {
	}
	
	public HurtDeepenElem(HurtDeepenElem source) : base(source) {
		base_value = source.base_value;
		rate_value = source.rate_value;
		is_overlying = source.is_overlying;
		overlying_base = source.overlying_base;
		overlying_rate = source.overlying_rate;
		overlying_count = source.overlying_count;
		time = source.time;
		// Builds a new list from the source, so a clone and its original never share one
		// work_skills instance. Adding a skill id to one leaves the other unchanged. The int
		// entries are value types and copy directly.
		work_skills = new List<int>(source.work_skills);
	}
	
	public override BaseElem Clone() {
		return new HurtDeepenElem(this);
	}
}
#endregion

#region BunshinElem

[Serializable]
[Name("分身", 0)]
public sealed class BunshinElem : BaseElem {
	[Name("分身个数", 1)]
	public int num = 1;
	[Name("持续时间", 2)]
	public float time = 1.0f;
	/// <summary>
	/// attack_rate and hurt_rate are per mille: 1000 means 100% and 500 would mean 50%.
	/// </summary>
	[Name("继承攻击率(‰)", 1)]
	public int attack_rate = 1000;
	[Name("受伤率(‰)", 1)]
	public int hurt_rate = 1000;
	
	public BunshinElem() : base() {
	}
	
	public BunshinElem(BunshinElem source) : base(source) {
		num = source.num;
		time = source.time;
		attack_rate = source.attack_rate;
		hurt_rate = source.hurt_rate;
	}
	
	public override BaseElem Clone() {
		return new BunshinElem(this);
	}
}
#endregion

#region InvisableElem

[Serializable]
[Name("隐身", 0)]
public sealed class InvisableElem : BaseElem {
	/// <summary>
	/// disable_req is a byte, so any value from 0 to 255 fits. The copy constructor copies it
	/// together with time.
	/// </summary>
	[Name("退出条件", 1)]
	public byte disable_req = 0;
	[Name("持续时间", 2)]
	public float time = 1.0f;
	
	public InvisableElem() : base() {
	}
	
	public InvisableElem(InvisableElem source) : base(source) {
		time = source.time;
		disable_req = source.disable_req;
	}
	
	public override BaseElem Clone() {
		return new InvisableElem(this);
	}
}
#endregion
