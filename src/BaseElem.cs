/*
 * Base of the skill effect types held by a hit. The base has no data and its Clone uses the copy
 * constructor. CreateImplemention returns null, so the base gives no runtime effect for a hit.
 */
using System;
using ComponentEngine;

/// <summary>
/// 技能效果的基类：子类保存编辑的数据，CreateImplemention 为一次命中建立运行时效果
/// </summary>
[Serializable]
[Name("效果类型", 0)]
public class BaseElem
{
    public BaseElem()
    {
    }

    public BaseElem(BaseElem source)
    {
    }

    public virtual BaseElem Clone()
    {
        return new BaseElem(this);
    }

    /// <summary>
    /// 没有运行时效果的类型返回 null
    /// </summary>
    public virtual ElemImplement CreateImplemention(DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, Bullet bullet)
    {
        return null;
    }
}
