using ComponentEngine;
using UnityEngine;

/// <summary>
/// 副本中随身出战的一只宠物
/// </summary>
public class BattlePet
{
    public int iGuid;
    public string strIcon;
    public Texture2D texPhoto;
    /// <summary> 换下时保留的血量，再次出场时使用 </summary>
    public int iCurrHp;
    public PetData petData;
    public bool isDead;
    /// <summary> 在场时的战斗单位，未出场为 null </summary>
    public DomeUnitCore unitCore;
    public CombatPartComponent combatPart;
}
