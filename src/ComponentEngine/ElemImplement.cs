/*
 * Combat effects applied to a unit: armor loss, damage, healing and timed speed changes. The
 * armor, damage and healing effects do all their work in start and then report themselves done at
 * once: update returns true and IsDone is true. The speed effect adds a factor to a per-unit list
 * in start. Its update returns false until its time has run out, then calls finish, which removes
 * the factor and recomputes the speed. All speed effects on the same unit id share that list
 * through a static dictionary, so the resulting speed is the product of every active factor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ComponentEngine
{
	public abstract class ElemImplement
	{
		protected BaseElem elem_data;
		protected DomeUnitCore target;

		public abstract BaseElem elem { get ; }
		public abstract void start();
		protected abstract void finish();
		public abstract bool update(float delta);
		public abstract bool IsDone { get ; }

		/// <summary>
		/// Lets an instance be tested as `if (impl)`. The result is true whenever the reference is
		/// not null.
		/// </summary>
		public static implicit operator bool(ElemImplement exists)
		{
			return !(exists == null);
		}
	}
	
	public sealed class BrokenArmorElemImplement : ElemImplement
	{
		string formula;
		DomeUnitCore unit;
		DomeUnitCore attacker;
		SkillHelper skill;
		Bullet bullet;
		
		public BrokenArmorElemImplement(string formula, DomeUnitCore unit, DomeUnitCore attacker, SkillHelper skill, Bullet bullet)
		{
			this.formula = formula;
			this.unit = unit;
			this.attacker = attacker;
			this.skill = skill;
			this.bullet = bullet;
		}

		public override BaseElem elem 
		{
			get { return null; }
		}

		public override void start ()
		{
			// When DomeSceneCore.IsLocalFuben is false, start does nothing.
			if(!DomeSceneCore.IsLocalFuben)
				return;
			
			// The formula is evaluated against both units, the skill and the bullet. A negative
			// result would raise the armor instead of lowering it.
			int amount = System.Convert.ToInt32(FightManager.CalculatorValue(formula, attacker, unit, skill, bullet));
			
			unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrArmor, -amount);
		}

		protected override void finish ()
		{
		}

		public override bool update (float delta)
		{
			return true;
		}

		public override bool IsDone 
		{
			get { return true; }
		}
	}
	
	public sealed class HurtElemImplement : ElemImplement
	{
		string formula;
		DomeUnitCore unit;
		DomeUnitCore attacker;
		SkillHelper skill;
		Bullet bullet;
		
		public HurtElemImplement(string formula, DomeUnitCore unit, DomeUnitCore attacker, SkillHelper skill, Bullet bullet)
		{
			this.formula = formula;
			this.unit = unit;
			this.attacker = attacker;
			this.skill = skill;
			this.bullet = bullet;
		}

		public override BaseElem elem {
			get { return null; }
		}
		
		public override void start()
		{
            if (!DomeSceneCore.IsLocalFuben)
                return;
			
			// The raw formula value becomes the starting damage. CalcBaseDamage then rewrites it
			// through ref using a random roll in [0,1] and also fills baseAmage. The check
			// baseAmage != 1000 is passed on as a flag to the prompt below.
			int amount = System.Convert.ToInt32(FightManager.CalculatorValue(formula, attacker, unit, skill, bullet));

			float baseAmage = 0;
			// 计算浮动的伤害
			attacker.CombatPart.CalcBaseDamage(ref baseAmage,ref amount,unit.CombatPart,UnityEngine.Random.value);

			// No damage is applied if the target is already dead, the rolled damage is zero or
			// below, or its hp is zero or below.
			if(unit.IsDead || amount <= 0)
				return;
			
			if(unit.CombatPart.iCurrHp <= 0)
				return;
			
			// 浮动伤害计算之后就不需要负伤害的保护了
			int 最终伤害 = unit.CombatPart.CalcFinalDamage(attacker.CombatPart,amount);
			// Damage is capped at current hp so hp lands at zero, not below it. With 50 hp and 80
			// damage, 50 is applied and shown.
			if(最终伤害 >= unit.CombatPart.iCurrHp)
				最终伤害 = unit.CombatPart.iCurrHp;
			
			#region 统计背击个数
			// The vector points from the target to the source. An angle over 90 degrees between it
			// and the target's forward means the source stands behind the target.
			var absVector = attacker.Position.CurrPosition - unit.Position.CurrPosition;
			var isBackHit = (Vector3.Angle(unit.Transform.forward, absVector) > 90);
			
			// Only sources of type EPlayer can score a back hit, and only the local player's back
			// hits are reported to the condition check.
			if(attacker.uType != EUnitType.EPlayer) isBackHit = false;
			if (isBackHit && attacker.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EBackHitMoreThan, null);
			}
			#endregion
			
			// 统计被攻击时间
			if (unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
			{
				DomeSceneCore.Instance.CheckCondition(EConditionType.EHurtTimeLessThan, null);
			}
			
			unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -最终伤害);
			unit.Draw.AddPromptMsg(new CombatPromptMsg(attacker, 最终伤害,true,baseAmage!=1000,false,isBackHit));
			// 伤害公式所得结果值若大于0，对怪物增加仇恨值 仇恨值累加方式为：伤害公式计算结果（去掉怪物其他加成）
			// 在AI模块中处理相关的仇恨计算
			if (unit.AI != null)
				unit.AI.ModifyHatred(attacker, 最终伤害);
			
			//计算攻击吸血(攻击方的需要收到被攻击方伤害的吸血加成)
			int iRecHp =0;
			if (attacker.CombatPart.fAttackRecHp>0 && attacker.CombatPart.iCurrHp > 0)
			{
				// fAttackRecHp is in thousandths, and the heal is at least 1. With 300 damage and
				// fAttackRecHp 50, the source heals 300 × 50 × 0.001 = 15. This runs only while
				// the source is still alive.
				iRecHp = Mathf.Max(1,(int)(最终伤害*attacker.CombatPart.fAttackRecHp*0.001f));
				attacker.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, iRecHp);
				attacker.Draw.AddPromptMsg(new CombatPromptMsg(attacker, iRecHp, false,false,false,false));
			}
		}

		protected override void finish ()
		{

		}

		public override bool update (float delta)
		{
			return true;
		}

		public override bool IsDone 
		{
			get { return true; } 
		}
	}
	
	public sealed class CureElemImplement : ElemImplement
	{
		string formula;
		DomeUnitCore unit;
		DomeUnitCore attacker;
		SkillHelper skill;
		Bullet bullet;
		
		public CureElemImplement(string formula, DomeUnitCore unit, DomeUnitCore attacker, SkillHelper skill, Bullet bullet)
		{
			this.formula = formula;
			this.unit = unit;
			this.attacker = attacker;
			this.skill = skill;
			this.bullet = bullet;
		}

		public override BaseElem elem {
			get { return null; }
		}
		
		public override void start()
		{
            if (!DomeSceneCore.IsLocalFuben)
                return;

			// Uses the same formula call as damage but with no random roll, and takes the same
			// guards on death and non-positive values before adding hp.
			int amount = System.Convert.ToInt32(FightManager.CalculatorValue(formula, attacker, unit, skill, bullet));
			
			if(unit.IsDead || amount <= 0)
				return;
			
			if(unit.CombatPart.iCurrHp <= 0)
				return;
			
			unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, amount);
			unit.Draw.AddPromptMsg(new CombatPromptMsg(attacker, amount,false,false,false,false));
		}

		protected override void finish ()
		{

		}

		public override bool update (float delta)
		{
			return true;
		}

		public override bool IsDone 
		{
			get { return true; } 
		}
	}
	
	public sealed class SpeedElemImplement : ElemImplement
	{
		float start_time;
		float time;
		List<float> speed_elems;
		/// <summary>
		/// Both constructors overwrite this value, so the 0.2 default is never used.
		/// </summary>
		float rate_value = 0.2f;
		
		public SpeedElemImplement(SlowDownElem elem_data, DomeUnitCore unit)
		{
			this.elem_data = elem_data;
			this.time = elem_data.time;
			this.target = unit;
			// rate_value is given in thousandths. A slow of 300 gives a factor of 0.7; a speed-up
			// of 300 in the other constructor gives 1.3.
			this.rate_value = 1f - elem_data.rate_value / 1000f;
		}
		
		public SpeedElemImplement(SpeedUpElem elem_data, DomeUnitCore unit)
		{
			this.elem_data = elem_data;
			this.time = elem_data.time;
			this.target = unit;
			this.rate_value = 1f + elem_data.rate_value / 1000f;
		}
		
		/// <summary>
		/// Maps a unit's iRealId to the factors of all speed effects active on it. It is static, so
		/// lists outlive the effects and are shared by every instance.
		/// </summary>
		static Dictionary<int, List<float>> all_speed_elems  = new Dictionary<int, List<float>>();
		
		public override BaseElem elem 
		{
			get { return elem_data; }
		}
		
		public override void start ()
		{
			if(!all_speed_elems.ContainsKey(target.iRealId))
			{
				speed_elems = new List<float>();
				all_speed_elems.Add(target.iRealId, speed_elems);
			}
			else
			{
				speed_elems = all_speed_elems[target.iRealId];
			}

			// With factors 0.7 and 1.3 the product is 0.91. A base speed of 5000 becomes
			// (int)4550. The result never drops below 1000.
			speed_elems.Add(rate_value);
			
			float rate = 1;
			for(int i = 0; i < speed_elems.Count; ++i)
			{
				rate *= speed_elems[i];
			}
			
			if(target.CombatPart)
				target.CombatPart.fMoveSpeed = Mathf.Max((int)(target.CombatPart.fBaseMoveSpeed * rate), 1000);
			
			if(target.Position)
				target.Position.SetMoveSpeed(target.CombatPart.fMoveSpeed);
			
			// IsDone measures from this moment, so before start it compares against time zero.
			start_time = Time.time;
		}

		protected override void finish ()
		{
			// List.Remove takes out the first equal factor. Equal factors are interchangeable, so
			// the product after removal is the same whichever copy goes.
			speed_elems.Remove(rate_value);
			
			float rate = 1;
			for(int i = 0; i < speed_elems.Count; ++i)
			{
				rate *= speed_elems[i];
			}
			
			if(target.CombatPart)
				target.CombatPart.fMoveSpeed = Mathf.Max((int)(target.CombatPart.fBaseMoveSpeed * rate), 1000);
			
			if(target.Position)
				target.Position.SetMoveSpeed(target.CombatPart.fMoveSpeed);
		}

		public override bool update (float delta)
		{
			if(IsDone)
			{
				// finish runs on the update that first sees the time passed, and update returns
				// true from then on.
				finish();
				return true;
			}
			
			return false;
		}

		public override bool IsDone 
		{
			get { return (Time.time - start_time) > time; }
		}
	}
}
