/*
 * Builds a combat unit from a loaded model. It sets the unit's ids, type, camp and small type,
 * attaches position, action and combat-data components, and then registers the unit with the
 * current scene if one exists.
 */
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 由载入好的模型建立战斗单位：装上位置、动作、战斗数据组件并加入当前场景
    /// </summary>
    public static class DomeUnitBuilder
    {
        public static DomeUnitCore BuildUnit(int realId, int baseId, EUnitType type, short camp, GameObject ob, int smallType)
        {
            DomeUnitCore unit = new DomeUnitCore(ob);
            unit.iRealId = realId;
            unit.iBaseId = baseId;
            unit.uType = type;
            unit.bCamp = camp;
            unit.iSmallType = smallType;
            unit.AddComponent<PositionComponent>();
            unit.AddComponent<ActionComponent>();
            unit.AddComponent<CombatPartComponent>();
            // With no scene instance the unit is returned unregistered. The three components are
            // attached before the unit is added.
            if (DomeSceneCore.Instance != null)
            {
                DomeSceneCore.Instance.AddUnit(unit);
            }
            return unit;
        }

        /// <summary>
        /// 怪物与宠物：静态表 id 由随后的 SetUnitData 填入
        /// </summary>
        public static DomeUnitCore BuildMonsterUnit(int realId, EUnitType type, short camp, GameObject ob, int smallType)
        {
            return BuildUnit(realId, 0, type, camp, ob, smallType);
        }
    }
}
