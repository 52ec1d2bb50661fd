/*
 * Holds the scene's fighting units and loaded skills, the public combat callbacks and formula
 * hooks, and the evaluator for text effect formulas. AddSkill stores a skill by id and pushes its
 * range to every current unit. CalculatorValue drives a recursive-descent parser in which Expr
 * handles + and -, Term handles * and /, and Factor handles unary minus, brackets, numbers and
 * attacker./target. attributes. GetAttr reads those attributes from CombatPartComponent by
 * reflection, using a shared field cache. Any FormatException along the way is logged and turns
 * the result into 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ComponentEngine
{
    /// <summary>
    /// 战斗规则：场景中的战斗单位、已载入的技能、战斗事件的回调和伤害公式。
    /// 唯一的实例是 DomeSceneCore.fightManager。
    /// </summary>
    public class FightManager
    {
        /// <summary> 是否显示其他玩家的技能特效 </summary>
        public static bool ShowOtherPlayerVisualEffect = true;

        /// <summary>
        /// AddSkill walks this list, so a unit added afterwards does not get earlier skills' ranges
        /// from it.
        /// </summary>
        public LinkedList<DomeUnitCore> Actors = new LinkedList<DomeUnitCore>();

        public PlayActionDelegate OnPlayAction;
        public PlayHitDelegate OnPlayHit;
        public PlaySkillDelegate OnPlaySkill;
        public EmitBulletDelegate OnEmitBullet;
        public ShiftEndDelegate OnShiftEnd;
        public PlayActionEndDelegate OnPlayActionEnd;

        /// <summary> 每次回复量(上限, 千分比回复率) </summary>
        public Func<int, int, int> CalcRecovery;
        /// <summary> 最终伤害(伤害, 攻击方, 伤害加成倍率, 防御方防御) </summary>
        public Func<int, CombatPartComponent, float, int, int> CalcFinalDamage;
        /// <summary> 暴击率(攻击方暴击, 防御方) </summary>
        public Func<int, CombatPartComponent, float> CalcCritRate;

        /// <summary>
        /// Keyed by skill id; registering the same id again replaces the older skill.
        /// </summary>
        private Dictionary<int, Skill> skills = new Dictionary<int, Skill>();

        /// <summary>
        /// The cache is static, so all instances share it. It stores only names that resolved to a
        /// public int or float field, so a bad name is looked up and rejected again on every use.
        /// </summary>
        private static Dictionary<string, FieldInfo> attrFields = new Dictionary<string, FieldInfo>();

        public static FightManager Instance
        {
            get { return DomeSceneCore.fightManager; }
        }

        /// <summary>
        /// 登记载入的技能，并把攻击距离告诉已有的单位
        /// </summary>
        public void AddSkill(int id, Skill skill)
        {
            skills[id] = skill;
            // Units already in the fight get the new range at once.
            foreach (DomeUnitCore unit in Actors)
            {
                unit.ModifySkillAttackRange(id, skill.max_attack_dis);
            }
        }

        public Skill GetSkill(int id)
        {
            Skill skill;
            // TryGetValue leaves skill null for an unknown id, and that null is returned.
            skills.TryGetValue(id, out skill);
            return skill;
        }

        /// <summary>
        /// 技能的最大攻击距离，技能未载入时为 0
        /// </summary>
        public float GetSkillRange(int id)
        {
            Skill skill = GetSkill(id);
            return skill == null ? 0f : skill.max_attack_dis;
        }

        /// <summary>
        /// 计算效果公式。公式由数字、+ - * / 、括号、一元负号和属性组成；属性写作 attacker.字段 或 target.字段，
        /// 字段是 CombatPartComponent 的公开数值字段（iAttack、iDefense、iMaxHp、iCurrHp、iCrit、fCritHurtRate 等）。
        /// 例如 "attacker.iAttack * 1.5 + 20"、"target.iMaxHp * 0.1"。空公式为 0，除以 0 得 0；写错的公式记录错误并得 0。
        /// </summary>
        public static double CalculatorValue(string formula, DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet)
        {
            // A whitespace-only formula also gives 0, without logging.
            if (string.IsNullOrEmpty(formula) || formula.Trim().Length == 0)
                return 0;
            try
            {
                Formula f = new Formula(formula, attacker, target);
                // Example: for "attacker.iAttack * 1.5 + 20" with iAttack 100, Factor reads 100,
                // Term multiplies by 1.5 to get 150, and Expr adds 20 to get 170.
                double value = f.Expr();
                // Expr stops at the first character it cannot use. If anything is left after
                // trailing spaces, the formula was not fully consumed; for example, "2 3" stops
                // after the 2 and fails here.
                f.SkipSpace();
                if (f.pos != formula.Length)
                    throw new FormatException("多余的字符 : " + formula.Substring(f.pos));
                return value;
            }
            catch (FormatException e)
            {
                // This covers the parser's own errors and malformed numbers such as "1.2.3"
                // rejected by double.Parse.
                Debuger.LogError("公式错误 \"" + formula + "\" : " + e.Message);
                return 0;
            }
        }

        private static double GetAttr(DomeUnitCore unit, string name)
        {
            FieldInfo field;
            // The field is resolved and type-checked before the unit is looked at, so an unknown
            // name fails even when the unit is null.
            if (!attrFields.TryGetValue(name, out field))
            {
                field = typeof(CombatPartComponent).GetField(name, BindingFlags.Public | BindingFlags.Instance);
                // Only int and float fields pass; a field of any other type is rejected the same
                // way as a missing name.
                if (field == null || !(field.FieldType == typeof(int) || field.FieldType == typeof(float)))
                    throw new FormatException("没有属性 " + name);
                attrFields[name] = field;
            }
            // A missing unit or combat part reads as 0 instead of failing.
            if (unit == null || unit.CombatPart == null)
                return 0;
            return Convert.ToDouble(field.GetValue(unit.CombatPart));
        }

        /// <summary>
        /// 公式的递归下降求值
        /// </summary>
        private class Formula
        {
            private string text;
            private DomeUnitCore attacker;
            private DomeUnitCore target;
            /// <summary>
            /// Public so CalculatorValue can check, after parsing, that the whole text was
            /// consumed.
            /// </summary>
            public int pos;

            public Formula(string text, DomeUnitCore attacker, DomeUnitCore target)
            {
                this.text = text;
                this.attacker = attacker;
                this.target = target;
            }

            public void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }

            /// <summary>
            /// Skips whitespace first, so spaces are allowed between any two tokens. It advances
            /// only when the expected character is there.
            /// </summary>
            private bool Eat(char c)
            {
                SkipSpace();
                if (pos < text.Length && text[pos] == c)
                {
                    pos++;
                    return true;
                }
                return false;
            }

            public double Expr()
            {
                double value = Term();
                // Looping instead of recursing makes + and - left-associative: "10 - 3 - 2" gives
                // 5.
                while (true)
                {
                    if (Eat('+')) value += Term();
                    else if (Eat('-')) value -= Term();
                    else return value;
                }
            }

            private double Term()
            {
                double value = Factor();
                while (true)
                {
                    // * and / bind tighter than + and - because Expr builds its operands from
                    // Term.
                    if (Eat('*')) value *= Factor();
                    else if (Eat('/'))
                    {
                        double d = Factor();
                        // A zero divisor yields 0 instead of infinity; for example, "10 / (1 - 1)"
                        // gives 0.
                        value = d == 0 ? 0 : value / d;
                    }
                    else return value;
                }
            }

            private double Factor()
            {
                // Unary minus recurses into Factor, so it binds tighter than *: "-2 * 3" gives -6
                // and "--4" gives 4.
                if (Eat('-'))
                    return -Factor();
                if (Eat('('))
                {
                    double value = Expr();
                    // A missing closing bracket, as in "(1 + 2", throws.
                    if (!Eat(')'))
                        throw new FormatException("缺少 )");
                    return value;
                }
                SkipSpace();
                int start = pos;
                // A leading digit or dot takes the number path. The scan accepts any run of digits
                // and dots, so "1.2.3" reaches double.Parse and fails there.
                if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                {
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                        pos++;
                    // The invariant culture keeps '.' as the decimal separator whatever the system
                    // locale.
                    return double.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
                }
                // Dots count as part of a name, so "attacker.iAttack" is read as one token before
                // the prefix is split off.
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
                    pos++;
                string name = text.Substring(start, pos - start);
                if (name.StartsWith("attacker."))
                    return GetAttr(attacker, name.Substring("attacker.".Length));
                if (name.StartsWith("target."))
                    return GetAttr(target, name.Substring("target.".Length));
                // An empty name means no value was found where one was required, as in "3 * )" or
                // a formula ending in an operator.
                throw new FormatException(name.Length == 0 ? "缺少数值" : "不认识 " + name);
            }
        }
    }
}
